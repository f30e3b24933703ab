/*
 * Stores values under four nested key levels, where each level is a dictionary keyed by one key
 * type that holds the next level down. AddMapping builds any missing levels on the way down, and
 * Clear empties the whole tree. Readers such as the identifier mapping walk Mapping directly.
 */
using System.Collections.Generic;

public class TieredDictionary<TKey1, TKey2, TKey3, TKey4, T5>
{
    public Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, T5>>>> Mapping;

    public TieredDictionary()
    {
        Mapping = new Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, T5>>>>();
    }

    public void Clear()
    {
        Mapping.Clear();
    }

    /// <summary>
    /// Inner dictionaries are created only when absent, so entries that share leading keys share
    /// branches. Adding the same four keys again overwrites the earlier value.
    /// </summary>
    public void AddMapping(TKey1 key1, TKey2 key2, TKey3 key3, TKey4 key4, T5 identifier)
    {
        Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, T5>>> lvl1;

        if (!Mapping.TryGetValue(key1, out lvl1))
        {
            lvl1 = new Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, T5>>>();
            Mapping[key1] = lvl1;
        }

        Dictionary<TKey3, Dictionary<TKey4, T5>> lvl2;

        if (!lvl1.TryGetValue(key2, out lvl2))
        {
            lvl2 = new Dictionary<TKey3, Dictionary<TKey4, T5>>();
            Mapping[key1][key2] = lvl2;
        }

        Dictionary<TKey4, T5> lvl3;

        if (!lvl2.TryGetValue(key3, out lvl3))
        {
            lvl3 = new Dictionary<TKey4, T5>();
            Mapping[key1][key2][key3] = lvl3;
        }

        Mapping[key1][key2][key3][key4] = identifier;
    }
}
