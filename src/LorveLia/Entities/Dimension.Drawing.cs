using System;
using System.Collections.Generic;
using System.Globalization;
using LorveLia.Blocks;
using LorveLia.Tables;
using LorveLia.Units;

namespace LorveLia.Entities
{
    /// <summary>Pieces of a dimension's picture, sized and coloured by its style (DIMSCALE applies to every size).</summary>
    public abstract partial class Dimension
    {
        /// <summary>
        /// A DIMSCALE of zero or less counts as 1.
        /// </summary>
        protected double DimScale { get { return style.DimScaleOverall > 0 ? style.DimScaleOverall : 1.0; } }
        protected double ArrowSize { get { return style.ArrowSize * DimScale; } }
        protected double TextHeight { get { return style.TextHeight * DimScale; } }
        protected double TextGap { get { return style.TextOffset * DimScale; } }

        /// <summary>
        /// Every piece of the picture lies at the dimension's Elevation.
        /// </summary>
        private Vector3 P3(Vector2 p) { return new Vector3(p.X, p.Y, Elevation); }

        protected Line DimLine(Vector2 a, Vector2 b)
        {
            // Each piece gets its own clone of the style colour, so recolouring one piece does not
            // touch the style or the other pieces.
            return new Line(P3(a), P3(b))
            {
                Color = (AciColor)style.DimLineColor.Clone(),
                Linetype = style.DimLineLinetype,
                Lineweight = style.DimLineLineweight
            };
        }

        protected Arc DimArc(Vector2 center, double radius, double startAngle, double endAngle)
        {
            // Angles arrive in radians; Arc takes normalized degrees.
            return new Arc(P3(center), radius, AnnotationMath.NormalizeDegrees(startAngle * MathHelper.RadToDeg), AnnotationMath.NormalizeDegrees(endAngle * MathHelper.RadToDeg))
            {
                Color = (AciColor)style.DimLineColor.Clone(),
                Linetype = style.DimLineLinetype,
                Lineweight = style.DimLineLineweight
            };
        }

        /// <summary>Extension line from a feature point toward (and past) a point of the dimension line.</summary>
        protected void AddExtLine(List<EntityObject> list, Vector2 feature, Vector2 dimPoint, int which)
        {
            // DIMSE1/DIMSE2 suppress the first or second extension line.
            if (which == 1 ? style.ExtLine1Off : style.ExtLine2Off) return;
            Vector2 v = dimPoint - feature;
            double l = v.Modulus();
            // When the feature lies on the dimension line there is no direction and no line.
            if (l < 1e-9) return;
            Vector2 d = v / l;
            double exo = style.ExtLineOffset * DimScale, exe = style.ExtLineExtend * DimScale;
            Vector2 start = feature + d * exo;
            // A fixed length applies only when it is shorter than the offset line. With l = 10,
            // DIMEXO = 0.625 and a fixed length of 3, the line starts 3 before the dimension
            // point; with 12 it keeps the offset start.
            if (style.ExtLineFixed && style.ExtLineFixedLength * DimScale < l - exo) start = dimPoint - d * (style.ExtLineFixedLength * DimScale);
            list.Add(new Line(P3(start), P3(dimPoint + d * exe))
            {
                Color = (AciColor)style.ExtLineColor.Clone(),
                Linetype = which == 1 ? style.ExtLine1Linetype : style.ExtLine2Linetype,
                Lineweight = style.ExtLineLineweight
            });
        }

        /// <summary>Extension line along a ray from center whose feature spans [tmin, tmax] on it, up to radius r.</summary>
        protected void AddRadialExtLine(List<EntityObject> list, Vector2 center, double angle, double tmin, double tmax, double r, int which)
        {
            Vector2 u = new Vector2(Math.Cos(angle), Math.Sin(angle));
            // A line is drawn only when the arc falls outside the feature's span [tmin, tmax],
            // starting from the nearer end. Inside the span nothing is drawn.
            if (r > tmax + 1e-9) AddExtLine(list, center + u * tmax, center + u * r, which);
            else if (r < tmin - 1e-9) AddExtLine(list, center + u * tmin, center + u * r, which);
        }

