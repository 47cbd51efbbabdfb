using System;
using System.Collections.Generic;
using Color = System.Drawing.Color;
using LorveLia.Blocks;
using LorveLia.Entities;
using LorveLia.Tables;
using EntityAttribute = LorveLia.Entities.Attribute;

namespace LorveLia.IO
{
    internal enum PrimKind { Poly, Conic, Text, Point, Path }

    /// <summary>A drawable piece of an entity in world coordinates (for SVG output and extents).</summary>
    internal sealed class Prim
    {
        public PrimKind Kind;
        public Color Color;
        public List<Vector3> Points;          // Poly
        public List<List<Vector3>> Loops;     // Path (hatch boundaries)
        public bool Closed, Filled;
        public Vector3 Center, U, V;          // Conic: Center + U cos t + V sin t, t from Start to End
        public double Start, End;
        public bool Full;
        public string Text;                   // Text: one line
        public Vector3 Position, XDir, YDir;  // text base point and the world vectors of one text unit along and across
        public int HAlign, VAlign;            // 0 left/1 center/2 right; 0 baseline/1 bottom/2 middle/3 top
    }

    /// <summary>Axis-aligned box of world points.</summary>
    internal sealed class BoundingBox
    {
        public double MinX = double.MaxValue, MinY = double.MaxValue, MinZ = double.MaxValue;
        public double MaxX = double.MinValue, MaxY = double.MinValue, MaxZ = double.MinValue;

        /// <summary>
        /// Empty until the first finite point is added, because the minima start at MaxValue.
        /// </summary>
        public bool IsEmpty => MinX > MaxX;

        public void Add(Vector3 p)
        {
            // Points with a non-finite X or Y are skipped; a non-finite Z counts as 0 so the point
            // still widens X and Y.
            if (double.IsNaN(p.X) || double.IsNaN(p.Y) || double.IsInfinity(p.X) || double.IsInfinity(p.Y)) return;
            double z = double.IsNaN(p.Z) || double.IsInfinity(p.Z) ? 0.0 : p.Z;
            if (p.X < MinX) MinX = p.X;
            if (p.Y < MinY) MinY = p.Y;
            if (z < MinZ) MinZ = z;
            if (p.X > MaxX) MaxX = p.X;
            if (p.Y > MaxY) MaxY = p.Y;
            if (z > MaxZ) MaxZ = z;
        }

        public void Add(Prim p)
        {
            switch (p.Kind)
            {
                case PrimKind.Poly: foreach (Vector3 v in p.Points) Add(v); break;
                case PrimKind.Path: foreach (List<Vector3> l in p.Loops) foreach (Vector3 v in l) Add(v); break;
                case PrimKind.Point: Add(p.Position); break;
                case PrimKind.Conic:
                    foreach (Vector3 v in DrawingPrimitives.ConicPoints(p, 64)) Add(v);
                    break;
                case PrimKind.Text:
                    {
                        // Estimated at 0.6 text units per character along XDir and one unit along
                        // YDir: "ABCD" gives 2.4, and centred starts at -1.2.
                        double len = Math.Max(1, (p.Text ?? string.Empty).Length) * 0.6;
                        double dx = p.HAlign == 1 ? -len / 2 : p.HAlign == 2 ? -len : 0;
                        // VAlign 1 is placed like the baseline in this estimate.
                        double dy = p.VAlign == 3 ? -1 : p.VAlign == 2 ? -0.5 : 0;
                        Vector3 o = p.Position + p.XDir * dx + p.YDir * dy;
                        Add(o);
                        Add(o + p.XDir * len);
                        Add(o + p.YDir);
                        Add(o + p.XDir * len + p.YDir);
                        break;
                    }
            }
        }
    }

    /// <summary>Affine map of block space to world: M * p + T.</summary>
    internal struct Xform
    {
        public Matrix M;
        public Vector3 T;
        public bool IsIdentity;

        public static Xform Identity => new Xform { M = Matrix.Identity, T = Vector3.Zero, IsIdentity = true };

        public Vector3 Point(Vector3 p) => IsIdentity ? p : M * p + T;
        public Vector3 Vector(Vector3 v) => IsIdentity ? v : M * v;

