using System;
using System.Collections.Generic;
using System.Globalization;
using LorveLia.Blocks;
using LorveLia.Entities;
using LorveLia.Objects;
using LorveLia.Tables;
using EntityAttribute = LorveLia.Entities.Attribute;

namespace LorveLia.IO
{
    internal sealed partial class DxfWriter
    {
        #region common entity data

        /// <summary>Class entry an entity needs (null for the entities every version knows).</summary>
        private static string ClassOf(EntityObject e)
        {
            // Only these types need a class entry. Underlays take the name of their definition's
            // kind.
            switch (e)
            {
                case Image _: return "IMAGE";
                case Wipeout _: return "WIPEOUT";
                case Mesh _: return "MESH";
                case Helix _: return "HELIX";
                case AcadTable _: return "ACAD_TABLE";
                case ArcLengthDimension _: return "ARC_DIMENSION";
                case Surface _: return "SURFACE";
                case Underlay u: return UnderlayName(u);
            }
            return null;
        }

        private static string UnderlayName(Underlay u)
        {
            // An underlay without a definition is named as a PDF underlay.
            UnderlayType t = u.Definition != null ? u.Definition.Type : UnderlayType.PDF;
            return t == UnderlayType.DWF ? "DWFUNDERLAY" : t == UnderlayType.DGN ? "DGNUNDERLAY" : "PDFUNDERLAY";
        }

        /// <summary>
        /// Any vector with X and Y near zero and a positive Z counts as the default normal,
        /// whatever its length, e.g. (0,0,5).
        /// </summary>
        private static bool IsUnitZ(Vector3 n) => Math.Abs(n.X) < 1e-12 && Math.Abs(n.Y) < 1e-12 && n.Z > 0;

        private void Normal(Vector3 n)
        {
            // 210 is left out for NaN, zero-length and default +Z normals.
            if (n.IsNaN || n.Modulus() < 1e-12 || IsUnitZ(n)) return;
            Point(210, n);
        }

        /// <summary>
        /// For the default normal, OCS and WCS coincide, so no conversion is done.
        /// </summary>
        private static Vector3 Wcs(Vector3 ocs, Vector3 normal) => IsUnitZ(normal) ? ocs : EntityGeometry.OcsToWcs(ocs, normal);
        private static Vector3 Wcs(Vector2 ocs, double elevation, Vector3 normal) => Wcs(new Vector3(ocs.X, ocs.Y, elevation), normal);

        /// <summary>0 TYPE, handle, reactors, owner, AcDbEntity and the layer/linetype/colour/lineweight/transparency/visibility codes.</summary>
        private void Head(string type, DxfObject o, string owner, bool paper, Layer layer, Linetype linetype, AciColor color,
            Lineweight lineweight, Transparency transparency, double ltScale, bool visible)
        {
            w.Write(0, type);
            w.WriteHandle(5, o.Handle);
            List<object> sources;
            // A reactor group is written only for objects registered in reactorSources.
            if (reactorSources.TryGetValue(o, out sources))
            {
                List<string> hs = new List<string>();
                foreach (object s in sources) hs.Add(HandleOf(s as DxfObject));
                Reactors(hs);
            }
            w.WriteHandle(330, owner);
            w.Write(100, "AcDbEntity");
            // 67 appears only for paper space entities.
            if (paper) w.Write(67, (short)1);
            w.Write(8, L(layer).Name);
            Linetype lt = LT(linetype);
            if (!lt.IsByLayer) w.Write(6, lt.Name);
            if (color != null && !color.IsByLayer)
            {
                w.Write(62, color.Index);
                // True colour (420) is written only from R2004 on. Earlier versions keep only the
                // index in 62.
                if (color.UseTrueColor && R2004) w.Write(420, AciColor.ToTrueColor(color));
            }
            if (lineweight != Lineweight.ByLayer) w.Write(370, (short)lineweight);
            // Scale 1 and non-positive scales are not written.
            if (Math.Abs(ltScale - 1.0) > 1e-12 && ltScale > 0) w.Write(48, ltScale);
            if (!visible) w.Write(60, (short)1);
            // Transparency is written only from R2004 on, and only when it isn't ByLayer.
            if (R2004 && transparency != null && !transparency.IsByLayer) w.Write(440, Transparency.ToAlphaValue(transparency));
        }

        private void Head(string type, EntityObject e, string owner, bool paper)
        {
            Head(type, e, owner, paper, e.Layer, e.Linetype, e.Color, e.Lineweight, e.Transparency, e.LinetypeScale, e.IsVisible);
        }

        /// <summary>The short head of VERTEX and SEQEND records.</summary>
        private void SubHead(string type, DxfObject o, string owner, bool paper, EntityObject parent)
        {
            // VERTEX and SEQEND take the parent's properties and never carry transparency.
            Head(type, o, owner, paper, parent.Layer, parent.Linetype, parent.Color, parent.Lineweight, null, parent.LinetypeScale, parent.IsVisible);
        }

        private void SeqEnd(EndSequence s, EntityObject parent, bool paper)
        {
            SubHead("SEQEND", s, parent.Handle, paper, parent);
        }

        #endregion

        /// <summary>Writes one entity through a buffer: an entity whose data can't be written is left out whole.</summary>
        private void WriteEntity(EntityObject e, string owner, bool paper)
        {
            // An entity without a handle is left out, and it is not counted in skipped.
            if (e == null || string.IsNullOrEmpty(e.Handle)) return;
            // Everything the entity writes, including nested records, goes to a memory buffer
            // until the entity is complete.
            System.IO.Stream target = w.Output;
            System.IO.MemoryStream buffer = new System.IO.MemoryStream();
            w.Output = buffer;
            bool ok = false;
            try
            {
                WriteEntityData(e, owner, paper);
                ok = true;
            }
            catch (Exception)
            {
                // A failed entity leaves no partial record in the file. This counter is the only
                // trace that it was dropped.
                skipped++;
            }
            finally
            {
                // Restored even on failure, so later entities still go to the real stream.
                w.Output = target;
            }
            // The buffer reaches the output only when the whole entity succeeded.
            if (ok) buffer.WriteTo(target);
        }

        /// <summary>Number of entities left out because their data could not be written.</summary>
        private int skipped;

