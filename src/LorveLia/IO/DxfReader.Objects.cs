using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using LorveLia.Blocks;
using LorveLia.Entities;
using LorveLia.Objects;
using LorveLia.Tables;
using LorveLia.Units;

namespace LorveLia.IO
{
    internal sealed partial class DxfReader
    {
        /// <summary>
        /// LAYOUT and GROUP records are only collected while the objects are read; ResolveLayouts
        /// and ResolveGroups handle them later, because they refer to blocks and entities by
        /// handle.
        /// </summary>
        private readonly List<DxfRecord> layoutRecords = new List<DxfRecord>();
        private readonly List<DxfRecord> groupRecords = new List<DxfRecord>();
        /// <summary>
        /// Keyed by the dictionary's own handle, compared without case. ResolveGroups takes group
        /// names from the entries of all of them.
        /// </summary>
        private readonly Dictionary<string, DxfRecord> dictionaries = new Dictionary<string, DxfRecord>(StringComparer.OrdinalIgnoreCase);

        private void ReadClasses()
        {
            foreach (DxfRecord rec in SectionRecords())
            {
                if (rec.Type != "CLASS") continue;
                // A missing name field becomes an empty string, never null.
                Class c = new Class(rec.Str(1) ?? string.Empty, rec.Str(2) ?? string.Empty, rec.Str(3) ?? string.Empty);
                c.ProxyFlags = rec.Int(90);
                c.InstanceCount = rec.Int(91);
                c.WasAProxy = rec.Int(280) != 0;
                c.IsAnEntity = rec.Int(281) != 0;
                doc.Classes.Add(c);
            }
        }

        /// <summary>THUMBNAILIMAGE: 90 byte count and 310 chunks of a BMP (without its file header) or a PNG.</summary>
        private void ReadThumbnail(DxfRecord section)
        {
            List<string> lines = new List<string>();
            List<byte> bytes = new List<byte>();
            int size = section.Int(90);
            foreach (DxfPair p in section.Pairs)
                if (p.Code == 310) { byte[] b = p.Binary; bytes.AddRange(b); lines.Add(DxfCodeReader.BytesToHex(b)); }
            foreach (DxfRecord rec in SectionRecords()) { }
            // A section with no 310 chunks leaves the document's thumbnail unchanged.
            if (bytes.Count == 0) return;
            ThumbnailImage thumb = new ThumbnailImage(ImageFromPreview(bytes.ToArray()));
            thumb.PreviewImageData = lines;
            // Code 90 is preferred. When it is missing or zero, the count of bytes actually read
            // is used.
            thumb.NumberOfBytes = size > 0 ? size : bytes.Count;
            doc.ThumbnailImage = thumb;
        }

        private static System.Drawing.Image ImageFromPreview(byte[] data)
        {
            try
            {
                byte[] file = data;
                // A PNG starts with 0x89 'P' 'N' 'G', and a BMP file with "BM".
                bool png = data.Length > 8 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G';
                bool bmp = data.Length > 2 && data[0] == (byte)'B' && data[1] == (byte)'M';
                // Data with neither signature and at least 40 bytes, the size of a
                // BITMAPINFOHEADER, is taken as a bare DIB.
                if (!png && !bmp && data.Length >= 40)
                {
                    // a DIB: add the 14 byte BITMAPFILEHEADER
                    int headerSize = BitConverter.ToInt32(data, 0);
                    int bitCount = BitConverter.ToInt16(data, 14);
                    int colorsUsed = BitConverter.ToInt32(data, 32);
                    // Only 8 bits per pixel or fewer carry a palette of 4-byte entries, colorsUsed
                    // of them or 2^bitCount when that is zero. For 8 bits and colorsUsed 0 that is
                    // 256 * 4 = 1024 bytes.
                    int palette = bitCount <= 8 ? (colorsUsed > 0 ? colorsUsed : 1 << bitCount) * 4 : 0;
                    file = new byte[data.Length + 14];
                    file[0] = (byte)'B'; file[1] = (byte)'M';
                    // bfSize at offset 2 is the length of the whole file, the 14 added bytes
                    // included.
                    BitConverter.GetBytes(file.Length).CopyTo(file, 2);
                    // bfOffBits at offset 10 is where the pixels start. With a 40-byte header and
                    // an 8-bit palette it is 14 + 40 + 1024 = 1078.
                    BitConverter.GetBytes(14 + headerSize + palette).CopyTo(file, 10);
                    Buffer.BlockCopy(data, 0, file, 14, data.Length);
                }
                // Image.FromStream needs its stream for the image's lifetime, so the image is
                // copied into a new Bitmap before both are disposed.
                using (MemoryStream ms = new MemoryStream(file))
                using (System.Drawing.Image img = System.Drawing.Image.FromStream(ms))
                    return new Bitmap(img);
            }
            catch
            {
                // Any preview that cannot be decoded gives a null image instead of failing the
                // read.
                return null;
            }
        }

