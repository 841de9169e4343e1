/*
 * Stores an unlocked state as a save flag under the base name plus "_UnLock". It stays searchable
 * only while locked, and ItemGet reads it before granting items.
 */
using UnityEngine;
using Game;

namespace Game
{
    public class Lock : Script
    {
        public bool unLocked
        {
            get { return SaveData.Instance.IsFlag(SaveName); }
            set { SaveData.Instance.SetFlag(SaveName, value); }
        }

        protected override string SaveName
        {
            get
            {
                return base.SaveName + "_UnLock";
            }
        }

        public override bool IsRunSearch()
        {
            return !unLocked;
        }
    }
}