        private void WriteEntityData(EntityObject e, string owner, bool paper)
        {
            // Cases match in order, so a type derived from another listed type must stay above it.
            switch (e)
            {
                case Line l:
                    Head("LINE", e, owner, paper);
                    w.Write(100, "AcDbLine");
                    if (l.Thickness != 0) w.Write(39, l.Thickness);
                    Point(10, l.StartPoint);
                    Point(11, l.EndPoint);
                    Normal(e.Normal);
                    break;
                case Point p:
                    Head("POINT", e, owner, paper);
                    w.Write(100, "AcDbPoint");
                    Point(10, p.Position);
                    if (p.Thickness != 0) w.Write(39, p.Thickness);
                    Normal(e.Normal);
                    if (p.Rotation != 0) w.Write(50, p.Rotation);
                    break;
                case Arc a:
                    Head("ARC", e, owner, paper);
                    w.Write(100, "AcDbCircle");
                    if (a.Thickness != 0) w.Write(39, a.Thickness);
                    Point(10, a.Center);
                    w.Write(40, a.Radius);
                    Normal(e.Normal);
                    w.Write(100, "AcDbArc");
                    w.Write(50, a.StartAngle);
                    w.Write(51, a.EndAngle);
                    break;
                case Circle c:
                    Head("CIRCLE", e, owner, paper);
                    w.Write(100, "AcDbCircle");
                    if (c.Thickness != 0) w.Write(39, c.Thickness);
                    Point(10, c.Center);
                    w.Write(40, c.Radius);
                    Normal(e.Normal);
                    break;
                case Ellipse el: WriteEllipse(el, owner, paper); break;
                case Ray r:
                    Head("RAY", e, owner, paper);
                    w.Write(100, "AcDbRay");
                    Point(10, r.Origin);
                    // The direction is written as a unit vector.
                    Point(11, Unit(r.Direction));
                    break;
                case XLine x:
                    Head("XLINE", e, owner, paper);
                    w.Write(100, "AcDbXline");
                    Point(10, x.Origin);
                    Point(11, Unit(x.Direction));
                    break;
                // These writers emit their own XData before any VERTEX, ATTRIB or SEQEND records
                // that follow. They return so the shared tail below does not run.
                case LwPolyline lw: WriteLwPolyline(lw, owner, paper); return;
                case Polyline pl: WritePolyline(pl, owner, paper); return;
                case PolyfaceMesh pm: WritePolyfaceMesh(pm, owner, paper); return;
                case Helix hx: WriteHelix(hx, owner, paper); break;
                case Spline s: WriteSpline(s, owner, paper); break;
                case Face3D f:
                    Head("3DFACE", e, owner, paper);
                    w.Write(100, "AcDbFace");
                    Point(10, f.FirstVertex);
                    Point(11, f.SecondVertex);
                    Point(12, f.ThirdVertex);
                    Point(13, f.FourthVertex);
                    w.Write(70, (short)f.EdgeFlags);
                    break;
                case Solid so: WriteTrace("SOLID", so, so.FirstVertex, so.SecondVertex, so.ThirdVertex, so.FourthVertex, so.Thickness, owner, paper); break;
                case Trace tr: WriteTrace("TRACE", tr, tr.FirstVertex, tr.SecondVertex, tr.ThirdVertex, tr.FourthVertex, tr.Thickness, owner, paper); break;
                case Wipeout wo: WriteWipeout(wo, owner, paper); break;
                case Image img: WriteImage(img, owner, paper); break;
                case Mesh m: WriteMesh(m, owner, paper); break;
                case MLine ml: WriteMLine(ml, owner, paper); break;
                case Underlay u: WriteUnderlay(u, owner, paper); break;
                case Viewport v: WriteViewport(v, owner, paper); break;
                case Ole2Frame o: WriteOle2Frame(o, owner, paper); break;
                case Region rg: WriteModeler("REGION", rg, rg.ModelerVersion, rg.ProprietaryDataLines, owner, paper); break;
                case Body bd: WriteModeler("BODY", bd, bd.ModelerVersion, bd.ProprietaryDataLines, owner, paper); break;
                case Solid3D s3:
                    WriteModeler("3DSOLID", s3, s3.ModelerVersion, s3.ProprietaryDataLines, owner, paper);
                    // 3DSOLID adds its own subclass after the modeler data, and its handle is
                    // always 0.
                    w.Write(100, "AcDb3dSolid");
                    w.WriteHandle(350, "0");
                    break;
                case Surface sf:
                    WriteModeler("SURFACE", sf, sf.ModelerVersion, sf.ProprietaryDataLines, owner, paper);
                    w.Write(100, "AcDbSurface");
                    w.Write(71, sf.UIsolines);
                    w.Write(72, sf.VIsolines);
                    break;
                case AcadProxyEntity px: WriteProxy(px, owner, paper); break;
                case AcadTable t: WriteAcadTable(t, owner, paper); break;
                case Text t: WriteText(t, owner, paper); break;
                case MText mt: WriteMText(mt, owner, paper); break;
                case AttributeDefinition ad: WriteAttDef(ad, owner, paper); break;
                case Dimension d: WriteDimension(d, owner, paper); break;
                case Leader ld: WriteLeader(ld, owner, paper); break;
                case Tolerance tol: WriteTolerance(tol, owner, paper); break;
                case Hatch h: WriteHatch(h, owner, paper); break;
                case Insert ins: WriteInsert(ins, owner, paper); return;
                // A type with no case writes nothing. Its empty buffer still counts as success, so
                // it is not added to skipped.
                default: return;
            }
            // XData closes the record for every case that breaks out of the switch.
            WriteXData(e);
            Leader leader = e as Leader;
            EntityObject annotation;
            // The annotation goes through WriteEntity again, so it lands in this leader's buffer
            // right after the leader. If the annotation fails, the inner call catches the failure
            // and drops only the annotation.
            if (leader != null && leaderAnnotations.TryGetValue(leader, out annotation)) WriteEntity(annotation, owner, paper);
        }

        /// <summary>
        /// A zero-length vector becomes +X instead of being divided by zero.
        /// </summary>
        private static Vector3 Unit(Vector3 v)
        {
            double m = v.Modulus();
            return m < 1e-15 ? Vector3.UnitX : v / m;
        }

        #region curves

        private void WriteEllipse(Ellipse el, string owner, bool paper)
        {
            Head("ELLIPSE", el, owner, paper);
            w.Write(100, "AcDbEllipse");
            Vector3 n = el.Normal;
            // Axes are stored as full lengths and DXF works with semi-axes. For example, MajorAxis
            // 10 and MinorAxis 4 give a = 5, b = 2 and ratio 0.4.
            double a = el.MajorAxis / 2.0, b = el.MinorAxis / 2.0;
            double rot = el.Rotation * MathHelper.DegToRad;
            double start = el.StartParameter, end = el.EndParameter;
            if (el.IsFullEllipse) { start = 0.0; end = MathHelper.TwoPI; }
            if (b > a)
            {
                // DXF needs the major axis to be the longer one: swap the axes and shift the parameters
                double t = a; a = b; b = t;
                // For example, a 4 × 10 ellipse at 0° is written as a 10 × 4 ellipse rotated 90°.
                rot += Math.PI / 2.0;
                if (!el.IsFullEllipse) { start -= Math.PI / 2.0; end -= Math.PI / 2.0; }
            }
            // a = 0 gives ratio 1. A non-positive b gives 1e-6, because the ratio must stay
            // positive. The ratio is capped at 1 when written.
            double ratio = a > 0 ? b / a : 1.0;
            if (ratio <= 0) ratio = 1e-6;
            Vector3 axis = new Vector3(a * Math.Cos(rot), a * Math.Sin(rot), 0.0);
            Point(10, Wcs(el.Center, n));
            // The major axis end is converted to WCS unless the normal is the default.
            Point(11, IsUnitZ(n) ? axis : EntityGeometry.OcsToWcs(axis, n));
            Normal(n);
            w.Write(40, Math.Min(1.0, ratio));
            w.Write(41, EntityGeometry.NormalizeRad(start));
            double e2 = EntityGeometry.NormalizeRad(end);
            // A partial ellipse whose start and end normalize to the same angle gets end + 2π, so
            // it is written as a full turn, not an empty arc. For example, start = end = π/2 gives
            // 41 = π/2 and 42 = 5π/2.
            if (!el.IsFullEllipse && Math.Abs(e2 - EntityGeometry.NormalizeRad(start)) < 1e-12) e2 += MathHelper.TwoPI;
            w.Write(42, el.IsFullEllipse ? MathHelper.TwoPI : e2);
        }

        private void WriteLwPolyline(LwPolyline pl, string owner, bool paper)
        {
            Head("LWPOLYLINE", pl, owner, paper);
            w.Write(100, "AcDbPolyline");
            w.Write(90, pl.Vertexes.Count);
            w.Write(70, (short)(pl.IsClosed ? 1 : 0));
            // Constant width (43) is used only when start and end widths match and are non-zero,
            // and every vertex either repeats them or has zero widths. Per-vertex widths are then
            // dropped.
            bool anyWidth = false, constant = pl.StartWidth == pl.EndWidth && pl.StartWidth != 0;
            foreach (LwPolylineVertex v in pl.Vertexes)
            {
                if (v.StartWidth != 0 || v.EndWidth != 0) anyWidth = true;
                if (!((v.StartWidth == pl.StartWidth && v.EndWidth == pl.EndWidth) || (v.StartWidth == 0 && v.EndWidth == 0))) constant = false;
            }
            if (constant) { w.Write(43, pl.StartWidth); anyWidth = false; }
            if (pl.Elevation != 0) w.Write(38, pl.Elevation);
            if (pl.Thickness != 0) w.Write(39, pl.Thickness);
            foreach (LwPolylineVertex v in pl.Vertexes)
            {
                Point(10, v.Position);
                if (anyWidth) { w.Write(40, v.StartWidth); w.Write(41, v.EndWidth); }
                if (v.Bulge != 0) w.Write(42, v.Bulge);
            }
            Normal(pl.Normal);
            // XData is written here because the shared tail is skipped for this type.
            WriteXData(pl);
        }

