/*
 * Grants an item once per save. Searching queues an action that sets a per-object flag, adds one
 * ItemId to the inventory and applies the configured Got effect, followed by a found message.
 * Start reapplies that effect when the flag is already set, so a collected object stays hidden or
 * swapped after a reload. A Lock component on the same object blocks searching until it is
 * unlocked.
 */
using UnityEngine;
using System;
using Game;

namespace Game
{
    public class ItemGet : Script
    {
        public ItemId ItemId;
        public SaveData.FlagId SaveFlag;

        [Serializable]
        public class GotEnum : EnumString<Got>
        {

        }
        public GotEnum GotType;
        public enum Got
        {
            None,
            NoneNoMessage,      //なにもオブジェクトを消さない。
            Hide,               //オブジェクトを隠す。
            ImageChange,        //画像を差し替える。
        }
        public Sprite ImageChange;

        // Use this for initialization
        protected new void Start()
        {
            base.Start();

            // Only restores the collected look on load; no item is added here.
            if (SaveData.Instance.IsFlag(SaveName))
            {
                Get();
            }
        }

        protected override string SaveName
        {
            get
            {
                // The suffix keeps this flag apart from other flags built on the same base name,
                // such as a Lock's "_UnLock".
                return base.SaveName + "_ItemGet";
            }
        }

        public override bool IsRunSearch()
        {
            var _lock = GetComponent<Lock>();
            if (_lock && !_lock.unLocked)
            {
                return false;
            }

            // Once collected, NoneNoMessage and ImageChange objects stop responding, while None
            // still runs and shows the nothing-found message.
            if (SaveData.Instance.IsFlag(SaveName))
            {
                if (GotType == Got.NoneNoMessage || GotType == Got.ImageChange)
                    return false;
            }

            return true;
        }
        public override void RunScript()
        {
            // The same message is used when ItemId is None, so an unconfigured object never grants
            // anything.
            if ((SaveData.Instance.IsFlag(SaveName)) || (ItemId.value == ItemData.Id.None))
            {
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("めぼしいものはない[tap]", true);
            }
            else
            {
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add(() =>
                {
                    SaveData.Instance.SetFlag(SaveName, true);
                    SaveData.Instance.AddItemNum((ItemData.Id)(ItemId), 1);
                    Get();
                });

                SingletonMonoBehaviour<ScriptEngine>.Instance.Add($"{ItemData.GetName(((ItemData.Id)ItemId))}を手に入れた[tap]", true);
            }

            // Starts the engine only if it is idle; otherwise the queued steps are just appended
            // to the running script.
            if (SingletonMonoBehaviour<ScriptEngine>.Instance.IsEnd)
            {
                SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
            }
        }

        private void Get()
        {
            switch (GotType.value)
            {
                case Got.Hide:
                    gameObject.SetActive(false);
                    break;
                case Got.ImageChange:
                    GetComponent<SpriteRenderer>().sprite = ImageChange;
                    break;

                case Got.None:
                    break;
                case Got.NoneNoMessage:
                    break;
            }
        }
    }
}
