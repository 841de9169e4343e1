/*
 * Shows its children while at least one battery light is owned, or, with IsNegative set, only
 * while none is owned.
 */
using UnityEngine;
using Game;

namespace Game
{
    public class LightUse : MonoBehaviour
    {
        public bool IsNegative;

        void LateUpdate()
        {
            bool isLight = SaveData.Instance.GetItemNum(ItemData.Id.電池入りライト) >= 1;
            for (int I = 0; I < transform.childCount;I++)
            {
                transform.GetChild(I).gameObject.SetActive(isLight == !IsNegative);
            }
        }
    }
}
