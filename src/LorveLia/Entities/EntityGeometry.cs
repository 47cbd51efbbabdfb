using System;
using System.Collections.Generic;

namespace LorveLia.Entities
{
    /// <summary>Geometry helpers shared by the curve entities (OCS mapping, transforms, bulges, chaining).</summary>
    internal static partial class EntityGeometry
    {
        internal const double Tol = 1e-9;

        /// <summary>Copies the common EntityObject properties; XData entries are cloned when asked.</summary>
        internal static void CopyCommon(EntityObject from, EntityObject to, bool withXData)
        {
            to.Layer = from.Layer;
            to.Linetype = from.Linetype;
            // Colour and transparency are cloned so the copy does not share those instances; layer
            // and linetype are shared.
            to.Color = (AciColor)from.Color.Clone();
            to.Lineweight = from.Lineweight;
            to.Transparency = (Transparency)from.Transparency.Clone();
            to.LinetypeScale = from.LinetypeScale;
            to.Normal = from.Normal;
            to.IsVisible = from.IsVisible;
            if (!withXData) return;
            foreach (XData data in from.XData.Values)
                to.XData.Add((XData)data.Clone());
        }

        /// <summary>Angle in degrees brought into [0, 360).</summary>
        internal static double NormalizeDeg(double angle) { return MathHelper.NormalizeAngle(angle); }

        /// <summary>Angle in radians brought into [0, 2PI).</summary>
        internal static double NormalizeRad(double angle)
        {
            // % on NaN or infinity yields NaN, so these are returned unchanged.
            if (double.IsNaN(angle) || double.IsInfinity(angle)) return angle;
            double a = angle % MathHelper.TwoPI;
            if (a < 0) a += MathHelper.TwoPI;
            // Rounding can leave a value just under 2PI (a tiny negative plus 2PI). It is snapped
            // to 0 so the result stays below 2PI.
            if (a >= MathHelper.TwoPI - 1e-14) a = 0.0;
            return a;
        }

        /// <summary>Counter-clockwise sweep in degrees from start to end, in (0, 360]; equal angles give 360.</summary>
        internal static double SweepDeg(double start, double end)
        {
            double s = NormalizeDeg(end) - NormalizeDeg(start);
            // Equal angles count as a full turn; start 350 and end 10 give 20.
            if (s <= 1e-12) s += 360.0;
            return s;
        }

        internal static Vector3 OcsToWcs(Vector3 p, Vector3 normal)
        {
            return MathHelper.Transform(p, normal, CoordinateSystem.Object, CoordinateSystem.World);
        }

        internal static Vector3 WcsToOcs(Vector3 p, Vector3 normal)
        {
            return MathHelper.Transform(p, normal, CoordinateSystem.World, CoordinateSystem.Object);
        }

        /// <summary>
        /// A transformation applied to a planar (OCS) entity. The plane's axes are mapped by the matrix; the new normal
        /// keeps the side of M*normal, and Mirrored tells that the curve direction is reversed in the new OCS.
        /// </summary>
        internal struct PlanarMap
        {
            public Matrix M;
            public Vector3 T;
            public Vector3 OldNormal;
            public Vector3 NewNormal;
            public bool Mirrored;
            public double Scale; // square root of the area factor of the plane

            public Vector3 Point(Vector3 ocs)
            {
                Vector3 w = M * OcsToWcs(ocs, OldNormal) + T;
                return WcsToOcs(w, NewNormal);
            }

            /// <summary>Maps a vector (no translation) given in the old OCS to the new OCS.</summary>
            public Vector3 Vector(Vector3 ocs)
            {
                return WcsToOcs(M * OcsToWcs(ocs, OldNormal), NewNormal);
            }
        }

