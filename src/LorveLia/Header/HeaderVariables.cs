using System;
using System.Collections.Generic;
using LorveLia.Units;

namespace LorveLia.Header
{
    /// <summary>HEADER section variables used by the document, the reader/writer and the control.</summary>
    public sealed partial class HeaderVariables
    {
        private short luprec = 4, auprec = 0;

        public HeaderVariables()
        {
            DateTime now = DateTime.Now;
            TdCreate = now;
            TdUpdate = now;
            LastSavedBy = Environment.UserName;
            FINGERPRINTGUID = Guid.NewGuid().ToString("B").ToUpperInvariant();
            VERSIONGUID = Guid.NewGuid().ToString("B").ToUpperInvariant();
        }

        /// <summary>$ACADVER.</summary>
        public DxfVersion AcadVer { get; set; } = DxfVersion.AutoCad2000;
        /// <summary>$HANDSEED: next free handle, hexadecimal.</summary>
        public string HandleSeed { get; set; } = "1";
        /// <summary>$DWGCODEPAGE.</summary>
        public string DwgCodePage { get; set; } = "ANSI_1252";
        /// <summary>$LASTSAVEDBY.</summary>
        public string LastSavedBy { get; set; }

        /// <summary>$ANGBASE: direction of angle 0, in degrees.</summary>
        public double Angbase { get; set; }
        /// <summary>$ANGDIR.</summary>
        public AngleDirection Angdir { get; set; } = AngleDirection.CCW;
        /// <summary>$AUNITS.</summary>
        public AngleUnitType AUnits { get; set; } = AngleUnitType.DecimalDegrees;
        /// <summary>$AUPREC (0-8).</summary>
        public short AUprec { get { return auprec; } set { auprec = value < 0 ? (short)0 : (value > 8 ? (short)8 : value); } }
        /// <summary>$LUNITS.</summary>
        public LinearUnitType LUnits { get; set; } = LinearUnitType.Decimal;
        /// <summary>$LUPREC (0-8).</summary>
        public short LUprec { get { return luprec; } set { luprec = value < 0 ? (short)0 : (value > 8 ? (short)8 : value); } }
        /// <summary>$INSUNITS.</summary>
        public DrawingUnits InsUnits { get; set; } = DrawingUnits.Unitless;
        /// <summary>$MEASUREMENT: false = imperial, true = metric.</summary>
        public bool Measurement { get; set; } = true;

        /// <summary>$INSBASE.</summary>
        public Vector3 InsBase { get; set; } = Vector3.Zero;
        /// <summary>$EXTMIN / $EXTMAX: model space extents.</summary>
        public Vector3 ExtMin { get; set; } = new Vector3(1e20, 1e20, 1e20);
        public Vector3 ExtMax { get; set; } = new Vector3(-1e20, -1e20, -1e20);
        /// <summary>$LIMMIN / $LIMMAX: model space limits.</summary>
        public Vector2 LimMin { get; set; } = Vector2.Zero;
        public Vector2 LimMax { get; set; } = new Vector2(12, 9);
        /// <summary>$PEXTMIN / $PEXTMAX: paper space extents.</summary>
        public Vector3 PExtMin { get; set; } = new Vector3(1e20, 1e20, 1e20);
        public Vector3 PExtMax { get; set; } = new Vector3(-1e20, -1e20, -1e20);
        /// <summary>$PLIMMIN / $PLIMMAX: paper space limits.</summary>
        public Vector2 PLimMin { get; set; } = Vector2.Zero;
        public Vector2 PLimMax { get; set; } = new Vector2(12, 9);

        /// <summary>$UCSORG / $UCSXDIR / $UCSYDIR.</summary>
        public Vector3 UCSorg { get; set; } = Vector3.Zero;
        public Vector3 UCSxDir { get; set; } = Vector3.UnitX;
        public Vector3 UCSyDir { get; set; } = Vector3.UnitY;