        /// <summary>This map applied after 'inner'.</summary>
        public Xform Then(Xform inner)
        {
            if (IsIdentity) return inner;
            if (inner.IsIdentity) return this;
            // M(Mi p + Ti) + T = (M Mi) p + (M Ti + T), so the inner map runs first.
            return new Xform { M = M * inner.M, T = M * inner.T + T };
        }
    }

    /// <summary>Turns entities into world-space primitives, through blocks and dimension pictures.</summary>
    internal sealed class DrawingPrimitives
    {
        private readonly List<Prim> output;
        /// <summary>
        /// Limits nesting, so a block that contains itself cannot recurse without end.
        /// </summary>
        private const int MaxDepth = 16;

        public DrawingPrimitives(List<Prim> output)
        {
            this.output = output;
        }

        /// <summary>Skip invisible entities and those on hidden or frozen layers.</summary>
        public bool OnlyVisible = true;

        /// <summary>How far rays and xlines reach from their origin.</summary>
        public double InfiniteLength = 1.0;

        /// <summary>Adds the primitives of an entity. byBlock is the colour ByBlock entities take; blockLayer the layer of the insert (for entities on layer "0").</summary>
        public void Add(EntityObject e, Xform t, Color byBlock, Layer blockLayer, int depth)
        {
            if (e == null || depth > MaxDepth) return;
            Layer layer = e.Layer;
            // Entities on layer "0" inside a block take the layer of the insert.
            if (layer != null && blockLayer != null && layer.Name == Layer.DefaultName) layer = blockLayer;
            // Visibility is checked on the resolved layer, so a hidden insert layer hides
            // layer-"0" content.
            if (OnlyVisible && (!e.IsVisible || (layer != null && (!layer.IsVisible || layer.IsFrozen)))) return;
            Color color = ColorOf(e.Color, layer, byBlock);
            Vector3 n = e.Normal;
            // One entity whose geometry throws leaves out only itself.
            try
            {
                Build(e, t, color, layer, n, depth);
            }
            catch (Exception)
            {
                // an entity whose geometry can't be computed is left out
            }
        }

        internal static Color ColorOf(AciColor c, Layer layer, Color byBlock)
        {
            // A null or ByLayer colour takes the layer colour, and black when there is no layer
            // colour.
            if (c == null || c.IsByLayer) return layer != null && layer.Color != null ? layer.Color.ToColor() : Color.Black;
            if (c.IsByBlock) return byBlock;
            return c.ToColor();
        }

        private static Vector3 Wcs(Vector3 ocs, Vector3 n)
        {
            // A missing, NaN or world +Z normal means OCS equals WCS, so the point is returned
            // unchanged.
            if (n.IsNaN || n.Modulus() < 1e-12 || (Math.Abs(n.X) < 1e-12 && Math.Abs(n.Y) < 1e-12 && n.Z > 0)) return ocs;
            return EntityGeometry.OcsToWcs(ocs, n);
        }

        private void Poly(List<Vector3> pts, bool closed, bool filled, Color color, Xform t)
        {
            if (pts == null || pts.Count == 0) return;
            List<Vector3> w = new List<Vector3>(pts.Count);
            foreach (Vector3 p in pts) w.Add(t.Point(p));
            output.Add(new Prim { Kind = PrimKind.Poly, Points = w, Closed = closed, Filled = filled, Color = color });
        }

        private void Conic(Vector3 center, Vector3 u, Vector3 v, double start, double end, bool full, Color color, Xform t)
        {
            output.Add(new Prim
            {
                Kind = PrimKind.Conic,
                Center = t.Point(center),
                U = t.Vector(u),
                V = t.Vector(v),
                Start = start,
                End = end,
                Full = full,
                Color = color
            });
        }

