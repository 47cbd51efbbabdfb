using System;
using System.Collections.Generic;
using System.Text;
using LorveLia.Header;
using LorveLia.Units;

namespace LorveLia.IO
{
    internal sealed partial class DxfReader
    {
        /// <summary>HEADER: the pairs after "2 HEADER" are "9 $NAME" followed by the values of that variable.</summary>
        private void ReadHeader(DxfRecord section)
        {
            string name = null;
            DxfRecord values = null;
            string customTag = null;
            foreach (DxfPair p in section.Pairs)
            {
                // The first code 2 is the section name. Setting name to empty keeps it from being
                // taken for a variable.
                if (name == null && p.Code == 2) { name = string.Empty; continue; }
                if (p.Code == 9)
                {
                    // A variable is stored only when the next code 9 arrives. The last one is
                    // stored after the loop.
                    if (!string.IsNullOrEmpty(name) && values != null) SetHeader(name, values, ref customTag);
                    // Trimmed and uppercased so that the switch in SetHeader matches regardless of
                    // case.
                    name = p.String.Trim().ToUpperInvariant();
                    values = new DxfRecord(name);
                    continue;
                }
                if (values != null) values.Pairs.Add(p);
            }
            if (!string.IsNullOrEmpty(name) && values != null) SetHeader(name, values, ref customTag);
            // the rest of the section (a well formed HEADER has no more records)
            foreach (DxfRecord rec in SectionRecords()) { }
        }

