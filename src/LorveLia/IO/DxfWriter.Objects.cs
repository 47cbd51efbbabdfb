using System;
using System.Collections.Generic;
using LorveLia.Blocks;
using LorveLia.Entities;
using LorveLia.Objects;
using LorveLia.Tables;

namespace LorveLia.IO
{
    internal sealed partial class DxfWriter
    {
        /// <summary>Root dictionary, its named dictionaries and the objects they hold.</summary>
        private void WriteObjects()
        {
            Begin("OBJECTS");
            string hGroups = doc.Groups.Handle, hLayouts = doc.Layouts.Handle, hMlines = doc.MlineStyles.Handle;
            string hImages = doc.ImageDefinitions.Handle;
            RasterVariables raster = doc.RasterVariables;

            // root dictionary
            SortedDictionary<string, string> root = new SortedDictionary<string, string>(StringComparer.Ordinal);
            root["ACAD_GROUP"] = hGroups;
            root["ACAD_LAYOUT"] = hLayouts;
            root["ACAD_MLINESTYLE"] = hMlines;
            root["ACAD_PLOTSTYLENAME"] = hPlotStyleDict;
            // This key is listed only when image definitions exist, which matches the condition
            // under which the image dictionary is written below.
            if (imageDefs.Items.Count > 0) root["ACAD_IMAGE_DICT"] = hImages;
            if (raster != null) root["ACAD_IMAGE_VARS"] = raster.Handle;
            if (hUnderlayDictDwf != null) root["ACAD_DWFDEFINITIONS"] = hUnderlayDictDwf;
            if (hUnderlayDictDgn != null) root["ACAD_DGNDEFINITIONS"] = hUnderlayDictDgn;
            bool pdf = false;
            foreach (UnderlayDefinition d in underlayDefs.Items) if (d.Type == UnderlayType.PDF) pdf = true;
            if (pdf) root["ACAD_PDFDEFINITIONS"] = hUnderlayDictPdf;
            // The root has owner "0" and no reactor, because nothing contains it.
            Dictionary("DICTIONARY", hRootDict, "0", null, root);

            // named dictionaries
            SortedDictionary<string, string> entries = new SortedDictionary<string, string>(StringComparer.Ordinal);
            // Names are keys, so a duplicate name keeps only the handle of the last item with that
            // name. The same holds for the lists below.
            foreach (Group g in groups.Items) entries[g.Name] = g.Handle;
            Dictionary("DICTIONARY", hGroups, hRootDict, hRootDict, entries);
            entries = new SortedDictionary<string, string>(StringComparer.Ordinal);
            foreach (Layout l in layouts.Items) entries[l.Name] = l.Handle;
            Dictionary("DICTIONARY", hLayouts, hRootDict, hRootDict, entries);
            entries = new SortedDictionary<string, string>(StringComparer.Ordinal);
            foreach (MLineStyle m in mlineStyles.Items) entries[m.Name] = m.Handle;
            Dictionary("DICTIONARY", hMlines, hRootDict, hRootDict, entries);
            if (imageDefs.Items.Count > 0)
            {
                entries = new SortedDictionary<string, string>(StringComparer.Ordinal);
                foreach (ImageDefinition d in imageDefs.Items) entries[d.Name] = d.Handle;
                Dictionary("DICTIONARY", hImages, hRootDict, hRootDict, entries);
            }
            foreach (UnderlayType type in new[] { UnderlayType.PDF, UnderlayType.DWF, UnderlayType.DGN })
            {
                string hd = UnderlayDictionary(type);
                if (hd == null) continue;
                entries = new SortedDictionary<string, string>(StringComparer.Ordinal);
                foreach (UnderlayDefinition d in underlayDefs.Items) if (d.Type == type) entries[d.Name] = d.Handle;
                // A type whose definitions are all absent gets no dictionary, even when its handle
                // exists.
                if (entries.Count > 0) Dictionary("DICTIONARY", hd, hRootDict, hRootDict, entries);
            }

            // plot style names: a dictionary with default holding "Normal"
            w.Write(0, "ACDBDICTIONARYWDFLT");
            w.WriteHandle(5, hPlotStyleDict);
            Reactors(hRootDict);
            w.WriteHandle(330, hRootDict);
            w.Write(100, "AcDbDictionary");
            w.Write(281, (short)1);
            w.Write(3, "Normal");
            w.WriteHandle(350, hPlaceholder);
            w.Write(100, "AcDbDictionaryWithDefault");
            w.WriteHandle(340, hPlaceholder);
            w.Write(0, "ACDBPLACEHOLDER");
            w.WriteHandle(5, hPlaceholder);
            Reactors(hPlotStyleDict);
            w.WriteHandle(330, hPlotStyleDict);

            if (raster != null)
            {
                w.Write(0, "RASTERVARIABLES");
                w.WriteHandle(5, raster.Handle);
                Reactors(hRootDict);
                w.WriteHandle(330, hRootDict);
                w.Write(100, "AcDbRasterVariables");
                w.Write(90, 0);
                w.Write(70, (short)(raster.DisplayFrame ? 1 : 0));
                w.Write(71, (short)(raster.DisplayQuality == ImageDisplayQuality.High ? 1 : 0));
                w.Write(72, (short)raster.Units);
                WriteXData(raster);
            }

            foreach (Layout l in layouts.Items) WriteLayout(l, hLayouts);
            foreach (Group g in groups.Items) WriteGroup(g, hGroups);
            foreach (MLineStyle m in mlineStyles.Items) WriteMLineStyle(m, hMlines);
            foreach (ImageDefinition d in imageDefs.Items) WriteImageDef(d, hImages);
            // A null value marks an image with no reactor object, so none is written for it.
            foreach (KeyValuePair<Image, string> kv in imageReactors)
            {
                if (kv.Value == null) continue;
                w.Write(0, "IMAGEDEF_REACTOR");
                w.WriteHandle(5, kv.Value);
                // The owner is the image, not the image definition, and the same handle is
                // repeated after the subclass marker.
                w.WriteHandle(330, kv.Key.Handle);
                w.Write(100, "AcDbRasterImageDefReactor");
                w.Write(90, 2);
                w.WriteHandle(330, kv.Key.Handle);
            }
            foreach (UnderlayDefinition d in underlayDefs.Items) WriteUnderlayDef(d);
            End();
        }