        private void TextPrim(string text, Vector3 position, double height, double rotationDeg, double widthFactor, int h, int v, Vector3 n, Color color, Xform t)
        {
            if (string.IsNullOrEmpty(text)) return;
            double a = rotationDeg * MathHelper.DegToRad;
            // Non-positive sizes fall back to 1 so the text vectors never vanish or flip.
            if (height <= 0) height = 1.0;
            if (widthFactor <= 0) widthFactor = 1.0;
            // XDir carries the width factor; YDir only the height.
            Vector3 x = Wcs(new Vector3(Math.Cos(a), Math.Sin(a), 0), n) * (height * widthFactor);
            Vector3 y = Wcs(new Vector3(-Math.Sin(a), Math.Cos(a), 0), n) * height;
            output.Add(new Prim
            {
                Kind = PrimKind.Text,
                Text = text,
                Position = t.Point(Wcs(position, n)),
                XDir = t.Vector(x),
                YDir = t.Vector(y),
                HAlign = h,
                VAlign = v,
                Color = color
            });
        }

        private void Build(EntityObject e, Xform t, Color color, Layer layer, Vector3 n, int depth)
        {
            switch (e)
            {
                case Line l: Poly(new List<Vector3> { l.StartPoint, l.EndPoint }, false, false, color, t); break;
                case Point p: output.Add(new Prim { Kind = PrimKind.Point, Position = t.Point(p.Position), Color = color }); break;
                case Arc a:
                    // Axes are differences of mapped points, so the OCS origin offset cancels out.
                    Conic(Wcs(a.Center, n), Wcs(new Vector3(a.Radius, 0, 0), n) - Wcs(Vector3.Zero, n), Wcs(new Vector3(0, a.Radius, 0), n) - Wcs(Vector3.Zero, n),
                        a.StartAngle * MathHelper.DegToRad, a.StartAngle * MathHelper.DegToRad + EntityGeometry.SweepDeg(a.StartAngle, a.EndAngle) * MathHelper.DegToRad, false, color, t);
                    break;
                case Circle c:
                    Conic(Wcs(c.Center, n), Wcs(new Vector3(c.Radius, 0, 0), n) - Wcs(Vector3.Zero, n), Wcs(new Vector3(0, c.Radius, 0), n) - Wcs(Vector3.Zero, n),
                        0, MathHelper.TwoPI, true, color, t);
                    break;
                case Ellipse el:
                    {
                        double r = el.Rotation * MathHelper.DegToRad;
                        Vector3 u = new Vector3(el.MajorAxis / 2 * Math.Cos(r), el.MajorAxis / 2 * Math.Sin(r), 0);
                        Vector3 v = new Vector3(-el.MinorAxis / 2 * Math.Sin(r), el.MinorAxis / 2 * Math.Cos(r), 0);
                        Vector3 o = Wcs(Vector3.Zero, n);
                        double s = el.StartParameter, end = el.EndParameter;
                        bool full = el.IsFullEllipse;
                        if (full) { s = 0; end = MathHelper.TwoPI; }
                        else { while (end <= s) end += MathHelper.TwoPI; }
                        Conic(Wcs(el.Center, n), Wcs(u, n) - o, Wcs(v, n) - o, s, end, full, color, t);
                        break;
                    }
                // Rays and xlines are cut to InfiniteLength; a zero direction is drawn along X.
                case Ray r: Poly(new List<Vector3> { r.Origin, r.Origin + Unit(r.Direction) * InfiniteLength }, false, false, color, t); break;
                case XLine x: Poly(new List<Vector3> { x.Origin - Unit(x.Direction) * InfiniteLength, x.Origin + Unit(x.Direction) * InfiniteLength }, false, false, color, t); break;
                case LwPolyline lw:
                    {
                        List<Vector3> pts = new List<Vector3>();
                        int count = lw.Vertexes.Count;
                        for (int i = 0; i < count; i++)
                        {
                            LwPolylineVertex a = lw.Vertexes[i];
                            pts.Add(new Vector3(a.Position.X, a.Position.Y, lw.Elevation));
                            // The closing bulge segment is added only when the polyline is closed.
                            if (i + 1 < count || lw.IsClosed)
                            {
                                LwPolylineVertex b = lw.Vertexes[(i + 1) % count];
                                AddBulge(pts, a.Position, b.Position, a.Bulge, lw.Elevation);
                            }
                        }
                        // Bulge points are computed in the OCS plane first and then taken to WCS.
                        for (int i = 0; i < pts.Count; i++) pts[i] = Wcs(pts[i], n);
                        Poly(pts, lw.IsClosed, false, color, t);
                        break;
                    }
                case Polyline pl: BuildPolyline(pl, t, color, n); break;
                case PolyfaceMesh pm:
                    foreach (PolyfaceMeshFace f in pm.Faces)
                    {
                        List<Vector3> pts = new List<Vector3>();
                        foreach (short idx in f.VertexIndexes)
                        {
                            // Face indices are 1-based and their sign is dropped; out-of-range
                            // indices are skipped.
                            int k = Math.Abs(idx) - 1;
                            if (k >= 0 && k < pm.Vertexes.Count) pts.Add(pm.Vertexes[k].Location);
                        }
                        Poly(pts, true, false, color, t);
                    }
                    break;
                case Helix hx: Poly(DxfWriter.HelixPoints(hx), false, false, color, t); break;
                case Spline sp:
                    {
                        // At least 16 samples, else eight per point: 5 control points give 40.
                        int precision = Math.Max(16, Math.Max(sp.ControlPoints.Count, sp.FitPoints.Count) * 8);
                        Poly(sp.PolygonalVertexes(precision), sp.IsClosed, false, color, t);
                        break;
                    }
                case Face3D f:
                    {
                        List<Vector3> pts = new List<Vector3> { f.FirstVertex, f.SecondVertex, f.ThirdVertex };
                        // A fourth vertex equal to the third makes a triangle.
                        if (!f.FourthVertex.Equals(f.ThirdVertex)) pts.Add(f.FourthVertex);
                        Poly(pts, true, false, color, t);
                        break;
                    }
                case Solid so: Quad(so.FirstVertex, so.SecondVertex, so.ThirdVertex, so.FourthVertex, n, color, t); break;
                case Trace tr: Quad(tr.FirstVertex, tr.SecondVertex, tr.ThirdVertex, tr.FourthVertex, n, color, t); break;
                case Wipeout wo:
                    {
                        List<Vector3> pts = new List<Vector3>();
                        foreach (Vector2 v in wo.Polygon()) pts.Add(Wcs(new Vector3(v.X, v.Y, wo.Elevation), n));
                        Poly(pts, true, false, color, t);
                        break;
                    }
                case Image img:
                    {
                        Vector3 pos, u, v;
                        img.GetDxfVectors(out pos, out u, out v);
                        double pw = img.Definition != null && img.Definition.Width > 0 ? img.Definition.Width : 1;
                        double ph = img.Definition != null && img.Definition.Height > 0 ? img.Definition.Height : 1;
                        Poly(new List<Vector3> { pos, pos + u * pw, pos + u * pw + v * ph, pos + v * ph }, true, false, color, t);
                        break;
                    }
                case Mesh m:
                    foreach (int[] f in m.Faces)
                    {
                        if (f == null) continue;
                        List<Vector3> pts = new List<Vector3>();
                        foreach (int k in f) if (k >= 0 && k < m.Vertexes.Count) pts.Add(m.Vertexes[k]);
                        Poly(pts, true, false, color, t);
                    }
                    break;
                // Pieces take the parent's layer and colour and are made visible, so they draw as
                // the parent.
                case MLine ml: foreach (LwPolyline p in ml.ToLwPolylines()) { CopyLook(ml, p); Add(p, t, color, layer, depth + 1); } break;
                case Ole2Frame o:
                    Poly(new List<Vector3> { o.StartPoint, new Vector3(o.EndPoint.X, o.StartPoint.Y, o.StartPoint.Z), o.EndPoint, new Vector3(o.StartPoint.X, o.EndPoint.Y, o.EndPoint.Z) }, true, false, color, t);
                    break;
                case Region rg: foreach (EntityObject x in rg.RegionEntities()) { CopyLook(rg, x); Add(x, t, color, layer, depth + 1); } break;
                case Body bd: foreach (EntityObject x in bd.Edges()) { CopyLook(bd, x); Add(x, t, color, layer, depth + 1); } break;
                case Solid3D s3: foreach (EntityObject x in s3.Edges()) { CopyLook(s3, x); Add(x, t, color, layer, depth + 1); } break;
                case Surface sf: foreach (EntityObject x in sf.Edges()) { CopyLook(sf, x); Add(x, t, color, layer, depth + 1); } break;
                case AcadTable at:
                    if (at.Block != null)
                    {
                        Matrix m = Matrix.RotationZ(at.Rotation * MathHelper.DegToRad) * Matrix.Scale(at.Scale);
                        Xform inner = new Xform { M = m, T = at.Position - m * at.Block.Origin };
                        AddBlock(at.Block, t.Then(inner), color, layer, depth);
                    }
                    break;
                case Text tx:
                    {
                        int h, v;
                        Anchor(tx.Alignment, out h, out v);
                        // Only BaselineLeft, Aligned and Fit are drawn from Position; the rest use
                        // AlignmentPoint.
                        bool simple = tx.Alignment == TextAlignment.BaselineLeft || tx.Alignment == TextAlignment.Aligned || tx.Alignment == TextAlignment.Fit;
                        TextPrim(tx.Value, simple ? tx.Position : tx.AlignmentPoint, tx.Height, tx.Rotation, tx.WidthFactor, h, v, n, color, t);
                        break;
                    }
                case MText mt: BuildMText(mt, t, color, n); break;
                case AttributeDefinition ad:
                    // Tags are drawn only for top-level definitions.
                    if (depth == 0)
                    {
                        int h, v;
                        Anchor(ad.Alignment, out h, out v);
                        TextPrim(ad.Tag, ad.Alignment == TextAlignment.BaselineLeft ? ad.Position : ad.AlignmentPoint, ad.Height, ad.Rotation, ad.WidthFactor, h, v, n, color, t);
                    }
                    break;
                case Dimension d:
                    {
                        List<EntityObject> parts;
                        // A dimension that cannot be exploded draws nothing.
                        try { parts = d.Explode(); } catch { parts = new List<EntityObject>(); }
                        foreach (EntityObject x in parts) Add(x, t, color, layer, depth + 1);
                        break;
                    }
                case Leader ld:
                    {
                        List<Vector3> pts = new List<Vector3>();
                        foreach (Vector2 v in ld.Vertexes) pts.Add(Wcs(new Vector3(v.X, v.Y, ld.Elevation), n));
                        if (ld.HasHookline && ld.Vertexes.Count > 0)
                        {
                            Vector2 last = ld.Vertexes[ld.Vertexes.Count - 1];
                            pts.Add(Wcs(new Vector3(last.X + ld.HookDirection * ld.HookLength, last.Y, ld.Elevation), n));
                        }
                        Poly(pts, false, false, color, t);
                        break;
                    }
                case Tolerance tol:
                    // Only the first tolerance value of the first row is drawn, anchored left and
                    // middle.
                    TextPrim(tol.Entry1 != null && tol.Entry1.Tolerance1 != null ? tol.Entry1.Tolerance1.Value : string.Empty, tol.Position, tol.Height, tol.Rotation, 1.0, 0, 2, n, color, t);
                    break;
                case Hatch hatch: BuildHatch(hatch, t, color, n, layer, depth); break;
                case Insert ins: BuildInsert(ins, t, color, layer, depth); break;
            }
        }

