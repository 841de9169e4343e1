/*
 * Keeps one static instance per T. Awake claims the slot for the first component to wake and
 * destroys any later duplicate component. Instance searches the scene when the slot is empty, and
 * OnDestroy frees the slot only for its holder.
 */
using UnityEngine;

namespace Game
{
    /// <summary>シーンに１つだけ置くコンポーネントの基底クラス</summary>
    public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = (T)FindObjectOfType(typeof(T));
                }
                return instance;
            }
        }

        protected void Awake()
        {
            if (instance == null)
            {
                instance = this as T;
            }
            else if (instance != this)
            {
                // 重複したものは削除
                Destroy(this);
            }
        }

        protected void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
