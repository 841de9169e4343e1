/*
 * Serves enemy stats from the "enemy" resource asset through static getters. Load must run once
 * before any getter, because each getter reads the loaded data, indexing its param rows by the
 * numeric Id value.
 */
using UnityEngine;

[System.Serializable]
public class EnemyData
{
    /// <summary>
    /// Each value is a row index into param, so the member order must match the row order of the
    /// asset; for example じじ is 2 and reads param[2].
    /// </summary>
    public enum Id
    {
        げるるん = 0,
        ひややっこい,
        じじ,
        こうもりん,
        ねぼすけがらす,
        なめくてぃー,
        にゃんこウォーカー,
        かぼちゃん,
        ふわりん,
        ふわもり,
        ぴよとるめん,
        たまごじぇんぬ,
        まかぴー,
        こうもりーぬ,
        いんぷ,
        タペストリのおきな,
        ドルフィー,
        グリモワール,
        らくがっきー,
        ウルフィー,
        ゾンビメン,
        クマンフッド,
        ミイラおとこ,
        マンゴーうさぎ,
        ナイトウォーカー,
        ピーチうさぎ,
        クマッシャー,
        虹野おんぷ,
        けろぴー,
        星野ひかり,
        サキュバス,
        死神,
        トリックオアマジック,
        ブラックマジシャン,
        エレクトロウィスプ,
        おおぐちピアノ,
        じゃっくおーらんたん,
        メドゥーサ,
        元帥,
        堕天使の盾,
        デビルプリンセス,
        ヴァンパイア,
        雪女,
        
    }

    //データ
    static Entity_enemy data;

    //読み込み
    static public void Load()
    {
        //リソースフォルダから、敵の設定を読み込む
        data = Resources.Load<Entity_enemy>("enemy");
    }

    static public string GetName(Id id)
    {
        // If Load has not run, data is null and this throws; an Id past the last row also throws.
        return data.param[(int)id].name;
    }
    static public int GetApperLevel(Id id)
    {
        return data.param[(int)id].apperLevel;
    }
    static public int GetHp(Id id)
    {
        return data.param[(int)id].hp;
    }
    static public int GetAttack(Id id)
    {
        return data.param[(int)id].attack;
    }
    static public int GetDefense(Id id)
    {
        return data.param[(int)id].defense;
    }
    static public int GetKaihi(Id id)
    {
        return data.param[(int)id].kaihi;
    }
    static public int GetExp(Id id)
    {
        return data.param[(int)id].exp;
    }
    static public int GetNigeru(Id id)
    {
        return data.param[(int)id].nigeru;
    }
    static public Sprite GetSprite(Id id)
    {
        // The sprite path is "Monster/" joined with the row's image name, and it is loaded again
        // on every call; Resources.Load returns null when nothing matches.
        return Resources.Load<Sprite>("Monster/" + data.param[(int)id].image);
    }
}
