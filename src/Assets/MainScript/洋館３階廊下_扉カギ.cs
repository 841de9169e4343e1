/*
 * Locked door that accepts only the 洋館３階部屋03のカギ item. Searching while it is locked shows a locked
 * message. Using the key queues messages and a sound and then unlocks the door. Once saved, the
 * door hides itself at start.
 */
using UnityEngine;

namespace Game
{
    public class 洋館３階廊下_扉カギ : Script
    {
        private void Start()
        {
            base.Start();
            gameObject.SetActive(!IsSave);
        }
        public override bool IsRunUseItem(ItemData.Id id)
        {
            return id == ItemData.Id.洋館３階部屋03のカギ;
        }
        public override void RunUseItem(ItemData.Id id)
        {
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("カギをつかった[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddSe(SoundManager.Se.カギ外れる);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("扉のカギがあいた[tap]", true);
            // Saving, consuming one key and hiding the door all happen in this last queued step,
            // after the messages and sound have played.
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add(() =>
            {
                IsSave = true;
                SaveData.Instance.AddItemNum(id, -1);
                gameObject.SetActive(false);
            });
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }

        public override bool IsRunSearch()
        {
            return !IsSave;
        }

        public override void RunScript()
        {
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("カギがかかっている[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
    }
}
