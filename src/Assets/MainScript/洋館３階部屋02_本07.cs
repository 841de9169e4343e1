/*
 * Always searchable; searching queues one fixed message about the books and then runs the
 * ScriptEngine.
 */
using UnityEngine;

namespace Game
{
    public class 洋館３階部屋02_本07 : Script
    {
        public override bool IsRunSearch()
        {
            return true;
        }
        public override void RunScript()
        {
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("とくに興味をひく本はない[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
    }
}
