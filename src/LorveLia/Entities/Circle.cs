using System;
using System.Collections.Generic;

namespace LorveLia.Entities
{
    /// <summary>CIRCLE entity: centre in OCS (Normal).</summary>
    public partial class Circle : EntityObject
    {
        private Vector3 center;
        private double radius;
        private double thickness;

        public Circle() : this(Vector3.Zero, 0.0) { }

        public Circle(Vector2 center, double radius) : this(new Vector3(center.X, center.Y, 0.0), radius) { }

        public Circle(Vector3 center, double radius)
            : base(EntityType.Circle, "CIRCLE")
        {
            this.center = center;
            this.radius = radius;
        }

        public Vector3 Center { get { return center; } set { center = value; } }

        public double Radius { get { return radius; } set { radius = value; } }

        public double Thickness { get { return thickness; } set { thickness = value; } }

        public double Area { get { return Math.PI * radius * radius; } }

        public double Lenght { get { return MathHelper.TwoPI * radius; } }

        /// <summary>Points of the circle relative to its centre (OCS), starting at angle 0, without repeating the first.</summary>
        internal List<Vector2> PolygonalVertexes(int precision)
        {
            // Angles are 2π·i/n. For n = 4 the points are at 0°, 90°, 180° and 270°.
            int n = EntityGeometry.Clamp(precision, 3);
            List<Vector2> pts = new List<Vector2>(n);
            for (int i = 0; i < n; i++)
            {
                double a = MathHelper.TwoPI * i / n;
                pts.Add(new Vector2(radius * Math.Cos(a), radius * Math.Sin(a)));
            }
            return pts;
        }

        /// <summary>Closed light-weight polyline with precision vertices on the circle (OCS coordinates, same normal).</summary>
        public LwPolyline ToPolyline(int precision)
        {
            List<LwPolylineVertex> vs = new List<LwPolylineVertex>();
            foreach (Vector2 p in PolygonalVertexes(precision))
                vs.Add(new LwPolylineVertex(p.X + center.X, p.Y + center.Y));
            // The polyline is flagged closed, so the first vertex is not repeated at the end.
            LwPolyline pl = new LwPolyline(vs, true) { Elevation = center.Z, Thickness = thickness };
            EntityGeometry.CopyCommon(this, pl, false);
            return pl;
        }

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            // The map is built from the current Normal, which is replaced only after the centre
            // and radius are mapped.
            EntityGeometry.PlanarMap map = EntityGeometry.Planar(transformation, translation, Normal);
            center = map.Point(center);
            // A single scale factor is applied to the radius; Thickness is left unchanged.
            radius = radius * map.Scale;
            Normal = map.NewNormal;
        }

        public override object Clone()
        {
            Circle e = new Circle(center, radius) { Thickness = thickness };
            EntityGeometry.CopyCommon(this, e, true);
            return e;
        }
    }
}
