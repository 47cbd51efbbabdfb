using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using LorveLia.Tables;

namespace LorveLia.Entities
{
    /// <summary>MTEXT attachment point (DXF code 71).</summary>
    public enum MTextAttachmentPoint
    {
        TopLeft = 1,
        TopCenter = 2,
        TopRight = 3,
        MiddleLeft = 4,
        MiddleCenter = 5,
        MiddleRight = 6,
        BottomLeft = 7,
        BottomCenter = 8,
        BottomRight = 9
    }

    /// <summary>MTEXT line spacing style (DXF code 73).</summary>
    public enum MTextLineSpacingStyle
    {
        AtLeast = 1,
        Exact = 2
    }

    /// <summary>MTEXT drawing direction (DXF code 72).</summary>
    public enum MTextDrawingDirection
    {
        LeftToRight = 1,
        TopToBottom = 3,
        ByStyle = 5
    }

    /// <summary>Multi-line text. Value holds the text with its inline formatting codes.</summary>
    public partial class MText : EntityObject
    {
        private string value;
        private TextStyle style;
        private double lineSpacingFactor = 1.0;
        private Vector2? minExtension;
        private Vector2? maxExtension;
        /// <summary>
        /// A null value means the width is estimated from the text.
        /// </summary>
        private double? lenght;

        public MText() : this(string.Empty, Vector3.Zero, 1.0, 0.0, TextStyle.Default) { }

        public MText(string text, Vector2 position, double height) : this(text, new Vector3(position.X, position.Y, 0.0), height, 0.0, TextStyle.Default) { }

        public MText(string text, Vector3 position, double height) : this(text, position, height, 0.0, TextStyle.Default) { }

        public MText(string text, Vector3 position, double height, double rectangleWidth) : this(text, position, height, rectangleWidth, TextStyle.Default) { }

        public MText(string text, Vector3 position, double height, double rectangleWidth, TextStyle style) : base(EntityType.MText, "MTEXT")
        {
            // Null text is stored as an empty string. The setter follows the same rule.
            this.value = text ?? string.Empty;
            this.Position = position;
            this.Height = height;
            this.RectangleWidth = rectangleWidth;
            this.style = style ?? TextStyle.Default;
            this.AttachmentPoint = MTextAttachmentPoint.TopLeft;
            this.LineSpacingStyle = MTextLineSpacingStyle.AtLeast;
            this.DrawingDirection = MTextDrawingDirection.ByStyle;
        }

        /// <summary>Raw text with formatting codes (\P paragraph, {\f..;} font, \H height, ...).</summary>
        public string Value { get { return value; } set { this.value = value ?? string.Empty; } }

        public Vector3 Position { get; set; }

        /// <summary>Nominal character height (DXF 40).</summary>
        public double Height { get; set; }

        /// <summary>Reference rectangle width, 0 = no wrapping (DXF 41).</summary>
        public double RectangleWidth { get; set; }

        /// <summary>Rotation in degrees (DXF 50).</summary>
        public double Rotation { get; set; }

        public MTextAttachmentPoint AttachmentPoint { get; set; }

        public MTextLineSpacingStyle LineSpacingStyle { get; set; }

        /// <summary>Line spacing factor, kept within 0.25..4 (DXF 44).</summary>
        public double LineSpacingFactor
        {
            get { return lineSpacingFactor; }
            // Out-of-range values are clamped rather than rejected. For example, 5 becomes 4 and
            // 0.1 becomes 0.25.
            set { lineSpacingFactor = value < 0.25 ? 0.25 : value > 4.0 ? 4.0 : value; }
        }

        public MTextDrawingDirection DrawingDirection { get; set; }

        public TextStyle Style { get { return style; } set { style = value ?? TextStyle.Default; } }

        /// <summary>Drawn width; the control stores the measured width, otherwise it is estimated.</summary>
        public double Lenght
        {
            get
            {
                // A stored width wins. Otherwise the rectangle width is used if it is positive,
                // and the widest line estimate if not.
                if (lenght.HasValue) return lenght.Value;
                return RectangleWidth > 0 ? RectangleWidth : LongestLineWidth();
            }
            set { lenght = value; }
        }

        public Vector2 MinExtension
        {
            // When no extension has been stored, each getter estimates the whole box again.
            get { if (minExtension.HasValue) return minExtension.Value; Vector2 min, max; EstimateExtents(out min, out max); return min; }
            set { minExtension = value; }
        }

        public Vector2 MaxExtension
        {
            get { if (maxExtension.HasValue) return maxExtension.Value; Vector2 min, max; EstimateExtents(out min, out max); return max; }
            set { maxExtension = value; }
        }

        /// <summary>The text without formatting codes; paragraphs (\P) become line breaks.</summary>
        public string PlainText()
        {
            return StripFormatting(value);
        }

