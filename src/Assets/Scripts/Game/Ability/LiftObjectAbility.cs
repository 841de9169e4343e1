/*
 * Makes a field object liftable and throwable. Awake finds or creates three helper colliders: a
 * throw-attack collider, a throw map collider and a lift collider. LiftAbility.Lift turns off its
 * sprite and damage colliders. IsThrow saves the Rigidbody2D constraints and enables the throw
 * colliders. FixedUpdate then slides the object along ThrowVector while its sprite falls toward
 * local y 0. On landing, or on a physical collision, a CanBreak object fires the break callback,
 * spawns any DropItem and destroys itself. Otherwise landing restores the saved constraints and
 * colliders.
 */
using UnityEngine;

namespace Game
{
    /// <summary>
    /// 持ち上げられる
    /// </summary>
    public class LiftObjectAbility : MonoBehaviour
    {
        bool _isThrow;
        /// <summary>
        /// Enabling the throw turns the ground hit area off and both throw colliders on; disabling
        /// reverses the colliders only.
        /// </summary>
        public bool IsThrow
        {
            get
            {
                return _isThrow;
            }
            set
            {
                _isThrow = value;

                if (FieldObject.GroundHitArea)
                {
                    FieldObject.GroundHitArea.enabled = !value;
                }

                if (ThrowAttackCollider)
                {
                    ThrowAttackCollider.enabled = value;
                }

                if (ThrowCollider)
                {
                    ThrowCollider.enabled = value;
                }

                if (value)
                {
                    // Saves the constraints so a non-breaking landing can restore them.
                    _throwPrevRigidbodyConstraints2D = FieldObject.rb.constraints;
                    FieldObject.rb.constraints = RigidbodyConstraints2D.FreezeRotation;

                    // The throw always starts at speed 30 and zero fall speed. The sprite falls
                    // from whatever local height the carrier last gave it.
                    ThrowVelo = 30;
                    FallY = 0;

                    // Clearing the carrier here does not re-enable colliders; that happens only
                    // when a non-breaking throw lands.
                    LiftAbility = null;
                }
            }
        }

        public bool IsLift
        {
            get
            {
                // Uses Unity's implicit bool conversion, so a destroyed carrier counts as not
                // lifting.
                return this.LiftAbility;
            }
        }
        
        LiftAbility _liftAbility;
        public LiftAbility LiftAbility
        {
            get
            {
                return _liftAbility;
            }
            set
            {
                _liftAbility = value;
                // Only a non-null carrier changes colliders; assigning null leaves them as they
                // are.
                if (value)
                {
                    FieldObject.Renderer.gameObject.GetComponent<Collider2D>().enabled = false;

                    EnableDamageCollider(false);
                }
            }
        }

        [HideInInspector]
		public Vector2 ThrowVector;
        [HideInInspector]
        public float ThrowVelo;
        [HideInInspector]
        public float FallY;
        [HideInInspector]
		public Collider2D LiftCollider;
        [HideInInspector]
		public BoxCollider2D ThrowCollider;
        [HideInInspector]
		public Collider2D ThrowAttackCollider;
        [HideInInspector]
        public FieldObject FieldObject;

        public bool CanBreak;

        RigidbodyConstraints2D _throwPrevRigidbodyConstraints2D;

        void Awake()
        {
            // Each helper search looks only at direct children and takes the first child with the
            // tag. When none is found, a prefab from PrefabManager is instantiated as a child at
            // local coordinates (worldPositionStays false).
            for (int i = 0; i < this.transform.childCount; i++)
            {
                if (this.transform.GetChild(i).tag == "ThrowAttackCollider")
                {
                    ThrowAttackCollider = this.transform.GetChild(i).GetComponent<BoxCollider2D>();
                    break;
                }
            }

            if (!ThrowAttackCollider)
            {
                var aObj = Instantiate(SingletonMonoBehaviour<PrefabManager>.Instance.ThrowAttackCollider);
                aObj.transform.SetParent(this.transform, false);
                ThrowAttackCollider = aObj.GetComponent<BoxCollider2D>();
            }

            // The throw-attack child must carry an AttackArea, or this line fails.
            this.ThrowAttackCollider.GetComponent<AttackArea>().attackCallback.AddListener(AttackCallback);

            for (int i = 0; i < this.transform.childCount; i++)
            {
                if (this.transform.GetChild(i).tag == "ThrowMapCollider")
                {
                    ThrowCollider = this.transform.GetChild(i).GetComponent<BoxCollider2D>();
                    break;
                }
            }

            if (!ThrowCollider )
            {
                var aObj = Instantiate(SingletonMonoBehaviour<PrefabManager>.Instance.ThrowMapCollider);
                aObj.transform.SetParent(this.transform, false);
                ThrowCollider = aObj.GetComponent<BoxCollider2D>();
            }

            for (int i = 0; i < this.transform.childCount; i++)
            {
                if (this.transform.GetChild(i).tag == "LiftCollider")
                {
                    LiftCollider = this.transform.GetChild(i).GetComponent<Collider2D>();
                    break;
                }
            }
            if (!LiftCollider)
            {
                var aObj = Instantiate(SingletonMonoBehaviour<PrefabManager>.Instance.LiftCollider);
                aObj.transform.SetParent(this.transform, false);
                LiftCollider = aObj.GetComponent<Collider2D>();
                LiftCollider.enabled = true;
            }

            // FieldObject must be found before the IsThrow assignment below, because its setter
            // reads FieldObject.GroundHitArea.
            this.FieldObject = GetComponent<FieldObject>();
            if (!FieldObject)
            {
                Debug.LogError("FieldObject is null");
            }

            // Starts in the not-thrown state: throw colliders off and ground hit area on.
            IsThrow = false;
        }

