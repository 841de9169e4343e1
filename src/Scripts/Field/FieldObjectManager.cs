/*
 * Keeps a singleton registry of field objects keyed by their GameObject instance ID string, plus a
 * list of every object except the player. Awake creates both collections, so adding or removing
 * earlier would hit null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class FieldObjectManager : SingletonMonoBehaviour<FieldObjectManager>
    {
        [HideInInspector]
        public Dictionary<string, FieldObject> FieldObjects;

        [HideInInspector]
        public List<FieldObject> NpcObjects;

        public void Awake()
        {
            base.Awake();
            FieldObjects = new Dictionary<string, FieldObject>();
            NpcObjects = new List<FieldObject>();
        }

        public void AddFieldObject(FieldObject fieldObject)
        {
            //ゲームオブジェクトのIDをキーにして格納する
            if (!FieldObjects.ContainsKey(fieldObject.gameObject.GetInstanceID().ToString()))
            {
                // The ContainsKey check makes re-adding the same object a no-op instead of an
                // exception.
                FieldObjects.Add(fieldObject.gameObject.GetInstanceID().ToString(), fieldObject);
            }
            //プレイヤー以外のNPCのみリストに格納する
            if (fieldObject.name != "プレイヤー" && !NpcObjects.Contains(fieldObject))
            {
                // The player is excluded only by its name matching exactly.
                NpcObjects.Add(fieldObject);
            }
                
        }

        public void RemoveFieldObject( FieldObject fieldObject)
        {
            // Both removals return quietly when the object was never registered.
            FieldObjects.Remove(fieldObject.gameObject.GetInstanceID().ToString());
            NpcObjects.Remove(fieldObject);
        }
    }

}
