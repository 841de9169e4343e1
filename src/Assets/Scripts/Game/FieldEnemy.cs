/*
 * Enemy with hit points. Each hit the base class accepts starts a coroutine that removes one Hp
 * after 0.2 s. At zero it fires the break callback, spawns any DropItem and destroys the object.
 * When a trigger first sets IsHole, its attack and damage children are deactivated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class FieldEnemy : FieldObject
    {
        public int Hp = 1;

        void OnTriggerStay2D(Collider2D collision)
        {
            bool old = IsHole;
            base.OnTriggerStay2D(collision);
            // Compares with the value from before the base call, so the children are deactivated
            // only on the transition into the hole.
            if (!old && IsHole)
            {
                SetActiveChildForLayer("EnemyAttack", false);
                SetActiveChildForLayer("EnemyDamage", false);
            }
        }
        
        public override bool HitCallback(AttackArea attack, HitArea hit)
        {
            if (base.HitCallback(attack, hit))
            {
                // Each accepted hit runs its own coroutine, so several hits within 0.2 s each
                // subtract one.
                StartCoroutine(Damage());
				return true;
            }
			return false;
        }

        IEnumerator Damage()
        {
            yield return new WaitForSeconds(0.2f);

            Hp--;

            if (Hp <= 0)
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
        }
    }
}
