using LorveLia.Objects;

namespace LorveLia.IO
{
    /// <summary>A DWF or DGN underlay definition read from a file (the drawing keeps only PDF definitions in a collection).</summary>
    internal sealed class ReadUnderlayDefinition : UnderlayDefinition
    {
        public ReadUnderlayDefinition(string name, string file, UnderlayType type, string codeName) : base(name, file, type, codeName)
        {
        }

        public override object Clone() => new ReadUnderlayDefinition(Name, File, Type, CodeName);
    }

    internal sealed partial class DxfReader
    {
        private static UnderlayDefinition NewUnderlayDefinition(string type, string file, string name)
        {
            bool dwf = type == "DWFDEFINITION";
            return new ReadUnderlayDefinition(string.IsNullOrEmpty(name) ? null : System.IO.Path.GetFileNameWithoutExtension(file) + "-" + name, file,
                dwf ? UnderlayType.DWF : UnderlayType.DGN, type);
        }
    }
}