        /// <summary>ACDSDATA: the ACDSRECORD entries (owner handle 320, data size 94, binary chunks 310).</summary>
        private void ReadAcdsData()
        {
            foreach (DxfRecord rec in SectionRecords())
            {
                if (rec.Type != "ACDSRECORD") continue;
                List<byte> data = new List<byte>();
                foreach (DxfPair p in rec.Pairs) if (p.Code == 310) data.AddRange(p.Binary);
                // The 310 chunks are joined in the order they appear.
                AcdsRecord a = new AcdsRecord(rec.Handle(320), data.ToArray());
                a.SchemaIndex = rec.Int(90);
                doc.AcdsRecords.Add(a);
            }
        }

        private void ReadObjects()
        {
            foreach (DxfRecord rec in SectionRecords())
            {
                // An object that throws is skipped, and the rest of the section is still read.
                try { ReadObject(rec); } catch (Exception) { }
            }
        }

        private void ReadObject(DxfRecord rec)
        {
            switch (rec.Type)
            {
                case "DICTIONARY":
                    {
                        string h = rec.Handle(5);
                        // A later DICTIONARY with the same handle replaces the earlier one.
                        if (h != null) dictionaries[h] = rec;
                        break;
                    }
                case "LAYOUT": layoutRecords.Add(rec); break;
                case "GROUP": groupRecords.Add(rec); break;
                case "IMAGEDEF":
                    {
                        string file = rec.Str(1) ?? string.Empty;
                        ImageDefinition def = new ImageDefinition(ImageDefinition.NameOf(file), file);
                        // The size defaults to 1 x 1. Width and height are rounded and kept at
                        // least 1, so 0.4 gives 1.
                        Vector3 size = rec.Point(10, new Vector3(1, 1, 0));
                        def.Width = Math.Max(1, (int)Math.Round(size.X));
                        def.Height = Math.Max(1, (int)Math.Round(size.Y));
                        Vector3 pix = rec.Point(11, new Vector3(1, 1, 0));
                        def.IsLoaded = rec.Int(280, 1) != 0;
                        int units = rec.Int(281);
                        if (Enum.IsDefined(typeof(ImageResolutionUnits), units)) def.ResolutionUnits = (ImageResolutionUnits)units;
                        // pixel size -> resolution (pixels per unit)
                        if (pix.X > 0 && def.ResolutionUnits != ImageResolutionUnits.NoUnits) def.HorizontalResolution = 1.0 / pix.X;
                        if (pix.Y > 0 && def.ResolutionUnits != ImageResolutionUnits.NoUnits) def.VerticalResolution = 1.0 / pix.Y;
                        string handle = rec.Handle(5);
                        if (handle != null) Register(def, handle);
                        // When a definition of the same name already exists, that one is returned
                        // and the handle is pointed at it, overriding Register. References then
                        // reach the object kept in the document.
                        ImageDefinition added = UniqueAdd(doc.ImageDefinitions, def);
                        if (handle != null && added != null) byHandle[handle] = added;
                        break;
                    }
                case "PDFDEFINITION":
                case "DWFDEFINITION":
                case "DGNDEFINITION":
                    {
                        string file = rec.Str(1) ?? string.Empty;
                        string name = rec.Str(2);
                        UnderlayDefinition def;
                        if (rec.Type == "PDFDEFINITION")
                        {
                            // The name is the file name without extension, plus "-" and code 2
                            // when given: "plan.pdf" with page "3" gives "plan-3".
                            UnderlayPdfDefinition pdf = new UnderlayPdfDefinition(Path.GetFileNameWithoutExtension(file) + (string.IsNullOrEmpty(name) ? string.Empty : "-" + name), file);
                            if (!string.IsNullOrEmpty(name)) pdf.Page = name;
                            def = pdf;
                        }
                        else def = NewUnderlayDefinition(rec.Type, file, name);
                        string handle = rec.Handle(5);
                        if (handle != null) Register(def, handle);
                        // Only PDF definitions are added to the document. DWF and DGN ones are
                        // only registered by handle.
                        UnderlayPdfDefinition asPdf = def as UnderlayPdfDefinition;
                        if (asPdf != null)
                        {
                            UnderlayPdfDefinition added = UniqueAdd(doc.UnderlayPdfDefinitions, asPdf);
                            if (handle != null && added != null) byHandle[handle] = added;
                        }
                        break;
                    }
                case "RASTERVARIABLES":
                    {
                        // An existing RasterVariables object is updated, not replaced.
                        RasterVariables rv = doc.RasterVariables ?? new RasterVariables();
                        rv.DisplayFrame = rec.Int(70, 1) != 0;
                        // A missing 71 counts as 1, so High is the default.
                        rv.DisplayQuality = rec.Int(71, 1) != 0 ? ImageDisplayQuality.High : ImageDisplayQuality.Draft;
                        int u = rec.Int(72);
                        if (Enum.IsDefined(typeof(ImageUnits), u)) rv.Units = (ImageUnits)u;
                        string h = rec.Handle(5);
                        if (h != null) Register(rv, h);
                        doc.RasterVariables = rv;
                        rv.Owner = doc;
                        break;
                    }
                case "MLINESTYLE":
                    {
                        string name = rec.Str(2);
                        if (string.IsNullOrEmpty(name)) break;
                        MLineStyle s = new MLineStyle(name);
                        // Cleared so the style holds only the elements listed in the record.
                        s.Elements.Clear();
                        s.Description = rec.Str(3) ?? string.Empty;
                        s.Flags = (MLineStyleFlags)rec.Int(70);
                        if (rec.Has(62)) s.FillColor = ColorOf(rec.Short(62));
                        DxfPair tc;
                        // Code 420 is read after 62, so a true color wins over an index color.
                        if (rec.TryGet(420, out tc)) s.FillColor = AciColor.FromTrueColor(tc.Int);
                        // Both angles default to 90 when missing.
                        s.StartAngle = rec.Dbl(51, 90.0);
                        s.EndAngle = rec.Dbl(52, 90.0);
                        List<DxfPair> ps = rec.Pairs;
                        // Each 49 code starts an element. The 62, 420 and 6 codes up to the next
                        // 49, or to the end of the record, belong to it, and the later of 62 and
                        // 420 sets the color.
                        for (int i = 0; i < ps.Count; i++)
                        {
                            if (ps[i].Code != 49) continue;
                            MLineStyleElement el = new MLineStyleElement(ps[i].Double);
                            for (int k = i + 1; k < ps.Count && ps[k].Code != 49; k++)
                            {
                                if (ps[k].Code == 62) el.Color = ColorOf(ps[k].Short);
                                else if (ps[k].Code == 420) el.Color = AciColor.FromTrueColor(ps[k].Int);
                                else if (ps[k].Code == 6) el.Linetype = LinetypeByName(ps[k].Text);
                            }
                            s.Elements.Add(el);
                        }
                        string handle = rec.Handle(5);
                        if (handle != null) Register(s, handle);
                        MLineStyle added = UniqueAdd(doc.MlineStyles, s);
                        if (handle != null && added != null) byHandle[handle] = added;
                        break;
                    }
            }
        }

