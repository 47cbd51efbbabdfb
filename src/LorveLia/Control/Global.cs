using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using LorveLia.Entities;

namespace LorveLia
{
    /// <summary>
    /// State shared by every control instance, the licence checks, and small conversion helpers.
    /// </summary>
    internal static class Global
    {
        public const double DegToRad = Math.PI / 180.0;
        public const double DEG2RAD = Math.PI / 180.0;

        /// <summary>True while the control changes the drawing itself (BeforeDrawingChanged is not raised).</summary>
        internal static bool StopBeforeDrawingChangedEvent = false;
        /// <summary>Counter for the handles of entities the control creates.</summary>
        internal static int handleValue = 10000;
        /// <summary>Last clicked world point (used by the snap code).</summary>
        internal static Vector2 LastClick = Vector2.Zero;
        /// <summary>Extents of the last drawn view; ±1e20 means "not set".</summary>
        internal static Vector3 MinPoint = new Vector3(1e20, 1e20, 1e20);
        internal static Vector3 MaxPoint = new Vector3(-1e20, -1e20, -1e20);
        /// <summary>Set when an Error handler received an error.</summary>
        internal static bool InErrore = false;
        /// <summary>Set while a drawing is built from a string instead of user input (no snap events).</summary>
        internal static bool IsFromString = false;
        internal static int m_RubberBandPenWidth = 0;
        internal static int m_GrabPointsPenWidth = 0;
        internal static string m_TrueTypeFontDir = "fonts";

        #region Licence

        /// <summary>Hash of the Windows product key and of the disk identifier (see the control's constructor).</summary>
        internal static string WPK = "";
        internal static string HDS = "";

        // MD5 of the vendor's distribution code. The vendor did not publish it, so this source holds
        // a placeholder that no MD5 digest can equal: no distribution code is accepted.
        private const string DistributionCodeHash = "DISTRIBUTION_CODE_HASH_PLACEHOLDER";