        /// <summary>Arrowhead (or tick) with its tip at tip, pointing along angle (radians).</summary>
        protected void AddArrow(List<EntityObject> list, Block arrow, Vector2 tip, double angle)
        {
            double size = ArrowSize;
            // A positive tick size replaces arrowheads with a 45° slash of total length
            // TickSize·DIMSCALE. This returns before the arrow-size check, so ticks still show
            // when ArrowSize is 0.
            if (style.TickSize > 0)
            {
                double t = style.TickSize * DimScale / 2;
                Vector2 d = new Vector2(Math.Cos(angle + Math.PI / 4), Math.Sin(angle + Math.PI / 4)) * t;
                list.Add(DimLine(tip - d, tip + d));
                return;
            }
            if (size <= 0) return;
            if (arrow == null)
            {
                // The built-in arrow is a filled triangle of length size and base width size/3.
                // The repeated fourth point makes the SOLID a triangle.
                Vector2 u = new Vector2(Math.Cos(angle), Math.Sin(angle));
                Vector2 n = new Vector2(-u.Y, u.X) * (size / 6);
                Vector2 b = tip - u * size;
                list.Add(new Solid(P3(tip), P3(b + n), P3(b - n), P3(b - n)) { Color = (AciColor)style.DimLineColor.Clone() });
                return;
            }
            // The block's +X axis is turned to angle and scaled to the arrow size.
            Matrix m = Matrix.RotationZ(angle) * Matrix.Scale(size);
            // The translation is chosen so that the block's origin lands on the tip: m·Origin + t3
            // = tip.
            Vector3 t3 = P3(tip) - m * arrow.Origin;
            foreach (EntityObject e in arrow.Entities)
            {
                EntityObject copy = (EntityObject)e.Clone();
                copy.TransformBy(m, t3);
                // Only ByBlock colours take the dimension line colour; explicit colours in the
                // block are kept.
                if (copy.Color.IsByBlock) copy.Color = (AciColor)style.DimLineColor.Clone();
                list.Add(copy);
            }
        }

        /// <summary>Center mark (DIMCEN): a cross of the mark size, plus center lines past the circle when negative.</summary>
        protected void AddCenterMark(List<EntityObject> list, Vector2 c, double radius)
        {
            double size = style.CenterMarkSize * DimScale;
            // DIMCEN of 0 draws nothing, positive draws only the cross, and negative also draws
            // centre lines.
            if (MathHelper.IsZero(size)) return;
            double m = Math.Abs(size);
            list.Add(DimLine(c - new Vector2(m, 0), c + new Vector2(m, 0)));
            list.Add(DimLine(c - new Vector2(0, m), c + new Vector2(0, m)));
            // Centre lines start 2m from the centre, leaving a gap of m after the cross, and run
            // to m past the circle. They are skipped when the circle does not reach past that gap.
            // With m = 0.09 and radius 1 they run from 0.18 to 1.09.
            if (size > 0 || radius <= 2 * m) return;
            foreach (Vector2 u in new[] { Vector2.UnitX, Vector2.UnitY, -Vector2.UnitX, -Vector2.UnitY })
                list.Add(DimLine(c + u * (2 * m), c + u * (radius + m)));
        }

        protected MText DimText(string text, Vector2 position, double angle, MTextAttachmentPoint attachment)
        {
            // A nonzero TextRotation, in degrees, overrides the line angle, which is in radians.
            double rotation = MathHelper.IsZero(TextRotation) ? angle * MathHelper.RadToDeg : TextRotation;
            return new MText(text, P3(position), TextHeight, 0.0, style.TextStyle)
            {
                AttachmentPoint = attachment,
                Rotation = AnnotationMath.NormalizeDegrees(rotation),
                Color = (AciColor)style.TextColor.Clone(),
                LineSpacingStyle = LineSpacingStyle,
                LineSpacingFactor = LineSpacingFactor
            };
        }

        /// <summary>Estimated width and height of the dimension text.</summary>
        protected void TextSize(string text, out double width, out double height)
        {
            string[] lines = MText.StripFormatting(text).Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            width = 0;
            foreach (string l in lines) width = Math.Max(width, AnnotationMath.TextWidth(l, TextHeight, style.TextStyle.WidthFactor));
            // Each extra line adds 5/3 of the text height times the spacing factor. Three lines at
            // factor 1 give TextHeight·13/3.
            height = TextHeight * (1 + (lines.Length - 1) * 5.0 / 3.0 * LineSpacingFactor);
        }

