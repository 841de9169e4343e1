/*
 * Each frame, shows the caution object exactly while SaveData's informationNewIcon is set.
 */
using UnityEngine;

namespace Game
{
    public class InformationButton : MonoBehaviour
    {
        public GameObject caution;

        // 更新
        void Update()
        {
            caution.SetActive(SaveData.Instance.informationNewIcon);
        }
    }
}
