/*
 * Builds the frame list and end type that MyAnimationController.SetData takes; the list reference
 * itself is handed over, not copied.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game{

public class MyAnimationData
{
    private List<MyAnimationFrame> _frameList = new List<MyAnimationFrame>();
    
    public List<MyAnimationFrame> FrameList
    {
        get
        {
            return _frameList;
        }
    }
    public MyAnimationController.AnimationEndType endType;

    public void Add(MyAnimationFrame frame)
    {
        // スプライトが入ってなかったら前のフレームを入れる
        if (frame.sprite == null && 0 < _frameList.Count) {
            // The flip is copied too; a first frame with no sprite stays null.
            MyAnimationFrame last = _frameList[_frameList.Count - 1];
            frame.sprite = last.sprite;
            frame.flipX = last.flipX;
        }
        _frameList.Add(frame);
    }
}

}
