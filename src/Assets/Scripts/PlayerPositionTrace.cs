/*
 * Keeps this object at the player's position plus Offset, updated after movement each frame.
 */
using UnityEngine;

namespace Game
{
    public class PlayerPositionTrace : MonoBehaviour
    {
        public Vector3 Offset;

        private void LateUpdate()
        {
            transform.position = FieldPlayer.Instance.transform.position + Offset;
        }
    }

}