        internal static PlanarMap Planar(Matrix m, Vector3 t, Vector3 normal)
        {
            PlanarMap map = new PlanarMap { M = m, T = t, OldNormal = normal, NewNormal = normal, Scale = 1.0 };
            // The first two columns are taken as the OCS X and Y axes in world coordinates.
            Matrix axes = MathHelper.ArbitraryAxis(normal);
            Vector3 ox = m * new Vector3(axes.M11, axes.M21, axes.M31);
            Vector3 oy = m * new Vector3(axes.M12, axes.M22, axes.M32);
            // The length of the cross product of the mapped unit axes is the factor by which areas
            // in the plane grow. Scale is its square root: a uniform scale by 2 gives area 4 and
            // Scale 2.
            Vector3 c = Vector3.CrossProduct(ox, oy);
            double area = c.Modulus();
            // The plane collapsed to a line or a point. Scale becomes 0, and the normal follows
            // M*normal when that is non-zero, otherwise it stays.
            if (area < 1e-15)
            {
                Vector3 n = m * normal;
                if (n.Modulus() > 1e-15) { n.Normalize(); map.NewNormal = n; }
                map.Scale = 0.0;
                return map;
            }
            c = c / area;
            map.Scale = Math.Sqrt(area);
            // With a negative determinant the cross product of the mapped axes points against
            // M*normal, so it is flipped back and the curve is marked as reversed. Example: for M
            // = diag(-1, 1, 1) and normal +Z, ox = -X and oy = +Y, so the cross product is -Z and
            // is flipped to +Z.
            if (m.Determinant() < 0)
            {
                c = -c;
                map.Mirrored = true;
            }
            map.NewNormal = c;
            return map;
        }

        /// <summary>Maps a normal vector (or direction) by the matrix, normalized; a degenerate result keeps the input.</summary>
        internal static Vector3 MapDirection(Matrix m, Vector3 v)
        {
            Vector3 r = m * v;
            if (r.Modulus() < 1e-15) return v;
            r.Normalize();
            return r;
        }

        /// <summary>Included angle in radians of a bulge (signed).</summary>
        internal static double BulgeAngle(double bulge)
        {
            // A bulge is the tangent of a quarter of the included angle: bulge 1 is a half circle
            // (PI), and -1 is the same arc clockwise.
            return 4.0 * Math.Atan(bulge);
        }

        /// <summary>Length of a segment from u to v with the given bulge.</summary>
        internal static double SegmentLength(Vector2 u, Vector2 v, double bulge)
        {
            double chord = Vector2.Distance(u, v);
            if (Math.Abs(bulge) < 1e-12 || chord < 1e-15) return chord;
            double theta = Math.Abs(BulgeAngle(bulge));
            // Arc length is r*theta with r = chord / (2 sin(theta/2)). Chord 2 with bulge 1 gives
            // r = 1 and length PI.
            return chord * theta / (2.0 * Math.Sin(theta / 2.0));
        }

        /// <summary>Signed area between the chord u-v and its arc (positive for a positive bulge).</summary>
        internal static double SegmentArea(Vector2 u, Vector2 v, double bulge)
        {
            double chord = Vector2.Distance(u, v);
            if (Math.Abs(bulge) < 1e-12 || chord < 1e-15) return 0.0;
            double theta = Math.Abs(BulgeAngle(bulge));
            double r = chord / (2.0 * Math.Sin(theta / 2.0));
            // Circular segment area is r^2/2 (theta - sin theta). Chord 2 with bulge 1 gives PI/2.
            return Math.Sign(bulge) * 0.5 * r * r * (theta - Math.Sin(theta));
        }

        /// <summary>Area of a closed outline made of vertices with bulges (absolute value).</summary>
        internal static double OutlineArea(IList<Vector2> pts, IList<double> bulges)
        {
            int n = pts.Count;
            if (n < 2) return 0.0;
            double a = 0.0;
            for (int i = 0; i < n; i++)
            {
                Vector2 p = pts[i], q = pts[(i + 1) % n];
                // This adds the shoelace term plus the arc segment of each edge. The last edge
                // closes from pts[n-1] to pts[0] with bulges[n-1], so bulges needs n entries. The
                // absolute value makes either winding give the same area.
                a += (p.X * q.Y - q.X * p.Y) * 0.5;
                a += SegmentArea(p, q, bulges[i]);
            }
            return Math.Abs(a);
        }

        /// <summary>Centre, radius and angles (degrees, counter-clockwise from start to end) of a bulged segment.</summary>
        internal static void BulgeArc(Vector2 u, Vector2 v, double bulge, out Vector2 center, out double radius, out double startAngle, out double endAngle)
        {
            double theta = BulgeAngle(bulge);
            double chord = Vector2.Distance(u, v);
            radius = chord / (2.0 * Math.Sin(Math.Abs(theta) / 2.0));
            Vector2 mid = Vector2.MidPoint(u, v);
            Vector2 dir = (v - u) / chord;
            // distance from chord midpoint to the centre, positive to the left of u->v
            double h = chord / 2.0 / Math.Tan(theta / 2.0);
            center = mid + new Vector2(-dir.Y, dir.X) * h;
            double a1 = Vector2.Angle(u - center) * MathHelper.RadToDeg;
            double a2 = Vector2.Angle(v - center) * MathHelper.RadToDeg;
            // Start and end are swapped for a negative bulge so the range always runs
            // counterclockwise.
            if (bulge > 0) { startAngle = a1; endAngle = a2; }
            else { startAngle = a2; endAngle = a1; }
        }

