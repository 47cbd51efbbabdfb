using System;
using System.Collections.Generic;

namespace LorveLia.Entities
{
    /// <summary>LWPOLYLINE entity: 2D vertices in OCS (Normal) at height Elevation, with bulges.</summary>
    public partial class LwPolyline : EntityObject
    {
        private List<LwPolylineVertex> vertexes;
        private bool isClosed;
        private double elevation;
        private double thickness;
        private double startWidth;
        private double endWidth;

        public LwPolyline() : this(null, false) { }

        public LwPolyline(IEnumerable<LwPolylineVertex> vertexes) : this(vertexes, false) { }

        public LwPolyline(IEnumerable<LwPolylineVertex> vertexes, bool isClosed)
            : base(EntityType.LightWeightPolyline, "LWPOLYLINE")
        {
            this.vertexes = vertexes == null ? new List<LwPolylineVertex>() : new List<LwPolylineVertex>(vertexes);
            this.isClosed = isClosed;
        }

        /// <summary>
        /// Joins lines, arcs, circles, polylines, ellipses and splines into one polyline (curves that have no bulge form
        /// are split into precision points). The pieces are sorted: chained end to end in the order they connect, whatever
        /// order they come in (the callers pass sort true for several pieces and false for a single one, which needs no
        /// sorting). A chain that returns to its start is closed, any other stays open. Layer, colour and linetype come
        /// from the first entity.
        /// </summary>
        public LwPolyline(List<EntityObject> entities, bool sort, int precision)
            : this(null, false)
        {
            EntityGeometry.Path chain = EntityGeometry.Chain(entities, precision, out bool closed);
            for (int i = 0; i < chain.Points.Count; i++)
                vertexes.Add(new LwPolylineVertex(chain.Points[i], chain.Bulges[i]));
            this.isClosed = closed;
            elevation = chain.Z;
            if (entities != null && entities.Count > 0 && entities[0] != null)
            {
                EntityGeometry.CopyCommon(entities[0], this, false);
                Normal = Vector3.UnitZ;
            }
        }

        public List<LwPolylineVertex> Vertexes
        {
            get { return vertexes; }
            set { vertexes = value ?? new List<LwPolylineVertex>(); }
        }

        public bool IsClosed { get { return isClosed; } set { isClosed = value; } }

        public double Elevation { get { return elevation; } set { elevation = value; } }

        public double Thickness { get { return thickness; } set { thickness = value; } }

        /// <summary>Start width of the polyline (the constant width when equal to EndWidth, DXF code 43).</summary>
        public double StartWidth { get { return startWidth; } set { startWidth = value; } }

        public double EndWidth { get { return endWidth; } set { endWidth = value; } }

        internal int SegmentCount { get { int n = vertexes.Count; return n < 2 ? 0 : (isClosed ? n : n - 1); } }

        public double Lenght
        {
            get
            {
                double len = 0.0;
                int n = vertexes.Count;
                for (int i = 0; i < SegmentCount; i++)
                    len += EntityGeometry.SegmentLength(vertexes[i].Position, vertexes[(i + 1) % n].Position, vertexes[i].Bulge);
                return len;
            }
        }

        /// <summary>Area enclosed by the outline (an open polyline is taken as closed by a straight segment).</summary>
        public double Area
        {
            get
            {
                List<Vector2> pts = new List<Vector2>(vertexes.Count);
                List<double> bs = new List<double>(vertexes.Count);
                for (int i = 0; i < vertexes.Count; i++)
                {
                    pts.Add(vertexes[i].Position);
                    bs.Add(!isClosed && i == vertexes.Count - 1 ? 0.0 : vertexes[i].Bulge);
                }
                return EntityGeometry.OutlineArea(pts, bs);
            }
        }

        /// <summary>Lines and arcs of the segments, in the polyline's plane (arcs keep the normal; lines in world coordinates).</summary>
        public List<EntityObject> Explode()
        {
            List<EntityObject> list = new List<EntityObject>();
            int n = vertexes.Count;
            for (int i = 0; i < SegmentCount; i++)
            {
                Vector2 p = vertexes[i].Position, q = vertexes[(i + 1) % n].Position;
                double b = vertexes[i].Bulge;
                EntityObject e;
                if (Math.Abs(b) < 1e-12 || Vector2.Distance(p, q) < 1e-15)
                {
                    Vector3 s = EntityGeometry.OcsToWcs(new Vector3(p.X, p.Y, elevation), Normal);
                    Vector3 t = EntityGeometry.OcsToWcs(new Vector3(q.X, q.Y, elevation), Normal);
                    e = new Line(s, t) { Thickness = thickness };
                }
                else
                {
                    EntityGeometry.BulgeArc(p, q, b, out Vector2 c, out double r, out double sa, out double ea);
                    e = new Arc(new Vector3(c.X, c.Y, elevation), r, sa, ea) { Thickness = thickness };
                }
                EntityGeometry.CopyCommon(this, e, false);
                list.Add(e);
            }
            return list;
        }

        /// <summary>Equivalent POLYLINE (2D) with the same vertices, bulges, widths, elevation and normal.</summary>
        public Polyline ToPolyline()
        {
            Polyline pl = new Polyline();
            foreach (LwPolylineVertex v in vertexes)
                pl.Vertexes.Add(new PolylineVertex(v.Position.X, v.Position.Y, elevation) { Bulge = v.Bulge, StartWidth = v.StartWidth, EndWidth = v.EndWidth });
            pl.IsClosed = isClosed;
            pl.Elevation = elevation;
            pl.Thickness = thickness;
            pl.StartWidth = startWidth;
            pl.EndWidth = endWidth;
            EntityGeometry.CopyCommon(this, pl, false);
            return pl;
        }

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            EntityGeometry.PlanarMap map = EntityGeometry.Planar(transformation, translation, Normal);
            double z = elevation;
            bool first = true;
            foreach (LwPolylineVertex v in vertexes)
            {
                Vector3 p = map.Point(new Vector3(v.Position.X, v.Position.Y, elevation));
                v.Position = new Vector2(p.X, p.Y);
                if (map.Mirrored) v.Bulge = -v.Bulge;
                v.StartWidth *= map.Scale;
                v.EndWidth *= map.Scale;
                if (first) { z = p.Z; first = false; }
            }
            if (first) z = map.Point(new Vector3(0, 0, elevation)).Z;
            elevation = z;
            startWidth *= map.Scale;
            endWidth *= map.Scale;
            Normal = map.NewNormal;
        }

        public override object Clone()
        {
            LwPolyline e = new LwPolyline
            {
                IsClosed = isClosed,
                Elevation = elevation,
                Thickness = thickness,
                StartWidth = startWidth,
                EndWidth = endWidth
            };
            foreach (LwPolylineVertex v in vertexes) e.vertexes.Add((LwPolylineVertex)v.Clone());
            EntityGeometry.CopyCommon(this, e, true);
            return e;
        }
    }
}
