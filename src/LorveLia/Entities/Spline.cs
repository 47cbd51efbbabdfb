using System;
using System.Collections.Generic;

namespace LorveLia.Entities
{
    /// <summary>Spline flags (DXF code 70 of the SPLINE).</summary>
    [Flags]
    public enum SplinetypeFlags
    {
        None = 0,
        Closed = 1,
        Periodic = 2,
        Rational = 4,
        Planar = 8,
        Linear = 16
    }

    /// <summary>
    /// SPLINE entity: a NURBS curve of the given degree over world control points (with weights) and a knot vector, or,
    /// when it has fit points only, a curve through the fit points. A spline built from control points alone gets a
    /// uniform knot vector (clamped when open; closing it appends the first degree control points and makes it periodic).
    /// </summary>
    public partial class Spline : EntityObject
    {
        private readonly List<SplineVertex> controlPoints;
        private readonly List<double> knots;
        private readonly List<Vector3> fitPoints;
        private short degree;
        private SplinetypeFlags flags;
        private bool autoKnots;
        /// <summary>
        /// Number of control points that Wrap appended to the end of the list. It is 0 when nothing
        /// is appended.
        /// </summary>
        private int wrapped;
        private double knotTolerance = 1e-7;
        private double ctrlPointTolerance = 1e-7;
        private double fitTolerance = 1e-10;
        private Vector3 startTangent;
        private Vector3 endTangent;

        public Spline(List<SplineVertex> controlPoints) : this(controlPoints, (short)3) { }

        public Spline(List<SplineVertex> controlPoints, short degree)
            : this(controlPoints, null, degree)
        {
        }

        /// <summary>Spline with the given control points, knots (ControlPoints.Count + degree + 1 values) and degree.</summary>
        public Spline(IEnumerable<SplineVertex> controlPoints, IEnumerable<double> knots, short degree)
            : base(EntityType.Spline, "SPLINE")
        {
            this.controlPoints = controlPoints == null ? new List<SplineVertex>() : new List<SplineVertex>(controlPoints);
            this.knots = knots == null ? new List<double>() : new List<double>(knots);
            fitPoints = new List<Vector3>();
            // A degree below 1 is stored as 1.
            this.degree = degree < 1 ? (short)1 : degree;
            // Knots are generated, and kept in step with Degree and IsClosed, only when no knot
            // list was given.
            autoKnots = knots == null;
            if (autoKnots) BuildKnots();
        }

        /// <summary>Spline through the given fit points (cubic).</summary>
        public Spline(List<Vector3> fitPoints)
            : this((IEnumerable<SplineVertex>)null, null, (short)3)
        {
            if (fitPoints != null) this.fitPoints.AddRange(fitPoints);
            // Fit-point splines have no control points. Turning autoKnots off makes later Closed
            // and Degree changes leave the empty lists alone.
            autoKnots = false;
        }

        public IReadOnlyList<SplineVertex> ControlPoints { get { return controlPoints; } }

        public IReadOnlyList<double> Knots { get { return knots; } }

        public List<Vector3> FitPoints { get { return fitPoints; } }

        public short Degree
        {
            get { return degree; }
            set
            {
                degree = value < 1 ? (short)1 : value;
                // Unwrap removes the copies added for the old degree before Wrap appends copies
                // for the new one. For example, a closed spline with 5 points at degree 3 holds 8
                // points; setting degree 2 gives 5 points, then 7.
                if (autoKnots) { Unwrap(); if (IsClosed) Wrap(); BuildKnots(); }
            }
        }

        public SplinetypeFlags Flags
        {
            get { return flags; }
            set
            {
                flags = value;
                // With automatic knots, ApplyClosed sets or clears Periodic to match Closed,
                // replacing whatever Periodic bit was assigned here.
                ApplyClosed();
            }
        }

        public bool IsClosed
        {
            get { return (flags & SplinetypeFlags.Closed) != 0; }
            set
            {
                if (value) flags |= SplinetypeFlags.Closed;
                else flags &= ~SplinetypeFlags.Closed;
                ApplyClosed();
            }
        }

        public bool IsPeriodic { get { return (flags & SplinetypeFlags.Periodic) != 0; } }

        public double KnotTolerance { get { return knotTolerance; } set { knotTolerance = value; } }

        public double CtrlPointTolerance { get { return ctrlPointTolerance; } set { ctrlPointTolerance = value; } }

        public double FitTolerance { get { return fitTolerance; } set { fitTolerance = value; } }

        /// <summary>Start tangent of a fit-point spline (DXF code 12); zero when not given.</summary>
        public Vector3 StartTangent { get { return startTangent; } set { startTangent = value; } }

        /// <summary>End tangent of a fit-point spline (DXF code 13); zero when not given.</summary>
        public Vector3 EndTangent { get { return endTangent; } set { endTangent = value; } }

        #region knots of a spline built from control points

        private void ApplyClosed()
        {
            if (!autoKnots) return;
            if (IsClosed) Wrap(); else Unwrap();
            BuildKnots();
        }

