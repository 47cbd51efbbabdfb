using System;
using System.Collections;
using System.Collections.Generic;

namespace LorveLia.Collections
{
    /// <summary>Extended data of an object keyed (case-insensitively) by application registry name.</summary>
    public sealed partial class XDataDictionary : IDictionary<string, XData>
    {
        private readonly Dictionary<string, XData> items = new Dictionary<string, XData>(StringComparer.OrdinalIgnoreCase);

        public XData this[string appId]
        {
            get { XData x; return items.TryGetValue(appId, out x) ? x : null; }
            set
            {
                if (value == null) throw new ArgumentNullException(nameof(value));
                // The key must equal the XData's application name, ignoring case.
                if (!string.Equals(value.Name, appId, StringComparison.OrdinalIgnoreCase))
                    throw new ArgumentException("The key must be the application registry name of the XData.", nameof(appId));
                // The indexer replaces an existing entry, unlike Add, which merges records.
                items[appId] = value;
            }
        }

        public ICollection<string> Keys { get { return items.Keys; } }
        public ICollection<string> AppIds { get { return items.Keys; } }
        public ICollection<XData> Values { get { return items.Values; } }
        public int Count { get { return items.Count; } }
        public bool IsReadOnly { get { return false; } }

        /// <summary>Adds the XData; when its application is already present the records are appended to the existing entry.</summary>
        public void Add(XData item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            XData existing;
            // The first XData object is kept and the new records are appended to it, e.g. 2
            // existing plus 3 added gives 5.
            if (items.TryGetValue(item.Name, out existing))
                existing.XDataRecord.AddRange(item.XDataRecord);
            else
                items.Add(item.Name, item);
        }

        public void AddRange(IEnumerable<XData> collection)
        {
            if (collection == null) throw new ArgumentNullException(nameof(collection));
            foreach (XData x in collection) Add(x);
        }

        /// <summary>
        /// Interface Add goes through the indexer, so a duplicate key replaces the entry instead of
        /// merging or throwing.
        /// </summary>
        void IDictionary<string, XData>.Add(string key, XData value) { this[key] = value; }
        void ICollection<KeyValuePair<string, XData>>.Add(KeyValuePair<string, XData> item) { this[item.Key] = item.Value; }

        public bool Remove(string appId) { return items.Remove(appId); }
        bool ICollection<KeyValuePair<string, XData>>.Remove(KeyValuePair<string, XData> item)
        {
            XData x;
            return items.TryGetValue(item.Key, out x) && ReferenceEquals(x, item.Value) && items.Remove(item.Key);
        }

        public void Clear() { items.Clear(); }
        public bool ContainsAppId(string appId) { return items.ContainsKey(appId); }
        public bool ContainsKey(string key) { return items.ContainsKey(key); }
        public bool ContainsValue(XData value) { return items.ContainsValue(value); }
        bool ICollection<KeyValuePair<string, XData>>.Contains(KeyValuePair<string, XData> item)
        {
            XData x;
            return items.TryGetValue(item.Key, out x) && ReferenceEquals(x, item.Value);
        }

        public bool TryGetValue(string appId, out XData value) { return items.TryGetValue(appId, out value); }

        void ICollection<KeyValuePair<string, XData>>.CopyTo(KeyValuePair<string, XData>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<string, XData>>)items).CopyTo(array, arrayIndex);
        }

        public IEnumerator<KeyValuePair<string, XData>> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
