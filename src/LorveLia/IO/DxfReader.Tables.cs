using System;
using System.Collections.Generic;
using LorveLia.Blocks;
using LorveLia.Collections;
using LorveLia.Tables;
using LorveLia.Units;

namespace LorveLia.IO
{
    internal sealed partial class DxfReader
    {
        /// <summary>Block record handle -> record name, layout handle (code 340).</summary>
        private readonly Dictionary<string, string> recordNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Block record handle -&gt; layout handle, unless missing or "0".
        /// </summary>
        private readonly Dictionary<string, string> recordLayouts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Only 70 values defined in DrawingUnits are kept.
        /// </summary>
        private readonly Dictionary<string, DrawingUnits> recordUnits = new Dictionary<string, DrawingUnits>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Two flags per block record: code 280, true when missing, and code 281, false when
        /// missing.
        /// </summary>
        private readonly Dictionary<string, bool[]> recordOptions = new Dictionary<string, bool[]>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Dimension styles whose text style, linetype and arrow handles are resolved by
        /// ResolveDimStyles.
        /// </summary>
        private readonly List<KeyValuePair<DimensionStyle, DxfRecord>> dimStyleRecords = new List<KeyValuePair<DimensionStyle, DxfRecord>>();

        private void ReadTables()
        {
            string table = null;
            foreach (DxfRecord rec in SectionRecords())
            {
                // Entries are dispatched by their own record type, not by the enclosing table.
                switch (rec.Type)
                {
                    case "TABLE":
                        // Trimmed and upper-cased so the match in SetTableHandle ignores case and
                        // padding.
                        table = (rec.Str(2) ?? string.Empty).Trim().ToUpperInvariant();
                        SetTableHandle(table, rec.Handle(5));
                        break;
                    case "ENDTAB": table = null; break;
                    case "VPORT": ReadVPort(rec); break;
                    case "LTYPE": ReadLinetype(rec); break;
                    case "LAYER": ReadLayer(rec); break;
                    case "STYLE": ReadTextStyle(rec); break;
                    case "VIEW": ReadView(rec); break;
                    case "UCS": ReadUcs(rec); break;
                    case "APPID": ReadAppId(rec); break;
                    case "DIMSTYLE": ReadDimStyle(rec); break;
                    case "BLOCK_RECORD": ReadBlockRecord(rec); break;
                }
            }
        }

        private void SetTableHandle(string table, string handle)
        {
            if (handle == null) return;
            DxfObject t = null;
            switch (table)
            {
                case "VPORT": t = doc.VPorts; break;
                case "LTYPE": t = doc.Linetypes; break;
                case "LAYER": t = doc.Layers; break;
                case "STYLE": t = doc.TextStyles; break;
                case "VIEW": t = doc.Views; break;
                case "UCS": t = doc.UCSs; break;
                case "APPID": t = doc.ApplicationRegistries; break;
                case "DIMSTYLE": t = doc.DimensionStyles; break;
                case "BLOCK_RECORD": t = doc.Blocks; break;
            }
            // The table's own handle maps to its collection and is reserved in the document.
            if (t != null) { Register(t, handle); doc.ReserveHandle(handle); }
        }

        /// <summary>Adds a table entry read from the file, keeping its handle; a second entry of the same name is dropped.</summary>
        private T AddEntry<T>(TableObjects<T> table, T item, DxfRecord rec) where T : TableObject
        {
            // DIMSTYLE entries carry their handle in code 105 instead of 5.
            string handle = rec.Handle(5) ?? rec.Handle(105);
            if (string.IsNullOrEmpty(item.Name)) return null;
            // For a duplicate name, the handle is mapped to the entry already present, so objects
            // naming the duplicate's handle still resolve. Its XData is not read.
            if (table[item.Name] != null) { if (handle != null) byHandle[handle] = table[item.Name]; return table[item.Name]; }
            if (handle != null) Register(item, handle);
            // XData is read before Add, so the added entry already holds it;
            // ApplyXDataTransparency and the font lookup in ReadTextStyle depend on this.
            ReadXData(item, rec);
            T added = table.Add(item);
            if (added != null && !table.References.ContainsKey(added.Name)) table.References[added.Name] = new List<DxfObject>();
            return added;
        }

