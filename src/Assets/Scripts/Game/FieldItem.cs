/*
 * Item pickup. Its Start, which also runs in the editor, sets the sprite from ItemData using Id
 * cast to ItemData.Id.
 */
using UnityEngine;

namespace Game
{
    [ExecuteInEditMode]
    public class FieldItem : FieldObject
    {
        public ItemId Id;
        public float Value;
        public string SaveId;

        void Start()
        {
            base.Start();
            GetComponent<SpriteRenderer>().sprite = ItemData.GetSprite((ItemData.Id)Id);
        }
    }
}
