using System;
using System.Collections.Generic;
using ELine = LorveLia.Entities.Line;
using EArc = LorveLia.Entities.Arc;
using EEllipse = LorveLia.Entities.Ellipse;
using ESpline = LorveLia.Entities.Spline;
using EPolyline = LorveLia.Entities.Polyline;

namespace LorveLia.Entities
{
    /// <summary>Boundary path type flags (DXF code 92).</summary>
    [Flags]
    public enum HatchBoundaryPathTypeFlags
    {
        Default = 0,
        External = 1,
        Polyline = 2,
        Derived = 4,
        Textbox = 8,
        Outermost = 16,
        NotClosed = 32,
        SelfIntersecting = 64,
        TextIsland = 128,
        Duplicate = 256
    }

    /// <summary>
    /// One loop of a hatch boundary: its edges in the hatch's object coordinate system (2D) and,
    /// for an associative hatch, the drawing entities it was made from.
    /// </summary>
    public partial class HatchBoundaryPath : ICloneable
    {
        private readonly List<Edge> edges = new List<Edge>();
        private readonly List<EntityObject> entities = new List<EntityObject>();

        /// <summary>Builds the edges from lines, arcs, circles, ellipses, (lightweight) polylines and splines.</summary>
        public HatchBoundaryPath(IEnumerable<EntityObject> edges)
        {
            // The path starts as External; AddEdgesOf may add the Polyline flag.
            PathType = HatchBoundaryPathTypeFlags.External;
            if (edges == null) return;
            List<EntityObject> list = new List<EntityObject>();
            // Nulls are dropped first so `alone` counts only real entities. A single polyline
            // becomes one polyline edge and sets the Polyline flag. Among several entities,
            // polylines are exploded into line and arc edges.
            foreach (EntityObject e in edges) if (e != null) list.Add(e);
            foreach (EntityObject e in list)
            {
                // The entity is linked even when its type adds no edge.
                entities.Add(e);
                AddEdgesOf(e, list.Count == 1);
            }
        }

        /// <summary>Path made of the given edges (the reader and the transformations use it).</summary>
        public HatchBoundaryPath(IEnumerable<Edge> edges, HatchBoundaryPathTypeFlags pathType)
        {
            PathType = pathType;
            if (edges != null) foreach (Edge e in edges) if (e != null) this.edges.Add(e);
        }

        public IReadOnlyList<Edge> Edges { get { return edges; } }

        /// <summary>Entities linked to the path (associative hatches only).</summary>
        public IReadOnlyList<EntityObject> Entities { get { return entities; } }

        public HatchBoundaryPathTypeFlags PathType { get; set; }

        internal void AddEdge(Edge edge) { if (edge != null) edges.Add(edge); }

        /// <summary>Links a source entity (the reader uses it for DXF code 330 of associative hatches).</summary>
        internal void AddContour(EntityObject entity) { if (entity != null && !entities.Contains(entity)) entities.Add(entity); }

        internal void ClearContour() { entities.Clear(); }

