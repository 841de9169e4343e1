using UnityEngine;
using Game;

namespace Game
{
    public class GizaGizaTrap : FieldObject
    {
        // Update is called once per frame
        void Update()
        {

        }
    }
}
