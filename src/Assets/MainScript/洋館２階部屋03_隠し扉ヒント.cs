/*
 * Offers a hint only while the Tobira script is not yet saved; the hint queues one tap-to-continue
 * message and then runs the ScriptEngine.
 */
using UnityEngine;

namespace Game
{
    public class 洋館２階部屋03_隠し扉ヒント : Script
    {
        public Script Tobira;
        public override bool IsRunHint()
        {
            return !Tobira.IsSave;
        }
        public override void RunHint()
        {
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("不自然にじゅうたんがしかれています\nじゅうたんの続く先の壁を調べてみましょう[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
    }
}