        /// <summary>Half extents of the text box along and across a line of angle lineAngle when the text runs at textAngle.</summary>
        protected void HalfExtents(double width, double height, double textAngle, double lineAngle, out double along, out double across)
        {
            double d = textAngle - lineAngle;
            // These are the projections of the rotated box. For a 4 × 1 box at 90° to the line,
            // along = 0.5 and across = 2.
            along = Math.Abs(width / 2 * Math.Cos(d)) + Math.Abs(height / 2 * Math.Sin(d));
            across = Math.Abs(width / 2 * Math.Sin(d)) + Math.Abs(height / 2 * Math.Cos(d));
        }

        /// <summary>Side of a line (unit normal) on which text "above" goes: toward the text's up direction, else left.</summary>
        protected static Vector2 UpSide(Vector2 lineDir, double textAngle)
        {
            Vector2 n = new Vector2(-lineDir.Y, lineDir.X);
            double s = Vector2.DotProduct(n, new Vector2(-Math.Sin(textAngle), Math.Cos(textAngle)));
            // When the text's up direction runs along the line, the side falls back to the normal
            // whose X is not positive.
            if (Math.Abs(s) < 1e-9) s = -n.X;
            return s < 0 ? -n : n;
        }

        /// <summary>The text shown: the user text with "&lt;&gt;" replaced by the measured text, or the measured text.</summary>
        protected string ComposeText(string measured)
        {
            // Empty user text shows the measurement and a single space hides the text. Otherwise
            // each "<>" receives the measurement; without "<>" only the user text shows.
            if (string.IsNullOrEmpty(UserText)) return measured;
            if (UserText == " ") return string.Empty;
            return UserText.Replace("<>", measured);
        }

        /// <summary>A length in the style's units (DIMLUNIT), precision (DIMDEC) and linear factor (DIMLFAC), with DIMPOST;
        /// symbol goes before the number when DIMPOST has no prefix.</summary>
        protected string LengthText(double length, string symbol)
        {
            // A DIMLFAC of 0 counts as 1.
            double v = length * (MathHelper.IsZero(style.DimScaleLinear) ? 1.0 : style.DimScaleLinear);
            int prec = Math.Max(0, Math.Min(8, (int)style.LengthPrecision));
            string s;
            switch (style.DimLengthUnits)
            {
                case LinearUnitType.Scientific:
                    s = v.ToString("0." + new string('0', prec) + "E+00", CultureInfo.InvariantCulture).Replace('.', style.DecimalSeparator);
                    // With precision 0, any separator left in the mantissa is removed.
                    if (prec == 0) s = s.Replace(style.DecimalSeparator.ToString(), "");
                    break;
                case LinearUnitType.Engineering:
                    {
                        // The value is in inches. 30 gives 2'-6"; the sign goes before the feet.
                        double feet = Math.Floor(Math.Abs(v) / 12.0);
                        double inches = Math.Abs(v) - feet * 12.0;
                        // The "0'-" part is dropped only when there are no whole feet and zero
                        // feet are suppressed.
                        s = (v < 0 ? "-" : "") + (feet > 0 || !style.SuppressZeroFeet ? feet.ToString(CultureInfo.InvariantCulture) + "'-" : "") +
                            style.FormatLength(inches) + "\"";
                        break;
                    }
                case LinearUnitType.Architectural:
                    {
                        double feet = Math.Floor(Math.Abs(v) / 12.0);
                        double inches = Math.Abs(v) - feet * 12.0;
                        s = (v < 0 ? "-" : "") + (feet > 0 || !style.SuppressZeroFeet ? feet.ToString(CultureInfo.InvariantCulture) + "'-" : "") +
                            Fraction(inches, prec) + "\"";
                        break;
                    }
                case LinearUnitType.Fractional:
                    s = (v < 0 ? "-" : "") + Fraction(Math.Abs(v), prec);
                    break;
                default:
                    s = style.FormatLength(v);
                    break;
            }
            // A DIMPOST prefix replaces the symbol passed in, for example a diameter sign.
            string prefix = string.IsNullOrEmpty(style.DimPrefix) ? symbol : style.DimPrefix;
            // User text is applied last, so "<>" receives the prefix and suffix as well.
            return ComposeText(prefix + s + style.DimSuffix);
        }