        /// <summary>Uppercase hex MD5 digest of the UTF-8 bytes of the text.</summary>
        internal static string EncryptMD5CSP(string text)
        {
            using (var md5 = new MD5CryptoServiceProvider())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""));
                var sb = new StringBuilder(32);
                foreach (byte b in hash) sb.Append(b.ToString("X2"));
                return sb.ToString();
            }
        }

        /// <summary>
        /// True when the registry holds a registration written by RegistrationForm after the licence
        /// server accepted the code: the stored activation code must be the hash of the stored
        /// software code with this machine's WPK/HDS and the major version.
        /// </summary>
        internal static bool IsRegistered()
        {
            try
            {
                // The registry key is the one RegistrationForm writes to (its encrypted key name).
                string key;
                using (var form = new RegistrationForm()) key = form.Decrypt("");
                if (string.IsNullOrEmpty(key)) return false;
                string sc = Microsoft.Win32.Registry.GetValue(key, "sc", null) as string;
                string ac = Microsoft.Win32.Registry.GetValue(key, "ac", null) as string;
                if (string.IsNullOrEmpty(sc) || sc.Length != 25 || string.IsNullOrEmpty(ac)) return false;
                string major = typeof(Global).Assembly.GetName().Version.Major.ToString();
                return ac == EncryptMD5CSP(sc + WPK + HDS + major).Substring(0, 8);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>True only for the vendor's distribution code (compared by its MD5 digest).</summary>
        internal static bool CheckDistributionCode(string code)
        {
            if (string.IsNullOrWhiteSpace(code)) return false;
            return EncryptMD5CSP(code.Trim()) == DistributionCodeHash;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool GetVolumeInformation(string rootPathName, StringBuilder volumeNameBuffer, int volumeNameSize,
            out uint volumeSerialNumber, out uint maximumComponentLength, out uint fileSystemFlags, StringBuilder fileSystemNameBuffer, int nFileSystemNameSize);

        /// <summary>Identifier of this machine's system disk: the volume serial number on Windows, the machine id elsewhere.</summary>
        internal static string HDidentifier()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                string root = Path.GetPathRoot(Environment.SystemDirectory);
                if (GetVolumeInformation(root, null, 0, out uint serial, out _, out _, null, 0))
                    return serial.ToString("X8");
                return "";
            }
            foreach (string f in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
                if (File.Exists(f)) return File.ReadAllText(f).Trim();
            return "";
        }

        #endregion

        #region Colours

        /// <summary>Hue in degrees (0-360), saturation and value in 0-1.</summary>
        internal static void ColorToHSV(Color color, out double hue, out double saturation, out double value)
        {
            int max = Math.Max(color.R, Math.Max(color.G, color.B));
            int min = Math.Min(color.R, Math.Min(color.G, color.B));
            hue = color.GetHue();
            saturation = max == 0 ? 0 : 1.0 - (double)min / max;
            value = max / 255.0;
        }

        internal static Color ColorFromHSV(double hue, double saturation, double value)
        {
            hue = ((hue % 360) + 360) % 360;
            saturation = Math.Max(0, Math.Min(1, saturation));
            value = Math.Max(0, Math.Min(1, value)) * 255;
            int hi = (int)Math.Floor(hue / 60) % 6;
            double f = hue / 60 - Math.Floor(hue / 60);
            int v = (int)Math.Round(value);
            int p = (int)Math.Round(value * (1 - saturation));
            int q = (int)Math.Round(value * (1 - f * saturation));
            int t = (int)Math.Round(value * (1 - (1 - f) * saturation));
            switch (hi)
            {
                case 0: return Color.FromArgb(255, v, t, p);
                case 1: return Color.FromArgb(255, q, v, p);
                case 2: return Color.FromArgb(255, p, v, t);
                case 3: return Color.FromArgb(255, p, q, v);
                case 4: return Color.FromArgb(255, t, p, v);
                default: return Color.FromArgb(255, v, p, q);
            }
        }

        #endregion

        #region GD&T text (TOLERANCE entity)

        // Plain Unicode symbols, drawn with the default text style.
        private static string MaterialToString(ToleranceMaterialCondition condition)
        {
            switch (condition)
            {
                case ToleranceMaterialCondition.Maximum: return "\u24C2";
                case ToleranceMaterialCondition.Least: return "\u24C1";
                case ToleranceMaterialCondition.Regardless: return "\u24C8";
                default: return "";
            }
        }

        /// <summary>Text of a datum reference cell ("" when the cell is empty).</summary>
        internal static string DatumValueToString(DatumReferenceValue value)
        {
            if (value == null || string.IsNullOrWhiteSpace(value.Value)) return "";
            return value.Value.Trim() + MaterialToString(value.MaterialCondition);
        }

        /// <summary>Text of a tolerance value cell: diameter sign, value, material condition ("" when empty).</summary>
        internal static string ToleranceValueToString(ToleranceValue value)
        {
            if (value == null || string.IsNullOrWhiteSpace(value.Value)) return "";
            return (value.ShowDiameterSymbol ? "\u00D8" : "") + value.Value.Trim() + MaterialToString(value.MaterialCondition);
        }

        /// <summary>Geometric characteristic symbol of a row ("" when none).</summary>
        internal static string ToleranceSymbolToString(ToleranceEntry entry)
        {
            if (entry == null) return "";
            switch (entry.GeometricSymbol)
            {
                case ToleranceGeometricSymbol.Position: return "\u2316";
                case ToleranceGeometricSymbol.Concentricity: return "\u25CE";
                case ToleranceGeometricSymbol.Symmetry: return "\u232F";
                case ToleranceGeometricSymbol.Parallelism: return "\u2225";
                case ToleranceGeometricSymbol.Perpendicularity: return "\u22A5";
                case ToleranceGeometricSymbol.Angularity: return "\u2220";
                case ToleranceGeometricSymbol.Cylindricity: return "\u232D";
                case ToleranceGeometricSymbol.Flatness: return "\u23E5";
                case ToleranceGeometricSymbol.Circularity: return "\u25CB";
                case ToleranceGeometricSymbol.Straightness: return "\u23E4";
                case ToleranceGeometricSymbol.ProfileSurface: return "\u2313";
                case ToleranceGeometricSymbol.ProfileLine: return "\u2312";
                case ToleranceGeometricSymbol.CircularRunout: return "\u2197";
                case ToleranceGeometricSymbol.TotalRunOut: return "\u2330";
                default: return "";
            }
        }

        /// <summary>One row of a feature control frame as text, cells separated by " | ".</summary>
        internal static string ToleranceToString(ToleranceEntry entry)
        {
            if (entry == null) return "";
            var cells = new[]
            {
                ToleranceSymbolToString(entry), ToleranceValueToString(entry.Tolerance1), ToleranceValueToString(entry.Tolerance2),
                DatumValueToString(entry.Datum1), DatumValueToString(entry.Datum2), DatumValueToString(entry.Datum3)
            };
            var sb = new StringBuilder();
            foreach (string c in cells)
            {
                if (c == "") continue;
                if (sb.Length > 0) sb.Append(" | ");
                sb.Append(c);
            }
            return sb.ToString();
        }

        #endregion

        #region DXF file helpers

        private static readonly byte[] BinarySentinel = Encoding.ASCII.GetBytes("AutoCAD Binary DXF\r\n\u001a\0");

        /// <summary>True when the file starts with the binary DXF sentinel.</summary>
        internal static bool IsBinary(string fileName)
        {
            try
            {
                using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    var head = new byte[BinarySentinel.Length];
                    int n = fs.Read(head, 0, head.Length);
                    if (n < head.Length) return false;
                    for (int i = 0; i < head.Length; i++)
                        if (head[i] != BinarySentinel[i]) return false;
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>Decodes one line of the ACIS SAT data that R2000+ DXF files store encoded (group 1/3 of 3DSOLID, REGION, BODY).</summary>
        internal static string ConvertACIS(string line)
        {
            if (string.IsNullOrEmpty(line)) return line ?? "";
            var chars = line.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
                if (chars[i] != ' ') chars[i] = (char)(159 - chars[i]);
            return new string(chars);
        }

        /// <summary>Bytes of a hexadecimal string (as in DXF binary chunks, group 310); a trailing odd digit is ignored.</summary>
        internal static byte[] ConvertHexStringToByteArray(string hex)
        {
            if (string.IsNullOrEmpty(hex)) return new byte[0];
            hex = hex.Trim();
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return bytes;
        }

        /// <summary>TextAlignment of a TEXT from its DXF groups 72 (horizontal) and 73 (vertical justification).</summary>
        internal static TextAlignment ObtainAlignment(short txtgen, short psizflag)
        {
            switch (txtgen)
            {
                case 3: return TextAlignment.Aligned;
                case 4: return TextAlignment.Middle;
                case 5: return TextAlignment.Fit;
            }
            int h = txtgen == 1 ? 1 : txtgen == 2 ? 2 : 0;
            switch (psizflag)
            {
                case 1: return h == 0 ? TextAlignment.BottomLeft : h == 1 ? TextAlignment.BottomCenter : TextAlignment.BottomRight;
                case 2: return h == 0 ? TextAlignment.MiddleLeft : h == 1 ? TextAlignment.MiddleCenter : TextAlignment.MiddleRight;
                case 3: return h == 0 ? TextAlignment.TopLeft : h == 1 ? TextAlignment.TopCenter : TextAlignment.TopRight;
                default: return h == 0 ? TextAlignment.BaselineLeft : h == 1 ? TextAlignment.BaselineCenter : TextAlignment.BaselineRight;
            }
        }

        #endregion
    }
}
