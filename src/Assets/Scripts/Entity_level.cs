/*
 * A level table asset: a list of per-level stat rows, each with HP, MP, attack, defense, exp and
 * kaisin values.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>レベルごとのステータス（Resources/level、キャラクター×20＋レベル）</summary>
public class Entity_level : ScriptableObject
{
    public List<Param> param;

    [System.Serializable]
    public class Param
    {
        public int hp;
        public int mp;
        public int attack;
        public int defense;
        public int exp;
        public float kaisin;
    }
}
