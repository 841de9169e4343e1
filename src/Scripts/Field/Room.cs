/*
 * Describes a room backed by an additively loaded scene. It loads that scene when needed and moves
 * the main camera to the room's center.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game
{
    public class Room
    {
        public Vector3 center;
        public string sceneName;

        public Room(string sceneName)
        {
            this.sceneName = sceneName;
        }

        public void SetRoomCamera()
        {
            Vector3 pos = center;
            // The camera sits 4 units below the center on y, and z keeps the camera's current
            // depth.
            pos.y -= 4;
            pos.z = Camera.main.transform.position.z;
            Camera.main.transform.position = pos;
        }

        public void LoadRoomScene()
        {
            if(SceneManager.GetSceneByName(sceneName).isLoaded == false)
            {
                // Loading is asynchronous, so isLoaded can stay false for some frames after this
                // call.
                SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            }
        }

        public bool isLoaded()
        {
            return SceneManager.GetSceneByName(sceneName).isLoaded;
        }
    }
}
