using System;
using System.Collections;
using System.Collections.Generic;

namespace LorveLia.Collections
{
    /// <summary>Arguments of the ObservableCollection events; set Cancel in a Before* handler to veto the change.</summary>
    public class ObservableCollectionEventArgs<T> : EventArgs
    {
        public ObservableCollectionEventArgs(T item) { Item = item; }
        public T Item { get; private set; }
        /// <summary>
        /// Read only after the Before* events; setting it in an AddItem or RemoveItem handler has
        /// no effect.
        /// </summary>
        public bool Cancel { get; set; }
    }

    /// <summary>List that notifies (and lets owners veto) additions and removals.</summary>
    public partial class ObservableCollection<T> : IList<T>, IReadOnlyList<T>
    {
        private readonly List<T> items;

        public ObservableCollection() { items = new List<T>(); }
        public ObservableCollection(int capacity) { items = new List<T>(capacity); }

        public event EventHandler<ObservableCollectionEventArgs<T>> BeforeAddItem;
        public event EventHandler<ObservableCollectionEventArgs<T>> AddItem;
        public event EventHandler<ObservableCollectionEventArgs<T>> BeforeRemoveItem;
        public event EventHandler<ObservableCollectionEventArgs<T>> RemoveItem;

        public T this[int index]
        {
            get { return items[index]; }
            set
            {
                T old = items[index];
                // Both vetoes are checked before the slot changes; if either cancels, the old item
                // stays and no event fires.
                if (!OnBeforeRemove(old) || !OnBeforeAdd(value)) return;
                items[index] = value;
                OnRemove(old);
                OnAdd(value);
            }
        }

        public int Count { get { return items.Count; } }
        public bool IsReadOnly { get { return false; } }

        public void Add(T item)
        {
            if (!OnBeforeAdd(item)) return;
            items.Add(item);
            OnAdd(item);
        }

        public void AddRange(IEnumerable<T> collection)
        {
            if (collection == null) throw new ArgumentNullException(nameof(collection));
            foreach (T item in collection) Add(item);
        }

        public void Insert(int index, T item)
        {
            if (index < 0 || index > items.Count) throw new ArgumentOutOfRangeException(nameof(index));
            if (!OnBeforeAdd(item)) return;
            items.Insert(index, item);
            OnAdd(item);
        }

        public bool Remove(T item)
        {
            int i = items.IndexOf(item);
            // An item not in the list returns false without asking BeforeRemoveItem.
            if (i < 0 || !OnBeforeRemove(item)) return false;
            items.RemoveAt(i);
            OnRemove(item);
            return true;
        }

        public void RemoveAt(int index)
        {
            T item = items[index];
            if (!OnBeforeRemove(item)) return;
            items.RemoveAt(index);
            OnRemove(item);
        }

        /// <summary>Removes every item (items whose removal is vetoed stay).</summary>
        public void Clear()
        {
            // Runs from the end so the indices stay valid while vetoed items remain in place.
            for (int i = items.Count - 1; i >= 0; i--) RemoveAt(i);
        }

        /// <summary>
        /// Reverse and Sort reorder the items without raising any event.
        /// </summary>
        public void Reverse() { items.Reverse(); }
        public void Sort(Comparison<T> comparison) { items.Sort(comparison); }
        public bool Contains(T item) { return items.Contains(item); }
        public int IndexOf(T item) { return items.IndexOf(item); }
        public void CopyTo(T[] array, int arrayIndex) { items.CopyTo(array, arrayIndex); }
        public T[] ToArray() { return items.ToArray(); }
        public List<T> ToList() { return new List<T>(items); }

        public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        protected virtual bool OnBeforeAdd(T item)
        {
            // The delegate is read once so an unsubscribe between the check and the call cannot
            // leave it null.
            var h = BeforeAddItem;
            if (h == null) return true;
            var e = new ObservableCollectionEventArgs<T>(item);
            h(this, e);
            return !e.Cancel;
        }

        protected virtual void OnAdd(T item) { AddItem?.Invoke(this, new ObservableCollectionEventArgs<T>(item)); }

        protected virtual bool OnBeforeRemove(T item)
        {
            var h = BeforeRemoveItem;
            if (h == null) return true;
            var e = new ObservableCollectionEventArgs<T>(item);
            h(this, e);
            return !e.Cancel;
        }

        protected virtual void OnRemove(T item) { RemoveItem?.Invoke(this, new ObservableCollectionEventArgs<T>(item)); }
    }
}
