/*
 * Keeps a forward and a reverse dictionary in step, so each key has one value and each value has
 * one key. Every write updates both sides, and removing by either side deletes the pair from both.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Utility
{
    // One-to-one map that can be looked up from either side.
    public class SymmetricDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> _forward = new Dictionary<TKey, TValue>();
        private readonly Dictionary<TValue, TKey> _reverse = new Dictionary<TValue, TKey>();

        public int Count
        {
            get { return _forward.Count; }
        }

        public TValue this[TKey key]
        {
            get { return _forward[key]; }
            set
            {
                // Removing any pair that holds the key or the value first keeps the map
                // one-to-one: setting A to 2 when A to 1 and B to 2 exist leaves only A to 2.
                Remove(key);
                Remove(value);
                _forward[key] = value;
                _reverse[value] = key;
            }
        }

        /// <summary>
        /// When TKey and TValue are the same type, calls to the two indexers and to the paired
        /// Contains, TryGetValue and Remove overloads are ambiguous.
        /// </summary>
        public TKey this[TValue value]
        {
            get { return _reverse[value]; }
        }

        public void Add(TKey key, TValue value)
        {
            // A duplicate value throws here, and a duplicate key throws from the forward Add
            // before the reverse side is touched.
            if (_reverse.ContainsKey(value))
            {
                throw new System.ArgumentException("Value already present: " + value);
            }
            _forward.Add(key, value);
            _reverse.Add(value, key);
        }

        public bool Contains(TKey key)
        {
            return _forward.ContainsKey(key);
        }

        public bool Contains(TValue value)
        {
            return _reverse.ContainsKey(value);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return _forward.TryGetValue(key, out value);
        }

        public bool TryGetValue(TValue value, out TKey key)
        {
            return _reverse.TryGetValue(value, out key);
        }

        public bool Remove(TKey key)
        {
            TValue value;
            if (!_forward.TryGetValue(key, out value))
            {
                return false;
            }
            _forward.Remove(key);
            _reverse.Remove(value);
            return true;
        }

        public bool Remove(TValue value)
        {
            TKey key;
            if (!_reverse.TryGetValue(value, out key))
            {
                return false;
            }
            _reverse.Remove(value);
            _forward.Remove(key);
            return true;
        }

        public void Clear()
        {
            _forward.Clear();
            _reverse.Clear();
        }

        /// <summary>
        /// Enumerates the key and value pairs of the forward side only.
        /// </summary>
        public Dictionary<TKey, TValue>.Enumerator GetFirstEnumerator()
        {
            return _forward.GetEnumerator();
        }
    }
}
