/*
 * Supplies a single hint line for as long as the Script referenced by script has IsSave false.
 */
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;

namespace Game
{
    public class 氷ダンジョン03_壁こわし02ヒント : Script
    {
        public Script script;

        //-----------------------------------
        // ヒント変更チェック.
        //-----------------------------------
        public override bool IsRunHint()
        {
            // Depends only on the other script's state; this object's own IsSave is never read.
            return !script.IsSave;
        }

        //-----------------------------------
        // ヒント変更スクリプト.
        //-----------------------------------
        public override void RunHint()
        {
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("上の壁だけでなく横の壁にも注意しましょう[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
    }
}
