/*
 * Collapsed stairs that can always be searched, giving one fixed message. They also always offer a
 * two-message hint about climbing down with an item fixed somewhere solid.
 */
using UnityEngine;
namespace Game
{
    public class 洋館４階廊下_抜け落ちた階段 : Script
    {
        public override bool IsRunSearch()
        {
            return true;
        }
        public override void RunScript()
        {
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("階段が抜け落ちている[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
        public override bool IsRunHint()
        {
            return true;
        }
        public override void RunHint()
        {
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("下につたっておりれそうなアイテムを使いましょう[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("使う場所はしっかりと固定できる場所に使いましょう[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
    }

}
