/*
 * Locked door. It uses a save flag named from the scene and object names. It hides itself at Start
 * if the flag is already set. While the flag is unset it answers searches by running LockText
 * through ScriptEngine.
 */
using UnityEngine;

namespace Game
{
    public class LockDoor : Script
    {
        public string LockText = "カギがない！[tap]";

        bool old;

        string SaveFlagString;

        void Start()
        {
            // A door named Door in scene Town gets the key Town_Door, so doors with the same name
            // in one scene share a flag.
            SaveFlagString = this.gameObject.scene.name + "_" + this.gameObject.name;
            if (SaveData.Instance.IsFlag(SaveFlagString))
            {
                SaveData.Instance.SetFlag(SaveFlagString, true);
                gameObject.SetActive(false);
            }
        }

        public override bool IsRunSearch()
        {
            return !SaveData.Instance.IsFlag(SaveFlagString);
        }

        public override void RunScript()
        {
            // The text is queued first and then run, so the message includes its [tap] wait.
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add(LockText);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
    }
}
