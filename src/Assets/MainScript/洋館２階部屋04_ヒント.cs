/*
 * Gives a hint for the room's switch puzzle while switchScript is not yet saved. The hint is built
 * from three save flags, one per switch type, whose keys are exposed as static properties. With
 * all three flags set it gives every count and the first steps of the order. Otherwise it shows
 * each known count or ？ and names a room cue for every flag still missing.
 */
using UnityEngine;

namespace Game
{
    public class 洋館２階部屋04_ヒント : Script
    {
        public Script switchScript;

        public static string Save星 { get { return "洋館２階部屋04_ヒント_星"; } }
        public static string Save月 { get { return "洋館２階部屋04_ヒント_月"; } }
        public static string Save太陽 { get { return "洋館２階部屋04_ヒント_太陽"; } }

        public override bool IsRunHint()
        {
            return !switchScript.IsSave;
        }
        public override void RunHint()
        {
            var 星 = SaveData.Instance.IsFlag(Save星);
            var 月 = SaveData.Instance.IsFlag(Save月);
            var 太陽 = SaveData.Instance.IsFlag(Save太陽);

            if (星 && 月 && 太陽)
            {
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("星=７、月=８、太陽=６[tap]", true);
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("最初に踏むスイッチの順番は\n太陽、星、星、月、太陽……[tap]", true);
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("太陽の踏む回数とスイッチの数に注意すれば正解はわかりやすいでしょう[tap]", true);
            }
            else
            {
                // Example: with only the 星 flag set, this line reads 星=７、月=？、太陽=？, and the last
                // line lists the cues for 太陽 and 月.
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add($"星={(星 ? "７" : "？")}、月={(月 ? "８" : "？")}、太陽={(太陽 ? "６" : "？")}[tap]", true);
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("それぞれ床のスイッチを踏む回数を調べましょう[tap]", true);
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("踏む回数はこの階のどこかの部屋に隠されています[tap]", true);
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add($"怪しい部屋は{(!太陽 ? "『壁にヒビ』" : string.Empty)}{(!星 ? "『不自然なじゅうたん』" : string.Empty)}{(!月 ? "『床にホコリ』" : string.Empty)}がある部屋です[tap]", true);
            }
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
    }
}
