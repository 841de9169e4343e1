/*
 * Keeps global mouse-button state in static properties that the game reads after Update runs once
 * per frame. Update first clears the one-frame flags. On a press it records the press point in
 * world space and the main camera position. While the button is held, and on release, it sets
 * Swipe to the world-space drag minus how far the camera moved since the press. Enable gates all
 * of this, and SetDisableTime switches it off and back on through a DOTween sequence.
 */
using DG.Tweening;
using UnityEngine;

#region 説明
/*
    [概要]
        マウスのドラッグ情報を格納.
*/
#endregion 説明
namespace Game
{
    /// <summary>
    /// マウスのドラッグ情報を格納したクラス.
    /// </summary>
    public static class MyInput
    {
        #region 公開プロパティ.

        public static bool TouchDown
        {
            get;
            set;
        }
        public static bool TouchUp
        {
            get;
            set;
        }
        public static bool Tap
        {
            get;
            set;
        }
        public static bool Touch
        {
            get;
            set;
        }
        public static Vector3 Swipe
        {
            get;
            set;
        }
        private static bool _Enable = false;
        /// <summary>
        /// Any assignment, even of the current value, wipes all input state first. Toggling it
        /// mid-drag therefore sets Touch to false, and the next release reports TouchUp but never
        /// Tap.
        /// </summary>
        public static bool Enable
        {
            get
            {
                return _Enable;
            }
            set
            {
                TouchDown = false;
                TouchUp = false;
                Tap = false;
                Touch = false;
                Swipe = Vector3.zero;
                _Enable = value;
            }
        }

        #endregion 公開プロパティ.

        #region 公開変数.

		public static Vector3 touchStartPosition;
		public static Vector3 touchStartCameraPosition;

        #endregion 公開変数.

        #region 公開関数.

        public static void Init()
        {
            TouchDown = false;
            TouchUp = false;
            Tap = false;
            Touch = false;
            Swipe = Vector3.zero;
            Enable = true;
        }

        /// <summary>
        /// タップ情報の更新.
        /// </summary>
		public static void Update()
        {
            TouchDown = false;
	        TouchUp = false;
			Tap = false;
			Swipe = Vector3.zero;

			if(Enable == false)
				return;

	        if (Input.GetMouseButtonDown(0) == true)
	        {
                touchStartPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                touchStartCameraPosition = Camera.main.transform.position;
                TouchDown = true;
		        Touch = true;
	        }

            if(Input.GetMouseButtonUp(0) == true)
	        {
                // カメラが動いた移動量を取得.
                Vector3 moveCameraWorld = Camera.main.transform.position - touchStartCameraPosition;
                
                TouchUp = true;
				// Removing the camera offset measures pointer movement relative to the view. For
				// example, a pointer that lands 2 units right in world space while the camera also
				// moved 2 units right gives a Swipe of zero.
				Swipe = Camera.main.ScreenToWorldPoint(Input.mousePosition) - touchStartPosition - moveCameraWorld;

		        // A release counts as Tap only when Touch is still set from a press seen while
		        // enabled and the total drag is under 0.25 world units.
		        if (Touch == true)
			        if (Swipe.magnitude < 0.25f)
				        Tap = true;
		        Touch = false;
	        }

	        if (Input.GetMouseButton(0) == true)
	        {
                // カメラが動いた移動量を取得.
                Vector3 moveCameraWorld = Camera.main.transform.position - touchStartCameraPosition;

                Swipe = Camera.main.ScreenToWorldPoint(Input.mousePosition) - touchStartPosition - moveCameraWorld;

		        // While the button is held, drags under 0.25 units read as zero so jitter is not
		        // reported as a swipe. The release frame keeps its unfiltered value.
		        if (Swipe.magnitude < 0.25f)
			        Swipe = Vector3.zero;
	        }
	        else
	        {
		        // Ends a touch whose release frame was never seen, without reporting TouchUp or
		        // Tap.
		        if (Touch == true)
		        {
			        TouchUp = false;
			        Touch = false;
		        }
	        }
        }

        /// <summary>
        /// 無効時間を設定.
        /// </summary>
	    public static void SetDisableTime(float time = 0.01f)
	    {
		    // The callback assigns Enable = true after time seconds, which wipes the state again.
		    // Overlapping calls each schedule their own re-enable, so the earliest one to finish
		    // turns input back on.
		    Enable = false;
		    DOTween.Sequence()
			    .AppendInterval(time)
			    .AppendCallback(() => Enable = true);
	    }

        #endregion 公開関数.
    }
}
