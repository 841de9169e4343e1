/*
 * Shows a hint button tied to a flag name and an action. Clicking runs the action directly if
 * ConfigData has the flag set. Otherwise it asks through GameChoiceDialog whether to watch a
 * rewarded video; after the video completes it sets and saves the flag, then runs the action, so
 * later clicks skip the video.
 */
using UnityEngine;
using UnityEngine.UI;

using Game;
using System;

namespace Game{

/// <summary>
/// // 動画を見ると「次のヒントをみる」ができる
/// </summary>
public class GameHintDialog : SingletonMonoBehaviour<GameHintDialog> {

    public MyButton button;
    private Action _action;
    private string _hintFlag;
    public bool IsShow{
        // Visibility is read from the first child's activeInHierarchy.
        get{ return transform.GetChild(0).gameObject.activeInHierarchy;}
    }

    void Start()
    {
        button.gameObject.SetActive(false);
    }
    
    public void ShowHintButton(string hintFlag,Action action)
    {
        button.gameObject.SetActive(true);
        _hintFlag = hintFlag;
        _action = action;
    }
    
    public void HideHintButton()
    {
        button.gameObject.SetActive(false);
        // Only the action is cleared; _hintFlag keeps its last value.
        _action = null;
    }

    public void OnClick()
    {
        if(ConfigData.Instance.IsFlag(_hintFlag)){
            _action();
            return;
        }
        
        // 広告を見ますか？
        GameChoiceDialog.Instance.ShowChoice("動画をみることで\nヒントをみることができます",new string[]{"みる","みない"},(int id)=>{
            // Option 0 is the watch choice; any other result, including -1 from a background
            // click, does nothing.
            if(id == 0){
                MyAdmob.Instance.ShowRewardedVideo(() =>
                {
                    // 広告表示完了時の処理
                    
                    // フラグ立ててアクション実行
                    ConfigData.Instance.SetFlag(_hintFlag,true);
                    GameData.Instance.SaveConfig();
                    _action();
                }, () =>
                {
                    // 広告表示失敗時の処理
                    GameDialog.Instance.ShowMessage("動画広告の読み込みに失敗しました");
                });
            }
            
        });
    }

}

}