        /// <summary>"w n/d" with denominator 2^precision, reduced.</summary>
        private static string Fraction(double value, int precision)
        {
            int den = 1 << Math.Min(precision, 8);
            // Rounding can carry into the whole part: 2.99 at precision 2 gives 12/4, shown as
            // "3". Callers pass non-negative values.
            long total = (long)Math.Round(value * den);
            long whole = total / den, num = total % den;
            if (num == 0) return whole.ToString(CultureInfo.InvariantCulture);
            long d = den;
            // The denominator is a power of two, so halving is enough to reduce. 2.375 at
            // precision 4 gives 38/16, then "2 6/16", reduced to "2 3/8".
            while (num % 2 == 0 && d % 2 == 0) { num /= 2; d /= 2; }
            string frac = num.ToString(CultureInfo.InvariantCulture) + "/" + d.ToString(CultureInfo.InvariantCulture);
            return whole == 0 ? frac : whole.ToString(CultureInfo.InvariantCulture) + " " + frac;
        }

        private string Number(double value, int precision)
        {
            precision = Math.Max(0, Math.Min(8, precision));
            string s = Math.Round(value, precision).ToString("F" + precision, CultureInfo.InvariantCulture);
            // The '.' check keeps "10" from being trimmed to "1".
            if (style.SuppressAngularTrailingZeros && s.IndexOf('.') >= 0) s = s.TrimEnd('0').TrimEnd('.');
            return s.Replace('.', style.DecimalSeparator);
        }

        /// <summary>An angle given in degrees in the style's angular units (DIMAUNIT) and precision (DIMADEC), with DIMAPOST.</summary>
        protected string AngleText(double degrees)
        {
            int prec = style.AngularPrecision;
            string s;
            switch (style.DimAngularUnits)
            {
                case AngleUnitType.DegreesMinutesSeconds:
                    {
                        // Rounding is done on total seconds with prec − 4 decimals, so precision 4
                        // or less gives whole seconds. Precision 0 shows degrees only, 1–2 add
                        // minutes, and 3 or more add seconds.
                        double total = Math.Round(degrees * 3600.0, Math.Max(0, prec - 4));
                        int d = (int)Math.Floor(total / 3600.0);
                        double rest = total - d * 3600.0;
                        int m = (int)Math.Floor(rest / 60.0);
                        double sec = rest - m * 60.0;
                        if (prec <= 0) s = Math.Round(degrees).ToString(CultureInfo.InvariantCulture) + "°";
                        else if (prec <= 2) s = d + "°" + Math.Round(rest / 60.0).ToString(CultureInfo.InvariantCulture) + "'";
                        else s = d + "°" + m + "'" + Number(sec, prec - 4) + "\"";
                        break;
                    }
                case AngleUnitType.Gradians:
                    // There are 400 gradians per full turn.
                    s = Number(degrees * 400.0 / 360.0, prec) + "g";
                    break;
                case AngleUnitType.Radians:
                    s = Number(degrees * MathHelper.DegToRad, prec) + "r";
                    break;
                default:
                    s = style.FormatAngle(degrees);
                    break;
            }
            string post = style.AngularSuffix ?? string.Empty;
            // A DIMAPOST containing "<>" wraps the number; otherwise it is appended.
            s = post.Contains("<>") ? post.Replace("<>", s) : s + post;
            return ComposeText(s);
        }