        private void AddEdgesOf(EntityObject entity, bool alone)
        {
            switch (entity.Type)
            {
                case EntityType.Line:
                    ELine line = (ELine)entity;
                    edges.Add(new Line(line.StartPoint.ToVector2(), line.EndPoint.ToVector2()));
                    break;
                case EntityType.Arc:
                    EArc arc = (EArc)entity;
                    edges.Add(new Arc(arc.Center.ToVector2(), arc.Radius, arc.StartAngle, arc.EndAngle, true));
                    break;
                case EntityType.Circle:
                    Circle circle = (Circle)entity;
                    edges.Add(new Arc(circle.Center.ToVector2(), circle.Radius, 0.0, 360.0, true));
                    break;
                case EntityType.Ellipse:
                    EEllipse ellipse = (EEllipse)entity;
                    double rot = ellipse.Rotation * MathHelper.DegToRad;
                    // This is the major-axis end relative to the centre: half the major length
                    // along the rotation. MajorAxis 4 with Rotation 90 gives (0, 2).
                    Vector2 axis = new Vector2(Math.Cos(rot), Math.Sin(rot)) * (ellipse.MajorAxis / 2.0);
                    double start = 0.0, end = 360.0;
                    if (!ellipse.IsFullEllipse)
                    {
                        // Entity ellipse angles are in radians; edge parameters are in degrees.
                        start = MathHelper.NormalizeAngle(ellipse.StartAngle * MathHelper.RadToDeg);
                        end = MathHelper.NormalizeAngle(ellipse.EndAngle * MathHelper.RadToDeg);
                    }
                    edges.Add(new Ellipse(ellipse.Center.ToVector2(), axis, ellipse.Ratio, start, end, true));
                    break;
                case EntityType.LightWeightPolyline:
                    LwPolyline lw = (LwPolyline)entity;
                    if (alone)
                    {
                        List<Vector3> v = new List<Vector3>();
                        // The bulge rides in Z, which is where the polyline edge stores it.
                        foreach (LwPolylineVertex x in lw.Vertexes) v.Add(new Vector3(x.Position.X, x.Position.Y, x.Bulge));
                        edges.Add(new Polyline(v.ToArray(), lw.IsClosed));
                        PathType |= HatchBoundaryPathTypeFlags.Polyline;
                    }
                    else
                        foreach (EntityObject piece in lw.Explode()) AddEdgesOf(piece, false);
                    break;
                case EntityType.Polyline:
                    EPolyline pl = (EPolyline)entity;
                    if (alone)
                    {
                        List<Vector3> v = new List<Vector3>();
                        foreach (PolylineVertex x in pl.Vertexes) v.Add(new Vector3(x.Position.X, x.Position.Y, x.Bulge));
                        edges.Add(new Polyline(v.ToArray(), pl.IsClosed));
                        PathType |= HatchBoundaryPathTypeFlags.Polyline;
                    }
                    else
                        foreach (EntityObject piece in pl.Explode()) AddEdgesOf(piece, false);
                    break;
                case EntityType.Spline:
                    ESpline spline = (ESpline)entity;
                    // A spline with no more control points than its degree cannot form the edge.
                    // It is approximated by line pieces instead, eight per fit point and never
                    // fewer than two points.
                    if (spline.ControlPoints.Count > spline.Degree)
                        edges.Add(new Spline(spline));
                    else
                    {
                        List<Vector3> pts = spline.PolygonalVertexes(Math.Max(2, spline.FitPoints.Count * 8));
                        for (int i = 1; i < pts.Count; i++)
                            edges.Add(new Line(pts[i - 1].ToVector2(), pts[i].ToVector2()));
                    }
                    break;
            }
        }

        /// <summary>The path with every edge moved by a map of the hatch plane.</summary>
        internal void TransformBy(OcsPlaneMap map)
        {
            // Edges are replaced, not mutated, since an arc may become an ellipse.
            for (int i = 0; i < edges.Count; i++) edges[i] = edges[i].Transform(map);
        }

        /// <summary>Copy of the edges; linked entities stay with the original.</summary>
        public object Clone()
        {
            // The cast selects the edge constructor; a null list gives an empty path.
            HatchBoundaryPath copy = new HatchBoundaryPath((IEnumerable<Edge>)null, PathType);
            foreach (Edge e in edges) copy.edges.Add((Edge)e.Clone());
            return copy;
        }

        #region edges

        /// <summary>Edge type (DXF code 72; 0 stands for a polyline path).</summary>
        public enum EdgeType
        {
            /// <summary>
            /// Type 0 marks a polyline path rather than an edge.
            /// </summary>
            Polyline = 0,
            Line = 1,
            Arc = 2,
            Ellipse = 3,
            Spline = 4
        }

        /// <summary>Base of the boundary edges.</summary>
        public abstract partial class Edge : ICloneable
        {
            public readonly EdgeType Type;

            protected Edge(EdgeType type) { Type = type; }

            /// <summary>The edge as a drawing entity in the hatch's object coordinate system.</summary>
            public abstract EntityObject ConvertTo();

            public abstract object Clone();

            /// <summary>The edge moved by a map of the hatch plane (an arc may become an ellipse).</summary>
            internal abstract Edge Transform(OcsPlaneMap map);
        }

        /// <summary>Polyline path: vertexes with the bulge in Z (DXF codes 72, 73, 93, 10, 20, 42).</summary>
        public partial class Polyline : Edge
        {
            public Vector3[] Vertexes;
            public bool IsClosed;

            public Polyline() : this(new Vector3[0], true) { }

            public Polyline(Vector3[] vertexes, bool isClosed) : base(EdgeType.Polyline)
            {
                Vertexes = vertexes ?? new Vector3[0];
                IsClosed = isClosed;
            }

            public override EntityObject ConvertTo()
            {
                List<LwPolylineVertex> v = new List<LwPolylineVertex>();
                foreach (Vector3 p in Vertexes) v.Add(new LwPolylineVertex(p.X, p.Y, p.Z));
                return new LwPolyline(v, IsClosed);
            }