        private void WritePolyline(Polyline pl, string owner, bool paper)
        {
            bool mesh = pl.IsMesh, is3d = pl.Is3D;
            Head("POLYLINE", pl, owner, paper);
            w.Write(100, mesh ? "AcDbPolygonMesh" : is3d ? "AcDb3dPolyline" : "AcDb2dPolyline");
            // 66 = 1 tells readers that VERTEX records and a SEQEND follow.
            w.Write(66, (short)1);
            // Only the elevation goes in Z here. 3D polylines keep 0.
            Point(10, new Vector3(0, 0, is3d ? 0.0 : pl.Elevation));
            if (pl.Thickness != 0) w.Write(39, pl.Thickness);
            w.Write(70, (short)pl.Flags);
            if (!is3d)
            {
                if (pl.StartWidth != 0) w.Write(40, pl.StartWidth);
                if (pl.EndWidth != 0) w.Write(41, pl.EndWidth);
            }
            if (mesh)
            {
                w.Write(71, pl.MVertexCount);
                w.Write(72, pl.NVertexCount);
            }
            if (pl.SmoothSurfaceMDensity != 0) w.Write(73, pl.SmoothSurfaceMDensity);
            if (pl.SmoothSurfaceNDensity != 0) w.Write(74, pl.SmoothSurfaceNDensity);
            if (!is3d) Normal(pl.Normal);
            // XData must precede the first VERTEX.
            WriteXData(pl);
            foreach (PolylineVertex v in pl.Vertexes)
            {
                SubHead("VERTEX", v, pl.Handle, paper, pl);
                w.Write(100, "AcDbVertex");
                w.Write(100, mesh ? "AcDbPolygonMeshVertex" : is3d ? "AcDb3dPolylineVertex" : "AcDb2dVertex");
                Point(10, v.Position);
                if (!is3d)
                {
                    if (v.StartWidth != 0) w.Write(40, v.StartWidth);
                    if (v.EndWidth != 0) w.Write(41, v.EndWidth);
                    if (v.Bulge != 0) w.Write(42, v.Bulge);
                }
                VertexTypeFlags f = v.Flags;
                // The vertex flag for the polyline's kind is forced on, whatever the vertex holds.
                if (mesh) f |= VertexTypeFlags.Polygon3dMesh;
                else if (is3d) f |= VertexTypeFlags.Polyline3dVertex;
                w.Write(70, (short)f);
                WriteXData(v);
            }
            SeqEnd(pl.EndSequence, pl, paper);
        }

        private void WritePolyfaceMesh(PolyfaceMesh pm, string owner, bool paper)
        {
            Head("POLYLINE", pm, owner, paper);
            w.Write(100, "AcDbPolyFaceMesh");
            w.Write(66, (short)1);
            Point(10, Vector3.Zero);
            // Flag 64 marks this POLYLINE as a polyface mesh.
            w.Write(70, (short)64);
            w.Write(71, (short)pm.Vertexes.Count);
            w.Write(72, (short)pm.Faces.Count);
            WriteXData(pm);
            foreach (PolyfaceMeshVertex v in pm.Vertexes)
            {
                SubHead("VERTEX", v, pm.Handle, paper, pm);
                w.Write(100, "AcDbVertex");
                w.Write(100, "AcDbPolyFaceMeshVertex");
                Point(10, v.Location);
                // 192 marks a position vertex. Face records below use 128.
                w.Write(70, (short)192);
            }
            foreach (PolyfaceMeshFace f in pm.Faces)
            {
                SubHead("VERTEX", f, pm.Handle, paper, pm);
                w.Write(100, "AcDbFaceRecord");
                Point(10, Vector3.Zero);
                w.Write(70, (short)128);
                // At most four indexes are written, in codes 71 to 74. Further indexes are
                // dropped.
                for (int i = 0; i < f.VertexIndexes.Count && i < 4; i++) w.Write(71 + i, f.VertexIndexes[i]);
            }
            SeqEnd(pm.EndSequence, pm, paper);
        }

        private void WriteSpline(Spline s, string owner, bool paper)
        {
            Head("SPLINE", s, owner, paper);
            WriteSplineData(s.Degree, s.Flags, s.ControlPoints, s.Knots, s.FitPoints, s.KnotTolerance, s.CtrlPointTolerance, s.FitTolerance,
                s.StartTangent, s.EndTangent, s.Normal);
        }

        private void WriteSplineData(short degree, SplinetypeFlags flags, IReadOnlyList<SplineVertex> ctrl, IReadOnlyList<double> knots,
            IList<Vector3> fit, double knotTol, double ctrlTol, double fitTol, Vector3 startTangent, Vector3 endTangent, Vector3 normal)
        {
            w.Write(100, "AcDbSpline");
            // The normal is written only for planar splines that have a usable normal.
            if ((flags & SplinetypeFlags.Planar) != 0 && !normal.IsNaN && normal.Modulus() > 1e-12) Point(210, normal);
            bool rational = false;
            // Any weight other than 1 makes the spline rational, whatever the stored flags say.
            // Its weights are then written in 41.
            foreach (SplineVertex v in ctrl) if (Math.Abs(v.Weight - 1.0) > 1e-12) rational = true;
            if (rational) flags |= SplinetypeFlags.Rational;
            List<double> k = new List<double>(knots);
            // A knot list without control count + degree + 1 values is replaced by a uniform
            // clamped one. For example, 5 control points of degree 3 need 9 knots.
            if (ctrl.Count > 0 && k.Count != ctrl.Count + degree + 1) k = ClampedKnots(ctrl.Count, degree);
            w.Write(70, (short)flags);
            w.Write(71, degree);
            // The knot count is 0 when there are no control points, matching the knots that are
            // left out below.
            w.Write(72, (short)(ctrl.Count > 0 ? k.Count : 0));
            w.Write(73, (short)ctrl.Count);
            w.Write(74, (short)(fit == null ? 0 : fit.Count));
            // Non-positive tolerances are written as 1e-10.
            w.Write(42, knotTol > 0 ? knotTol : 1e-10);
            w.Write(43, ctrlTol > 0 ? ctrlTol : 1e-10);
            w.Write(44, fitTol > 0 ? fitTol : 1e-10);
            if (fit != null && fit.Count > 0)
            {
                // Tangents are written only for splines with fit points, and only when non-zero.
                if (startTangent.Modulus() > 1e-12) Point(12, startTangent);
                if (endTangent.Modulus() > 1e-12) Point(13, endTangent);
            }
            if (ctrl.Count > 0) foreach (double x in k) w.Write(40, x);
            if (rational) foreach (SplineVertex v in ctrl) w.Write(41, v.Weight);
            foreach (SplineVertex v in ctrl) Point(10, v.Position);
            if (fit != null) foreach (Vector3 f in fit) Point(11, f);
        }

        /// <summary>Uniform clamped knot vector for n control points.</summary>
        private static List<double> ClampedKnots(int n, int degree)
        {
            List<double> k = new List<double>();
            // For example, n = 5 and degree 3 give 0,0,0,0,0.5,1,1,1,1. With n ≤ degree no inner
            // knots are added, and the list has 2·(degree+1) values.
            int inner = n - degree - 1;
            for (int i = 0; i <= degree; i++) k.Add(0.0);
            for (int i = 1; i <= inner; i++) k.Add(i / (double)(inner + 1));
            for (int i = 0; i <= degree; i++) k.Add(1.0);
            return k;
        }

        private void WriteHelix(Helix hx, string owner, bool paper)
        {
            Head("HELIX", hx, owner, paper);
            // the curve itself: a cubic spline through points of the helix
            List<SplineVertex> pts = new List<SplineVertex>();
            foreach (Vector3 p in HelixPoints(hx)) pts.Add(new SplineVertex(p));
            // The sampled helix points become the control points of a clamped cubic, with no fit
            // points.
            WriteSplineData(3, SplinetypeFlags.None, pts, ClampedKnots(pts.Count, 3), null, 1e-10, 1e-10, 1e-10, Vector3.Zero, Vector3.Zero, hx.Normal);
            w.Write(100, "AcDbHelix");
            // Zero release numbers are replaced with fixed defaults.
            w.Write(90, hx.MajorReleaseNumber == 0 ? 29 : hx.MajorReleaseNumber);
            w.Write(91, hx.MaintenanceReleaseNumber == 0 ? 63 : hx.MaintenanceReleaseNumber);
            Point(10, hx.AxixBasePoint);
            Point(11, hx.StartPoint);
            Point(12, Unit(hx.AxixVector));
            w.Write(40, hx.Radius);
            w.Write(41, hx.Turns);
            w.Write(42, hx.TurnHeight);
            w.Write(290, hx.HandedNess);
            w.Write(280, hx.Constraint);
        }

        /// <summary>Points along the helix, 16 a turn (at least 4).</summary>
        internal static List<Vector3> HelixPoints(Helix hx)
        {
            Vector3 axis = Unit(hx.AxixVector);
            Vector3 r0 = hx.StartPoint - hx.AxixBasePoint;
            // The start point is projected off the axis. Its distance from the axis is the start
            // radius.
            r0 = r0 - axis * Vector3.DotProduct(r0, axis);
            double r = r0.Modulus();
            Vector3 u = r < 1e-12 ? Vector3.UnitX : r0 / r;
            // A start point on the axis falls back to +X as the reference direction and to Radius
            // as the start radius.
            if (r < 1e-12) r = hx.Radius;
            Vector3 v = Vector3.CrossProduct(axis, u);
            // Handedness flips the sweep direction.
            if (!hx.HandedNess) v = -v;
            // Turns are kept at least 1e-3, so a zero turn count still gives a short curve.
            double turns = Math.Max(hx.Turns, 1e-3);
            // For example, 2.5 turns give 40 segments and 41 points. Very small turn counts still
            // get 4 segments.
            int n = Math.Max(4, (int)Math.Ceiling(turns * 16));
            double endR = hx.Radius > 0 ? hx.Radius : r;
            List<Vector3> pts = new List<Vector3>(n + 1);
            for (int i = 0; i <= n; i++)
            {
                double f = i / (double)n;
                double a = f * turns * MathHelper.TwoPI;
                // The radius changes linearly from the start radius to Radius. A non-positive
                // Radius keeps the radius constant.
                double rad = r + (endR - r) * f;
                pts.Add(hx.AxixBasePoint + u * (rad * Math.Cos(a)) + v * (rad * Math.Sin(a)) + axis * (f * turns * hx.TurnHeight));
            }
            return pts;
        }

