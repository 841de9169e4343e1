/*
 * Equipment slot on the status screen. Setting ItemId refreshes its icon and name, and a click
 * opens the item menu for the slot's ItemType.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class StatusEquip : MonoBehaviour
    {
        public Image Image;
        public Text Text;
        public ItemData.Type ItemType;

        ItemData.Id _ItemId;
        public ItemData.Id ItemId
        {
            get { return _ItemId; }
            set
            {
                _ItemId = value;
                // The none id hides the icon but still shows whatever name GetName returns for it.
                if (_ItemId == ItemData.Id.なし)
                {
                    Image.gameObject.SetActive(false);
                }
                else
                {
                    Image.gameObject.SetActive(true);
                    Image.sprite = ItemData.GetSprite(_ItemId);
                }
                Text.text = ItemData.GetName(_ItemId);
            }
        }

        public void OnClick()
        {
            SingletonMonoBehaviour<MenuItemUi>.Instance.Show(ItemType);
        }
    }
}
