namespace LorveLia.Entities
{
    /// <summary>Justification of a TEXT, ATTRIB or ATTDEF (DXF codes 72 and 73/74).</summary>
    public enum TextAlignment
    {
        TopLeft = 0,
        TopCenter = 1,
        TopRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        BottomLeft = 6,
        BottomCenter = 7,
        BottomRight = 8,
        BaselineLeft = 9,
        BaselineCenter = 10,
        BaselineRight = 11,
        Aligned = 12,
        Middle = 13,
        Fit = 14
    }

    /// <summary>Maps a TextAlignment to the DXF horizontal (72) and vertical (73, or 74 for attributes) codes and back.</summary>
    internal static class TextAlignmentCodes
    {
        // Horizontal: 0 left, 1 center, 2 right, 3 aligned, 4 middle, 5 fit. Vertical: 0 baseline, 1 bottom, 2 middle, 3 top.
        private static readonly short[] horizontal = { 0, 1, 2, 0, 1, 2, 0, 1, 2, 0, 1, 2, 3, 4, 5 };
        private static readonly short[] vertical = { 3, 3, 3, 2, 2, 2, 1, 1, 1, 0, 0, 0, 0, 0, 0 };

        public static short Horizontal(TextAlignment alignment) { return horizontal[(int)alignment]; }

        public static short Vertical(TextAlignment alignment) { return vertical[(int)alignment]; }

        public static TextAlignment FromCodes(short horizontalCode, short verticalCode)
        {
            switch (horizontalCode)
            {
                case 3: return TextAlignment.Aligned;
                case 4: return TextAlignment.Middle;
                case 5: return TextAlignment.Fit;
            }
            int h = horizontalCode < 0 || horizontalCode > 2 ? 0 : horizontalCode;
            switch (verticalCode)
            {
                case 1: return (TextAlignment)(6 + h);
                case 2: return (TextAlignment)(3 + h);
                case 3: return (TextAlignment)h;
                default: return (TextAlignment)(9 + h);
            }
        }
    }
}
