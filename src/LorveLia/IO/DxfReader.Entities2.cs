using System;
using System.Collections.Generic;
using LorveLia.Blocks;
using LorveLia.Entities;
using LorveLia.Objects;
using LorveLia.Tables;

namespace LorveLia.IO
{
    internal sealed partial class DxfReader
    {
        /// <summary>
        /// Returns null for any type not listed, so the caller must handle null.
        /// </summary>
        private EntityObject BuildOther(DxfRecord rec)
        {
            switch (rec.Type)
            {
                case "SPLINE": return BuildSpline(rec);
                case "3DFACE":
                    {
                        // Without code 13, the fourth corner repeats the third, which makes a
                        // triangle.
                        Vector3 p3 = rec.Point(12);
                        return new Face3D(rec.Point(10), rec.Point(11), p3, rec.Has(13) ? rec.Point(13) : p3) { EdgeFlags = (Face3DEdgeFlags)rec.Int(70) };
                    }
                case "SOLID":
                    {
                        // Without code 13, the fourth corner repeats the third, which makes a
                        // triangle.
                        Vector3 p3 = rec.Point(12);
                        return new Solid(rec.Point(10), rec.Point(11), p3, rec.Has(13) ? rec.Point(13) : p3) { Thickness = rec.Dbl(39) };
                    }
                case "TRACE":
                    {
                        // Without code 13, the fourth corner repeats the third, which makes a
                        // triangle.
                        Vector3 p3 = rec.Point(12);
                        return new Trace(rec.Point(10), rec.Point(11), p3, rec.Has(13) ? rec.Point(13) : p3) { Thickness = rec.Dbl(39) };
                    }
                case "WIPEOUT": return BuildWipeout(rec);
                case "DIMENSION": return BuildDimension(rec, false);
                case "ARC_DIMENSION": return BuildDimension(rec, true);
                case "TOLERANCE": return BuildTolerance(rec);
                case "VIEWPORT": return BuildViewport(rec);
                case "OLE2FRAME": return BuildOle2Frame(rec);
                case "REGION": { Region e = new Region(); e.ModelerVersion = rec.Short(70, 1); e.ProprietaryDataLines.AddRange(AcisLines(rec)); return e; }
                case "BODY": { Body e = new Body(); e.ModelerVersion = rec.Short(70, 1); e.ProprietaryDataLines.AddRange(AcisLines(rec)); return e; }
                case "3DSOLID": { Solid3D e = new Solid3D(); e.ModelerVersion = rec.Short(70, 1); e.ProprietaryDataLines.AddRange(AcisLines(rec)); e.HistoryHandle = rec.Handle(350); return e; }
                case "SURFACE":
                    {
                        Surface e = new Surface();
                        e.ModelerVersion = rec.Short(70, 1);
                        e.ProprietaryDataLines.AddRange(AcisLines(rec));
                        DxfRecord s = Subclass(rec, "AcDbSurface");
                        e.UIsolines = s.Short(71);
                        e.VIsolines = s.Short(72);
                        return e;
                    }
                case "ACAD_PROXY_ENTITY": return BuildProxy(rec);
                case "PDFUNDERLAY":
                case "DWFUNDERLAY":
                case "DGNUNDERLAY": return BuildUnderlay(rec);
                case "HATCH": return BuildHatch(rec);
                default: return null;
            }
        }

        /// <summary>ACIS data: code 1 lines, code 3 continuing the previous line (binary 310 chunks are kept as hex lines).</summary>
        private static List<string> AcisLines(DxfRecord rec)
        {
            List<string> lines = new List<string>();
            int start = EntityDataStart(rec);
            for (int i = start; i < rec.Pairs.Count; i++)
            {
                DxfPair p = rec.Pairs[i];
                // Codes of 1000 and above are extended data. Stopping here keeps its strings out
                // of the ACIS lines.
                if (p.Code >= 1000) break;
                if (p.Code == 1) lines.Add(p.String);
                else if (p.Code == 3) { if (lines.Count > 0) lines[lines.Count - 1] += p.String; else lines.Add(p.String); }
                else if (p.Code == 310) lines.Add(p.String);
            }
            return lines;
        }

