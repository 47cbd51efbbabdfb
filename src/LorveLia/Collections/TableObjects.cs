using System;
using System.Collections;
using System.Collections.Generic;
using LorveLia.Tables;

namespace LorveLia.Collections
{
    /// <summary>
    /// A DXF table (or named-object dictionary): entries keyed case-insensitively by name, in insertion order,
    /// with the list of objects that reference each entry.
    /// </summary>
    public abstract partial class TableObjects<T> : DxfObject, IEnumerable<T> where T : TableObject
    {
        private readonly Dictionary<string, T> items = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);
        private readonly List<T> order = new List<T>();
        private readonly Dictionary<string, List<DxfObject>> references = new Dictionary<string, List<DxfObject>>(StringComparer.OrdinalIgnoreCase);

        protected TableObjects(DxfDocument document, string codeName, string handle) : base(codeName)
        {
            this.Owner = document;
            this.Handle = handle;
            if (handle != null) document?.ReserveHandle(handle);
            else document?.AssignHandle(this);
        }

        /// <summary>The drawing the table belongs to.</summary>
        public new DxfDocument Owner
        {
            get { return base.Owner as DxfDocument; }
            internal set { base.Owner = value; }
        }

        /// <summary>The entry of that name (case-insensitive), or null.</summary>
        public T this[string name]
        {
            get
            {
                T item;
                return name != null && this.items.TryGetValue(name, out item) ? item : null;
            }
        }

        public int Count => this.order.Count;

        /// <summary>The entries in insertion order (a snapshot).</summary>
        public ICollection<T> Items => this.order.ToArray();

        public ICollection<string> Names
        {
            get
            {
                List<string> names = new List<string>(this.order.Count);
                foreach (T item in this.order) names.Add(item.Name);
                return names;
            }
        }

        /// <summary>Objects (entities, other table entries) that use each entry, keyed by entry name.</summary>
        public Dictionary<string, List<DxfObject>> References => this.references;

        /// <summary>
        /// Adds the item, or returns the entry that already has its name. A new entry gets a handle from the
        /// drawing when it has none (a handle it already has is kept unless another object of the drawing uses it),
        /// gets this table as Owner and an empty reference list.
        /// </summary>
        public T Add(T item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            T existing = this[item.Name];
            if (existing != null) return existing;
            if (!this.CanAdd(item)) return null;

            DxfDocument document = this.Owner;
            if (document != null)
            {
                if (item.Handle == null) document.AssignHandle(item);
                else if (item.Owner != null && !ReferenceEquals(item.Owner, this))
                {
                    // An entry taken from another drawing keeps its handle only when it is free here.
                    DxfObject other = document.GetObjectByHandle(item.Handle);
                    if (other != null && !ReferenceEquals(other, item)) document.AssignHandle(item);
                    else document.ReserveHandle(item.Handle);
                }
                else document.ReserveHandle(item.Handle);
            }

            this.items.Add(item.Name, item);
            this.order.Add(item);
            item.Owner = this;
            item.NameChanged -= this.ItemRenamed;
            item.NameChanged += this.ItemRenamed;
            if (!this.references.ContainsKey(item.Name)) this.references.Add(item.Name, new List<DxfObject>());
            this.OnAdded(item, document);
            return item;
        }

        /// <summary>The entry of the item's name; else the item is added (a copy when it belongs to another table).</summary>
        internal T Import(T item)
        {
            if (item == null) return null;
            T existing = this[item.Name];
            if (existing != null) return existing;
            if (item.Owner != null && !ReferenceEquals(item.Owner, this))
            {
                item = (T)item.Clone();
                item.Handle = null;
            }
            return this.Add(item);
        }

        /// <summary>Records that obj uses the entry of that name.</summary>
        internal void AddReference(string name, DxfObject obj)
        {
            if (name == null || obj == null) return;
            List<DxfObject> refs;
            if (!this.references.TryGetValue(name, out refs)) this.references.Add(name, refs = new List<DxfObject>());
            if (!refs.Contains(obj)) refs.Add(obj);
        }

        internal void RemoveReference(string name, DxfObject obj)
        {
            List<DxfObject> refs;
            if (name != null && this.references.TryGetValue(name, out refs)) refs.Remove(obj);
        }

        /// <summary>Checks an item before it is added (subclasses restrict names).</summary>
        protected virtual bool CanAdd(T item) => !string.IsNullOrEmpty(item.Name);

        /// <summary>Called after an item has been added.</summary>
        protected virtual void OnAdded(T item, DxfDocument document)
        {
        }

        /// <summary>Removes a non-reserved entry that nothing references.</summary>
        public bool Remove(string name)
        {
            return this.Remove(this[name]);
        }

        public bool Remove(T item)
        {
            if (item == null || item.IsReserved) return false;
            T stored = this[item.Name];
            if (!ReferenceEquals(stored, item)) return false;
            List<DxfObject> refs;
            if (this.references.TryGetValue(item.Name, out refs) && refs.Count > 0) return false;
            this.Detach(item);
            this.references.Remove(item.Name);
            return true;
        }

        /// <summary>Removes every non-reserved entry (their reference lists are kept for entries added back under the same name).</summary>
        public void Clear()
        {
            foreach (T item in this.order.ToArray())
                if (!item.IsReserved) this.Detach(item);
        }

        private void Detach(T item)
        {
            this.items.Remove(item.Name);
            this.order.Remove(item);
            item.NameChanged -= this.ItemRenamed;
            if (ReferenceEquals(item.Owner, this)) item.Owner = null;
            this.OnRemoved(item);
        }

        /// <summary>Called after an item has been removed.</summary>
        protected virtual void OnRemoved(T item)
        {
        }

        public bool Contains(string name) => name != null && this.items.ContainsKey(name);

        /// <summary>True when an entry with the item's name exists.</summary>
        public bool Contains(T item) => item != null && this.items.ContainsKey(item.Name);

        public bool TryGetValue(string name, out T item)
        {
            item = null;
            return name != null && this.items.TryGetValue(name, out item);
        }

        /// <summary>A copy of the objects that reference the entry (empty when none or unknown).</summary>
        public List<DxfObject> GetReferences(string name)
        {
            List<DxfObject> refs;
            return name != null && this.references.TryGetValue(name, out refs) ? new List<DxfObject>(refs) : new List<DxfObject>();
        }

        public List<DxfObject> GetReferences(T item) => item == null ? new List<DxfObject>() : this.GetReferences(item.Name);

        /// <summary>Keeps the name key and the reference list of a renamed entry.</summary>
        private void ItemRenamed(TableObject sender, string oldName)
        {
            T item = sender as T;
            T stored;
            if (item == null || !this.items.TryGetValue(oldName, out stored) || !ReferenceEquals(stored, item)) return;
            this.items.Remove(oldName);
            if (this.items.ContainsKey(item.Name))
            {
                // The new name is taken: the entry leaves the table (its old references go with the old name).
                this.order.Remove(item);
                item.NameChanged -= this.ItemRenamed;
                if (ReferenceEquals(item.Owner, this)) item.Owner = null;
                return;
            }
            this.items.Add(item.Name, item);
            List<DxfObject> refs;
            if (this.references.TryGetValue(oldName, out refs))
            {
                this.references.Remove(oldName);
                this.references[item.Name] = refs;
            }
        }

        /// <summary>Enumerates a snapshot, so the table can change inside the loop.</summary>
        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)this.order.ToArray()).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}
