namespace LorveLia.Tables
{
    public partial class TextStyle
    {
        /// <summary>Bold/italic of the TrueType font (ACAD extended data, code 1071 bits 0x1000000 italic, 0x2000000 bold).</summary>
        public FontStyle FontStyle { get; set; } = FontStyle.Regular;
    }
}