        private EntityObject BuildSpline(DxfRecord rec)
        {
            short degree = rec.Short(71, 3);
            List<double> knots = new List<double>();
            foreach (DxfPair p in rec.All(40)) knots.Add(p.Double);
            List<double> weights = new List<double>();
            foreach (DxfPair p in rec.All(41)) weights.Add(p.Double);
            List<SplineVertex> ctrl = new List<SplineVertex>();
            List<Vector3> fit = new List<Vector3>();
            List<DxfPair> ps = rec.Pairs;
            // The loop has no increment: PointAt advances i past the point it reads, and every
            // other branch must step i itself, or the loop never ends.
            for (int i = EntityDataStart(rec); i < ps.Count;)
            {
                int c = ps[i].Code;
                if (c >= 1000) break;
                // Weights pair with control points by index; a point with no matching code 41 gets
                // 1.0. With 4 control points and 2 weights, the last two get 1.0.
                if (c == 10) { Vector3 v = PointAt(ps, ref i, 10); ctrl.Add(new SplineVertex(v, ctrl.Count < weights.Count ? weights[ctrl.Count] : 1.0)); }
                else if (c == 11) fit.Add(PointAt(ps, ref i, 11));
                else i++;
            }
            Spline s;
            // Knots are kept only when their count equals control points + degree + 1. For 4
            // points of degree 3 that is 8; any other count passes null.
            if (ctrl.Count > 0) s = new Spline(ctrl, knots.Count == ctrl.Count + degree + 1 ? knots : null, degree);
            else s = new Spline(fit);
            // A spline built from control points still keeps its code 11 fit points. A spline
            // built from fit points already has them, so they are not added twice.
            if (ctrl.Count > 0) s.FitPoints.AddRange(fit);
            s.Flags = (SplinetypeFlags)rec.Int(70);
            if (rec.Has(42)) s.KnotTolerance = rec.Dbl(42);
            if (rec.Has(43)) s.CtrlPointTolerance = rec.Dbl(43);
            if (rec.Has(44)) s.FitTolerance = rec.Dbl(44);
            if (rec.Has(12)) s.StartTangent = rec.Point(12);
            if (rec.Has(13)) s.EndTangent = rec.Point(13);
            return s;
        }

        private EntityObject BuildWipeout(DxfRecord rec)
        {
            Wipeout w = new Wipeout();
            // Width and height default to 1 by 1 when code 13 is absent.
            Vector3 size = rec.Point(13, new Vector3(1, 1, 0));
            List<Vector2> clip = ClipVertexes(rec, 14);
            // The U and V axes default to UnitX and UnitY.
            w.SetFromDxfVectors(rec.Point(10), rec.Point(11, Vector3.UnitX), rec.Point(12, Vector3.UnitY), size.X, size.Y, clip);
            return w;
        }

        /// <summary>The 2D vertexes of a code (x) with code+10 (y).</summary>
        private static List<Vector2> ClipVertexes(DxfRecord rec, int code)
        {
            List<Vector2> pts = new List<Vector2>();
            List<DxfPair> ps = rec.Pairs;
            for (int i = 0; i < ps.Count; i++)
            {
                if (ps[i].Code != code) continue;
                // The scan covers every pair from the start of the record. The y value is taken
                // only when the very next pair has code + 10 (14 → 24, 11 → 21); otherwise y is 0.
                double y = i + 1 < ps.Count && ps[i + 1].Code == code + 10 ? ps[i + 1].Double : 0.0;
                pts.Add(new Vector2(ps[i].Double, y));
            }
            return pts;
        }

        private static Vector2 Ocs2(Vector3 wcs, Vector3 n) { Vector3 o = ToOcs(wcs, n); return new Vector2(o.X, o.Y); }

