/*
 * Looks up per-character, per-level stats from a level table asset loaded from Resources. Load
 * must run before any getter, because every getter reads the static table that Load fills.
 */
using UnityEngine;



[System.Serializable]
public class LevelData
{
    /// <summary>
    /// The table is flat, with 20 rows per character, so character c at level l sits at index c *
    /// 20 + l. For example, chara 2 at level 5 reads row 45.
    /// </summary>
    private const int MaxLevel = 20;
    static Entity_level data;

    public static void Load()
    {
        data = Resources.Load<Entity_level>("level");
    }
    public static int GetHp(int chara, int level)
    {
        return data.param[chara * MaxLevel + level].hp;
    }
    public static int GetMp(int chara, int level)
    {
        return data.param[chara * MaxLevel + level].mp;
    }
    public static int GetAttack(int chara, int level)
    {
        return data.param[chara * MaxLevel + level].attack;
    }
    public static int GetDefense(int chara, int level)
    {
        return data.param[chara * MaxLevel + level].defense;
    }
    public static int GetExp(int chara, int level)
    {
        // Levels at or past 20 have no row in this character's block, so 0 is returned instead of
        // reading the next character's first rows.
        if(MaxLevel <= level)
        {
            return 0;
        }
        return data.param[chara * MaxLevel + level].exp;
    }
    public static float GetKaisin(int chara, int level)
    {
        return data.param[chara * MaxLevel + level].kaisin;
    }
    /// <summary>
    /// Scans this character's 20 rows and returns the level before the first row whose exp exceeds
    /// the given exp. For example, if row 3 is that first row, the result is 2; if no row exceeds
    /// it, the top level 19 is returned.
    /// </summary>
    public static int GetLevel(int chara,int exp)
    {
        for(int i = 0; i < MaxLevel; i++)
        {
            if(exp < data.param[chara * MaxLevel + i].exp)
            {
                return i - 1;
            }
        }
        return 19;
    }
}
