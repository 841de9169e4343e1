/*
 * An obstacle object that is cleared with 水入りバケツ. The handler turns the player toward this object,
 * queues a message, then queues an action that gives back one バケツ, removes one 水入りバケツ, hides the
 * object and sets IsSave. Start hides the object when IsSave is already set.
 */
using UnityEngine;

namespace Game
{
    public class 洋館１階廊下_炎 : Script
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
            return (id == ItemData.Id.水入りバケツ);
        }

        //-----------------------------------
        // 使うアイテム変更スクリプト.
        //-----------------------------------
        public override void RunUseItem(ItemData.Id id)
        {
            // The look-at step is queued first, so the player faces the object before the message
            // appears.
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddCharaLookAtObj(FieldPlayer.Instance.gameObject, gameObject);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("火に水をかけた[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add(() =>
            {
                // Gives the empty バケツ back, so it can be refilled at one of the 水道 objects.
                SaveData.Instance.AddItemNum(ItemData.Id.バケツ, 1);
                SaveData.Instance.AddItemNum(ItemData.Id.水入りバケツ, -1);

                gameObject.SetActive(false);

                IsSave = true;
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
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("水と水をいれる容器を探しましょう[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
    }
}