        private string UnderlayDictionary(UnderlayType type)
        {
            switch (type)
            {
                case UnderlayType.DWF: return hUnderlayDictDwf;
                case UnderlayType.DGN: return hUnderlayDictDgn;
                default:
                    // The PDF handle is returned only when at least one PDF definition exists.
                    // This is the same test as in WriteObjects, so the root entry and the PDF
                    // dictionary appear together or not at all.
                    foreach (UnderlayDefinition d in underlayDefs.Items) if (d.Type == UnderlayType.PDF) return hUnderlayDictPdf;
                    return null;
            }
        }

        /// <summary>
        /// Entries are written in the order the map enumerates them. Every caller here passes an
        /// ordinal SortedDictionary, so keys come out in ordinal order. A null reactor omits the
        /// reactor group.
        /// </summary>
        private void Dictionary(string type, string handle, string owner, string reactor, IDictionary<string, string> entries)
        {
            w.Write(0, type);
            w.WriteHandle(5, handle);
            if (reactor != null) Reactors(reactor);
            w.WriteHandle(330, owner);
            w.Write(100, "AcDbDictionary");
            w.Write(281, (short)1);
            foreach (KeyValuePair<string, string> kv in entries)
            {
                w.Write(3, kv.Key);
                w.WriteHandle(350, kv.Value);
            }
        }

