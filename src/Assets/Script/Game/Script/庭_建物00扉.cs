/*
 * Runs a door object whose opened state is the save flag under SaveName, and Start hides the door
 * once that flag is set. Using ライター only sets the in-memory lighter field and queues a message.
 * Using the key after that sets the flag, hides the door, removes one key and queues the opened
 * message; using the key first queues a failure message instead. Each handler queues lines on the
 * ScriptEngine singleton and then calls Run to play them. RunHint picks one hint from the counts
 * held of the key, lighter, ライターオイルぎれ and オイル.
 */
using UnityEngine;

namespace Game
{
    public class 庭_建物00扉 : Script
    {
        /// <summary>
        /// This field is not part of the save data, so every new instance starts false, for example
        /// after the scene reloads, and the key must be heated again before it turns.
        /// </summary>
        bool lighter = false;

        void Start () 
        {
            base.Start ();
         
            // 扉.
            gameObject.SetActive(!SaveData.Instance.IsFlag(SaveName));
        }


        //-----------------------------------
        // 使うアイテム変更チェック.
        //-----------------------------------
        public override bool IsRunUseItem(ItemData.Id id)
        {
            return (id == ItemData.Id.庭建物00のカギ || id == ItemData.Id.ライター);
        }

        //-----------------------------------
        // 使うアイテム変更スクリプト.
        //-----------------------------------
        public override void RunUseItem(ItemData.Id id)
        {
            if (id == ItemData.Id.ライター)
            {
                // Set at once rather than in a queued action, so the next key use in the same
                // session succeeds. The lighter itself is never consumed.
                lighter = true;
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("カギをライターであぶって熱した[tap]", true);
            }
            else
            {
                // Any id other than ライター reaches this branch. IsRunUseItem admits only the key
                // besides the lighter.
                if(lighter)
                {
                    // The flag, the deactivation and the key removal all happen right away, before
                    // the queued message plays.
                    SaveData.Instance.SetFlag(SaveName, true);
                    gameObject.SetActive(false);

                    SaveData.Instance.AddItemNum(ItemData.Id.庭建物00のカギ, -1);
                    SingletonMonoBehaviour<ScriptEngine>.Instance.Add("カギがあいた[tap]", true);
                }
                else
                {
                    SingletonMonoBehaviour<ScriptEngine>.Instance.Add("カギが回らなかった\nどうやらカギ穴が凍って回せなくなっているようだ[tap]", true);
                }

            }

            // Plays whatever lines the chosen branch queued above.
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }

        //-----------------------------------
        // 調べる変更チェック.
        //-----------------------------------
        public override bool IsRunSearch()
        {
            // Examining gives the locked message only while the door's flag is unset.
            return !SaveData.Instance.IsFlag(SaveName);
        }

        //-----------------------------------
        // 調べる変更スクリプト.
        //-----------------------------------
        public override void RunScript()
        {
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("カギがかかっている[tap]", true);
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
            // The checks run top to bottom and the first match wins. For example, holding one key,
            // no ライター, one ライターオイルぎれ and one オイル skips the first two checks and picks the
            // oil-filling hint. Holding no key at all always gives the key hint, whatever else is
            // held.
            if(0 >= SaveData.Instance.GetItemNum(ItemData.Id.庭建物00のカギ))
            {
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("カギを探しましょう\nカギは屋外にあります[tap]", true);
            }
            else if( 1 <= SaveData.Instance.GetItemNum(ItemData.Id.ライター))
            {
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("ライターを使って凍ったカギ穴をとかしましょう[tap]", true);
            }
            else if (1 <= SaveData.Instance.GetItemNum(ItemData.Id.ライターオイルぎれ) && 1 <= SaveData.Instance.GetItemNum(ItemData.Id.オイル))
            {
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("ライターにオイルをいれましょう[tap]", true);
            }
            else if (1 <= SaveData.Instance.GetItemNum(ItemData.Id.ライターオイルぎれ))
            {
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("ライターのオイルを探しましょう\nオイルは他の建物内にあります[tap]", true);
            }
            else
            {
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("ライターを探しましょう\nライターは他の建物内にあります[tap]", true);
            }
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }


    }
}
