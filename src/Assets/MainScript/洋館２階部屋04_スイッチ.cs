/*
 * Extends GroundSwitch with a SwitchType, which the room's switch event tallies, and with a Sprite
 * array field.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
namespace Game
{
    [ExecuteInEditMode]
    public class 洋館２階部屋04_スイッチ : GroundSwitch
    {
        public enum SwitchType
        {
            太陽,
            星,
            月,
        }

        public SwitchType type;

        public Sprite[] sprites;

    }
}