            public override object Clone() { return new Polyline((Vector3[])Vertexes.Clone(), IsClosed); }

            internal override Edge Transform(OcsPlaneMap map)
            {
                List<Vector3> result = new List<Vector3>();
                bool conformal = map.IsConformal;
                int n = Vertexes.Length;
                for (int i = 0; i < n; i++)
                {
                    Vector3 v = Vertexes[i];
                    bool last = i == n - 1;
                    // A conformal map keeps circles circular, so the bulge is kept. Otherwise
                    // straight segments map point by point, and so does the last vertex of an open
                    // polyline, which starts no segment.
                    if (conformal || MathHelper.IsZero(v.Z) || (last && !IsClosed))
                    {
                        Vector2 p = map.Apply(new Vector2(v.X, v.Y));
                        // Non-conformal results carry bulge 0, so every segment is straight.
                        result.Add(new Vector3(p.X, p.Y, conformal ? v.Z : 0.0));
                        continue;
                    }
                    // an arc segment stops being circular: it is replaced by short straight pieces
                    Vector3 next = Vertexes[(i + 1) % n];
                    foreach (Vector2 q in GeobHelpers.BulgePoints(new Vector2(v.X, v.Y), new Vector2(next.X, next.Y), v.Z, 16))
                    {
                        Vector2 p = map.Apply(q);
                        result.Add(new Vector3(p.X, p.Y, 0.0));
                    }
                }
                return new Polyline(result.ToArray(), IsClosed);
            }
        }

        /// <summary>Line edge (DXF codes 10/20, 11/21).</summary>
        public partial class Line : Edge
        {
            public Vector2 Start;
            public Vector2 End;

            public Line() : this(Vector2.Zero, Vector2.Zero) { }

            public Line(Vector2 start, Vector2 end) : base(EdgeType.Line)
            {
                Start = start;
                End = end;
            }

            public override EntityObject ConvertTo() { return new ELine(Start, End); }

            public override object Clone() { return new Line(Start, End); }

            internal override Edge Transform(OcsPlaneMap map) { return new Line(map.Apply(Start), map.Apply(End)); }
        }

        /// <summary>
        /// Circular arc edge (DXF codes 10/20, 40, 50, 51, 73), angles in degrees. A clockwise arc stores
        /// its angles mirrored (360 - angle), as the DXF format does.
        /// </summary>
        public partial class Arc : Edge
        {
            public Vector2 Center;
            public double Radius;
            public double StartAngle;
            public double EndAngle;
            public bool IsCounterclockwise;

            public Arc() : this(Vector2.Zero, 1.0, 0.0, 360.0, true) { }

            public Arc(Vector2 center, double radius, double startAngle, double endAngle, bool isCounterclockwise) : base(EdgeType.Arc)
            {
                Center = center;
                Radius = radius;
                StartAngle = startAngle;
                EndAngle = endAngle;
                IsCounterclockwise = isCounterclockwise;
            }

            internal bool IsFull { get { return IsFullSpan(StartAngle, EndAngle); } }

            /// <summary>Counterclockwise start and end angles of the arc's points.</summary>
            internal void TrueAngles(out double start, out double end)
            {
                // Clockwise angles are stored mirrored. A clockwise arc with Start 30 and End 90
                // covers the points from 270 to 330 counterclockwise.
                if (IsCounterclockwise) { start = StartAngle; end = EndAngle; }
                else { start = 360.0 - EndAngle; end = 360.0 - StartAngle; }
            }

            public override EntityObject ConvertTo()
            {
                if (IsFull) return new EArc(Center, Radius, 0.0, 360.0);
                double s, e;
                TrueAngles(out s, out e);
                return new EArc(Center, Radius, s, e);
            }

            public override object Clone() { return new Arc(Center, Radius, StartAngle, EndAngle, IsCounterclockwise); }

            internal override Edge Transform(OcsPlaneMap map)
            {
                Vector2 c = map.Apply(Center);
                if (map.IsConformal)
                {
                    double rot = map.Rotation * MathHelper.RadToDeg;
                    if (IsFull) return new Arc(c, Radius * map.Scale, StartAngle, EndAngle, IsCounterclockwise);
                    // Stored clockwise angles are mirrored, so the rotation is subtracted from
                    // them instead of added. A full circle keeps its angles.
                    double sign = IsCounterclockwise ? 1.0 : -1.0;
                    return new Arc(c, Radius * map.Scale, MathHelper.NormalizeAngle(StartAngle + sign * rot),
                        MathHelper.NormalizeAngle(EndAngle + sign * rot), IsCounterclockwise);
                }
                // Under a non-conformal map the circle is treated as an ellipse of ratio 1 with
                // its major axis along X, whose parameters equal the arc's angles.
                Ellipse asEllipse = new Ellipse(Center, new Vector2(Radius, 0.0), 1.0, StartAngle, EndAngle, IsCounterclockwise);
                return asEllipse.Transform(map);
            }
        }

