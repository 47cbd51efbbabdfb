using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LorveLia.Blocks;
using LorveLia.Entities;
using LorveLia.Header;
using LorveLia.Tables;

namespace LorveLia.IO
{
    /// <summary>One record of a section: its type (the code 0 value) and the pairs up to the next code 0.</summary>
    internal sealed class DxfRecord
    {
        public DxfRecord(string type) { Type = type; }
        public string Type { get; }
        public List<DxfPair> Pairs { get; } = new List<DxfPair>();
        /// <summary>Records that belong to this one (VERTEX of POLYLINE, ATTRIB of INSERT).</summary>
        public List<DxfRecord> Children { get; } = new List<DxfRecord>();

        public bool Has(int code) { foreach (DxfPair p in Pairs) if (p.Code == code) return true; return false; }

        /// <summary>The first pair with that code, if any.</summary>
        public bool TryGet(int code, out DxfPair pair)
        {
            foreach (DxfPair p in Pairs) if (p.Code == code) { pair = p; return true; }
            pair = default(DxfPair);
            return false;
        }

        public string Str(int code, string def = null) { DxfPair p; return TryGet(code, out p) ? p.Text : def; }
        public double Dbl(int code, double def = 0.0) { DxfPair p; return TryGet(code, out p) ? p.Double : def; }
        public int Int(int code, int def = 0) { DxfPair p; return TryGet(code, out p) ? p.Int : def; }
        public short Short(int code, short def = 0) { DxfPair p; return TryGet(code, out p) ? p.Short : def; }
        public bool Bool(int code, bool def = false) { DxfPair p; return TryGet(code, out p) ? p.Bool : def; }
        public string Handle(int code) { DxfPair p; return TryGet(code, out p) ? p.Handle : null; }

        /// <summary>The point of codes (code, code+10, code+20).</summary>
        public Vector3 Point(int code, Vector3 def)
        {
            DxfPair p;
            return new Vector3(TryGet(code, out p) ? p.Double : def.X, TryGet(code + 10, out p) ? p.Double : def.Y, TryGet(code + 20, out p) ? p.Double : def.Z);
        }

        public Vector3 Point(int code) => Point(code, Vector3.Zero);
        public Vector2 Point2(int code) { Vector3 v = Point(code); return new Vector2(v.X, v.Y); }

        /// <summary>All values of a code, in order.</summary>
        public List<DxfPair> All(int code) { List<DxfPair> l = new List<DxfPair>(); foreach (DxfPair p in Pairs) if (p.Code == code) l.Add(p); return l; }

        public override string ToString() => Type;
    }

    /// <summary>Reads a DXF file (ASCII or binary) into a new DxfDocument.</summary>
    internal sealed partial class DxfReader
    {
        private DxfCodeReader r;
        private DxfDocument doc;
        private bool versionKnown;

        /// <summary>Every object read with a handle, by its file handle.</summary>
        private readonly Dictionary<string, DxfObject> byHandle = new Dictionary<string, DxfObject>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Work done once everything is read (handles and names that point forward).</summary>
        private readonly List<Action> fixups = new List<Action>();
        /// <summary>Entities of the ENTITIES section with their owner handle and paper space flag.</summary>
        private readonly List<EntityObject> sectionEntities = new List<EntityObject>();
        private readonly Dictionary<EntityObject, string> ownerOf = new Dictionary<EntityObject, string>();
        private readonly HashSet<EntityObject> paperSpace = new HashSet<EntityObject>();
        private int dataLength, lastPercent = -1;

