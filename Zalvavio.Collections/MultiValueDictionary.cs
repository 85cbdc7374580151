using System;
using System.Collections.Generic;
using System.Linq;


namespace Zalvavio.Collections
{
    /// <summary>
    /// Represents a MultiValue dictionary,
    /// i.e. a dictionary where a single key can hold a collection of values
    /// </summary>
    /// <typeparam name="TKey">Type of the keys</typeparam>
    /// <typeparam name="TValue">Type of the values</typeparam>
    public class MultiValueDictionary<TKey, TValue> : Dictionary<TKey, ICollection<TValue>>
    {
        /// <summary>
        /// Summarized number of all values over all keys
        /// </summary>
        public int CountAllValues { get; private set; }


        /// <summary>
        /// Converts an IEnumerable of keys with a collection of values to a MultiValueDictionary
        /// </summary>
        /// <param name="source">IEnumerable of keys with collection of values</param>
        /// <returns>MultiValueDictionary<TKey, TValue> with given keys and value collections</returns>
        public static MultiValueDictionary<TKey, TValue> FromEnumerable(IEnumerable<KeyValuePair<TKey, ICollection<TValue>>> source)
        {
            MultiValueDictionary<TKey, TValue> newInstance = new MultiValueDictionary<TKey, TValue>();
            foreach (KeyValuePair<TKey, ICollection<TValue>> singleItem in source)
            {
                // A duplicate key throws ArgumentException here, before the count below is
                // updated. The caller's collection object is stored as given, so later changes
                // made through it are not reflected in CountAllValues.
                newInstance.Add(singleItem.Key, singleItem.Value);
                // Collections passed in, including empty ones, count toward the total, so keys
                // with empty collections can exist after this method.
                newInstance.CountAllValues += singleItem.Value.Count;
            }

            return newInstance;
        }



        /// <summary>
        /// Adds the specified value to this MultiValueDictionary,
        /// and creates a collection for the key in case the key doesn't exist
        /// </summary>
        /// <param name="key">The key of the element to add</param>
        /// <param name="value">The value of the element to add</param>
        public new void Add(TKey key, TValue value)
        {
            ICollection<TValue> valueCollection;
            // The key's collection is created only on its first value; it is always a List, so
            // duplicate values under one key are kept.
            if(TryGetValue(key, out valueCollection) == false)
            {
                valueCollection = new List<TValue>();
                base.Add(key, valueCollection);
            }
            
            valueCollection.Add(value);
            CountAllValues++;
        }



        /// <summary>
        /// Removes the specified value from the MultiValueDictionary,
        /// including the collection where the value is stored in case
        /// the value is the last of that collection.
        /// </summary>
        /// <param name="key">The key where the value is stored</param>
        /// <param name="value">The value to remove</param>
        /// <returns>true in case of success, false if the value is not found.</returns>
        /// <exception cref="KeyNotFoundException">Thrown if the key is not found.</exception>
        public new bool Remove(TKey key, TValue value)
        {
            ICollection<TValue> valueCollection;

            // A missing key throws, while a missing value under an existing key returns false
            // below.
            if(TryGetValue(key, out valueCollection) == false) {
                throw new KeyNotFoundException();
            }

            if(valueCollection.Remove(value) == false)
            {
                return false;
            }
            else
            {
                // The count drops only after a value was actually removed, which keeps it equal to
                // the sum of all collection counts.
                CountAllValues--;
                if(valueCollection.Count == 0)
                {
                    // Drops the whole key entry so that removing values never leaves an empty
                    // collection behind.
                    base.Remove(key);
                }
                return true;
            }
        }
    }
}
