/*
 * Drives a 2D rigidbody toward a target point at a constant speed during physics steps, then stops
 * and raises GoalCallback once within 0.05 units of it. Setting NextPosition takes only x and y
 * and clears the stop flag, so movement resumes on the next FixedUpdate. Stop zeroes the velocity
 * and moves the target onto the current position, and Start does the same, so nothing moves until
 * a target is set.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Game
{
    /// <summary>
    /// 指定の位置に移動する
    /// </summary>
    public class MoveAbility : MonoBehaviour
    {
        public float Speed;

        Rigidbody2D rb;

        [HideInInspector]
        public UnityEvent GoalCallback;

        Vector3 _nextPosition;
        public Vector3 NextPosition
        {
            get
            {
                return _nextPosition;
            }
            set
            {
                // Only x and y are copied; the stored z is left as it was, and the arrival check
                // in FixedUpdate measures 2D distance anyway.
                _nextPosition.x = value.x;
                _nextPosition.y = value.y;
                _isStop = false;
            }
        }

        void Awake()
        {
            // Assigned in Awake, so any Speed value set in the inspector is overwritten with 1.
            Speed = 1.0f;
            rb = GetComponent<Rigidbody2D>();
            rb.mass = 1;
            rb.drag = 10.0f;
        }

        // Start is called before the first frame update
        public void Start()
        {
            Stop();
            InitPosition(this.transform.position);
        }

        public void FixedUpdate()
        {
            if (_isStop) return;

            float length = Vector2.Distance(_nextPosition, this.transform.position);
            if (length < 0.05f)
            {
                Stop();
                //throwのとき、Nextしたところにすぐ戻りたくないので
                _nextPosition = this.transform.position;
                // Invoked after Stop has set the stop flag, so a listener that assigns
                // NextPosition here restarts the movement.
                GoalCallback.Invoke();
            }
            else
            {
                Vector2 diffV = _nextPosition - this.transform.position;
                // The angle is turned back into a unit vector, e.g. diff (3,4) gives about 53.13
                // degrees and velocity (0.6,0.8) times Speed.
                float angle = Mathf.Atan2(diffV.y, diffV.x);

                Vector2 velo = new Vector2(Mathf.Cos(angle) , Mathf.Sin(angle)) * Speed;

                rb.velocity = velo;
            }
        }

        public Vector2 GetAngleVector()
        {
            // When the target equals the current position this yields the zero vector.
            return (Vector2)(_nextPosition - this.transform.position).normalized;
        }

        public float GetAngle()
        {
            Vector3 diffV = _nextPosition - this.transform.position;
            float angle = Mathf.Atan2(diffV.y, diffV.x) * Mathf.Rad2Deg;
            // Maps Atan2's -180..180 range onto 0..360, e.g. diff (0,-1) gives -90, returned as
            // 270.
            if (angle < 0) angle += 360;
            return angle;
        }

        bool _isStop;

        public virtual bool IsStop
        {
            get
            {
                return _isStop;
            }
        }

        public virtual void Stop()
        {
            _isStop = true;
            rb.velocity = Vector2.zero;
            //throwのとき、Nextしたところにすぐ戻りたくないので
            _nextPosition = this.transform.position;
        }

        public void InitPosition(Vector3 position)
        {
            Vector3 v = position;
            v.z = this.transform.position.z;
            this.transform.position = v;

            _nextPosition = this.transform.position;
        }
    }
}
