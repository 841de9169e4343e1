/*
 * Controls a cover object that hides a key. While this script's IsSave is false the cover stays
 * visible and the key stays hidden. Using ホウキ queues a message and then an action that sets IsSave
 * and swaps the two objects. The key object must carry a Script component, and its own IsSave
 * keeps it hidden once it has been taken.
 */
using UnityEngine;

namespace Game
{
    public class 庭_建物00落ち葉 : Script
    {
        public GameObject key;

        void Start () 
        {
            Show(IsSave);
        }

        void Show(bool flag)
        {
            gameObject.SetActive(!flag);
            // The key shows only when the cover is cleared and the key's own script is not yet
            // saved. An unset flag here also keeps the key hidden.
            key.SetActive(flag && !key.GetComponent<Script>().IsSave);
        }


        //-----------------------------------
        // 使うアイテム変更チェック.
        //-----------------------------------
        public override bool IsRunUseItem(ItemData.Id id)
        {
            return (id == ItemData.Id.ホウキ);
        }

        //-----------------------------------
        // 使うアイテム変更スクリプト.
        //-----------------------------------
        public override void RunUseItem(ItemData.Id id)
        {
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("足元の落ち葉を掃いた[tap]", true);
            // Queued after the message, so the cover disappears only once the player taps through
            // it.
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add(() => {
                IsSave = true;

                Show(IsSave);
            });
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }

        //-----------------------------------
        // ヒント変更チェック.
        //-----------------------------------
        public override bool IsRunHint()
        {
            return !IsSave;
        }

        //-----------------------------------
        // ヒント変更スクリプト.
        //-----------------------------------
        public override void RunHint()
        {
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("ほうきで落ち葉を掃きましょう[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }


    }
}