        /// <summary>Dimension line between two points of the dimension line with arrows, extension lines and text
        /// (linear and aligned dimensions).</summary>
        protected void AddLinearPicture(List<EntityObject> list, Vector2 ref1, Vector2 ref2, Vector2 dim1, Vector2 dim2, Vector2 fallbackDir)
        {
            Vector2 dir = AnnotationMath.Direction(dim1, dim2, fallbackDir);
            double length = Vector2.Distance(dim1, dim2);
            AddExtLine(list, ref1, dim1, 1);
            AddExtLine(list, ref2, dim2, 2);

            string text = LengthText(Measurement, string.Empty);
            double tw, th;
            TextSize(text, out tw, out th);
            double lineAngle = Vector2.Angle(dir);
            // DIMTIH keeps the text horizontal; otherwise it runs along the line, turned by
            // Readable.
            double textAngle = style.TextInsideAlign ? 0.0 : AnnotationMath.Readable(lineAngle);
            double along, across;
            HalfExtents(tw, th, textAngle, lineAngle, out along, out across);
            Vector2 mid = Vector2.MidPoint(dim1, dim2);
            Vector2 up = UpSide(dir, textAngle);
            double arrow = style.TickSize > 0 ? 0.0 : ArrowSize;
            // Centred text needs room between the arrows. With length 10, arrows 0.18, along 1 and
            // gap 0.09: 2.18 < 9.64, so it is centred. Otherwise it moves off the line even for
            // Centered placement.
            bool centered = style.TextVerticalPlacement == DimensionStyleTextVerticalPlacement.Centered &&
                            text.Length > 0 && 2 * (along + TextGap) < length - 2 * arrow;
            Vector2 textPos = mid;
            if (!centered && text.Length > 0)
            {
                double off = TextGap + across;
                textPos = style.TextVerticalPlacement == DimensionStyleTextVerticalPlacement.Below ? mid - up * off : mid + up * off;
            }
            // The reference point is set even when there is no text; it is then the midpoint.
            TextReferencePoint = textPos;

            // DIMDLE extends the line past the ends only when ticks are used.
            double ext = style.TickSize > 0 ? style.DimLineExtend * DimScale : 0.0;
            // Below 2.5 arrow sizes the arrows go outside, pointing inward, on stubs two arrow
            // sizes long. Ticks never go outside.
            bool outside = style.TickSize <= 0 && length < 2.5 * ArrowSize;
            if (centered)
            {
                // DIMSD1/DIMSD2 are honoured only when the line is split around the text.
                if (!style.DimLine1Off) list.Add(DimLine(dim1 - dir * ext, mid - dir * (along + TextGap)));
                if (!style.DimLine2Off) list.Add(DimLine(mid + dir * (along + TextGap), dim2 + dir * ext));
            }
            else if (!outside || style.FitDimLineForce) list.Add(DimLine(dim1 - dir * ext, dim2 + dir * ext));
            if (outside)
            {
                list.Add(DimLine(dim1 - dir * (2 * ArrowSize), dim1));
                list.Add(DimLine(dim2, dim2 + dir * (2 * ArrowSize)));
                AddArrow(list, style.DimArrow1, dim1, lineAngle);
                AddArrow(list, style.DimArrow2, dim2, lineAngle + Math.PI);
            }
            else
            {
                // Inside arrows point outward, from the middle toward each end.
                AddArrow(list, style.DimArrow1, dim1, lineAngle + Math.PI);
                AddArrow(list, style.DimArrow2, dim2, lineAngle);
            }
            if (text.Length > 0) list.Add(DimText(text, textPos, textAngle, MTextAttachmentPoint.MiddleCenter));
        }

