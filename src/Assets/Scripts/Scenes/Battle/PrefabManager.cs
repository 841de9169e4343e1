/*
 * Scene singleton exposing inspector-assigned collider prefabs, a field item prefab, and face,
 * character and number sprite arrays.
 */
using UnityEngine;
using Game;

namespace Game
{
    public class PrefabManager : SingletonMonoBehaviour<PrefabManager>
    {
        public GameObject ThrowMapCollider;
        public GameObject ThrowAttackCollider;
        public GameObject LiftCollider;
        public FieldItem FieldItem;
        public Sprite[] FaceIcons;
        public Sprite[] CharacterIcons;
        public Sprite[] NumImages;
    }
}