        /// <summary>Reactor handles of an object: the written objects that listed it as their target.</summary>
        private List<string> ReactorHandles(object target)
        {
            List<string> hs = new List<string>();
            List<object> sources;
            // When there are no sources, the result is a fresh empty list, so callers may insert
            // into it.
            if (!reactorSources.TryGetValue(target, out sources)) return hs;
            foreach (object s in sources)
            {
                Image img = s as Image;
                string r;
                // An image stands for itself through its IMAGEDEF_REACTOR handle, never its own
                // handle. A null entry adds nothing, and the continue keeps images out of the
                // claimed check below.
                if (img != null && imageReactors.TryGetValue(img, out r)) { if (r != null) hs.Add(r); continue; }
                DxfObject o = s as DxfObject;
                // Only objects in claimed are listed, so a reactor never names a handle that is
                // absent from the file.
                if (o != null && claimed.Contains(o)) hs.Add(o.Handle);
            }
            return hs;
        }

        private void WriteLayout(Layout l, string dict)
        {
            Block block;
            layoutBlocks.TryGetValue(l, out block);
            // Model space is recognised by block identity. A layout with no block entry is treated
            // as paper space and owned by handle "0".
            bool model = ReferenceEquals(block, modelBlock);
            w.Write(0, "LAYOUT");
            w.WriteHandle(5, l.Handle);
            Reactors(dict);
            w.WriteHandle(330, dict);
            w.Write(100, "AcDbPlotSettings");
            w.Write(1, l.PageSetupName ?? string.Empty);
            w.Write(2, "none_device");
            w.Write(4, l.PaperSizeName ?? string.Empty);
            w.Write(6, string.Empty);
            w.Write(40, 0.0);
            w.Write(41, 0.0);
            w.Write(42, 0.0);
            w.Write(43, 0.0);
            w.Write(44, l.PaperSize.X);
            w.Write(45, l.PaperSize.Y);
            w.Write(46, 0.0);
            w.Write(47, 0.0);
            w.Write(48, 0.0);
            w.Write(49, 0.0);
            w.Write(140, 0.0);
            w.Write(141, 0.0);
            w.Write(142, 1.0);
            w.Write(143, 1.0);
            w.Write(70, (short)(model ? 1712 : 688));
            w.Write(72, (short)1);
            w.Write(73, (short)0);
            w.Write(74, (short)(model ? 0 : 5));
            w.Write(7, string.Empty);
            w.Write(75, (short)16);
            w.Write(147, 1.0);
            // These plot fields are written only when R2004 is set.
            if (R2004)
            {
                w.Write(76, (short)0);
                w.Write(77, (short)2);
                w.Write(78, (short)300);
                w.Write(148, 0.0);
                w.Write(149, 0.0);
            }
            w.Write(100, "AcDbLayout");
            w.Write(1, l.Name);
            w.Write(70, l.Flags);
            // The model layout always has tab order 0, whatever its own value.
            w.Write(71, model ? (short)0 : l.TabOrder);
            Point(10, l.MinLimit);
            Point(11, l.MaxLimit);
            Point(12, l.BasePoint);
            Point(14, l.MinExtents);
            Point(15, l.MaxExtents);
            w.Write(146, l.Elevation);
            Point(13, l.UcsOrigin);
            Point(16, l.UcsXAxis);
            Point(17, l.UcsYAxis);
            w.Write(76, (short)0);
            w.WriteHandle(330, block == null ? "0" : block.Record.Handle);
            if (block != null && !model)
            {
                // the first viewport of the layout is the paper space view itself
                foreach (EntityObject e in block.Entities)
                    if (e is Viewport) { w.WriteHandle(331, e.Handle); break; }
            }
            WriteXData(l);
        }

        private void WriteGroup(Group g, string dict)
        {
            w.Write(0, "GROUP");
            w.WriteHandle(5, g.Handle);
            Reactors(dict);
            w.WriteHandle(330, dict);
            w.Write(100, "AcDbGroup");
            w.Write(300, g.Description ?? string.Empty);
            w.Write(70, (short)(g.IsUnnamed ? 1 : 0));
            w.Write(71, (short)(g.IsSelectable ? 1 : 0));
            foreach (EntityObject e in g.Entities)
                if (e != null && claimed.Contains(e)) w.WriteHandle(340, e.Handle);
            WriteXData(g);
        }

