using System;
using System.Globalization;
using System.Text;

namespace LorveLia.Units
{
    /// <summary>Unit conversion factors, and linear/angular value formatting as the $LUNITS/$AUNITS header settings describe it.</summary>
    public static partial class UnitHelper
    {
        // Size of one unit in metres, indexed by DrawingUnits.
        private static readonly double[] metres =
        {
            1.0, 0.0254, 0.3048, 1609.344, 0.001, 0.01, 1.0, 1000.0, 0.0000000254, 0.0000254, 0.9144,
            1e-10, 1e-9, 1e-6, 0.1, 10.0, 100.0, 1e9, 149597870700.0, 9460730472580800.0, 30856775814913673.0
        };

        /// <summary>
        /// An enum value outside the table gives 1.0, so it converts like a unit of one metre
        /// instead of throwing.
        /// </summary>
        private static double Metres(DrawingUnits u)
        {
            int i = (int)u;
            return i >= 0 && i < metres.Length ? metres[i] : 1.0;
        }

        /// <summary>Factor that turns a length in 'from' units into 'to' units; 1 when either is Unitless.</summary>
        public static double ConversionFactor(DrawingUnits from, DrawingUnits to)
        {
            // Unitless on either side means no scaling, even when the other side is a real unit.
            if (from == DrawingUnits.Unitless || to == DrawingUnits.Unitless) return 1.0;
            // Both sizes are in metres, so their ratio converts directly. A unit of 0.3048 m into
            // one of 0.0254 m gives 12.
            return Metres(from) / Metres(to);
        }

        /// <summary>Factor that turns a length in image units into drawing units; 1 when either is Unitless.</summary>
        public static double ConversionFactor(ImageUnits from, DrawingUnits to)
        {
            return ConversionFactor(ToDrawingUnits(from), to);
        }

        /// <summary>
        /// An image unit with no case here maps to Unitless, which makes the conversion factor 1.
        /// </summary>
        public static DrawingUnits ToDrawingUnits(ImageUnits units)
        {
            switch (units)
            {
                case ImageUnits.Millimeters: return DrawingUnits.Millimeters;
                case ImageUnits.Centimeters: return DrawingUnits.Centimeters;
                case ImageUnits.Meters: return DrawingUnits.Meters;
                case ImageUnits.Kilometers: return DrawingUnits.Kilometers;
                case ImageUnits.Inches: return DrawingUnits.Inches;
                case ImageUnits.Feet: return DrawingUnits.Feet;
                case ImageUnits.Yards: return DrawingUnits.Yards;
                case ImageUnits.Miles: return DrawingUnits.Miles;
                default: return DrawingUnits.Unitless;
            }
        }

        #region linear formatting

        /// <summary>Formats a length with the given $LUNITS style and $LUPREC precision.</summary>
        public static string ToFormattedUnit(double value, LinearUnitType units, short precision)
        {
            switch (units)
            {
                case LinearUnitType.Scientific: return ToScientific(value, precision);
                case LinearUnitType.Engineering: return ToEngineering(value, precision);
                case LinearUnitType.Architectural: return ToArchitectural(value, precision);
                case LinearUnitType.Fractional: return ToFractional(value, precision);
                default: return ToDecimal(value, precision);
            }
        }

        /// <summary>12.3457 (precision 4).</summary>
        public static string ToDecimal(double value, short precision)
        {
            // Output follows the current culture, so the decimal separator can be a comma.
            // Precision is clamped to 0..15.
            return value.ToString("F" + ClampPrecision(precision), CultureInfo.CurrentCulture);
        }

        /// <summary>1.2346E+01 (precision 4).</summary>
        public static string ToScientific(double value, short precision)
        {
            int p = ClampPrecision(precision);
            // At precision 0 the mantissa has no decimals: 12.3457 gives "1E+01".
            string fmt = p == 0 ? "0E+00" : "0." + new string('0', p) + "E+00";
            return value.ToString(fmt, CultureInfo.CurrentCulture);
        }

