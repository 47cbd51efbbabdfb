using System;
using System.Collections;
using System.Collections.Generic;
using LorveLia.Entities;

namespace LorveLia.Collections
{
    /// <summary>Attribute definitions of a block keyed (case-insensitively) by Tag.</summary>
    public sealed partial class AttributeDefinitionDictionary : IDictionary<string, AttributeDefinition>
    {
        private readonly Dictionary<string, AttributeDefinition> items = new Dictionary<string, AttributeDefinition>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Keeps tags in insertion order for Keys, Values and enumeration; it must stay key-for-key
        /// in step with items.
        /// </summary>
        private readonly List<string> order = new List<string>();

        public event EventHandler<ObservableCollectionEventArgs<AttributeDefinition>> AddItem;
        public event EventHandler<ObservableCollectionEventArgs<AttributeDefinition>> RemoveItem;

        public AttributeDefinition this[string tag]
        {
            get { AttributeDefinition a; return items.TryGetValue(tag, out a) ? a : null; }
            set
            {
                if (value == null) throw new ArgumentNullException(nameof(value));
                if (!string.Equals(value.Tag, tag, StringComparison.OrdinalIgnoreCase))
                    throw new ArgumentException("The key must be the tag of the attribute definition.", nameof(tag));
                // Replacing goes through Remove and Add, so RemoveItem and AddItem both fire and
                // the tag moves to the end of the order.
                Remove(tag);
                Add(value);
            }
        }

        /// <summary>Tags in insertion order.</summary>
        public ICollection<string> Keys { get { return order.AsReadOnly(); } }
        public ICollection<string> Tags { get { return Keys; } }

        /// <summary>Definitions in insertion order.</summary>
        public ICollection<AttributeDefinition> Values
        {
            get { var list = new List<AttributeDefinition>(order.Count); foreach (string t in order) list.Add(items[t]); return list; }
        }

        public int Count { get { return items.Count; } }
        public bool IsReadOnly { get { return false; } }

        /// <summary>Adds a definition; an existing tag throws.</summary>
        public void Add(AttributeDefinition item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            if (string.IsNullOrEmpty(item.Tag)) throw new ArgumentException("The attribute definition has no tag.", nameof(item));
            // A duplicate tag (ignoring case) throws here, before order changes, so the two
            // collections stay in step.
            items.Add(item.Tag, item);
            order.Add(item.Tag);
            AddItem?.Invoke(this, new ObservableCollectionEventArgs<AttributeDefinition>(item));
        }

        public void AddRange(IEnumerable<AttributeDefinition> collection)
        {
            if (collection == null) throw new ArgumentNullException(nameof(collection));
            foreach (AttributeDefinition a in collection) Add(a);
        }

        /// <summary>
        /// Through the interface an existing key is replaced rather than throwing as the public Add
        /// does.
        /// </summary>
        void IDictionary<string, AttributeDefinition>.Add(string key, AttributeDefinition value) { this[key] = value; }
        void ICollection<KeyValuePair<string, AttributeDefinition>>.Add(KeyValuePair<string, AttributeDefinition> item) { this[item.Key] = item.Value; }

        public bool Remove(string tag)
        {
            AttributeDefinition a;
            if (tag == null || !items.TryGetValue(tag, out a)) return false;
            items.Remove(tag);
            // The stored tag may differ in case from the argument, hence the case-insensitive
            // search.
            order.RemoveAt(order.FindIndex(t => string.Equals(t, tag, StringComparison.OrdinalIgnoreCase)));
            RemoveItem?.Invoke(this, new ObservableCollectionEventArgs<AttributeDefinition>(a));
            return true;
        }

        bool ICollection<KeyValuePair<string, AttributeDefinition>>.Remove(KeyValuePair<string, AttributeDefinition> item)
        {
            AttributeDefinition a;
            return items.TryGetValue(item.Key, out a) && ReferenceEquals(a, item.Value) && Remove(item.Key);
        }

        public void Clear()
        {
            // Walks a copy because Remove edits order; each removal raises RemoveItem.
            foreach (string t in new List<string>(order)) Remove(t);
        }

        public bool ContainsTag(string tag) { return tag != null && items.ContainsKey(tag); }
        public bool ContainsKey(string key) { return ContainsTag(key); }
        public bool ContainsValue(AttributeDefinition value) { return items.ContainsValue(value); }
        bool ICollection<KeyValuePair<string, AttributeDefinition>>.Contains(KeyValuePair<string, AttributeDefinition> item)
        {
            AttributeDefinition a;
            return items.TryGetValue(item.Key, out a) && ReferenceEquals(a, item.Value);
        }

        public bool TryGetValue(string tag, out AttributeDefinition value) { return items.TryGetValue(tag, out value); }

        void ICollection<KeyValuePair<string, AttributeDefinition>>.CopyTo(KeyValuePair<string, AttributeDefinition>[] array, int arrayIndex)
        {
            foreach (var kv in this) array[arrayIndex++] = kv;
        }

        public IEnumerator<KeyValuePair<string, AttributeDefinition>> GetEnumerator()
        {
            foreach (string t in order) yield return new KeyValuePair<string, AttributeDefinition>(t, items[t]);
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