        void EnableDamageCollider(bool enable)
        {
            // GetComponentsInChildren includes this object but, by default, skips inactive
            // children. Only colliders on the EnemyDamage or PlayerDamage layers are toggled.
            var cols = GetComponentsInChildren<Collider2D>();
            for (int i = 0; i < cols.Length; i++)
            {
                if (cols[i].gameObject.layer == LayerMask.NameToLayer("EnemyDamage") || cols[i].gameObject.layer == LayerMask.NameToLayer("PlayerDamage"))
                {
                    cols[i].enabled = enable;
                }
            }
        }

        void FixedUpdate()
        {
            if (IsThrow)
            {
                // Speed drops by 60/s and is clamped at 0. From 30 it stops after 0.5 s.
                ThrowVelo -= 60 * Time.deltaTime;
                if (ThrowVelo < 0) ThrowVelo = 0;
                FieldObject.rb.velocity = new Vector2(ThrowVelo * ThrowVector.x, ThrowVelo * ThrowVector.y);

                // Fall speed grows by 30/s, so from a start height h the sprite sits at h - 15t².
                // For h = 1.5 it lands after about 0.32 s, when ThrowVelo has fallen to about 11.
                FallY -= 30 * Time.deltaTime;
                FieldObject.Renderer.transform.localPosition += new Vector3(0,FallY * Time.deltaTime,0);

                // Landing is judged from the sprite's local height, not the body's position.
                if (FieldObject.Renderer.transform.localPosition.y <= 0)
                {
                    if (CanBreak)
                    {
                        FieldObject.BreakInfo BIndo = new FieldObject.BreakInfo();
                        BIndo.Position = transform.position;
                        FieldObject._BreakCallback.Invoke(BIndo);

                        var drop = FieldObject.GetComponent<DropItem>();
                        if (drop)
                        {
                            drop.Appear(new DropItem.DropItemInfo(this.transform.position, DropItem.DropItemInfo.DropType.Fall));
                        }

                        // The break path never restores constraints or colliders, because the
                        // object is destroyed.
                        Destroy(this.gameObject);
                    }
                    else
                    {
                        FieldObject.rb.constraints = _throwPrevRigidbodyConstraints2D;
                        FieldObject.rb.velocity = Vector2.zero;
                        FieldObject.Renderer.transform.localPosition = Vector3.zero;

                        // Restores what LiftAbility's setter disabled, and then leaves the thrown
                        // state.
                        FieldObject.Renderer.gameObject.GetComponent<Collider2D>().enabled = true;

                        EnableDamageCollider(true);

                        IsThrow = false;
                    }
                }
            }
        }

        void OnCollisionEnter2D(Collision2D collision)
        {
            // Only non-trigger collisions reach here, and only a thrown breakable object reacts.
            // It breaks at once through the same steps as a landing.
            if (IsThrow && CanBreak)
            {
                FieldObject.BreakInfo BIndo = new FieldObject.BreakInfo();
                BIndo.Position = transform.position;
                FieldObject._BreakCallback.Invoke(BIndo);

                var drop = FieldObject.GetComponent<DropItem>();
                if (drop)
                {
                    drop.Appear(new DropItem.DropItemInfo(this.transform.position, DropItem.DropItemInfo.DropType.Fall));
                }

                Destroy(this.gameObject);
            }
        }

        public void AttackCallback(GameObject obj, AttackArea attack, HitArea hit)
        {
            // Zeroing the speed stops the horizontal slide after a throw hit. The sprite keeps
            // falling until it lands.
            ThrowVelo = 0;
        }
    }
}