        private void ReadVPort(DxfRecord rec)
        {
            string name = rec.Str(2);
            if (string.IsNullOrEmpty(name)) return;
            VPort v = new VPort(name);
            v.LowerLeftCorner = rec.Point2(10);
            // Without code 11 the upper right corner is (1, 1).
            v.UpperRightCorner = rec.Has(11) ? rec.Point2(11) : new Vector2(1, 1);
            v.ViewCenter = rec.Point2(12);
            v.SnapBasePoint = rec.Point2(13);
            if (rec.Has(14)) v.SnapSpacing = rec.Point2(14);
            if (rec.Has(15)) v.GridSpacing = rec.Point2(15);
            if (rec.Has(16)) v.ViewDirection = rec.Point(16, Vector3.UnitZ);
            v.ViewTarget = rec.Point(17);
            if (rec.Has(40)) v.ViewHeight = rec.Dbl(40);
            if (rec.Has(41)) v.ViewAspectRatio = rec.Dbl(41);
            if (rec.Has(42)) v.LensLength = rec.Dbl(42);
            v.SnapRotation = rec.Dbl(50);
            v.ViewTwist = rec.Dbl(51);
            if (rec.Has(72)) v.CircleZoomPercent = rec.Short(72);
            v.SnapMode = rec.Int(75) != 0;
            v.ShowGrid = rec.Int(76) != 0;
            // The active viewport is marked reserved.
            if (string.Equals(name, VPort.ActiveName, StringComparison.OrdinalIgnoreCase)) v.IsReserved = true;
            AddEntry(doc.VPorts, v, rec);
        }

        private void ReadLinetype(DxfRecord rec)
        {
            string name = rec.Str(2);
            if (string.IsNullOrEmpty(name)) return;
            // Names are made canonical first, so "CONTINUOUS" and "Continuous" map to one entry.
            name = CanonicalLinetypeName(name);
            List<double> segments = new List<double>();
            foreach (DxfPair p in rec.All(49)) segments.Add(p.Double);
            Linetype lt = new Linetype(name, segments, rec.Str(3) ?? string.Empty);
            AddEntry(doc.Linetypes, lt, rec);
        }

        private void ReadLayer(DxfRecord rec)
        {
            string name = rec.Str(2);
            if (string.IsNullOrEmpty(name)) return;
            Layer layer = new Layer(name);
            short color = rec.Short(62, 7);
            // A negative color marks the layer as off: -5 gives an invisible layer of color 5.
            // Zero or values above 255 fall back to 7.
            layer.IsVisible = color >= 0;
            if (color < 0) color = (short)-color;
            if (color == 0 || color > 255) color = 7;
            layer.Color = AciColor.FromCadIndex(color);
            DxfPair tc;
            // A true color from code 420 replaces the index color.
            if (rec.TryGet(420, out tc)) layer.Color = AciColor.FromTrueColor(tc.Int);
            int flags = rec.Int(70);
            // Bit 1 of the flags is frozen and bit 4 is locked.
            layer.IsFrozen = (flags & 1) != 0;
            layer.IsLocked = (flags & 4) != 0;
            // A missing 290 means the layer plots.
            layer.Plot = rec.Bool(290, true);
            if (rec.Has(370)) layer.Lineweight = LineweightOf(rec.Short(370));
            // A layer without code 6 gets Continuous.
            layer.Linetype = LinetypeByName(rec.Str(6) ?? Linetype.ContinuousName);
            Layer added = AddEntry(doc.Layers, layer, rec);
            // Runs after AddEntry, which has read the XData into the layer.
            if (added != null) ApplyXDataTransparency(added);
        }

        /// <summary>The layer transparency is kept as extended data of the application "AcCmTransparency".</summary>
        private static void ApplyXDataTransparency(Layer layer)
        {
            XData xd;
            if (!layer.XData.TryGetValue("AcCmTransparency", out xd)) return;
            foreach (XDataRecord x in xd.XDataRecord)
                if (x.Code == XDataCode.Int32 && x.Value is int) layer.Transparency = Transparency.FromAlphaValue((int)x.Value);
        }

