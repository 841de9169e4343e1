/*
 * Moves a trap in a straight line until it hits something, then pauses and slides back. Attack
 * sets the outward and return vectors for a direction and switches to Attack. FixedUpdate moves
 * along the current vector each physics step through UpdateMove, which box-casts ahead and snaps
 * the trap against the first collider that isn't part of itself. A hit on the way out enters
 * ReversePrev and schedules, through DelayActionManager, a switch to Reverse one second later. A
 * hit on the way back returns the trap to Idole, ready for another Attack.
 */
using UnityEngine;

namespace Game
{
    public class SyurikenTrap : MonoBehaviour
    {
        public enum State
        {
            Idole,
            Attack,
            ReversePrev, //移動方向を変えるので時間を待機させる用の待ち
            Reverse,
        }


        public float attackSpeed;
        public float reverseSpeed;
        /// <summary>
        /// Public so the trigger children can check for Idole before starting an attack.
        /// </summary>
        public State _state;
        private Direction _attackDirection;

        /// <summary>
        /// Side length of the square probe. It is also the distance kept between transform.position
        /// and a surface the trap stops against.
        /// </summary>
        private float _radius = 0.4f;
        /// <summary>
        /// The probe is centred this far above transform.position.
        /// </summary>
        private Vector2 _offset = new Vector2(0, 0.125f);

        private Vector3 _attackVector;
        private Vector3 _reverseVector;

        private int layerMask;

        // 初期化
        void Start()
        {
            layerMask = LayerMask.GetMask("Map", "Default", "Gimmick");
        }

        // 更新
        void FixedUpdate()
        {
            switch (_state)
            {
                case State.Attack:
                    if (UpdateMove(_attackVector * Time.deltaTime))
                    {
                        _state = State.ReversePrev;
                        // Until the delayed callback sets Reverse, ReversePrev has no case here,
                        // so the trap stays still just as in Idole.
                        SingletonMonoBehaviour<DelayActionManager>.Instance.RunAction(gameObject, 1f, () =>
                        {
                            _state = State.Reverse;
                        });
                    }
                    break;
                case State.Reverse:
                    if (UpdateMove(_reverseVector * Time.deltaTime))
                    {
                        _state = State.Idole;
                    }
                    break;
            }
        }

        private bool UpdateMove(Vector3 vec)
        {
            Vector3 pos = transform.position;
            pos.x += _offset.x;
            pos.y += _offset.y;

            // Looks 0.1 units ahead in vec's direction from the offset centre, on the Map, Default
            // and Gimmick layers.
            RaycastHit2D[] hits = Physics2D.BoxCastAll(pos, new Vector2(_radius, _radius), 0, vec, 0.1f, layerMask);

            for (int i = 0; i < hits.Length; i++)
            {
                // Colliders on the trap itself or its children are ignored, so it doesn't stop
                // against its own parts.
                if (hits[i].collider != null && !hits[i].collider.gameObject.transform.IsChildOf(transform))
                {
                    Vector3 p = transform.position;
                    // Only the axis of movement is adjusted. Example: moving left, a hit at x=3
                    // puts the trap at x=3.4 and leaves y unchanged.
                    if (vec.x < 0)
                    {
                        p.x = hits[i].point.x + _radius;

                    }
                    else if (0 < vec.x)
                    {
                        p.x = hits[i].point.x - _radius;
                        
                    }
                    else if (vec.y < 0)
                    {
                        p.y = hits[i].point.y + _radius;
                       
                    }
                    else if (0 < vec.y)
                    {
                        p.y = hits[i].point.y - _radius;
                        
                    }

                    transform.position = p;
                    // On a hit the snap replaces this step's movement, and Translate is skipped.
                    return true;
                }
            }
            // Translate with no Space argument moves in the trap's local space.
            transform.Translate(vec);
            return false;
        }

        public void Attack(Direction dir)
        {
            // The return speed is set separately from the attack speed, so the return trip can
            // differ in speed from the strike.
            _state = State.Attack;
            _attackDirection = dir;
            switch (_attackDirection)
            {
                case Direction.Up:
                    _attackVector = new Vector3(0, attackSpeed);
                    _reverseVector = new Vector3(0, -reverseSpeed);
                    break;
                case Direction.Down:
                    _attackVector = new Vector3(0, -attackSpeed);
                    _reverseVector = new Vector3(0, reverseSpeed);
                    break;
                case Direction.Left:
                    _attackVector = new Vector3(-attackSpeed, 0);
                    _reverseVector = new Vector3(reverseSpeed, 0);
                    break;
                case Direction.Right:
                    _attackVector = new Vector3(attackSpeed, 0);
                    _reverseVector = new Vector3(-reverseSpeed, 0);
                    break;
            }
        }
    }
}
