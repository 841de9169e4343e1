/*
 * Plays a frame list on the attached SpriteRenderer. Each Update adds deltaTime, steps past every
 * frame whose duration has elapsed, fires the callback of each frame entered, then draws the
 * current sprite and flip. Nothing advances until Play is called after SetData or SetAnimation.
 * Past the last frame it either wraps to the first (Loop) or holds the last and reports IsEnd
 * (Stop).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game{

// SpriteRendererにつける
[RequireComponent(typeof(SpriteRenderer))]
public class MyAnimationController : MonoBehaviour
{
    protected SpriteRenderer _renderer;

    private float _time = 0;
    private int _index = 0;

    private AnimationEndType _endType;
    private bool _end = false;
    
    public enum AnimationEndType
    {
        Stop = 0,
        Loop = 1
    }
    
    
    public int frameIndex
    {
        get { return _index; }
    }
	public AnimationEndType EndType
	{
		get
		{
			return _endType;
		}
	}

    public void SetEndType(AnimationEndType type)
    {
        _endType = type;
    }


    public bool IsEnd()
    {
        return _end;
    }
    

    public enum AnimationState
    {
        Stop = 0,
        Play = 1
    }

    private AnimationState _state = AnimationState.Stop;


    private List<MyAnimationFrame> frameList = null;
	public AnimationState State {
		get {
			return _state;
		}
	}

    public void SetAnimation(List<MyAnimationFrame> list)
    {
        frameList = list;
    }

    public void SetData(MyAnimationData data)
    {
        SetAnimation(data.FrameList);
        SetEndType(data.endType);
    }
    
    

    public void Awake()
    {
        _renderer = GetComponent<SpriteRenderer>();
    }

	public void Start()
	{
		
	}
    
	public void Update ()
	{
        UpdateAnimation();
	}


    public void UpdateAnimation()
    {
        if (_state == AnimationState.Stop || frameList == null) {
            return;
        }

        if (frameList.Count == 0) {
            return ;
        }

        if (_end)
        {
            return;
        }
        MyAnimationFrame frame = frameList[_index];
        // Fires the current frame's callback only at exactly zero time, which is the first frame
        // at start or after Stop; frames entered later fire theirs inside the loop below.
        if(_time == 0.0f && frame.callback != null){
            frame.callback(this);
        }
        _time += Time.deltaTime;

        // Consumes elapsed time frame by frame and carries the remainder: with 0.1s frames and
        // 0.25s elapsed, it steps two frames and keeps 0.05s, so zero-length callback frames are
        // passed through in the same update.
        while (true)
        {
            if (frame.time <= _time)
            {
                _time = _time - frame.time;
                ++_index;
                if (frameList.Count <= _index)
                {
                    if (_endType == AnimationEndType.Loop)
                    {
                        _index = 0;

                    }
                    else if (_endType == AnimationEndType.Stop)
                    {
                        _index = frameList.Count - 1;
                        // Holds the last frame; _end stays set until Play clears it, so Stop alone
                        // does not undo the finished state.
                        _end = true;
                        break;
                    }
                }
                frame = frameList[_index];
                if(frame.callback != null){
                    frame.callback(this);
                }
            }
            else{
				break;
			}
        }

        _renderer.flipX = frame.flipX;
        _renderer.sprite = frame.sprite;
    }

    public void ReStart()
    {
        Stop();
        Play();
    }

    public void Play()
    {
        _state = AnimationState.Play;
        _end = false;
    }

    public void Pause()
    {
        _state = AnimationState.Stop;
    }

    /// <summary>
    /// Unlike Pause, this rewinds time and index and shows the first sprite.
    /// </summary>
    public void Stop()
    {
        _state = AnimationState.Stop;
        _time = 0.0f;
        _index = 0;
        if (frameList != null && 0 < frameList.Count) {
            _renderer.sprite = frameList[0].sprite;
        }
    }
}

}
