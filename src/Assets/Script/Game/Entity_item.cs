/*
 * A data asset holding the list of item records. Each record is plain serialized values with no
 * logic.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>アイテムのデータ（Resources/item）</summary>
public class Entity_item : ScriptableObject
{
    public List<Param> param;

    [System.Serializable]
    public class Param
    {
        public string name;
        public string type;
        public int attack;
        public int defense;
        public bool chara00;
        public bool chara01;
        public bool chara02;
        public string useBattle;
        public int maxCount;
        public string info;
        public string image;
    }
}
