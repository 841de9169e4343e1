/*
 * Cycles a spike trap between raised and lowered, driven by which idle state the Animator's base
 * layer is in. Update counts time only while the needle sits in the DownIdole or UpIdole state, so
 * transition animations don't count toward the intervals. When UpInterval or DownInterval elapses,
 * it toggles the collider and fires the Up or Down trigger. Stop freezes the cycle in the lowered
 * position.
 */
using UnityEngine;

namespace Game
{
    public class GroundNeedle : MonoBehaviour
    {
        public float UpInterval;
        public float DownInterval;

        /// <summary>
        /// Seconds spent in the current idle state. It is reset to zero on each trigger, so every
        /// interval is measured from the start of that idle.
        /// </summary>
        private float _intervalCount;

        private Animator _animator;
        private Collider2D _collider;
        private bool _isStop;

        // 初期化
        private void Start()
        {
            _animator = GetComponent<Animator>();
            _collider = GetComponent<Collider2D>();
        }

        // 更新
        private void Update()
        {
            if (_isStop)
            {
                return;
            }

            AnimatorStateInfo animatorStateInfo = _animator.GetCurrentAnimatorStateInfo(0);

            if (animatorStateInfo.IsName("針山00_DownIdole"))
            {
                _intervalCount += Time.deltaTime;

                if (UpInterval <= _intervalCount)
                {
                    // The collider is switched on as the Up trigger fires, not when UpIdole is
                    // reached.
                    _collider.enabled = true;
                    _animator.SetTrigger("Up");
                    _intervalCount = 0;
                }
            }
            else if (animatorStateInfo.IsName("針山00_UpIdole"))
            {
                _intervalCount += Time.deltaTime;

                if (DownInterval <= _intervalCount)
                {
                    _collider.enabled = false;
                    _animator.SetTrigger("Down");
                    _intervalCount = 0;
                }
            }
        }

        /// <summary>
        /// 上下をやめて下がったままにする
        /// </summary>
        public void Stop()
        {
            _isStop = true;
            _collider.enabled = false;
            // Down is only triggered when the needle is not already in DownIdole, so a needle
            // already at rest isn't left with an unused trigger set.
            if (!_animator.GetCurrentAnimatorStateInfo(0).IsName("針山00_DownIdole"))
            {
                _animator.SetTrigger("Down");
            }
        }
    }
}
