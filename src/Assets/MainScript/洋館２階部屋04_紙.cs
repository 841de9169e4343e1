/*
 * Always searchable; searching queues a single fixed message about the switch puzzle and then runs
 * the ScriptEngine.
 */
using UnityEngine;

namespace Game
{
    public class 洋館２階部屋04_紙 : Script
    {
        public override bool IsRunSearch()
        {
            return true;
        }
        public override void RunScript()
        {
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("太陽と星と月のスイッチを決まった数だけ踏め[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
    }
}