        private static void CopyLook(EntityObject from, EntityObject to)
        {
            to.Layer = from.Layer;
            to.Color = from.Color;
            to.IsVisible = true;
        }

        private static Vector3 Unit(Vector3 v)
        {
            double m = v.Modulus();
            return m < 1e-15 ? Vector3.UnitX : v / m;
        }

        private void Quad(Vector3 a, Vector3 b, Vector3 c, Vector3 d, Vector3 n, Color color, Xform t)
        {
            // Vertices go a, b, d, c because solid and trace corners are stored crosswise; an
            // equal third and fourth make a triangle.
            List<Vector3> pts = new List<Vector3> { Wcs(a, n), Wcs(b, n), Wcs(d, n) };
            if (!c.Equals(d)) pts.Add(Wcs(c, n));
            Poly(pts, true, true, color, t);
        }

        /// <summary>Adds the points strictly between a and b of a bulged segment.</summary>
        internal static void AddBulge(List<Vector3> pts, Vector2 a, Vector2 b, double bulge, double z)
        {
            if (Math.Abs(bulge) < 1e-12) return;
            double chord = Vector2.Distance(a, b);
            if (chord < 1e-12) return;
            // The bulge is tan(θ/4), so θ is the included angle and its sign the turning
            // direction: bulge 1 gives θ = π, a half circle.
            double theta = 4 * Math.Atan(bulge);
            double r = chord / (2 * Math.Sin(Math.Abs(theta) / 2));
            Vector2 mid = Vector2.MidPoint(a, b);
            Vector2 dir = (b - a) / chord;
            Vector2 normal = new Vector2(-dir.Y, dir.X);
            // Signed distance from the chord midpoint to the centre; 0 for a half circle, where r
            // is half the chord.
            double h = r * Math.Cos(theta / 2) * Math.Sign(theta);
            Vector2 c = mid + normal * h;
            double sa = Math.Atan2(a.Y - c.Y, a.X - c.X);
            // Steps of at most 5°, with at least 2: a half circle gets 36.
            int steps = Math.Max(2, (int)Math.Ceiling(Math.Abs(theta) / (Math.PI / 36)));
            // Endpoints are left out because the caller adds the vertices itself.
            for (int i = 1; i < steps; i++)
            {
                double ang = sa + theta * i / steps;
                pts.Add(new Vector3(c.X + r * Math.Cos(ang), c.Y + r * Math.Sin(ang), z));
            }
        }