        /// <summary>
        /// Elliptic arc edge (DXF codes 10/20, 11/21 major axis end relative to the center, 40 minor
        /// ratio, 50/51 start and end parameters in degrees, 73 counterclockwise).
        /// </summary>
        public partial class Ellipse : Edge
        {
            public Vector2 Center;
            public Vector2 EndMajorAxis;
            public double MinorRatio;
            public double StartAngle;
            public double EndAngle;
            public bool IsCounterclockwise;

            public Ellipse() : this(Vector2.Zero, Vector2.UnitX, 1.0, 0.0, 360.0, true) { }

            public Ellipse(Vector2 center, Vector2 endMajorAxis, double minorRatio, double startAngle, double endAngle, bool isCounterclockwise)
                : base(EdgeType.Ellipse)
            {
                Center = center;
                EndMajorAxis = endMajorAxis;
                MinorRatio = minorRatio;
                StartAngle = startAngle;
                EndAngle = endAngle;
                IsCounterclockwise = isCounterclockwise;
            }

            internal bool IsFull { get { return IsFullSpan(StartAngle, EndAngle); } }

            public override EntityObject ConvertTo()
            {
                double major = EndMajorAxis.Modulus();
                EEllipse e = new EEllipse(Center, 2.0 * major, 2.0 * major * MinorRatio)
                {
                    Rotation = Math.Atan2(EndMajorAxis.Y, EndMajorAxis.X) * MathHelper.RadToDeg
                };
                if (IsFull)
                {
                    e.StartAngle = 0.0;
                    e.EndAngle = MathHelper.TwoPI;
                }
                else
                {
                    // Clockwise parameters are stored mirrored, while the entity takes
                    // counterclockwise radians.
                    double s = IsCounterclockwise ? StartAngle : 360.0 - EndAngle;
                    double t = IsCounterclockwise ? EndAngle : 360.0 - StartAngle;
                    e.StartAngle = MathHelper.NormalizeAngle(s) * MathHelper.DegToRad;
                    e.EndAngle = MathHelper.NormalizeAngle(t) * MathHelper.DegToRad;
                }
                return e;
            }

            public override object Clone() { return new Ellipse(Center, EndMajorAxis, MinorRatio, StartAngle, EndAngle, IsCounterclockwise); }

            internal override Edge Transform(OcsPlaneMap map)
            {
                // u and v are the images of the major semi-axis and of the minor one
                // (perpendicular, scaled by the ratio). They need not stay perpendicular after the
                // map, so the new principal axes are found from them.
                Vector2 u = map.ApplyVector(EndMajorAxis);
                Vector2 v = map.ApplyVector(Vector2.Perpendicular(EndMajorAxis) * MinorRatio);
                Vector2 major;
                double ratio, t0;
                bool same;
                GeobHelpers.EllipseAxes(u, v, out major, out ratio, out t0, out same);
                Vector2 c = map.Apply(Center);
                if (IsFull) return new Ellipse(c, major, ratio, 0.0, 360.0, IsCounterclockwise);
                // counterclockwise parameter range of the points, then shifted to the new axes
                double s = IsCounterclockwise ? StartAngle : 360.0 - EndAngle;
                double e = IsCounterclockwise ? EndAngle : 360.0 - StartAngle;
                // t0 is the parameter offset from the old axes to the new, in radians.
                double d0 = t0 * MathHelper.RadToDeg;
                double ns, ne;
                bool ccw = IsCounterclockwise;
                if (same) { ns = s - d0; ne = e - d0; }
                else { ns = d0 - e; ne = d0 - s; ccw = !ccw; }
                ns = MathHelper.NormalizeAngle(ns);
                ne = MathHelper.NormalizeAngle(ne);
                if (ccw) return new Ellipse(c, major, ratio, ns, ne, true);
                // A clockwise result is stored mirrored, as the arc edge does.
                return new Ellipse(c, major, ratio, MathHelper.NormalizeAngle(360.0 - ne), MathHelper.NormalizeAngle(360.0 - ns), false);
            }
        }

