using System;
using System.Collections.Generic;

namespace LorveLia.Entities
{
    /// <summary>Subdivision mesh (DXF MESH): vertexes in world coordinates, faces as lists of vertex indexes (0-based).</summary>
    public partial class Mesh : EntityObject
    {
        private readonly List<Vector3> vertexes;
        private readonly List<int[]> faces;
        private readonly List<MeshEdge> edges;

        public Mesh() : this(new List<Vector3>(), new List<int[]>(), null) { }

        public Mesh(IEnumerable<Vector3> vertexes, IEnumerable<int[]> faces) : this(vertexes, faces, null) { }

        public Mesh(IEnumerable<Vector3> vertexes, IEnumerable<int[]> faces, IEnumerable<MeshEdge> edges)
            : base(EntityType.Mesh, "MESH")
        {
            this.vertexes = vertexes == null ? new List<Vector3>() : new List<Vector3>(vertexes);
            this.faces = new List<int[]>();
            if (faces != null)
                foreach (int[] f in faces)
                    if (f != null) this.faces.Add((int[])f.Clone());
            this.edges = new List<MeshEdge>();
            if (edges != null)
                foreach (MeshEdge e in edges)
                    if (e != null) this.edges.Add((MeshEdge)e.Clone());
            SubdivisionLevel = 0;
        }

        public List<Vector3> Vertexes { get { return vertexes; } }

        /// <summary>Each face is the array of the indexes of its vertexes in Vertexes.</summary>
        public List<int[]> Faces { get { return faces; } }

        /// <summary>Edges that carry a crease value (DXF codes 94/90 and 95/140).</summary>
        public List<MeshEdge> Edges { get { return edges; } }

        /// <summary>Level of smoothness (DXF code 91), 0 to 255.</summary>
        public byte SubdivisionLevel { get; set; }

        /// <summary>Faces as 3D faces: triangles and quads as they are, larger polygons as fans whose inner edges are invisible.</summary>
        public List<EntityObject> Explode()
        {
            List<EntityObject> result = new List<EntityObject>();
            foreach (int[] face in faces)
            {
                List<Vector3> pts = new List<Vector3>();
                foreach (int i in face)
                    if (i >= 0 && i < vertexes.Count) pts.Add(vertexes[i]);
                result.AddRange(FacesFromPolygon(this, pts));
            }
            return result;
        }

        /// <summary>Turns a polygon into Face3D entities (used by Mesh and PolyfaceMesh).</summary>
        internal static List<EntityObject> FacesFromPolygon(EntityObject owner, List<Vector3> pts)
        {
            List<EntityObject> result = new List<EntityObject>();
            if (pts.Count < 2) return result;
            if (pts.Count == 2)
            {
                result.Add(GeobHelpers.CopyLook(owner, new Line(pts[0], pts[1])));
                return result;
            }
            if (pts.Count <= 4)
            {
                Face3D f = GeobHelpers.CopyLook(owner, new Face3D());
                f.FirstVertex = pts[0];
                f.SecondVertex = pts[1];
                f.ThirdVertex = pts[2];
                f.FourthVertex = pts.Count == 4 ? pts[3] : pts[2];
                result.Add(f);
                return result;
            }
            // fan around the first vertex; edges that are inside the polygon are hidden
            int n = pts.Count;
            for (int i = 1; i < n - 1; i++)
            {
                Face3D f = GeobHelpers.CopyLook(owner, new Face3D());
                f.FirstVertex = pts[0];
                f.SecondVertex = pts[i];
                f.ThirdVertex = pts[i + 1];
                f.FourthVertex = pts[i + 1];
                Face3DEdgeFlags flags = 0;
                if (i > 1) flags |= Face3DEdgeFlags.First;
                if (i + 1 < n - 1) flags |= Face3DEdgeFlags.Third | Face3DEdgeFlags.Fourth;
                f.EdgeFlags = flags;
                result.Add(f);
            }
            return result;
        }

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            for (int i = 0; i < vertexes.Count; i++)
                vertexes[i] = transformation * vertexes[i] + translation;
            Normal = GeobHelpers.TransformDirection(transformation, Normal);
        }

        public override object Clone()
        {
            Mesh entity = new Mesh(vertexes, faces, edges) { SubdivisionLevel = SubdivisionLevel };
            return GeobHelpers.CopyCommon(this, entity);
        }
    }

    /// <summary>Mesh edge given by the indexes of its two vertexes, with its crease value.</summary>
    public partial class MeshEdge : ICloneable
    {
        public MeshEdge(int startVertexIndex, int endVertexIndex) : this(startVertexIndex, endVertexIndex, 0.0) { }

        public MeshEdge(int startVertexIndex, int endVertexIndex, double crease)
        {
            StartVertexIndex = startVertexIndex;
            EndVertexIndex = endVertexIndex;
            Crease = crease;
        }

        public int StartVertexIndex { get; set; }
        public int EndVertexIndex { get; set; }

        /// <summary>Crease value; a negative value means always sharp.</summary>
        public double Crease { get; set; }

        public object Clone() { return new MeshEdge(StartVertexIndex, EndVertexIndex, Crease); }

        public override string ToString() { return string.Format("{0} {1} {2}", StartVertexIndex, EndVertexIndex, Crease); }
    }
}
