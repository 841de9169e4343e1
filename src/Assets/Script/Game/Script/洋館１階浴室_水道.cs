/*
 * Accepts バケツ only to report that no water comes out. It turns the player toward this object and
 * queues that message, with no change to inventory or save state.
 */
using UnityEngine;

namespace Game
{
    public class 洋館１階浴室_水道 : Script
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
            // The look-at step is queued first, so the player faces this object before the message
            // appears.
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddCharaLookAtObj(FieldPlayer.Instance.gameObject, gameObject);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("水はでなかった[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
    }

}
