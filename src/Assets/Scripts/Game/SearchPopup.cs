/*
 * Shows or hides an exclamation marker for a searchable object, and the marker starts hidden.
 */
using UnityEngine;

namespace Game
{
    /// <summary>
    /// 調べられる時に「！」を表示する
    /// </summary>
    public class SearchPopup : MonoBehaviour
    {
        /// <summary>
        /// 「！」のオブジェクト（子供、EmotionIconでもよい）
        /// </summary>
        public GameObject Exclamation;

        void Awake()
        {
            // When no marker is assigned, an empty child named ！ is made so the show and hide
            // calls always have an object to act on.
            if (Exclamation == null) // 実行時に追加されたとき（洋館２階廊下_大穴）は自分で「！」を持つ
            {
                Exclamation = new GameObject("！");
                Exclamation.transform.SetParent(transform, false);
            }
            HideExclamation();
        }

        /// <summary>
        /// 「！」を表示する
        /// </summary>
        public void ShowExclamation()
        {
            // Calls SetActive only when the state would change, so repeated calls do nothing
            // extra.
            if (!Exclamation.activeSelf)
            {
                Exclamation.SetActive(true);
            }
        }

        /// <summary>
        /// 「！」を隠す
        /// </summary>
        public void HideExclamation()
        {
            if (Exclamation.activeSelf)
            {
                Exclamation.SetActive(false);
            }
        }
    }
}
