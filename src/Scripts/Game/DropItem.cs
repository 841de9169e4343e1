/*
 * Spawns at most one field item from a drop table. Appear checks entries in order; the first that
 * passes IsDrop is instantiated, given its id, value and save id, placed at info.Position and
 * tweened toward this object's position.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace Game { 
    public class DropItem : MonoBehaviour {
        /// <summary>
        /// Where the drop appears and how it moves to its landing spot.
        /// </summary>
        public class DropItemInfo{
            public Vector3 Position;

            public enum DropType{
                Fall,
                Jump,
            }

            public DropType _DropType;

            public DropItemInfo(Vector3 position, DropType dropType = DropType.Fall){
                Position = position;
                _DropType = dropType;
            }
        }

        /// <summary>
        /// One drop-table entry: its chance, the item made, and flags that gate it.
        /// </summary>
        [Serializable]
        public class AppearItem{
            /// <summary>
            /// Percent chance; 0 never drops.
            /// </summary>
            [Range(0f, 100f)]
            public float kakuritu;
            public ItemId id;
            public float itemValue;
            public SaveData.FlagId SaveFlagId;
            public SaveData.FlagId OnFlagId;
            public SaveData.FlagId OffFlagId;

            /// <summary>
            /// The on-flag must be set and the off-flag unset, each check skipped when its value is
            /// the enum default. The value シーン名_オブジェクト名 uses "scene_object" of gameObject in place
            /// of the flag text. Last comes the roll: with kakuritu 30, a GetRange result of 25
            /// drops and 40 does not.
            /// </summary>
            public bool IsDrop(GameObject gameObject){
                var onFlag = OnFlagId.text;
                var offFlag = OffFlagId.text;
                if (OnFlagId.value == SaveData.Flags.シーン名_オブジェクト名) {
                    onFlag = gameObject.scene.name + "_" + gameObject.name;
                }
                if (OffFlagId.value == SaveData.Flags.シーン名_オブジェクト名) {
                    offFlag = gameObject.scene.name + "_" + gameObject.name;
                }
                if (!SaveData.Instance.IsFlag(onFlag) && OnFlagId.value != default(SaveData.Flags)) {
                    return false;
                }
                if (SaveData.Instance.IsFlag(offFlag) && OffFlagId.value != default(SaveData.Flags)) {
                    return false;
                }
                return 0f < kakuritu && MyCommon.GetRange(0f, 100f) <= kakuritu;
            }
        }

        public AppearItem[] items;

        public void Appear(DropItemInfo info){
            for (int i = 0; i < items.Length; i++) {
                if (items[i].IsDrop(gameObject)) {
                    var fieldItem = Instantiate(PrefabManager.Instance.FieldItem);
                    fieldItem.Id = items[i].id;
                    fieldItem.Value = items[i].itemValue;
                    // The save id is built the same way as the flags, or taken from the flag text.
                    if(items[i].SaveFlagId.value == SaveData.Flags.シーン名_オブジェクト名) {
                        fieldItem.SaveId = this.gameObject.scene.name + "_" + name;
                    }else{
                        fieldItem.SaveId = items[i].SaveFlagId.text;
                    }
                    fieldItem.transform.position = info.Position;
                    if (info._DropType == DropItemInfo.DropType.Jump) {
                        // Jump lands one unit right of this object, arc height 2, one hop over 0.5
                        // s; Fall lands on it with a 0.5 hop over 0.2 s.
                        fieldItem.transform.DOJump(transform.position + new Vector3(1f, 0f, 0f), 2f, 1, 0.5f);
                    } else if (info._DropType == DropItemInfo.DropType.Fall) {
                        fieldItem.transform.DOJump(transform.position, 0.5f, 1, 0.2f);
                    }
                    // Only the first matching entry spawns, so array order sets priority.
                    break;
                }
            }
        }
    }
}
