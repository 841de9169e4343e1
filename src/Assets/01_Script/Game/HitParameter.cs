/*
 * Plain data linking an attack id with its attack and hit areas.
 */
using UnityEngine;

namespace Game
{
    public class HitParameter
    {
        public int attackId;

        public AttackArea attackArea;
        public HitArea hitArea;

    }
}
