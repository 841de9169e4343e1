/*
 * Animates the field player's sword swing with a DOTween sequence and turns its AttackArea on only
 * while a swing runs. Attak sets a start angle from the player's facing and rotates the blade.
 * LateUpdate places the sword beside the player and decides whether it draws in front of or behind
 * the player.
 */
using UnityEngine;
using DG.Tweening;

namespace Game
{
    public class Sword : MonoBehaviour
    {
        public float Angle;

        public Rigidbody2D rb;
        SpriteRenderer sp;

        Sequence seq;

        AttackArea attack;

        public bool IsAttack
        {
            // True from the start of a swing until the sequence's final callback clears seq.
            get { return seq != null; }
        }

        void Start()
        {
            rb = GetComponent<Rigidbody2D>();
            sp = GetComponent<SpriteRenderer>();
            attack = GetComponent<AttackArea>();
            attack.SetActive(false);
        }

        public void Attak()
        {
            // Calls made during a swing are ignored, so swings cannot overlap.
            if(seq == null)
            {
                attack.SetActive(true);
                switch (FieldPlayer.Instance.Actor.GetDirection())
                {
                    case IxledexActor.Direction.Up: transform.localRotation = Quaternion.Euler(0, 0, 45); break;
                    case IxledexActor.Direction.Down: transform.localRotation = Quaternion.Euler(0, 0, -135); break;
                    case IxledexActor.Direction.Left: transform.localRotation = Quaternion.Euler(0, 0, 135); break;
                    case IxledexActor.Direction.Right: transform.localRotation = Quaternion.Euler(0, 0, 315); break;
                }
                // Each swing adds -135 degrees to the start angle over 0.15 s, holds for 0.1 s,
                // then turns the hit area off and clears seq. Example: facing right, the blade
                // starts at 315 and ends at 180.
                seq = DOTween.Sequence()
                    .Append(transform.DOLocalRotate(new Vector3(0, 0, -135), 0.15f, RotateMode.LocalAxisAdd))
                    .AppendInterval(0.1f)
                    .AppendCallback(() =>
                    {
                        attack.SetActive(false);
                        seq = null;
                    });
            }

        }

        void LateUpdate()
        {
            // eulerAngles.z reads in the 0 to 360 range. Facing left, the swing runs from 135 down
            // to 0, and the blade moves behind the player once z is 45 or less. Facing right, it
            // runs from 315 to 180 and stays behind while z is 225 or more. Facing down always
            // draws it just in front, and facing up just behind.
            switch (FieldPlayer.Instance.Actor.GetDirection())
            {
                case IxledexActor.Direction.Left:
                    transform.localPosition = new Vector3(-0.2f, 0.4f);
                    if(transform.localRotation.eulerAngles.z <= 45)
                    {
                        sp.sortingOrder = FieldPlayer.Instance.Renderer.sortingOrder - 1;
                    }
                    else
                    {
                        sp.sortingOrder = FieldPlayer.Instance.Renderer.sortingOrder + 100;
                    }
                    break;
                case IxledexActor.Direction.Right:
                    transform.localPosition = new Vector3(0.2f, 0.2f);
                    if (225 <= transform.localRotation.eulerAngles.z)
                    {
                        sp.sortingOrder = FieldPlayer.Instance.Renderer.sortingOrder - 1;
                    }
                    else
                    {
                        sp.sortingOrder = FieldPlayer.Instance.Renderer.sortingOrder + 100;
                    }
                    break;
                case IxledexActor.Direction.Down:
                    transform.localPosition = new Vector3(-0.2f, 0);
                    sp.sortingOrder = FieldPlayer.Instance.Renderer.sortingOrder + 1;
                    break;
                case IxledexActor.Direction.Up:
                    transform.localPosition = new Vector3(0.2f, 0.4f);
                    sp.sortingOrder = FieldPlayer.Instance.Renderer.sortingOrder - 1;
                    break;
            }
        }
    }
}
