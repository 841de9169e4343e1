/*
 * Drives the inventory menu: a tabbed, scrollable list of owned items plus two detail panels, one
 * for usable items and one for equipment. Show stores the ids to display in dispList and opens the
 * menu. UpdateList drops ids with a zero count and maps the rest onto a pool of row objects under
 * Content, growing the pool by cloning its first row. Clicking a row opens a detail panel with the
 * item's position in dispList, and UseItem applies an item's effect to SaveData and then redraws
 * the list. OnCancel backs out of an open detail panel first and closes the whole menu only when
 * no panel is open.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace Game
{
    public class MenuItemUi : SingletonMonoBehaviour<MenuItemUi>
    {
        public Transform Content;
        public GameObject BackGround;
        public GameObject MenuItemSelect;
        public MenuItemInfoEquip MenuItemEquipInfo;
        public MenuItemInfoUse MenuItemUseInfo;
        public Transform Tab;
        public ScrollRect ScrollRect;

        /// <summary>
        /// Set to true by Show and back to false by Close.
        /// </summary>
        [HideInInspector]
        public bool IsRun;
        /// <summary>
        /// Ids shown in the list, in row order. UpdateList removes zero-count entries from this
        /// same list object, and the detail panels get their index from it.
        /// </summary>
        [HideInInspector]
        public List<ItemData.Id> dispList;

        public void Show(ItemData.Type type)
        {
            // A normalized value of 1 is the top of the ScrollRect, so each tab switch starts
            // scrolled to the top.
            ScrollRect.verticalNormalizedPosition = 1;
            Show(SaveData.Instance.GetItemList(type));
            // Tab's first three children are treated as the Item, Weapon and Accessory tabs, in
            // that order. Exactly one of them gets Select set, and any other type leaves the
            // highlight unchanged.
            switch (type)
            {
                case ItemData.Type.Item: Tab.GetChild(0).GetComponent<MyButton>().Select = true; Tab.GetChild(1).GetComponent<MyButton>().Select = false; Tab.GetChild(2).GetComponent<MyButton>().Select = false; break;
                case ItemData.Type.Weapon: Tab.GetChild(0).GetComponent<MyButton>().Select = false; Tab.GetChild(1).GetComponent<MyButton>().Select = true; Tab.GetChild(2).GetComponent<MyButton>().Select = false; break;
                case ItemData.Type.Accessory: Tab.GetChild(0).GetComponent<MyButton>().Select = false; Tab.GetChild(1).GetComponent<MyButton>().Select = false; Tab.GetChild(2).GetComponent<MyButton>().Select = true; break;
            }
        }

        /// <summary>
        /// Keeps the list by reference, so the filtering in UpdateList also changes the caller's
        /// list. Opens the background and the selection list and hides the equipment panel, but
        /// leaves the use panel as it is.
        /// </summary>
        public void Show(List<ItemData.Id> list)
        {
            IsRun = true;
            dispList = list;
            UpdateList(dispList);
            BackGround.SetActive(true);
            MenuItemSelect.SetActive(true);
            MenuItemEquipInfo.gameObject.SetActive(false);
        }

        /// <summary>
        /// Redraws from the current dispList and does nothing while it is null.
        /// </summary>
        public void UpdateList()
        {
            if (dispList == null)
            {
                return;
            }
            UpdateList(dispList);
        }

        /// <summary>
        /// Turns save entries into ids by casting ItemId, then shows them through the id overload.
        /// </summary>
        private void UpdateList(List<SaveData.ItemSaveInfo> list)
        {
            List<ItemData.Id> idx = new List<ItemData.Id>();
            for (int i = 0; i < list.Count; i++)
            {
                idx.Add((ItemData.Id)list[i].ItemId);
            }
            UpdateList(idx);
        }

        private void UpdateList(List<ItemData.Id> list)
        {
            // Removes ids the player holds none of, and i-- re-checks the slot the next element
            // shifted into. Example: with [A, B, C] and B at zero, index 1 is removed, i drops to
            // 0 and then steps to 1, which now holds C.
            for (int i = 0; i < list.Count; i++)
            {
                if (SaveData.Instance.GetItemNum(list[i]) <= 0)
                {
                    list.RemoveAt(i--);
                }
            }

            // Clones the first row until there is one row per id, so Content must already hold at
            // least one row. Passing false to SetParent keeps the clone's local layout values.
            for (int i = Content.childCount; i < list.Count; i++)
            {
                Transform t = Instantiate(Content.GetChild(0));
                t.SetParent(Content, false);
            }
            // Rows past the end of the list are hidden rather than destroyed, so the pool is never
            // shrunk here and is reused on later redraws.
            for (int i = 0; i < Content.childCount; i++)
            {
                
                MenuItem dispItem = Content.GetChild(i).GetComponent<MenuItem>();

                if (i < list.Count)
                {
                    dispItem.SetMenuItem(list[i]);
                    dispItem.gameObject.SetActive(true);
                }
                else
                {
                    dispItem.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Items of type Item open the use panel and every other type opens the equipment panel.
        /// Both panels receive the id's index in dispList and the list's length.
        /// </summary>
        public void OnClickItem(ItemData.Id id)
        {
            if(ItemData.GetType(id) == ItemData.Type.Item)
            {
                MenuItemUseInfo.SetItemId(id, dispList.IndexOf(id), dispList.Count);
                MenuItemUseInfo.gameObject.SetActive(true);
            }
            else
            {
                MenuItemEquipInfo.SetItemId(id, dispList.IndexOf(id), dispList.Count);
                MenuItemEquipInfo.gameObject.SetActive(true);
            }
        }

        public void OnCancel()
        {
            // アイテム確認画面表示中？
            if (MenuItemEquipInfo.gameObject.activeInHierarchy || MenuItemUseInfo.gameObject.activeInHierarchy)
            {
                // The list is refreshed before the panel is hidden, so count changes made while
                // the panel was open show up.
                UpdateList();
                MenuItemEquipInfo.gameObject.SetActive(false);
                MenuItemUseInfo.gameObject.SetActive(false);
            }
            else // 表示中ではない
            {
                Close();
            }
        }

        /// <summary>
        /// Hides both detail panels and the list, refreshes the status display so it reflects any
        /// item use, and clears IsRun.
        /// </summary>
        public void Close()
        {
            MenuItemEquipInfo.gameObject.SetActive(false);
            MenuItemUseInfo.gameObject.SetActive(false);
            SingletonMonoBehaviour<StatusUi>.Instance.UpdateUi();
            BackGround.SetActive(false);
            MenuItemSelect.SetActive(false);
            IsRun = false;
        }

        public void OnChangeTab(Transform t)
        {
            // Highlights only the tab whose sibling index matches t, then dispatches on the tab
            // object's name. A name outside the three cases changes only the highlight.
            for (int i = 0; i < t.parent.childCount; i++)
            {
                t.parent.GetChild(i).GetComponent<MyButton>().Select = (i == t.GetSiblingIndex());
            }

            switch (t.name)
            {
                case "アイテム":
                    Show(ItemData.Type.Item);
                    break;
                case "ぶき":
                    Show(ItemData.Type.Weapon);
                    break;
                case "アクセサリ":
                    Show(ItemData.Type.Accessory);
                    break;
            }
        }

        public void OnClickItemSubButton(MenuItem item)
        {
            UseItem(item.ItemId);
        }

        /// <summary>
        /// Tests each rule in order and runs only the first that matches. Food and drinks therefore
        /// never reach FieldPlayer.UseItem, and 電池入りライト is split before the battery-combining rule
        /// is tested. An item that matches no rule shows a message and changes no counts.
        /// </summary>
        public void UseItem(ItemData.Id itemId)
        {
            // どうぐ
            if (itemId == ItemData.Id.キャンディー || itemId == ItemData.Id.チョコ || itemId == ItemData.Id.ケーキ)
            {
                // An id of -1 from the picker skips the effect entirely and leaves the item count
                // unchanged.
                SingletonMonoBehaviour<ChoiceCharacter>.Instance.Choice("誰に使用しますか？", ChoiceCharacter.ShowParamater.HpAndMp, null, (int id)=> 
                {
                    if (id != -1)
                    {
                        int healHp = 0;
                        // A character whose Heart is zero or below gets fixed amounts: キャンディー
                        // heals 1 and チョコ heals 50, while ケーキ heals the same big amount in either
                        // case. Example: キャンディー used on a character at Heart 0 leaves it at Heart
                        // 1.
                        if (SaveData.Instance.Character[id].Heart <= 0)
                        {
                            switch (itemId)
                            {
                                case ItemData.Id.キャンディー: healHp = 1; break;
                                case ItemData.Id.チョコ: healHp = 50; break;
                                case ItemData.Id.ケーキ: healHp = GameController.GetHealHpBig(); break;
                            }
                        }
                        else
                        {
                            switch (itemId)
                            {
                                case ItemData.Id.キャンディー: healHp = GameController.GetHealHpSmall(); break;
                                case ItemData.Id.チョコ: healHp = GameController.GetHealHpMiddle(); break;
                                case ItemData.Id.ケーキ: healHp = GameController.GetHealHpBig(); break;
                            }
                        }

                        SaveData.Instance.Character[id].Heart += healHp;
                        SingletonMonoBehaviour<MiniStatus>.Instance.UpdateUi();
                        SingletonMonoBehaviour<GameDialog>.Instance.ShowMessage(string.Format("{0}に{1}を使った\n体力が{2}回復した", SaveData.Instance.Character[id].Name, ItemData.GetName(itemId), (healHp).ToString().ToZenkaku()), () =>
                        {
                            // The item is deducted only when the message dialog's callback runs.
                            DecItem(itemId);
                        });
                    }
                }, true);
                // Redraws this item's tab straight after the picker is opened.
                Show(ItemData.GetType(itemId));
            }
            // ドリンク
            else if (itemId == ItemData.Id.ジュース || itemId == ItemData.Id.エナジードリンク)
            {
                SingletonMonoBehaviour<ChoiceCharacter>.Instance.Choice("誰に使用しますか？", ChoiceCharacter.ShowParamater.HpAndMp, null, (int id) =>
                {
                    if (id != -1)
                    {
                        int healMp = 0;
                        // Drinks restore Mp, with no special case for a character whose Heart is
                        // zero.
                        switch (itemId)
                        {
                            case ItemData.Id.ジュース: healMp = GameController.GetHealMpSmall(); break;
                            case ItemData.Id.エナジードリンク: healMp = GameController.GetHealMpBig(); break;
                        }

                        SaveData.Instance.Character[id].Mp += healMp;
                        SingletonMonoBehaviour<MiniStatus>.Instance.UpdateUi();
                        SingletonMonoBehaviour<GameDialog>.Instance.ShowMessage(string.Format("{0}に{1}を使った\nMPが{2}回復した", SaveData.Instance.Character[id].Name, ItemData.GetName(itemId), (healMp).ToString().ToZenkaku()), () =>
                        {
                            DecItem(itemId);
                        });
                    }
                }, true);
                Show(ItemData.GetType(itemId));
            }
            // フィールドアイテムを使用
            else if (FieldPlayer.Instance.UseItem(itemId))
            {
                // When FieldPlayer.UseItem returns true, the item menu closes and Menu.Show is
                // called with false.
                Close();
                SingletonMonoBehaviour<Menu>.Instance.Show(false);
            }
            // オイルを使用
            else if(itemId == ItemData.Id.オイル && 1 <= SaveData.Instance.GetItemNum(ItemData.Id.ライターオイルぎれ))
            {
                // This branch needs at least one ライターオイルぎれ. One オイル and one ライターオイルぎれ become one
                // ライター.
                SingletonMonoBehaviour<GameDialog>.Instance.ShowMessage("ライターにオイルをいれた");
                SaveData.Instance.AddItemNum(ItemData.Id.ライターオイルぎれ, -1);
                SaveData.Instance.AddItemNum(ItemData.Id.オイル, -1);
                SaveData.Instance.AddItemNum(ItemData.Id.ライター, 1);
                // The crafting branches close the use panel and redraw the tab at once, because
                // the counts have already changed.
                MenuItemUseInfo.gameObject.SetActive(false);
                Show(ItemData.GetType(itemId));
            }
            // 電池入りライトを使用
            else if (itemId == ItemData.Id.電池入りライト)
            {
                // Splits one 電池入りライト into one 電池 and one ライト.
                SingletonMonoBehaviour<GameDialog>.Instance.ShowMessage("ライトから電池をぬいた");
                SaveData.Instance.AddItemNum(ItemData.Id.電池入りライト, -1);
                SaveData.Instance.AddItemNum(ItemData.Id.電池, 1);
                SaveData.Instance.AddItemNum(ItemData.Id.ライト, 1);
                MenuItemUseInfo.gameObject.SetActive(false);
                Show(ItemData.GetType(itemId));
            }
            // ライトに電池を入れる
            else if ((itemId == ItemData.Id.電池 && 1 <= SaveData.Instance.GetItemNum(ItemData.Id.ライト)) || (itemId == ItemData.Id.ライト && 1 <= SaveData.Instance.GetItemNum(ItemData.Id.電池)))
            {
                // Reached when either part is used while the other is held. One 電池 and one ライト
                // become one 電池入りライト.
                SingletonMonoBehaviour<GameDialog>.Instance.ShowMessage("ライトに電池をいれた");
                SaveData.Instance.AddItemNum(ItemData.Id.電池入りライト, 1);
                SaveData.Instance.AddItemNum(ItemData.Id.電池, -1);
                SaveData.Instance.AddItemNum(ItemData.Id.ライト, -1);
                MenuItemUseInfo.gameObject.SetActive(false);
                Show(ItemData.GetType(itemId));
            }
            // ハンマーで板を繋げる
            else if(itemId == ItemData.Id.ハンマー && 2 <= SaveData.Instance.GetItemNum(ItemData.Id.板) && 10 <= SaveData.Instance.GetItemNum(ItemData.Id.クギ))
            {
                // Needs at least two 板 and ten クギ. These are spent to make one つないだ板, and the ハンマー
                // itself is kept.
                SingletonMonoBehaviour<GameDialog>.Instance.ShowMessage("板と板をクギでつなぎ合わせた");
                SaveData.Instance.AddItemNum(ItemData.Id.つないだ板, 1);
                SaveData.Instance.AddItemNum(ItemData.Id.板, -2);
                SaveData.Instance.AddItemNum(ItemData.Id.クギ, -10);
                MenuItemUseInfo.gameObject.SetActive(false);
                Show(ItemData.GetType(itemId));
            }
            else
            {
                SingletonMonoBehaviour<GameDialog>.Instance.ShowMessage("ここでは使用できません");
            }
        }

        /// <summary>
        /// Takes away one of the item, then redraws the list, which drops the row if none are left.
        /// An open use panel is kept in step: it closes when the count reaches zero, and otherwise
        /// it is pointed at the id's new index and the new list length.
        /// </summary>
        private void DecItem(ItemData.Id id)
        {
            SaveData.Instance.AddItemNum(id, -1);
            UpdateList();
            if (MenuItemUseInfo.gameObject.activeInHierarchy)
            {
                if (SaveData.Instance.GetItemNum(id) <= 0)
                {
                    MenuItemUseInfo.gameObject.SetActive(false);
                }
                else
                {
                    MenuItemUseInfo.SetItemId(id, dispList.IndexOf(id), dispList.Count);
                }
            }
        }
    }
}
