/*
 * Writes UI pointer events, and an optional Unity input button, into the MyTouchInfo record named
 * touchName. A pointer-down claims the record for one pointer id and stores positions scaled to
 * canvas units; drag and up events from any other pointer are ignored. IsDown, IsUp and IsClick
 * are set by events and cleared in LateUpdate, so they are visible for one frame only.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Game
{
    public class MyTouchObject : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>タッチ名.</summary>
        public string touchName;
        /// <summary>入力名.</summary>
        public string unityAxesName;

        private float scaling;

        void Start()
        {
            //　スケーリング計算
            var image = GetComponent<Image>();
            var canvasScaler = GetComponentInParent<CanvasScaler>();
            // Converts screen pixels to canvas reference units. For example, a reference width of
            // 1280 on a 640-pixel-wide screen gives 2. Width is used when the scaler matches fully
            // by width (0); otherwise height is used.
            if (canvasScaler.matchWidthOrHeight == 0)
            {
                // 横
                scaling = image.canvas.GetComponent<CanvasScaler>().referenceResolution.x / Screen.width;
            }
            else
            {
                // 縦
                scaling = image.canvas.GetComponent<CanvasScaler>().referenceResolution.y / Screen.height;
            }
        }

        #region 公開関数

        /// <summary>ドラッグイベント処理.</summary>
        /// <param name="eventData">Event data.</param>
        public virtual void OnDrag(PointerEventData eventData)
        {
            var info = MyTouch.GetTouchInfo(touchName);
            if (info.PointerId != eventData.pointerId)
                return;
            info.IsDrag = true;
            info.Position = eventData.position * scaling;
            // 1024 is 32 squared. Once the drag reaches more than 32 units from the down point,
            // the click is cancelled even if the pointer comes back.
            if (1024 < info.DragVector.sqrMagnitude)
                info._isClickPrev = false;
        }

        /// <summary>ポインターダウンイベント処理.</summary>
        /// <param name="eventData">Event data.</param>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            var info = MyTouch.GetTouchInfo(touchName);
            // A second pointer cannot take over while one is pressed; the first keeps the record
            // until its up event.
            if (info.IsPressTouch)
                return;
            info.PointerId = eventData.pointerId;
            info.IsPressTouch = true;
            info.IsDown = true;
            info._isClickPrev = true;
            info.Position = eventData.position * scaling;
            info.OldPosition = info.Position;
            info.DownPosition = eventData.position * scaling;
        }

        /// <summary>ポインターアップイベント処理.</summary>
        /// <param name="eventData">Event data.</param>
        public virtual void OnPointerUp(PointerEventData eventData)
        {
            var info = MyTouch.GetTouchInfo(touchName);
            if (info.PointerId != eventData.pointerId)
                return;
            info.IsPressTouch = false;
            info.IsDrag = false;
            info.IsUp = true;
            // A press becomes a click only if no drag beyond 32 units cancelled it.
            if (info._isClickPrev)
            {
                info._isClickPrev = false;
                info.IsClick = true;
            }
        }
        #endregion

        #region 非公開関数
        /// <summary>更新処理.</summary>
        protected virtual void Update()
        {
            if (string.IsNullOrEmpty(unityAxesName))
                return;
            var info = MyTouch.GetTouchInfo(touchName);
            if (Input.GetButtonDown(unityAxesName))
                info.IsDown = true;
            // Tracked separately from IsPressTouch, so either input keeps IsPress true.
            info.IsPressUnity = Input.GetButton(unityAxesName);
        }

        /// <summary>遅い更新処理.</summary>
        protected virtual void LateUpdate()
        {
            var info = MyTouch.GetTouchInfo(touchName);
            info.IsDown = false;
            info.IsUp = false;
            info.IsClick = false;
            // Saving Position here makes DragDeltaVector the movement since the end of the
            // previous frame.
            info.OldPosition = info.Position;
        }
        #endregion

        public void Initialize()
        {
            var info = MyTouch.GetTouchInfo(touchName);
            info.IsDown = false;
            info.IsUp = false;
            info.IsClick = false;
            info.IsPressTouch = false;
            // Drops a held pointer press and any pending one-frame flags. IsDrag and IsPressUnity
            // are left as they are.
            info.OldPosition = info.Position;
        }
    }
}
