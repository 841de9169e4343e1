/*
 * Shared per-name touch state. Pointer and Unity-button presses combine into IsPress, and the drag
 * vectors and the drag angle in degrees are derived from the three stored positions.
 */
using UnityEngine;

namespace Game
{
    public class MyTouchInfo
    {
        public bool IsPressUnity;
        public bool IsPressTouch;

        public bool IsDown;
        public bool IsUp;
        public bool IsClick;
        public bool _isClickPrev;
        public bool IsDrag;
        public bool IsPress { get { return IsPressTouch || IsPressUnity; } }

        public int PointerId;
        public Vector2 DownPosition;
        public Vector2 Position;
        public Vector2 OldPosition;
        public Vector2 DragDeltaVector { get { return Position - OldPosition; } }
        public Vector2 DragVector { get { return Position - DownPosition; } }
        public float DragAngle { get { return Mathf.Atan2(DragVector.y, DragVector.x) * Mathf.Rad2Deg; } }
    }
}
