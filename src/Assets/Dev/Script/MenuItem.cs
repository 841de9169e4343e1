/*
 * Fills one item-menu row with an item's sprite and name, plus an owned/max count for weapons,
 * accessories and items. Clicks forward the item id, or the row itself, to the MenuItemUi
 * singleton.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Game;

namespace Game
{
    public class MenuItem : MonoBehaviour
    {

        public Image ItemImage;
        public Text Name;
        public Text Num;
        public MyButton SubButton;
        [HideInInspector] public ItemData.Id ItemId;

        public void SetMenuItem(ItemData.Id id)
        {
            ItemId = id;

            ItemImage.sprite = ItemData.GetSprite(ItemId);

            Name.text = ItemData.GetName(ItemId);

            switch (ItemData.GetType(ItemId))
            {
                case ItemData.Type.Weapon:
                case ItemData.Type.Accessory:
                case ItemData.Type.Item:
                    // Both numbers are padded to width two, e.g. 3 owned of 10 gives " 3/10".
                    Num.text = string.Format("{0,2}/{1,2}", SaveData.Instance.GetItemNum(ItemId), ItemData.GetMaxCount(ItemId));
                    // The sub button is only switched on here, never off, so a reused row keeps it
                    // visible.
                    SubButton.gameObject.SetActive(true);
                    break;
                default:
                    Num.text = string.Empty;
                    break;
            }
        }

        public void OnClick()
        {
            Game.SingletonMonoBehaviour<MenuItemUi>.Instance.OnClickItem(ItemId);
        }

        public void OnClickSubButton()
        {
            Game.SingletonMonoBehaviour<MenuItemUi>.Instance.OnClickItemSubButton(this);
        }

    }
}
