using System;
using System.Collections.Generic;

namespace LorveLia.Entities
{
    /// <summary>ARC entity: centre in OCS (Normal), angles in degrees, counter-clockwise from StartAngle to EndAngle.</summary>
    public partial class Arc : EntityObject
    {
        private Vector3 center;
        private double radius;
        private double startAngle;
        private double endAngle;
        private double thickness;

        public Arc() : this(Vector3.Zero, 0.0, 0.0, 0.0) { }

        public Arc(Vector2 center, double radius, double startAngle, double endAngle)
            : this(new Vector3(center.X, center.Y, 0.0), radius, startAngle, endAngle) { }

        public Arc(Vector3 center, double radius, double startAngle, double endAngle)
            : base(EntityType.Arc, "ARC")
        {
            this.center = center;
            this.radius = radius;
            this.startAngle = EntityGeometry.NormalizeDeg(startAngle);
            this.endAngle = EntityGeometry.NormalizeDeg(endAngle);
        }

        public Vector3 Center { get { return center; } set { center = value; } }

        public double Radius { get { return radius; } set { radius = value; } }

        /// <summary>Start angle in degrees, kept in [0, 360).</summary>
        public double StartAngle { get { return startAngle; } set { startAngle = EntityGeometry.NormalizeDeg(value); } }

        /// <summary>End angle in degrees, kept in [0, 360).</summary>
        public double EndAngle { get { return endAngle; } set { endAngle = EntityGeometry.NormalizeDeg(value); } }

        public double Thickness { get { return thickness; } set { thickness = value; } }

        /// <summary>Counter-clockwise sweep in degrees, in (0, 360].</summary>
        internal double Sweep { get { return EntityGeometry.SweepDeg(startAngle, endAngle); } }

        /// <summary>Point of the arc's circle at the given angle (degrees), in OCS.</summary>
        internal Vector3 PointAt(double angleDeg)
        {
            double a = angleDeg * MathHelper.DegToRad;
            return new Vector3(center.X + radius * Math.Cos(a), center.Y + radius * Math.Sin(a), center.Z);
        }

        /// <summary>Start point in OCS. Setting it keeps centre and radius and moves the start angle to the point's direction.</summary>
        public Vector3 StartPoint
        {
            get { return PointAt(startAngle); }
            set { StartAngle = Vector2.Angle(center.ToVector2(), value.ToVector2()) * MathHelper.RadToDeg; }
        }

        /// <summary>End point in OCS. Setting it keeps centre and radius and moves the end angle to the point's direction.</summary>
        public Vector3 EndPoint
        {
            get { return PointAt(endAngle); }
            set { EndAngle = Vector2.Angle(center.ToVector2(), value.ToVector2()) * MathHelper.RadToDeg; }
        }

        /// <summary>Point halfway along the arc, in OCS.</summary>
        public Vector3 MidPoint { get { return PointAt(startAngle + Sweep / 2.0); } }

        public double Lenght { get { return radius * Sweep * MathHelper.DegToRad; } }

        /// <summary>
        /// Points of the arc relative to its centre (OCS), from the start point to the end point included;
        /// precision is the number of points (at least 2).
        /// </summary>
        public List<Vector2> PolygonalVertexes(int precision)
        {
            int n = EntityGeometry.Clamp(precision, 2);
            double sweep = Sweep;
            List<Vector2> pts = new List<Vector2>(n);
            for (int i = 0; i < n; i++)
            {
                double a = (startAngle + sweep * i / (n - 1)) * MathHelper.DegToRad;
                pts.Add(new Vector2(radius * Math.Cos(a), radius * Math.Sin(a)));
            }
            return pts;
        }

        /// <summary>Open light-weight polyline through precision points of the arc (OCS coordinates, same normal).</summary>
        public LwPolyline ToPolyline(int precision)
        {
            List<LwPolylineVertex> vs = new List<LwPolylineVertex>();
            foreach (Vector2 p in PolygonalVertexes(precision))
                vs.Add(new LwPolylineVertex(p.X + center.X, p.Y + center.Y));
            LwPolyline pl = new LwPolyline(vs, false) { Elevation = center.Z, Thickness = thickness };
            EntityGeometry.CopyCommon(this, pl, false);
            return pl;
        }

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            EntityGeometry.PlanarMap map = EntityGeometry.Planar(transformation, translation, Normal);
            double sweep = Sweep;
            Vector3 s = map.Point(StartPoint), e = map.Point(EndPoint), c = map.Point(center);
            center = c;
            radius = radius * map.Scale;
            Normal = map.NewNormal;
            double a1 = Vector2.Angle(c.ToVector2(), s.ToVector2()) * MathHelper.RadToDeg;
            double a2 = Vector2.Angle(c.ToVector2(), e.ToVector2()) * MathHelper.RadToDeg;
            if (map.Mirrored) { double t = a1; a1 = a2; a2 = t; }
            startAngle = EntityGeometry.NormalizeDeg(a1);
            endAngle = sweep >= 360.0 - 1e-9 ? startAngle : EntityGeometry.NormalizeDeg(a2);
        }

        public override object Clone()
        {
            Arc e = new Arc(center, radius, startAngle, endAngle) { Thickness = thickness };
            EntityGeometry.CopyCommon(this, e, true);
            return e;
        }
    }
}
