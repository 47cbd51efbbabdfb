using System;
using System.Collections.Generic;
using LorveLia.Objects;

namespace LorveLia.Entities
{
    /// <summary>Justification of a multiline (DXF code 70).</summary>
    public enum MLineJustification
    {
        Top = 0,
        Zero = 1,
        Bottom = 2
    }

    /// <summary>Multiline flags (DXF code 71).</summary>
    [Flags]
    public enum MLineFlags
    {
        Has = 1,
        Closed = 2,
        NoStartCaps = 4,
        NoEndCaps = 8
    }

    /// <summary>
    /// Multiline (DXF MLINE). Vertex locations are 2D points in the object coordinate system given by
    /// Normal and Elevation. Each vertex keeps the direction of the segment that starts there, the
    /// miter direction and, per style element, the distance along the miter to the element line
    /// (followed by the element's dash parameters when the file has them).
    /// </summary>
    public partial class MLine : EntityObject
    {
        private readonly List<MLineVertex> vertexes;
        private MLineStyle style;
        private double scale;
        private MLineJustification justification;
        private MLineFlags flags;
        private double elevation;

        public MLine() : this(new List<Vector2>(), null, 1.0, false) { }

        public MLine(IEnumerable<Vector2> vertexes) : this(vertexes, null, 1.0, false) { }

        public MLine(IEnumerable<Vector2> vertexes, double scale, bool isClosed) : this(vertexes, null, scale, isClosed) { }

        public MLine(IEnumerable<Vector2> vertexes, MLineStyle style, double scale, bool isClosed)
            : base(EntityType.MLine, "MLINE")
        {
            this.vertexes = new List<MLineVertex>();
            this.style = style ?? MLineStyle.Default;
            this.scale = scale;
            justification = MLineJustification.Zero;
            flags = MLineFlags.Has;
            if (isClosed) flags |= MLineFlags.Closed;
            if (vertexes != null)
                foreach (Vector2 v in vertexes)
                    this.vertexes.Add(new MLineVertex(v, Vector2.UnitX, Vector2.UnitY, null));
            Update();
        }

        /// <summary>Vertexes as read from a file or computed by Update.</summary>
        public List<MLineVertex> Vertexes { get { return vertexes; } }

        /// <summary>The multiline style; the vertexes are rebuilt when the new style has other element offsets.</summary>
        public MLineStyle Style
        {
            get { return style; }
            set
            {
                if (value == null) return;
                List<double> before = StyleOffsets();
                style = value;
                List<double> after = StyleOffsets();
                bool same = before.Count == after.Count;
                for (int i = 0; same && i < before.Count; i++) same = MathHelper.IsEqual(before[i], after[i]);
                if (!same) Update();
            }
        }

        /// <summary>Multiplies the element offsets of the style (DXF code 40).</summary>
        public double Scale
        {
            get { return scale; }
            set { if (!MathHelper.IsEqual(scale, value)) { scale = value; Update(); } }
        }

        public MLineJustification Justification
        {
            get { return justification; }
            set { if (justification != value) { justification = value; Update(); } }
        }

        public double Elevation
        {
            get { return elevation; }
            set { elevation = value; }
        }

        public MLineFlags Flags
        {
            get { return flags; }
            set { flags = value | MLineFlags.Has; }
        }

        public bool IsClosed
        {
            get { return (flags & MLineFlags.Closed) != 0; }
            set
            {
                if (IsClosed == value) return;
                if (value) flags |= MLineFlags.Closed; else flags &= ~MLineFlags.Closed;
                Update();
            }
        }

        public bool NoStartCaps
        {
            get { return (flags & MLineFlags.NoStartCaps) != 0; }
            set { if (value) flags |= MLineFlags.NoStartCaps; else flags &= ~MLineFlags.NoStartCaps; }
        }

        public bool NoEndCaps
        {
            get { return (flags & MLineFlags.NoEndCaps) != 0; }
            set { if (value) flags |= MLineFlags.NoEndCaps; else flags &= ~MLineFlags.NoEndCaps; }
        }

