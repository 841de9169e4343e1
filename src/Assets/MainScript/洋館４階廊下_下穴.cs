/*
 * Floor that gives way the first time the player triggers it. Its children start hidden unless the
 * SaveName flag is set. RunScript plays a surprise icon and a sound, shows the children, waits 0.5
 * s, shows a message and stops the sound.
 */
using UnityEngine;

namespace Game
{
    public class 洋館４階廊下_下穴 : Script
    {
        void Start()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(SaveData.Instance.IsFlag(SaveName));
            }
        }

        public override bool IsRunOnTrigger()
        {
            return !IsSave;
        }

        public override void RunScript()
        {
            // Set immediately rather than in a queued step, so IsRunOnTrigger fails at once and
            // the collapse cannot start twice.
            IsSave = true;
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddShowEmotion("0", FieldPlayer.Instance.gameObject, EmotionIcon.Id.ビックリ);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddSe(SoundManager.Se.床がぬける);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add(() =>
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    transform.GetChild(i).gameObject.SetActive(true);
                }
            });
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddWait(0.5f);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("床が抜け落ちてしまった……[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddStopSe();
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
    }

}
