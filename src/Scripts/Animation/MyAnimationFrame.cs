/*
 * One animation step: a sprite held for time seconds, or a callback-only frame whose zero time
 * makes the controller pass through it.
 */
using UnityEngine;
using Game;

namespace Game{
// フレーム//
public class MyAnimationFrame {
    public Sprite sprite;
    public float time;
    public bool flipX;
    public Callback callback;
    public delegate void Callback(UnityEngine.Object obj);

    public MyAnimationFrame(Sprite sprite, float time, bool flipX = false){
		this.sprite = sprite;
		this.time = time;
		this.flipX = flipX;
	}
	
	public MyAnimationFrame(Callback callback){
		this.callback = callback;
	}
}

}