        private void BuildPolyline(Polyline pl, Xform t, Color color, Vector3 n)
        {
            List<PolylineVertex> vs = new List<PolylineVertex>();
            // Spline frame control points are left out of both the mesh and the outline.
            foreach (PolylineVertex v in pl.Vertexes) if ((v.Flags & VertexTypeFlags.SplineFrameControlPoint) == 0) vs.Add(v);
            if (pl.IsMesh)
            {
                int m = pl.MVertexCount, nn = pl.NVertexCount;
                // When the counts do not fit the vertices, everything is drawn as one open line
                // instead of a grid.
                if (m <= 0 || nn <= 0 || m * nn > vs.Count) { List<Vector3> all = new List<Vector3>(); foreach (PolylineVertex v in vs) all.Add(v.Position); Poly(all, false, false, color, t); return; }
                bool closedM = (pl.Flags & PolylineTypeFlags.ClosedPolylineOrClosedPolygonMeshInM) != 0;
                bool closedN = (pl.Flags & PolylineTypeFlags.ClosedPolygonMeshInN) != 0;
                for (int i = 0; i < m; i++)
                {
                    List<Vector3> row = new List<Vector3>();
                    // Vertex (i, j) sits at i*nn + j: with m=3, nn=4, row 1 uses indices 4 to 7.
                    for (int j = 0; j < nn; j++) row.Add(vs[i * nn + j].Position);
                    Poly(row, closedN, false, color, t);
                }
                for (int j = 0; j < nn; j++)
                {
                    List<Vector3> col = new List<Vector3>();
                    for (int i = 0; i < m; i++) col.Add(vs[i * nn + j].Position);
                    Poly(col, closedM, false, color, t);
                }
                return;
            }
            List<Vector3> pts = new List<Vector3>();
            // 3D polyline vertices are already in WCS and have no bulges.
            if (pl.Is3D)
            {
                foreach (PolylineVertex v in vs) pts.Add(v.Position);
            }
            else
            {
                for (int i = 0; i < vs.Count; i++)
                {
                    PolylineVertex a = vs[i];
                    pts.Add(Wcs(new Vector3(a.Position.X, a.Position.Y, pl.Elevation), n));
                    if (i + 1 < vs.Count || pl.IsClosed)
                    {
                        PolylineVertex b = vs[(i + 1) % vs.Count];
                        List<Vector3> arc = new List<Vector3>();
                        AddBulge(arc, new Vector2(a.Position.X, a.Position.Y), new Vector2(b.Position.X, b.Position.Y), a.Bulge, pl.Elevation);
                        foreach (Vector3 p in arc) pts.Add(Wcs(p, n));
                    }
                }
            }
            Poly(pts, pl.IsClosed, false, color, t);
        }

