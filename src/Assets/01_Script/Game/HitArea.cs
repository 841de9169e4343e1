/*
 * Receives attacks on this object's 2D collider and passes each one to every registered
 * IHitReceiver, while blocking repeat hits from the same attack until that attack's interval has
 * passed. Trigger-stay and collision-enter events both go to InvokeHitCallback, which skips any
 * attack whose attackId is already in hitList. For attacks with a positive intervalTime, each
 * receiver that returns true adds a HitData entry. Update counts those entries down while
 * GameController reports IsUpdate, and removes them when they run out, so the same attack can land
 * again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// ヒットエリア
    /// </summary>
    public class HitArea : MonoBehaviour
    {
        /// <summary>
        /// Receivers are called in list order, and this class never adds any itself.
        /// </summary>
        public List<IHitReceiver> hitReceiverList = new List<IHitReceiver>();

        /// <summary>
        /// Attacks currently on cooldown, matched by their HitParameter's attackId.
        /// </summary>
        List<HitData> hitList = new List<HitData>();

        // 更新
        void Update()
        {
            // Cooldowns only tick while IsUpdate is true, so fades, dialogs, battles and room
            // loads don't use them up.
            if (GameController.Instance.IsUpdate)
            {
                // 攻撃のインターバルタイムを更新
                for (int i = 0; i < hitList.Count; i++)
                {
                    if (hitList[i].isInterval)
                    {
                        hitList[i].intervalTimeCount -= Time.deltaTime;
                        if (hitList[i].intervalTimeCount <= 0f)
                        {
                            hitList.Remove(hitList[i]);
                            // Removing an entry shifts the later entries down, so i-- keeps the
                            // next one from being skipped.
                            i--;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// すでに攻撃を受けての参照か
        /// </summary>
        public bool ContainsAttackId(int attackId)
        {
            for (int i = 0; i < hitList.Count; i++)
            {
                if (hitList[i].hitParameter.attackId == attackId)
                {
                    return true;
                }
            }
            return false;
        }

        // 当たり判定
        private void OnTriggerStay2D(Collider2D collider)
        {
            AttackArea attack = collider.gameObject.GetComponent<AttackArea>();
            InvokeHitCallback(attack);
        }

        // 物理的接触
        private void OnCollisionEnter2D(Collision2D collision)
        {
            AttackArea attack = collision.collider.GetComponent<AttackArea>();
            InvokeHitCallback(attack);
        }

        // 攻撃がヒットした時のコールバック
        private void InvokeHitCallback(AttackArea attack)
        {
            if (attack)
            {
                if (ContainsAttackId(attack.attackId))
                {
                    return;
                }
                // The attack's current position is stored on it before any receiver runs.
                attack.forcePosition = attack.transform.position;
                for (int i = 0; i < hitReceiverList.Count; i++)
                {
                    // The check runs once per receiver, so with two receivers that both accept,
                    // one hit adds two HitData entries with the same attackId.
                    if (0 < attack.intervalTime)
                    {
                        HitParameter param = new HitParameter();
                        param.attackId = attack.attackId;
                        param.attackArea = attack;
                        param.hitArea = this;
                        // Only a hit the receiver accepts starts a cooldown. A rejected hit is
                        // offered again on the next stay event.
                        if (hitReceiverList[i].HitCallback(attack, this))
                        {
                            hitList.Add(new HitData(param));
                        }
                    }
                    else
                    {
                        // 1フレームごとにあたり続ける攻撃の場合はインターバルを持たないの
                        // として扱う
                        hitReceiverList[i].HitCallback(attack, this);
                    }
                }
            }
        }

        class HitData
        {
            public HitParameter hitParameter;
            public float intervalTimeCount;
            public bool isInterval;

            public HitData(HitParameter hitParameter)
            {
                this.hitParameter = hitParameter;
                intervalTimeCount = hitParameter.attackArea.intervalTime;
                // This is always true for entries added by InvokeHitCallback, since they are only
                // created when intervalTime is above zero.
                isInterval = 0f < intervalTimeCount;
            }
        }
    }
}