        /// <summary>Removes MTEXT inline codes: \P \X \N (breaks), \~ (space), \\ \{ \} (literals), \S..; (stack, kept as a/b),
        /// \U+XXXX (character), \L \l \O \o \K \k (toggles), \f \F \H \W \Q \T \A \C \c \p ..; (parameters) and { } groups.</summary>
        internal static string StripFormatting(string s)
        {
            if (string.IsNullOrEmpty(s)) return string.Empty;
            StringBuilder sb = new StringBuilder(s.Length);
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                // Unescaped braces only group codes, so they are dropped.
                if (c == '{' || c == '}') { i++; continue; }
                // A backslash at the very end of the string is kept as a literal character.
                if (c != '\\' || i + 1 >= s.Length) { sb.Append(c); i++; continue; }
                char n = s[i + 1];
                switch (n)
                {
                    case 'P':
                    case 'X':
                    case 'N':
                        sb.Append(Environment.NewLine);
                        i += 2;
                        break;
                    case '~':
                        sb.Append(' ');
                        i += 2;
                        break;
                    case '\\':
                    case '{':
                    case '}':
                        sb.Append(n);
                        i += 2;
                        break;
                    case 'L': case 'l': case 'O': case 'o': case 'K': case 'k':
                        i += 2;
                        break;
                    case 'S':
                        {
                            // A stack runs up to ';' or the end of the string. '^' becomes '/', so
                            // "\S1^2;" gives "1/2". Other separators are kept as they are.
                            int end = s.IndexOf(';', i + 2);
                            string stack = end < 0 ? s.Substring(i + 2) : s.Substring(i + 2, end - i - 2);
                            sb.Append(stack.Replace('^', '/'));
                            i = end < 0 ? s.Length : end + 1;
                            break;
                        }
                    case 'U':
                    case 'u':
                        {
                            int code;
                            // This needs "+" and four hex digits, and i + 6 < Length guarantees
                            // they exist. For example, "\U+00B0" becomes one character. Otherwise
                            // only the letter is kept and the digits pass through as text.
                            if (i + 6 < s.Length && s[i + 2] == '+' &&
                                int.TryParse(s.Substring(i + 3, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                            {
                                sb.Append((char)code);
                                i += 7;
                            }
                            else { sb.Append(n); i += 2; }
                            break;
                        }
                    case 'M':
                        // \M+nXXXX: multibyte character of a big font, not representable here.
                        i = Math.Min(s.Length, i + 8);
                        break;
                    case 'f': case 'F': case 'H': case 'W': case 'Q': case 'T': case 'A': case 'C': case 'c': case 'p':
                        {
                            // The parameter is skipped through its ';'. Without one, the rest of
                            // the string is dropped.
                            int end = s.IndexOf(';', i + 2);
                            i = end < 0 ? s.Length : end + 1;
                            break;
                        }
                    default:
                        // For an unknown escape, the backslash is removed and the character after
                        // it is kept.
                        sb.Append(n);
                        i += 2;
                        break;
                }
            }
            return sb.ToString();
        }

        private string[] Lines()
        {
            // The text is split on the same separator StripFormatting inserts for breaks. Empty
            // text gives one empty line.
            return PlainText().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
        }

        private double LongestLineWidth()
        {
            double w = 0;
            foreach (string line in Lines()) w = Math.Max(w, AnnotationMath.TextWidth(line, Height, style.WidthFactor));
            return w;
        }

        /// <summary>Estimated box: width from the rectangle width or the longest line, height from the line count and spacing.</summary>
        internal void EstimateExtents(out Vector2 min, out Vector2 max)
        {
            int lines = Lines().Length;
            double width = RectangleWidth > 0 ? RectangleWidth : LongestLineWidth();
            // Each extra line adds 5/3 × Height × factor. For example, Height 2.5 with 3 lines at
            // factor 1 gives 2.5 + 2 × 4.1667 ≈ 10.83.
            double height = Height + (lines - 1) * Height * 5.0 / 3.0 * LineSpacingFactor;
            // Attachment points 1..9 map to 0..8. Any other value is treated as TopLeft.
            int ap = (int)AttachmentPoint - 1;
            if (ap < 0 || ap > 8) ap = 0;
            // Column selects left, center or right, and row selects top, middle or bottom, with
            // Position at the attachment point. For example, BottomRight gives x from -width to 0
            // and y from 0 to height.
            int col = ap % 3, row = ap / 3;
            double x0 = col == 0 ? 0.0 : col == 1 ? -width / 2 : -width;
            double y1 = row == 0 ? 0.0 : row == 1 ? height / 2 : height;
            // The local box is rotated about Position.
            AnnotationMath.Box(Position.ToVector2(), Rotation * MathHelper.DegToRad, x0, x0 + width, y1 - height, y1, out min, out max);
        }

        public override void TransformBy(Matrix transformation, Vector3 translation)
        {
            // The new normal is computed first because the point and rotation mappings need both
            // the old and the new one.
            Vector3 newNormal = AnnotationMath.MapNormal(transformation, Normal);
            Position = AnnotationMath.MapPoint(Position, Normal, transformation, translation, newNormal);
            double sx, sy;
            Rotation = AnnotationMath.MapRotation(Rotation, Normal, transformation, newNormal, out sx, out sy);
            // A scale factor that collapses to zero leaves the size unchanged.
            if (sy > 1e-12) Height *= sy;
            if (sx > 1e-12) RectangleWidth *= sx;
            Normal = newNormal;
            // Stored extents and width no longer match the geometry, so they are cleared and
            // re-estimated on demand.
            minExtension = maxExtension = null;
            lenght = null;
        }

        public override object Clone()
        {
            // Stored width and extents are not copied, so the copy estimates them fresh.
            MText entity = new MText(value, Position, Height, RectangleWidth, style)
            {
                Rotation = this.Rotation,
                AttachmentPoint = this.AttachmentPoint,
                LineSpacingStyle = this.LineSpacingStyle,
                LineSpacingFactor = this.LineSpacingFactor,
                DrawingDirection = this.DrawingDirection
            };
            EntityGeometry.CopyCommon(this, entity, true);
            return entity;
        }
    }
}
