/*
 * Lends out EmotionIcon components from child objects of this singleton, reusing any inactive
 * child before creating a new one from the prefab.
 */
using UnityEngine;

namespace Game
{
    public class EmotionIconController : SingletonMonoBehaviour<EmotionIconController>
    {
        [SerializeField]
        private GameObject emotionIconPrefab;
        public EmotionIcon GetEmotionIcon()
        {
            for (int i = 0; i < this.transform.childCount; ++i)
            {
                Transform childTransform = this.transform.GetChild(i);
                // An inactive child counts as free, and it is returned still inactive, so the
                // caller has to activate it or the next call returns the same icon.
                if (!childTransform.gameObject.activeInHierarchy)
                {
                    return childTransform.GetComponent<EmotionIcon>();
                }
            }

            GameObject emotionIcon = Instantiate(emotionIconPrefab);
            // Parenting the new instance here puts it in the pool that later calls search.
            emotionIcon.transform.parent = this.transform;
            return emotionIcon.GetComponent<EmotionIcon>();
        }
    }
}
