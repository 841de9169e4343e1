/*
 * Always searchable; searching queues one fixed message describing the painting and then runs the
 * ScriptEngine.
 */
using UnityEngine;

namespace Game
{
    public class 洋館３階部屋02_絵画03 : Script
    {
        public override bool IsRunSearch()
        {
            return true;
        }
        public override void RunScript()
        {
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("湖の景色がかかれている[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
    }
}