        private void ReadTextStyle(DxfRecord rec)
        {
            string name = rec.Str(2);
            int flags = rec.Int(70);
            // shape files are STYLE entries with flag 1 and no name
            if (string.IsNullOrEmpty(name) || (flags & 1) != 0) return;
            TextStyle s = new TextStyle(name, rec.Str(3) ?? string.Empty);
            s.BigFont = rec.Str(4) ?? string.Empty;
            s.Height = rec.Dbl(40);
            s.WidthFactor = rec.Dbl(41, 1.0);
            s.LastHeightUsed = rec.Dbl(42, 2.5);
            s.ObliqueAngle = rec.Dbl(50);
            int gen = rec.Int(71);
            // Backward and upside down come from the 71 generation flags (bits 2 and 4), vertical
            // from bit 4 of the 70 flags.
            s.IsBackward = (gen & 2) != 0;
            s.IsUpsideDown = (gen & 4) != 0;
            s.IsVertical = (flags & 4) != 0;
            TextStyle added = AddEntry(doc.TextStyles, s, rec);
            if (added == null) return;
            XData xd;
            if (added.XData.TryGetValue("ACAD", out xd))
                foreach (XDataRecord x in xd.XDataRecord)
                    if (x.Code == XDataCode.String && x.Value is string && ((string)x.Value).Length > 0) { added.FontFamilyName = (string)x.Value; break; }
        }

        private void ReadView(DxfRecord rec)
        {
            string name = rec.Str(2);
            if (string.IsNullOrEmpty(name)) return;
            View v = new View(name);
            v.Height = rec.Dbl(40, 1.0);
            v.Width = rec.Dbl(41, 1.0);
            Vector2 c = rec.Point2(10);
            // The view center is read as 2D and placed at Z = 0.
            v.Center = new Vector3(c.X, c.Y, 0);
            v.ViewDirection = rec.Point(11, Vector3.UnitZ);
            v.Target = rec.Point(12);
            v.LensLength = rec.Dbl(42, 50.0);
            v.FrontClippingPlane = rec.Dbl(43);
            v.BackClippingPlane = rec.Dbl(44);
            v.Rotation = rec.Dbl(50);
            v.ViewMode = rec.Short(71);
            v.RenderMode = rec.Short(281);
            AddEntry(doc.Views, v, rec);
        }

        private void ReadUcs(DxfRecord rec)
        {
            string name = rec.Str(2);
            if (string.IsNullOrEmpty(name)) return;
            UCS u;
            // When the three-point constructor throws, the UCS keeps only its name and origin.
            try { u = new UCS(name, rec.Point(10), rec.Point(11, Vector3.UnitX), rec.Point(12, Vector3.UnitY)); }
            catch { u = new UCS(name); u.Origin = rec.Point(10); }
            u.Elevation = rec.Dbl(146);
            AddEntry(doc.UCSs, u, rec);
        }

        private void ReadAppId(DxfRecord rec)
        {
            string name = rec.Str(2);
            if (string.IsNullOrEmpty(name)) return;
            AddEntry(doc.ApplicationRegistries, new ApplicationRegistry(name), rec);
        }

