/*
 * A sturdier version of 洋館１階廊下_炎 that accepts two items. 水入りバケツ queues two messages and then an
 * action that turns it back into a バケツ while the object stays. 消火器 queues a message and then an
 * action that removes one 消火器, hides the object and sets IsSave. Start hides the object once
 * IsSave is set, and the hint is offered until then.
 */
using UnityEngine;

namespace Game
{
    public class 洋館１階廊下_炎大 : Script
    {
        void Start() 
        {
            gameObject.SetActive(!IsSave);
        }

        //-----------------------------------
        // 使うアイテム変更チェック.
        //-----------------------------------
        public override bool IsRunUseItem(ItemData.Id id)
        {
            return (id == ItemData.Id.水入りバケツ || id == ItemData.Id.消火器);
        }

        //-----------------------------------
        // 使うアイテム変更スクリプト.
        //-----------------------------------
        public override void RunUseItem(ItemData.Id id)
        {
            // The water is spent even though the object stays, so the player ends up with an empty
            // バケツ again.
            if (id == ItemData.Id.水入りバケツ)
            {
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("火に水をかけた[tap]", true);
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("しかし火の勢いが強くて効果がなかった[tap]", true);
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add(() =>
                {
                    SaveData.Instance.AddItemNum(ItemData.Id.バケツ, 1);
                    SaveData.Instance.AddItemNum(ItemData.Id.水入りバケツ, -1);
                });
            }
            else if(id == ItemData.Id.消火器)
            {
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("火に消火器をかけた[tap]", true);
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add(() =>
                {
                    // Removal waits until the message has been tapped through.
                    SaveData.Instance.AddItemNum(ItemData.Id.消火器, -1);
                    gameObject.SetActive(false);
                    IsSave = true;
                });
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
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("消火器を探しましょう[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("下の通路の奥の部屋にあります[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
    }
}
