/*
 * Pillar that takes a ロープ. Using it shows the rope, switches kaidan's colliders, disables kaidan's
 * Script, saves the SaveName flag and consumes one rope. Start applies the same state from that
 * flag. Searching is offered only before the rope is used.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class 洋館４階廊下_石柱 : Script
    {
        public GameObject rope;
        public GameObject kaidan;
        void Start()
        {
            base.Start();
            ShowRope(SaveData.Instance.IsFlag(SaveName));
        }
        private void ShowRope(bool flag)
        {
            rope.SetActive(flag);
            // With the rope the EdgeCollider2D is on and the BoxCollider2D off; without it the
            // reverse, so exactly one of the two is enabled.
            kaidan.GetComponent<EdgeCollider2D>().enabled = flag;
            kaidan.GetComponent<BoxCollider2D>().enabled = !flag;
            kaidan.GetComponent<Script>().enabled = !flag;
            if (!flag)
            {
                PauseManager.Instance.pausingMonoBehaviours.Remove(kaidan.GetComponent<Script>());
            }
        }
        public override bool IsRunSearch()
        {
            return !SaveData.Instance.IsFlag(SaveName);
        }
        public override bool IsRunUseItem(ItemData.Id id)
        {
            return id == ItemData.Id.ロープ;
        }
        public override void RunUseItem(ItemData.Id id)
        {
            ShowRope(true);
            //消費する
            SaveData.Instance.SetFlag(SaveName, true);
            SaveData.Instance.AddItemNum(ItemData.Id.ロープ, -1);

            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("ロープを使った[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
        public override void RunScript()
        {
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("とても太くしっかりした柱だ[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
        private void LateUpdate()
        {
            // Runs every frame so the rope stays one sorting order above the pillar, even if the
            // pillar's order changes.
            rope.GetComponent<SpriteRenderer>().sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + 1;
        }


    }

}
