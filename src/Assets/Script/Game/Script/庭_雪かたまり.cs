/*
 * Manages a snow block that is melted in two steps. Using ガソリン queues a sound and a message, then
 * removes one ガソリン and sets a separate save flag named by SaveGasorin. Using ライター after that flag
 * is set queues a message, then an action that starts a sound and shows the fire object, then a 2
 * second wait, then an action that stops the sound, sets IsSave and hides the block. Without the
 * flag, ライター only queues a failure message. Start hides the block once IsSave is set and always
 * hides fire.
 */
using UnityEngine;

namespace Game
{
    public class 庭_雪かたまり : Script
    {
        public GameObject fire;

        /// <summary>
        /// This flag key is built from SaveName. A SaveName of "A" gives "A_ガソリン", so each block
        /// keeps its own poured state.
        /// </summary>
        string SaveGasorin { get { return SaveName + "_ガソリン"; } }

        void Start () 
        {
            base.Start();
            gameObject.SetActive(!IsSave);

            // 火はしない.
            fire.SetActive(false);
        }

        //-----------------------------------
        // 使うアイテム変更チェック.
        //-----------------------------------
        public override bool IsRunUseItem(ItemData.Id id)
        {
            return (id == ItemData.Id.ガソリン || id == ItemData.Id.ライター);
        }

        //-----------------------------------
        // 使うアイテム変更スクリプト.
        //-----------------------------------
        public override void RunUseItem(ItemData.Id id)
        {
            if(id == ItemData.Id.ガソリン)
            {
                SingletonMonoBehaviour<ScriptEngine>.Instance.AddSe(SoundManager.Se.水をそそぐ);
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("雪にガソリンをふりそそいだ[tap]", true);
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add(() => {
                    // The inventory and the flag change only when this queued action runs, after
                    // the message has been tapped through.
                    SaveData.Instance.AddItemNum(ItemData.Id.ガソリン, -1);
                    SaveData.Instance.SetFlag(SaveGasorin, true);
                });
            }
            else if(id == ItemData.Id.ライター)
            {
                // The lighter is not consumed in either case.
                if(SaveData.Instance.IsFlag(SaveGasorin))
                {
                    SingletonMonoBehaviour<ScriptEngine>.Instance.Add("雪にふりかけたガソリンに火をつけた[tap]", true);
                    SingletonMonoBehaviour<ScriptEngine>.Instance.Add(() =>
                    {
                        // The sound and the fire start inside a queued action, so they begin after
                        // the message rather than when the handler is called.
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.雪をガソリンで溶かす);
                          fire.SetActive(true);
                    });
                    // The fire stays visible for this wait before the block is removed.
                    SingletonMonoBehaviour<ScriptEngine>.Instance.AddWait(2.0f);
                    SingletonMonoBehaviour<ScriptEngine>.Instance.Add(() => {
                        // Stops the sound effect started above before the block is hidden.
                        SingletonMonoBehaviour<SoundManager>.Instance.StopSe();
                        IsSave = true;
                        gameObject.SetActive(false);
                    });
                }
                else
                {
                    SingletonMonoBehaviour<ScriptEngine>.Instance.Add("ライターの火では溶けそうにない[tap]", true);
                }

            }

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
            // Order matters here. A block that already has the flag always gets the lighter hint,
            // even if more ガソリン is held.
            if(SaveData.Instance.IsFlag(SaveGasorin))
            {
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("ライターでガソリンに火をつけましょう[tap]", true);
            }
            else if(1 <= SaveData.Instance.GetItemNum(ItemData.Id.ガソリン))
            {
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("ガソリンを雪にかけましょう[tap]", true);
            }
            else
            {
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("雪をとかすためのガソリンを探しましょう[tap]", true);
            }
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }


    }
}
