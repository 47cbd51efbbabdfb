using System;
using System.Collections;
using System.Collections.Generic;
using Attribute = LorveLia.Entities.Attribute;

namespace LorveLia.Collections
{
    /// <summary>Attributes of an insert: fixed in number, built from the block's definitions.</summary>
    public sealed partial class AttributeCollection : IReadOnlyList<Attribute>
    {
        private readonly List<Attribute> items;

        public AttributeCollection() { items = new List<Attribute>(); }

        public AttributeCollection(IEnumerable<Attribute> attributes)
        {
            if (attributes == null) throw new ArgumentNullException(nameof(attributes));
            // The source is copied, so later changes to it do not reach this list.
            items = new List<Attribute>(attributes);
        }

        public Attribute this[int index] { get { return items[index]; } }
        public int Count { get { return items.Count; } }

        public bool Contains(Attribute item) { return items.Contains(item); }
        public int IndexOf(Attribute item) { return items.IndexOf(item); }
        public void CopyTo(Attribute[] array, int arrayIndex) { items.CopyTo(array, arrayIndex); }

        /// <summary>
        /// Add and Clear are internal, so code outside the assembly can only read the list.
        /// </summary>
        internal void Add(Attribute item) { items.Add(item); }
        internal void Clear() { items.Clear(); }

        public IEnumerator<Attribute> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
