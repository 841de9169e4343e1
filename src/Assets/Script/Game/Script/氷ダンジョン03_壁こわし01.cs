/*
 * Works the same way as 壁こわし00 for item use. Using つるはし while IsSave is false queues a message and
 * then an action that sets IsSave, hides the object and invokes its MapChange component. It has no
 * examine or hint handlers of its own.
 */
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;

namespace Game
{
    public class 氷ダンジョン03_壁こわし01 : Script
    {
        void Start () 
        {
            base.Start();
            Show(IsSave);
        }

        void Show(bool flag)
        {
            gameObject.SetActive(!flag);
            if(flag)
            {
                // Runs again on each Start after the wall is broken, so the map change is
                // reapplied when the scene loads. The object needs a MapChange component.
                GetComponent<MapChange>().Invoke();
            }
        }

        //-----------------------------------
        // 使うアイテム変更チェック.
        //-----------------------------------
        public override bool IsRunUseItem(ItemData.Id id)
        {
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
                IsSave = true;
                Show(true);
            });
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
    }
}
