/*
 * Keeps one lazily created instance that holds animation data by name. Add stores data under its
 * key and replaces any earlier entry with the same key; the dictionary is public, so lookups read
 * it directly.
 */
using System.Collections.Generic;

namespace Game{

/// <summary>
/// 作ったアニメーションデータを名前で保持する
/// </summary>
public class MyAnimationCache
{
    private static MyAnimationCache _instance;

    /// <summary>
    /// 唯一のインスタンス
    /// </summary>
    public static MyAnimationCache Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MyAnimationCache();
            }
            return _instance;
        }
    }

    /// <summary>
    /// 名前ごとのアニメーションデータ
    /// </summary>
    public Dictionary<string, MyAnimationData> chache = new Dictionary<string, MyAnimationData>();

    /// <summary>
    /// アニメーションデータを登録する（同じ名前は上書き）
    /// </summary>
    public void Add(string key, MyAnimationData data)
    {
        chache[key] = data;
    }
}

}
