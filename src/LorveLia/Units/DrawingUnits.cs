namespace LorveLia.Units
{
    /// <summary>Drawing/block insertion units (header $INSUNITS, block record group 70).</summary>
    public enum DrawingUnits
    {
        Unitless = 0,
        Inches = 1,
        Feet = 2,
        Miles = 3,
        Millimeters = 4,
        Centimeters = 5,
        Meters = 6,
        Kilometers = 7,
        Microinches = 8,
        Mils = 9,
        Yards = 10,
        Angstroms = 11,
        Nanometers = 12,
        Microns = 13,
        Decimeters = 14,
        Decameters = 15,
        Hectometers = 16,
        Gigameters = 17,
        AstronomicalUnits = 18,
        LightYears = 19,
        Parsecs = 20
    }

    /// <summary>Units of raster images (IMAGEDEF group 281, RASTERVARIABLES group 72).</summary>
    public enum ImageUnits
    {
        Unitless = 0,
        Millimeters = 1,
        Centimeters = 2,
        Meters = 3,
        Kilometers = 4,
        Inches = 5,
        Feet = 6,
        Yards = 7,
        Miles = 8
    }

    /// <summary>Linear unit display format (header $LUNITS).</summary>
    public enum LinearUnitType
    {
        Scientific = 1,
        Decimal = 2,
        Engineering = 3,
        Architectural = 4,
        Fractional = 5,
        WindowsDesktop = 6
    }

    /// <summary>Angular unit display format (header $AUNITS).</summary>
    public enum AngleUnitType
    {
        DecimalDegrees = 0,
        DegreesMinutesSeconds = 1,
        Gradians = 2,
        Radians = 3,
        SurveyorUnits = 4
    }

    /// <summary>Direction of positive angles (header $ANGDIR).</summary>
    public enum AngleDirection
    {
        CCW = 0,
        CW = 1
    }
}