        /// <summary>Length of the path through the vertex locations (with the closing segment when closed).</summary>
        public double Lenght
        {
            get
            {
                double len = 0.0;
                for (int i = 1; i < vertexes.Count; i++)
                    len += Vector2.Distance(vertexes[i - 1].Location, vertexes[i].Location);
                if (IsClosed && vertexes.Count > 2)
                    len += Vector2.Distance(vertexes[vertexes.Count - 1].Location, vertexes[0].Location);
                return len;
            }
        }

        /// <summary>Offsets of the style elements (the DXF standard style has +0.5 and -0.5).</summary>
        internal List<double> StyleOffsets()
        {
            List<double> offsets = new List<double>();
            if (style != null && style.Elements != null)
                foreach (var e in style.Elements) offsets.Add(e.Offset);
            if (offsets.Count == 0) { offsets.Add(0.5); offsets.Add(-0.5); }
            return offsets;
        }

        /// <summary>Recomputes directions, miters and element distances from the vertex locations, style, scale and justification.</summary>
        public void Update()
        {
            int n = vertexes.Count;
            if (n == 0) return;
            List<double> offsets = StyleOffsets();
            double max = double.MinValue, min = double.MaxValue;
            foreach (double o in offsets) { max = Math.Max(max, o); min = Math.Min(min, o); }
            double shift = justification == MLineJustification.Top ? max : justification == MLineJustification.Bottom ? min : 0.0;
            bool closed = IsClosed && n > 2;

            // direction of the segment that starts at each vertex
            Vector2[] dirs = new Vector2[n];
            for (int i = 0; i < n; i++)
            {
                int j = i + 1;
                if (j == n) j = closed ? 0 : -1;
                dirs[i] = j < 0 ? Vector2.NaN : Unit(vertexes[j].Location - vertexes[i].Location);
            }
            // an undefined direction (last vertex of an open line, zero length segment) takes the
            // nearest defined one before it, else after it
            for (int i = 0; i < n; i++)
            {
                for (int k = 1; k < n && dirs[i].IsNaN; k++)
                {
                    int j = i - k;
                    if (j < 0) { if (!closed) break; j += n; }
                    if (!dirs[j].IsNaN) dirs[i] = dirs[j];
                }
                for (int k = 1; k < n && dirs[i].IsNaN; k++)
                    if (!dirs[(i + k) % n].IsNaN) dirs[i] = dirs[(i + k) % n];
                if (dirs[i].IsNaN) dirs[i] = Vector2.UnitX;
            }

            for (int i = 0; i < n; i++)
            {
                Vector2 dOut = dirs[i];
                Vector2 dIn = i > 0 ? dirs[i - 1] : (closed ? dirs[n - 1] : dirs[i]);
                Vector2 pIn = Vector2.Perpendicular(dIn), pOut = Vector2.Perpendicular(dOut);
                Vector2 miter = pIn + pOut;
                if (miter.Modulus() < 1e-9) miter = pOut;
                miter.Normalize();
                double cos = Vector2.DotProduct(miter, pOut);
                if (Math.Abs(cos) < 1e-9) cos = 1e-9;
                List<double>[] distances = new List<double>[offsets.Count];
                for (int k = 0; k < offsets.Count; k++)
                    distances[k] = new List<double> { (offsets[k] - shift) * scale / cos };
                vertexes[i] = new MLineVertex(vertexes[i].Location, dOut, miter, distances);
            }
        }

        private static Vector2 Unit(Vector2 v)
        {
            double m = v.Modulus();
            return m < 1e-12 ? Vector2.NaN : v / m;
        }

        /// <summary>Number of elements that the vertexes carry.</summary>
        private int ElementCount()
        {
            int count = int.MaxValue;
            foreach (MLineVertex v in vertexes) count = Math.Min(count, v.Distances == null ? 0 : v.Distances.Length);
            return count == int.MaxValue ? 0 : count;
        }

