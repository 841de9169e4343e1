/*
 * Field object animated by an IxledexActor. State strings select the actor's action. While
 * GameController is updating and the state is walk, Update switches to wait once Move reports a
 * stop. Otherwise it turns the actor toward Move.NextPosition. Actor.Update2 runs every frame,
 * paused or not. It also runs once in Start after Awake has applied StartDirection.
 */
using UnityEngine;

namespace Game
{
    public class FieldCharacter : FieldObject
    {
        public const string STATE_WAIT = "wait";
        public const string STATE_WALK = "walk";

        protected string state;
        
        public IxledexActor Actor;
        public IxledexActor.Direction StartDirection = IxledexActor.Direction.Down;

        public void Awake()
        {
            base.Awake();
            this.Actor.SetDirection(StartDirection);
        }

        public void Start()
        {
            base.Start();
            this.Actor.Update2();
        }

        public void Update()
        {
            if (SingletonMonoBehaviour<GameController>.Instance.IsUpdate)
            {
                if (this.state == STATE_WALK)
                {
                    if (Move.IsStop)
                    {
                        SetState(STATE_WAIT);
                    }
                    else
                    {
                        var diffV = (Move.NextPosition - this.transform.position);
                        // Skips turning when the next point is within 0.05 units, where the angle
                        // would be unreliable.
                        if (0.05f< diffV.magnitude)
                        {
                            // The angle is in degrees counter-clockwise from +x: a step straight
                            // up, (0,1), gives 90.
                            var angle = Mathf.Atan2(diffV.y, diffV.x);
                            var dir = angle * Mathf.Rad2Deg;
                            this.Actor.ChangeDirection(dir);
                        }
                    }
                }
            }

            this.Actor.Update2();
        }

        public string GetState()
        {
            return this.state;
        }

        public virtual void SetState(string state)
        {
            this.state = state;
            // Any other state string is stored but leaves the actor's action unchanged. Overrides
            // can add states.
            switch (state)
            {
                case STATE_WAIT:
                    this.Actor.SetAction(IxledexActor.Action.Wait);
                    break;
                case STATE_WALK:
                    this.Actor.SetAction(IxledexActor.Action.Walk);
                    break;
            }
        }
    }
}