        /// <summary>Points of a bulged segment from u (included) to v (excluded), split in the given number of parts.</summary>
        internal static void AddBulgePoints(List<Vector2> result, Vector2 u, Vector2 v, double bulge, int parts)
        {
            result.Add(u);
            // v is left out so consecutive segments share no point. A straight segment, or fewer
            // than two parts, adds only u.
            if (Math.Abs(bulge) < 1e-12 || parts < 2 || Vector2.Distance(u, v) < 1e-15) return;
            BulgeArc(u, v, bulge, out Vector2 c, out double r, out double sa, out double ea);
            double theta = BulgeAngle(bulge);
            double a0 = Vector2.Angle(u - c);
            for (int k = 1; k < parts; k++)
            {
                // Stepping by the signed angle from u's own angle follows a clockwise arc
                // clockwise.
                double a = a0 + theta * k / parts;
                result.Add(new Vector2(c.X + r * Math.Cos(a), c.Y + r * Math.Sin(a)));
            }
        }

        /// <summary>Bulge that an arc of the given sweep (degrees) has.</summary>
        internal static double BulgeFromSweep(double sweepDeg)
        {
            return Math.Tan(sweepDeg * MathHelper.DegToRad / 4.0);
        }

        /// <summary>Number of points used for a curve of the given precision (at least 2).</summary>
        internal static int Clamp(int precision, int min)
        {
            return precision < min ? min : precision;
        }

        #region chaining entities into one outline

        /// <summary>A run of vertices: Bulges[i] belongs to the segment Points[i] -> Points[i+1].</summary>
        internal sealed class Path
        {
            public readonly List<Vector2> Points = new List<Vector2>();
            public readonly List<double> Bulges = new List<double>();
            public double Z;

            public void Add(Vector2 p, double bulge) { Points.Add(p); Bulges.Add(bulge); }
            public Vector2 Start { get { return Points[0]; } }
            public Vector2 End { get { return Points[Points.Count - 1]; } }

            public void Reverse()
            {
                int n = Points.Count;
                List<double> b = new List<double>(n);
                // Each segment keeps its bulge with the sign flipped and moves to its mirrored
                // index. The last slot starts no segment and gets 0. Example: A,B,C with b0,b1,0
                // becomes C,B,A with -b1,-b0,0.
                for (int i = n - 2; i >= 0; i--) b.Add(-Bulges[i]);
                b.Add(0.0);
                Points.Reverse();
                Bulges.Clear();
                Bulges.AddRange(b);
            }
        }

