using System.Collections.Generic;
using LorveLia.Collections;
using LorveLia.Entities;
using LorveLia.Tables;

namespace LorveLia.Objects
{
    /// <summary>GROUP object: a named selection set of entities (the entities keep their owner).</summary>
    public partial class Group : TableObject
    {
        private readonly EntityCollection entities = new EntityCollection();

        public Group(string name) : this(name, null)
        {
        }

        public Group(string name, IEnumerable<EntityObject> entities) : base(name, "GROUP")
        {
            if (entities != null) this.entities.AddRange(entities);
        }

        /// <summary>DXF 300.</summary>
        public string Description { get; set; } = string.Empty;

        /// <summary>DXF 71.</summary>
        public bool IsSelectable { get; set; } = true;

        /// <summary>Anonymous group ("*A" names, DXF 70).</summary>
        public bool IsUnnamed => this.Name.StartsWith("*");

        /// <summary>Members (DXF 340 handles).</summary>
        public EntityCollection Entities => this.entities;

        public override object Clone() => this.KeepReserved(this.Clone(this.Name));

        /// <summary>Copies the settings and the member list (the entities themselves are shared).</summary>
        public Group Clone(string newName)
        {
            Group copy = new Group(newName, this.entities) { Description = this.Description, IsSelectable = this.IsSelectable };
            foreach (XData data in this.XData.Values) copy.XData.Add((XData)data.Clone());
            return copy;
        }
    }
}
