/*
 * Breakable grass: it is always hittable, and any hit breaks it. The break fires the break
 * callback, spawns any DropItem and destroys the object, and the hit is reported as accepted
 * without consulting the base class.
 */
using UnityEngine;

namespace Game
{
    public class FieldGrass : FieldObject
    {
        public override bool CanHit()
        {
            return true;
        }

        public override bool HitCallback(AttackArea attack, HitArea hit)
        {
            {
                BreakInfo BIndo = new BreakInfo();
                BIndo.Position = this.transform.position;
                _BreakCallback.Invoke(BIndo);

                var drop = GetComponent<DropItem>();
                if (drop)
                {
                    drop.Appear(new DropItem.DropItemInfo(this.transform.position, DropItem.DropItemInfo.DropType.Fall));
                }

                Destroy(this.gameObject);
            }
            return true;
        }
    }
}
