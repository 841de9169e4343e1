/*
 * Clock that can always be searched, with three outcomes. After its SaveName flag is set it shows
 * an emptied message. Without a ライト it is plain scenery. With a ライト it yields one 電池 and sets the
 * flag, so the battery is given only once.
 */
using UnityEngine;

namespace Game
{
    public class 洋館３階部屋01_時計 : Script
    {
        public override bool IsRunSearch()
        {
            return true;
        }
        public override void RunScript()
        {
            if (SaveData.Instance.IsFlag(SaveName))
            {
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("電池を抜き取られた時計は静かにたたずんでいる[tap]", true);
            }
            else if (SaveData.Instance.GetItemNum(ItemData.Id.ライト) == 0)
            {
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("へんてつのない時計だ\n正確に針を刻んでいる[tap]", true);
            }
            else
            {
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("時計は規則正しく動いている[tap]", true);
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("時計から電池を抜き取った[tap]", true);
                // The item and the flag are stored immediately when searched, before the queued
                // messages are run.
                SaveData.Instance.AddItemNum(ItemData.Id.電池, 1);
                SaveData.Instance.SetFlag(SaveName, true);
            }
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
    }
}