        private void ReadDimStyle(DxfRecord rec)
        {
            string name = rec.Str(2);
            if (string.IsNullOrEmpty(name)) return;
            DimensionStyle s = new DimensionStyle(name);
            foreach (DxfPair p in rec.Pairs)
            {
                switch (p.Code)
                {
                    case 3: s.DimPost = p.Text; break;
                    // The "<>" placeholder is removed from the suffix.
                    case 4: s.AngularSuffix = p.Text.Replace("<>", string.Empty); break;
                    case 40: s.DimScaleOverall = p.Double; break;
                    case 41: s.ArrowSize = p.Double; break;
                    case 42: s.ExtLineOffset = p.Double; break;
                    case 43: s.DimBaselineSpacing = p.Double; break;
                    case 44: s.ExtLineExtend = p.Double; break;
                    case 45: s.DimRoundoff = p.Double; break;
                    case 46: s.DimLineExtend = p.Double; break;
                    case 49: s.ExtLineFixedLength = p.Double; break;
                    case 140: s.TextHeight = p.Double; break;
                    case 141: s.CenterMarkSize = p.Double; break;
                    case 142: s.TickSize = p.Double; break;
                    case 144: s.DimScaleLinear = p.Double; break;
                    case 146: s.TextFractionHeightScale = p.Double; break;
                    case 147: s.TextOffset = p.Double; break;
                    case 73: s.TextInsideAlign = p.Int != 0; break;
                    case 74: s.TextOutsideAlign = p.Int != 0; break;
                    case 75: s.ExtLine1Off = p.Int != 0; break;
                    case 76: s.ExtLine2Off = p.Int != 0; break;
                    // Values outside the enum range are ignored and the default is kept.
                    case 77: if (p.Int >= 0 && p.Int <= 4) s.TextVerticalPlacement = (DimensionStyleTextVerticalPlacement)p.Int; break;
                    case 78: s.DimZin = p.Short; break;
                    case 79: s.DimAzin = p.Short; break;
                    case 172: s.FitDimLineForce = p.Int != 0; break;
                    case 174: s.FitTextInside = p.Int != 0; break;
                    // The flag is inverted: 0 means the dimension line is drawn inside.
                    case 175: s.FitDimLineInside = p.Int == 0; break;
                    case 176: s.DimLineColor = ColorOf(p.Short); break;
                    case 177: s.ExtLineColor = ColorOf(p.Short); break;
                    case 178: s.TextColor = ColorOf(p.Short); break;
                    case 179: s.AngularPrecision = p.Short; break;
                    case 271: s.LengthPrecision = p.Short; break;
                    case 275: if (p.Int >= 0 && p.Int <= 4) s.DimAngularUnits = (AngleUnitType)p.Int; break;
                    case 276: s.FractionType = p.Short; break;
                    case 277: if (p.Int >= 1 && p.Int <= 6) s.DimLengthUnits = (LinearUnitType)p.Int; break;
                    // The separator is stored as a character code, so 44 gives ','. Zero or
                    // negative values keep the default.
                    case 278: if (p.Int > 0) s.DecimalSeparator = (char)p.Int; break;
                    case 279: s.TextMovement = p.Short; break;
                    case 280: if (p.Int >= 0 && p.Int <= 4) s.TextHorizontalPlacement = (DimensionStyleTextHorizontalPlacement)p.Int; break;
                    case 281: s.DimLine1Off = p.Int != 0; break;
                    case 282: s.DimLine2Off = p.Int != 0; break;
                    case 289: s.FitOptions = p.Short; break;
                    case 290: s.ExtLineFixed = p.Bool; break;
                    case 371: s.DimLineLineweight = LineweightOf(p.Short); break;
                    case 372: s.ExtLineLineweight = LineweightOf(p.Short); break;
                }
            }
            // The standard dimension style is marked reserved.
            if (string.Equals(name, DimensionStyle.DefaultName, StringComparison.OrdinalIgnoreCase)) s.IsReserved = true;
            DimensionStyle added = AddEntry(doc.DimensionStyles, s, rec);
            // text style, linetypes and arrow blocks point to objects read later
            if (added == s) dimStyleRecords.Add(new KeyValuePair<DimensionStyle, DxfRecord>(s, rec));
        }

        /// <summary>Links the dimension styles to their text style, linetypes and arrow blocks (handles or R12 names).</summary>
        private void ResolveDimStyles()
        {
            foreach (KeyValuePair<DimensionStyle, DxfRecord> kv in dimStyleRecords)
            {
                DimensionStyle s = kv.Key;
                DxfRecord rec = kv.Value;
                // A missing or unknown 340 handle falls back to the default text style, when one
                // exists.
                TextStyle ts = Lookup<TextStyle>(rec.Handle(340));
                if (ts != null) s.TextStyle = ts;
                else if (doc.TextStyles[TextStyle.DefaultName] != null) s.TextStyle = doc.TextStyles[TextStyle.DefaultName];
                Linetype lt = Lookup<Linetype>(rec.Handle(345)); if (lt != null) s.DimLineLinetype = lt;
                lt = Lookup<Linetype>(rec.Handle(346)); if (lt != null) s.ExtLine1Linetype = lt;
                lt = Lookup<Linetype>(rec.Handle(347)); if (lt != null) s.ExtLine2Linetype = lt;
                // With code 173 set, each side uses its own arrow (343, 344) and falls back to the
                // common one (342). Otherwise both sides use 342.
                bool separate = rec.Int(173) != 0;
                Block blk = ArrowBlock(rec.Handle(342), rec.Str(5));
                Block blk1 = ArrowBlock(rec.Handle(343), rec.Str(6));
                Block blk2 = ArrowBlock(rec.Handle(344), rec.Str(7));
                if (separate) { s.DimArrow1 = blk1 ?? blk; s.DimArrow2 = blk2 ?? blk; }
                else { s.DimArrow1 = blk; s.DimArrow2 = blk; }
                // The leader arrow is taken from handle 341 only, without a name fallback.
                s.LeaderArrow = ArrowBlock(rec.Handle(341), null);
            }
        }

