/*
 * Publishes the most recently awakened instance statically, then deactivates its GameObject right
 * after setup.
 */
using UnityEngine;

namespace Game
{
    public class FieldCharacter2 : FieldCharacter
    {
        public static FieldCharacter2 Instance;

        public new void Awake()
        {
            base.Awake();
            Instance = this;
            this.gameObject.SetActive(false);
        }
    }
}
