/*
 * Supplies only a hint. The hint is offered while the Script assigned to script is not yet saved,
 * and it queues two hint lines.
 */
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;

namespace Game
{
    public class 氷ダンジョン03_壁こわし01ヒント : Script
    {
        public Script script;

        //-----------------------------------
        // ヒント変更チェック.
        //-----------------------------------
        public override bool IsRunHint()
        {
            // script must be assigned, and the hint stops once that script's IsSave turns true.
            return !script.IsSave;
        }

        //-----------------------------------
        // ヒント変更スクリプト.
        //-----------------------------------
        public override void RunHint()
        {
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("壁の奥側に注意して壊せそうな場所を探しましょう[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("うすくなっているところが壊せる場所です[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
    }
}
