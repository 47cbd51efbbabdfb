using System;

namespace LorveLia.Entities
{
    /// <summary>TRACE entity: a filled quadrilateral drawn along a centre line.</summary>
    public partial class Trace : QuadrilateralEntity
    {
        public Trace() : this(Vector3.Zero, Vector3.Zero, Vector3.Zero, Vector3.Zero) { }

        public Trace(Vector3 firstVertex, Vector3 secondVertex, Vector3 thirdVertex, Vector3 fourthVertex)
            : base(EntityType.Trace, "TRACE", firstVertex, secondVertex, thirdVertex, fourthVertex) { }

        /// <summary>Length of the centre line, from the middle of the first edge (first-second) to the middle of the last (third-fourth).</summary>
        public double Lenght
        {
            get { return Vector3.Distance(Vector3.MidPoint(firstVertex, secondVertex), Vector3.MidPoint(thirdVertex, fourthVertex)); }
        }

        public override object Clone() { return CloneQuad(new Trace(firstVertex, secondVertex, thirdVertex, fourthVertex)); }
    }
}