        private void WriteTrace(string type, EntityObject e, Vector3 v1, Vector3 v2, Vector3 v3, Vector3 v4, double thickness, string owner, bool paper)
        {
            Head(type, e, owner, paper);
            w.Write(100, "AcDbTrace");
            Point(10, v1);
            Point(11, v2);
            Point(12, v3);
            Point(13, v4);
            if (thickness != 0) w.Write(39, thickness);
            Normal(e.Normal);
        }

        private void WriteMesh(Mesh m, string owner, bool paper)
        {
            Head("MESH", m, owner, paper);
            w.Write(100, "AcDbSubDMesh");
            w.Write(71, (short)2);
            w.Write(72, (short)0);
            w.Write(91, (int)m.SubdivisionLevel);
            w.Write(92, m.Vertexes.Count);
            foreach (Vector3 v in m.Vertexes) Point(10, v);
            int size = 0;
            // Each face counts one length entry plus its indexes, and a null face counts as an
            // empty face. For example, two triangles give 2 × (1 + 3) = 8.
            foreach (int[] f in m.Faces) size += 1 + (f == null ? 0 : f.Length);
            w.Write(93, size);
            foreach (int[] f in m.Faces)
            {
                int[] face = f ?? new int[0];
                w.Write(90, face.Length);
                foreach (int i in face) w.Write(90, i);
            }
            w.Write(94, m.Edges.Count);
            // Each edge writes both vertex indexes under 90. Code 95 then repeats the edge count
            // for the crease list.
            foreach (MeshEdge e in m.Edges) { w.Write(90, e.StartVertexIndex); w.Write(90, e.EndVertexIndex); }
            w.Write(95, m.Edges.Count);
            foreach (MeshEdge e in m.Edges) w.Write(140, e.Crease);
            // The final 90 of 0 gives an empty override count.
            w.Write(90, 0);
        }

        private void WriteMLine(MLine ml, string owner, bool paper)
        {
            MLineStyle style = MS(ml.Style);
            Vector3 n = ml.Normal;
            Head("MLINE", ml, owner, paper);
            w.Write(100, "AcDbMline");
            w.Write(2, style.Name);
            w.WriteHandle(340, style.Handle);
            w.Write(40, ml.Scale);
            w.Write(70, (short)ml.Justification);
            MLineFlags flags = ml.Flags;
            // Has is set whenever vertices exist, and Closed always follows IsClosed, overriding
            // the stored flags.
            if (ml.Vertexes.Count > 0) flags |= MLineFlags.Has;
            if (ml.IsClosed) flags |= MLineFlags.Closed; else flags &= ~MLineFlags.Closed;
            w.Write(71, (short)flags);
            w.Write(72, (short)ml.Vertexes.Count);
            int elements = style.Elements.Count;
            w.Write(73, (short)elements);
            // With no vertices, the start point is the OCS origin at the elevation.
            Vector3 start = ml.Vertexes.Count > 0 ? Wcs(ml.Vertexes[0].Location, ml.Elevation, n) : Wcs(Vector2.Zero, ml.Elevation, n);
            Point(10, start);
            // Unlike Normal(), this always writes 210, using +Z for a default or zero normal.
            Point(210, IsUnitZ(n) || n.Modulus() < 1e-12 ? Vector3.UnitZ : n);
            foreach (MLineVertex v in ml.Vertexes)
            {
                Point(11, Wcs(v.Location, ml.Elevation, n));
                // Direction and miter are vectors, so they are converted with elevation 0.
                Point(12, Wcs(v.Direction, 0.0, n));
                Point(13, Wcs(v.Miter, 0.0, n));
                for (int k = 0; k < elements; k++)
                {
                    // An element without distances gets a zero parameter count. Area-fill
                    // parameters (75) are always empty.
                    List<double> d = v.Distances != null && k < v.Distances.Length ? v.Distances[k] : null;
                    w.Write(74, (short)(d == null ? 0 : d.Count));
                    if (d != null) foreach (double x in d) w.Write(41, x);
                    w.Write(75, (short)0);
                }
            }
        }

        #endregion

        #region raster, underlay, viewport, OLE, modeler, proxy, table

        private void WriteWipeout(Wipeout wo, string owner, bool paper)
        {
            Vector3 pos, u, v;
            List<Vector2> clip;
            wo.GetDxfVectors(out pos, out u, out v, out clip);
            Head("WIPEOUT", wo, owner, paper);
            w.Write(100, "AcDbRasterImage");
            w.Write(90, 0);
            Point(10, pos);
            Point(11, u);
            Point(12, v);
            // A wipeout uses a 1 × 1 image size and no image definition or reactor (handles 0).
            Point(13, new Vector2(1, 1));
            w.WriteHandle(340, "0");
            w.Write(70, (short)7);
            w.Write(280, (short)1);
            w.Write(281, (short)50);
            w.Write(282, (short)50);
            w.Write(283, (short)0);
            w.WriteHandle(360, "0");
            // A boundary of two vertexes is written as a rectangle. Anything else is written as a
            // polygon.
            WriteClip(clip, wo.ClippingBoundary != null && wo.ClippingBoundary.Vertexes.Count == 2);
            w.Write(100, "AcDbWipeout");
        }

        private void WriteClip(List<Vector2> clip, bool rectangle)
        {
            // A polygon is closed by appending its first point when the last point doesn't already
            // match it. This changes the caller's list.
            if (!rectangle && clip.Count > 2 && !clip[0].Equals(clip[clip.Count - 1], 1e-12)) clip.Add(clip[0]);
            w.Write(71, (short)(rectangle ? 1 : 2));
            w.Write(91, clip.Count);
            foreach (Vector2 c in clip) Point(14, c);
        }

        private void WriteImage(Image img, string owner, bool paper)
        {
            // Without a definition nothing is written. The entity is left out without counting as
            // skipped.
            if (img.Definition == null) return;
            ImageDefinition def = imageDefs.Find(img.Definition.Name);
            Vector3 pos, u, v;
            img.GetDxfVectors(out pos, out u, out v);
            // Non-positive pixel sizes are taken as 1.
            double pw = def.Width > 0 ? def.Width : 1, ph = def.Height > 0 ? def.Height : 1;
            Head("IMAGE", img, owner, paper);
            w.Write(100, "AcDbRasterImage");
            w.Write(90, 0);
            Point(10, pos);
            Point(11, u);
            Point(12, v);
            Point(13, new Vector2(pw, ph));
            w.WriteHandle(340, def.Handle);
            w.Write(70, (short)img.DisplayOptions);
            w.Write(280, (short)(img.Clipping ? 1 : 0));
            w.Write(281, img.Brightness);
            w.Write(282, img.Contrast);
            w.Write(283, img.Fade);
            string reactor;
            imageReactors.TryGetValue(img, out reactor);
            w.WriteHandle(360, reactor);
            List<Vector2> clip = new List<Vector2>();
            bool rect = true;
            ClippingBoundary cb = img.ClippingBoundary;
            if (cb != null && cb.Vertexes.Count >= 2)
            {
                rect = cb.Vertexes.Count == 2;
                // Boundary points are moved into the clip frame: x − 0.5, with y flipped against
                // the height. For example, with height 100, (0, 0) becomes (−0.5, 99.5).
                foreach (Vector2 p in cb.Vertexes) clip.Add(new Vector2(p.X - 0.5, ph - p.Y - 0.5));
            }
            else
            {
                // Without a boundary of at least two points, the clip covers the whole image,
                // corner to corner.
                clip.Add(new Vector2(-0.5, -0.5));
                clip.Add(new Vector2(pw - 0.5, ph - 0.5));
            }
            WriteClip(clip, rect);
            // The clip mode flag exists only from R2010 on.
            if (R2010) w.Write(290, false);
        }

