using System;

namespace LorveLia.Entities
{
    /// <summary>Invisible edges of a 3DFACE (DXF code 70).</summary>
    [Flags]
    public enum Face3DEdgeFlags
    {
        /// <summary>
        /// The bit values combine; 5 hides the first and third edges.
        /// </summary>
        None = 0,
        First = 1,
        Second = 2,
        Third = 4,
        Fourth = 8
    }

    /// <summary>3DFACE entity: three or four world vertices (a triangle repeats the third one as the fourth).</summary>
    public partial class Face3D : EntityObject
    {
        private Vector3 firstVertex;
        private Vector3 secondVertex;
        private Vector3 thirdVertex;
        private Vector3 fourthVertex;
        private Face3DEdgeFlags edgeFlags;

        /// <summary>
        /// The default face has all four vertices at the origin.
        /// </summary>
        public Face3D() : this(Vector3.Zero, Vector3.Zero, Vector3.Zero, Vector3.Zero) { }

        /// <summary>
        /// A triangle stores its third vertex again as the fourth.
        /// </summary>
        public Face3D(Vector3 firstVertex, Vector3 secondVertex, Vector3 thirdVertex)
            : this(firstVertex, secondVertex, thirdVertex, thirdVertex) { }

        public Face3D(Vector3 firstVertex, Vector3 secondVertex, Vector3 thirdVertex, Vector3 fourthVertex)
            : base(EntityType.Face3D, "3DFACE")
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

        /// <summary>Edges that are not drawn.</summary>
        public Face3DEdgeFlags EdgeFlags { get { return edgeFlags; } set { edgeFlags = value; } }

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            // Vertices are world points, so they take the matrix and translation directly. The
            // normal is only turned and normalized, and it is kept when the matrix collapses it.
            firstVertex = transformation * firstVertex + translation;
            secondVertex = transformation * secondVertex + translation;
            thirdVertex = transformation * thirdVertex + translation;
            fourthVertex = transformation * fourthVertex + translation;
            Normal = EntityGeometry.MapDirection(transformation, Normal);
        }

        public override object Clone()
        {
            Face3D e = new Face3D(firstVertex, secondVertex, thirdVertex, fourthVertex) { EdgeFlags = edgeFlags };
            // XData entries are cloned as well.
            EntityGeometry.CopyCommon(this, e, true);
            return e;
        }
    }
}