        /// <summary>Inches shown as feet and decimal inches: 1'-2.50" (precision 2).</summary>
        public static string ToEngineering(double value, short precision)
        {
            int p = ClampPrecision(precision);
            string sign = value < 0 ? "-" : string.Empty;
            // The value is in inches and is rounded before it is split. So 23.999 at precision 2
            // becomes 24.00 and prints 2'-0.00", not 1'-12.00".
            double inches = Math.Round(Math.Abs(value), p);
            double feet = Math.Floor(inches / 12.0);
            inches = Math.Round(inches - feet * 12.0, p);
            // This catches a remainder that re-rounds up to a full 12 inches and carries it into
            // the feet.
            if (inches >= 12.0) { feet += 1; inches -= 12.0; }
            return string.Format(CultureInfo.CurrentCulture, "{0}{1}'-{2}\"", sign, feet, inches.ToString("F" + p, CultureInfo.CurrentCulture));
        }

        /// <summary>Inches shown as feet, inches and a fraction of denominator 2^precision: 1'-2 1/2".</summary>
        public static string ToArchitectural(double value, short precision)
        {
            string sign = value < 0 ? "-" : string.Empty;
            // The denominator is 2^precision with precision clamped to 0..8, so it is at most 256.
            int den = 1 << ClampFraction(precision);
            // Rounding to whole 1/den steps first keeps the split exact. 14.5 at precision 2 gives
            // 58 quarters, that is 1 foot, 2 inches and 2/4, printed 1'-2 1/2".
            long units = (long)Math.Round(Math.Abs(value) * den);
            long feet = units / (12L * den);
            long rest = units - feet * 12L * den;
            long inches = rest / den;
            long num = rest - inches * den;
            StringBuilder sb = new StringBuilder(sign);
            sb.Append(feet).Append("'-").Append(inches);
            // A zero fraction is left out, so 12 prints 1'-0".
            if (num > 0) sb.Append(' ').Append(Fraction(num, den));
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>Whole part and a fraction of denominator 2^precision: 14 1/2.</summary>
        public static string ToFractional(double value, short precision)
        {
            string sign = value < 0 ? "-" : string.Empty;
            int den = 1 << ClampFraction(precision);
            // 14.5 at precision 3 gives 116 eighths: whole 14, remainder 4/8, printed "14 1/2".
            // 0.25 prints "1/4" with no whole part.
            long units = (long)Math.Round(Math.Abs(value) * den);
            long whole = units / den;
            long num = units - whole * den;
            if (num == 0) return sign + whole;
            return whole == 0 ? sign + Fraction(num, den) : sign + whole + " " + Fraction(num, den);
        }

        private static string Fraction(long num, long den)
        {
            // The denominator is a power of two, so halving both parts reaches lowest terms.
            // Callers only pass num > 0.
            while (num % 2 == 0 && den % 2 == 0) { num /= 2; den /= 2; }
            return num + "/" + den;
        }

        private static int ClampPrecision(short p) { return p < 0 ? 0 : (p > 15 ? 15 : p); }
        private static int ClampFraction(short p) { return p < 0 ? 0 : (p > 8 ? 8 : p); }

        #endregion

        #region angular formatting

        /// <summary>Formats an angle given in radians with the given $AUNITS style and $AUPREC precision.</summary>
        public static string ToFormattedAngle(double angleRad, AngleUnitType units, short precision)
        {
            switch (units)
            {
                case AngleUnitType.DegreesMinutesSeconds: return ToDegreesMinutesSeconds(angleRad, precision);
                case AngleUnitType.Gradians: return ToGradians(angleRad, precision);
                case AngleUnitType.Radians: return ToRadians(angleRad, precision);
                case AngleUnitType.SurveyorUnits: return ToSurveyor(angleRad, precision);
                default: return ToDegrees(angleRad, precision);
            }
        }

        /// <summary>45.00 (precision 2).</summary>
        public static string ToDegrees(double angleRad, short precision)
        {
            // The angle is not normalised, so values past one turn print as more than 360.
            return (angleRad * MathHelper.RadToDeg).ToString("F" + ClampPrecision(precision), CultureInfo.CurrentCulture);
        }

        /// <summary>45°30'15" (precision 4); precision 0 = degrees only, 1-2 = minutes, 3-4 = seconds, more = decimal seconds.</summary>
        public static string ToDegreesMinutesSeconds(double angleRad, short precision)
        {
            double deg = angleRad * MathHelper.RadToDeg;
            string sign = deg < 0 ? "-" : string.Empty;
            return sign + Dms(Math.Abs(deg), precision);
        }

        /// <summary>
        /// Precision is not clamped here. At 0 or below only whole degrees are printed. At 1-2
        /// whole minutes are printed. At 3-4 whole seconds are printed. At 5 and above up to 8
        /// decimal places of seconds are printed.
        /// </summary>
        private static string Dms(double deg, short precision)
        {
            CultureInfo c = CultureInfo.CurrentCulture;
            if (precision <= 0) return Math.Round(deg).ToString(c) + "°";
            if (precision <= 2)
            {
                // 45.5 degrees gives 2730 minutes, printed 45°30'.
                long totalMin = (long)Math.Round(deg * 60.0);
                return (totalMin / 60).ToString(c) + "°" + (totalMin % 60).ToString(c) + "'";
            }
            int secDigits = precision <= 4 ? 0 : Math.Min(precision - 4, 8);
            // Rounding the total seconds first lets the carries below push a rounded 60 seconds
            // into the minutes, and 60 minutes into the degrees.
            double totalSec = Math.Round(deg * 3600.0, secDigits);
            long d = (long)Math.Floor(totalSec / 3600.0);
            double rest = totalSec - d * 3600.0;
            long m = (long)Math.Floor(rest / 60.0);
            double s = Math.Round(rest - m * 60.0, secDigits);
            if (s >= 60) { s -= 60; m++; }
            if (m >= 60) { m -= 60; d++; }
            return d.ToString(c) + "°" + m.ToString(c) + "'" + s.ToString("F" + secDigits, c) + "\"";
        }

        /// <summary>50.00g (precision 2).</summary>
        public static string ToGradians(double angleRad, short precision)
        {
            return (angleRad * MathHelper.RadToDeg * MathHelper.DegToGrad).ToString("F" + ClampPrecision(precision), CultureInfo.CurrentCulture) + "g";
        }

        /// <summary>0.79r (precision 2).</summary>
        public static string ToRadians(double angleRad, short precision)
        {
            return angleRad.ToString("F" + ClampPrecision(precision), CultureInfo.CurrentCulture) + "r";
        }

        /// <summary>Surveyor bearing from north or south toward east or west: N 45°0' E; the pure directions are N, S, E, W.</summary>
        public static string ToSurveyor(double angleRad, short precision)
        {
            // The C# remainder keeps the sign of the angle, so a negative result is shifted up by
            // 360. Angles run counter-clockwise from east.
            double deg = angleRad * MathHelper.RadToDeg % 360.0;
            if (deg < 0) deg += 360.0;
            double tol = 1e-9;
            // Within 1e-9 degrees of an axis only the bare direction letter is returned.
            if (Math.Abs(deg) < tol || Math.Abs(deg - 360.0) < tol) return "E";
            if (Math.Abs(deg - 90.0) < tol) return "N";
            if (Math.Abs(deg - 180.0) < tol) return "W";
            if (Math.Abs(deg - 270.0) < tol) return "S";
            string ns, ew;
            double b;
            // The bearing is measured away from north or south. 30 gives N 60° E, 120 gives N 30°
            // W, 200 gives S 70° W and 300 gives S 30° E.
            if (deg < 90.0) { ns = "N"; ew = "E"; b = 90.0 - deg; }
            else if (deg < 180.0) { ns = "N"; ew = "W"; b = deg - 90.0; }
            else if (deg < 270.0) { ns = "S"; ew = "W"; b = 270.0 - deg; }
            else { ns = "S"; ew = "E"; b = deg - 270.0; }
            return ns + " " + Dms(b, precision) + " " + ew;
        }

        #endregion
    }
}
