/*
 * Moves this object to the player's position plus an offset chosen by the player's facing
 * direction, and rotates it around z to face that way. It runs in LateUpdate, after movement for
 * the frame.
 */
using UnityEngine;
using Game;

namespace Game
{
    public class LightTrace : MonoBehaviour
    {
        public Vector3 up;
        public Vector3 down;
        public Vector3 left;
        public Vector3 right;

        void LateUpdate()
        {
            Vector3 targetPosition = FieldPlayer.Instance.transform.position;
            // Keeps this object's own depth, so only x and y follow the player.
            targetPosition.z = transform.position.z;

            // Up, left, down and right map to 0, 90, 180 and 270 degrees; any other direction
            // leaves the transform where it was.
            switch (FieldPlayer.Instance.Actor.GetDirection())
            {
                case IxledexActor.Direction.Up:
                    transform.localRotation = Quaternion.Euler(0, 0, 0);

                    transform.position = targetPosition + up;
                    break;
                case IxledexActor.Direction.Down:
                    transform.localRotation = Quaternion.Euler(0, 0, 180);

                    transform.position = targetPosition + down;
                    break;
                case IxledexActor.Direction.Left:
                    transform.localRotation = Quaternion.Euler(0, 0, 90);

                    transform.position = targetPosition + left;
                    break;
                case IxledexActor.Direction.Right:
                    transform.localRotation = Quaternion.Euler(0, 0, 270);

                    transform.position = targetPosition + right;
                    break;
            }
        }
    }
}
