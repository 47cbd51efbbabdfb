using System;
using System.Collections.Generic;
using LorveLia.Collections;
using LorveLia.Entities;
using LorveLia.Tables;

namespace LorveLia.Blocks
{
    /// <summary>BLOCK definition: a named list of entities and attribute definitions, with its
    /// BLOCK_RECORD and ENDBLK companions. Entities added to it get the block as Owner.</summary>
    public partial class Block : TableObject
    {
        public const string ModelSpaceName = "*Model_Space";
        public const string PaperSpaceName = "*Paper_Space";

        private readonly EntityCollection entities = new EntityCollection();
        private readonly AttributeDefinitionDictionary attributes = new AttributeDefinitionDictionary();
        private Layer layer = Layer.Default;

        public Block(string name) : this(name, null)
        {
        }

        public Block(string name, IEnumerable<EntityObject> entities) : base(name, "BLOCK")
        {
            this.Record = new BlockRecord(name) { Block = this, Owner = this };
            this.End = new BlockEnd(this);
            this.IsReserved = IsLayoutBlockName(name);
            this.entities.AddItem += (s, e) => this.Adopt(e.Item);
            this.entities.RemoveItem += (s, e) => this.Release(e.Item);
            this.attributes.AddItem += (s, e) => this.Adopt(e.Item);
            this.attributes.RemoveItem += (s, e) => this.Release(e.Item);
            if (entities != null) this.entities.AddRange(entities);
        }

        /// <summary>A new "*Model_Space" block.</summary>
        public static Block ModelSpace => new Block(ModelSpaceName);

        /// <summary>A new "*Paper_Space" block.</summary>
        public static Block PaperSpace => new Block(PaperSpaceName);

        /// <summary>Base point (DXF 10/20/30).</summary>
        public Vector3 Origin { get; set; } = Vector3.Zero;

        public Layer Layer
        {
            get { return this.layer; }
            set { this.layer = value ?? Layer.Default; }
        }

        /// <summary>DXF 70.</summary>
        public BlockTypeFlags Flags { get; set; } = BlockTypeFlags.None;

        /// <summary>DXF 4.</summary>
        public string Description { get; set; } = string.Empty;

        /// <summary>External reference path (DXF 1), empty for ordinary blocks.</summary>
        public string XrefFile { get; set; } = string.Empty;

        public EntityCollection Entities => this.entities;

        public AttributeDefinitionDictionary AttributeDefinitions => this.attributes;

        public BlockRecord Record { get; }

        /// <summary>The ENDBLK object (only a handle).</summary>
        public BlockEnd End { get; }

        /// <summary>Anonymous and layout blocks ("*..." names) are managed by the drawing itself.</summary>
        public bool IsForInternalUseOnly => this.Name.StartsWith("*");

        public bool IsLayoutBlock => IsLayoutBlockName(this.Name);

        internal static bool IsLayoutBlockName(string name)
        {
            return name != null && (name.StartsWith(ModelSpaceName, StringComparison.OrdinalIgnoreCase)
                || name.StartsWith(PaperSpaceName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The drawing the block belongs to (through its BlockRecords collection), or null.</summary>
        internal DxfDocument Document => (this.Owner as BlockRecords)?.Owner;

        private void Adopt(EntityObject entity)
        {
            if (entity == null) return;
            entity.Owner = this;
            if (entity.Handle == null) this.Document?.AssignHandle(entity);
        }

        private void Release(EntityObject entity)
        {
            if (entity != null && ReferenceEquals(entity.Owner, this)) entity.Owner = null;
        }

        protected override void OnNameChanged(string oldName)
        {
            this.Record.Name = this.Name;
        }

        /// <summary>Record, block, end marker, then the entities and attribute definitions.</summary>
        internal override long AsignHandle(long entityNumber)
        {
            entityNumber = this.Record.AsignHandle(entityNumber);
            entityNumber = base.AsignHandle(entityNumber);
            entityNumber = this.End.AsignHandle(entityNumber);
            foreach (EntityObject e in this.entities) entityNumber = e.AsignHandle(entityNumber);
            foreach (AttributeDefinition a in this.attributes.Values) entityNumber = a.AsignHandle(entityNumber);
            return entityNumber;
        }

        /// <summary>Gives a handle to the record, end marker and contents that have none (the block keeps its own).</summary>
        internal void AssignMissingHandles(DxfDocument document)
        {
            if (document == null) return;
            if (this.Handle == null) document.AssignHandle(this);
            if (this.Record.Handle == null) document.AssignHandle(this.Record);
            if (this.End.Handle == null) document.AssignHandle(this.End);
            foreach (EntityObject e in this.entities) if (e.Handle == null) document.AssignHandle(e);
            foreach (AttributeDefinition a in this.attributes.Values) if (a.Handle == null) document.AssignHandle(a);
        }

        public override object Clone() => this.KeepReserved(this.Clone(this.Name));

        /// <summary>Deep copy: the entities and attribute definitions are cloned too.</summary>
        public Block Clone(string newName)
        {
            Block copy = new Block(newName)
            {
                Origin = this.Origin,
                Layer = (Layer)this.layer.Clone(),
                Flags = this.Flags,
                Description = this.Description,
                XrefFile = this.XrefFile
            };
            copy.Record.Units = this.Record.Units;
            copy.Record.AllowExploding = this.Record.AllowExploding;
            copy.Record.ScaleUniformly = this.Record.ScaleUniformly;
            foreach (EntityObject e in this.entities) copy.entities.Add((EntityObject)e.Clone());
            foreach (AttributeDefinition a in this.attributes.Values) copy.attributes.Add((AttributeDefinition)a.Clone());
            foreach (XData data in this.XData.Values) copy.XData.Add((XData)data.Clone());
            return copy;
        }
    }
}
