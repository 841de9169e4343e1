/*
 * Light-source hint offered only while the player holds none of the 洋館３階部屋03のカギ. It picks one
 * message from the inventory counts of 電池入りライト, ライト and 電池.
 */
using UnityEngine;

namespace Game
{
    public class 洋館３階部屋00_明かりヒント : Script
    {
        public override bool IsRunHint()
        {
            return SaveData.Instance.GetItemNum(ItemData.Id.洋館３階部屋03のカギ) == 0;
        }
        public override void RunHint()
        {
            // Checks go from the most advanced state down. A loaded light leaves only searching
            // the room, and no ライト means finding one. A ライト alone leads to one of two messages,
            // depending on whether a 電池 is already held.
            if (0 < SaveData.Instance.GetItemNum(ItemData.Id.電池入りライト))
            {
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("部屋の中をよく調べましょう[tap]", true);
            }
            else if (SaveData.Instance.GetItemNum(ItemData.Id.ライト) == 0)
            {
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("明かりになるものを探しましょう[tap]", true);
            }
            else if (0 < SaveData.Instance.GetItemNum(ItemData.Id.ライト))
            {
                if (0 < SaveData.Instance.GetItemNum(ItemData.Id.電池))
                {
                    SingletonMonoBehaviour<ScriptEngine>.Instance.Add("ライトに電池をいれましょう[tap]", true);
                }
                else
                {
                    SingletonMonoBehaviour<ScriptEngine>.Instance.Add("電池で動いているものを探して電池を抜きましょう[tap]", true);
                }
            }
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
    }
}
