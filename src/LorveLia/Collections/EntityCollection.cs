using System;
using System.Collections.Generic;
using LorveLia.Entities;

namespace LorveLia.Collections
{
    /// <summary>Entity list of a block; null entries are rejected.</summary>
    public partial class EntityCollection : ObservableCollection<EntityObject>
    {
        public EntityCollection() { }

        protected override bool OnBeforeAdd(EntityObject item)
        {
            // Null is rejected before the base raises BeforeAddItem, so handlers never receive a
            // null entity.
            if (item == null) throw new ArgumentNullException(nameof(item));
            return base.OnBeforeAdd(item);
        }
    }
}
