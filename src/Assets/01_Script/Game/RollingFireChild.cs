/*
 * Orbits this object around its parent's origin at a fixed radius, starting from its initial local
 * position, with Speed in degrees per second. Example: starting at (1,0) with Speed 90, it reaches
 * (0,1) after one second.
 */
using UnityEngine;

namespace Game
{
    public class RollingFireChild : MonoBehaviour
    {
        public float Speed;

        private float magnitude;
        private float angle;

        // 初期化
        private void Start()
        {
            magnitude = transform.localPosition.magnitude;
            angle = Mathf.Atan2(transform.localPosition.y, transform.localPosition.x) * Mathf.Rad2Deg;
        }

        // 更新
        private void FixedUpdate()
        {
            angle += Speed * Time.deltaTime;

            float radian = angle * Mathf.Deg2Rad;
            transform.localPosition = new Vector3(Mathf.Cos(radian) * magnitude, Mathf.Sin(radian) * magnitude);
        }

    }
}
