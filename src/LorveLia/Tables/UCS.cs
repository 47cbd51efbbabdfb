using System;

namespace LorveLia.Tables
{
    /// <summary>UCS table entry: a named user coordinate system.</summary>
    public partial class UCS : TableObject
    {
        private Vector3 xAxis = Vector3.UnitX;
        private Vector3 yAxis = Vector3.UnitY;
        private Vector3 zAxis = Vector3.UnitZ;

        public UCS(string name) : base(name, "UCS")
        {
        }

        public UCS(string name, Vector3 origin, Vector3 xDirection, Vector3 yDirection) : base(name, "UCS")
        {
            this.Origin = origin;
            this.SetAxis(xDirection, yDirection);
        }

        /// <summary>DXF 10/20/30.</summary>
        public Vector3 Origin { get; set; } = Vector3.Zero;

        /// <summary>DXF 11/21/31, unit length.</summary>
        public Vector3 XAxis => this.xAxis;

        /// <summary>DXF 12/22/32, unit length, perpendicular to XAxis.</summary>
        public Vector3 YAxis => this.yAxis;

        /// <summary>XAxis x YAxis.</summary>
        public Vector3 ZAxis => this.zAxis;

        /// <summary>DXF 146.</summary>
        public double Elevation { get; set; }

        /// <summary>Sets the X and Y axes; the Y axis is made perpendicular to X (in the plane of both).</summary>
        public void SetAxis(Vector3 xDirection, Vector3 yDirection)
        {
            Vector3 x = xDirection;
            if (x.Modulus() < 1e-12) x = Vector3.UnitX;
            x.Normalize();
            Vector3 z = Vector3.CrossProduct(x, yDirection);
            if (z.Modulus() < 1e-12) z = Vector3.CrossProduct(x, Math.Abs(Math.Abs(x.Z) - 1.0) < 1e-12 ? Vector3.UnitX : Vector3.UnitZ);
            z.Normalize();
            Vector3 y = Vector3.CrossProduct(z, x);
            y.Normalize();
            this.xAxis = x;
            this.yAxis = y;
            this.zAxis = z;
        }

        public override object Clone() => this.KeepReserved(this.Clone(this.Name));

        public UCS Clone(string newName)
        {
            UCS copy = new UCS(newName, this.Origin, this.xAxis, this.yAxis) { Elevation = this.Elevation };
            foreach (XData data in this.XData.Values) copy.XData.Add((XData)data.Clone());
            return copy;
        }
    }
}
