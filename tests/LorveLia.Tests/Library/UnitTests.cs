using System;
using System.Globalization;
using System.Threading;
using LorveLia.Units;
using Xunit;

namespace LorveLia.Tests.Library
{
    public class UnitTests
    {
        [Fact]
        public void ConversionFactor_ScalesBetweenUnits()
        {
            // The third argument of Assert.Equal is the number of decimal places compared. The
            // parsecs-to-AU factor is not a round number, so it is checked to 2 places only.
            Assert.Equal(25.4, UnitHelper.ConversionFactor(DrawingUnits.Inches, DrawingUnits.Millimeters), 9);
            Assert.Equal(12.0, UnitHelper.ConversionFactor(DrawingUnits.Feet, DrawingUnits.Inches), 9);
            Assert.Equal(5280.0, UnitHelper.ConversionFactor(DrawingUnits.Miles, DrawingUnits.Feet), 6);
            Assert.Equal(1.0 / 3.0, UnitHelper.ConversionFactor(DrawingUnits.Feet, DrawingUnits.Yards), 12);
            Assert.Equal(1000.0, UnitHelper.ConversionFactor(DrawingUnits.Mils, DrawingUnits.Microinches), 6);
            Assert.Equal(1e4, UnitHelper.ConversionFactor(DrawingUnits.Microns, DrawingUnits.Angstroms), 6);
            Assert.Equal(206264.806, UnitHelper.ConversionFactor(DrawingUnits.Parsecs, DrawingUnits.AstronomicalUnits), 2);
            // Unitless on either side leaves lengths as they are
            Assert.Equal(1.0, UnitHelper.ConversionFactor(DrawingUnits.Unitless, DrawingUnits.Meters));
            Assert.Equal(1.0, UnitHelper.ConversionFactor(DrawingUnits.Kilometers, DrawingUnits.Unitless));
            // The source can be an image unit. 1 cm is 0.01 m.
            Assert.Equal(0.01, UnitHelper.ConversionFactor(ImageUnits.Centimeters, DrawingUnits.Meters), 12);
        }

        /// <summary>
        /// Runs f under the invariant culture so that formatted numbers use '.' as the decimal
        /// mark. The finally block restores the thread's culture even when f throws.
        /// </summary>
        private static T Invariant<T>(Func<T> f)
        {
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try { return f(); }
            finally { Thread.CurrentThread.CurrentCulture = old; }
        }

        [Theory]
        [InlineData(LinearUnitType.Decimal, 3, 14.5, "14.500")]
        [InlineData(LinearUnitType.Scientific, 2, 14.5, "1.45E+01")]
        [InlineData(LinearUnitType.Engineering, 2, 14.5, "1'-2.50\"")]
        [InlineData(LinearUnitType.Architectural, 3, 14.5, "1'-2 1/2\"")]
        [InlineData(LinearUnitType.Fractional, 3, 14.38, "14 3/8")]
        [InlineData(LinearUnitType.Fractional, 2, -0.25, "-1/4")]
        public void ToFormattedUnit_FollowsLUnitsAndLUprec(LinearUnitType units, short precision, double value, string expected)
        {
            DxfDocument doc = new DxfDocument();
            doc.DrawingVariables.LUnits = units;
            doc.DrawingVariables.LUprec = precision;
            Assert.Equal(expected, Invariant(() => doc.ToFormattedUnit(value)));
        }

        [Theory]
        [InlineData(AngleUnitType.DecimalDegrees, 2, 30.5125, "30.51")]
        [InlineData(AngleUnitType.DegreesMinutesSeconds, 4, 30.5125, "30°30'45\"")]
        [InlineData(AngleUnitType.DegreesMinutesSeconds, 2, 30.5125, "30°31'")]
        [InlineData(AngleUnitType.Gradians, 2, 30.5125, "33.90g")]
        [InlineData(AngleUnitType.Radians, 3, 30.5125, "0.533r")]
        [InlineData(AngleUnitType.SurveyorUnits, 4, 30.5125, "N 59°29'15\" E")]
        [InlineData(AngleUnitType.SurveyorUnits, 4, 200.0, "S 70°0'0\" W")]
        [InlineData(AngleUnitType.SurveyorUnits, 4, 90.0, "N")]
        public void ToFormattedAngle_FollowsAUnitsAndAUprec(AngleUnitType units, short precision, double degrees, string expected)
        {
            DxfDocument doc = new DxfDocument();
            doc.DrawingVariables.AUnits = units;
            doc.DrawingVariables.AUprec = precision;
            // ToFormattedAngle takes radians, so the degree inputs are converted here.
            Assert.Equal(expected, Invariant(() => doc.ToFormattedAngle(degrees * Math.PI / 180.0)));
        }
    }
}