        private void SetHeader(string name, DxfRecord v, ref string customTag)
        {
            HeaderVariables h = doc.DrawingVariables;
            // A variable with no value pairs is ignored.
            if (v.Pairs.Count == 0) return;
            DxfPair first = v.Pairs[0];
            switch (name)
            {
                case "$ACADVER":
                    {
                        DxfVersion ver = DxfVersionHelper.FromCode(first.String);
                        if (ver != DxfVersion.Unknown) { h.AcadVer = ver; versionKnown = true; }
                        // From 2007 onward, text is read as UTF-8 without a byte order mark.
                        if (ver >= DxfVersion.AutoCad2007) r.Encoding = new UTF8Encoding(false);
                        break;
                    }
                case "$DWGCODEPAGE":
                    {
                        h.DwgCodePage = first.String.Trim();
                        // The code page applies only to binary files before 2007, so this relies
                        // on $ACADVER having come earlier. An unrecognised code page keeps the
                        // current encoding.
                        if (r.IsBinary && h.AcadVer < DxfVersion.AutoCad2007)
                        {
                            Encoding e = DxfCodeReader.FromCodePage(h.DwgCodePage);
                            if (e != null) r.Encoding = e;
                        }
                        break;
                    }
                // Reserves the handle one below the seed, e.g. "1F" reserves "1E".
                case "$HANDSEED": h.HandleSeed = first.Handle; doc.ReserveHandle(DecrementHex(first.Handle)); break;
                case "$LASTSAVEDBY": h.LastSavedBy = first.Text; break;
                case "$ANGBASE": h.Angbase = first.Double; break;
                // Only 1 means clockwise. Every other value is read as counterclockwise.
                case "$ANGDIR": h.Angdir = first.Int == 1 ? AngleDirection.CW : AngleDirection.CCW; break;
                // Out-of-range values leave the previous setting in place.
                case "$AUNITS": if (first.Int >= 0 && first.Int <= 4) h.AUnits = (AngleUnitType)first.Int; break;
                case "$AUPREC": h.AUprec = first.Short; break;
                case "$LUNITS": if (first.Int >= 1 && first.Int <= 6) h.LUnits = (LinearUnitType)first.Int; break;
                case "$LUPREC": h.LUprec = first.Short; break;
                case "$INSUNITS": if (Enum.IsDefined(typeof(DrawingUnits), first.Int)) h.InsUnits = (DrawingUnits)first.Int; break;
                case "$MEASUREMENT": h.Measurement = first.Int != 0; break;
                case "$INSBASE": h.InsBase = v.Point(10); break;
                case "$EXTMIN": h.ExtMin = v.Point(10); break;
                case "$EXTMAX": h.ExtMax = v.Point(10); break;
                case "$LIMMIN": h.LimMin = v.Point2(10); break;
                case "$LIMMAX": h.LimMax = v.Point2(10); break;
                case "$PEXTMIN": h.PExtMin = v.Point(10); break;
                case "$PEXTMAX": h.PExtMax = v.Point(10); break;
                case "$PLIMMIN": h.PLimMin = v.Point2(10); break;
                case "$PLIMMAX": h.PLimMax = v.Point2(10); break;
                case "$UCSORG": h.UCSorg = v.Point(10); break;
                case "$UCSXDIR": h.UCSxDir = v.Point(10); break;
                case "$UCSYDIR": h.UCSyDir = v.Point(10); break;
                case "$TEXTSIZE": h.TextSize = first.Double; break;
                case "$TEXTSTYLE": h.TextStyle = first.Text; break;
                case "$CLAYER": h.CLayer = first.Text; break;
                case "$CELTYPE": h.CeLtype = first.Text; break;
                case "$CECOLOR": h.CeColor = ColorOf(first.Short); break;
                case "$CELTSCALE": h.CeLtScale = first.Double; break;
                case "$CELWEIGHT": h.CeLweight = LineweightOf(first.Short); break;
                case "$DIMSTYLE": h.DimStyle = first.Text; break;
                case "$LTSCALE": h.LtScale = first.Double; break;
                case "$LWDISPLAY": h.LwDisplay = first.Bool; break;
                case "$PDMODE": if (Enum.IsDefined(typeof(PointShape), first.Int)) h.PdMode = (PointShape)first.Int; break;
                case "$PDSIZE": h.PdSize = first.Double; break;
                case "$ELEVATION": h.Elevation = first.Double; break;
                case "$THICKNESS": h.Thickness = first.Double; break;
                case "$MIRRTEXT": h.MirrText = first.Int != 0; break;
                case "$FILLMODE": h.FillMode = first.Int != 0; break;
                case "$ORTHOMODE": h.OrthoMode = first.Int != 0 ? eOrthoMode.On : eOrthoMode.None; break;
                case "$PLINEWID": h.Polylinewidth = first.Double; break;
                case "$TRACEWID": h.Tracewidth = first.Double; break;
                case "$CHAMFERA": h.CHAMFERA = first.Double; break;
                case "$CHAMFERB": h.CHAMFERB = first.Double; break;
                case "$CHAMFERC": h.CHAMFERC = first.Double; break;
                case "$CHAMFERD": h.CHAMFERD = first.Double; break;
                case "$FILLETRAD": h.FilletRad = first.Double; break;
                case "$CEPSNTYPE": h.CEPSNTYPE = first.Int; break;
                case "$CEPSNID": h.CEPSNID = first.Handle; break;
                // DateTime.MinValue marks an unconvertible value, which leaves the previous date.
                case "$TDCREATE": { DateTime d = HeaderVariables.JulianToDateTime(first.Double); if (d != DateTime.MinValue) h.TdCreate = d; break; }
                case "$TDUPDATE": { DateTime d = HeaderVariables.JulianToDateTime(first.Double); if (d != DateTime.MinValue) h.TdUpdate = d; break; }
                case "$TDINDWG": h.TdinDwg = Days(first.Double); break;
                case "$TDUSRTIMER": h.TdUsrTimer = Days(first.Double); break;
                case "$FINGERPRINTGUID": h.FINGERPRINTGUID = first.Text; break;
                case "$VERSIONGUID": h.VERSIONGUID = first.Text; break;
                // The tag is held until the next $CUSTOMPROPERTY, which stores the pair.
                case "$CUSTOMPROPERTYTAG": customTag = first.Text; break;
                case "$CUSTOMPROPERTY":
                    // Clearing the tag binds each tag to one value. A property with no preceding
                    // tag is dropped.
                    if (customTag != null) { h.CustomProperties[customTag] = first.Text; customTag = null; }
                    break;
            }
        }

        private static TimeSpan Days(double days)
        {
            // NaN, negative or implausibly large values give zero. The 1e6 cap also keeps
            // TimeSpan.FromDays within range.
            if (double.IsNaN(days) || days < 0 || days > 1e6) return TimeSpan.Zero;
            return TimeSpan.FromDays(days);
        }

        private static string DecrementHex(string handle)
        {
            long v;
            // Empty, non-hex or non-positive handles give null, e.g. "0" → null and "A" → "9".
            if (string.IsNullOrEmpty(handle) || !long.TryParse(handle, System.Globalization.NumberStyles.HexNumber, null, out v) || v <= 0) return null;
            return (v - 1).ToString("X");
        }

        private static AciColor ColorOf(short index)
        {
            // Negative indexes are mirrored, e.g. -7 → 7. Anything above 256 is clamped to 256.
            if (index < 0) index = (short)-index;
            if (index > 256) index = 256;
            return AciColor.FromCadIndex(index);
        }

        private static Lineweight LineweightOf(short value)
        {
            // Values outside the enum fall back to ByLayer.
            if (Enum.IsDefined(typeof(Lineweight), value)) return (Lineweight)value;
            return Lineweight.ByLayer;
        }
    }
}
