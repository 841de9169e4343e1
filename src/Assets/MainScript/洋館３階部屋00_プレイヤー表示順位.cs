/*
 * Puts the player sprite on the DebugMostTop sorting layer while this object exists, and back on
 * MapObject when it is destroyed if the player still exists.
 */
using UnityEngine;

namespace Game
{
    public class 洋館３階部屋00_プレイヤー表示順位 : MonoBehaviour
    {
        void Start()
        {
            FieldPlayer.Instance.Renderer.sortingLayerName = "DebugMostTop";
        }
        private void OnDestroy()
        {
            if (FieldPlayer.Instance)
            {
                FieldPlayer.Instance.Renderer.sortingLayerName = "MapObject";
            }
        }
    }
}
