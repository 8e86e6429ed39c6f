/*
 * Lets a generic dictionary go through binary serialization as a [Serializable] type of its own,
 * while Dictionary still writes its entries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common
{
    /// <summary>
    /// A dictionary that binary serialization writes and reads back.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public SerializableDictionary()
        {
        }

        public SerializableDictionary(IDictionary<TKey, TValue> dictionary)
            : base(dictionary)
        {
        }

        /// <summary>
        /// Binary deserialization calls this constructor, and Dictionary rebuilds its entries from
        /// the info afterwards.
        /// </summary>
        protected SerializableDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
