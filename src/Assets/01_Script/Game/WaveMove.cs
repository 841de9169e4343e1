/*
 * Swings velo.y back and forth between about -speedMax and speedMax, accelerating by accel per
 * second and reversing once it passes a limit. It isn't a MonoBehaviour, so its owner must call
 * FixedUpdate and use velo itself.
 */
using UnityEngine;

namespace Game
{
    [System.Serializable]
    public class WaveMove
    {
        public float accel;
        public float speedMax;

        [HideInInspector]
        public Vector3 velo;

        private bool inverse;


        public void FixedUpdate()
        {
            if (inverse)
            {
                velo.y += accel * Time.deltaTime;
                if(speedMax < velo.y)
                {
                    inverse = false;
                }
            }
            else
            {
                velo.y -= accel * Time.deltaTime;
                if (velo.y < -speedMax)
                {
                    inverse = true;
                }
            }


            
        }

    }
}
