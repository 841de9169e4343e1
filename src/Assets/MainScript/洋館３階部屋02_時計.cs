/*
 * Always searchable; searching queues one fixed message about the stopped clock and then runs the
 * ScriptEngine.
 */
using UnityEngine;

namespace Game
{
    public class 洋館３階部屋02_時計 : Script
    {
        public override bool IsRunSearch()
        {
            return true;
        }
        public override void RunScript()
        {
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("どうやら動いていないようだ\n針は１０：４３をさしている[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
    }
}
