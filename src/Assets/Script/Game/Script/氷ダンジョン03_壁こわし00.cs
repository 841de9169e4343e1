/*
 * Controls a breakable wall. Using つるはし while IsSave is false queues a message and then an action
 * that sets IsSave and calls Show(true). Show(true) hides this object and invokes the MapChange
 * component on it. Examining the wall queues two messages using the first party member's name but
 * changes nothing. Start calls Show with IsSave, so a wall broken earlier is hidden again and its
 * MapChange applied again.
 */
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;

namespace Game
{
    public class 氷ダンジョン03_壁こわし00 : Script
    {
        void Start () 
        {
            base.Start();
            Show(IsSave);
        }

        void Show(bool flag)
        {
            gameObject.SetActive(!flag);
            // MapChange runs at the moment the wall breaks and also on every later Start. The
            // object must carry a MapChange component for this call.
            if(flag)
            {
                GetComponent<MapChange>().Invoke();
            }
        }

        //-----------------------------------
        // 使うアイテム変更チェック.
        //-----------------------------------
        public override bool IsRunUseItem(ItemData.Id id)
        {
            // Also false once the wall is broken, so つるはし is no longer accepted here.
            return (id == ItemData.Id.つるはし && !IsSave);
        }

        //-----------------------------------
        // 使うアイテム変更スクリプト.
        //-----------------------------------
        public override void RunUseItem(ItemData.Id id)
        {
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("つるはしで壁を叩いた[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add(() =>
            {
                // Runs only after the message is tapped through, so the wall vanishes after the
                // text.
                IsSave = true;
                Show(true);
            });
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }

        //-----------------------------------
        // 調べる変更チェック.
        //-----------------------------------
        public override bool IsRunSearch()
        {
            return !IsSave;
        }

        //-----------------------------------
        // 調べる変更スクリプト.
        //-----------------------------------
        public override void RunScript()
        {
            // Kicking never breaks this wall; only the item does.
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add(SaveData.Instance.Character[0].Name + "は壁を蹴飛ばした[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("しかし、壁は壊れなかった[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }

        //-----------------------------------
        // ヒント変更チェック.
        //-----------------------------------
        public override bool IsRunHint()
        {
            return !IsSave;
        }

        //-----------------------------------
        // ヒント変更スクリプト.
        //-----------------------------------
        public override void RunHint()
        {
            // One or more つるはし picks the hint to use it; none picks the hint to find it.
            if(1 <= SaveData.Instance.GetItemNum(ItemData.Id.つるはし))
            {
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("つるはしを使って壁をこわしましょう[tap]", true);
            }
            else
            {
                SingletonMonoBehaviour<ScriptEngine>.Instance.Add("つるはしを探しましょう[tap]", true);
            }
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
    }

}
