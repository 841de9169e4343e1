/*
 * Equip variant of the item detail panel. SetItemId refreshes each character button under
 * EquipCharacer and the item's own attack and defense. A character button calls
 * OnClickItemEquip(int, Id), which opens a before/after comparison, and the parameterless
 * OnClickItemEquip applies it. When all owned copies are already in use, the player first picks
 * which current wearer gives one up. The previous and next character buttons move the comparison
 * to other characters who can equip the item.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using Game;

namespace Game
{
    public class MenuItemInfoEquip : MenuItemInfo
    {
        public Transform EquipCharacer;
        public Transform EquipParamater;

        public GameObject EquipDiffUi;
        public Text EquipDiffEnter;
        public Image EquipCharacterImage;

        public EquipItemParamaterUi PrevItem;
        public EquipItemParamaterUi AfterItem;

        [Serializable]
        public class EquipItemParamaterUi
        {
            public Image Image;
            public Text Name;
            public Text[] Params;
        }

        /// <summary>
        /// Set by OnClickItemEquip(int, Id) and read on confirm or when cycling characters;
        /// EquipReset makes the confirm button remove the item instead.
        /// </summary>
        int EquipCharacterId;
        ItemData.Id EquipItemId;
        bool EquipReset;

        // Use this for initialization
        void Start()
        {
            EquipDiffUi.SetActive(false);
        }

        public override void SetItemId(ItemData.Id id, int page, int maxPage)
        {
            base.SetItemId(id, page, maxPage);

            // Activates the panel, so calling SetItemId also opens it.
            gameObject.SetActive(true);

            EquipDiffUi.SetActive(false);
            // Each child of EquipCharacer must carry a MenuItemInfoCharacterEquip, or GetComponent
            // returns null here.
            for (int I = 0; I < EquipCharacer.childCount; I++)
            {
                EquipCharacer.GetChild(I).GetComponent<MenuItemInfoCharacterEquip>().UpdateUi(ItemId);
            }

            //攻撃力、防御力
            EquipParamater.GetChild(0).GetChild(1).GetComponent<Text>().text = MyCommon.ToZenkaku("" + ItemData.GetAttack(ItemId));
            // Defense row: child 1 of EquipParamater, with its value Text at child 1, like the
            // attack row.
            EquipParamater.GetChild(1).GetChild(1).GetComponent<Text>().text = MyCommon.ToZenkaku("" + ItemData.GetDefense(ItemId));
        }

        public void OnClickItemEquip(int CharacterId, ItemData.Id id)
        {
            EquipCharacterId = CharacterId;
            EquipItemId = id;

            // An item this character already wears turns the dialog into an unequip preview.
            EquipReset = SaveData.Instance.Character[CharacterId].IsEquip(id);
            EquipDiffEnter.text = EquipReset ? "はずす" : "装備";
            EquipDiffUi.SetActive(true);

            EquipCharacterImage.sprite = SingletonMonoBehaviour<PrefabManager>.Instance.FaceIcons[CharacterId];

            SaveData.CharacterStatus ch = SaveData.Instance.Character[CharacterId];

            int prevParam = ch.GetTotalAttack();
            int prevDefense = ch.GetTotalDefense();

            // The slot is chosen by the item's type, so the comparison is against whatever is worn
            // in that slot.
            ItemData.Id prevItem = ch.GetEquip(ItemData.GetType(id));

            if (prevItem == ItemData.Id.None)
            {
                PrevItem.Image.enabled = false;
            }
            else
            {
                PrevItem.Image.enabled = true;
                PrevItem.Image.sprite = ItemData.GetSprite(prevItem);
            }

            PrevItem.Name.text = ItemData.GetName(prevItem);
            PrevItem.Params[0].text = MyCommon.ToZenkaku("" + prevParam);
            PrevItem.Params[1].text = MyCommon.ToZenkaku("" + prevDefense);

            ItemData.Id equipItem = EquipReset ? ItemData.Id.None : id;
            if (equipItem == ItemData.Id.None)
            {
                AfterItem.Image.enabled = false;
            }
            else
            {
                AfterItem.Image.enabled = true;
                AfterItem.Image.sprite = ItemData.GetSprite(equipItem);
            }

            AfterItem.Name.text = ItemData.GetName(equipItem);
            // Totals are read with the new state applied, then the slot goes back to prevItem or
            // is cleared, leaving the save data unchanged.
            if (equipItem == ItemData.Id.None) ch.ResetEquip(ItemData.GetType(id));
            else ch.SetEquip(equipItem);
            AfterItem.Params[0].text = GetParamString(prevParam, ch.GetTotalAttack());
            AfterItem.Params[1].text = GetParamString(prevDefense, ch.GetTotalDefense());

            if (prevItem == ItemData.Id.None) ch.ResetEquip(ItemData.GetType(id));
            else ch.SetEquip(prevItem);
        }

        /// <summary>
        /// Red when the value rises, blue when it falls, plain otherwise; e.g. 10 rising to 12
        /// gives a red 12 in full-width digits.
        /// </summary>
        string GetParamString(int prev, int after)
        {
            if (prev < after)
            {
                return "<color=#FF0000>" + MyCommon.ToZenkaku("" + after) + "</color>";
            }

            if (after < prev)
            {
                return "<color=#0000FF>" + MyCommon.ToZenkaku("" + after) + "</color>";
            }

            return MyCommon.ToZenkaku("" + after);
        }

        public void OnClickCancelEquipDiff()
        {
            EquipDiffUi.SetActive(false);
        }

        public void OnClickItemEquip()
        {
            // Unequipping always goes through, and the panel refreshes using the item's current
            // list position.
            if (EquipReset)
            {
                SaveData.Instance.Character[EquipCharacterId].ResetEquip(ItemData.GetType(EquipItemId));

                EquipDiffUi.SetActive(false);

                SetItemId(EquipItemId, SingletonMonoBehaviour<MenuItemUi>.Instance.dispList.IndexOf(EquipItemId), SingletonMonoBehaviour<MenuItemUi>.Instance.dispList.Count);
            }
            else if (SaveData.Instance.GetItemEquipNum(EquipItemId) < SaveData.Instance.GetItemNum(EquipItemId))
            {
                // Reached when fewer copies are equipped than owned, e.g. 2 owned and 1 worn, so a
                // free copy exists.
                SaveData.Instance.Character[EquipCharacterId].SetEquip(EquipItemId);
                EquipDiffUi.SetActive(false);

                SetItemId(EquipItemId, SingletonMonoBehaviour<MenuItemUi>.Instance.dispList.IndexOf(EquipItemId), SingletonMonoBehaviour<MenuItemUi>.Instance.dispList.Count);
            }
            else
            {
                // Every owned copy is in use, so collect each wearer's index and let the player
                // pick one to give theirs up.
                List<int> exist = new List<int>();
                for (int I = 0; I < SaveData.Instance.Character.Length; I++)
                {
                    if (SaveData.Instance.Character[I].IsEquip(EquipItemId))
                    {
                        exist.Add(I);
                    }
                }

                SingletonMonoBehaviour<ChoiceCharacter>.Instance.Choice("装備をはずすキャラクターを\n選択してください", ChoiceCharacter.ShowParamater.AttackAndDefense, exist.ToArray(), (id) =>
                {
                    // -1 means the choice was cancelled, so nothing changes.
                    if (id != -1)
                    {
                        SaveData.Instance.Character[id].ResetEquip(ItemData.GetType(EquipItemId));
                        SaveData.Instance.Character[EquipCharacterId].SetEquip(EquipItemId);

                        EquipDiffUi.SetActive(false);

                        SetItemId(EquipItemId, SingletonMonoBehaviour<MenuItemUi>.Instance.dispList.IndexOf(EquipItemId), SingletonMonoBehaviour<MenuItemUi>.Instance.dispList.Count);
                    }
                }, true);
            }
        }

        public void OnClickPrevCharacter()
        {
            // Tries each other character once, moving backwards with wrap-around: with 4
            // characters and current 0 it checks 3, 2, 1. If none can equip the item, the dialog
            // stays on the current character.
            for (int I = 0; I < SaveData.Instance.Character.Length - 1; I++)
            {
                int target = EquipCharacterId - (I + 1);
                if (target < 0)
                {
                    target += SaveData.Instance.Character.Length;
                }

                if (SaveData.Instance.Character[target].CanEquip(EquipItemId))
                {
                    OnClickItemEquip(target, EquipItemId);
                    break;
                }
            }
        }

        public void OnClickNextCharacter()
        {
            for (int I = 0; I < SaveData.Instance.Character.Length - 1; I++)
            {
                // Forward counterpart: current 2 of 4 checks 3, 0, 1.
                int target = (EquipCharacterId + (I + 1)) % SaveData.Instance.Character.Length;

                if (SaveData.Instance.Character[target].CanEquip(EquipItemId))
                {
                    OnClickItemEquip(target, EquipItemId);
                    break;
                }
            }
        }
    }
}
