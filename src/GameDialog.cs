/*
 * Shows a message on a dialog whose children are all toggled together, and runs an optional action
 * once, on the next show or hide.
 */
using UnityEngine;
using UnityEngine.UI;

using Game;
using System;

namespace Game{

public class GameDialog : SingletonMonoBehaviour<GameDialog> {

    public Text text;
    private Action EndAction;

    public bool IsShow{
        get{ return transform.GetChild(0).gameObject.activeInHierarchy;}
    }

    void Start()
    {
        Show(false);
    }
    
    public void ShowMessage(string str,Action endAction=null)
    {
        text.text = str;
        Show(true);
        // Set after Show(true) so this action fires on the next hide, usually the background
        // click, rather than on this show.
        EndAction = endAction;
    }

    public void OnClickBackGround()
    {
        Show(false);
    }

    void Show(bool flag)
    {
        for(int i=0;i<transform.childCount;++i){
            transform.GetChild(i).gameObject.SetActive(flag);
        }
        if(EndAction != null){
            // Cleared before invoking, so an action that calls ShowMessage keeps its newly set
            // action.
            Action endAction = EndAction;
            EndAction = null;
            endAction();
        }
    }

}

}
