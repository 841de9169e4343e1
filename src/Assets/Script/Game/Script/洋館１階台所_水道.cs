/*
 * Does the same exchange as 洋館１階トイレ_水道. Using バケツ queues two messages and then one action that
 * trades one バケツ for one 水入りバケツ in SaveData.
 */
using UnityEngine;

namespace Game
{
    public class 洋館１階台所_水道 : Script
    {
        //-----------------------------------
        // 使うアイテム変更チェック.
        //-----------------------------------
        public override bool IsRunUseItem(ItemData.Id id)
        {
            return (id == ItemData.Id.バケツ);
        }

        //-----------------------------------
        // 使うアイテム変更スクリプト.
        //-----------------------------------
        public override void RunUseItem(ItemData.Id id)
        {
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("水道から水を汲んだ[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("水入りバケツを手に入れた[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add(() =>
            {
                // The trade waits until the queued messages finish, and both counts change in the
                // same step.
                SaveData.Instance.AddItemNum(ItemData.Id.バケツ, -1);
                SaveData.Instance.AddItemNum(ItemData.Id.水入りバケツ, 1);
            });
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
    }
}
