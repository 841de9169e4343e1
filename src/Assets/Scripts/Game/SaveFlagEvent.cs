/*
 * Mirrors a save flag into scene events. Start fires OnFlags or OffFlags for the current value.
 * Update polls every frame and fires only when the value changes.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Game
{
    public class SaveFlagEvent : MonoBehaviour
    {
        public SaveData.FlagId flag;

        public UnityEvent OnFlags;
        public UnityEvent OffFlags;

        bool oldFlag;

        void Start()
        {
            oldFlag = SaveData.Instance.IsFlag((SaveData.Flags)flag);
            if (oldFlag)
            {
                OnFlags.Invoke();
            }
            else
            {
                OffFlags.Invoke();
            }
        }

        void Update()
        {
            bool nowFlag = SaveData.Instance.IsFlag((SaveData.Flags)flag);
            // Only transitions fire, so a flag that stays set does not invoke OnFlags again each
            // frame.
            if (nowFlag && !oldFlag) OnFlags.Invoke();
            if (!nowFlag && oldFlag) OffFlags.Invoke();
            oldFlag = nowFlag;
        }
    }
}