        /// <summary>Point of element k at vertex i in the object coordinate system.</summary>
        private Vector2 ElementPoint(int i, int k)
        {
            MLineVertex v = vertexes[i];
            List<double> d = v.Distances[k];
            double dist = d != null && d.Count > 0 ? d[0] : 0.0;
            return v.Location + v.Miter * dist;
        }

        private Vector3 ToWorld(Vector2 p)
        {
            return MathHelper.Transform(new Vector3(p.X, p.Y, elevation), Normal, CoordinateSystem.Object, CoordinateSystem.World);
        }

        /// <summary>The element lines as Line entities in world coordinates, plus the end caps unless suppressed.</summary>
        public List<EntityObject> Explode()
        {
            List<EntityObject> result = new List<EntityObject>();
            int n = vertexes.Count;
            int elements = ElementCount();
            if (n < 2 || elements == 0) return result;
            bool closed = IsClosed && n > 2;
            int segments = closed ? n : n - 1;
            for (int k = 0; k < elements; k++)
                for (int i = 0; i < segments; i++)
                {
                    int j = (i + 1) % n;
                    Vector3 a = ToWorld(ElementPoint(i, k)), b = ToWorld(ElementPoint(j, k));
                    if (Vector3.Distance(a, b) > 0)
                        result.Add(ElementLook(k, GeobHelpers.CopyLook(this, new Line(a, b))));
                }
            if (!closed && elements > 1)
            {
                int top = 0, bottom = 0;
                ExtremeElements(out top, out bottom);
                if (!NoStartCaps) AddCap(result, 0, top, bottom);
                if (!NoEndCaps) AddCap(result, n - 1, top, bottom);
            }
            return result;
        }

        /// <summary>Explicit color and linetype of the style element override the multiline's own.</summary>
        private Line ElementLook(int k, Line line)
        {
            if (style == null || k >= style.Elements.Count || style.Elements.Count != ElementCount()) return line;
            MLineStyleElement e = style.Elements[k];
            if (!e.Color.IsByLayer && !e.Color.IsByBlock) line.Color = (AciColor)e.Color.Clone();
            if (e.Linetype != null && !string.Equals(e.Linetype.Name, "ByLayer", StringComparison.OrdinalIgnoreCase)
                && !string.Equals(e.Linetype.Name, "ByBlock", StringComparison.OrdinalIgnoreCase))
                line.Linetype = e.Linetype;
            return line;
        }

        /// <summary>Square caps as the style asks for them (MLINESTYLE flags 16 and 256).</summary>
        private bool CapsRequested(bool start)
        {
            if (style == null) return false;
            return (style.Flags & (start ? MLineStyleFlags.StartSquareCap : MLineStyleFlags.EndSquareCap)) != 0;
        }

        private void AddCap(List<EntityObject> result, int vertex, int top, int bottom)
        {
            if (!CapsRequested(vertex == 0)) return;
            Vector3 a = ToWorld(ElementPoint(vertex, top)), b = ToWorld(ElementPoint(vertex, bottom));
            if (Vector3.Distance(a, b) > 0) result.Add(GeobHelpers.CopyLook(this, new Line(a, b)));
        }

        /// <summary>Indexes of the elements with the largest and the smallest distance at the first vertex.</summary>
        private void ExtremeElements(out int top, out int bottom)
        {
            top = 0; bottom = 0;
            MLineVertex v = vertexes[0];
            for (int k = 1; k < ElementCount(); k++)
            {
                double d = v.Distances[k].Count > 0 ? v.Distances[k][0] : 0.0;
                double dt = v.Distances[top].Count > 0 ? v.Distances[top][0] : 0.0;
                double db = v.Distances[bottom].Count > 0 ? v.Distances[bottom][0] : 0.0;
                if (d > dt) top = k;
                if (d < db) bottom = k;
            }
        }

