using System;

namespace LorveLia.Entities
{
    /// <summary>Kind of a POLYLINE (DXF code 70 of the POLYLINE).</summary>
    [Flags]
    public enum PolylineTypeFlags
    {
        OpenPolyline = 0,
        ClosedPolylineOrClosedPolygonMeshInM = 1,
        CurveFit = 2,
        SplineFit = 4,
        Polyline3D = 8,
        PolygonMesh = 16,
        ClosedPolygonMeshInN = 32,
        PolyfaceMesh = 64,
        ContinuousLinetypePattern = 128
    }

    /// <summary>Kind of a VERTEX (DXF code 70 of the VERTEX).</summary>
    [Flags]
    public enum VertexTypeFlags
    {
        None = 0,
        ExtraVertex = 1,
        CurveFitTangent = 2,
        NotUsed = 4,
        SplineVertexFromSplineFitting = 8,
        SplineFrameControlPoint = 16,
        Polyline3dVertex = 32,
        Polygon3dMesh = 64,
        PolyfaceMeshVertex = 128
    }

    /// <summary>VERTEX of a POLYLINE: position (OCS for 2D polylines, WCS for 3D ones and meshes), bulge and widths.</summary>
    public partial class PolylineVertex : DxfObject, ICloneable
    {
        private Vector3 position;
        private double bulge;
        private double startWidth;
        private double endWidth;
        private VertexTypeFlags flags;

        public PolylineVertex() : this(Vector3.Zero) { }

        public PolylineVertex(double x, double y, double z) : this(new Vector3(x, y, z)) { }

        public PolylineVertex(Vector2 position) : this(new Vector3(position.X, position.Y, 0.0)) { }

        public PolylineVertex(Vector3 position)
            : base("VERTEX")
        {
            this.position = position;
            flags = VertexTypeFlags.None;
        }

        public Vector3 Position { get { return position; } set { position = value; } }

        /// <summary>tan(included angle / 4) of the segment that starts here; positive is counter-clockwise.</summary>
        public double Bulge { get { return bulge; } set { bulge = value; } }

        public double StartWidth { get { return startWidth; } set { startWidth = value; } }

        public double EndWidth { get { return endWidth; } set { endWidth = value; } }

        public VertexTypeFlags Flags { get { return flags; } set { flags = value; } }

        public object Clone()
        {
            return new PolylineVertex(position) { Bulge = bulge, StartWidth = startWidth, EndWidth = endWidth, Flags = flags };
        }

        public override string ToString() { return string.Format("{0}: ({1})", CodeName, position); }
    }
}
