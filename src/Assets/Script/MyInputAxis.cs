/*
 * Drives an on-screen virtual stick from the touch record named "Axis". While that touch drags and
 * the game controller's IsUpdate is set, the first drag point becomes the stick origin. Each frame
 * it computes the direction from finger to origin, optionally snaps it to eight or four
 * directions, then positions, rotates and stretches this Image between cursor and finger. The
 * finger's offset from the cursor, in image widths, goes into the static Axis, and IsDrag marks it
 * as valid. The image, origin and outputs are static, so every instance shares them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class MyInputAxis : MonoBehaviour
    {
        public enum DirectionType
        {
            All,
            Eight,
            Four,
        }

        public DirectionType _DrectionType;

        private static Image image;
        private static Vector2 startPosition;
        public static bool IsDrag;
        private static bool IsDragPrev;
        public static Vector2 Axis;

        void Start()
        {
            image = GetComponent<Image>();
            image.enabled = false;
        }

        void Update()
        {
            var info = MyTouch.GetTouchInfo("Axis");
            if (info.IsDrag && SingletonMonoBehaviour<GameController>.Instance.IsUpdate)
            {
                var cursorPosition = Vector2.zero;
                var degree = 0.0f;

                // On the first drag frame the touch point becomes both origin and cursor, and the
                // angle stays at 0.
                if (!IsDragPrev)
                {
                    IsDragPrev = true;
                    startPosition = info.Position;
                    cursorPosition = info.Position;
                }
                else if (_DrectionType == DirectionType.Eight)
                {
                    // v points from the finger back toward the origin. Atan2 gives −180..180,
                    // which is shifted to 0..360.
                    var v = startPosition - info.Position;
                    degree = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
                    if (degree < 0.0f) degree += 360.0f;

                    // Rounds to the nearest multiple of 45 by integer division: 100° → (int)122.5
                    // = 122 → 122/45 = 2 → 90°, and 350° gives 360°. The cursor is then placed |v|
                    // away from the finger along the snapped angle.
                    degree = (int)(degree + 22.5f) / 45 * 45;
                    var radian = degree * Mathf.Deg2Rad;
                    cursorPosition = (Vector2)(new Vector3(info.Position.x, info.Position.y, 0) + new Vector3(Mathf.Cos(radian), Mathf.Sin(radian), 0) * v.magnitude);
                }
                else if (_DrectionType == DirectionType.Four)
                {
                    var v = startPosition - info.Position;
                    degree = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
                    if (degree < 0.0f) degree += 360.0f;

                    // Same rounding to multiples of 90: 130° → 175 → 175/90 = 1 → 90°.
                    degree = (int)(degree + 45.0f) / 90 * 90;
                    var radian = degree * Mathf.Deg2Rad;
                    cursorPosition = (Vector2)(new Vector3(info.Position.x, info.Position.y, 0) + new Vector3(Mathf.Cos(radian), Mathf.Sin(radian), 0) * v.magnitude);
                }
                else
                {
                    var v = startPosition - info.Position;
                    degree = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
                    if (degree < 0.0f) degree += 360.0f;
                    // In free mode the cursor is simply the origin.
                    cursorPosition = startPosition;
                }

                var delta = info.Position - startPosition;


                // The image's own width is the maximum stick length, so size is the drag length as
                // a fraction of it.
                var size = (delta.magnitude) / (image.rectTransform).rect.width;

                // Past full length, the origin is dragged along behind the finger. For example,
                // with width 100 and a delta of (300, 0), size is 3, the origin becomes finger −
                // (100, 0) and size is clamped to 1. The cursor for this frame was already
                // computed from the old origin.
                if (size > 1.0f)
                {
                    startPosition = info.Position - delta / size;
                    size = 1.0f;
                }

                image.enabled = true;

                var localPosition = transform.localPosition;

                // Touch positions start at the bottom-left, so subtracting half the parent's size
                // gives a local position relative to the parent's centre.
                localPosition.x = cursorPosition.x - transform.parent.GetComponent<RectTransform>().rect.width / 2;
                localPosition.y = cursorPosition.y - transform.parent.GetComponent<RectTransform>().rect.height / 2;

                transform.localPosition = localPosition;

                // The angle points from finger to origin, and adding 180 turns the image to point
                // from the origin toward the finger.
                transform.localRotation = Quaternion.Euler(0.0f, 0.0f, degree + 180);

                var localscale = transform.localScale;
                localscale.x = size;
                transform.localScale = localscale;


                // For example, a finger 50 units right of the cursor with an image width of 100
                // gives an Axis of (0.5, 0).
                Axis = (info.Position - cursorPosition) / (image.rectTransform).rect.width;
                IsDrag = true;
            }
            else
            {
                image.enabled = false;
                IsDrag = false;
                IsDragPrev = false;
            }
        }
    }
}
