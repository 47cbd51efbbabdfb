using System;
using System.Collections.Generic;

namespace LorveLia.Entities
{
    /// <summary>
    /// Polyface mesh (DXF POLYLINE with flag 64): vertex records followed by face records whose
    /// vertex indexes are 1-based; a negative index hides the edge that starts at that vertex.
    /// </summary>
    public partial class PolyfaceMesh : EntityObject
    {
        private readonly List<PolyfaceMeshVertex> vertexes;
        private readonly List<PolyfaceMeshFace> faces;
        private readonly EndSequence endSequence;

        public PolyfaceMesh() : this(new List<PolyfaceMeshVertex>(), new List<PolyfaceMeshFace>()) { }

        public PolyfaceMesh(IEnumerable<Vector3> vertexes, IEnumerable<short[]> faces)
            : this(ToVertexes(vertexes), ToFaces(faces)) { }

        public PolyfaceMesh(IEnumerable<PolyfaceMeshVertex> vertexes, IEnumerable<PolyfaceMeshFace> faces)
            : base(EntityType.PolyfaceMesh, "POLYLINE")
        {
            this.vertexes = new List<PolyfaceMeshVertex>();
            this.faces = new List<PolyfaceMeshFace>();
            // Null sequences and null elements are skipped. The given instances themselves are
            // added, and each is re-owned by this mesh.
            if (vertexes != null)
                foreach (PolyfaceMeshVertex v in vertexes)
                    if (v != null) { v.Owner = this; this.vertexes.Add(v); }
            if (faces != null)
                foreach (PolyfaceMeshFace f in faces)
                    if (f != null) { f.Owner = this; this.faces.Add(f); }
            // Each mesh gets its own SEQEND, which is given a handle after the vertex and face
            // records.
            endSequence = new EndSequence(this);
        }

        private static IEnumerable<PolyfaceMeshVertex> ToVertexes(IEnumerable<Vector3> points)
        {
            List<PolyfaceMeshVertex> list = new List<PolyfaceMeshVertex>();
            if (points != null) foreach (Vector3 p in points) list.Add(new PolyfaceMeshVertex(p));
            return list;
        }

        private static IEnumerable<PolyfaceMeshFace> ToFaces(IEnumerable<short[]> indexes)
        {
            List<PolyfaceMeshFace> list = new List<PolyfaceMeshFace>();
            // Null index arrays are dropped, so they never become empty faces.
            if (indexes != null) foreach (short[] f in indexes) if (f != null) list.Add(new PolyfaceMeshFace(f));
            return list;
        }

        public IReadOnlyList<PolyfaceMeshVertex> Vertexes { get { return vertexes; } }

        public IReadOnlyList<PolyfaceMeshFace> Faces { get { return faces; } }

        /// <summary>The SEQEND record that closes the vertex list.</summary>
        internal EndSequence EndSequence { get { return endSequence; } }

        /// <summary>Adds a vertex (used by the reader and by callers that build a mesh).</summary>
        public void AddVertex(PolyfaceMeshVertex vertex)
        {
            // A null vertex is ignored rather than rejected.
            if (vertex == null) return;
            vertex.Owner = this;
            vertexes.Add(vertex);
        }

        public void AddFace(PolyfaceMeshFace face)
        {
            if (face == null) return;
            face.Owner = this;
            faces.Add(face);
        }