        /// <summary>Outline of one entity as a path in world XY (planar entities are mapped from their OCS).</summary>
        internal static Path ToPath(EntityObject e, int precision)
        {
            Path p = new Path();
            int prec = Clamp(precision, 2);
            switch (e.Type)
            {
                case EntityType.Line:
                    {
                        Line l = (Line)e;
                        p.Add(l.StartPoint.ToVector2(), 0);
                        p.Add(l.EndPoint.ToVector2(), 0);
                        p.Z = l.StartPoint.Z;
                        break;
                    }
                case EntityType.Arc:
                    {
                        Arc a = (Arc)e;
                        double sweep = SweepDeg(a.StartAngle, a.EndAngle);
                        // A normal with negative Z views the OCS from below, so counterclockwise
                        // in the OCS is clockwise in world XY and the bulges change sign.
                        bool flip = a.Normal.Z < 0;
                        Vector3 s = OcsToWcs(a.StartPoint, a.Normal), en = OcsToWcs(a.EndPoint, a.Normal);
                        double b = BulgeFromSweep(sweep);
                        if (flip) b = -b;
                        // One bulge cannot describe a full circle because start equals end. The
                        // circle is split into two half circles of bulge ±1 through the opposite
                        // point.
                        if (sweep > 359.999999)
                        {
                            Vector3 m = OcsToWcs(a.PointAt(a.StartAngle + 180.0), a.Normal);
                            double hb = flip ? -1.0 : 1.0;
                            p.Add(s.ToVector2(), hb); p.Add(m.ToVector2(), hb); p.Add(s.ToVector2(), 0);
                        }
                        else
                        {
                            p.Add(s.ToVector2(), b); p.Add(en.ToVector2(), 0);
                        }
                        p.Z = s.Z;
                        break;
                    }
                case EntityType.Circle:
                    {
                        Circle c = (Circle)e;
                        double hb = c.Normal.Z < 0 ? -1.0 : 1.0;
                        Vector3 p0 = OcsToWcs(c.Center + new Vector3(c.Radius, 0, 0), c.Normal);
                        Vector3 p1 = OcsToWcs(c.Center - new Vector3(c.Radius, 0, 0), c.Normal);
                        p.Add(p0.ToVector2(), hb); p.Add(p1.ToVector2(), hb); p.Add(p0.ToVector2(), 0);
                        p.Z = p0.Z;
                        break;
                    }
                case EntityType.LightWeightPolyline:
                    {
                        LwPolyline lw = (LwPolyline)e;
                        if (lw.Vertexes.Count == 0) return null;
                        bool flip = lw.Normal.Z < 0;
                        foreach (LwPolylineVertex v in lw.Vertexes)
                            p.Add(OcsToWcs(new Vector3(v.Position.X, v.Position.Y, lw.Elevation), lw.Normal).ToVector2(), flip ? -v.Bulge : v.Bulge);
                        // Closing repeats the first point, so the last vertex's bulge stays on the
                        // closing segment. The final slot is zeroed because it starts no segment.
                        if (lw.IsClosed) p.Add(p.Points[0], 0);
                        p.Bulges[p.Bulges.Count - 1] = 0;
                        p.Z = OcsToWcs(new Vector3(lw.Vertexes[0].Position.X, lw.Vertexes[0].Position.Y, lw.Elevation), lw.Normal).Z;
                        break;
                    }
                case EntityType.Polyline:
                    {
                        Polyline pl = (Polyline)e;
                        List<PolylineVertex> vs = pl.CurveVertexes();
                        // 3D polylines carry no bulges and are already in world coordinates;
                        // meshes give no outline.
                        if (vs.Count == 0 || pl.IsMesh) return null;
                        bool is3D = pl.Is3D;
                        bool flip = !is3D && pl.Normal.Z < 0;
                        foreach (PolylineVertex v in vs)
                        {
                            Vector3 w = is3D ? v.Position : OcsToWcs(pl.OcsPoint(v), pl.Normal);
                            p.Add(w.ToVector2(), is3D ? 0.0 : (flip ? -v.Bulge : v.Bulge));
                        }
                        if (pl.IsClosed) p.Add(p.Points[0], 0);
                        p.Bulges[p.Bulges.Count - 1] = 0;
                        p.Z = is3D ? vs[0].Position.Z : OcsToWcs(pl.OcsPoint(vs[0]), pl.Normal).Z;
                        break;
                    }
                case EntityType.Ellipse:
                    {
                        Ellipse el = (Ellipse)e;
                        List<Vector2> pts = el.PolygonalVertexes(prec);
                        Vector3 c = el.Center;
                        foreach (Vector2 v in pts)
                            p.Add(OcsToWcs(new Vector3(c.X + v.X, c.Y + v.Y, c.Z), el.Normal).ToVector2(), 0);
                        if (el.IsFullEllipse) p.Add(p.Points[0], 0);
                        p.Z = OcsToWcs(c, el.Normal).Z;
                        break;
                    }
                case EntityType.Spline:
                    {
                        Spline sp = (Spline)e;
                        List<Vector3> pts = sp.PolygonalVertexes(prec);
                        if (pts.Count == 0) return null;
                        foreach (Vector3 v in pts) p.Add(v.ToVector2(), 0);
                        p.Z = pts[0].Z;
                        break;
                    }
                case EntityType.Solid:
                case EntityType.Trace:
                    {
                        Vector3[] q = e.Type == EntityType.Solid ? ((Solid)e).Outline() : ((Trace)e).Outline();
                        foreach (Vector3 v in q) p.Add(OcsToWcs(v, e.Normal).ToVector2(), 0);
                        p.Add(p.Points[0], 0);
                        p.Z = OcsToWcs(q[0], e.Normal).Z;
                        break;
                    }
                default:
                    return null;
            }
            // An entity without points gives null, like an unsupported type.
            return p.Points.Count > 0 ? p : null;
        }

