/*
 * Item detail panel whose use button hands the shown item to MenuItemUi.UseItem.
 */
using UnityEngine;
using Game;

namespace Game
{
    public class MenuItemInfoUse : MenuItemInfo
    {
        public void OnClickUse()
        {
            SingletonMonoBehaviour<MenuItemUi>.Instance.UseItem(ItemId);
        }
    }
}