        /// <summary>$TEXTSIZE / $TEXTSTYLE.</summary>
        public double TextSize { get; set; } = 2.5;
        public string TextStyle { get; set; } = "Standard";
        /// <summary>$CLAYER.</summary>
        public string CLayer { get; set; } = "0";
        /// <summary>$CELTYPE.</summary>
        public string CeLtype { get; set; } = "ByLayer";
        /// <summary>$CECOLOR.</summary>
        public AciColor CeColor { get; set; } = AciColor.ByLayer;
        /// <summary>$CELTSCALE.</summary>
        public double CeLtScale { get; set; } = 1.0;
        /// <summary>$CELWEIGHT.</summary>
        public Lineweight CeLweight { get; set; } = Lineweight.ByLayer;
        /// <summary>$DIMSTYLE.</summary>
        public string DimStyle { get; set; } = "Standard";
        /// <summary>$LTSCALE.</summary>
        public double LtScale { get; set; } = 1.0;
        /// <summary>$LWDISPLAY.</summary>
        public bool LwDisplay { get; set; }
        /// <summary>$PDMODE / $PDSIZE.</summary>
        public PointShape PdMode { get; set; } = PointShape.Dot;
        public double PdSize { get; set; }
        /// <summary>$ELEVATION / $THICKNESS.</summary>
        public double Elevation { get; set; }
        public double Thickness { get; set; }
        /// <summary>$MIRRTEXT.</summary>
        public bool MirrText { get; set; }
        /// <summary>$FILLMODE.</summary>
        public bool FillMode { get; set; } = true;
        /// <summary>$ORTHOMODE.</summary>
        public eOrthoMode OrthoMode { get; set; } = eOrthoMode.None;
        /// <summary>$PLINEWID / $TRACEWID.</summary>
        public double Polylinewidth { get; set; }
        public double Tracewidth { get; set; } = 0.05;
        /// <summary>$CHAMFERA..$CHAMFERD / $FILLETRAD.</summary>
        public double CHAMFERA { get; set; }
        public double CHAMFERB { get; set; }
        public double CHAMFERC { get; set; }
        public double CHAMFERD { get; set; }
        public double FilletRad { get; set; }
        /// <summary>$CEPSNTYPE (0 ByLayer, 1 ByBlock, 2 dictionary default, 3 by handle in $CEPSNID).</summary>
        public int CEPSNTYPE { get; set; }
        public string CEPSNID { get; set; } = string.Empty;

        /// <summary>$TDCREATE / $TDUPDATE (local time; stored as Julian dates).</summary>
        public DateTime TdCreate { get; set; }
        public DateTime TdUpdate { get; set; }
        /// <summary>$TDINDWG / $TDUSRTIMER (stored as days).</summary>
        public TimeSpan TdinDwg { get; set; } = TimeSpan.Zero;
        public TimeSpan TdUsrTimer { get; set; } = TimeSpan.Zero;
        /// <summary>$FINGERPRINTGUID / $VERSIONGUID.</summary>
        public string FINGERPRINTGUID { get; set; }
        public string VERSIONGUID { get; set; }

        /// <summary>Drawing custom properties ($CUSTOMPROPERTYTAG / $CUSTOMPROPERTY pairs).</summary>
        public Dictionary<string, string> CustomProperties { get; } = new Dictionary<string, string>();

        /// <summary>Julian day number (as DXF date variables store it) to DateTime.</summary>
        public static DateTime JulianToDateTime(double julian)
        {
            // Julian day 2451544.5 is 2000-01-01 00:00.
            if (double.IsNaN(julian) || julian < 1721426 || julian > 5373484) return DateTime.MinValue;
            return new DateTime(2000, 1, 1).AddDays(julian - 2451544.5);
        }

        /// <summary>DateTime to Julian day number.</summary>
        public static double DateTimeToJulian(DateTime date)
        {
            return (date - new DateTime(2000, 1, 1)).TotalDays + 2451544.5;
        }
    }
}