        private void WriteUnderlay(Underlay u, string owner, bool paper)
        {
            // Without a definition nothing is written, as for images.
            if (u.Definition == null) return;
            UnderlayDefinition def = underlayDefs.Find(u.Definition.Name);
            Head(UnderlayName(u), u, owner, paper);
            w.Write(100, "AcDbUnderlayReference");
            w.WriteHandle(340, def.Handle);
            Point(10, Wcs(u.Position, u.Normal));
            w.Write(41, u.Scale.X);
            w.Write(42, u.Scale.Y);
            w.Write(43, u.Scale.Z);
            w.Write(50, u.Rotation);
            // 210 is always written here, using +Z for a default or zero normal.
            Point(210, IsUnitZ(u.Normal) || u.Normal.Modulus() < 1e-12 ? Vector3.UnitZ : u.Normal);
            w.Write(280, (short)u.DisplayOptions);
            w.Write(281, u.Contrast);
            w.Write(282, u.Fade);
            if (u.ClippingBoundary != null)
                foreach (Vector2 p in u.ClippingBoundary.Vertexes) Point(11, p);
        }

        private void WriteViewport(Viewport v, string owner, bool paper)
        {
            Head("VIEWPORT", v, owner, paper);
            w.Write(100, "AcDbViewport");
            Point(10, v.Center);
            w.Write(40, v.Width);
            w.Write(41, v.Height);
            w.Write(68, v.Stacking);
            w.Write(69, v.Id);
            Point(12, v.ViewCenter);
            Point(13, v.SnapBase);
            Point(14, v.SnapSpacing);
            Point(15, v.GridSpacing);
            Point(16, v.ViewDirection);
            Point(17, v.ViewTarget);
            w.Write(42, v.LensLength);
            w.Write(43, v.FrontClipPlane);
            w.Write(44, v.BackClipPlane);
            w.Write(45, v.ViewHeight);
            w.Write(50, v.SnapAngle);
            w.Write(51, v.TwistAngle);
            w.Write(72, v.CircleZoomPercent);
            w.Write(90, v.Status);
            EntityObject clip = v.ClippingBoundary;
            // The clip entity handle is written only for an entity claimed for output. Otherwise 0
            // is written.
            w.WriteHandle(340, clip != null && claimed.Contains(clip) ? clip.Handle : "0");
            w.Write(1, string.Empty);
            w.Write(281, (short)0);
            w.Write(71, (short)1);
            w.Write(74, (short)0);
            Point(110, v.UcsOrigin);
            Point(111, v.UcsXAxis);
            Point(112, v.UcsYAxis);
            w.Write(79, (short)0);
            w.Write(146, v.Elevation);
        }

        private void WriteOle2Frame(Ole2Frame o, string owner, bool paper)
        {
            Head("OLE2FRAME", o, owner, paper);
            w.Write(100, "AcDbOle2Frame");
            // Version 0 is written as 2.
            w.Write(70, (short)(o.OLEVersionNumber == 0 ? 2 : o.OLEVersionNumber));
            w.Write(3, o.OLEObject ?? string.Empty);
            Point(10, o.StartPoint);
            Point(11, o.EndPoint);
            w.Write(71, (short)o.OLEObjectType);
            w.Write(72, (short)o.TileMode);
            int length = 0;
            foreach (string s in o.BinaryData) length += (s ?? string.Empty).Length / 2;
            // Data size is in bytes, two hex characters each, summed over the chunks. For example,
            // chunks of 8 and 4 characters give 6. With no chunks, the stored length is used.
            w.Write(90, o.BinaryData.Count > 0 ? length : o.BinaryDataLenght);
            foreach (string s in o.BinaryData) w.WriteHex(310, s ?? string.Empty);
            w.Write(1, "OLE");
        }

        /// <summary>REGION, BODY, 3DSOLID, SURFACE: the ACIS lines (code 1, continued with code 3 past 255 characters).</summary>
        private void WriteModeler(string type, EntityObject e, short version, List<string> lines, string owner, bool paper)
        {
            Head(type, e, owner, paper);
            w.Write(100, "AcDbModelerGeometry");
            // Version 0 is written as 1.
            w.Write(70, version == 0 ? (short)1 : version);
            foreach (string line in lines)
            {
                string s = line ?? string.Empty;
                w.Write(1, s.Length <= 255 ? s : s.Substring(0, 255));
                // For example, a 600-character line goes out as 1 (255), 3 (255) and 3 (90).
                for (int i = 255; i < s.Length; i += 255) w.Write(3, s.Substring(i, Math.Min(255, s.Length - i)));
            }
        }

        private void WriteProxy(AcadProxyEntity px, string owner, bool paper)
        {
            Head("ACAD_PROXY_ENTITY", px, owner, paper);
            w.Write(100, "AcDbProxyEntity");
            // A zero class id is replaced with a fixed default.
            w.Write(90, px.ProxyEntityClassID == 0 ? 498 : px.ProxyEntityClassID);
            w.Write(91, px.ApplicationEntityClassID);
            int gsize = 0;
            foreach (string s in px.BinaryGraphicsData) gsize += (s ?? string.Empty).Length / 2;
            // Graphics size is in bytes, two hex characters each. With no chunks it falls back to
            // GraphicsDataSize.
            w.Write(92, px.BinaryGraphicsData.Count > 0 ? gsize : px.GraphicsDataSize);
            foreach (string s in px.BinaryGraphicsData) w.WriteHex(310, s ?? string.Empty);
            int esize = 0;
            foreach (string s in px.EntityData) esize += (s ?? string.Empty).Length / 2;
            // Entity data size is in bits, hence the × 8. For example, 10 hex characters give 40.
            w.Write(93, px.EntityData.Count > 0 ? esize * 8 : px.EntityDataSize);
            foreach (string s in px.EntityData) w.WriteHex(310, s ?? string.Empty);
            // Object ids not among the handles used in this file are written as 0.
            foreach (string h in px.ObjectIds) w.WriteHandle(330, usedHandles.Contains(h ?? string.Empty) ? h : "0");
            w.Write(94, 0);
            w.Write(95, px.ObjectDrawingFormat);
            w.Write(70, (short)(px.OriginalDataFormatDxf ? 1 : 0));
        }

        /// <summary>ACAD_TABLE as a block reference to its anonymous block with the table grid (rows, columns, sizes from the block extents).</summary>
        private void WriteAcadTable(AcadTable t, string owner, bool paper)
        {
            Block b = B(t.Block);
            // A table without its block writes nothing.
            if (b == null) return;
            int rows = Math.Max(1, t.RowCount), cols = Math.Max(1, t.ColumnCount);
            BoundingBox box = new BoundingBox();
            foreach (EntityObject e in b.Entities) AddBounds(e, box, 1);
            // An empty block gives one unit per row and column. Sizes never go below 1e-6.
            double width = box.IsEmpty ? cols : Math.Max(1e-6, box.MaxX - box.MinX);
            double height = box.IsEmpty ? rows : Math.Max(1e-6, box.MaxY - box.MinY);
            Head("ACAD_TABLE", t, owner, paper);
            w.Write(100, "AcDbBlockReference");
            w.Write(2, b.Name);
            Point(10, t.Position);
            w.Write(100, "AcDbTable");
            w.Write(280, (short)0);
            w.WriteHandle(342, "0");
            w.WriteHandle(343, b.Record.Handle);
            double a = t.Rotation * MathHelper.DegToRad;
            Point(11, new Vector3(Math.Cos(a), Math.Sin(a), 0));
            w.Write(90, 22);
            w.Write(91, rows);
            w.Write(92, cols);
            w.Write(93, 0);
            w.Write(94, 0);
            w.Write(95, 0);
            w.Write(96, 0);
            // Rows and columns share the extents equally. For example, a 30 × 10 box with 2 rows
            // and 3 columns gives heights 5, 5 and widths 10, 10, 10.
            for (int r = 0; r < rows; r++) w.Write(141, height / rows);
            for (int c = 0; c < cols; c++) w.Write(142, width / cols);
            // Every cell gets the same default record with empty text.
            for (int i = 0; i < rows * cols; i++)
            {
                w.Write(171, (short)1);
                w.Write(172, (short)0);
                w.Write(173, (short)0);
                w.Write(174, (short)0);
                w.Write(175, (short)1);
                w.Write(176, (short)1);
                w.Write(91, 0);
                w.Write(178, (short)0);
                w.Write(145, 0.0);
                w.Write(1, string.Empty);
            }
        }

        #endregion

        #region text

        private static short Halign(TextAlignment a) => TextAlignmentCodes.Horizontal(a);
        private static short Valign(TextAlignment a) => TextAlignmentCodes.Vertical(a);

