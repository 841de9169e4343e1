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
            HideExclamation();
        }

        /// <summary>
        /// 「！」を表示する
        /// </summary>
        public void ShowExclamation()
        {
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
