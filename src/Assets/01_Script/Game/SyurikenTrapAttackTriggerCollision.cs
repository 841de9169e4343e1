/*
 * Starts the parent SyurikenTrap's attack while something on the PlayerTrigger layer stays inside
 * this trigger. The direction comes from this object's name; any name other than Left, Right, Up
 * or Down does nothing. Nothing happens unless the trap is Idole, so repeated stay events don't
 * restart a move in progress.
 */
using UnityEngine;

namespace Game
{
    public class SyurikenTrapAttackTriggerCollision : MonoBehaviour
    {
        private void OnTriggerStay2D(Collider2D collision)
        {
            if (collision.gameObject.layer != LayerMask.NameToLayer("PlayerTrigger"))
            {
                return;
            }

            SyurikenTrap syuriken = transform.parent.GetComponent<SyurikenTrap>();
            if (syuriken._state != SyurikenTrap.State.Idole)
            {
                return;
            }

            switch (gameObject.name)
            {
                case "Left":
                    syuriken.Attack(Direction.Left);
                    break;
                case "Right":
                    syuriken.Attack(Direction.Right);
                    break;
                case "Up":
                    syuriken.Attack(Direction.Up);
                    break;
                case "Down":
                    syuriken.Attack(Direction.Down);
                    break;
            }
        }
    }
}