        private void Wrap()
        {
            // Already wrapped: only the flag is ensured, so a repeated call does not append the
            // copies again.
            if (wrapped > 0) { flags |= SplinetypeFlags.Periodic; return; }
            // With degree or fewer points nothing is appended and Periodic stays clear, so the
            // knots stay clamped.
            if (controlPoints.Count <= degree) return;
            for (int i = 0; i < degree; i++) controlPoints.Add((SplineVertex)controlPoints[i].Clone());
            wrapped = degree;
            flags |= SplinetypeFlags.Periodic;
        }

        private void Unwrap()
        {
            // Only the trailing copies added by Wrap are removed; the caller's points stay.
            if (wrapped > 0 && controlPoints.Count >= wrapped) controlPoints.RemoveRange(controlPoints.Count - wrapped, wrapped);
            wrapped = 0;
            flags &= ~SplinetypeFlags.Periodic;
        }

        private void BuildKnots()
        {
            knots.Clear();
            knots.AddRange(DefaultKnots(controlPoints.Count, EffectiveDegree, wrapped > 0));
        }

        /// <summary>
        /// Capped at Count - 1 and never below 1. For example, 3 control points at degree 3
        /// evaluate at degree 2.
        /// </summary>
        private int EffectiveDegree { get { return Math.Max(1, Math.Min(degree, controlPoints.Count - 1)); } }

        /// <summary>Uniform knots: clamped (p+1 equal end knots) or, for a periodic spline, evenly spaced.</summary>
        private static List<double> DefaultKnots(int n, int p, bool periodic)
        {
            List<double> u = new List<double>();
            if (n < 2) return u;
            if (periodic)
            {
                for (int i = 0; i < n + p + 1; i++) u.Add(i);
                return u;
            }
            for (int i = 0; i <= p; i++) u.Add(0.0);
            for (int i = 1; i < n - p; i++) u.Add(i);
            for (int i = 0; i <= p; i++) u.Add(n - p);
            return u;
        }

        #endregion

        #region evaluation

        /// <summary>
        /// Points of the curve (world coordinates): precision points from the start to the end of the curve, both
        /// included (a closed curve ends where it starts).
        /// </summary>
        public List<Vector3> PolygonalVertexes(int precision)
        {
            int count = EntityGeometry.Clamp(precision, 2);
            List<Vector3> pts = new List<Vector3>(count);
            int n = controlPoints.Count;
            if (n == 0)
            {
                FitCurve(pts, count);
                return pts;
            }
            // A single control point yields one point, whatever the precision.
            if (n == 1) { pts.Add(controlPoints[0].Position); return pts; }

            int p = EffectiveDegree;
            // Stored knots are used only when their count matches n + p + 1; otherwise the uniform
            // defaults are used.
            List<double> u = knots.Count == n + p + 1 ? knots : DefaultKnots(n, p, IsPeriodic && wrapped > 0);
            // The valid domain is [u[p], u[n]]. For example, clamped n = 5 and p = 3 gives [0, 2],
            // and periodic n = 8 and p = 3 gives [3, 8]. A degenerate domain falls back to the
            // whole knot range.
            double t0 = u[p], t1 = u[n];
            if (t1 <= t0) { t0 = u[0]; t1 = u[u.Count - 1]; }
            for (int i = 0; i < count; i++)
                pts.Add(Evaluate(u, p, t0 + (t1 - t0) * i / (count - 1)));
            return pts;
        }

        /// <summary>de Boor evaluation of the rational curve at parameter t.</summary>
        private Vector3 Evaluate(List<double> u, int p, double t)
        {
            int n = controlPoints.Count;
            // knot span: last k in [p, n-1] with u[k] <= t and u[k] < u[k+1]
            int k = p;
            // Picks the last non-empty span starting at or before t. At t = u[n] this is still the
            // final span, so the end point is evaluated inside it.
            for (int i = p; i < n; i++)
                if (u[i] <= t && u[i] < u[i + 1]) k = i;
            double[] x = new double[p + 1], y = new double[p + 1], z = new double[p + 1], w = new double[p + 1];
            for (int j = 0; j <= p; j++)
            {
                SplineVertex v = controlPoints[k - p + j];
                double wt = v.Weight;
                // Points are scaled by their weights (homogeneous form) and divided by the blended
                // weight at the end.
                x[j] = v.Position.X * wt; y[j] = v.Position.Y * wt; z[j] = v.Position.Z * wt; w[j] = wt;
            }
            for (int r = 1; r <= p; r++)
                for (int j = p; j >= r; j--)
                {
                    int i = k - p + j;
                    double den = u[i + p - r + 1] - u[i];
                    // Repeated knots give a zero-length interval; a = 0 avoids dividing by it.
                    double a = den == 0.0 ? 0.0 : (t - u[i]) / den;
                    x[j] = (1 - a) * x[j - 1] + a * x[j];
                    y[j] = (1 - a) * y[j - 1] + a * y[j];
                    z[j] = (1 - a) * z[j - 1] + a * z[j];
                    w[j] = (1 - a) * w[j - 1] + a * w[j];
                }
            // A zero blended weight returns the undivided sum instead of dividing by zero.
            double ww = w[p] == 0.0 ? 1.0 : w[p];
            return new Vector3(x[p] / ww, y[p] / ww, z[p] / ww);
        }