        /// <summary>Each face as a Face3D (invisible edges kept), or a Line for two-vertex faces.</summary>
        public List<EntityObject> Explode()
        {
            List<EntityObject> result = new List<EntityObject>();
            foreach (PolyfaceMeshFace face in faces)
            {
                List<Vector3> pts = new List<Vector3>();
                List<bool> hidden = new List<bool>();
                foreach (short index in face.VertexIndexes)
                {
                    // The cast to int comes before Math.Abs because Math.Abs(short.MinValue) on a
                    // short throws OverflowException. Indexes are 1-based, so -3 and 3 both mean
                    // vertexes[2].
                    int i = Math.Abs((int)index) - 1;
                    // Zero and out-of-range indexes are skipped. A face can therefore end up with
                    // fewer points than indexes.
                    if (index == 0 || i >= vertexes.Count) continue;
                    pts.Add(vertexes[i].Location);
                    // hidden[n] refers to the edge that starts at the n-th usable point.
                    hidden.Add(index < 0);
                }
                // A face with fewer than two usable points produces nothing.
                if (pts.Count < 2) continue;
                if (pts.Count == 2)
                {
                    // A two-point face becomes a Line only when its single edge is visible.
                    if (!hidden[0]) result.Add(GeobHelpers.CopyLook(this, new Line(pts[0], pts[1])));
                    continue;
                }
                if (pts.Count > 4)
                {
                    // Faces with more than four points are split by Mesh.FacesFromPolygon, so
                    // their per-edge hidden flags are not applied here.
                    result.AddRange(Mesh.FacesFromPolygon(this, pts));
                    continue;
                }
                Face3D f = GeobHelpers.CopyLook(this, new Face3D());
                f.FirstVertex = pts[0];
                f.SecondVertex = pts[1];
                f.ThirdVertex = pts[2];
                // For a triangle, the fourth vertex repeats the third.
                f.FourthVertex = pts.Count == 4 ? pts[3] : pts[2];
                Face3DEdgeFlags flags = 0;
                if (hidden[0]) flags |= Face3DEdgeFlags.First;
                if (hidden[1]) flags |= Face3DEdgeFlags.Second;
                if (pts.Count == 4)
                {
                    if (hidden[2]) flags |= Face3DEdgeFlags.Third;
                    if (hidden[3]) flags |= Face3DEdgeFlags.Fourth;
                }
                else if (hidden[2])
                    flags |= Face3DEdgeFlags.Third | Face3DEdgeFlags.Fourth;
                f.EdgeFlags = flags;
                result.Add(f);
            }
            return result;
        }

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            foreach (PolyfaceMeshVertex v in vertexes)
                v.Location = transformation * v.Location + translation;
            Normal = GeobHelpers.TransformDirection(transformation, Normal);
        }

        internal override long AsignHandle(long entityNumber)
        {
            // Handles are given in a fixed order: vertexes, then faces, then SEQEND, then the mesh
            // itself. Each call returns the next free number.
            foreach (PolyfaceMeshVertex v in vertexes) entityNumber = v.AsignHandle(entityNumber);
            foreach (PolyfaceMeshFace f in faces) entityNumber = f.AsignHandle(entityNumber);
            entityNumber = endSequence.AsignHandle(entityNumber);
            return base.AsignHandle(entityNumber);
        }

        public override object Clone()
        {
            List<PolyfaceMeshVertex> v = new List<PolyfaceMeshVertex>();
            foreach (PolyfaceMeshVertex x in vertexes) v.Add((PolyfaceMeshVertex)x.Clone());
            List<PolyfaceMeshFace> f = new List<PolyfaceMeshFace>();
            foreach (PolyfaceMeshFace x in faces) f.Add((PolyfaceMeshFace)x.Clone());
            // The cloned vertexes and faces become owned by the new mesh through the constructor.
            return GeobHelpers.CopyCommon(this, new PolyfaceMesh(v, f));
        }
    }

    /// <summary>Vertex record of a polyface mesh (DXF VERTEX, flags 64 + 128).</summary>
    public partial class PolyfaceMeshVertex : DxfObject, ICloneable
    {
        public PolyfaceMeshVertex() : this(Vector3.Zero) { }

        public PolyfaceMeshVertex(double x, double y, double z) : this(new Vector3(x, y, z)) { }

        public PolyfaceMeshVertex(Vector3 location) : base("VERTEX") { Location = location; }

        public Vector3 Location { get; set; }

        /// <summary>DXF vertex flags of a polyface mesh vertex.</summary>
        public VertexTypeFlags Flags { get { return VertexTypeFlags.PolyfaceMeshVertex | VertexTypeFlags.Polygon3dMesh; } }

        public object Clone() { return new PolyfaceMeshVertex(Location); }

        public override string ToString() { return Location.ToString(); }
    }

    /// <summary>Face record of a polyface mesh (DXF VERTEX, flag 128) with 1-based vertex indexes (codes 71-74).</summary>
    public partial class PolyfaceMeshFace : DxfObject, ICloneable
    {
        private readonly List<short> vertexIndexes;

        public PolyfaceMeshFace() : this(null) { }

        public PolyfaceMeshFace(IEnumerable<short> vertexIndexes) : base("VERTEX")
        {
            // The indexes are copied, so later changes to the caller's sequence do not affect the
            // face.
            this.vertexIndexes = vertexIndexes == null ? new List<short>() : new List<short>(vertexIndexes);
        }

        /// <summary>
        /// Returns the live list; changing it changes the face.
        /// </summary>
        public List<short> VertexIndexes { get { return vertexIndexes; } }

        /// <summary>DXF vertex flags of a face record.</summary>
        public VertexTypeFlags Flags { get { return VertexTypeFlags.PolyfaceMeshVertex; } }

        public object Clone() { return new PolyfaceMeshFace(vertexIndexes); }

        public override string ToString() { return string.Join(" ", vertexIndexes); }
    }
}
