/*
 * Gives each object on the field its physics, hole-falling and hit behaviour. Awake caches the
 * object's own components and some child ones, and adds itself as a receiver to every child
 * HitArea. Start registers the object with FieldObjectManager, and OnDestroy removes it again.
 * Each FixedUpdate records recent positions while the object stands on ground. A hit pushes the
 * object away and turns on invincibility. Touching a Hole trigger shrinks the object and then
 * destroys it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace Game
{
    /// <summary>
    /// フィールドオブジェクト
    /// </summary>
    public class FieldObject : MonoBehaviour, IHitReceiver
    {
        /// <summary>
        /// 穴に落ちた時の通知
        /// </summary>
        [System.Serializable]
        public class BreakCallback : UnityEvent<BreakInfo>
        {
        }
        /// <summary>
        /// 穴に落ちた時の通知
        /// </summary>
        public BreakCallback _BreakCallback;

        /// <summary>
        /// 壊された情報
        /// </summary>
        public class BreakInfo
        {
            /// <summary>
            /// 壊した位置
            /// </summary>
            public Vector3 Position;
        }

        /// <summary>穴に一番最後にいた位置</summary>
        protected Vector3[] beforeFallingHolePosition = new Vector3[5];
        /// <summary>Rigidbody2D</summary>
        [HideInInspector] public Rigidbody2D rb;
        /// <summary>Renderer</summary>
        [HideInInspector] public SpriteRenderer Renderer;
        /// <summary>穴に落ちているか</summary>
        [HideInInspector] public bool IsHole = false;
        /// <summary>地面</summary>
        [HideInInspector] public CircleCollider2D GroundHitArea;
        /// <summary>影</summary>
        [HideInInspector] public SpriteRenderer Shadow;
        /// <summary>地面に移動するアビリティ</summary>
        [HideInInspector] public MoveGroundAbility MoveGroundTo;
        /// <summary>ジャンプアビリティ</summary>
        [HideInInspector] public JumpAbility Jump;
        /// <summary>ダメージ無敵アビリティ</summary>
        [HideInInspector] public MutekiAbility DamageMuteki;
        /// <summary>移動アビリティ</summary>
        [HideInInspector] public MoveAbility Move;

        /// <summary>
        /// 初期化
        /// </summary>
        public void Awake()
        {
            //初期化
            rb = GetComponent<Rigidbody2D>();
            // Keeps a Renderer already assigned; otherwise takes the first SpriteRenderer found on
            // this object or its children.
            if (!Renderer) Renderer = GetComponentInChildren<SpriteRenderer>();
            // The first CircleCollider2D on the "GroundHit" layer wins; if none exists
            // GroundHitArea stays null, which FixedUpdate tolerates.
            var areas = GetComponentsInChildren<CircleCollider2D>();
            for (var i = 0; i < areas.Length; i++)
            {
                if (areas[i].gameObject.layer == LayerMask.NameToLayer("GroundHit"))
                {
                    GroundHitArea = areas[i];
                    break;
                }
            }
            var sprites = GetComponentsInChildren<SpriteRenderer>();
            for (var i = 0; i < sprites.Length; i++)
            {
                // The first sprite tagged "Shadow" becomes Shadow; it stays null when no child has
                // that tag.
                if (sprites[i].tag == "Shadow")
                {
                    Shadow = sprites[i];
                    break;
                }
            }
            var hitAreaArray = GetComponentsInChildren<HitArea>();
            for (var i = 0; i < hitAreaArray.Length; i++)
            {
                // Drops destroyed or null receivers first, and the Contains check keeps this
                // object from being added twice to the same HitArea.
                hitAreaArray[i].hitReceiverList.RemoveAll(tmp => tmp == null);
                if (!hitAreaArray[i].hitReceiverList.Contains(this))
                    hitAreaArray[i].hitReceiverList.Add(this);
            }
            // Each ability is optional; every later use checks it with Unity's implicit bool
            // conversion.
            DamageMuteki = GetComponent<MutekiAbility>();
            MoveGroundTo = GetComponent<MoveGroundAbility>();
            Jump = GetComponent<JumpAbility>();
            Move = GetComponent<MoveAbility>();
        }
        /// <summary>
        /// 開始
        /// </summary>
        public void Start()
        {
            // Registration here pairs with the removal in OnDestroy.
            FieldObjectManager.Instance.AddFieldObject(this);
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void FixedUpdate()
        {
            // Keeps the object from moving on its own while it falls into a hole.
            if (IsHole && Move)
                Move.Stop();
            // While a move-to-ground ability is running, the position history stays frozen.
            if (MoveGroundTo && MoveGroundTo.IsMove)
                return;
            if (!IsHole || (GroundHitArea && GroundHitArea.enabled))
            {
                // Shifts the history one slot toward the end, so index 0 holds the newest position
                // and index 4 the one from four steps earlier; slots are Vector3.zero until
                // filled.
                for (var i = beforeFallingHolePosition.Length - 1; 1 <= i; i--)
                    beforeFallingHolePosition[i] = beforeFallingHolePosition[i - 1];
                beforeFallingHolePosition[0] = transform.position;
            }
        }
        /// <summary>
        /// 攻撃を受けた時
        /// </summary>
        /// <param name="attack">攻撃</param>
        /// <param name="hit">被攻撃</param>
        bool IHitReceiver.HitCallback(AttackArea attack, HitArea hit)
        {
            return HitCallback(attack, hit);
        }
        /// <summary>
        /// 攻撃を受けた時
        /// </summary>
        /// <param name="attack">攻撃</param>
        /// <param name="hit">被攻撃</param>
        public virtual bool HitCallback(AttackArea attack, HitArea hit)
        {
            // Without a MutekiAbility, CanHit is false, so the object ignores every hit and
            // nothing below runs.
            if (!CanHit()) return false;
            // Further hits fail CanHit as long as IsMuteki stays true.
            if (DamageMuteki)
                DamageMuteki.IsMuteki = true;
            if (Move)
                Move.Stop();
            //攻撃方向に力を加える
            var direction = (transform.position - attack.forcePosition).normalized;
            // The push points away from forcePosition and loses z when converted to Vector2. For
            // an object at (2,0,0) and force at (0,0,0), it gets an impulse of forcePower along
            // +x. When the two points coincide, normalized gives zero and there is no push.
            rb.AddForce(direction * attack.forcePower, ForceMode2D.Impulse);
            //攻撃を受けた通知
            attack.attackCallback.Invoke(gameObject, attack, hit);
            //結果を返す
            return true;
        }

        /// <summary>
        /// 攻撃を受けることができるか？
        /// </summary>
        /// <returns>できる=true</returns>
        public virtual bool CanHit()
        {
            // True only when the ability exists and the object is not currently invincible.
            return DamageMuteki && !DamageMuteki.IsMuteki;
        }

        /// <summary>
        /// This runs every physics step during overlap, so the IsHole check makes the fall start
        /// only once.
        /// </summary>
        public void OnTriggerStay2D(Collider2D collision)
        {
            if (collision.gameObject.layer != LayerMask.NameToLayer("Hole"))
                return;
            if (IsHole)
                return;
            if (Move)
                Move.Stop();
            IsHole = true;
            // Waits 0.25 s, shrinks to zero scale over 0.3 s, then destroys the object, 0.55 s in
            // all; OnDestroy then unregisters it.
            DOTween
                .Sequence()
                .AppendInterval(0.25f)
                .Append(transform.DOScale(0, 0.3f))
                .AppendCallback(() => { Destroy(gameObject); });
        }

        protected void OnDestroy()
        {
            // Skips removal when no manager instance is available.
            if (FieldObjectManager.Instance)
                FieldObjectManager.Instance.RemoveFieldObject(this);
        }

        /// <summary>
        /// 持ち上げられた時に表示されるローカル座標を返す
        /// </summary>
        /// <returns>持ち上げられた時に表示されるローカル座標</returns>
        public Vector3 GetLiftPosition()
        {
            // Holds the object 0.7 above the lifter, raised by any current jump height; a JumpY of
            // 0.3 gives y = 1.0.
            if (Jump)
                return new Vector3(0, 0.7f + Jump.JumpY, 0);
            return new Vector3(0, 0.7f, 0);
        }

        /// <summary>
        /// 子供のタグが一致したらアクティブにする
        /// </summary>
        /// <param name="tag">タグ名</param>
        /// <param name="enbale">アクティブにするならtrue 非アクティブにするならfalse </param>
        public void SetActiveChildForTag(string tag, bool enbale)
        {
            // Checks only direct children, not deeper descendants.
            for (var i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i).gameObject;
                if (child.tag == tag)
                    child.SetActive(enbale);
            }
        }

        /// <summary>
        /// 子供のレイヤーが一致したらアクティブにする
        /// </summary>
        /// <param name="layer">レイヤー名</param>
        /// <param name="enable">アクティブにするならtrue 非アクティブにするならfalse</param>
        public void SetActiveChildForLayer(string layer, bool enable)
        {
            for (var i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i).gameObject;
                // NameToLayer returns -1 for an unknown layer name, so then no child matches.
                if (child.layer == LayerMask.NameToLayer(layer))
                    child.SetActive(enable);
            }
        }

        /// <summary>
        /// Empty hooks that subclasses can override to react to pausing and resuming.
        /// </summary>
        public virtual void OnPause()
        {
        }

        public virtual void OnResume()
        {
        }
    }
}
