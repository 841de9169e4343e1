/*
 * Handles an obstacle object, and Start hides it when the save flag under SaveName is set. Using
 * カマ queues a message, then two sound effects each followed by a 0.3 second wait, then an action
 * that sets IsSave and hides the object. Examining always queues a plain message. The hint depends
 * on whether any カマ is held.
 */
using UnityEngine;

namespace Game
{
    public class 庭_蔦 : Script
    {
        void Start () 
        {
            base.Start ();

            gameObject.SetActive(!SaveData.Instance.IsFlag(SaveName));
        }

        //-----------------------------------
        // 使うアイテム変更チェック.
        //-----------------------------------
        public override bool IsRunUseItem(ItemData.Id id)
        {
            return (id == ItemData.Id.カマ);
        }

        //-----------------------------------
        // 使うアイテム変更スクリプト.
        //-----------------------------------
        public override void RunUseItem(ItemData.Id id)
        {
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("ツタにカマで切りかかった[tap]", true);
            // The two sound-and-wait pairs queue about 0.6 seconds of sound before the object
            // disappears.
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddSe(SoundManager.Se.カマ);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddWait(0.3f);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddSe(SoundManager.Se.カマ);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddWait(0.3f);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add(() => {
                // Setting IsSave and hiding the object wait until all the queued messages and
                // sounds before them have played.
                IsSave = true;
                gameObject.SetActive(false);
            });
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }

        //-----------------------------------
        // 調べる変更チェック.
        //-----------------------------------
        public override bool IsRunSearch()
        {
            // Always true, so examining works whenever the object is active.
            return true;
        }

        //-----------------------------------
        // 調べる変更スクリプト.
        //-----------------------------------
        public override void RunScript()
        {
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("ツタが茂っている[tap]", true);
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
            // Any count above zero picks the hint to use the item. A count of zero picks the hint
            // to go and find it.
            if(0 < SaveData.Instance.GetItemNum(ItemData.Id.カマ))
            {
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("ツタをカマできりましょう[tap]", true);
            }
            else
            {
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("ツタをきるカマを探しましょう\nカマは建物内にあります[tap]", true);
            }
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
    }
}
