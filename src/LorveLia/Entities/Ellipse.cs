using System;
using System.Collections.Generic;

namespace LorveLia.Entities
{
    /// <summary>
    /// ELLIPSE entity. Center is in OCS (Normal); MajorAxis and MinorAxis are full axis lengths; Rotation is the angle of
    /// the major axis in degrees. StartAngle and EndAngle are the DXF start/end parameters in radians (eccentric angles
    /// measured from the major axis, counter-clockwise), as the control code uses them; 0 and 2PI make a full ellipse.
    /// </summary>
    public partial class Ellipse : EntityObject
    {
        private Vector3 center;
        private double majorAxis;
        private double minorAxis;
        private double rotation;
        private double startAngle;
        private double endAngle;
        private double thickness;

        public Ellipse() : this(Vector3.Zero, 1.0, 1.0) { }

        public Ellipse(Vector2 center, double majorAxis, double minorAxis)
            : this(new Vector3(center.X, center.Y, 0.0), majorAxis, minorAxis) { }

        public Ellipse(Vector3 center, double majorAxis, double minorAxis)
            : base(EntityType.Ellipse, "ELLIPSE")
        {
            this.center = center;
            this.majorAxis = majorAxis;
            this.minorAxis = minorAxis;
            startAngle = 0.0;
            endAngle = MathHelper.TwoPI;
        }

        public Vector3 Center { get { return center; } set { center = value; } }

        /// <summary>Full length of the major axis.</summary>
        public double MajorAxis { get { return majorAxis; } set { majorAxis = value; } }

        /// <summary>Full length of the minor axis.</summary>
        public double MinorAxis { get { return minorAxis; } set { minorAxis = value; } }

        /// <summary>MinorAxis / MajorAxis; setting it changes the minor axis.</summary>
        public double Ratio
        {
            get { return MathHelper.IsZero(majorAxis) ? 0.0 : minorAxis / majorAxis; }
            set { minorAxis = majorAxis * value; }
        }

        /// <summary>Angle of the major axis in degrees (OCS).</summary>
        public double Rotation { get { return rotation; } set { rotation = EntityGeometry.NormalizeDeg(value); } }

        /// <summary>Start parameter in radians.</summary>
        public double StartAngle { get { return startAngle; } set { startAngle = value; } }

        /// <summary>End parameter in radians.</summary>
        public double EndAngle { get { return endAngle; } set { endAngle = value; } }

        /// <summary>Same value as StartAngle (DXF code 41, radians).</summary>
        public double StartParameter { get { return startAngle; } set { startAngle = value; } }

        /// <summary>Same value as EndAngle (DXF code 42, radians).</summary>
        public double EndParameter { get { return endAngle; } set { endAngle = value; } }

        public double Thickness { get { return thickness; } set { thickness = value; } }

        /// <summary>
        /// End of the major axis relative to the centre (OCS, DXF code 11 direction). Setting it sets the rotation and
        /// the major axis length (twice the vector's XY length) and keeps the axis ratio.
        /// </summary>
        public Vector3 MajorAxisEndPoint
        {
            get
            {
                double r = rotation * MathHelper.DegToRad;
                return new Vector3(majorAxis / 2.0 * Math.Cos(r), majorAxis / 2.0 * Math.Sin(r), 0.0);
            }
            set
            {
                double len = 2.0 * Math.Sqrt(value.X * value.X + value.Y * value.Y);
                if (len <= 0.0) return;
                if (majorAxis > 0.0) minorAxis *= len / majorAxis;
                majorAxis = len;
                Rotation = Math.Atan2(value.Y, value.X) * MathHelper.RadToDeg;
            }
        }

        /// <summary>True when the parameters cover a whole turn (or are equal).</summary>
        public bool IsFullEllipse
        {
            get
            {
                double d = Math.Abs(endAngle - startAngle);
                return d < 1e-10 || Math.Abs(d - MathHelper.TwoPI) < 1e-10;
            }
        }

        /// <summary>Counter-clockwise parameter span in radians, in (0, 2PI].</summary>
        internal double Span
        {
            get
            {
                if (IsFullEllipse) return MathHelper.TwoPI;
                double s = EntityGeometry.NormalizeRad(endAngle) - EntityGeometry.NormalizeRad(startAngle);
                if (s <= 0) s += MathHelper.TwoPI;
                return s;
            }
        }

        /// <summary>Point at parameter t relative to the centre, in OCS.</summary>
        internal Vector2 LocalPoint(double t)
        {
            double x = majorAxis / 2.0 * Math.Cos(t), y = minorAxis / 2.0 * Math.Sin(t);
            double r = rotation * MathHelper.DegToRad, c = Math.Cos(r), s = Math.Sin(r);
            return new Vector2(x * c - y * s, x * s + y * c);
        }

        /// <summary>Parameter in radians of a point given relative to the centre, in OCS; the inverse of LocalPoint.</summary>
        internal double ParameterAt(Vector2 p)
        {
            double r = rotation * MathHelper.DegToRad, c = Math.Cos(r), s = Math.Sin(r);
            return EntityGeometry.NormalizeRad(Math.Atan2((p.Y * c - p.X * s) / minorAxis, (p.X * c + p.Y * s) / majorAxis));
        }