        /// <summary>
        /// An entry of the same name already in the table is returned and the item is dropped.
        /// Callers compare the result with their item to learn which one was kept.
        /// </summary>
        private T UniqueAdd<T>(Collections.TableObjects<T> table, T item) where T : TableObject
        {
            if (table[item.Name] != null) return table[item.Name];
            T added = table.Add(item);
            // Each added name gets an empty reference list unless one exists.
            if (added != null && !table.References.ContainsKey(added.Name)) table.References[added.Name] = new List<DxfObject>();
            return added;
        }

        /// <summary>LAYOUT objects: name, tab order, limits, extents, UCS and the block record they show.</summary>
        private void ResolveLayouts()
        {
            foreach (DxfRecord rec in layoutRecords)
            {
                // Subclass gives back rec itself when the subclass is absent, which the check on
                // plot relies on.
                DxfRecord lay = Subclass(rec, "AcDbLayout");
                string name = lay.Str(1);
                if (string.IsNullOrEmpty(name)) continue;
                // An existing layout of the same name is updated in place. Only a new one is
                // registered, given its XData and added.
                Layout layout = doc.Layouts[name];
                bool isNew = layout == null;
                if (isNew) layout = new Layout(name);
                // Flags default to 1 when code 70 is missing.
                layout.Flags = lay.Short(70, 1);
                layout.TabOrder = lay.Short(71);
                layout.MinLimit = lay.Point2(10);
                // Without code 11 the layout keeps its current MaxLimit.
                layout.MaxLimit = lay.Has(11) ? lay.Point2(11) : layout.MaxLimit;
                layout.BasePoint = lay.Point(12);
                layout.MinExtents = lay.Point(14, layout.MinExtents);
                layout.MaxExtents = lay.Point(15, layout.MaxExtents);
                layout.Elevation = lay.Dbl(146);
                layout.UcsOrigin = lay.Point(13);
                layout.UcsXAxis = lay.Point(16, Vector3.UnitX);
                layout.UcsYAxis = lay.Point(17, Vector3.UnitY);
                DxfRecord plot = Subclass(rec, "AcDbPlotSettings");
                if (plot != rec)
                {
                    layout.PageSetupName = plot.Str(1) ?? string.Empty;
                    layout.PaperSizeName = plot.Str(4) ?? string.Empty;
                    if (plot.Has(44) && plot.Has(45)) layout.PaperSize = new Vector2(plot.Dbl(44), plot.Dbl(45));
                }
                Block block = null;
                string recHandle = lay.Handle(330);
                if (recHandle != null)
                {
                    // The 330 handle may point to a Block or to a BlockRecord. Failing both, the
                    // name from the BLOCK_RECORD table is tried.
                    block = Lookup<Block>(recHandle) ?? Lookup<BlockRecord>(recHandle)?.Block;
                    string rn;
                    if (block == null && recordNames.TryGetValue(recHandle, out rn)) block = doc.Blocks[rn];
                }
                if (block == null)
                {
                    // files without the link: model space or the block record whose layout is this one
                    string h = rec.Handle(5);
                    // Finds block records whose 340 layout handle is this layout's handle. The
                    // loop does not stop, so the last match wins.
                    foreach (KeyValuePair<string, string> kv in recordLayouts)
                        if (h != null && string.Equals(kv.Value, h, StringComparison.OrdinalIgnoreCase)) { string rn; if (recordNames.TryGetValue(kv.Key, out rn)) block = doc.Blocks[rn]; }
                    // Model space is used only for a layout that is not a paper space layout.
                    if (block == null && !layout.IsPaperSpace) block = doc.Blocks[Block.ModelSpaceName];
                }
                if (block != null) layout.AssociatedBlock = block;
                if (isNew)
                {
                    string handle = rec.Handle(5);
                    if (handle != null) Register(layout, handle);
                    ReadXData(layout, rec);
                    if (block != null && !block.IsReserved) block.IsReserved = true;
                    Layout added = UniqueAdd(doc.Layouts, layout);
                    // The block record is linked back only to the layout actually kept in the
                    // table.
                    if (added != null && added.AssociatedBlock != null) added.AssociatedBlock.Record.Layout = added;
                    if (handle != null && added != null) byHandle[handle] = added;
                }
            }
        }

