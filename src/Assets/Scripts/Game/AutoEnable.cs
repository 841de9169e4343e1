/*
 * Shows or hides this object's tilemap and its child sprites and colliders, based on save-data
 * flags keyed by scene name plus a target object's name. Start builds those keys, remembers the
 * tilemap's layer and applies the initial state. Update polls the flags every frame and reapplies
 * only when the combined result changes. Visibility is the inverse of IsFlags, so the components
 * are disabled while every flag matches.
 */
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// 特定フラグのときのみ、objをActive、Enableにする
    /// </summary>
    public class AutoEnable : MonoBehaviour
    {
        [System.Serializable]
        public class Flag
        {
            public GameObject gameObject;
            public bool Negative;

            [HideInInspector]
            public string SaveFlagIdString;
        }

        public Flag[] Flags;

        bool old;

        int tilemapLayer;

        // Start is called before the first frame update
        void Start()
        {
            for (int i=0;i<Flags.Length;i++)
            {
                // Key is scene name, underscore, object name, e.g. scene "Town" and object "Door"
                // give "Town_Door".
                Flags[i].SaveFlagIdString = this.gameObject.scene.name + "_" + Flags[i].gameObject.name;
            }

            var tilemap = GetComponent<Tilemap>();
            if (tilemap)
            {
                // Remembered so that SetEnable can restore the original layer after hiding.
                tilemapLayer = tilemap.gameObject.layer;
            }

            old = IsFlags();
            // IsFlags returning true hides everything; with an empty Flags array it returns true,
            // so the components start disabled.
            SetEnable(!old);
        }

        // Update is called once per frame
        void Update()
        {
            bool flag = IsFlags();
            if (old != flag)
            {
                old = flag;
                SetEnable(!flag);
            }
        }

        public bool IsFlags()
        {
            for (int i = 0; i < Flags.Length; i++)
            {
                // A flag matches when its saved value equals Negative, e.g. Negative false matches
                // while the flag is unset; any mismatch returns false.
                if (SaveData.Instance.IsFlag(Flags[i].SaveFlagIdString) != Flags[i].Negative)
                {
                    return false;
                }
            }
            return true;
        }

        void SetEnable(bool enable)
        {
            var tilemap = GetComponent<Tilemap>();
            if (tilemap)
            {
                tilemap.IsVisible = enable;
                // While hidden, the tilemap object is moved to the "Ignore Raycast" layer.
                tilemap.gameObject.layer = enable ? tilemapLayer : LayerMask.NameToLayer("Ignore Raycast");
            }

            {
                var array = GetComponentsInChildren<SpriteRenderer>();
                for (int i = 0; i < array.Length; i++)
                {
                    array[i].enabled = enable;
                }
            }

            {
                var array = GetComponentsInChildren<Collider2D>();
                for (int i = 0; i < array.Length; i++)
                {
                    array[i].enabled = enable;
                }
            }
        }
    }

}
