using System;

namespace LorveLia.Tables
{
    /// <summary>Base of every named table entry (layers, linetypes, styles, blocks, layouts...).</summary>
    public abstract partial class TableObject : DxfObject, ICloneable, IComparable, IComparable<TableObject>, IEquatable<TableObject>
    {
        private string name;

        protected TableObject(string name, string codeName) : base(codeName)
        {
            this.name = name ?? string.Empty;
        }

        public string Name
        {
            get { return this.name; }
            set
            {
                string old = this.name;
                this.name = value ?? string.Empty;
                if (old != this.name)
                {
                    this.OnNameChanged(old);
                    this.NameChanged?.Invoke(this, old);
                }
            }
        }

        /// <summary>Raised after a rename with the old name; the owning collection re-keys the entry.</summary>
        internal event Action<TableObject, string> NameChanged;

        protected virtual void OnNameChanged(string oldName)
        {
        }

        /// <summary>Reserved entries (layer "0", linetype "ByLayer"...) cannot be removed from their collection.</summary>
        public bool IsReserved { get; set; }

        public abstract object Clone();

        /// <summary>Clone() keeps the reserved state of the source (a renamed clone gets its own).</summary>
        protected T KeepReserved<T>(T copy) where T : TableObject
        {
            copy.IsReserved = this.IsReserved;
            return copy;
        }

        public override string ToString() => this.name;

        public int CompareTo(object other) => this.CompareTo(other as TableObject);

        public int CompareTo(TableObject other)
        {
            if (other == null) return 1;
            return string.Compare(this.name, other.name, StringComparison.OrdinalIgnoreCase);
        }

        public bool Equals(TableObject other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return this.GetType() == other.GetType() && string.Equals(this.name, other.name, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj) => this.Equals(obj as TableObject);

        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(this.name);
    }
}
