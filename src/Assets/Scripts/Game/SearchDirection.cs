/*
 * Lets an object be searched only while the field player faces one of the listed directions; a
 * null or empty list allows every direction.
 */
using UnityEngine;

namespace Game
{
    /// <summary>
    /// プレイヤーが決まった向きの時だけ調べられるようにする
    /// </summary>
    public class SearchDirection : MonoBehaviour
    {
        /// <summary>
        /// 調べられるプレイヤーの向き（空ならどの向きでも調べられる）
        /// </summary>
        public IxledexActor.Direction[] Directions = new IxledexActor.Direction[0];

        /// <summary>
        /// プレイヤーの今の向きで調べられるか
        /// </summary>
        public bool CheckDirection()
        {
            if (Directions == null || Directions.Length == 0)
            {
                return true;
            }
            // Reads the player actor's current direction and returns true at the first listed
            // direction that matches it.
            var direction = FieldPlayer.Instance.Actor.GetDirection();
            for (int i = 0; i < Directions.Length; i++)
            {
                if (Directions[i] == direction)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