        private void WriteMLineStyle(MLineStyle m, string dict)
        {
            w.Write(0, "MLINESTYLE");
            w.WriteHandle(5, m.Handle);
            Reactors(dict);
            w.WriteHandle(330, dict);
            w.Write(100, "AcDbMlineStyle");
            w.Write(2, m.Name);
            w.Write(70, (short)m.Flags);
            w.Write(3, m.Description ?? string.Empty);
            w.Write(62, m.FillColor.Index);
            // The true colour is added only when R2004 is set; otherwise only the index is kept.
            if (m.FillColor.UseTrueColor && R2004) w.Write(420, AciColor.ToTrueColor(m.FillColor));
            w.Write(51, m.StartAngle);
            w.Write(52, m.EndAngle);
            // The elements are sorted on a copy, leaving the style's own order untouched. The
            // count written next is taken from this copy, so it always matches the loop.
            List<MLineStyleElement> elements = new List<MLineStyleElement>(m.Elements);
            elements.Sort();
            w.Write(71, (short)elements.Count);
            foreach (MLineStyleElement e in elements)
            {
                w.Write(49, e.Offset);
                w.Write(62, e.Color.Index);
                if (e.Color.UseTrueColor && R2004) w.Write(420, AciColor.ToTrueColor(e.Color));
                w.Write(6, LT(e.Linetype).Name);
            }
            WriteXData(m);
        }

        private void WriteImageDef(ImageDefinition d, string dict)
        {
            w.Write(0, "IMAGEDEF");
            w.WriteHandle(5, d.Handle);
            List<string> reactors = ReactorHandles(d);
            // The owning dictionary is always the first reactor, followed by any written sources.
            reactors.Insert(0, dict);
            Reactors(reactors);
            w.WriteHandle(330, dict);
            w.Write(100, "AcDbRasterImageDef");
            w.Write(90, 0);
            w.Write(1, d.File ?? string.Empty);
            // The size is clamped to at least one pixel per side, so 0 by 480 is written as 1 by
            // 480.
            Point(10, new Vector2(Math.Max(1, d.Width), Math.Max(1, d.Height)));
            bool units = d.ResolutionUnits != ImageResolutionUnits.NoUnits;
            // The pixel size is the reciprocal of the resolution, so 300 per unit gives about
            // 0.00333. With NoUnits, or a resolution of zero or below, it stays 1.0, which also
            // avoids dividing by zero.
            Point(11, new Vector2(units && d.HorizontalResolution > 0 ? 1.0 / d.HorizontalResolution : 1.0,
                units && d.VerticalResolution > 0 ? 1.0 / d.VerticalResolution : 1.0));
            w.Write(280, (short)(d.IsLoaded ? 1 : 0));
            w.Write(281, (short)d.ResolutionUnits);
            WriteXData(d);
        }

        private void WriteUnderlayDef(UnderlayDefinition d)
        {
            string dict = UnderlayDictionary(d.Type);
            // Any type other than DWF or DGN is written as a PDF definition.
            string type = d.Type == UnderlayType.DWF ? "DWFDEFINITION" : d.Type == UnderlayType.DGN ? "DGNDEFINITION" : "PDFDEFINITION";
            w.Write(0, type);
            w.WriteHandle(5, d.Handle);
            List<string> reactors = ReactorHandles(d);
            reactors.Insert(0, dict);
            Reactors(reactors);
            w.WriteHandle(330, dict);
            w.Write(100, "AcDbUnderlayDefinition");
            w.Write(1, d.File ?? string.Empty);
            UnderlayPdfDefinition pdf = d as UnderlayPdfDefinition;
            // A PDF page defaults to "1" when unset, and other underlay types get an empty string.
            w.Write(2, pdf != null ? (pdf.Page ?? "1") : string.Empty);
            WriteXData(d);
        }
    }
}
