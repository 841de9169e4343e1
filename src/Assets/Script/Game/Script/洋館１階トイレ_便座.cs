/*
 * Toggles this object's sprite each time it is examined. The IsOpen setter stores the value and
 * swaps the SpriteRenderer sprite between open and close. The state is not saved, and Start resets
 * it to close.
 */
using UnityEngine;

namespace Game
{
    public class 洋館１階トイレ_便座 : Script
    {
        public Sprite open;
        public Sprite close;

        bool _isOpen = false;

        public bool IsOpen
        {
            get
            {
                return _isOpen;
            }
            set
            {
                _isOpen = value;
                // Needs a SpriteRenderer on the same object. The sprite is reassigned on every
                // set, even when the value does not change.
                GetComponent<SpriteRenderer>().sprite = (value) ? open : close;
            }
        }

        void Start () 
        {
            base.Start();
            IsOpen = false;
        }

        //-----------------------------------
        // 調べる変更チェック.
        //-----------------------------------
        public override bool IsRunSearch()
        {
            return true;
        }

        //-----------------------------------
        // 調べる変更スクリプト.
        //-----------------------------------
        public override void RunScript()
        {
            // Goes through the setter, so each examine both flips the state and swaps the sprite.
            IsOpen = !IsOpen;
        }
    }
}
