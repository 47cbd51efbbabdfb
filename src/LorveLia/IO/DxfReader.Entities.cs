using System;
using System.Collections.Generic;
using LorveLia.Blocks;
using LorveLia.Entities;
using LorveLia.Tables;
using LorveLia.Units;
using EntityAttribute = LorveLia.Entities.Attribute;

namespace LorveLia.IO
{
    internal sealed partial class DxfReader
    {
        #region sections with entities

        /// <summary>The next entity record of a section with the records that belong to it (VERTEX, ATTRIB, SEQEND); null at the section end.</summary>
        private DxfRecord NextEntityRecord()
        {
            DxfRecord rec = Take();
            if (rec == null || rec.Type == "ENDSEC") return null;
            // EOF and SECTION are left in pending for the section loop. ENDSEC is consumed here.
            if (rec.Type == "EOF" || rec.Type == "SECTION") { pending = rec; return null; }
            bool polyline = rec.Type == "POLYLINE";
            if (polyline || rec.Type == "INSERT")
            {
                string child = polyline ? "VERTEX" : "ATTRIB";
                while (true)
                {
                    DxfRecord c = Take();
                    if (c == null) break;
                    // SEQEND builds no object, but its handle is still passed to
                    // doc.ReserveHandle.
                    if (c.Type == "SEQEND") { string h = c.Handle(5); if (h != null) doc.ReserveHandle(h); break; }
                    if (c.Type == child) { rec.Children.Add(c); continue; }
                    // Any other record ends the sequence and is pushed back, so an INSERT without
                    // ATTRIBs is followed directly by the next entity.
                    pending = c;
                    break;
                }
            }
            return rec;
        }

        private void ReadEntitiesSection()
        {
            DxfRecord rec;
            while ((rec = NextEntityRecord()) != null)
            {
                EntityObject e = SafeBuild(rec);
                if (e != null) sectionEntities.Add(e);
            }
        }

        private void ReadBlocks()
        {
            Block current = null;
            DxfRecord rec;
            while ((rec = NextEntityRecord()) != null)
            {
                // A BLOCK without a name yields null, so its entities go to the section entities
                // until ENDBLK.
                if (rec.Type == "BLOCK") { current = ReadBlockStart(rec); continue; }
                if (rec.Type == "ENDBLK")
                {
                    if (current != null) { string h = rec.Handle(5); if (h != null) Register(current.End, h); }
                    current = null;
                    continue;
                }
                EntityObject e = SafeBuild(rec);
                if (e == null) continue;
                // Entities outside any BLOCK/ENDBLK pair are treated like section entities.
                if (current == null) { sectionEntities.Add(e); continue; }
                if (string.Equals(current.Name, Block.ModelSpaceName, StringComparison.OrdinalIgnoreCase))
                {
                    // entities of the model space block are model space entities
                    sectionEntities.Add(e);
                    continue;
                }
                AddToBlock(current, e);
            }
        }

        private void AddToBlock(Block block, EntityObject e)
        {
            AttributeDefinition ad = e as AttributeDefinition;
            if (ad != null)
            {
                // Definitions with an empty or already present tag are dropped; the first one with
                // a tag wins.
                if (!string.IsNullOrEmpty(ad.Tag) && !block.AttributeDefinitions.ContainsTag(ad.Tag)) block.AttributeDefinitions.Add(ad);
                return;
            }
            block.Entities.Add(e);
            // Entities of a layout block are also listed as paper space entities.
            if (block.IsLayoutBlock) paperSpace.Add(e);
        }

        private Block ReadBlockStart(DxfRecord rec)
        {
            string name = rec.Str(2) ?? rec.Str(3);
            if (string.IsNullOrEmpty(name)) return null;
            string recordHandle = rec.Handle(330);
            // R12 names the layout blocks $MODEL_SPACE / $PAPER_SPACE
            if (string.Equals(name, "$MODEL_SPACE", StringComparison.OrdinalIgnoreCase)) name = Block.ModelSpaceName;
            else if (string.Equals(name, "$PAPER_SPACE", StringComparison.OrdinalIgnoreCase)) name = Block.PaperSpaceName;
            Block block = doc.Blocks[name];
            // A block with the same name already in the document is returned unchanged; none of
            // this record's values or handles are applied.
            if (block != null) return block;
            block = new Block(name);
            block.Origin = rec.Point(10);
            block.Flags = (BlockTypeFlags)rec.Int(70);
            block.Description = rec.Str(4) ?? string.Empty;
            block.XrefFile = rec.Str(1) ?? string.Empty;
            block.Layer = LayerByName(rec.Str(8));
            Register(block, rec.Handle(5));
            // Group 330 links the block to its block record; units and the explode/scale options
            // were gathered from that record earlier under the same handle.
            if (recordHandle != null)
            {
                Register(block.Record, recordHandle);
                DrawingUnits units;
                if (recordUnits.TryGetValue(recordHandle, out units)) block.Record.Units = units;
                bool[] opts;
                if (recordOptions.TryGetValue(recordHandle, out opts)) { block.Record.AllowExploding = opts[0]; block.Record.ScaleUniformly = opts[1]; }
            }
            ReadXData(block, rec);
            // Add may hand back a block already in the collection, so the name of that block keys
            // the reference list.
            Block added = doc.Blocks.Add(block) ?? block;
            if (!doc.Blocks.References.ContainsKey(added.Name)) doc.Blocks.References[added.Name] = new List<DxfObject>();
            return added;
        }

