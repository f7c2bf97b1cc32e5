// Stand-in for the Freed.CacheProvider library: a keyed in-memory cache whose entries expire at their time.
using System;
using System.Collections.Generic;

namespace Freed.CacheProvider
{
    public enum CacheItemPriority
    {
        Low,
        Normal,
        High
    }

    public class CacheProvider
    {
        private readonly Dictionary<object, KeyValuePair<object, DateTime>> _entries = new Dictionary<object, KeyValuePair<object, DateTime>>();

        /// <summary>The value, or default when the key is missing or has expired.</summary>
        public TValue Get<TKey, TValue>(TKey key)
        {
            lock (_entries)
            {
                KeyValuePair<object, DateTime> entry;
                if (_entries.TryGetValue(key, out entry) && entry.Value > DateTime.Now)
                    return (TValue)entry.Key;
                _entries.Remove(key);
                return default(TValue);
            }
        }

        /// <summary>Adds the value until its expiry, replacing an entry under the same key.</summary>
        public void Add<TKey, TValue>(TKey key, TValue value, DateTime expiry, CacheItemPriority priority)
        {
            lock (_entries)
                _entries[key] = new KeyValuePair<object, DateTime>(value, expiry);
        }

        public void Remove<TKey>(TKey key)
        {
            lock (_entries)
                _entries.Remove(key);
        }

        public void Clear()
        {
            lock (_entries)
                _entries.Clear();
        }
    }
}
