/*
 * Stores an enum value as its member name in a Unity-serialized string, so serialized data holds
 * names rather than numbers. EnumString<T> parses that name back into T through EnumUtil<T> and
 * caches the result. Setting value writes the name and the cache together, while reading value
 * parses the text only when the cache is empty.
 */
using System;
using UnityEngine;

/// <summary>
/// Animatorやtagの文字列設定を直接書かないためのやつ
/// 列挙型の扱いが若干不便 列挙型をstringにして使うのはどうかと思う
/// </summary>
[Serializable]
public abstract class EnumStringBase
{
    /// <summary>
    /// The serialized member name; it starts empty until set or filled in by the text getter.
    /// </summary>
    [SerializeField]
    private string _text = string.Empty;


    protected EnumStringBase()
    {}


    public virtual string text {
        get { return _text; }
        protected set { _text = value; }
    }

}

[Serializable]
public class EnumString<T> : EnumStringBase where T : struct, IConvertible
{
    public EnumString()
    {}

    public EnumString(T value)
    {
        this.value = value;
    }


    // for inspector
    public static Type type {
        get { return typeof(T); }
    }

    public static bool isDefined(string text)
    {
        return EnumUtil<T>.isDefined(text);
    }

    public static T parseOrDefault(string name)
    {
        return EnumUtil<T>.parseOrDefault(name);
    }

    public static T? parseOrNull(string name)
    {
        return EnumUtil<T>.parseOrNull(name);
    }


    public override string text {
        get {
            // 未指定だとデフォルト値になる
            if (string.IsNullOrEmpty(base.text)) {
                // An empty name is replaced by the name of default(T), the enum's zero value, and
                // that replacement is stored back.
                base.text = EnumString<T>.parseOrDefault(string.Empty).ToString();
            }
            return base.text;
        }

        protected set {
            base.text = value;
            // Clearing the cache makes the next value read parse the new name.
            _cache = null;
        }
    }


    public T value {
        get {
            if (_cache == null) {
                // A name that is not a member, such as one for a renamed member, parses to
                // default(T), and that default is cached.
                _cache = EnumString<T>.parseOrDefault(text);
            }
            return _cache.Value;
        }

        set {
            text = value.ToString(); // cacheをクリアする
            // The text setter above has just cleared the cache, so it is refilled with the known
            // value without reparsing.
            _cache = value;
        }
    }

    private T? _cache;
    public T? cache {
        get { return _cache; }
    }


    // 暗黙型変換
    public static implicit operator T(EnumString<T> obj)
    {
        // Converting a null EnumString<T> throws a NullReferenceException.
        return obj.value;
    }
}
