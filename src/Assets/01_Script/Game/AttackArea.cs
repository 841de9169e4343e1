/*
 * Holds the knockback and repeat settings of an attack whose hit shape is every 2D collider on the
 * same object. Each activation gets a fresh id from one static counter that every attack area
 * shares.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Game
{
    /// <summary>
    /// 攻撃エリア（同じオブジェクトのコライダーが当たり判定）
    /// </summary>
    public class AttackArea : MonoBehaviour
    {
        /// <summary>
        /// 攻撃が当たった時の通知（当たったオブジェクト、攻撃、被攻撃）
        /// </summary>
        [System.Serializable]
        public class AttackCallback : UnityEvent<GameObject, AttackArea, HitArea>
        {
        }

        /// <summary>
        /// 攻撃が当たった時の通知
        /// </summary>
        public AttackCallback attackCallback = new AttackCallback();

        /// <summary>
        /// ふっとばす力
        /// </summary>
        public float forcePower;

        /// <summary>
        /// 同じ攻撃が再び当たるまでの時間（0なら毎フレーム当たる）
        /// </summary>
        public float intervalTime;

        /// <summary>
        /// 地面の攻撃か（ジャンプ中は当たらない）
        /// </summary>
        public bool IsGround;

        /// <summary>
        /// ふっとばす中心の位置
        /// </summary>
        [HideInInspector] public Vector3 forcePosition;

        static int _attackIdCount;

        int _attackId;

        /// <summary>
        /// 攻撃の識別番号（有効にするたびに新しくなる）
        /// </summary>
        public int attackId
        {
            get
            {
                // Zero means no id yet. The first read takes the next counter value, so an area
                // that is never switched on still gets its own id.
                if (_attackId == 0)
                {
                    _attackId = ++_attackIdCount;
                }
                return _attackId;
            }
        }

        /// <summary>
        /// 当たり判定を有効・無効にする
        /// </summary>
        public void SetActive(bool flag)
        {
            if (flag)
            {
                // Switching on always takes a new id, even when the area is already on; switching
                // off keeps the old id.
                _attackId = ++_attackIdCount;
            }
            var colliders = GetComponents<Collider2D>();
            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].enabled = flag;
            }
        }
    }
}
