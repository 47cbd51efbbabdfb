using LorveLia.IO;

namespace LorveLia
{
    public sealed partial class DxfDocument
    {
        /// <summary>Reads a DXF file (text or binary) into a new document; null when the file cannot be read as DXF.</summary>
        public DxfDocument Load(string file)
        {
            try
            {
                return new DxfReader().Read(file);
            }
            catch
            {
                return null;
            }
        }
    }
}