        /// <summary>The AcDbText part shared by TEXT, ATTRIB and ATTDEF (without the vertical alignment).</summary>
        private void TextBody(string value, Vector3 position, Vector3 alignment, double height, double rotation, double widthFactor,
            double oblique, TextStyle style, short generation, TextAlignment align, double thickness, Vector3 normal)
        {
            w.Write(100, "AcDbText");
            if (thickness != 0) w.Write(39, thickness);
            Point(10, position);
            // Non-positive heights are written as 1.
            w.Write(40, height > 0 ? height : 1.0);
            w.Write(1, value ?? string.Empty);
            if (rotation != 0) w.Write(50, rotation);
            // Width factor 1 and non-positive factors are not written.
            if (Math.Abs(widthFactor - 1.0) > 1e-12 && widthFactor > 0) w.Write(41, widthFactor);
            if (oblique != 0) w.Write(51, oblique);
            w.Write(7, TS(style).Name);
            if (generation != 0) w.Write(71, generation);
            short h = Halign(align);
            if (h != 0) w.Write(72, h);
            // The alignment point (11) is written for every alignment except BaselineLeft.
            if (align != TextAlignment.BaselineLeft) Point(11, alignment);
            Normal(normal);
        }

        private void WriteText(Text t, string owner, bool paper)
        {
            Head("TEXT", t, owner, paper);
            // Generation flags are 2 for backward and 4 for upside down.
            short gen = (short)((t.IsBackward ? 2 : 0) | (t.IsUpsideDown ? 4 : 0));
            TextBody(t.Value, t.Position, t.AlignmentPoint, t.Height, t.Rotation, t.WidthFactor, t.ObliqueAngle, t.Style, gen, t.Alignment, t.Thickness, t.Normal);
            // Vertical alignment (73) belongs to a second AcDbText subclass after the shared part.
            w.Write(100, "AcDbText");
            short v = Valign(t.Alignment);
            if (v != 0) w.Write(73, v);
        }

        private void WriteAttDef(AttributeDefinition a, string owner, bool paper)
        {
            Head("ATTDEF", a, owner, paper);
            // The value is formatted with the invariant culture, so numbers don't depend on the
            // machine's locale.
            TextBody(Convert.ToString(a.Value, CultureInfo.InvariantCulture), a.Position, a.AlignmentPoint, a.Height, a.Rotation, a.WidthFactor,
                a.ObliqueAngle, a.Style, 0, a.Alignment, 0, a.Normal);
            w.Write(100, "AcDbAttributeDefinition");
            w.Write(3, a.Prompt ?? string.Empty);
            w.Write(2, a.Tag);
            w.Write(70, (short)a.Flags);
            short v = Valign(a.Alignment);
            if (v != 0) w.Write(74, v);
        }

        private void WriteAttribute(EntityAttribute a, string owner, bool paper)
        {
            // An ATTRIB takes its own properties, not the insert's.
            Head("ATTRIB", a, owner, paper, a.Layer, a.Linetype, a.Color, a.Lineweight, a.Transparency, a.LinetypeScale, a.IsVisible);
            TextBody(Convert.ToString(a.Value, CultureInfo.InvariantCulture), a.Position, a.AlignmentPoint, a.Height, a.Rotation, a.WidthFactor,
                a.ObliqueAngle, a.Style, 0, a.Alignment, 0, a.Normal);
            w.Write(100, "AcDbAttribute");
            w.Write(2, a.Tag);
            AttributeFlags f = a.Flags;
            // A hidden attribute is flagged whatever its stored flags say.
            if (!a.IsVisible) f |= AttributeFlags.Hidden;
            w.Write(70, (short)f);
            short v = Valign(a.Alignment);
            if (v != 0) w.Write(74, v);
            // Attributes bypass WriteEntityData, so their XData is written here.
            WriteXData(a);
        }

        private void WriteMText(MText m, string owner, bool paper)
        {
            Vector3 n = m.Normal;
            Head("MTEXT", m, owner, paper);
            w.Write(100, "AcDbMText");
            Point(10, Wcs(m.Position, n));
            w.Write(40, m.Height > 0 ? m.Height : 1.0);
            w.Write(41, m.RectangleWidth);
            w.Write(71, (short)m.AttachmentPoint);
            w.Write(72, (short)m.DrawingDirection);
            string value = m.Value ?? string.Empty;
            int i = 0;
            // The text goes out in 250-character chunks under code 3, with the remainder under
            // code 1. For example, 600 characters give 3 (250), 3 (250), 1 (100). An empty value
            // gives one empty code 1.
            while (value.Length - i > 250)
            {
                int len = 250;
                // A chunk never ends on a high surrogate, so surrogate pairs are never split.
                if (char.IsHighSurrogate(value[i + len - 1])) len--;
                w.Write(3, value.Substring(i, len));
                i += len;
            }
            w.Write(1, value.Substring(i));
            w.Write(7, TS(m.Style).Name);
            Normal(n);
            double a = m.Rotation * MathHelper.DegToRad;
            Vector3 dir = new Vector3(Math.Cos(a), Math.Sin(a), 0);
            // The direction comes from the rotation in degrees and is converted to WCS unless the
            // normal is the default.
            Point(11, IsUnitZ(n) ? dir : EntityGeometry.OcsToWcs(dir, n));
            w.Write(73, (short)m.LineSpacingStyle);
            w.Write(44, m.LineSpacingFactor);
        }

        #endregion

        #region dimensions, leader, tolerance

        private void WriteDimension(Dimension d, string owner, bool paper)
        {
            Block block = d.Block != null ? B(d.Block) : null;
            // A dimension without its own block uses the one built for it in dimBlocks. With
            // neither, the block name is empty.
            if (block == null) { Block built; if (dimBlocks.TryGetValue(d, out built)) block = B(built); }
            Vector3 n = d.Normal;
            double z = d.Elevation;
            ArcLengthDimension arcDim = d as ArcLengthDimension;
            Head(arcDim != null ? "ARC_DIMENSION" : "DIMENSION", d, owner, paper);
            w.Write(100, "AcDbDimension");
            // Code 280 exists only from R2010 on.
            if (R2010) w.Write(280, (short)0);
            w.Write(2, block != null ? block.Name : string.Empty);
            Vector3 def = d.DefinitionPoint;
            short type = (short)d.DimensionType;
            switch (d)
            {
                // Radial, ordinate and 2-line angular dimensions take the definition point from
                // their own geometry at the elevation.
                case RadialDimension rd: def = new Vector3(rd.CenterPoint.X, rd.CenterPoint.Y, z); break;
                case OrdinateDimension od: def = new Vector3(od.Origin.X, od.Origin.Y, z); break;
                case Angular2LineDimension a2: def = new Vector3(a2.EndSecondLine.X, a2.EndSecondLine.Y, z); break;
            }
            Point(10, Wcs(new Vector3(def.X, def.Y, z), n));
            Point(11, new Vector3(d.TextReferencePoint.X, d.TextReferencePoint.Y, z));
            if (d.InsertionPoint.Modulus() > 0) Point(12, d.InsertionPoint);
            // Bit 32 is always set. Arc-length dimensions write no type bits, and ordinate
            // dimensions along X add 64.
            int flags = (arcDim != null ? 0 : type) | 32;
            OrdinateDimension ord = d as OrdinateDimension;
            if (ord != null && ord.Axis == OrdinateDimensionAxis.X) flags |= 64;
            w.Write(70, (short)flags);
            w.Write(71, (short)d.AttachmentPoint);
            w.Write(72, (short)d.LineSpacingStyle);
            w.Write(41, d.LineSpacingFactor);
            double measurement;
            // A measurement that throws or isn't finite leaves 42 out instead of failing the
            // entity.
            try { measurement = d.Measurement; } catch { measurement = 0.0; }
            if (!double.IsNaN(measurement) && !double.IsInfinity(measurement)) w.Write(42, measurement);
            if (!string.IsNullOrEmpty(d.UserText)) w.Write(1, d.UserText);
            if (d.TextRotation != 0) w.Write(53, d.TextRotation);
            Normal(n);
            w.Write(3, DS(d.Style).Name);
            switch (d)
            {
                // Because cases match in order, a LinearDimension writes the aligned subclass
                // followed by the rotated one.
                case LinearDimension ld:
                    w.Write(100, "AcDbAlignedDimension");
                    Point(13, Wcs(ld.FirstReferencePoint, z, n));
                    Point(14, Wcs(ld.SecondReferencePoint, z, n));
                    w.Write(50, ld.Rotation);
                    w.Write(100, "AcDbRotatedDimension");
                    break;
                case AlignedDimension ad:
                    w.Write(100, "AcDbAlignedDimension");
                    Point(13, Wcs(ad.FirstReferencePoint, z, n));
                    Point(14, Wcs(ad.SecondReferencePoint, z, n));
                    break;
                case Angular2LineDimension a2:
                    w.Write(100, "AcDb2LineAngularDimension");
                    Point(13, Wcs(a2.StartFirstLine, z, n));
                    Point(14, Wcs(a2.EndFirstLine, z, n));
                    Point(15, Wcs(a2.StartSecondLine, z, n));
                    Point(16, new Vector3(a2.ArcDefinitionPoint.X, a2.ArcDefinitionPoint.Y, z));
                    break;
                case DiametricDimension dd:
                    w.Write(100, "AcDbDiametricDimension");
                    Point(15, Wcs(dd.ReferencePoint, z, n));
                    w.Write(40, 0.0);
                    break;
                case RadialDimension rd:
                    w.Write(100, "AcDbRadialDimension");
                    Point(15, Wcs(rd.ReferencePoint, z, n));
                    w.Write(40, 0.0);
                    break;
                case Angular3PointDimension a3:
                    w.Write(100, "AcDb3PointAngularDimension");
                    Point(13, Wcs(a3.StartPoint, z, n));
                    Point(14, Wcs(a3.EndPoint, z, n));
                    Point(15, Wcs(a3.CenterPoint, z, n));
                    break;
                case OrdinateDimension od:
                    w.Write(100, "AcDbOrdinateDimension");
                    Point(13, Wcs(od.FeaturePoint, z, n));
                    Point(14, Wcs(od.LeaderEndPoint, z, n));
                    break;
                case ArcLengthDimension al:
                    w.Write(100, "AcDbArcDimension");
                    Point(13, Wcs(al.StartPoint, z, n));
                    Point(14, Wcs(al.EndPoint, z, n));
                    Point(15, Wcs(al.CenterPoint, z, n));
                    // Arc-length angles are held in degrees and written in radians.
                    w.Write(40, al.StartAngle * MathHelper.DegToRad);
                    w.Write(41, al.EndAngle * MathHelper.DegToRad);
                    w.Write(70, (short)0);
                    w.Write(71, (short)0);
                    break;
            }
        }

