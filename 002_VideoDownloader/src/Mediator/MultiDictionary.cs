/*
 * Keeps a list of values per key on top of Dictionary. Adding creates the key's list on first use,
 * and the two removal methods drop a key once their removal leaves its list empty. Lists stored
 * through the base indexer may still be null, which EnsureKey tolerates by replacing them.
 */
using System;
using System.Collections.Generic;

namespace VideoDownloader.Mediator
{
    public class MultiDictionary<TKey, TValue> : Dictionary<TKey, List<TValue>>
    {
        public void Add(TKey key, TValue newItem)
        {
            EnsureKey(key);
            this[key].Add(newItem);
        }

        public void AddRange(TKey key, IEnumerable<TValue> items)
        {
            EnsureKey(key);
            this[key].AddRange(items);
        }

        /// <summary>
        /// Returns true whenever the key exists, even if the item wasn't in its list. Only the
        /// first equal item is removed.
        /// </summary>
        public bool Remove(TKey key, TValue itemToRemove)
        {
            if (!ContainsKey(key))
            {
                return false;
            }

            this[key].Remove(itemToRemove);
            if (this[key].Count == 0)
            {
                Remove(key);
            }

            return true;
        }

        public bool RemoveAll(TKey key, Predicate<TValue> match)
        {
            if (!ContainsKey(key))
            {
                return false;
            }

            this[key].RemoveAll(match);
            if (this[key].Count == 0)
            {
                Remove(key);
            }

            return true;
        }

        /// <summary>
        /// A key that is present with a null list gets a fresh list, so Add and AddRange never call
        /// into null.
        /// </summary>
        private void EnsureKey(TKey key)
        {
            if (ContainsKey(key))
            {
                if (this[key] == null)
                {
                    this[key] = new List<TValue>();
                }
            }
            else
            {
                this[key] = new List<TValue>();
            }
        }
    }
}