        /// <summary>Dimension arc of radius r about center from startAngle sweeping ccw (radians), with arrows and text
        /// (angular and arc length dimensions).</summary>
        protected void AddAngularPicture(List<EntityObject> list, Vector2 center, double r, double startAngle, double sweep, string text)
        {
            double endAngle = startAngle + sweep;
            double midAngle = startAngle + sweep / 2;
            Vector2 um = new Vector2(Math.Cos(midAngle), Math.Sin(midAngle));
            double tw, th;
            TextSize(text, out tw, out th);
            double tangent = midAngle + Math.PI / 2;
            double textAngle = style.TextInsideAlign ? 0.0 : AnnotationMath.Readable(tangent);
            double along, across;
            HalfExtents(tw, th, textAngle, tangent, out along, out across);
            double arcLength = r * sweep;
            double arrow = style.TickSize > 0 ? 0.0 : ArrowSize;
            bool centered = style.TextVerticalPlacement == DimensionStyleTextVerticalPlacement.Centered &&
                            text.Length > 0 && 2 * (along + TextGap) < arcLength - 2 * arrow && r > 1e-9;
            Vector2 textPos = center + um * r;
            if (!centered && text.Length > 0)
            {
                double off = TextGap + across;
                // Text goes inside the arc only when it stays on the same side of the centre;
                // otherwise it goes outside.
                textPos = style.TextVerticalPlacement == DimensionStyleTextVerticalPlacement.Below && r > off ? center + um * (r - off) : center + um * (r + off);
            }
            TextReferencePoint = textPos;
            // A zero radius or an empty sweep draws no arc or arrows, but the text is still added.
            if (r > 1e-9 && sweep > 1e-12)
            {
                if (centered)
                {
                    // The text gap is turned into an angle. With along 0.5, gap 0.09 and r = 5, it
                    // is 0.118 rad on each side of the middle.
                    double delta = (along + TextGap) / r;
                    list.Add(DimArc(center, r, startAngle, midAngle - delta));
                    list.Add(DimArc(center, r, midAngle + delta, endAngle));
                }
                else list.Add(DimArc(center, r, startAngle, endAngle));
                Vector2 p1 = AnnotationMath.Polar(center, r, startAngle), p2 = AnnotationMath.Polar(center, r, endAngle);
                // Arrows are tangent to the arc. On short arcs they flip, as on linear dimensions.
                if (style.TickSize <= 0 && arcLength < 2.5 * ArrowSize)
                {
                    AddArrow(list, style.DimArrow1, p1, startAngle + Math.PI / 2);
                    AddArrow(list, style.DimArrow2, p2, endAngle - Math.PI / 2);
                }
                else
                {
                    AddArrow(list, style.DimArrow1, p1, startAngle - Math.PI / 2);
                    AddArrow(list, style.DimArrow2, p2, endAngle + Math.PI / 2);
                }
            }
            if (text.Length > 0) list.Add(DimText(text, textPos, textAngle, MTextAttachmentPoint.MiddleCenter));
        }

        /// <summary>Radius/diameter picture: a line from start through the point on the curve, to the text at distance
        /// textDistance from center (outside the curve a leader with an inward arrow).</summary>
        protected void AddRadialPicture(List<EntityObject> list, Vector2 center, Vector2 onCurve, Vector2 start, double textDistance, string text, bool twoArrows)
        {
            double r = Vector2.Distance(center, onCurve);
            Vector2 u = AnnotationMath.Direction(center, onCurve, Vector2.UnitX);
            double angle = Vector2.Angle(u);
            AddCenterMark(list, center, r);
            double tw, th;
            TextSize(text, out tw, out th);
            bool inside = textDistance < r;
            double textAngle = (inside ? style.TextInsideAlign : style.TextOutsideAlign) ? 0.0 : AnnotationMath.Readable(angle);
            double along, across;
            HalfExtents(tw, th, textAngle, angle, out along, out across);
            Vector2 textPos;
            if (inside)
            {
                list.Add(DimLine(start, onCurve));
                AddArrow(list, style.DimArrow2, onCurve, angle);
                if (twoArrows) AddArrow(list, style.DimArrow1, start, angle + Math.PI);
                Vector2 at = center + u * textDistance;
                // Centered placement puts the text on the line; the other placements lift it to
                // the up side by the gap plus half its across extent.
                textPos = style.TextVerticalPlacement == DimensionStyleTextVerticalPlacement.Centered ? at : at + UpSide(u, textAngle) * (TextGap + across);
            }
            else
            {
                // The leader reaches at least two arrow sizes past the curve. With r = 5 and
                // arrows of 0.18, a text distance of 5.1 still ends the leader at 5.36.
                Vector2 end = center + u * Math.Max(textDistance, r + 2 * ArrowSize);
                list.Add(DimLine(onCurve, end));
                AddArrow(list, style.DimArrow2, onCurve, angle + Math.PI);
                // The text centre sits along the leader so its near edge is one gap from the
                // leader's end.
                textPos = end + u * (TextGap + along);
            }
            TextReferencePoint = textPos;
            if (text.Length > 0) list.Add(DimText(text, textPos, textAngle, MTextAttachmentPoint.MiddleCenter));
        }
    }
}
