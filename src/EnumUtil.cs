/*
 * Builds, once per enum type T, a table from member name to value and answers name lookups against
 * it. Each query method calls initialize first, which fills the static table from Enum.GetValues.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public static class EnumUtil<T> where T : struct, IConvertible
{
    /// <summary>
    /// Static fields are separate for each closed generic type, so every enum gets its own table
    /// and flag.
    /// </summary>
    private static Dictionary<string, T> _table;
    public static int count {
        get{
            initialize();
            return _table.Count;
        }
    }

    private static bool _isInitialized = false;

    public static T getValue(string name)
    {
        if (!_isInitialized) {
            initialize();
        }
        // Unlike parseOrDefault and parseOrNull, an unknown name throws KeyNotFoundException here.
        return _table[name];
    }

    public static T parseOrDefault(string name)
    {
        if (!_isInitialized) {
            initialize();
        }
        T value;
        // On a miss, TryGetValue sets value to default(T), so unknown names yield the enum's zero
        // value.
        _table.TryGetValue(name, out value);
        return value;
    }

    public static T? parseOrNull(string name)
    {
        if (!_isInitialized) {
            initialize();
        }
        T value;
        if (_table.TryGetValue(name, out value)) {
            return value;
        }
        return null;
    }

    public static bool isDefined(string name)
    {
        if (!_isInitialized) {
            initialize();
        }
        return _table.ContainsKey(name);
    }

    public static void initialize()
    {
        if (_isInitialized) {
            return;
        }
        Type type = typeof(T);
        if (!type.IsEnum) {
            // A non-enum T returns with no table built and the flag still false.
            return;
        }
        Array values = Enum.GetValues(type);
        _table = new Dictionary<string, T>(values.Length);
        foreach (T value in values) {
            string name = value.ToString();
            // Indexer assignment is used instead of Add, which would throw on a repeated name;
            // aliased members share one name, so the alias name never becomes a key.
            _table[name] = value; // 別名（ItemData.Id.None = なし）があると同じ値に名前が二つある
        }
        _isInitialized = true;
    }
}