        private static void Anchor(TextAlignment a, out int h, out int v)
        {
            short hc = TextAlignmentCodes.Horizontal(a), vc = TextAlignmentCodes.Vertical(a);
            h = hc == 1 || hc == 4 ? 1 : hc == 2 ? 2 : 0;
            // Horizontal code 4 (middle) also sets the vertical anchor to middle.
            v = hc == 4 ? 2 : vc;
        }

        private void BuildMText(MText mt, Xform t, Color color, Vector3 n)
        {
            string text = mt.PlainText() ?? string.Empty;
            string[] lines = text.Replace("\r\n", "\n").Split('\n');
            int ap = (int)mt.AttachmentPoint;
            // An attachment point outside 1-9 is treated as 1, top left.
            if (ap < 1 || ap > 9) ap = 1;
            int h = (ap - 1) % 3;
            int row = (ap - 1) / 3; // 0 top, 1 middle, 2 bottom
            // Rows are 5/3 of the height apart, times the spacing factor: height 3 gives 5.
            double step = mt.Height * 5.0 / 3.0 * (mt.LineSpacingFactor > 0 ? mt.LineSpacingFactor : 1.0);
            double total = step * (lines.Length - 1);
            // offset of the first line's baseline below the attachment point
            double first = row == 0 ? mt.Height : row == 1 ? (mt.Height - total) / 2.0 : -total;
            double a = mt.Rotation * MathHelper.DegToRad;
            // Perpendicular to the rotated text direction, pointing down the page.
            Vector2 down = new Vector2(Math.Sin(a), -Math.Cos(a));
            for (int i = 0; i < lines.Length; i++)
            {
                double d = first + step * i;
                Vector3 p = new Vector3(mt.Position.X + down.X * d, mt.Position.Y + down.Y * d, mt.Position.Z);
                TextPrim(lines[i], p, mt.Height, mt.Rotation, 1.0, h, 0, n, color, t);
            }
        }

