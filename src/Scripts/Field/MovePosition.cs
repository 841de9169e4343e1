/*
 * Component that only stores a facing Direction value.
 */
using UnityEngine;

namespace Game
{
    public class MovePosition : MonoBehaviour
    {
        public IxledexActor.Direction Direction;
    }
}
