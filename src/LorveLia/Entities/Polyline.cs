using System;
using System.Collections.Generic;

namespace LorveLia.Entities
{
    /// <summary>
    /// POLYLINE entity: a 2D polyline (vertices in OCS, Elevation), a 3D polyline or a polygon mesh (vertices in WCS),
    /// depending on Flags. Polyface meshes are the PolyfaceMesh entity.
    /// </summary>
    public partial class Polyline : EntityObject
    {
        private readonly List<PolylineVertex> vertexes;
        private readonly EndSequence endSequence;
        private PolylineTypeFlags flags;
        private double elevation;
        private double thickness;
        private double startWidth;
        private double endWidth;
        private short mVertexCount;
        private short nVertexCount;
        private short smoothMDensity;
        private short smoothNDensity;

        public Polyline() : this((IEnumerable<PolylineVertex>)null, false) { }

        public Polyline(IEnumerable<PolylineVertex> vertexes) : this(vertexes, false) { }

        public Polyline(IEnumerable<PolylineVertex> vertexes, bool isClosed)
            : base(EntityType.Polyline, "POLYLINE")
        {
            this.vertexes = vertexes == null ? new List<PolylineVertex>() : new List<PolylineVertex>(vertexes);
            flags = isClosed ? PolylineTypeFlags.ClosedPolylineOrClosedPolygonMeshInM : PolylineTypeFlags.OpenPolyline;
            endSequence = new EndSequence(this);
        }

        /// <summary>
        /// Joins lines, arcs, circles, polylines, ellipses and splines into one 2D polyline in the XY plane (see the
        /// LwPolyline constructor of the same shape).
        /// </summary>
        public Polyline(List<EntityObject> entities, bool sort, int precision)
            : this((IEnumerable<PolylineVertex>)null, false)
        {
            EntityGeometry.Path chain = EntityGeometry.Chain(entities, precision, out bool closed);
            for (int i = 0; i < chain.Points.Count; i++)
                vertexes.Add(new PolylineVertex(chain.Points[i].X, chain.Points[i].Y, chain.Z) { Bulge = chain.Bulges[i] });
            IsClosed = closed;
            elevation = chain.Z;
            if (entities != null && entities.Count > 0 && entities[0] != null)
            {
                EntityGeometry.CopyCommon(entities[0], this, false);
                Normal = Vector3.UnitZ;
            }
        }

        public List<PolylineVertex> Vertexes { get { return vertexes; } }

        public PolylineTypeFlags Flags { get { return flags; } set { flags = value; } }

        public bool IsClosed
        {
            get { return (flags & PolylineTypeFlags.ClosedPolylineOrClosedPolygonMeshInM) != 0; }
            set
            {
                if (value) flags |= PolylineTypeFlags.ClosedPolylineOrClosedPolygonMeshInM;
                else flags &= ~PolylineTypeFlags.ClosedPolylineOrClosedPolygonMeshInM;
            }
        }

        /// <summary>OCS height of a 2D polyline (Z of the POLYLINE's code 10).</summary>
        public double Elevation { get { return elevation; } set { elevation = value; } }

        public double Thickness { get { return thickness; } set { thickness = value; } }

        /// <summary>Default start width (DXF code 40).</summary>
        public double StartWidth { get { return startWidth; } set { startWidth = value; } }

        /// <summary>Default end width (DXF code 41).</summary>
        public double EndWidth { get { return endWidth; } set { endWidth = value; } }

        /// <summary>Polygon mesh vertex count in M (DXF code 71).</summary>
        public short MVertexCount { get { return mVertexCount; } set { mVertexCount = value; } }

        /// <summary>Polygon mesh vertex count in N (DXF code 72).</summary>
        public short NVertexCount { get { return nVertexCount; } set { nVertexCount = value; } }

        /// <summary>Smooth surface density in M (DXF code 73).</summary>
        public short SmoothSurfaceMDensity { get { return smoothMDensity; } set { smoothMDensity = value; } }

        /// <summary>Smooth surface density in N (DXF code 74).</summary>
        public short SmoothSurfaceNDensity { get { return smoothNDensity; } set { smoothNDensity = value; } }

        internal EndSequence EndSequence { get { return endSequence; } }

        /// <summary>3D polyline or polygon mesh: vertices are world points and bulges are not used.</summary>
        internal bool Is3D
        {
            get { return (flags & (PolylineTypeFlags.Polyline3D | PolylineTypeFlags.PolygonMesh)) != 0; }
        }

        internal bool IsMesh { get { return (flags & PolylineTypeFlags.PolygonMesh) != 0; } }

        /// <summary>OCS point of a 2D polyline vertex: a non-zero Elevation gives the height.</summary>
        internal Vector3 OcsPoint(PolylineVertex v)
        {
            return new Vector3(v.Position.X, v.Position.Y, elevation != 0.0 ? elevation : v.Position.Z);
        }

        /// <summary>Vertices that lie on the drawn curve (spline frame control points are left out).</summary>
        internal List<PolylineVertex> CurveVertexes()
        {
            List<PolylineVertex> list = new List<PolylineVertex>(vertexes.Count);
            foreach (PolylineVertex v in vertexes)
                if ((v.Flags & VertexTypeFlags.SplineFrameControlPoint) == 0) list.Add(v);
            return list;
        }

