/*
 * Short invincibility period. Assigning IsMuteki disables every Collider2D on the first child
 * HitArea and starts a countdown of Time seconds. Update, only while GameController is updating,
 * runs the countdown and blinks the renderer. When the countdown ends it shows the renderer and
 * re-enables those colliders.
 */
using UnityEngine;

namespace Game
{
    /// <summary>
    /// 無敵
    /// </summary>
    public class MutekiAbility : MonoBehaviour
    {
        /// <summary>
        /// This field hides UnityEngine.Time inside the class, so the frame delta is read by its
        /// full name.
        /// </summary>
        public float Time = 0.7f;

        float TimeCount;

        FieldObject fieldObject;
        HitArea hitArea;

        void Start()
        {
            TimeCount = 0.0f;
            fieldObject = GetComponent<FieldObject>();
            hitArea = GetComponentInChildren<HitArea>();
        }

        public void Update()
        {
            if (SingletonMonoBehaviour<GameController>.Instance.IsUpdate)
            {
                if (0.0f < TimeCount)
                {
                    TimeCount -= UnityEngine.Time.deltaTime;
                    if (TimeCount <= 0.0f)
                    {
                        fieldObject.Renderer.enabled = true;

                        if (hitArea)
                        {
                            var array = hitArea.GetComponents<Collider2D>();
                            for (int i = 0; i < array.Length; i++)
                            {
                                array[i].enabled = true;
                            }
                        }
                    }
                    else
                    {
                        // Toggles every 0.05 s of the countdown. At 0.68 s, 13 is odd and the
                        // sprite is hidden; at 0.64 s, 12 is even and it is shown.
                        fieldObject.Renderer.enabled = (((int)(TimeCount * 20.0f)) % 2) == 0;
                    }
                }
            }
        }

        public bool IsMuteki
        {
            get
            {
                // True only while the countdown is above zero.
                return 0.0f < TimeCount;
            }

            set
            {
                // Any assignment, true or false, restarts the full countdown.
                TimeCount = Time;

                if (hitArea)
                {
                    var array = hitArea.GetComponents<Collider2D>();
                    for (int i = 0; i < array.Length; i++)
                    {
                        array[i].enabled = false;
                    }
                }
            }
        }
    }
}
