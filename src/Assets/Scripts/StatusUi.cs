/*
 * Status panel for one of three party members, read from SaveData. Show picks the character and
 * opens the panel, and Prev and Next cycle the index with wrap-around. UpdateUi rewrites the slots
 * and stat rows each time, relying on a fixed child order under Equips and StatusParamater.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class StatusUi : SingletonMonoBehaviour<StatusUi>
    {
        public GameObject Status;
        public Image Image;
        public Text Name;
        public Transform Equips;
        public Transform StatusParamater;

        int character = 0;
        void Start()
        {
            
        }

        public void UpdateUi()
        {
            var info = SaveData.Instance.Character[character];
            Image.sprite = PrefabManager.Instance.CharacterIcons[character];
            Name.text = info.Name;
            // Slot 0 is the weapon and slot 1 the accessory. Each stat row under StatusParamater
            // shows its value in child 1.
            Equips.GetChild(0).GetComponent<StatusEquip>().ItemType = ItemData.Type.Weapon;
            Equips.GetChild(0).GetComponent<StatusEquip>().ItemId = info.Weapon;
            Equips.GetChild(1).GetComponent<StatusEquip>().ItemType = ItemData.Type.Accessory;
            Equips.GetChild(1).GetComponent<StatusEquip>().ItemId = info.Accessory;
            // Level is stored zero-based, so a stored 4 shows as 5.
            StatusParamater.GetChild(0).GetChild(1).GetComponent<Text>().text = (info.Level + 1).ToString().ToZenkaku();
            // Pads both numbers to width 3, so 45 of 120 becomes " 45/120".
            StatusParamater.GetChild(1).GetChild(1).GetComponent<Text>().text = string.Format("{0,3}/{1,3}", info.Heart, info.MaxHeart);
            StatusParamater.GetChild(2).GetChild(1).GetComponent<Text>().text = string.Format("{0,3}/{1,3}", info.Mp, info.MaxMp);
            StatusParamater.GetChild(3).GetChild(1).GetComponent<Text>().text = info.GetTotalAttack().ToString().ToZenkaku();
            StatusParamater.GetChild(4).GetChild(1).GetComponent<Text>().text = info.GetTotalDefense().ToString().ToZenkaku();
            StatusParamater.GetChild(5).GetChild(1).GetComponent<Text>().text = info.GetTotalKaihi().ToString().ToZenkaku();
            StatusParamater.GetChild(6).GetChild(1).GetComponent<Text>().text = info.Exp.ToString().ToZenkaku();
            // At a displayed level of 20 or more, the next-level row shows a fixed max text
            // instead of NextLevelExp.
            if((info.Level + 1) >= 20)
            {
                StatusParamater.GetChild(7).GetChild(1).GetComponent<Text>().text = "レベルＭＡＸ".ToZenkaku();
            }
            else
            {
                StatusParamater.GetChild(7).GetChild(1).GetComponent<Text>().text = info.NextLevelExp.ToString().ToZenkaku();
            }
        }

        public void Show(int character)
        {
            this.character = character;
            UpdateUi();
            Status.SetActive(true);
        }

        public void OnClickCancel()
        {
            Status.SetActive(false);
        }

        public void OnClickPrev()
        {
            character--;
            // Wraps 0 back to 2, and OnClickNext wraps 2 forward to 0, so the three characters
            // cycle.
            if (character < 0)
            {
                character = 2;
            }
            UpdateUi();
        }

        public void OnClickNext()
        {
            character++;
            if (3 <= character)
            {
                character = 0;
            }
            UpdateUi();
        }
    }

}
