/*
 * Holds enemy parameters as a ScriptableObject asset: a list of serializable Param rows, each
 * giving one enemy's stats and image name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>敵のデータ（Resources/enemy）</summary>
public class Entity_enemy : ScriptableObject
{
    public List<Param> param;

    [System.Serializable]
    public class Param
    {
        public string name;
        public int apperLevel;
        public int hp;
        public int attack;
        public int defense;
        public int kaihi;
        public int exp;
        public int nigeru;
        public string image;
    }
}