        public double Lenght
        {
            get
            {
                List<PolylineVertex> vs = CurveVertexes();
                int n = vs.Count;
                if (n < 2) return 0.0;
                int segs = IsClosed ? n : n - 1;
                double len = 0.0;
                for (int i = 0; i < segs; i++)
                {
                    PolylineVertex a = vs[i], b = vs[(i + 1) % n];
                    if (Is3D) len += Vector3.Distance(a.Position, b.Position);
                    else len += EntityGeometry.SegmentLength(a.Position.ToVector2(), b.Position.ToVector2(), a.Bulge);
                }
                return len;
            }
        }

        /// <summary>Area enclosed by the outline projected on its plane (an open polyline is closed by a straight segment).</summary>
        public double Area
        {
            get
            {
                List<PolylineVertex> vs = CurveVertexes();
                List<Vector2> pts = new List<Vector2>(vs.Count);
                List<double> bs = new List<double>(vs.Count);
                for (int i = 0; i < vs.Count; i++)
                {
                    pts.Add(vs[i].Position.ToVector2());
                    bs.Add(Is3D || (!IsClosed && i == vs.Count - 1) ? 0.0 : vs[i].Bulge);
                }
                return EntityGeometry.OutlineArea(pts, bs);
            }
        }

        /// <summary>
        /// Lines and arcs of the segments. 2D polylines give lines in world coordinates and arcs in the polyline's OCS;
        /// 3D polylines give 3D lines; polygon meshes give the lines of their M and N edges.
        /// </summary>
        public List<EntityObject> Explode()
        {
            List<EntityObject> list = new List<EntityObject>();
            if (IsMesh) { ExplodeMesh(list); return list; }
            List<PolylineVertex> vs = CurveVertexes();
            int n = vs.Count;
            if (n < 2) return list;
            int segs = IsClosed ? n : n - 1;
            for (int i = 0; i < segs; i++)
            {
                PolylineVertex a = vs[i], b = vs[(i + 1) % n];
                EntityObject e;
                if (Is3D)
                {
                    e = new Line(a.Position, b.Position);
                    EntityGeometry.CopyCommon(this, e, false);
                    e.Normal = Vector3.UnitZ;
                }
                else
                {
                    Vector3 p = OcsPoint(a), q = OcsPoint(b);
                    if (Math.Abs(a.Bulge) < 1e-12 || Vector2.Distance(p.ToVector2(), q.ToVector2()) < 1e-15)
                        e = new Line(EntityGeometry.OcsToWcs(p, Normal), EntityGeometry.OcsToWcs(q, Normal)) { Thickness = thickness };
                    else
                    {
                        EntityGeometry.BulgeArc(p.ToVector2(), q.ToVector2(), a.Bulge, out Vector2 c, out double r, out double sa, out double ea);
                        e = new Arc(new Vector3(c.X, c.Y, p.Z), r, sa, ea) { Thickness = thickness };
                    }
                    EntityGeometry.CopyCommon(this, e, false);
                }
                list.Add(e);
            }
            return list;
        }

        private void ExplodeMesh(List<EntityObject> list)
        {
            int m = mVertexCount, n = nVertexCount;
            if (m < 1 || n < 1 || vertexes.Count < m * n) return;
            bool closedM = IsClosed, closedN = (flags & PolylineTypeFlags.ClosedPolygonMeshInN) != 0;
            for (int i = 0; i < m; i++)
                for (int j = 0; j < n; j++)
                {
                    Vector3 p = vertexes[i * n + j].Position;
                    if (j + 1 < n || (closedN && n > 2)) AddMeshLine(list, p, vertexes[i * n + (j + 1) % n].Position);
                    if (i + 1 < m || (closedM && m > 2)) AddMeshLine(list, p, vertexes[((i + 1) % m) * n + j].Position);
                }
        }

        private void AddMeshLine(List<EntityObject> list, Vector3 a, Vector3 b)
        {
            Line l = new Line(a, b);
            EntityGeometry.CopyCommon(this, l, false);
            l.Normal = Vector3.UnitZ;
            list.Add(l);
        }

        internal override long AsignHandle(long entityNumber)
        {
            foreach (PolylineVertex v in vertexes)
                entityNumber = v.AsignHandle(entityNumber);
            entityNumber = endSequence.AsignHandle(entityNumber);
            return base.AsignHandle(entityNumber);
        }

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            if (Is3D)
            {
                foreach (PolylineVertex v in vertexes)
                    v.Position = transformation * v.Position + translation;
                Normal = EntityGeometry.MapDirection(transformation, Normal);
                return;
            }
            EntityGeometry.PlanarMap map = EntityGeometry.Planar(transformation, translation, Normal);
            double z = map.Point(new Vector3(0, 0, elevation)).Z;
            bool first = true;
            foreach (PolylineVertex v in vertexes)
            {
                Vector3 p = map.Point(OcsPoint(v));
                v.Position = p;
                if (map.Mirrored) v.Bulge = -v.Bulge;
                v.StartWidth *= map.Scale;
                v.EndWidth *= map.Scale;
                if (first) { z = p.Z; first = false; }
            }
            if (elevation != 0.0) elevation = z;
            startWidth *= map.Scale;
            endWidth *= map.Scale;
            Normal = map.NewNormal;
        }

        public override object Clone()
        {
            Polyline e = new Polyline
            {
                Flags = flags,
                Elevation = elevation,
                Thickness = thickness,
                StartWidth = startWidth,
                EndWidth = endWidth,
                MVertexCount = mVertexCount,
                NVertexCount = nVertexCount,
                SmoothSurfaceMDensity = smoothMDensity,
                SmoothSurfaceNDensity = smoothNDensity
            };
            foreach (PolylineVertex v in vertexes) e.vertexes.Add((PolylineVertex)v.Clone());
            EntityGeometry.CopyCommon(this, e, true);
            return e;
        }
    }
}
