using System;
using System.Collections.Generic;

namespace LorveLia.Entities
{
    /// <summary>
    /// The four-vertex filled entities (SOLID, TRACE). Vertices are in OCS (Normal), their Z is the elevation; as in DXF the outline
    /// runs first, second, fourth, third (the third and fourth vertices are crossed).
    /// </summary>
    public abstract partial class QuadrilateralEntity : EntityObject
    {
        protected Vector3 firstVertex;
        protected Vector3 secondVertex;
        protected Vector3 thirdVertex;
        protected Vector3 fourthVertex;
        private double thickness;

        protected QuadrilateralEntity(EntityType type, string dxfCode, Vector3 firstVertex, Vector3 secondVertex, Vector3 thirdVertex, Vector3 fourthVertex)
            : base(type, dxfCode)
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

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            EntityGeometry.PlanarMap map = EntityGeometry.Planar(transformation, translation, Normal);
            firstVertex = map.Point(firstVertex);
            secondVertex = map.Point(secondVertex);
            thirdVertex = map.Point(thirdVertex);
            fourthVertex = map.Point(fourthVertex);
            Normal = map.NewNormal;
        }

        /// <summary>Completes a copy made with the same vertexes: thickness and the common entity properties.</summary>
        protected object CloneQuad(QuadrilateralEntity e)
        {
            e.Thickness = thickness;
            EntityGeometry.CopyCommon(this, e, true);
            return e;
        }
    }

    /// <summary>SOLID entity: a filled triangle or quadrilateral.</summary>
    public partial class Solid : QuadrilateralEntity
    {
        public Solid() : this(Vector3.Zero, Vector3.Zero, Vector3.Zero, Vector3.Zero) { }

        public Solid(Vector3 firstVertex, Vector3 secondVertex, Vector3 thirdVertex, Vector3 fourthVertex)
            : base(EntityType.Solid, "SOLID", firstVertex, secondVertex, thirdVertex, fourthVertex) { }

        /// <summary>Perimeter of the outline.</summary>
        public double Lenght
        {
            get
            {
                Vector3[] q = Outline();
                double len = 0.0;
                for (int i = 0; i < 4; i++) len += Vector3.Distance(q[i], q[(i + 1) % 4]);
                return len;
            }
        }

        public override object Clone() { return CloneQuad(new Solid(firstVertex, secondVertex, thirdVertex, fourthVertex)); }
    }
}
