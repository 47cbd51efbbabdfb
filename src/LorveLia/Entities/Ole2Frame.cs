using System;
using System.Collections.Generic;

namespace LorveLia.Entities
{
    /// <summary>
    /// OLE object frame (DXF OLE2FRAME): version (70), program name (3), upper left (10) and lower
    /// right (11) corners, object type (71: 1 link, 2 embedded, 3 static), tile mode (72), data
    /// length (90) and the data as hexadecimal chunks (310).
    /// </summary>
    public partial class Ole2Frame : EntityObject
    {
        private readonly List<string> binaryData = new List<string>();

        public Ole2Frame() : base(EntityType.Ole2Frame, "OLE2FRAME")
        {
            OLEVersionNumber = 2;
            OLEObject = string.Empty;
            OLEObjectType = 2;
            StartPoint = Vector3.Zero;
            EndPoint = Vector3.Zero;
        }

        public Ole2Frame(Vector3 startPoint, Vector3 endPoint) : this()
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public int OLEVersionNumber { get; set; }
        /// <summary>Name of the program that owns the object, e.g. "Paintbrush Picture".</summary>
        public string OLEObject { get; set; }
        /// <summary>Upper left corner (DXF 10).</summary>
        public Vector3 StartPoint { get; set; }
        /// <summary>Lower right corner (DXF 11).</summary>
        public Vector3 EndPoint { get; set; }
        public int OLEObjectType { get; set; }
        /// <summary>0 model space, 1 paper space (DXF 72).</summary>
        public int TileMode { get; set; }
        public int BinaryDataLenght { get; set; }
        /// <summary>The object data as hexadecimal strings (DXF 310).</summary>
        public List<string> BinaryData { get { return binaryData; } }
        /// <summary>Picture shown in the frame (not written to DXF).</summary>
        public System.Drawing.Image Image { get; set; }

        public double Area
        {
            get { return Math.Abs((EndPoint.X - StartPoint.X) * (EndPoint.Y - StartPoint.Y)); }
        }

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            StartPoint = transformation * StartPoint + translation;
            EndPoint = transformation * EndPoint + translation;
            Normal = GeobHelpers.TransformDirection(transformation, Normal);
        }

        public override object Clone()
        {
            Ole2Frame entity = new Ole2Frame(StartPoint, EndPoint)
            {
                OLEVersionNumber = OLEVersionNumber,
                OLEObject = OLEObject,
                OLEObjectType = OLEObjectType,
                TileMode = TileMode,
                BinaryDataLenght = BinaryDataLenght,
                Image = Image
            };
            entity.binaryData.AddRange(binaryData);
            return GeobHelpers.CopyCommon(this, entity);
        }
    }
}
