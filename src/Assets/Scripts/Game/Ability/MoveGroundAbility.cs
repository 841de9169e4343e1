/*
 * Slides a Rigidbody2D to a target point at constant speed. MoveTo records the target, zeroes the
 * velocity, and replaces the constraints with rotation-only freezing after saving the old ones.
 * Each FixedUpdate points the velocity straight at the target. Within 0.1 units it stops and
 * restores the saved constraints.
 */
using UnityEngine;
using static Game.MoveAbility;

namespace Game
{
    /// <summary>
    /// 指定の位置グラウンドを滑る
    /// </summary>
    public class MoveGroundAbility : MonoBehaviour
    {
        bool _isMove;
        Vector2 _toPosition;
        float _speed;

        RigidbodyConstraints2D _prevConstraints;
        Rigidbody2D _rb;

        public bool IsMove
        {
            get
            {
                return _isMove;
            }
        }

        void Start()
        {
            _rb = GetComponent<Rigidbody2D>();
        }

        public void MoveTo(Vector3 to, float speed)
        {
            _isMove = true;
            _speed = speed;
            _toPosition = to;

            // The Rigidbody2D is looked up here rather than through _rb, so MoveTo does not depend
            // on Start having run.
            var rb = GetComponent<Rigidbody2D>();
            _prevConstraints = rb.constraints;
            rb.velocity = Vector2.zero;
            rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        }

        void FixedUpdate()
        {
            if (!_isMove) return;

            // The target's z was dropped when it was stored, so only x and y count toward arrival.
            var nowPosition = (Vector2)this.transform.position;
            var diffV = _toPosition - nowPosition;
            // A squared distance of 0.01 means the move ends within 0.1 units of the target.
            if (diffV.sqrMagnitude < 0.01f)
            {
                _isMove = false;
                _rb.velocity = Vector2.zero;
                _rb.constraints = _prevConstraints;
            }
            else
            {
                _rb.velocity = diffV.normalized * _speed;
            }
        }
    }
}
