/*
 * Shows a title and as many option buttons as there are strings, up to the number of children of
 * Contents. It reports the chosen option's index to a callback, or -1 when the background is
 * clicked. Each click consumes the callback, so it runs at most once per ShowChoice.
 */
using UnityEngine;
using UnityEngine.UI;

using Game;

namespace Game{
// 選択肢 ボタンタイプ
public class GameChoiceDialog : SingletonMonoBehaviour<GameChoiceDialog> {

    public Text Title;
    public Transform Contents;
    private EndAction _EndAction;

    void Start()
    {
        Show(false);
    }
    
    public void ShowChoice(string title,string[] str,EndAction endAction = null)
    {
        _EndAction = endAction;
        Title.text = title;
        // Children beyond str.Length are hidden, and strings beyond the child count are not shown;
        // each child's first child must carry a Text.
        for(int i=0;i<Contents.childCount;++i){
            Transform child = Contents.GetChild(i);
            if(i<str.Length){
                child.gameObject.SetActive(true);
                child.GetChild(0).GetComponent<Text>().text = str[i];
            }else{
                child.gameObject.SetActive(false);
            }
        }
    
        Show(true);
    }

    public void OnClickBackGround()
    {
        Show(false);
        if(_EndAction != null){
            _EndAction(-1);
            _EndAction = null;
        }
    }

    /// <summary>
    /// Toggles every direct child rather than this object itself, so this component stays active.
    /// </summary>
    void Show(bool flag)
    {
        for(int i=0;i<transform.childCount;++i){
            transform.GetChild(i).gameObject.SetActive(flag);
        }
    }


    public void OnClick(Transform click)
    {
        Show(false);
        if(_EndAction != null){
            // The sibling index matches the string index when the clicked transform is a direct
            // child of Contents.
            _EndAction(click.GetSiblingIndex());
            _EndAction = null;
        }
    }

    public delegate void EndAction(int click);
}

}
