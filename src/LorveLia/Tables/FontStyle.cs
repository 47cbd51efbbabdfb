using System;

namespace LorveLia.Tables
{
    /// <summary>TrueType style of a text style (ACAD extended data of the STYLE entry).</summary>
    [Flags]
    public enum FontStyle
    {
        Regular = 0,
        Italic = 1,
        Bold = 2
    }
}
