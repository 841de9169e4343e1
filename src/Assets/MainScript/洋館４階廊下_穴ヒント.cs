/*
 * Always-available hint that queues one message: get past the fallen floor by using a bridge-like
 * item near the hole.
 */
using UnityEngine;

namespace Game
{
    public class 洋館４階廊下_穴ヒント : Script
    {
        public override bool IsRunHint()
        {
            return true;
        }
        public override void RunHint()
        {
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("抜け落ちた床の先にいきましょう\n穴の近くで橋になりそうなアイテムを使うと渡れるようになります[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
    }

}