        /// <summary>
        /// Spline edge (DXF codes 94 degree, 73 rational, 74 periodic, 40 knots, 10/20 control points,
        /// 42 weights, 11/21 fit points, 12/22 and 13/23 tangents). Control points keep the weight in Z.
        /// </summary>
        public partial class Spline : Edge
        {
            public short Degree;
            public bool IsRational;
            public bool IsPeriodic;
            public double[] Knots;
            public Vector3[] ControlPoints;
            public Vector2[] FitPoints;
            public Vector2 StartTangent;
            public Vector2 EndTangent;

            public Spline() : this(3, new double[0], new Vector3[0], false) { }

            public Spline(short degree, double[] knots, Vector3[] controlPoints, bool isPeriodic) : base(EdgeType.Spline)
            {
                Degree = degree;
                Knots = knots ?? new double[0];
                ControlPoints = controlPoints ?? new Vector3[0];
                IsPeriodic = isPeriodic;
                FitPoints = new Vector2[0];
                // Any weight (Z) other than 1 makes the spline rational.
                foreach (Vector3 p in ControlPoints) if (!MathHelper.IsEqual(p.Z, 1.0)) IsRational = true;
            }

            internal Spline(ESpline spline) : base(EdgeType.Spline)
            {
                Degree = spline.Degree;
                IsPeriodic = spline.IsPeriodic;
                Knots = new double[spline.Knots.Count];
                for (int i = 0; i < Knots.Length; i++) Knots[i] = spline.Knots[i];
                ControlPoints = new Vector3[spline.ControlPoints.Count];
                for (int i = 0; i < ControlPoints.Length; i++)
                {
                    SplineVertex v = spline.ControlPoints[i];
                    ControlPoints[i] = new Vector3(v.Position.X, v.Position.Y, v.Weight);
                    if (!MathHelper.IsEqual(v.Weight, 1.0)) IsRational = true;
                }
                FitPoints = new Vector2[spline.FitPoints.Count];
                for (int i = 0; i < FitPoints.Length; i++) FitPoints[i] = spline.FitPoints[i].ToVector2();
                StartTangent = spline.StartTangent.ToVector2();
                EndTangent = spline.EndTangent.ToVector2();
            }

            public override EntityObject ConvertTo()
            {
                List<SplineVertex> cps = new List<SplineVertex>();
                // Weights are kept only when positive; others become 1.
                foreach (Vector3 p in ControlPoints) cps.Add(new SplineVertex(new Vector3(p.X, p.Y, 0.0), p.Z > 0 ? p.Z : 1.0));
                ESpline s = new ESpline(cps, Knots, Degree);
                SplinetypeFlags flags = SplinetypeFlags.Planar;
                // A periodic spline is flagged closed as well, and the edge is always planar.
                if (IsPeriodic) flags |= SplinetypeFlags.Periodic | SplinetypeFlags.Closed;
                if (IsRational) flags |= SplinetypeFlags.Rational;
                s.Flags = flags;
                return s;
            }

            public override object Clone()
            {
                return new Spline(Degree, (double[])Knots.Clone(), (Vector3[])ControlPoints.Clone(), IsPeriodic)
                {
                    IsRational = IsRational,
                    FitPoints = (Vector2[])FitPoints.Clone(),
                    StartTangent = StartTangent,
                    EndTangent = EndTangent
                };
            }

            internal override Edge Transform(OcsPlaneMap map)
            {
                Vector3[] cps = new Vector3[ControlPoints.Length];
                for (int i = 0; i < cps.Length; i++)
                {
                    // Only X and Y are mapped; Z holds the weight and stays. Knots are kept
                    // because an affine map of the control points maps the whole curve.
                    Vector2 p = map.Apply(new Vector2(ControlPoints[i].X, ControlPoints[i].Y));
                    cps[i] = new Vector3(p.X, p.Y, ControlPoints[i].Z);
                }
                Vector2[] fit = new Vector2[FitPoints.Length];
                for (int i = 0; i < fit.Length; i++) fit[i] = map.Apply(FitPoints[i]);
                return new Spline(Degree, (double[])Knots.Clone(), cps, IsPeriodic)
                {
                    IsRational = IsRational,
                    FitPoints = fit,
                    StartTangent = map.ApplyVector(StartTangent),
                    EndTangent = map.ApplyVector(EndTangent)
                };
            }
        }

        private static bool IsFullSpan(double start, double end)
        {
            // A difference of zero or 360 degrees (within 1e-9) counts as full, so 0..360 and
            // 90..90 are both full.
            double d = Math.Abs(end - start);
            return MathHelper.IsZero(d, 1e-9) || MathHelper.IsEqual(d, 360.0, 1e-9);
        }

        #endregion
    }
}
