using LorveLia.Collections;

namespace LorveLia
{
    /// <summary>Base of every object of a drawing that has a handle.</summary>
    public abstract partial class DxfObject
    {
        private readonly XDataDictionary xData = new XDataDictionary();

        protected DxfObject(string codeName)
        {
            CodeName = codeName;
        }

        /// <summary>DXF type name, e.g. "LINE", "LAYER".</summary>
        public string CodeName { get; internal set; }

        /// <summary>Hexadecimal handle; null until assigned.</summary>
        public string Handle { get; set; }

        public DxfObject Owner { get; set; }

        /// <summary>Extended data keyed by application registry name.</summary>
        public XDataDictionary XData { get { return xData; } }

        /// <summary>Sets Handle to entityNumber in hex and returns the next free number.</summary>
        internal virtual long AsignHandle(long entityNumber)
        {
            Handle = entityNumber.ToString("X");
            return entityNumber + 1;
        }

        public override string ToString() { return CodeName; }
    }
}
