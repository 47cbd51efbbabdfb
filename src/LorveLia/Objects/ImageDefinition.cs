using System.IO;
using LorveLia.Tables;

namespace LorveLia.Objects
{
    /// <summary>IMAGEDEF resolution units (DXF 281).</summary>
    public enum ImageResolutionUnits
    {
        NoUnits = 0,
        Centimeters = 2,
        Inches = 5
    }

    /// <summary>RASTERVARIABLES image quality (DXF 71).</summary>
    public enum ImageDisplayQuality
    {
        Draft = 0,
        High = 1
    }

    /// <summary>IMAGEDEF object: an external raster file used by IMAGE entities.</summary>
    public partial class ImageDefinition : TableObject
    {
        private string file;

        /// <summary>The name is the file name without extension.</summary>
        public ImageDefinition(string file) : this(NameOf(file), file)
        {
        }

        public ImageDefinition(string name, string file) : base(string.IsNullOrEmpty(name) ? NameOf(file) : name, "IMAGEDEF")
        {
            this.file = file ?? string.Empty;
        }

        internal static string NameOf(string file)
        {
            if (string.IsNullOrEmpty(file)) return "image";
            try { return Path.GetFileNameWithoutExtension(file); }
            catch (System.ArgumentException) { return file; }
        }

        /// <summary>Path of the image file (DXF 1).</summary>
        public string File
        {
            get { return this.file; }
            set { this.file = value ?? string.Empty; }
        }

        public string FileName => this.file;

        /// <summary>Width in pixels (DXF 10).</summary>
        public int Width { get; set; } = 1;

        /// <summary>Height in pixels (DXF 20).</summary>
        public int Height { get; set; } = 1;

        /// <summary>Pixels per resolution unit horizontally (DXF 11 is its inverse, the size of a pixel).</summary>
        public double HorizontalResolution { get; set; } = 72.0;

        /// <summary>Pixels per resolution unit vertically (DXF 21 is its inverse).</summary>
        public double VerticalResolution { get; set; } = 72.0;

        /// <summary>DXF 281.</summary>
        public ImageResolutionUnits ResolutionUnits { get; set; } = ImageResolutionUnits.NoUnits;

        /// <summary>DXF 280.</summary>
        public bool IsLoaded { get; set; } = true;

        public override object Clone() => this.KeepReserved(this.Clone(this.Name));

        public ImageDefinition Clone(string newName)
        {
            ImageDefinition copy = new ImageDefinition(newName, this.file)
            {
                Width = this.Width,
                Height = this.Height,
                HorizontalResolution = this.HorizontalResolution,
                VerticalResolution = this.VerticalResolution,
                ResolutionUnits = this.ResolutionUnits,
                IsLoaded = this.IsLoaded
            };
            foreach (XData data in this.XData.Values) copy.XData.Add((XData)data.Clone());
            return copy;
        }
    }
}
