/*
 * Detail panel for one item. SetItemId shows its sprite, name, description, owned/max count and
 * page number. The next and previous buttons step through MenuItemUi.dispList, wrapping at both
 * ends. Subclasses override SetItemId to add their own content.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using Game;


namespace Game
{
    public class MenuItemInfo : MonoBehaviour
    {

        public Image ItemImage;
        public Text Name;
        public Text Info;
        public Text Possession;
        public Text Page;
        [HideInInspector]public ItemData.Id ItemId;

        public virtual void SetItemId(ItemData.Id id, int page, int maxPage)
        {
            ItemId = id;
            int num = SaveData.Instance.GetItemNum(id);

            ItemImage.sprite = ItemData.GetSprite(ItemId);
            Name.text = ItemData.GetName(ItemId);
            Info.text = ItemData.GetInfo(ItemId);
            Possession.text = string.Format("{0,2}/{1,2}", num, ItemData.GetMaxCount(ItemId));
            // page is zero-based, so index 0 of 5 shows "1/5".
            Page.text = "" + (page + 1) + "/" + maxPage;
        }

        public void OnClickNext()
        {
            List<ItemData.Id> list = SingletonMonoBehaviour<MenuItemUi>.Instance.dispList;

            int index = list.IndexOf(ItemId);
            // With 4 entries, index 3 wraps to 0; an id missing from the list gives -1, which
            // moves to index 0.
            index = (index + 1) % list.Count;

            SetItemId(list[index], index, list.Count);
        }

        public void OnClickPrev()
        {
            List<ItemData.Id> list = SingletonMonoBehaviour<MenuItemUi>.Instance.dispList;
            int index = list.IndexOf(ItemId);
            // Adding Count keeps the value non-negative, so with 4 entries index 0 becomes 3.
            index = (index - 1 + list.Count) % list.Count;

            SetItemId(list[index], index, list.Count);
        }

        public void OnClickCancel()
        {
            // Refreshes the list before the panel hides.
            SingletonMonoBehaviour<MenuItemUi>.Instance.UpdateList();
            gameObject.SetActive(false);
        }
    }
}
