using LorveLia.Units;

namespace LorveLia
{
    public sealed partial class DxfDocument
    {
        /// <summary>A length in the drawing's linear units and precision ($LUNITS, $LUPREC).</summary>
        public string ToFormattedUnit(double value)
        {
            return UnitHelper.ToFormattedUnit(value, DrawingVariables.LUnits, DrawingVariables.LUprec);
        }

        /// <summary>An angle given in radians, in the drawing's angular units and precision ($AUNITS, $AUPREC).</summary>
        public string ToFormattedAngle(double angleRad)
        {
            return UnitHelper.ToFormattedAngle(angleRad, DrawingVariables.AUnits, DrawingVariables.AUprec);
        }
    }
}