        /// <summary>
        /// Joins the outlines of the entities into one vertex chain. Each step appends (or prepends) the remaining
        /// outline whose end lies nearest to a free end of the chain, reversing it when needed; ends farther apart than
        /// the tolerance are joined by a straight segment. A chain that comes back to its start is returned closed.
        /// </summary>
        internal static Path Chain(IEnumerable<EntityObject> entities, int precision, out bool closed)
        {
            closed = false;
            List<Path> paths = new List<Path>();
            if (entities != null)
                foreach (EntityObject e in entities)
                {
                    if (e == null) continue;
                    Path p = ToPath(e, precision);
                    if (p != null) paths.Add(p);
                }
            Path chain = new Path();
            if (paths.Count == 0) return chain;
            // Ends count as joined only within this distance, which is never below 1e-9.
            double tol = Math.Max(MathHelper.Epsilon, 1e-9);

            // The first outline seeds the chain and sets its Z; the Z of the other outlines is not
            // used.
            chain.Points.AddRange(paths[0].Points);
            chain.Bulges.AddRange(paths[0].Bulges);
            chain.Z = paths[0].Z;
            paths.RemoveAt(0);

            while (paths.Count > 0)
            {
                // Checks run end-to-start, end-to-end (reversed), start-to-end, then
                // start-to-start (reversed). Only a strictly smaller distance wins, so ties go to
                // the earliest path and check.
                int best = -1; bool atEnd = true, rev = false; double bestD = double.MaxValue;
                for (int i = 0; i < paths.Count; i++)
                {
                    Path p = paths[i];
                    double d;
                    if ((d = Vector2.Distance(chain.End, p.Start)) < bestD) { bestD = d; best = i; atEnd = true; rev = false; }
                    if ((d = Vector2.Distance(chain.End, p.End)) < bestD) { bestD = d; best = i; atEnd = true; rev = true; }
                    if ((d = Vector2.Distance(chain.Start, p.End)) < bestD) { bestD = d; best = i; atEnd = false; rev = false; }
                    if ((d = Vector2.Distance(chain.Start, p.Start)) < bestD) { bestD = d; best = i; atEnd = false; rev = true; }
                }
                Path next = paths[best];
                paths.RemoveAt(best);
                if (rev) next.Reverse();
                bool joined = bestD <= tol;
                if (atEnd)
                {
                    if (joined)
                    {
                        // The shared point is kept once: next's first point is skipped, and its
                        // first bulge replaces the chain's final 0.
                        chain.Bulges[chain.Bulges.Count - 1] = next.Bulges[0];
                        for (int k = 1; k < next.Points.Count; k++) chain.Add(next.Points[k], next.Bulges[k]);
                    }
                    else
                    {
                        // The ends are too far apart, so the chain's end joins next's start by a
                        // straight segment.
                        chain.Bulges[chain.Bulges.Count - 1] = 0.0;
                        for (int k = 0; k < next.Points.Count; k++) chain.Add(next.Points[k], next.Bulges[k]);
                    }
                }
                else
                {
                    // When joined, next's last point equals the chain's start and is dropped.
                    // Otherwise its last bulge becomes 0, so a straight segment bridges the gap.
                    int count = joined ? next.Points.Count - 1 : next.Points.Count;
                    List<Vector2> pts = next.Points.GetRange(0, count);
                    List<double> bs = next.Bulges.GetRange(0, count);
                    if (!joined) bs[count - 1] = 0.0;
                    chain.Points.InsertRange(0, pts);
                    chain.Bulges.InsertRange(0, bs);
                }
            }

            // Dropping the repeated start leaves the last bulge on the closing segment back to the
            // first point. Fewer than three points never count as closed.
            if (chain.Points.Count >= 3 && Vector2.Distance(chain.Start, chain.End) <= tol)
            {
                chain.Points.RemoveAt(chain.Points.Count - 1);
                chain.Bulges.RemoveAt(chain.Bulges.Count - 1);
                closed = true;
            }
            else
                chain.Bulges[chain.Bulges.Count - 1] = 0.0;
            return chain;
        }

        #endregion
    }
}
