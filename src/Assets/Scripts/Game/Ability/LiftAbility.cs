/*
 * Lets a character carry one LiftObjectAbility. LateUpdate pins the carried object to the
 * carrier's position, one sorting step above the carrier's sprite, with its sprite at
 * FieldCharacter.GetLiftPosition(). Lift links both sides. Throw hands control to the object's own
 * throw physics and then drops the reference.
 */
using UnityEngine;

namespace Game
{
    /// <summary>
    /// 持ち上げ
    /// </summary>
    public class LiftAbility : MonoBehaviour
    {
        public LiftObjectAbility LiftObject;
        
        public bool IsLift
        {
            get
            {
                // Unity's overloaded null test also reports a destroyed carried object as not
                // lifted.
                return LiftObject != null;
            }
        }

        [HideInInspector]
        public FieldCharacter FieldCharacter;
        [HideInInspector]
        public SpriteRenderer Renderer;

        void Start()
        {
            // Uses the first FieldCharacter found on this object or its children, so one must be
            // present before LateUpdate reads its lift position.
            FieldCharacter = GetComponentInChildren<FieldCharacter>();
            Renderer = FieldCharacter.Renderer;
        }

        void LateUpdate()
        {
            if (LiftObject)
            {
                LiftObject.transform.position = transform.position;
                if (LiftObject.FieldObject.Renderer && Renderer)
                {
                    LiftObject.FieldObject.Renderer.sortingOrder = Renderer.sortingOrder + 1;
                    LiftObject.FieldObject.Renderer.transform.localPosition = FieldCharacter.GetLiftPosition();
                }
            }
        }

        public void Throw(int attackLayer, Vector2 angle)
        {
            // Setting IsThrow first also clears the object's back-reference to this carrier, so
            // after Throw neither side points at the other.
            LiftObject.IsThrow = true;
            LiftObject.ThrowAttackCollider.gameObject.layer = attackLayer;
            LiftObject.ThrowVector = angle;
            LiftObject = null;
        }

        public void Lift(LiftObjectAbility liftObject)
        {
            LiftObject = liftObject;
            // Assigning the back-reference disables the object's sprite collider and damage
            // colliders through the LiftAbility setter.
            liftObject.LiftAbility = this;
        }
    }
}
