using System;

namespace LorveLia.Header
{
    /// <summary>DXF file version ($ACADVER).</summary>
    public enum DxfVersion
    {
        Unknown = 0,
        AutoCad10 = 1,
        AutoCad12 = 2,
        AutoCad13 = 3,
        AutoCad14 = 4,
        AutoCad2000 = 5,
        AutoCad2004 = 6,
        AutoCad2007 = 7,
        AutoCad2010 = 8,
        AutoCad2013 = 9,
        AutoCad2018 = 10
    }

    /// <summary>Maps DxfVersion to and from the $ACADVER code ("AC1015"...).</summary>
    public static class DxfVersionHelper
    {
        private static readonly string[] codes =
            { null, "AC1006", "AC1009", "AC1012", "AC1014", "AC1015", "AC1018", "AC1021", "AC1024", "AC1027", "AC1032" };

        /// <summary>"AC10xx" code of a version; null for Unknown.</summary>
        public static string ToCode(this DxfVersion version)
        {
            int i = (int)version;
            return i > 0 && i < codes.Length ? codes[i] : null;
        }

        /// <summary>Version of an "AC10xx" code (case-insensitive; AC1002/AC1003/AC1004 read as AutoCad10); Unknown when not recognised.</summary>
        public static DxfVersion FromCode(string code)
        {
            if (string.IsNullOrEmpty(code)) return DxfVersion.Unknown;
            code = code.Trim();
            for (int i = 1; i < codes.Length; i++)
                if (string.Equals(codes[i], code, StringComparison.OrdinalIgnoreCase)) return (DxfVersion)i;
            switch (code.ToUpperInvariant())
            {
                case "AC1002": case "AC1003": case "AC1004": return DxfVersion.AutoCad10;
                case "AC1013": return DxfVersion.AutoCad13;
                default: return DxfVersion.Unknown;
            }
        }
    }
}