        /// <summary>Curve through the fit points (Catmull-Rom segments, closed when the spline is closed).</summary>
        private void FitCurve(List<Vector3> pts, int count)
        {
            int m = fitPoints.Count;
            if (m == 0) return;
            if (m == 1) { pts.Add(fitPoints[0]); return; }
            bool closed = IsClosed;
            // A closed curve has one more segment, running from the last fit point back to the
            // first.
            int segs = closed ? m : m - 1;
            for (int i = 0; i < count; i++)
            {
                double s = (double)segs * i / (count - 1);
                // Clamping k makes s = segs land on the last segment with t = 1. For example, m =
                // 4 open gives segs = 3, and the last sample uses k = 2.
                int k = Math.Min((int)s, segs - 1);
                double t = s - k;
                Vector3 p1 = FitAt(k, closed), p2 = FitAt(k + 1, closed);
                // At an open start, the missing neighbour is the start point minus the tangent, or
                // the reflection 2*p1 - p2 when no tangent is given.
                Vector3 p0 = (k == 0 && !closed) ? (startTangent.Modulus() > 0 ? p1 - startTangent : p1 * 2.0 - p2) : FitAt(k - 1, closed);
                Vector3 p3 = (k + 1 == m - 1 && !closed) ? (endTangent.Modulus() > 0 ? p2 + endTangent : p2 * 2.0 - p1) : FitAt(k + 2, closed);
                double t2 = t * t, t3 = t2 * t;
                pts.Add((p1 * 2.0 + (p2 - p0) * t + (p0 * 2.0 - p1 * 5.0 + p2 * 4.0 - p3) * t2 + (p1 * 3.0 - p0 - p2 * 3.0 + p3) * t3) * 0.5);
            }
        }

        private Vector3 FitAt(int i, bool closed)
        {
            int m = fitPoints.Count;
            // Wraps negative indexes too: -1 maps to m - 1.
            if (closed) return fitPoints[((i % m) + m) % m];
            return fitPoints[Math.Max(0, Math.Min(m - 1, i))];
        }

        #endregion

        /// <summary>3D polyline through PolygonalVertexes; closed (without repeating the first point) for a closed spline.</summary>
        public Polyline ToPolyline(int precision)
        {
            List<Vector3> pts = PolygonalVertexes(precision);
            bool closed = IsClosed;
            // When the first and last samples coincide, the last one is dropped and the polyline
            // is closed, so the start point is not repeated.
            if (pts.Count > 2 && Vector3.Distance(pts[0], pts[pts.Count - 1]) < 1e-9)
            {
                pts.RemoveAt(pts.Count - 1);
                closed = true;
            }
            Polyline pl = new Polyline();
            foreach (Vector3 p in pts)
                pl.Vertexes.Add(new PolylineVertex(p) { Flags = VertexTypeFlags.Polyline3dVertex });
            pl.Flags = PolylineTypeFlags.Polyline3D;
            pl.IsClosed = closed;
            EntityGeometry.CopyCommon(this, pl, false);
            return pl;
        }

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            foreach (SplineVertex v in controlPoints)
                v.Position = transformation * v.Position + translation;
            for (int i = 0; i < fitPoints.Count; i++)
                fitPoints[i] = transformation * fitPoints[i] + translation;
            // Tangents are directions, so they take no translation. Zero tangents stay zero, still
            // meaning "not given".
            if (startTangent.Modulus() > 0) startTangent = transformation * startTangent;
            if (endTangent.Modulus() > 0) endTangent = transformation * endTangent;
            Normal = EntityGeometry.MapDirection(transformation, Normal);
        }

        public override object Clone()
        {
            List<SplineVertex> cps = new List<SplineVertex>(controlPoints.Count);
            foreach (SplineVertex v in controlPoints) cps.Add((SplineVertex)v.Clone());
            // Passing the knot list makes the constructor skip knot generation. The cloned points
            // already include any wrapped copies.
            Spline e = new Spline(cps, knots, degree)
            {
                KnotTolerance = knotTolerance,
                CtrlPointTolerance = ctrlPointTolerance,
                FitTolerance = fitTolerance,
                StartTangent = startTangent,
                EndTangent = endTangent
            };
            e.fitPoints.AddRange(fitPoints);
            // The fields are set directly because the Flags setter would run ApplyClosed and wrap
            // the copied points a second time.
            e.flags = flags;
            e.autoKnots = autoKnots;
            e.wrapped = wrapped;
            EntityGeometry.CopyCommon(this, e, true);
            return e;
        }
    }
}
