using System;
using System.Collections.Generic;

namespace LorveLia.Entities
{
    /// <summary>
    /// Proxy entity (DXF ACAD_PROXY_ENTITY) kept as read: class ids (90, 91), graphics data size (92)
    /// and chunks (310), entity data size (93) and chunks (310), object ids (330/340/350/360).
    /// </summary>
    public partial class AcadProxyEntity : EntityObject
    {
        private readonly List<string> binaryGraphicsData = new List<string>();
        private readonly List<string> entityData = new List<string>();
        private readonly List<string> objectIds = new List<string>();

        public AcadProxyEntity() : base(EntityType.AcadProxyEntity, "ACAD_PROXY_ENTITY")
        {
            ProxyEntityClassID = 498;
            ApplicationEntityClassID = 500;
        }

        /// <summary>Always 498 (DXF 90).</summary>
        public int ProxyEntityClassID { get; set; }
        /// <summary>Class id of the application entity, 500 and up (DXF 91).</summary>
        public int ApplicationEntityClassID { get; set; }
        /// <summary>Size of the graphics data in bytes (DXF 92).</summary>
        public int GraphicsDataSize { get; set; }
        /// <summary>Graphics data as hexadecimal chunks (DXF 310 after 92).</summary>
        public List<string> BinaryGraphicsData { get { return binaryGraphicsData; } }
        /// <summary>Size of the entity data in bits (DXF 93).</summary>
        public int EntityDataSize { get; set; }
        /// <summary>Entity data as hexadecimal chunks (DXF 310 after 93).</summary>
        public List<string> EntityData { get { return entityData; } }
        /// <summary>Handles referenced by the proxy (DXF 330, 340, 350, 360).</summary>
        public List<string> ObjectIds { get { return objectIds; } }
        /// <summary>Object drawing format (DXF 95).</summary>
        public int ObjectDrawingFormat { get; set; }
        /// <summary>Original data format: true for DXF, false for DWG (DXF 70).</summary>
        public bool OriginalDataFormatDxf { get; set; }

        public override object Clone()
        {
            AcadProxyEntity entity = new AcadProxyEntity
            {
                ProxyEntityClassID = ProxyEntityClassID,
                ApplicationEntityClassID = ApplicationEntityClassID,
                GraphicsDataSize = GraphicsDataSize,
                EntityDataSize = EntityDataSize,
                ObjectDrawingFormat = ObjectDrawingFormat,
                OriginalDataFormatDxf = OriginalDataFormatDxf
            };
            entity.binaryGraphicsData.AddRange(binaryGraphicsData);
            entity.entityData.AddRange(entityData);
            entity.objectIds.AddRange(objectIds);
            return GeobHelpers.CopyCommon(this, entity);
        }
    }
}
