using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvonex.MipSdkExtensions.Definitions
{
    /// <summary>
    /// A dictionary as a list of pairs, the form in which it crosses the IPC channel.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue>
    {
        public SerializableDictionary()
        {
        }

        public SerializableDictionary(IDictionary<TKey, TValue> dictionary)
        {
            KeyValuePairs = dictionary.ToList();
        }

        public List<KeyValuePair<TKey, TValue>> KeyValuePairs { get; set; } = new List<KeyValuePair<TKey, TValue>>();

        public Dictionary<TKey, TValue> ToDictionary()
        {
            return KeyValuePairs.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }
    }
}
