using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.IO;

namespace LorveLia.Tables
{
    /// <summary>STYLE table entry.</summary>
    public partial class TextStyle : TableObject
    {
        public const string DefaultName = "Standard";

        private string fontFile;
        private string fontFamilyName = string.Empty;
        private double widthFactor = 1.0;
        private System.Drawing.FontFamily family;

        // Private collections must stay alive while their families are in use.
        private static readonly Dictionary<string, PrivateFontCollection> loadedFiles =
            new Dictionary<string, PrivateFontCollection>(StringComparer.OrdinalIgnoreCase);

        public TextStyle(string name) : this(name, "simplex.shx")
        {
        }

        public TextStyle(string name, string font) : base(name, "STYLE")
        {
            this.fontFile = font ?? string.Empty;
            this.IsReserved = string.Equals(name, DefaultName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>A new "Standard" style using arial.ttf.</summary>
        public static TextStyle Default => new TextStyle(DefaultName, "arial.ttf");

        /// <summary>Primary font file (DXF code 3).</summary>
        public string FontFile
        {
            get { return this.fontFile; }
            set { this.fontFile = value ?? string.Empty; this.family = null; }
        }

        /// <summary>Big font file (DXF code 4).</summary>
        public string BigFont { get; set; } = string.Empty;

        /// <summary>TrueType family name (stored in the ACAD extended data of the style).</summary>
        public string FontFamilyName
        {
            get { return this.fontFamilyName; }
            set { this.fontFamilyName = value ?? string.Empty; this.family = null; }
        }

        /// <summary>Fixed text height, 0 = not fixed (DXF code 40).</summary>
        public double Height { get; set; }

        /// <summary>Last height used (DXF code 42).</summary>
        public double LastHeightUsed { get; set; } = 2.5;

        /// <summary>DXF code 41.</summary>
        public double WidthFactor
        {
            get { return this.widthFactor; }
            set { this.widthFactor = value > 0 ? value : 1.0; }
        }

        /// <summary>Oblique angle in degrees (DXF code 50).</summary>
        public double ObliqueAngle { get; set; }

        /// <summary>DXF 71 flag 2.</summary>
        public bool IsBackward { get; set; }

        /// <summary>DXF 71 flag 4.</summary>
        public bool IsUpsideDown { get; set; }

        /// <summary>DXF 70 flag 4.</summary>
        public bool IsVertical { get; set; }

        /// <summary>
        /// The installed family that draws this style: the family name when installed, else the font file
        /// (from the Windows fonts folder or next to the drawing), else the file name as a family name,
        /// else a generic sans-serif family (SHX fonts have no GDI equivalent).
        /// </summary>
        public System.Drawing.FontFamily fontFamily
        {
            get
            {
                if (this.family == null) this.family = ResolveFamily(this.fontFamilyName, this.fontFile);
                return this.family;
            }
        }

        // Resolved families by "family|file": styles are created often (TextStyle.Default in drawing code).
        private static readonly Dictionary<string, System.Drawing.FontFamily> resolved =
            new Dictionary<string, System.Drawing.FontFamily>(StringComparer.OrdinalIgnoreCase);

        private static System.Drawing.FontFamily ResolveFamily(string familyName, string file)
        {
            string key = familyName + "|" + file;
            System.Drawing.FontFamily f;
            lock (resolved)
            {
                if (resolved.TryGetValue(key, out f)) return f;
            }
            f = FindFamily(familyName, file);
            if (f != null) lock (resolved) resolved[key] = f;
            return f;
        }

        private static System.Drawing.FontFamily FindFamily(string familyName, string file)
        {
            System.Drawing.FontFamily f = TryFamily(familyName);
            if (f != null) return f;

            if (!string.IsNullOrEmpty(file))
            {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                if (ext == ".ttf" || ext == ".ttc" || ext == ".otf")
                {
                    f = TryFontFile(file);
                    if (f != null) return f;
                }
                if (ext != ".shx")
                {
                    f = TryFamily(Path.GetFileNameWithoutExtension(file));
                    if (f != null) return f;
                }
            }
            try
            {
                return System.Drawing.FontFamily.GenericSansSerif;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static System.Drawing.FontFamily TryFamily(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) return null;
            try
            {
                return new System.Drawing.FontFamily(name.Trim());
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static System.Drawing.FontFamily TryFontFile(string file)
        {
            try
            {
                string path = file;
                if (!Path.IsPathRooted(path) || !File.Exists(path))
                {
                    string fonts = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
                    path = string.IsNullOrEmpty(fonts) ? null : Path.Combine(fonts, Path.GetFileName(file));
                }
                if (path == null || !File.Exists(path)) return null;
                lock (loadedFiles)
                {
                    if (!loadedFiles.TryGetValue(path, out PrivateFontCollection collection))
                    {
                        collection = new PrivateFontCollection();
                        collection.AddFontFile(path);
                        loadedFiles.Add(path, collection);
                    }
                    if (collection.Families.Length == 0) return null;
                    // Prefer the installed family of that name, which GDI+ text functions handle best.
                    return TryFamily(collection.Families[0].Name) ?? collection.Families[0];
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>DXF 71 generation flags.</summary>
        internal short GenerationFlags
        {
            get { return (short)((this.IsBackward ? 2 : 0) | (this.IsUpsideDown ? 4 : 0)); }
            set { this.IsBackward = (value & 2) != 0; this.IsUpsideDown = (value & 4) != 0; }
        }

        public override object Clone() => this.KeepReserved(this.Clone(this.Name));

        public TextStyle Clone(string newName)
        {
            TextStyle copy = new TextStyle(newName, this.fontFile)
            {
                BigFont = this.BigFont,
                FontFamilyName = this.fontFamilyName,
                Height = this.Height,
                LastHeightUsed = this.LastHeightUsed,
                WidthFactor = this.widthFactor,
                ObliqueAngle = this.ObliqueAngle,
                IsBackward = this.IsBackward,
                IsUpsideDown = this.IsUpsideDown,
                IsVertical = this.IsVertical
            };
            foreach (XData data in this.XData.Values) copy.XData.Add((XData)data.Clone());
            return copy;
        }
    }
}
