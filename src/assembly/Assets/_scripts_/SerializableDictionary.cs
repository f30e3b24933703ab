/*
 * Dictionary that Unity can serialize. Before saving, it copies its entries into parallel key and
 * value lists; after loading, it rebuilds itself from those lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    [SerializeField]
    private List<TKey> keys = new List<TKey>();

    [SerializeField]
    private List<TValue> values = new List<TValue>();

    public SerializableDictionary()
    {
    }

    public void OnBeforeSerialize()
    {
        this.keys.Clear();
        this.values.Clear();
        foreach (KeyValuePair<TKey, TValue> keyValuePair in this)
        {
            this.keys.Add(keyValuePair.Key);
            this.values.Add(keyValuePair.Value);
        }
    }

    public void OnAfterDeserialize()
    {
        this.Clear();
        // Unequal counts mean one of the types was not serialized. The dictionary has already been
        // cleared, so it is left empty when this throws.
        if (this.keys.Count != this.values.Count)
        {
            throw new Exception(string.Format("there are {0} keys and {1} values after deserialization. Make sure that both key and value types are serializable.", this.keys.Count, this.values.Count));
        }
        for (int i = 0; i < this.keys.Count; i++)
        {
            // Add throws if the stored lists hold a duplicate key.
            this.Add(this.keys[i], this.values[i]);
        }
    }
}