        private void WriteLeader(Leader l, string owner, bool paper)
        {
            Vector3 n = l.Normal;
            DimensionStyle style = DS(l.Style);
            EntityObject annotation = l.Annotation;
            // The annotation is referenced only if it is claimed for output.
            bool hasAnnotation = annotation != null && claimed.Contains(annotation);
            Head("LEADER", l, owner, paper);
            w.Write(100, "AcDbLeader");
            w.Write(3, style.Name);
            w.Write(71, (short)(l.ShowArrowhead ? 1 : 0));
            w.Write(72, (short)(l.PathType == LeaderPathType.Spline ? 1 : 0));
            short creation = 3;
            // Creation flag values are 0 for MText, 1 for Tolerance, 2 for Insert, and 3 for no
            // annotation or any other type.
            if (hasAnnotation) creation = annotation is MText ? (short)0 : annotation is Tolerance ? (short)1 : annotation is Insert ? (short)2 : (short)3;
            w.Write(73, creation);
            w.Write(74, (short)(l.HookDirection > 0 ? 1 : 0));
            w.Write(75, (short)(l.HasHookline ? 1 : 0));
            w.Write(40, style.TextHeight);
            w.Write(41, 0.0);
            w.Write(76, (short)l.Vertexes.Count);
            foreach (Vector2 v in l.Vertexes) Point(10, Wcs(v, l.Elevation, n));
            // Code 77 is written only for a colour that isn't ByLayer.
            if (l.LineColor != null && !l.LineColor.IsByLayer) w.Write(77, l.LineColor.Index);
            if (hasAnnotation) w.WriteHandle(340, annotation.Handle);
            Point(210, IsUnitZ(n) || n.Modulus() < 1e-12 ? Vector3.UnitZ : n);
            // The horizontal direction is the OCS X axis expressed in WCS.
            Point(211, IsUnitZ(n) ? Vector3.UnitX : EntityGeometry.OcsToWcs(Vector3.UnitX, n));
            Point(212, Vector3.Zero);
            Point(213, new Vector3(l.Offset.X, l.Offset.Y, 0));
        }

        private void WriteTolerance(Tolerance t, string owner, bool paper)
        {
            Vector3 n = t.Normal;
            Head("TOLERANCE", t, owner, paper);
            w.Write(100, "AcDbFcf");
            w.Write(3, DS(t.Style).Name);
            Point(10, Wcs(t.Position, n));
            w.Write(1, t.ToStringRepresentation());
            Normal(n);
            double a = t.Rotation * MathHelper.DegToRad;
            Vector3 dir = new Vector3(Math.Cos(a), Math.Sin(a), 0);
            Point(11, IsUnitZ(n) ? dir : EntityGeometry.OcsToWcs(dir, n));
        }

        #endregion

        #region hatch

        private void WriteHatch(Hatch h, string owner, bool paper)
        {
            HatchPattern pattern = h.Pattern;
            HatchGradientPattern gradient = pattern as HatchGradientPattern;
            // A gradient, a solid fill type, or a pattern named SOLID in any case is written as
            // solid.
            bool solid = gradient != null || pattern.Fill == HatchFillType.SolidFill
                || string.Equals(pattern.Name, "SOLID", StringComparison.OrdinalIgnoreCase);
            Head("HATCH", h, owner, paper);
            w.Write(100, "AcDbHatch");
            Point(10, new Vector3(0, 0, h.Elevation));
            Point(210, IsUnitZ(h.Normal) || h.Normal.Modulus() < 1e-12 ? Vector3.UnitZ : h.Normal);
            // Gradients and unnamed patterns are written under the name SOLID.
            w.Write(2, gradient != null ? "SOLID" : (string.IsNullOrEmpty(pattern.Name) ? "SOLID" : pattern.Name));
            w.Write(70, (short)(solid ? 1 : 0));
            w.Write(71, (short)(h.Associative ? 1 : 0));
            w.Write(91, h.BoundaryPaths.Count);
            foreach (HatchBoundaryPath p in h.BoundaryPaths) WriteBoundaryPath(p, h.Associative);
            w.Write(75, (short)pattern.Style);
            w.Write(76, (short)(gradient != null ? HatchType.Predefined : pattern.Type));
            // Pattern line data is written only for non-solid fills.
            if (!solid)
            {
                w.Write(52, pattern.Angle);
                w.Write(41, pattern.Scale);
                w.Write(77, (short)(pattern.IsDouble ? 1 : 0));
                List<HatchPatternLineDefinition> lines = pattern.ToDxfLineDefinitions();
                w.Write(78, (short)lines.Count);
                foreach (HatchPatternLineDefinition l in lines)
                {
                    w.Write(53, l.Angle);
                    w.Write(43, l.Origin.X);
                    w.Write(44, l.Origin.Y);
                    w.Write(45, l.Delta.X);
                    w.Write(46, l.Delta.Y);
                    w.Write(79, (short)l.DashPattern.Count);
                    foreach (double d in l.DashPattern) w.Write(49, d);
                }
            }
            if (h.PixelSize > 0) w.Write(47, h.PixelSize);
            w.Write(98, h.SeedPoints.Count);
            foreach (Vector2 s in h.SeedPoints) Point(10, s);
            // Gradient codes are written only from R2004 on. Earlier files keep the plain solid
            // fill.
            if (gradient != null && R2004)
            {
                w.Write(450, 1);
                w.Write(451, 0);
                w.Write(452, gradient.SingleColor ? 1 : 0);
                w.Write(453, 2);
                w.Write(460, gradient.Angle * MathHelper.DegToRad);
                // Shift is 0 when the gradient is centered.
                w.Write(461, gradient.Centered ? 0.0 : 1.0);
                w.Write(462, gradient.Tint);
                GradientColor(0.0, gradient.Color1);
                // A single-colour gradient repeats its first colour.
                GradientColor(1.0, gradient.SingleColor ? gradient.Color1 : gradient.Color2);
                w.Write(470, HatchGradientPattern.GradientName(gradient.GradientType));
            }
        }

        private void GradientColor(double value, AciColor c)
        {
            // A null colour is written as the default colour.
            if (c == null) c = AciColor.Default;
            w.Write(463, value);
            w.Write(63, c.Index);
            w.Write(421, AciColor.ToTrueColor(c));
        }