        /// <summary>GROUP objects: description, selectable flag and the entity handles (340). The group name is its key in the ACAD_GROUP dictionary.</summary>
        private void ResolveGroups()
        {
            // Maps an object handle to the entry name preceding it: a code 3 directly followed by
            // 350 or 360. Across dictionaries, a later entry for the same handle wins.
            Dictionary<string, string> names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (DxfRecord d in dictionaries.Values)
            {
                List<DxfPair> ps = d.Pairs;
                for (int i = 0; i + 1 < ps.Count; i++)
                    if (ps[i].Code == 3 && (ps[i + 1].Code == 350 || ps[i + 1].Code == 360)) names[ps[i + 1].Handle] = ps[i].Text;
            }
            int unnamed = 0;
            foreach (DxfRecord rec in groupRecords)
            {
                string handle = rec.Handle(5);
                string name;
                // Groups whose handle has no dictionary entry are named *A1, *A2 and so on, in
                // reading order.
                if (handle == null || !names.TryGetValue(handle, out name)) name = "*A" + (++unnamed).ToString(System.Globalization.CultureInfo.InvariantCulture);
                Group g = new Group(name);
                g.Description = rec.Str(300) ?? string.Empty;
                g.IsSelectable = rec.Int(71, 1) != 0;
                foreach (DxfPair p in rec.All(340))
                {
                    EntityObject e = Lookup<EntityObject>(p.Handle);
                    // Handles that are not entities, and repeated handles, are skipped.
                    if (e != null && !g.Entities.Contains(e)) g.Entities.Add(e);
                }
                if (handle != null) Register(g, handle);
                Group added = UniqueAdd(doc.Groups, g);
                // References are added only when this group was kept. A group whose name is
                // already taken is dropped with its entities.
                if (added == g)
                    foreach (EntityObject e in g.Entities) DxfDocument.AddReference(doc.Groups, g.Name, e);
            }
        }
    }
}