        /// <summary>Start point in OCS.</summary>
        public Vector3 StartPoint
        {
            get { Vector2 p = LocalPoint(startAngle); return new Vector3(center.X + p.X, center.Y + p.Y, center.Z); }
        }

        /// <summary>End point in OCS.</summary>
        public Vector3 EndPoint
        {
            get { Vector2 p = LocalPoint(endAngle); return new Vector3(center.X + p.X, center.Y + p.Y, center.Z); }
        }

        /// <summary>Curve length (numerical integration).</summary>
        public double Lenght
        {
            get
            {
                double span = Span, a = majorAxis / 2.0, b = minorAxis / 2.0;
                int n = 2 * Math.Max(64, (int)(720 * span / MathHelper.TwoPI));
                double h = span / n, sum = 0.0;
                for (int i = 0; i <= n; i++)
                {
                    double t = startAngle + h * i;
                    double f = Math.Sqrt(a * a * Math.Sin(t) * Math.Sin(t) + b * b * Math.Cos(t) * Math.Cos(t));
                    sum += (i == 0 || i == n) ? f : (i % 2 == 1 ? 4 * f : 2 * f);
                }
                return sum * h / 3.0;
            }
        }

        /// <summary>Area of the full ellipse, or of the region between an elliptical arc and its chord.</summary>
        public double Area
        {
            get
            {
                double a = majorAxis / 2.0, b = minorAxis / 2.0;
                if (IsFullEllipse) return Math.PI * a * b;
                double span = Span;
                return Math.Abs(a * b / 2.0 * (span - Math.Sin(span)));
            }
        }

        /// <summary>
        /// Points of the curve relative to the centre (OCS). A full ellipse gives precision points evenly spaced in
        /// parameter from the start, without repeating the first; an elliptical arc gives precision points from the start
        /// point to the end point included.
        /// </summary>
        public List<Vector2> PolygonalVertexes(int precision)
        {
            bool full = IsFullEllipse;
            int n = EntityGeometry.Clamp(precision, full ? 3 : 2);
            double span = Span;
            List<Vector2> pts = new List<Vector2>(n);
            for (int i = 0; i < n; i++)
                pts.Add(LocalPoint(startAngle + span * i / (full ? n : n - 1)));
            return pts;
        }

        /// <summary>Light-weight polyline through PolygonalVertexes (OCS coordinates), closed for a full ellipse.</summary>
        public LwPolyline ToPolyline(int precision)
        {
            List<LwPolylineVertex> vs = new List<LwPolylineVertex>();
            foreach (Vector2 p in PolygonalVertexes(precision))
                vs.Add(new LwPolylineVertex(p.X + center.X, p.Y + center.Y));
            LwPolyline pl = new LwPolyline(vs, IsFullEllipse) { Elevation = center.Z, Thickness = thickness };
            EntityGeometry.CopyCommon(this, pl, false);
            return pl;
        }

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            EntityGeometry.PlanarMap map = EntityGeometry.Planar(transformation, translation, Normal);
            bool full = IsFullEllipse;
            double r = rotation * MathHelper.DegToRad;
            Vector3 u = map.Vector(new Vector3(majorAxis / 2.0 * Math.Cos(r), majorAxis / 2.0 * Math.Sin(r), 0.0));
            Vector3 v = map.Vector(new Vector3(-minorAxis / 2.0 * Math.Sin(r), minorAxis / 2.0 * Math.Cos(r), 0.0));
            double s0 = startAngle, e0 = endAngle;
            if (map.Mirrored)
            {
                // reversed orientation: flip the minor direction and run the parameters backwards
                v = -v;
                double t = s0; s0 = -e0; e0 = -t;
            }
            // principal axes of the image: P = U cos t0 + V sin t0 is the longest semi-axis
            double uu = Vector3.DotProduct(u, u), vv = Vector3.DotProduct(v, v), uv = Vector3.DotProduct(u, v);
            double t0 = 0.5 * Math.Atan2(2.0 * uv, uu - vv);
            Vector3 p = u * Math.Cos(t0) + v * Math.Sin(t0);
            Vector3 q = v * Math.Cos(t0) - u * Math.Sin(t0);
            center = map.Point(center);
            Normal = map.NewNormal;
            majorAxis = 2.0 * p.Modulus();
            minorAxis = 2.0 * q.Modulus();
            Rotation = Math.Atan2(p.Y, p.X) * MathHelper.RadToDeg;
            if (full)
            {
                startAngle = 0.0;
                endAngle = MathHelper.TwoPI;
            }
            else
            {
                startAngle = EntityGeometry.NormalizeRad(s0 - t0);
                endAngle = EntityGeometry.NormalizeRad(e0 - t0);
            }
        }

        public override object Clone()
        {
            Ellipse e = new Ellipse(center, majorAxis, minorAxis)
            {
                Rotation = rotation,
                StartAngle = startAngle,
                EndAngle = endAngle,
                Thickness = thickness
            };
            EntityGeometry.CopyCommon(this, e, true);
            return e;
        }
    }
}