        private EntityObject BuildDimension(DxfRecord rec, bool arcLength)
        {
            Vector3 n = NormalOf(rec);
            int flags = rec.Int(70);
            // The low three bits select the kind, 0 to 6. Bit 64 picks the X axis for ordinate
            // dimensions.
            int type = flags & 7;
            DxfRecord sub = rec;
            // The definition point is moved to OCS, and its Z becomes the elevation for every
            // dimension kind.
            Vector3 def = ToOcs(rec.Point(10), n);
            double elevation = def.Z;
            Vector2 d10 = new Vector2(def.X, def.Y);
            Vector2 p13 = Ocs2(rec.Point(13), n), p14 = Ocs2(rec.Point(14), n), p15 = Ocs2(rec.Point(15), n);
            Dimension d;
            if (arcLength)
            {
                // For arc length, p15 is the centre, and the radius and start angle come from p13.
                // Angles are in degrees, so p13 straight above the centre gives 90.
                double r = Vector2.Distance(p15, p13);
                double a1 = Math.Atan2(p13.Y - p15.Y, p13.X - p15.X) * MathHelper.RadToDeg;
                double a2 = Math.Atan2(p14.Y - p15.Y, p14.X - p15.X) * MathHelper.RadToDeg;
                ArcLengthDimension ad = new ArcLengthDimension(p15, r, a1, a2, 0.0);
                ad.Elevation = elevation;
                ad.DefinitionPoint = new Vector3(d10.X, d10.Y, elevation);
                d = ad;
            }
            else
            {
                switch (type)
                {
                    case 0:
                        {
                            LinearDimension ld = new LinearDimension();
                            ld.FirstReferencePoint = p13;
                            ld.SecondReferencePoint = p14;
                            ld.Rotation = rec.Dbl(50);
                            ld.Elevation = elevation;
                            ld.DefinitionPoint = new Vector3(d10.X, d10.Y, elevation);
                            d = ld;
                            break;
                        }
                    case 1:
                        {
                            AlignedDimension ad = new AlignedDimension();
                            ad.FirstReferencePoint = p13;
                            ad.SecondReferencePoint = p14;
                            ad.Elevation = elevation;
                            ad.DefinitionPoint = new Vector3(d10.X, d10.Y, elevation);
                            d = ad;
                            break;
                        }
                    case 2:
                        {
                            Angular2LineDimension ad = new Angular2LineDimension();
                            ad.StartFirstLine = p13;
                            ad.EndFirstLine = p14;
                            ad.StartSecondLine = p15;
                            // In the two-line angular form, the code 10 point is the end of the
                            // second line.
                            ad.EndSecondLine = d10;
                            ad.Elevation = elevation;
                            Vector3 arc = rec.Point(16);
                            ad.ArcDefinitionPoint = new Vector2(arc.X, arc.Y);
                            d = ad;
                            break;
                        }
                    case 3:
                        {
                            DiametricDimension dd = new DiametricDimension();
                            dd.ReferencePoint = p15;
                            dd.Elevation = elevation;
                            dd.DefinitionPoint = new Vector3(d10.X, d10.Y, elevation);
                            d = dd;
                            break;
                        }
                    case 4:
                        {
                            RadialDimension rd = new RadialDimension();
                            rd.CenterPoint = d10;
                            rd.ReferencePoint = p15;
                            rd.Elevation = elevation;
                            d = rd;
                            break;
                        }
                    case 5:
                        {
                            Angular3PointDimension ad = new Angular3PointDimension();
                            ad.CenterPoint = p15;
                            ad.StartPoint = p13;
                            ad.EndPoint = p14;
                            ad.Elevation = elevation;
                            ad.DefinitionPoint = new Vector3(d10.X, d10.Y, elevation);
                            d = ad;
                            break;
                        }
                    case 6:
                        {
                            OrdinateDimension od = new OrdinateDimension();
                            od.Origin = d10;
                            od.FeaturePoint = p13;
                            od.LeaderEndPoint = p14;
                            od.Axis = (flags & 64) != 0 ? OrdinateDimensionAxis.X : OrdinateDimensionAxis.Y;
                            od.Elevation = elevation;
                            d = od;
                            break;
                        }
                    // A kind outside 0 to 6 returns null, the same as an unknown entity type.
                    default: return null;
                }
            }
            d.Normal = n;
            Vector3 text = rec.Point(11);
            d.TextReferencePoint = new Vector2(text.X, text.Y);
            d.InsertionPoint = rec.Point(12);
            // The offset is the distance from the centre point to the text point. It is stored
            // only on diametric and radial dimensions.
            double offset = Vector2.Distance(d is DiametricDimension ? ((DiametricDimension)d).CenterPoint : d10, d.TextReferencePoint);
            if (d is DiametricDimension) ((DiametricDimension)d).Offset = offset;
            if (d is RadialDimension) ((RadialDimension)d).Offset = offset;
            string user = rec.Str(1);
            // An empty override text is stored as null.
            d.UserText = string.IsNullOrEmpty(user) ? null : user;
            d.TextRotation = rec.Dbl(53);
            int ap = rec.Int(71, 5);
            // Attachment defaults to 5. Values outside 1 to 9 leave the entity's own default.
            if (ap >= 1 && ap <= 9) d.AttachmentPoint = (MTextAttachmentPoint)ap;
            int ls = rec.Int(72, 1);
            // A spacing style is applied only when the enum defines it.
            if (Enum.IsDefined(typeof(MTextLineSpacingStyle), ls)) d.LineSpacingStyle = (MTextLineSpacingStyle)ls;
            if (rec.Has(41)) d.LineSpacingFactor = rec.Dbl(41);
            d.Style = DimStyleByName(rec.Str(3));
            string blockName = rec.Str(2);
            if (!string.IsNullOrEmpty(blockName))
                fixups.Add(() => { Block b = doc.Blocks[blockName]; if (b != null) d.Block = b; });
            return d;
        }

