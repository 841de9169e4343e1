using UnityEngine;

namespace Game{
    public class DebugCanvas : MonoBehaviour {
        /// <summary>
        /// Runs every frame, so the children track IsEnd as soon as it changes.
        /// </summary>
        void Update () {
            for (int i = 0; i < transform.childCount; i++) {
                // Each child shows only while IsEnd is true.
                transform.GetChild(i).gameObject.SetActive(ScriptEngine.Instance.IsEnd);
            }
        }
    }
}
