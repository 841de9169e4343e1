/*
 * Asks for text under a title and passes the InputField text to a callback on confirm, or an empty
 * string when the background is clicked. The callback is dropped after one use.
 */
using UnityEngine;
using UnityEngine.UI;
using Game;

namespace Game{
// 選択肢
public class GameInputDialog : SingletonMonoBehaviour<GameInputDialog> {

    public Text Title;
    public InputField InputField;
    private EndAction _EndAction;

    void Start()
    {
        Show(false);
    }
    
    public void ShowInput(string title,EndAction endAction = null)
    {
        _EndAction = endAction;
        Title.text = title;
        Show(true);
        // Focuses the field so typing goes in without a tap; the text is never cleared here, so
        // the previous entry is still shown.
        InputField.ActivateInputField();
    }

    public void OnClickBackGround()
    {
        Show(false);
        if(_EndAction != null){
            // An empty string signals cancel, the same value a confirmed empty entry gives.
            _EndAction(string.Empty);
            _EndAction = null;
        }
    }

    void Show(bool flag)
    {
        for(int i=0;i<transform.childCount;++i){
            transform.GetChild(i).gameObject.SetActive(flag);
        }
    }


    public void OnClick()
    {
        Show(false);
        if(_EndAction != null){
            _EndAction(InputField.text);
            _EndAction = null;
        }
    }

    public delegate void EndAction(string text);
}

}