        private EntityObject BuildTolerance(DxfRecord rec)
        {
            Vector3 n = NormalOf(rec);
            Tolerance t = new Tolerance();
            t.Style = DimStyleByName(rec.Str(3));
            // The height comes from the style's text height, not from the record.
            t.Height = t.Style.TextHeight;
            t.Normal = n;
            t.Position = ToOcs(rec.Point(10), n);
            Vector3 dir = ToOcs(rec.Point(11, Vector3.UnitX), n);
            // The direction is turned into an angle in OCS, in degrees. The default direction,
            // UnitX, gives 0.
            t.Rotation = Math.Atan2(dir.Y, dir.X) * MathHelper.RadToDeg;
            string text = rec.Str(1);
            if (!string.IsNullOrEmpty(text)) t.ParseStringRepresentation(text);
            return t;
        }

        private EntityObject BuildViewport(DxfRecord rec)
        {
            Viewport v = new Viewport(rec.Short(69, 2));
            v.Center = rec.Point(10);
            v.Width = rec.Dbl(40);
            v.Height = rec.Dbl(41);
            v.Stacking = rec.Short(68);
            v.ViewCenter = rec.Point2(12);
            v.SnapBase = rec.Point2(13);
            if (rec.Has(14)) v.SnapSpacing = rec.Point2(14);
            if (rec.Has(15)) v.GridSpacing = rec.Point2(15);
            if (rec.Has(16)) v.ViewDirection = rec.Point(16, Vector3.UnitZ);
            v.ViewTarget = rec.Point(17);
            if (rec.Has(42)) v.LensLength = rec.Dbl(42);
            v.FrontClipPlane = rec.Dbl(43);
            v.BackClipPlane = rec.Dbl(44);
            if (rec.Has(45)) v.ViewHeight = rec.Dbl(45);
            v.SnapAngle = rec.Dbl(50);
            v.TwistAngle = rec.Dbl(51);
            if (rec.Has(72)) v.CircleZoomPercent = rec.Short(72);
            v.Status = rec.Int(90);
            v.UcsOrigin = rec.Point(110);
            if (rec.Has(111)) v.UcsXAxis = rec.Point(111, Vector3.UnitX);
            if (rec.Has(112)) v.UcsYAxis = rec.Point(112, Vector3.UnitY);
            v.Elevation = rec.Dbl(146);
            string clip = rec.Handle(340);
            // A handle of "0" means no boundary. Lookup waits until all entities exist.
            if (clip != null && clip != "0")
                fixups.Add(() => { EntityObject e = Lookup<EntityObject>(clip); if (e != null) v.ClippingBoundary = e; });
            return v;
        }