        private EntityObject SafeBuild(DxfRecord rec)
        {
            try
            {
                EntityObject e = BuildEntity(rec);
                if (e == null) return null;
                ReadCommon(e, rec);
                return e;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        #region common entity data

        /// <summary>Index of the pairs that follow the AcDbEntity subclass (all pairs for R12 records).</summary>
        private static int EntityDataStart(DxfRecord rec)
        {
            bool seenEntity = false;
            for (int i = 0; i < rec.Pairs.Count; i++)
            {
                DxfPair p = rec.Pairs[i];
                if (p.Code != 100) continue;
                // Returns the index of the first subclass marker after AcDbEntity. For pairs "5",
                // "330", "100 AcDbEntity", "8", "100 AcDbLine", it gives 4. With no AcDbEntity
                // marker (R12) it gives 0, and with nothing after it, Count.
                if (seenEntity) return i;
                if (p.String.Trim() == "AcDbEntity") seenEntity = true;
            }
            return seenEntity ? rec.Pairs.Count : 0;
        }

        /// <summary>Handle, owner, layer, linetype, colour, lineweight, transparency, visibility, extrusion and extended data.</summary>
        private void ReadCommon(EntityObject e, DxfRecord rec)
        {
            int end = EntityDataStart(rec);
            bool ownerSeen = false, layerSeen = false;
            int depth = 0;
            bool hasR12Layout = end == 0;
            // R12 records have no subclass split, so the whole record is scanned for common codes.
            int limit = hasR12Layout ? rec.Pairs.Count : end;
            for (int i = 0; i < limit; i++)
            {
                DxfPair p = rec.Pairs[i];
                // Pairs inside 102 "{...}" groups belong to application groups and are skipped,
                // including their 330 owners.
                if (p.Code == 102) { string s = p.String.Trim(); if (s.StartsWith("{")) depth++; else if (s == "}" && depth > 0) depth--; continue; }
                if (depth > 0) continue;
                if (p.Code >= 1000) break;
                switch (p.Code)
                {
                    case 5: Register(e, p.Handle); break;
                    // Only the first 330 outside 102 groups is taken as the owner.
                    case 330: if (!ownerSeen) { ownerOf[e] = p.Handle; ownerSeen = true; } break;
                    case 8: e.Layer = LayerByName(p.Text); layerSeen = true; break;
                    case 6: e.Linetype = LinetypeByName(p.Text); break;
                    // A 420 true colour takes precedence over a 62 index whichever comes first.
                    case 62: if (e.Color == null || !e.Color.UseTrueColor) e.Color = ColorOf(p.Short); break;
                    case 420: e.Color = AciColor.FromTrueColor(p.Int); break;
                    case 370: e.Lineweight = LineweightOf(p.Short); break;
                    case 440: e.Transparency = Transparency.FromAlphaValue(p.Int); break;
                    case 48: e.LinetypeScale = p.Double; break;
                    // Group 60 holds 0 for visible, so any other value hides the entity.
                    case 60: e.IsVisible = p.Int == 0; break;
                    case 67: if (p.Int == 1) paperSpace.Add(e); break;
                }
            }
            if (!layerSeen && end > 0)
            {
                // some writers put the layer after the subclass markers
                for (int i = end; i < rec.Pairs.Count && rec.Pairs[i].Code < 1000; i++)
                    if (rec.Pairs[i].Code == 8) { e.Layer = LayerByName(rec.Pairs[i].Text); break; }
            }
            DxfPair n;
            // Helix records are excluded; their normal is not taken from 210.
            if (rec.TryGet(210, out n) && !(e is Helix)) e.Normal = rec.Point(210, Vector3.UnitZ);
            ReadXData(e, rec);
        }

        /// <summary>Extended data: every group from the first 1001 on.</summary>
        private void ReadXData(DxfObject obj, DxfRecord rec)
        {
            XData current = null;
            foreach (DxfPair p in rec.Pairs)
            {
                // Any code below 1000 ends the current application's extended data.
                if (p.Code < 1000) { if (current != null) current = null; continue; }
                if (p.Code == 1001)
                {
                    string app = p.Text.Trim();
                    // An application name not yet registered is added to the document.
                    ApplicationRegistry reg = doc.ApplicationRegistries[app] ?? doc.ApplicationRegistries.Add(new ApplicationRegistry(app));
                    current = new XData(reg);
                    obj.XData.Add(current);
                    continue;
                }
                // Codes of 1000 and above before the first 1001 are ignored.
                if (current == null) continue;
                object value;
                switch (DxfCodeReader.KindOf(p.Code))
                {
                    case DxfCodeReader.ValueKind.Double: value = p.Double; break;
                    case DxfCodeReader.ValueKind.Short: value = p.Short; break;
                    case DxfCodeReader.ValueKind.Int: value = p.Int; break;
                    case DxfCodeReader.ValueKind.Binary: value = p.Binary; break;
                    default: value = p.Code == 1005 ? p.Handle : p.Text; break;
                }
                current.XDataRecord.Add(new XDataRecord(p.Code, value));
            }
        }

        #endregion

        #region entity builders

        private EntityObject BuildEntity(DxfRecord rec)
        {
            switch (rec.Type)
            {
                case "LINE": return new Line(rec.Point(10), rec.Point(11)) { Thickness = rec.Dbl(39) };
                case "POINT": return new Point(rec.Point(10)) { Thickness = rec.Dbl(39), Rotation = rec.Dbl(50) };
                case "CIRCLE": return new Circle(rec.Point(10), rec.Dbl(40)) { Thickness = rec.Dbl(39) };
                case "ARC": return new Arc(rec.Point(10), rec.Dbl(40), rec.Dbl(50), rec.Dbl(51)) { Thickness = rec.Dbl(39) };
                case "ELLIPSE": return BuildEllipse(rec);
                case "RAY": return new Ray(rec.Point(10), rec.Point(11, Vector3.UnitX));
                case "XLINE": return new XLine(rec.Point(10), rec.Point(11, Vector3.UnitX));
                case "LWPOLYLINE": return BuildLwPolyline(rec);
                case "POLYLINE": return BuildPolyline(rec);
                case "TEXT": return BuildText(rec);
                case "MTEXT": return BuildMText(rec);
                case "INSERT": return BuildInsert(rec);
                case "ATTDEF": return BuildAttDef(rec);
                case "LEADER": return BuildLeader(rec);
                case "MLINE": return BuildMLine(rec);
                case "MESH": return BuildMesh(rec);
                case "HELIX": return BuildHelix(rec);
                case "IMAGE": return BuildImage(rec);
                case "ACAD_TABLE": return BuildAcadTable(rec);
                default: return BuildOther(rec);
            }
        }

        private static Vector3 ToOcs(Vector3 wcs, Vector3 normal)
        {
            // A normal that is NaN or points along +Z leaves the point unchanged.
            if (normal.IsNaN || (Math.Abs(normal.X) < 1e-12 && Math.Abs(normal.Y) < 1e-12 && normal.Z > 0)) return wcs;
            return MathHelper.Transform(wcs, normal, CoordinateSystem.World, CoordinateSystem.Object);
        }

        private static Vector3 NormalOf(DxfRecord rec)
        {
            Vector3 n = rec.Point(210, Vector3.UnitZ);
            // A zero-length 210 is replaced by +Z so the OCS transform has a usable axis.
            return n.Modulus() < 1e-12 ? Vector3.UnitZ : n;
        }

        private EntityObject BuildEllipse(DxfRecord rec)
        {
            Vector3 n = NormalOf(rec);
            Ellipse e = new Ellipse();
            e.Normal = n;
            // Ellipse points are stored in WCS and converted to the entity's OCS here.
            e.Center = ToOcs(rec.Point(10), n);
            e.MajorAxisEndPoint = ToOcs(rec.Point(11, Vector3.UnitX), n);
            e.Ratio = rec.Dbl(40, 1.0);
            e.StartParameter = rec.Dbl(41);
            // Defaults give a full circle-shaped ellipse: ratio 1, parameters 0 to 2π.
            e.EndParameter = rec.Dbl(42, MathHelper.TwoPI);
            return e;
        }

        private EntityObject BuildLwPolyline(DxfRecord rec)
        {
            LwPolyline pl = new LwPolyline();
            LwPolylineVertex v = null;
            int start = EntityDataStart(rec);
            double constantWidth = 0;
            for (int i = start; i < rec.Pairs.Count; i++)
            {
                DxfPair p = rec.Pairs[i];
                switch (p.Code)
                {
                    // Each 10 starts a vertex. Groups 20, 40, 41 and 42 apply to the latest vertex
                    // and are ignored before the first one.
                    case 10: v = new LwPolylineVertex(p.Double, 0.0); pl.Vertexes.Add(v); break;
                    case 20: if (v != null) v.Position = new Vector2(v.Position.X, p.Double); break;
                    case 40: if (v != null) v.StartWidth = p.Double; break;
                    case 41: if (v != null) v.EndWidth = p.Double; break;
                    case 42: if (v != null) v.Bulge = p.Double; break;
                    case 43: constantWidth = p.Double; break;
                    case 38: pl.Elevation = p.Double; break;
                    case 39: pl.Thickness = p.Double; break;
                    case 70: pl.IsClosed = (p.Int & 1) != 0; break;
                }
                if (p.Code >= 1000) break;
            }
            if (constantWidth != 0)
            {
                pl.StartWidth = constantWidth;
                pl.EndWidth = constantWidth;
                foreach (LwPolylineVertex x in pl.Vertexes)
                    if (x.StartWidth == 0 && x.EndWidth == 0) { x.StartWidth = constantWidth; x.EndWidth = constantWidth; }
            }
            return pl;
        }

        private EntityObject BuildPolyline(DxfRecord rec)
        {
            int flags = rec.Int(70);
            // Bit 64 marks a polyface mesh, which is built as a separate entity type.
            if ((flags & 64) != 0) return BuildPolyfaceMesh(rec);
            Polyline pl = new Polyline();
            pl.Flags = (PolylineTypeFlags)flags;
            pl.Elevation = rec.Point(10).Z;
            pl.Thickness = rec.Dbl(39);
            pl.StartWidth = rec.Dbl(40);
            pl.EndWidth = rec.Dbl(41);
            pl.MVertexCount = rec.Short(71);
            pl.NVertexCount = rec.Short(72);
            pl.SmoothSurfaceMDensity = rec.Short(73);
            pl.SmoothSurfaceNDensity = rec.Short(74);
            foreach (DxfRecord vr in rec.Children)
            {
                PolylineVertex v = new PolylineVertex(vr.Point(10));
                // Vertices without their own widths inherit the polyline's default widths.
                v.StartWidth = vr.Has(40) ? vr.Dbl(40) : pl.StartWidth;
                v.EndWidth = vr.Has(41) ? vr.Dbl(41) : pl.EndWidth;
                v.Bulge = vr.Dbl(42);
                v.Flags = (VertexTypeFlags)vr.Int(70);
                Register(v, vr.Handle(5));
                pl.Vertexes.Add(v);
            }
            return pl;
        }

        private EntityObject BuildPolyfaceMesh(DxfRecord rec)
        {
            PolyfaceMesh mesh = new PolyfaceMesh();
            foreach (DxfRecord vr in rec.Children)
            {
                int f = vr.Int(70);
                // A record with bit 64 is a vertex even when bit 128 is also set; only 128 without
                // 64 is a face. Records with neither bit are ignored.
                if ((f & 64) != 0)
                {
                    PolyfaceMeshVertex v = new PolyfaceMeshVertex(vr.Point(10));
                    Register(v, vr.Handle(5));
                    mesh.AddVertex(v);
                }
                else if ((f & 128) != 0)
                {
                    List<short> idx = new List<short>();
                    // Zero indices mark unused corners and are skipped; nonzero indices, negative
                    // ones included, are kept as read.
                    for (int c = 71; c <= 74; c++) { short k = vr.Short(c); if (k != 0) idx.Add(k); }
                    PolyfaceMeshFace face = new PolyfaceMeshFace(idx);
                    Register(face, vr.Handle(5));
                    mesh.AddFace(face);
                }
            }
            return mesh;
        }

        /// <summary>TEXT alignment from the horizontal (72) and vertical (73, 74 for attributes) justification.</summary>
        private static TextAlignment AlignmentOf(int h, int v)
        {
            switch (v)
            {
                // Vertical 1 to 3 selects a row and ignores horizontal 3 to 5, which fall to the
                // left variant.
                case 1: return h == 1 ? TextAlignment.BottomCenter : h == 2 ? TextAlignment.BottomRight : TextAlignment.BottomLeft;
                case 2: return h == 1 ? TextAlignment.MiddleCenter : h == 2 ? TextAlignment.MiddleRight : TextAlignment.MiddleLeft;
                case 3: return h == 1 ? TextAlignment.TopCenter : h == 2 ? TextAlignment.TopRight : TextAlignment.TopLeft;
            }
            // With vertical 0, horizontal 3, 4 and 5 give Aligned, Middle and Fit.
            switch (h)
            {
                case 1: return TextAlignment.BaselineCenter;
                case 2: return TextAlignment.BaselineRight;
                case 3: return TextAlignment.Aligned;
                case 4: return TextAlignment.Middle;
                case 5: return TextAlignment.Fit;
                default: return TextAlignment.BaselineLeft;
            }
        }

        private EntityObject BuildText(DxfRecord rec)
        {
            TextStyle style = TextStyleByName(rec.Str(7));
            Text t = new Text(rec.Str(1) ?? string.Empty, rec.Point(10), rec.Dbl(40, 1.0), style);
            t.AlignmentPoint = rec.Has(11) ? rec.Point(11) : t.Position;
            t.WidthFactor = rec.Dbl(41, style.WidthFactor);
            t.Rotation = rec.Dbl(50);
            t.ObliqueAngle = rec.Dbl(51, style.ObliqueAngle);
            t.Thickness = rec.Dbl(39);
            int gen = rec.Int(71);
            t.IsBackward = (gen & 2) != 0;
            t.IsUpsideDown = (gen & 4) != 0;
            t.Alignment = AlignmentOf(rec.Int(72), rec.Int(73));
            // Baseline-left text has no separate alignment point, so group 11 is overridden.
            if (t.Alignment == TextAlignment.BaselineLeft) t.AlignmentPoint = t.Position;
            return t;
        }

        private EntityObject BuildMText(DxfRecord rec)
        {
            Vector3 n = NormalOf(rec);
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Group 3 chunks come before the final group 1 part and are joined in record order.
            foreach (DxfPair p in rec.Pairs) if (p.Code == 3) sb.Append(p.Text);
            sb.Append(rec.Str(1) ?? string.Empty);
            TextStyle style = TextStyleByName(rec.Str(7));
            MText m = new MText(sb.ToString(), ToOcs(rec.Point(10), n), rec.Dbl(40, 1.0), rec.Dbl(41), style);
            m.Normal = n;
            // A group 11 direction takes precedence over the group 50 angle. The direction is
            // converted to OCS and then to degrees.
            if (rec.Has(11))
            {
                Vector3 dir = ToOcs(rec.Point(11, Vector3.UnitX), n);
                m.Rotation = Math.Atan2(dir.Y, dir.X) * MathHelper.RadToDeg;
            }
            else m.Rotation = rec.Dbl(50);
            int ap = rec.Int(71, 1);
            // Out-of-range attachment, direction and spacing values keep the MText defaults.
            if (ap >= 1 && ap <= 9) m.AttachmentPoint = (MTextAttachmentPoint)ap;
            int dd = rec.Int(72, 5);
            if (Enum.IsDefined(typeof(MTextDrawingDirection), dd)) m.DrawingDirection = (MTextDrawingDirection)dd;
            int ls = rec.Int(73, 1);
            if (Enum.IsDefined(typeof(MTextLineSpacingStyle), ls)) m.LineSpacingStyle = (MTextLineSpacingStyle)ls;
            if (rec.Has(44)) m.LineSpacingFactor = rec.Dbl(44);
            return m;
        }

        /// <summary>Pending block names of inserts, resolved once every block is read.</summary>
        private readonly List<KeyValuePair<Insert, string>> insertBlocks = new List<KeyValuePair<Insert, string>>();

        private EntityObject BuildInsert(DxfRecord rec)
        {
            Insert ins = new Insert();
            ins.Position = rec.Point(10);
            ins.Scale = new Vector3(rec.Dbl(41, 1.0), rec.Dbl(42, 1.0), rec.Dbl(43, 1.0));
            ins.Rotation = rec.Dbl(50);
            ins.ColumnCount = rec.Int(70, 1);
            ins.RowCount = rec.Int(71, 1);
            ins.ColumnSpacing = rec.Dbl(44);
            ins.RowSpacing = rec.Dbl(45);
            // The name is stored for later lookup, because the block may be defined after the
            // insert; a missing name is stored as "".
            insertBlocks.Add(new KeyValuePair<Insert, string>(ins, rec.Str(2) ?? string.Empty));
            foreach (DxfRecord ar in rec.Children)
            {
                EntityAttribute a = BuildAttribute(ar);
                if (a != null) ins.AddAttribute(a);
            }
            return ins;
        }

        private EntityAttribute BuildAttribute(DxfRecord rec)
        {
            EntityAttribute a = new EntityAttribute(rec.Str(2) ?? string.Empty);
            a.Value = rec.Str(1) ?? string.Empty;
            TextStyle style = TextStyleByName(rec.Str(7));
            a.Style = style;
            a.Position = rec.Point(10);
            a.AlignmentPoint = rec.Has(11) ? rec.Point(11) : a.Position;
            a.Height = rec.Dbl(40, 1.0);
            a.WidthFactor = rec.Dbl(41, style.WidthFactor);
            a.Rotation = rec.Dbl(50);
            a.ObliqueAngle = rec.Dbl(51);
            a.Flags = (AttributeFlags)rec.Int(70);
            // Attributes take vertical alignment from 74, TEXT from 73.
            a.Alignment = AlignmentOf(rec.Int(72), rec.Int(74));
            a.Normal = NormalOf(rec);
            // ATTRIB children do not pass through SafeBuild/ReadCommon, so their common codes are
            // read here. An exception here drops the whole insert.
            int end = EntityDataStart(rec);
            int limit = end == 0 ? rec.Pairs.Count : end;
            for (int i = 0; i < limit; i++)
            {
                DxfPair p = rec.Pairs[i];
                if (p.Code >= 1000) break;
                switch (p.Code)
                {
                    case 5: Register(a, p.Handle); break;
                    case 8: a.Layer = LayerByName(p.Text); break;
                    case 6: a.Linetype = LinetypeByName(p.Text); break;
                    case 62: if (!a.Color.UseTrueColor) a.Color = ColorOf(p.Short); break;
                    case 420: a.Color = AciColor.FromTrueColor(p.Int); break;
                    case 370: a.Lineweight = LineweightOf(p.Short); break;
                    case 440: a.Transparency = Transparency.FromAlphaValue(p.Int); break;
                    case 48: a.LinetypeScale = p.Double; break;
                    case 60: a.IsVisible = p.Int == 0; break;
                }
            }
            // The Hidden flag overrides a visible group 60.
            if ((a.Flags & AttributeFlags.Hidden) != 0) a.IsVisible = false;
            ReadXData(a, rec);
            return a;
        }

        private EntityObject BuildAttDef(DxfRecord rec)
        {
            TextStyle style = TextStyleByName(rec.Str(7));
            AttributeDefinition ad = new AttributeDefinition(rec.Str(2) ?? string.Empty, rec.Dbl(40, 1.0), style);
            ad.Value = rec.Str(1) ?? string.Empty;
            ad.Prompt = rec.Str(3) ?? string.Empty;
            ad.Position = rec.Point(10);
            ad.AlignmentPoint = rec.Has(11) ? rec.Point(11) : ad.Position;
            ad.WidthFactor = rec.Dbl(41, style.WidthFactor);
            ad.Rotation = rec.Dbl(50);
            ad.ObliqueAngle = rec.Dbl(51);
            ad.Flags = (AttributeFlags)rec.Int(70);
            ad.Alignment = AlignmentOf(rec.Int(72), rec.Int(74));
            return ad;
        }

        private EntityObject BuildLeader(DxfRecord rec)
        {
            Vector3 n = NormalOf(rec);
            List<Vector2> pts = new List<Vector2>();
            double elevation = 0;
            int start = EntityDataStart(rec);
            for (int i = start; i < rec.Pairs.Count; i++)
            {
                DxfPair p = rec.Pairs[i];
                if (p.Code >= 1000) break;
                if (p.Code != 10) continue;
                double x = p.Double, y = 0, z = 0;
                // Y and Z are taken only when 20 and 30 immediately follow the 10; otherwise they
                // are 0.
                if (i + 1 < rec.Pairs.Count && rec.Pairs[i + 1].Code == 20) y = rec.Pairs[i + 1].Double;
                if (i + 2 < rec.Pairs.Count && rec.Pairs[i + 2].Code == 30) z = rec.Pairs[i + 2].Double;
                Vector3 o = ToOcs(new Vector3(x, y, z), n);
                // Elevation comes from the last vertex's OCS Z.
                elevation = o.Z;
                pts.Add(new Vector2(o.X, o.Y));
            }
            Leader l = new Leader(pts, DimStyleByName(rec.Str(3)));
            l.Normal = n;
            l.Elevation = elevation;
            l.ShowArrowhead = rec.Int(71, 1) != 0;
            l.PathType = rec.Int(72) == 1 ? LeaderPathType.Spline : LeaderPathType.StraightLineSegments;
            l.HasHookline = rec.Int(75) != 0;
            if (rec.Has(77)) l.LineColor = ColorOf(rec.Short(77));
            if (rec.Has(213)) { Vector3 off = rec.Point(213); l.Offset = new Vector2(off.X, off.Y); }
            string annotation = rec.Handle(340);
            if (annotation != null)
                fixups.Add(() => { EntityObject a = Lookup<EntityObject>(annotation); if (a != null) l.Annotation = a; });
            return l;
        }

        private EntityObject BuildMLine(DxfRecord rec)
        {
            Vector3 n = NormalOf(rec);
            MLine ml = new MLine();
            ml.Normal = n;
            ml.Scale = rec.Dbl(40, 1.0);
            int just = rec.Int(70, 1);
            if (just >= 0 && just <= 2) ml.Justification = (MLineJustification)just;
            // Flags default to 1 when group 71 is absent.
            ml.Flags = (MLineFlags)rec.Int(71, 1);
            ml.Elevation = ToOcs(rec.Point(10), n).Z;
            string styleName = rec.Str(2);
            string styleHandle = rec.Handle(340);
            fixups.Add(() =>
            {
                // Style by handle first, then by name.
                Objects.MLineStyle s = Lookup<Objects.MLineStyle>(styleHandle) ?? (styleName != null ? doc.MlineStyles[styleName] : null);
                if (s != null) ml.Style = s;
            });
            int elements = rec.Int(73);
            int start = EntityDataStart(rec);
            List<DxfPair> ps = rec.Pairs;
            int i = start;
            while (i < ps.Count && ps[i].Code != 11 && ps[i].Code < 1000) i++;
            while (i < ps.Count && ps[i].Code == 11)
            {
                Vector3 loc = PointAt(ps, ref i, 11);
                Vector3 dir = ps.Count > i && ps[i].Code == 12 ? PointAt(ps, ref i, 12) : Vector3.UnitX;
                Vector3 miter = ps.Count > i && ps[i].Code == 13 ? PointAt(ps, ref i, 13) : Vector3.UnitY;
                // One list per element; a negative 73 count yields no lists.
                List<double>[] dist = new List<double>[Math.Max(0, elements)];
                for (int k = 0; k < dist.Length; k++)
                {
                    dist[k] = new List<double>();
                    if (i < ps.Count && ps[i].Code == 74)
                    {
                        int cnt = ps[i].Int; i++;
                        for (int c = 0; c < cnt && i < ps.Count && ps[i].Code == 41; c++, i++) dist[k].Add(ps[i].Double);
                    }
                    if (i < ps.Count && ps[i].Code == 75)
                    {
                        int cnt = ps[i].Int; i++;
                        // Area-fill parameters (42) are consumed so the next element starts at its
                        // 74, but they are not kept.
                        for (int c = 0; c < cnt && i < ps.Count && ps[i].Code == 42; c++, i++) { }
                    }
                }
                Vector3 ol = ToOcs(loc, n), od = ToOcs(dir, n), om = ToOcs(miter, n);
                ml.Vertexes.Add(new MLineVertex(new Vector2(ol.X, ol.Y), new Vector2(od.X, od.Y), new Vector2(om.X, om.Y), dist));
            }
            return ml;
        }

        /// <summary>Reads the point (code, code+10, code+20) starting at index i and moves i past it.</summary>
        private static Vector3 PointAt(List<DxfPair> ps, ref int i, int code)
        {
            // ps[i] must be the pair with the X code. A missing Y or Z is read as 0.
            double x = ps[i].Double, y = 0, z = 0;
            i++;
            if (i < ps.Count && ps[i].Code == code + 10) { y = ps[i].Double; i++; }
            if (i < ps.Count && ps[i].Code == code + 20) { z = ps[i].Double; i++; }
            return new Vector3(x, y, z);
        }

        private EntityObject BuildMesh(DxfRecord rec)
        {
            Mesh mesh = new Mesh();
            List<DxfPair> ps = rec.Pairs;
            int i = EntityDataStart(rec);
            // The subdivision level is clamped to 0..255.
            mesh.SubdivisionLevel = (byte)Math.Max(0, Math.Min(255, rec.Int(91)));
            while (i < ps.Count && ps[i].Code != 92) i++;
            if (i < ps.Count)
            {
                int nv = ps[i].Int; i++;
                for (int k = 0; k < nv && i < ps.Count && ps[i].Code == 10; k++) mesh.Vertexes.Add(PointAt(ps, ref i, 10));
            }
            while (i < ps.Count && ps[i].Code != 93 && ps[i].Code < 1000) i++;
            if (i < ps.Count && ps[i].Code == 93)
            {
                // The size counts every 90 in the face list, count entries included: one triangle
                // is 90:3 plus three indices, so the size is 4.
                int size = ps[i].Int; i++;
                int read = 0;
                while (read < size && i < ps.Count && ps[i].Code == 90)
                {
                    int cnt = ps[i].Int; i++; read++;
                    int[] face = new int[Math.Max(0, cnt)];
                    for (int k = 0; k < cnt && i < ps.Count && ps[i].Code == 90; k++, i++, read++) face[k] = ps[i].Int;
                    mesh.Faces.Add(face);
                }
            }
            while (i < ps.Count && ps[i].Code != 94 && ps[i].Code < 1000) i++;
            List<int> edgeIdx = new List<int>();
            if (i < ps.Count && ps[i].Code == 94)
            {
                int cnt = ps[i].Int; i++;
                // Group 94 gives edge pairs, so twice that many indices follow.
                for (int k = 0; k < cnt * 2 && i < ps.Count && ps[i].Code == 90; k++, i++) edgeIdx.Add(ps[i].Int);
            }
            List<double> creases = new List<double>();
            while (i < ps.Count && ps[i].Code != 95 && ps[i].Code < 1000) i++;
            if (i < ps.Count && ps[i].Code == 95)
            {
                int cnt = ps[i].Int; i++;
                for (int k = 0; k < cnt && i < ps.Count && ps[i].Code == 140; k++, i++) creases.Add(ps[i].Double);
            }
            for (int k = 0; k + 1 < edgeIdx.Count; k += 2)
                mesh.Edges.Add(new MeshEdge(edgeIdx[k], edgeIdx[k + 1], k / 2 < creases.Count ? creases[k / 2] : 0.0));
            return mesh;
        }

        /// <summary>The pairs after the subclass marker "100 name" (the whole record when it has no such marker).</summary>
        private static DxfRecord Subclass(DxfRecord rec, string name)
        {
            DxfRecord sub = new DxfRecord(rec.Type);
            bool found = false;
            foreach (DxfPair p in rec.Pairs)
            {
                // Collects only pairs between "100 name" and the next 100 marker. The whole record
                // is returned when nothing follows that marker.
                if (p.Code == 100) { found = p.String.Trim() == name; continue; }
                if (found) sub.Pairs.Add(p);
            }
            return sub.Pairs.Count > 0 ? sub : rec;
        }

        private EntityObject BuildHelix(DxfRecord rec)
        {
            DxfRecord h = Subclass(rec, "AcDbHelix");
            Helix hx = new Helix(h.Point(10), h.Point(11, Vector3.UnitX), h.Dbl(40, 1.0), h.Dbl(41, 1.0), h.Dbl(42, 1.0));
            hx.AxixVector = h.Point(12, Vector3.UnitZ);
            hx.HandedNess = h.Bool(290, true);
            hx.Constraint = h.Short(280);
            hx.MajorReleaseNumber = h.Int(90);
            hx.MaintenanceReleaseNumber = h.Int(91);
            return hx;
        }

        private EntityObject BuildImage(DxfRecord rec)
        {
            Objects.ImageDefinition def = null;
            string defHandle = rec.Handle(340);
            Image img = new Image();
            Vector3 pos = rec.Point(10), u = rec.Point(11, Vector3.UnitX), v = rec.Point(12, Vector3.UnitY);
            Vector3 size = rec.Point(13, new Vector3(1, 1, 0));
            img.SetFromDxfVectors(pos, u, v, size.X, size.Y);
            // Defaults: display flags 7, brightness and contrast 50.
            img.DisplayOptions = (ImageDisplayFlags)rec.Int(70, 7);
            img.Clipping = rec.Int(280) != 0;
            img.Brightness = rec.Short(281, 50);
            img.Contrast = rec.Short(282, 50);
            img.Fade = rec.Short(283);
            List<Vector2> clip = new List<Vector2>();
            foreach (DxfPair p in rec.All(14)) clip.Add(new Vector2(p.Double, 0));
            List<DxfPair> ys = rec.All(24);
            // Clip X values from 14 and Y values from 24 are paired by order; unmatched Xs keep Y
            // 0.
            for (int k = 0; k < clip.Count && k < ys.Count; k++) clip[k] = new Vector2(clip[k].X, ys[k].Double);
            int clipType = rec.Int(71, 1);
            fixups.Add(() =>
            {
                def = Lookup<Objects.ImageDefinition>(defHandle);
                if (def != null) img.Definition = def;
                // Pixel size comes from the definition when positive, otherwise from group 13.
                double pw = def != null && def.Width > 0 ? def.Width : size.X;
                double ph = def != null && def.Height > 0 ? def.Height : size.Y;
                if (clip.Count >= 2)
                {
                    // clip vertices are pixel coordinates with the origin at the upper left pixel corner (-0.5, -0.5)
                    List<Vector2> verts = new List<Vector2>();
                    // Pixel centres move to corners and Y is flipped: (-0.5, -0.5) with height 100
                    // becomes (0, 100).
                    foreach (Vector2 c in clip) verts.Add(new Vector2(c.X + 0.5, ph - (c.Y + 0.5)));
                    // Type 1 with two vertices is a rectangle from two corners; anything else is a
                    // polygon.
                    ClippingBoundary cb = clipType == 1 && verts.Count == 2
                        ? new ClippingBoundary(verts[0], verts[1])
                        : new ClippingBoundary(verts);
                    img.ClippingBoundary = cb;
                }
                else img.ClippingBoundary = new ClippingBoundary(0, 0, pw, ph);
            });
            return img;
        }

        private EntityObject BuildAcadTable(DxfRecord rec)
        {
            AcadTable t = new AcadTable();
            t.Position = rec.Point(10);
            Vector3 dir = rec.Point(11, Vector3.UnitX);
            t.Rotation = Math.Atan2(dir.Y, dir.X) * MathHelper.RadToDeg;
            t.Scale = new Vector3(1, 1, 1);
            t.RowCount = rec.Int(91, 1);
            t.ColumnCount = rec.Int(92, 1);
            string name = rec.Str(2);
            string recHandle = rec.Handle(343);
            fixups.Add(() =>
            {
                Block b = name != null ? doc.Blocks[name] : null;
                // Falls back to the block record handle (343) when the name is missing or unknown.
                if (b == null && recHandle != null) { string rn; if (recordNames.TryGetValue(recHandle, out rn)) b = doc.Blocks[rn]; }
                if (b != null) t.Block = b;
            });
            return t;
        }

        #endregion
    }
}