        public DxfDocument Read(string file)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file)) return null;
            byte[] data;
            try { data = File.ReadAllBytes(file); } catch { return null; }
            DxfDocument d = Read(data);
            if (d != null) d.Name = Path.GetFileNameWithoutExtension(file);
            return d;
        }

        public DxfDocument Read(byte[] data)
        {
            if (data == null || data.Length == 0) return null;
            r = new DxfCodeReader(data);
            dataLength = data.Length;
            if (!r.IsBinary) r.Encoding = GuessTextEncoding(data);
            if (!r.Next() || (r.Code != 0 && r.Code != 999)) return null;
            r.Push();

            doc = new DxfDocument(DxfVersion.AutoCad2000, false);
            doc.IsBinary = r.IsBinary;
            bool anySection = false;
            try
            {
                DxfRecord rec;
                while ((rec = Take()) != null)
                {
                    if (rec.Type == "EOF") break;
                    if (rec.Type != "SECTION") continue;
                    anySection = true;
                    string name = (rec.Str(2) ?? string.Empty).Trim().ToUpperInvariant();
                    switch (name)
                    {
                        case "HEADER": ReadHeader(rec); break;
                        case "CLASSES": ReadClasses(); break;
                        case "TABLES": ReadTables(); break;
                        case "BLOCKS": ReadBlocks(); break;
                        case "ENTITIES": ReadEntitiesSection(); break;
                        case "OBJECTS": ReadObjects(); break;
                        case "THUMBNAILIMAGE": ReadThumbnail(rec); break;
                        case "ACDSDATA": ReadAcdsData(); break;
                        default: foreach (DxfRecord skipped in SectionRecords()) { } break;
                    }
                }
            }
            catch (Exception)
            {
                // a damaged file keeps what was read up to the damage
            }
            if (!anySection) return null;
            Finish();
            Progress(100);
            doc.Modified = false;
            return doc;
        }

        /// <summary>UTF-8 for AC1021 and later, else the $DWGCODEPAGE code page (UTF-8 when the bytes are valid UTF-8 with non ASCII text).</summary>
        private static Encoding GuessTextEncoding(byte[] data)
        {
            int n = Math.Min(data.Length, 1 << 16);
            string head = Encoding.ASCII.GetString(data, 0, n);
            string ver = HeaderValue(head, "$ACADVER");
            if (ver != null && DxfVersionHelper.FromCode(ver) >= DxfVersion.AutoCad2007) return new UTF8Encoding(false);
            Encoding cp = DxfCodeReader.FromCodePage(HeaderValue(head, "$DWGCODEPAGE"));
            if (IsUtf8WithNonAscii(data)) return new UTF8Encoding(false);
            return cp ?? DxfCodeReader.Latin1();
        }

        private static string HeaderValue(string head, string name)
        {
            int i = head.IndexOf(name, StringComparison.OrdinalIgnoreCase);
            if (i < 0) return null;
            string[] lines = head.Substring(i, Math.Min(200, head.Length - i)).Split('\n');
            return lines.Length > 2 ? lines[2].Trim() : null;
        }

        private static bool IsUtf8WithNonAscii(byte[] data)
        {
            bool nonAscii = false;
            int i = 0;
            while (i < data.Length)
            {
                byte b = data[i];
                if (b < 0x80) { i++; continue; }
                int extra = (b & 0xE0) == 0xC0 ? 1 : (b & 0xF0) == 0xE0 ? 2 : (b & 0xF8) == 0xF0 ? 3 : -1;
                if (extra < 0 || i + extra >= data.Length) return false;
                for (int k = 1; k <= extra; k++) if ((data[i + k] & 0xC0) != 0x80) return false;
                nonAscii = true;
                i += extra + 1;
            }
            return nonAscii;
        }

        #region records

        /// <summary>Reads the next record (a code 0 and the pairs up to the next code 0); null at the end of the data.</summary>
        private DxfRecord NextRecord()
        {
            while (r.Next())
            {
                if (r.Code == 999) { doc.Comments.Add(r.Text); continue; }
                if (r.Code != 0) continue;
                DxfRecord rec = new DxfRecord(r.String.Trim());
                while (r.Next())
                {
                    if (r.Code == 0) { r.Push(); break; }
                    if (r.Code == 999) { doc.Comments.Add(r.Text); continue; }
                    rec.Pairs.Add(r.Current);
                }
                Progress((int)Math.Min(99L, 100L * r.Position / dataLength));
                return rec;
            }
            return null;
        }

        /// <summary>Reports the share of the data read through the control's ReadStatus event, once per percent.</summary>
        private void Progress(int percent)
        {
            if (percent == lastPercent) return;
            lastPercent = percent;
            LorveLiaControl.myDXF?.OnRead(new ReadStatusEventArgs(percent));
        }

        private DxfRecord pending;

        private DxfRecord Take()
        {
            if (pending != null) { DxfRecord p = pending; pending = null; return p; }
            return NextRecord();
        }

        /// <summary>Reads the records of a section up to ENDSEC (or the end of the data).</summary>
        private IEnumerable<DxfRecord> SectionRecords()
        {
            while (true)
            {
                DxfRecord rec = Take();
                if (rec == null) yield break;
                if (rec.Type == "ENDSEC") yield break;
                if (rec.Type == "EOF" || rec.Type == "SECTION") { pending = rec; yield break; }
                yield return rec;
            }
        }

        #endregion

        #region handles

        private void Register(DxfObject obj, string handle)
        {
            if (obj == null || string.IsNullOrEmpty(handle)) return;
            handle = handle.Trim().ToUpperInvariant();
            obj.Handle = handle;
            byHandle[handle] = obj;
        }

        private T Lookup<T>(string handle) where T : DxfObject
        {
            DxfObject o;
            if (string.IsNullOrEmpty(handle) || !byHandle.TryGetValue(handle.Trim(), out o)) return null;
            return o as T;
        }

        #endregion
    }
}