        private EntityObject BuildOle2Frame(DxfRecord rec)
        {
            Ole2Frame f = new Ole2Frame(rec.Point(10), rec.Point(11));
            f.OLEVersionNumber = rec.Int(70, 2);
            // A missing code 3 becomes an empty string, never null.
            f.OLEObject = rec.Str(3) ?? string.Empty;
            f.OLEObjectType = rec.Int(71, 2);
            f.TileMode = rec.Int(72);
            f.BinaryDataLenght = rec.Int(90);
            foreach (DxfPair p in rec.All(310)) f.BinaryData.Add(p.String);
            return f;
        }

        private EntityObject BuildProxy(DxfRecord rec)
        {
            AcadProxyEntity e = new AcadProxyEntity();
            // Code 310 chunks are filed by the last size code seen: after 92 they are graphics,
            // after 93 entity data. Chunks before either are dropped, and handles count only after
            // 93.
            int section = 0; // 1 graphics, 2 entity data
            int start = EntityDataStart(rec);
            for (int i = start; i < rec.Pairs.Count; i++)
            {
                DxfPair p = rec.Pairs[i];
                if (p.Code >= 1000) break;
                switch (p.Code)
                {
                    case 90: e.ProxyEntityClassID = p.Int; break;
                    case 91: e.ApplicationEntityClassID = p.Int; break;
                    case 92: e.GraphicsDataSize = p.Int; section = 1; break;
                    case 93: e.EntityDataSize = p.Int; section = 2; break;
                    case 95: e.ObjectDrawingFormat = p.Int; break;
                    case 70: e.OriginalDataFormatDxf = p.Int != 0; break;
                    case 310:
                        if (section == 1) e.BinaryGraphicsData.Add(p.String);
                        else if (section == 2) e.EntityData.Add(p.String);
                        break;
                    case 330: case 340: case 350: case 360:
                        if (section == 2) e.ObjectIds.Add(p.Handle);
                        break;
                }
            }
            return e;
        }

        private EntityObject BuildUnderlay(DxfRecord rec)
        {
            Vector3 n = NormalOf(rec);
            Underlay u = new Underlay();
            u.Normal = n;
            u.Position = ToOcs(rec.Point(10), n);
            u.Scale = new Vector3(rec.Dbl(41, 1.0), rec.Dbl(42, 1.0), rec.Dbl(43, 1.0));
            u.Rotation = rec.Dbl(50);
            u.DisplayOptions = (UnderlayDisplayFlags)rec.Int(280, 2);
            u.Contrast = rec.Short(281, 100);
            u.Fade = rec.Short(282);
            List<Vector2> clip = ClipVertexes(rec, 11);
            // Two vertexes are opposite corners of a rectangle, and three or more form a polygon.
            // With fewer than two, no boundary is set.
            if (clip.Count == 2) u.ClippingBoundary = new ClippingBoundary(clip[0], clip[1]);
            else if (clip.Count > 2) u.ClippingBoundary = new ClippingBoundary(clip);
            string def = rec.Handle(340);
            // If no definition is found for the handle, CodeName falls back to the record type,
            // such as PDFUNDERLAY.
            string type = rec.Type;
            fixups.Add(() =>
            {
                UnderlayDefinition d = Lookup<UnderlayDefinition>(def);
                if (d != null) u.Definition = d;
                else u.CodeName = type;
            });
            return u;
        }
    }
}
