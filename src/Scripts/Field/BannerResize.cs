/*
 * Sets this object's RectTransform offsets from a smart banner height on Awake, also in the
 * editor, pulling the sides and bottom inward, or outward when IsNegative is set.
 */
using UnityEngine;

namespace Game
{
    [ExecuteInEditMode]
    public class BannerResize : MonoBehaviour
    {
        public bool IsNegative;
        void Awake()
        {
            Resize();
        }


        void Resize()
        {
            float smartHeight = MyCommon.GetSmartBannerHeight(640);

            float finalHeight = smartHeight;

            if (IsNegative)
            {
                // Both branches use the same height h: here left, right and bottom extend by h
                // past the anchors, while the top offset stays zero.
                GetComponent<RectTransform>().offsetMin = new Vector2(-finalHeight, -smartHeight);
                GetComponent<RectTransform>().offsetMax = new Vector2(finalHeight, 0);
            }
            else
            {
                GetComponent<RectTransform>().offsetMin = new Vector2(finalHeight, smartHeight);
                GetComponent<RectTransform>().offsetMax = new Vector2(-finalHeight, 0);
            }
        }
    }
}