        /// <summary>An arrow block from a block record handle or (R12) a block name; null means the default closed filled arrow.</summary>
        private Block ArrowBlock(string handle, string name)
        {
            if (!string.IsNullOrEmpty(handle))
            {
                DxfObject o;
                if (byHandle.TryGetValue(handle, out o))
                {
                    Block b = o as Block ?? (o as BlockRecord)?.Block;
                    // The block of that name in the document is preferred over the object found by
                    // handle.
                    if (b != null) return doc.Blocks[b.Name] ?? b;
                }
                string recName;
                // When the handle is not registered, the record name from the BLOCK_RECORD table
                // is used.
                if (recordNames.TryGetValue(handle, out recName)) return doc.Blocks[recName];
            }
            if (!string.IsNullOrEmpty(name)) return doc.Blocks[name];
            return null;
        }

        /// <summary>BLOCK_RECORD: remembered by handle; the block itself comes from the BLOCKS section.</summary>
        private void ReadBlockRecord(DxfRecord rec)
        {
            string handle = rec.Handle(5);
            string name = rec.Str(2);
            // Records lacking a handle or a name are ignored.
            if (handle == null || name == null) return;
            doc.ReserveHandle(handle);
            recordNames[handle] = name;
            string layout = rec.Handle(340);
            if (layout != null && layout != "0") recordLayouts[handle] = layout;
            int units = rec.Int(70);
            if (Enum.IsDefined(typeof(DrawingUnits), units)) recordUnits[handle] = (DrawingUnits)units;
            // The defaults here match those used when code 280 or 281 is missing.
            recordOptions[handle] = new[] { rec.Int(280, 1) != 0, rec.Int(281) != 0 };
        }

        /// <summary>A linetype of the drawing by name; created when the file names one its LTYPE table lacks.</summary>
        private Linetype LinetypeByName(string name)
        {
            // An empty name means ByLayer.
            name = CanonicalLinetypeName(string.IsNullOrEmpty(name) ? Linetype.ByLayerName : name);
            Linetype lt = doc.Linetypes[name];
            // A linetype the LTYPE table lacks is created with its name only.
            if (lt == null) lt = doc.Linetypes.Add(new Linetype(name));
            return lt;
        }

        /// <summary>ByLayer, ByBlock and Continuous as the control spells them (R12 files write them in capitals).</summary>
        private static string CanonicalLinetypeName(string name)
        {
            if (string.Equals(name, Linetype.ByLayerName, StringComparison.OrdinalIgnoreCase)) return Linetype.ByLayerName;
            if (string.Equals(name, Linetype.ByBlockName, StringComparison.OrdinalIgnoreCase)) return Linetype.ByBlockName;
            if (string.Equals(name, Linetype.ContinuousName, StringComparison.OrdinalIgnoreCase)) return Linetype.ContinuousName;
            return name;
        }

        private Layer LayerByName(string name)
        {
            // An empty name means the default layer. A missing layer is created with the
            // Continuous linetype.
            if (string.IsNullOrEmpty(name)) name = Layer.DefaultName;
            Layer l = doc.Layers[name];
            if (l == null)
            {
                l = new Layer(name);
                l.Linetype = LinetypeByName(Linetype.ContinuousName);
                l = doc.Layers.Add(l);
            }
            return l;
        }

        private TextStyle TextStyleByName(string name)
        {
            if (string.IsNullOrEmpty(name)) name = TextStyle.DefaultName;
            TextStyle s = doc.TextStyles[name];
            // An unknown name gives the default style, which is added first if absent.
            if (s == null) s = doc.TextStyles[TextStyle.DefaultName] ?? doc.TextStyles.Add(TextStyle.Default);
            return s;
        }

        private DimensionStyle DimStyleByName(string name)
        {
            if (string.IsNullOrEmpty(name)) name = DimensionStyle.DefaultName;
            DimensionStyle s = doc.DimensionStyles[name];
            // As with text styles, an unknown name gives the default dimension style, added first
            // if absent.
            if (s == null) s = doc.DimensionStyles[DimensionStyle.DefaultName] ?? doc.DimensionStyles.Add(DimensionStyle.Default);
            return s;
        }
    }
}