        private void WriteBoundaryPath(HatchBoundaryPath p, bool associative)
        {
            List<HatchBoundaryPath.Edge> edges = new List<HatchBoundaryPath.Edge>();
            // Null edges are dropped before the path is classified and counted.
            foreach (HatchBoundaryPath.Edge e in p.Edges) if (e != null) edges.Add(e);
            HatchBoundaryPathTypeFlags flags = p.PathType;
            // Only a path made of exactly one polyline edge is written as a polyline path. The
            // Polyline flag is set or cleared to match.
            HatchBoundaryPath.Polyline poly = edges.Count == 1 ? edges[0] as HatchBoundaryPath.Polyline : null;
            if (poly != null) flags |= HatchBoundaryPathTypeFlags.Polyline;
            else flags &= ~HatchBoundaryPathTypeFlags.Polyline;
            w.Write(92, (int)flags);
            if (poly != null)
            {
                Vector3[] vs = poly.Vertexes ?? new Vector3[0];
                bool bulges = false;
                // Bulges are carried in Z. The has-bulge flag and the 42 values appear only when
                // some bulge is non-zero.
                foreach (Vector3 v in vs) if (v.Z != 0) bulges = true;
                w.Write(72, (short)(bulges ? 1 : 0));
                w.Write(73, (short)(poly.IsClosed ? 1 : 0));
                w.Write(93, vs.Length);
                foreach (Vector3 v in vs)
                {
                    w.Write(10, v.X);
                    w.Write(20, v.Y);
                    if (bulges) w.Write(42, v.Z);
                }
            }
            else
            {
                List<HatchBoundaryPath.Edge> flat = new List<HatchBoundaryPath.Edge>();
                foreach (HatchBoundaryPath.Edge e in edges)
                {
                    HatchBoundaryPath.Polyline pl = e as HatchBoundaryPath.Polyline;
                    // In a mixed path, polyline edges are split into line and arc edges so the
                    // count in 93 matches the edges written.
                    if (pl == null) flat.Add(e);
                    else flat.AddRange(PolylineEdges(pl));
                }
                w.Write(93, flat.Count);
                foreach (HatchBoundaryPath.Edge e in flat) WriteEdge(e);
            }
            List<string> sources = new List<string>();
            // Source handles are written only for associative hatches, and only for claimed
            // entities that have a handle.
            if (associative)
                foreach (EntityObject e in p.Entities)
                    if (e != null && claimed.Contains(e) && !string.IsNullOrEmpty(e.Handle)) sources.Add(e.Handle);
            w.Write(97, sources.Count);
            foreach (string s in sources) w.WriteHandle(330, s);
        }

        /// <summary>Line and arc edges of a polyline edge (its vertexes carry the bulge in Z).</summary>
        private static List<HatchBoundaryPath.Edge> PolylineEdges(HatchBoundaryPath.Polyline pl)
        {
            List<HatchBoundaryPath.Edge> list = new List<HatchBoundaryPath.Edge>();
            Vector3[] vs = pl.Vertexes ?? new Vector3[0];
            int n = vs.Length;
            // An open polyline of n vertexes gives n − 1 edges. A closed one also joins the last
            // vertex to the first.
            int count = pl.IsClosed ? n : n - 1;
            for (int i = 0; i < count; i++)
            {
                Vector3 a = vs[i], b = vs[(i + 1) % n];
                Vector2 p1 = new Vector2(a.X, a.Y), p2 = new Vector2(b.X, b.Y);
                // A zero bulge, or two coincident points, gives a straight line edge instead of an
                // arc.
                if (Math.Abs(a.Z) < 1e-12 || p1.Equals(p2, 1e-12)) { list.Add(new HatchBoundaryPath.Line(p1, p2)); continue; }
                // A bulge is tan(θ/4) of the included angle. For example, bulge 1 from (0,0) to
                // (2,0) gives θ = π, r = 1, centre (1,0), and angles 180° and 0°.
                double theta = 4 * Math.Atan(a.Z);
                double chord = Vector2.Distance(p1, p2);
                double r = chord / (2 * Math.Sin(Math.Abs(theta) / 2));
                Vector2 mid = Vector2.MidPoint(p1, p2);
                Vector2 dir = (p2 - p1) / chord;
                Vector2 normal = new Vector2(-dir.Y, dir.X);
                double h = r * Math.Cos(theta / 2) * Math.Sign(theta);
                Vector2 c = mid + normal * h;
                double sa = Math.Atan2(p1.Y - c.Y, p1.X - c.X) * MathHelper.RadToDeg;
                double ea = Math.Atan2(p2.Y - c.Y, p2.X - c.X) * MathHelper.RadToDeg;
                // Clockwise arcs are stored with negated angles and the counterclockwise flag off.
                if (theta > 0) list.Add(new HatchBoundaryPath.Arc(c, r, sa, ea, true));
                else list.Add(new HatchBoundaryPath.Arc(c, r, -sa, -ea, false));
            }
            return list;
        }

        private void WriteEdge(HatchBoundaryPath.Edge e)
        {
            switch (e)
            {
                case HatchBoundaryPath.Line l:
                    w.Write(72, (short)1);
                    Point(10, l.Start);
                    Point(11, l.End);
                    break;
                case HatchBoundaryPath.Arc a:
                    w.Write(72, (short)2);
                    Point(10, a.Center);
                    w.Write(40, a.Radius);
                    w.Write(50, a.StartAngle);
                    w.Write(51, a.EndAngle);
                    w.Write(73, (short)(a.IsCounterclockwise ? 1 : 0));
                    break;
                case HatchBoundaryPath.Ellipse el:
                    w.Write(72, (short)3);
                    Point(10, el.Center);
                    Point(11, el.EndMajorAxis);
                    w.Write(40, el.MinorRatio);
                    w.Write(50, el.StartAngle);
                    w.Write(51, el.EndAngle);
                    w.Write(73, (short)(el.IsCounterclockwise ? 1 : 0));
                    break;
                case HatchBoundaryPath.Spline s:
                    {
                        w.Write(72, (short)4);
                        Vector3[] ctrl = s.ControlPoints ?? new Vector3[0];
                        bool rational = s.IsRational;
                        // A weight in Z other than 1 makes the edge rational even when the flag is
                        // off.
                        foreach (Vector3 c in ctrl) if (Math.Abs(c.Z - 1.0) > 1e-12) rational = true;
                        double[] knots = s.Knots ?? new double[0];
                        // Mismatched knot counts are replaced by a clamped vector, as for splines.
                        if (knots.Length != ctrl.Length + s.Degree + 1) knots = ClampedKnots(ctrl.Length, s.Degree).ToArray();
                        w.Write(94, (int)s.Degree);
                        w.Write(73, (short)(rational ? 1 : 0));
                        w.Write(74, (short)(s.IsPeriodic ? 1 : 0));
                        w.Write(95, knots.Length);
                        w.Write(96, ctrl.Length);
                        foreach (double k in knots) w.Write(40, k);
                        foreach (Vector3 c in ctrl)
                        {
                            w.Write(10, c.X);
                            w.Write(20, c.Y);
                            if (rational) w.Write(42, c.Z);
                        }
                        // Fit data exists only from R2010 on. Tangents are written only when there
                        // are fit points.
                        if (R2010)
                        {
                            Vector2[] fit = s.FitPoints ?? new Vector2[0];
                            w.Write(97, fit.Length);
                            foreach (Vector2 f in fit) Point(11, f);
                            if (fit.Length > 0)
                            {
                                Point(12, s.StartTangent);
                                Point(13, s.EndTangent);
                            }
                        }
                        break;
                    }
            }
        }

        #endregion

        #region insert

        private void WriteInsert(Insert ins, string owner, bool paper)
        {
            Block b = B(ins.Block);
            // A missing block writes nothing.
            if (b == null) return;
            bool attributes = ins.Attributes.Count > 0;
            // More than one column or row makes this an array insert, with counts and spacing.
            bool array = ins.ColumnCount > 1 || ins.RowCount > 1;
            Head("INSERT", ins, owner, paper);
            w.Write(100, array ? "AcDbMInsertBlock" : "AcDbBlockReference");
            // 66 = 1 is written only when ATTRIB records and a SEQEND follow.
            if (attributes) w.Write(66, (short)1);
            w.Write(2, b.Name);
            Point(10, ins.Position);
            // Scale 1 and rotation 0 are the defaults and are not written.
            if (ins.Scale.X != 1) w.Write(41, ins.Scale.X);
            if (ins.Scale.Y != 1) w.Write(42, ins.Scale.Y);
            if (ins.Scale.Z != 1) w.Write(43, ins.Scale.Z);
            if (ins.Rotation != 0) w.Write(50, ins.Rotation);
            if (array)
            {
                w.Write(70, (short)ins.ColumnCount);
                w.Write(71, (short)ins.RowCount);
                w.Write(44, ins.ColumnSpacing);
                w.Write(45, ins.RowSpacing);
            }
            Normal(ins.Normal);
            // XData must come before the ATTRIB records.
            WriteXData(ins);
            if (!attributes) return;
            // Attributes are written straight into the insert's buffer, so an attribute that
            // throws drops the whole INSERT.
            foreach (EntityAttribute a in ins.Attributes) WriteAttribute(a, ins.Handle, paper);
            // SEQEND is written only when attributes were written.
            SeqEnd(ins.EndSequence, ins, paper);
        }

        #endregion
    }
}
