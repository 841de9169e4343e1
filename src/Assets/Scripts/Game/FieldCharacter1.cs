/*
 * Publishes the most recently awakened instance statically, then deactivates its GameObject right
 * after setup.
 */
using UnityEngine;

namespace Game
{
    public class FieldCharacter1 : FieldCharacter
    {
        public static FieldCharacter1 Instance;

        public new void Awake()
        {
            base.Awake();
            Instance = this;
            this.gameObject.SetActive(false);
        }
    }
}