        private void BuildHatch(Hatch hatch, Xform t, Color color, Vector3 n, Layer layer, int depth)
        {
            List<List<Vector3>> loops = new List<List<Vector3>>();
            foreach (HatchBoundaryPath path in hatch.BoundaryPaths)
            {
                List<Vector3> loop = new List<Vector3>();
                foreach (HatchBoundaryPath.Edge edge in path.Edges)
                {
                    HatchBoundaryPath.Polyline pe = edge as HatchBoundaryPath.Polyline;
                    if (pe != null)
                    {
                        // Hatch polyline vertices carry the bulge in Z.
                        Vector3[] vs = pe.Vertexes ?? new Vector3[0];
                        for (int i = 0; i < vs.Length; i++)
                        {
                            loop.Add(new Vector3(vs[i].X, vs[i].Y, hatch.Elevation));
                            if (i + 1 < vs.Length || pe.IsClosed)
                                AddBulge(loop, new Vector2(vs[i].X, vs[i].Y), new Vector2(vs[(i + 1) % vs.Length].X, vs[(i + 1) % vs.Length].Y), vs[i].Z, hatch.Elevation);
                        }
                        continue;
                    }
                    EntityObject ent = edge.ConvertTo();
                    if (ent == null) continue;
                    List<Prim> sub = new List<Prim>();
                    // Edges are drawn untransformed and without visibility checks so no edge is
                    // dropped; the whole loop is mapped below.
                    DrawingPrimitives inner = new DrawingPrimitives(sub) { OnlyVisible = false };
                    inner.Add(ent, Xform.Identity, color, layer, depth + 1);
                    foreach (Prim p in sub)
                    {
                        IEnumerable<Vector3> pts = p.Kind == PrimKind.Conic ? ConicPoints(p, 48) : p.Kind == PrimKind.Poly ? (IEnumerable<Vector3>)p.Points : new Vector3[0];
                        foreach (Vector3 q in pts)
                        {
                            Vector3 v = new Vector3(q.X, q.Y, hatch.Elevation);
                            // Consecutive duplicate points are dropped where one edge ends on the
                            // next one's start.
                            if (loop.Count == 0 || !loop[loop.Count - 1].Equals(v)) loop.Add(v);
                        }
                    }
                }
                // Loops with fewer than two points are skipped.
                if (loop.Count < 2) continue;
                List<Vector3> world = new List<Vector3>(loop.Count);
                foreach (Vector3 p in loop) world.Add(t.Point(Wcs(p, n)));
                loops.Add(world);
            }
            if (loops.Count == 0) return;
            HatchGradientPattern g = hatch.Pattern as HatchGradientPattern;
            // Gradient, solid fill or the name SOLID count as filled; a gradient uses its first
            // colour.
            bool solid = g != null || hatch.Pattern.Fill == HatchFillType.SolidFill || string.Equals(hatch.Pattern.Name, "SOLID", StringComparison.OrdinalIgnoreCase);
            Color fill = g != null && g.Color1 != null ? g.Color1.ToColor() : color;
            output.Add(new Prim { Kind = PrimKind.Path, Loops = loops, Closed = true, Filled = solid, Color = solid ? fill : color });
        }

