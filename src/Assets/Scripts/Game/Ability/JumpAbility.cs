/*
 * Simulates a hop by keeping a separate height, JumpY, instead of moving the object's transform,
 * and offsets only the renderer's local y by that height. The caller sets JumpVelocity and then
 * IsJump to true. FixedUpdate integrates the height and clears IsJump on landing. LateUpdate keeps
 * the sprite sorted by its ground position.
 */
using UnityEngine;

namespace Game
{
    /// <summary>
    /// ジャンプ
    /// </summary>
    public class JumpAbility : MonoBehaviour
    {
        [HideInInspector]
        public float JumpY;
        [HideInInspector]
        public float JumpVelocity;

        /// <summary>
        /// While true, the setter disables the ground hit area so an airborne object does not
        /// register ground contact.
        /// </summary>
        bool _isJump;
        public bool IsJump
        {
            get
            {
                return _isJump;
            }
            set
            {
                _isJump = value;
                if (_fieldObject.GroundHitArea)
                {
                    _fieldObject.GroundHitArea.enabled = !value;
                }
            }
        }

        FieldObject _fieldObject;

        void Start()
        {
            _fieldObject = GetComponent<FieldObject>();
        }

        void LateUpdate()
        {
            // Subtracting JumpY sorts by ground position: at y=2 with JumpY=0.5 the order is
            // (2-0.5)*-100 = -150.
            if (_fieldObject.Renderer)
                _fieldObject.Renderer.sortingOrder = (int)((transform.position.y - JumpY) * -100.0f);
        }

        public void FixedUpdate()
        {
            if (IsJump)
            {
                if (SingletonMonoBehaviour<GameController>.Instance.IsUpdate)
                {
                    JumpY += JumpVelocity * Time.deltaTime;

                    // Gravity of 40 units/s² applies only while above ground, so the velocity
                    // given at take-off is added in full on the first step.
                    if (0.0f < JumpY)
                    {
                        JumpVelocity -= 40.0f * Time.deltaTime;
                    }

                    // Clamps landing to exactly zero and ends the jump, which re-enables the
                    // ground hit area through the IsJump setter.
                    if (JumpY < 0.0f)
                    {
                        JumpY = 0.0f;
                        IsJump = false;
                    }
                }

                // Runs even when GameController is not updating, so a paused jump stays drawn at
                // its current height.
                Vector3 pos = _fieldObject.Renderer.transform.localPosition;
                pos.y = JumpY;
                _fieldObject.Renderer.transform.localPosition = pos;
            }
        }
    }
}
