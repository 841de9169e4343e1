/*
 * Each late update moves the main camera onto a chosen object, or leaves it where it is. When
 * clamping is on, it shifts the centre so the orthographic view stays inside a world rectangle.
 * Only x and y ever change.
 */
using UnityEngine;

namespace Game
{
    /// <summary>メインカメラの追従とスクロール範囲の制御</summary>
    public class CameraController : SingletonMonoBehaviour<CameraController>
    {
        /// <summary>追いかけるオブジェクト（nullなら追いかけない）</summary>
        public GameObject LookAtObject;

        /// <summary>表示をスクロール範囲内に収めるか</summary>
        public bool IsClamp;

        /// <summary>スクロール範囲（ワールド座標）</summary>
        public Rect ClampArea;

        /// <summary>カメラの位置をすぐに変える（zはそのまま）</summary>
        public Vector3 Position
        {
            set
            {
                Vector3 pos = IsClamp ? GetPositionIntoClampArea(value) : value;
                transform.position = new Vector3(pos.x, pos.y, transform.position.z);
            }
        }

        void LateUpdate()
        {
            if (LookAtObject)
            {
                Position = LookAtObject.transform.position;
            }
            else if (IsClamp)
            {
                Position = transform.position;
            }
        }

        /// <summary>カメラの表示がスクロール範囲に収まるようにした中心座標</summary>
        public Vector3 GetPositionIntoClampArea(Vector3 pos)
        {
            Camera cam = GetComponent<Camera>();
            float h = cam.orthographicSize;
            float w = h * cam.aspect;
            // Half-width w is the half-height times the aspect. With size 5 and aspect 0.5, w is
            // 2.5, so an area from x 0 to 20 keeps x between 2.5 and 17.5. An area narrower than 5
            // simply centres the camera.
            pos.x = (ClampArea.width < w * 2f) ? ClampArea.center.x : Mathf.Clamp(pos.x, ClampArea.xMin + w, ClampArea.xMax - w);
            pos.y = (ClampArea.height < h * 2f) ? ClampArea.center.y : Mathf.Clamp(pos.y, ClampArea.yMin + h, ClampArea.yMax - h);
            return pos;
        }
    }
}