        /// <summary>Outline of the multiline as closed polylines: one for an open multiline, outer and inner loop for a closed one.</summary>
        public List<LwPolyline> ToLwPolylines()
        {
            List<LwPolyline> result = new List<LwPolyline>();
            int n = vertexes.Count;
            int elements = ElementCount();
            if (n < 2 || elements == 0) return result;
            bool closed = IsClosed && n > 2;
            int top, bottom;
            ExtremeElements(out top, out bottom);
            if (closed || top == bottom)
            {
                result.Add(ElementPolyline(top, closed));
                if (top != bottom) result.Add(ElementPolyline(bottom, true));
                return result;
            }
            List<LwPolylineVertex> pts = new List<LwPolylineVertex>();
            for (int i = 0; i < n; i++) pts.Add(new LwPolylineVertex(ElementPoint(i, top)));
            for (int i = n - 1; i >= 0; i--) pts.Add(new LwPolylineVertex(ElementPoint(i, bottom)));
            LwPolyline pl = GeobHelpers.CopyLook(this, new LwPolyline(pts));
            pl.IsClosed = true;
            pl.Elevation = elevation;
            pl.Normal = Normal;
            result.Add(pl);
            return result;
        }

        private LwPolyline ElementPolyline(int k, bool closed)
        {
            List<LwPolylineVertex> pts = new List<LwPolylineVertex>();
            for (int i = 0; i < vertexes.Count; i++) pts.Add(new LwPolylineVertex(ElementPoint(i, k)));
            LwPolyline pl = GeobHelpers.CopyLook(this, new LwPolyline(pts));
            pl.IsClosed = closed;
            pl.Elevation = elevation;
            pl.Normal = Normal;
            return pl;
        }

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            OcsPlaneMap map = OcsPlaneMap.Create(transformation, translation, Normal, elevation);
            bool conformal = map.IsConformal;
            double s = map.Scale;
            for (int i = 0; i < vertexes.Count; i++)
            {
                MLineVertex v = vertexes[i];
                Vector2 dir = map.ApplyVector(v.Direction);
                dir.Normalize();
                Vector2 miter = map.ApplyVector(v.Miter);
                miter.Normalize();
                List<double>[] distances = new List<double>[v.Distances == null ? 0 : v.Distances.Length];
                for (int k = 0; k < distances.Length; k++)
                {
                    distances[k] = new List<double>();
                    if (v.Distances[k] != null) foreach (double d in v.Distances[k]) distances[k].Add(d * s);
                }
                vertexes[i] = new MLineVertex(map.Apply(v.Location), dir, miter, distances);
            }
            Normal = map.Normal;
            elevation = map.Elevation;
            scale *= s;
            // a non uniform scale changes the angles between segments, so the miters are rebuilt
            if (!conformal) Update();
        }

        public override object Clone()
        {
            MLine entity = new MLine
            {
                style = style,
                scale = scale,
                justification = justification,
                flags = flags,
                elevation = elevation
            };
            foreach (MLineVertex v in vertexes) entity.vertexes.Add((MLineVertex)v.Clone());
            return GeobHelpers.CopyCommon(this, entity);
        }
    }

    /// <summary>Vertex of a multiline (DXF codes 11, 12, 13 and the element parameters 74/41).</summary>
    public partial class MLineVertex : ICloneable
    {
        private readonly List<double>[] distances;

        public MLineVertex(Vector2 location, Vector2 direction, Vector2 miter, List<double>[] distances)
        {
            Location = location;
            Direction = direction;
            Miter = miter;
            this.distances = distances ?? new List<double>[0];
        }

        public Vector2 Location { get; internal set; }

        /// <summary>Direction of the segment that starts at this vertex.</summary>
        public Vector2 Direction { get; internal set; }

        /// <summary>Unit direction along which the element distances are measured.</summary>
        public Vector2 Miter { get; internal set; }

        /// <summary>Per element: the distance along the miter, then the dash parameters.</summary>
        public List<double>[] Distances { get { return distances; } }

        public object Clone()
        {
            List<double>[] copy = new List<double>[distances.Length];
            for (int i = 0; i < distances.Length; i++)
                copy[i] = distances[i] == null ? new List<double>() : new List<double>(distances[i]);
            return new MLineVertex(Location, Direction, Miter, copy);
        }

        public override string ToString() { return Location.ToString(); }
    }
}
