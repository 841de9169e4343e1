/*
 * Provides item properties from the item table loaded from Resources, looked up by Id. Load must
 * run first, which GameController.Awake does. Every getter indexes data.param by the enum's
 * numeric value, so the row order must match the Id declaration order, with なし as row 0.
 */
using Game;
using UnityEngine;

/// <summary>インスペクターで選択するアイテムID
/// </summary>
[System.Serializable]
public class ItemId : EnumString<ItemData.Id> { }

/// <summary>
/// アイテムのデータ
/// </summary>
[System.Serializable]
public class ItemData
{
    /// <summary>
    /// Null until Load runs, so any getter called before then throws NullReferenceException.
    /// </summary>
    private static Entity_item data;

    /// <summary>データを読み込む
    /// </summary>
    public static void Load()
    {
        data = Resources.Load<Entity_item>("item");
    }

    public enum Id
    {
        なし,
        棒,
        ホウキ,
        鍋,
        バール,
        シャベル,
        ハンマー,
        カマ,
        つるはし,
        傘,
        聖なる剣,
        聖なる斧,
        聖なる杖,
        お守り,
        髪飾り,
        麦わら帽子,
        まが玉,
        指輪,
        十字架,
        キャンディー,
        チョコ,
        ケーキ,
        ジュース,
        エナジードリンク,
        ライターオイルぎれ,
        オイル,
        聖書,
        手袋,
        ロープ,
        消火器,
        安全靴,
        洗剤,
        小さなカギ,
        大きなカギ,
        にんにく,
        板,
        クギ,
        バケツ,
        水入りバケツ,
        ライト,
        電池入りライト,
        電池,
        クリップ,
        メガネ,
        虫メガネ,
        モンスター図鑑,
        雑巾,
        磁石,
        ビニールテープ,
        つないだ板,
        庭建物00のカギ,
        ガソリン,
        ライター,
        洋館３階部屋03のカギ,
        女神像,
        /// <summary>
        /// None is an alias with the same value 0 as なし, so both read the first row.
        /// </summary>
        None = なし,
    }
    public enum Type
    {
        Weapon,
        Accessory,  //アクセサリー
        Item,
    }

    /// <summary>名前</summary>
    /// <returns></returns>
    public static string GetName(Id id)
    {
        return data.param[(int)id].name;
    }

    /// <summary>タイプ</summary>
    /// <returns></returns>
    public static Type GetType(Id id)
    {
        // The type column is parsed by name and is case-sensitive, so it must read Weapon,
        // Accessory or Item exactly. Anything else makes Enum.Parse throw.
        return (Type)System.Enum.Parse(typeof(Type), data.param[(int)id].type);
    }

    /// <summary>攻撃力</summary>
    /// <returns></returns>
    public static int GetAttack(Id id)
    {
        return data.param[(int)id].attack;
    }

    /// <summary>防御力</summary>
    /// <returns></returns>
    public static int GetDefense(Id id)
    {
        return data.param[(int)id].defense;
    }

    /// <summary>装備可能かどうか</summary>
    /// <returns></returns>
    public static bool GetEquip(Id id, int character)
    {
        // Only characters 0, 1 and 2 have columns, and any other index returns false.
        switch(character)
        {
            case 0:
                return data.param[(int)id].chara00;
            case 1:
                return data.param[(int)id].chara01;
            case 2:
                return data.param[(int)id].chara02;
        }
        return false;
    }

    /// <summary>戦闘中に使用可能か</summary>
    /// <returns></returns>
    public static BattleCommand.UseBattle GetUseBattle(Id id)
    {
        // The useBattle column must match a UseBattle name exactly, or the parse throws.
        return (BattleCommand.UseBattle)System.Enum.Parse(typeof(BattleCommand.UseBattle), data.param[(int)id].useBattle);
    }

    /// <summary>最大数</summary>
    /// <returns></returns>
    public static int GetMaxCount(Id id)
    {
        return data.param[(int)id].maxCount;
    }

    /// <summary>説明文</summary>
    /// <returns></returns>
    public static string GetInfo(Id id)
    {
        // プロパティから読み込んでいて\n扱いになってて描画されないので書き換え
        return data.param[(int)id].info.Replace("\\n" ,"\n");
    }

    /// <summary>画像</summary>
    /// <returns></returns>
    public static Sprite GetSprite(Id id)
    {
        // Loads from the Item folder under Resources on every call, using the image column as the
        // path. Resources.Load returns null if nothing is found.
        return Resources.Load<Sprite>("Item/" + data.param[(int)id].image);
    }
}
