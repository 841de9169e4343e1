/*
 * One character's button in the equip panel. It shows the character's face and whether the item is
 * already equipped, can be equipped (with the attack and defense change it would bring) or cannot
 * be equipped, and styles the button to match. Clicking passes the character and item to
 * MenuItemEquipInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using Game;

namespace Game
{
    public class MenuItemInfoCharacterEquip : MonoBehaviour
    {
        public int CharacterId;

        public Image Image;
        public Text Equip;

        public Sprite[] ButtonImages;

        ItemData.Id ItemId;

        public void UpdateUi(ItemData.Id id)
        {
            ItemId = id;

            Image.sprite = SingletonMonoBehaviour<PrefabManager>.Instance.FaceIcons[CharacterId];

            SaveData.CharacterStatus ch = SaveData.Instance.Character[CharacterId];


            MyButton button = GetComponent<MyButton>();

            // Equipped and equippable characters get the same selectable style; only the text
            // differs.
            if (ch.IsEquip(ItemId))
            {
                Equip.text = "装備中";

                button.onPointerDownChangeSelect = true;
                button.defaultImage = ButtonImages[1];
                button.selectImage = ButtonImages[1];
                button.enable = true;
                button.Select = false;
            }
            else if (ch.CanEquip(ItemId))
            {

                // Previews the change by equipping the item temporarily, reading the totals, then
                // restoring the previous slot item or clearing the slot, so the saved equipment
                // ends up unchanged.
                int prevParam = ch.GetTotalAttack();
                int prevDefense = ch.GetTotalDefense();

                ItemData.Id equipId = ch.GetEquip(ItemData.GetType(ItemId));

                ch.SetEquip(ItemId);

                int afterParam = ch.GetTotalAttack();
                int afterDefense = ch.GetTotalDefense();

                if (equipId == ItemData.Id.None) ch.ResetEquip(ItemData.GetType(ItemId));
                else ch.SetEquip(equipId);

                // Each colour tag opened by GetDiffParam is closed by the following </color>. For
                // example, attack going from 10 to 15 gives a red up arrow and "  5", and a drop
                // of 3 gives a blue down arrow and " -3".
                Equip.text = string.Format("  {0}攻{1,3}</color> {2}防{3,3}</color>",
                    GetDiffParam(prevParam, afterParam),
                    afterParam - prevParam,
                    GetDiffParam(prevDefense, afterDefense),
                    afterDefense - prevDefense
                    );

                button.onPointerDownChangeSelect = true;
                button.defaultImage = ButtonImages[1];
                button.selectImage = ButtonImages[1];
                button.enable = true;
                button.Select = false;
            }
            else
            {
                Equip.text = "装備できません";

                button.onPointerDownChangeSelect = false;
                // ButtonImages needs at least two sprites: index 0 for the disabled look and index
                // 1 for the selectable one.
                button.defaultImage = ButtonImages[0];
                button.selectImage = ButtonImages[0];
                button.enable = false;
                button.Select = false;
            }
        }

        string GetDiffParam(int prev, int after)
        {
            if (prev < after)
            {
                return "<color=#ff0000>▲";
            }

            if (prev > after)
            {
                return "<color=#0000ff>▼";
            }

            // Unchanged values get white with a full-width space in place of an arrow.
            return "<color=#ffffff>　";
        }

        public void OnClick()
        {
            SingletonMonoBehaviour<MenuItemUi>.Instance.MenuItemEquipInfo.OnClickItemEquip(CharacterId, ItemId);
        }

    }
}
