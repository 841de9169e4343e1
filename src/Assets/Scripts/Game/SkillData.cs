/*
 * A static skill table. Names come from the enum, and MP cost comes from an array indexed by the
 * enum value. A learning table lists which character learns which skill at which level, and
 * GetSkill filters that table by character and level.
 */
using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// とくぎのデータ
    /// </summary>
    public static class SkillData
    {
        /// <summary>
        /// とくぎID
        /// </summary>
        public enum Id
        {
            かばう,
            一撃,
            速攻,
            必中,
            二回攻撃,
            連撃,
            護衛,
            熱血,
            根性,
            努力,
            応援,
            いたわる,
            手当て,
            いのる,
            かんしゃく,

            // 以下は敵専用
            子守唄,
            力ため,
            封印,
            死の宣告,
            誘惑,
            闇の波動,
            吸血,
        }

        /// <summary>
        /// 消費する精神（-1は精神をすべて使う）
        /// </summary>
        static readonly int[] mp = new int[]
        {
            2,  // かばう
            4,  // 一撃
            3,  // 速攻
            3,  // 必中
            6,  // 二回攻撃
            8,  // 連撃
            5,  // 護衛
            4,  // 熱血
            3,  // 根性
            3,  // 努力
            5,  // 応援
            3,  // いたわる
            8,  // 手当て
            12, // いのる
            -1, // かんしゃく
            0,  // 子守唄
            0,  // 力ため
            0,  // 封印
            0,  // 死の宣告
            0,  // 誘惑
            0,  // 闇の波動
            0,  // 吸血
        };

        /// <summary>
        /// 覚えるとくぎ
        /// </summary>
        class Learn
        {
            public int Character;
            public int Level;
            public Id Skill;

            public Learn(int character, int level, Id skill)
            {
                Character = character;
                Level = level;
                Skill = skill;
            }
        }

        /// <summary>
        /// キャラクターがとくぎを覚えるレベル（0始まり）
        /// </summary>
        static readonly Learn[] learns = new Learn[]
        {
            new Learn(0, 1, Id.一撃),
            new Learn(0, 3, Id.かばう),
            new Learn(0, 6, Id.熱血),
            new Learn(0, 10, Id.二回攻撃),
            new Learn(0, 15, Id.護衛),

            new Learn(1, 0, Id.いたわる),
            new Learn(1, 4, Id.応援),
            new Learn(1, 7, Id.努力),
            new Learn(1, 11, Id.手当て),
            new Learn(1, 16, Id.いのる),

            new Learn(2, 1, Id.速攻),
            new Learn(2, 3, Id.根性),
            new Learn(2, 6, Id.必中),
            new Learn(2, 10, Id.連撃),
            new Learn(2, 14, Id.かんしゃく),
        };

        /// <summary>
        /// 名前
        /// </summary>
        public static string GetName(Id id)
        {
            // The shown name is the enum identifier itself, so renaming an Id changes the text the
            // player sees.
            return id.ToString();
        }

        /// <summary>
        /// 消費する精神（-1は精神をすべて使う）
        /// </summary>
        public static int GetMp(Id id)
        {
            // Indexed by enum value, so the cost array must keep the same order and length as Id.
            return mp[(int)id];
        }

        /// <summary>
        /// キャラクターがそのレベル（0始まり）で覚えているとくぎ
        /// </summary>
        /// <param name="character">キャラクター</param>
        /// <param name="level">レベル（0始まり）</param>
        /// <param name="includeLowerLevel">それより下のレベルで覚えたとくぎを含める</param>
        /// <param name="includeThisLevel">そのレベルで覚えたとくぎを含める</param>
        public static List<Id> GetSkill(int character, int level, bool includeLowerLevel, bool includeThisLevel)
        {
            var list = new List<Id>();
            foreach (var learn in learns)
            {
                if (learn.Character != character)
                {
                    continue;
                }

                // Levels are 0-based; for example, character 0 at level 3 with both flags true
                // gets 一撃 (level 1) and かばう (level 3), while only includeThisLevel gives just かばう.
                if ((includeLowerLevel && learn.Level < level)
                 || (includeThisLevel && learn.Level == level))
                {
                    list.Add(learn.Skill);
                }
            }

            // The result is in learning-table order, not in Id order.
            return list;
        }
    }
}
