/*
 * Returns the transform of the first object tagged "Enemys" that belongs to the given scene, or
 * null if that scene has none.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game
{
    public static class MyGameCommon
    {
        public static Transform FindEnemys(Scene scene)
        {
            var gameObjects = GameObject.FindGameObjectsWithTag("Enemys");

            for (int j = 0; j < gameObjects.Length; j++)
            {
                if (gameObjects[j].scene == scene)
                {
                    return gameObjects[j].transform;
                }
            }

            return null;
        }
    }

}