        private void BuildInsert(Insert ins, Xform t, Color color, Layer layer, int depth)
        {
            Block b = ins.Block;
            if (b != null)
            {
                Matrix m = ins.GetTransformation();
                // The insertion point is taken to WCS, then the mapped block base point is
                // subtracted.
                Vector3 origin = MathHelper.ArbitraryAxis(ins.Normal) * ins.Position - m * b.Origin;
                int cols = Math.Max(1, ins.ColumnCount), rows = Math.Max(1, ins.RowCount);
                for (int r = 0; r < rows; r++)
                    for (int c = 0; c < cols; c++)
                    {
                        // Array offsets follow the insert's rotation and OCS; a count below 1
                        // counts as 1.
                        Vector3 offset = MathHelper.ArbitraryAxis(ins.Normal) * (Matrix.RotationZ(ins.Rotation * MathHelper.DegToRad) * new Vector3(c * ins.ColumnSpacing, r * ins.RowSpacing, 0));
                        Xform inner = new Xform { M = m, T = origin + offset };
                        AddBlock(b, t.Then(inner), color, layer, depth);
                    }
            }
            foreach (EntityAttribute a in ins.Attributes)
            {
                // Attributes are drawn from the insert, not the block; hidden ones are skipped,
                // and ByBlock takes the insert's colour.
                if (!a.IsVisible || (a.Flags & AttributeFlags.Hidden) != 0) continue;
                Layer al = a.Layer ?? layer;
                if (OnlyVisible && al != null && (!al.IsVisible || al.IsFrozen)) continue;
                Color ac = ColorOf(a.Color, al, color);
                int h, v;
                Anchor(a.Alignment, out h, out v);
                TextPrim(Convert.ToString(a.Value), a.Alignment == TextAlignment.BaselineLeft ? a.Position : a.AlignmentPoint, a.Height, a.Rotation, a.WidthFactor, h, v, a.Normal, ac, t);
            }
        }

        private void AddBlock(Block b, Xform t, Color byBlock, Layer layer, int depth)
        {
            foreach (EntityObject e in b.Entities)
            {
                // Definitions inside a block are skipped; their values come through the insert's
                // attributes.
                if (e is AttributeDefinition) continue;
                Add(e, t, byBlock, layer, depth + 1);
            }
        }

        /// <summary>Points of a conic from Start to End (count segments; a full one closes).</summary>
        internal static List<Vector3> ConicPoints(Prim p, int count)
        {
            List<Vector3> pts = new List<Vector3>(count + 1);
            double span = p.Full ? MathHelper.TwoPI : p.End - p.Start;
            // Segments scale with the span: count 64 and a quarter turn give 16; at least 2, with
            // n+1 points.
            int n = Math.Max(2, (int)Math.Ceiling(count * Math.Abs(span) / MathHelper.TwoPI));
            for (int i = 0; i <= n; i++)
            {
                double a = p.Start + span * i / n;
                pts.Add(p.Center + p.U * Math.Cos(a) + p.V * Math.Sin(a));
            }
            return pts;
        }
    }
}
