using System;
using System.Collections.Generic;

namespace LorveLia.Entities
{
    /// <summary>
    /// TRACE entity: a filled quadrilateral drawn along a centre line. Vertices are in OCS (Normal), their Z is the elevation; as in DXF the outline runs
    /// first, second, fourth, third (the third and fourth vertices are crossed).
    /// </summary>
    public partial class Trace : EntityObject
    {
        private Vector3 firstVertex;
        private Vector3 secondVertex;
        private Vector3 thirdVertex;
        private Vector3 fourthVertex;
        private double thickness;

        public Trace() : this(Vector3.Zero, Vector3.Zero, Vector3.Zero, Vector3.Zero) { }

        public Trace(Vector3 firstVertex, Vector3 secondVertex, Vector3 thirdVertex, Vector3 fourthVertex)
            : base(EntityType.Trace, "TRACE")
        {
            this.firstVertex = firstVertex;
            this.secondVertex = secondVertex;
            this.thirdVertex = thirdVertex;
            this.fourthVertex = fourthVertex;
        }

        public Vector3 FirstVertex { get { return firstVertex; } set { firstVertex = value; } }

        public Vector3 SecondVertex { get { return secondVertex; } set { secondVertex = value; } }

        public Vector3 ThirdVertex { get { return thirdVertex; } set { thirdVertex = value; } }

        public Vector3 FourthVertex { get { return fourthVertex; } set { fourthVertex = value; } }

        public double Thickness { get { return thickness; } set { thickness = value; } }

        /// <summary>Corners in drawing order: first, second, fourth, third.</summary>
        internal Vector3[] Outline() { return new[] { firstVertex, secondVertex, fourthVertex, thirdVertex }; }

        /// <summary>Area of the outline (in its plane).</summary>
        public double Area
        {
            get
            {
                Vector3[] q = Outline();
                List<Vector2> pts = new List<Vector2>(4);
                foreach (Vector3 v in q) pts.Add(v.ToVector2());
                return EntityGeometry.OutlineArea(pts, new double[4]);
            }
        }

        /// <summary>Length of the centre line, from the middle of the first edge (first-second) to the middle of the last (third-fourth).</summary>
        public double Lenght
        {
            get { return Vector3.Distance(Vector3.MidPoint(firstVertex, secondVertex), Vector3.MidPoint(thirdVertex, fourthVertex)); }
        }

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            EntityGeometry.PlanarMap map = EntityGeometry.Planar(transformation, translation, Normal);
            firstVertex = map.Point(firstVertex);
            secondVertex = map.Point(secondVertex);
            thirdVertex = map.Point(thirdVertex);
            fourthVertex = map.Point(fourthVertex);
            Normal = map.NewNormal;
        }

        public override object Clone()
        {
            Trace e = new Trace(firstVertex, secondVertex, thirdVertex, fourthVertex) { Thickness = thickness };
            EntityGeometry.CopyCommon(this, e, true);
            return e;
        }
    }
}
