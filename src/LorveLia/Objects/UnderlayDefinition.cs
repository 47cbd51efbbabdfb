using LorveLia.Tables;

namespace LorveLia.Objects
{
    /// <summary>Kind of underlay file.</summary>
    public enum UnderlayType
    {
        DGN,
        DWF,
        PDF
    }

    /// <summary>Base of the underlay definition objects (PDFDEFINITION, DWFDEFINITION, DGNDEFINITION).</summary>
    public abstract partial class UnderlayDefinition : TableObject
    {
        private string file;

        protected UnderlayDefinition(string name, string file, UnderlayType type, string codeName)
            : base(string.IsNullOrEmpty(name) ? ImageDefinition.NameOf(file) : name, codeName)
        {
            // Null is stored as empty, so File never returns null.
            this.file = file ?? string.Empty;
            this.Type = type;
        }

        /// <summary>Path of the underlay file (DXF 1).</summary>
        public string File
        {
            get { return this.file; }
            set { this.file = value ?? string.Empty; }
        }

        /// <summary>
        /// Returns the whole stored path, the same value as File.
        /// </summary>
        public string FileName => this.file;

        public UnderlayType Type { get; }
    }

    /// <summary>PDFDEFINITION object.</summary>
    public partial class UnderlayPdfDefinition : UnderlayDefinition
    {
        public UnderlayPdfDefinition(string file) : this(null, file)
        {
        }

        public UnderlayPdfDefinition(string name, string file) : base(name, file, UnderlayType.PDF, "PDFDEFINITION")
        {
        }

        /// <summary>Page shown (DXF 2), "1" is the first page.</summary>
        public string Page { get; set; } = "1";

        public override object Clone() => this.KeepReserved(this.Clone(this.Name));

        public UnderlayPdfDefinition Clone(string newName)
        {
            // The constructor applies the same name fallback, so an empty newName yields a name
            // from the file.
            UnderlayPdfDefinition copy = new UnderlayPdfDefinition(newName, this.File) { Page = this.Page };
            foreach (XData data in this.XData.Values) copy.XData.Add((XData)data.Clone());
            return copy;
        }
    }
}
