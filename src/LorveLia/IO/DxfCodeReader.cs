using System;
using System.Globalization;
using System.Text;

namespace LorveLia.IO
{
    /// <summary>
    /// Reads the group code / value pairs of a DXF file, text or binary, from its bytes.
    /// Text lines are decoded one at a time, so the encoding can change once the header has given $ACADVER / $DWGCODEPAGE.
    /// </summary>
    internal sealed class DxfCodeReader
    {
        internal static readonly byte[] BinarySentinel = Encoding.ASCII.GetBytes("AutoCAD Binary DXF\r\n\x1a\0");

        private readonly byte[] data;
        private int pos;
        private readonly bool shortCodes; // binary R12: 1 byte group codes
        private bool pushedBack;

        private string text;      // text value (text files, string groups of binary files)
        private double dbl;
        private long lng;
        private byte[] bytes;

        public DxfCodeReader(byte[] data)
        {
            this.data = data;
            Encoding = Latin1();
            IsBinary = StartsWith(data, BinarySentinel);
            if (IsBinary)
            {
                pos = BinarySentinel.Length;
                // first pair is 0/SECTION: with 2 byte codes the second byte is 0, with 1 byte codes it is 'S'
                shortCodes = data.Length > pos + 1 && data[pos + 1] != 0;
            }
            else
            {
                pos = 0;
                // A UTF-8 byte order mark is skipped and fixes UTF-8, though a caller may still
                // replace Encoding.
                if (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF) { pos = 3; Encoding = new UTF8Encoding(false); }
            }
        }

        public bool IsBinary { get; private set; }
        public Encoding Encoding { get; set; }
        public int Code { get; private set; }
        /// <summary>Number of the current line (text) or byte offset (binary), for messages.</summary>
        public int Position => pos;
        /// <summary>
        /// The reader is not at its end while a pair is pushed back, even when pos has reached the
        /// end.
        /// </summary>
        public bool AtEnd => !pushedBack && pos >= data.Length;

        internal static bool StartsWith(byte[] data, byte[] prefix)
        {
            if (data.Length < prefix.Length) return false;
            for (int i = 0; i < prefix.Length; i++) if (data[i] != prefix[i]) return false;
            return true;
        }

        internal static Encoding Latin1()
        {
            // Code page 1252 may be missing unless an encoding provider is registered, so the
            // fallbacks are tried in order.
            try { return Encoding.GetEncoding(1252); } catch { }
            try { return Encoding.GetEncoding(28591); } catch { }
            return Encoding.UTF8;
        }

        /// <summary>Encoding of a $DWGCODEPAGE value such as "ANSI_1252"; null when unknown.</summary>
        internal static Encoding FromCodePage(string codePage)
        {
            if (string.IsNullOrEmpty(codePage)) return null;
            string digits = string.Empty;
            foreach (char c in codePage) if (char.IsDigit(c)) digits += c;
            int cp;
            if (digits.Length == 0 || !int.TryParse(digits, NumberStyles.Integer, CultureInfo.InvariantCulture, out cp)) return null;
            // "ANSI_1252" gives 1252. "ISO8859-1" gives digits 88591, so the 8859 test maps it to
            // 28591.
            if (cp == 8859 || codePage.IndexOf("8859", StringComparison.Ordinal) >= 0) cp = 28591;
            // GetEncoding throws for code pages that are absent or not registered, and that case
            // becomes null.
            try { return Encoding.GetEncoding(cp); } catch { return null; }
        }

        /// <summary>The next pair becomes the current one again.</summary>
        public void Push() { pushedBack = true; }

        /// <summary>Reads the next pair; false at the end of the data or on damaged data.</summary>
        public bool Next()
        {
            // A pushed-back pair is returned without reading, and Code and the value fields still
            // hold it. Only one pair can be pushed back, because a second Push before Next changes
            // nothing.
            if (pushedBack) { pushedBack = false; return true; }
            try
            {
                return IsBinary ? NextBinary() : NextText();
            }
            catch (Exception)
            {
                // Any read past the end (BitConverter, BlockCopy) lands here. Moving pos to the
                // end makes AtEnd true, so every later Next also returns false.
                pos = data.Length;
                return false;
            }
        }

        #region text

        private string ReadLine()
        {
            if (pos >= data.Length) return null;
            int start = pos;
            int end = Array.IndexOf(data, (byte)'\n', pos);
            if (end < 0) end = data.Length;
            pos = end + 1;
            int len = end - start;
            // Lines split on LF only, and this drops the CR of a CRLF ending.
            if (len > 0 && data[start + len - 1] == '\r') len--;
            return Encoding.GetString(data, start, len);
        }

        private bool NextText()
        {
            string codeLine;
            do
            {
                codeLine = ReadLine();
                if (codeLine == null) return false;
                codeLine = codeLine.Trim();
            } while (codeLine.Length == 0 && pos < data.Length);
            int code;
            // A code line that is not an integer, including a trailing blank line at the end, ends
            // the reading.
            if (!int.TryParse(codeLine, NumberStyles.Integer, CultureInfo.InvariantCulture, out code)) { pos = data.Length; return false; }
            string value = ReadLine();
            if (value == null) return false;
            Code = code;
            text = value;
            bytes = null;
            ValueKind kind = KindOf(code);
            // String values keep their leading and trailing spaces, while numbers and hex are
            // trimmed before parsing.
            if (kind == ValueKind.String) text = value.TrimEnd('\r');
            else if (kind == ValueKind.Binary) bytes = HexToBytes(value.Trim());
            else text = value.Trim();
            return true;
        }

        #endregion

        #region binary

        private bool NextBinary()
        {
            if (pos >= data.Length) return false;
            int code;
            if (shortCodes)
            {
                code = data[pos++];
                // In 1 byte mode, 255 escapes to a following 2 byte code.
                if (code == 255) { code = BitConverter.ToInt16(data, pos); pos += 2; }
            }
            else
            {
                if (pos + 2 > data.Length) { pos = data.Length; return false; }
                code = BitConverter.ToInt16(data, pos); pos += 2;
            }
            Code = code;
            text = null;
            bytes = null;
            switch (KindOf(code))
            {
                case ValueKind.Double: dbl = BitConverter.ToDouble(data, pos); pos += 8; break;
                case ValueKind.Short: lng = BitConverter.ToInt16(data, pos); pos += 2; break;
                case ValueKind.Int: lng = BitConverter.ToInt32(data, pos); pos += 4; break;
                case ValueKind.Long: lng = BitConverter.ToInt64(data, pos); pos += 8; break;
                case ValueKind.Bool: lng = data[pos]; pos += 1; break;
                case ValueKind.Binary:
                    {
                        // The chunk length is a single byte, so one binary pair holds at most 255
                        // bytes.
                        int n = data[pos++];
                        bytes = new byte[n];
                        Buffer.BlockCopy(data, pos, bytes, 0, n);
                        pos += n;
                        break;
                    }
                default:
                    {
                        int end = Array.IndexOf(data, (byte)0, pos);
                        if (end < 0) end = data.Length;
                        // Strings use the current Encoding, so setting Encoding after the header
                        // affects only the pairs read after that.
                        text = Encoding.GetString(data, pos, end - pos);
                        pos = end + 1;
                        break;
                    }
            }
            // A last string with no terminating 0 leaves pos at data.Length + 1, so that pair is
            // dropped rather than returned.
            if (pos > data.Length) { pos = data.Length; return false; }
            return true;
        }

        #endregion

        #region values

        internal enum ValueKind { String, Double, Short, Int, Long, Bool, Binary }

        /// <summary>Value type of a group code (the binary DXF layout).</summary>
        internal static ValueKind KindOf(int code)
        {
            if (code >= 0 && code <= 9) return ValueKind.String;
            if (code >= 10 && code <= 59) return ValueKind.Double;
            if (code >= 60 && code <= 79) return ValueKind.Short;
            if (code >= 90 && code <= 99) return ValueKind.Int;
            if (code >= 100 && code <= 109) return ValueKind.String;
            if (code >= 110 && code <= 149) return ValueKind.Double;
            if (code >= 160 && code <= 169) return ValueKind.Long;
            if (code >= 170 && code <= 179) return ValueKind.Short;
            if (code >= 210 && code <= 239) return ValueKind.Double;
            if (code >= 270 && code <= 289) return ValueKind.Short;
            if (code >= 290 && code <= 299) return ValueKind.Bool;
            if (code >= 300 && code <= 309) return ValueKind.String;
            if (code >= 310 && code <= 319) return ValueKind.Binary;
            if (code >= 320 && code <= 369) return ValueKind.String;
            if (code >= 370 && code <= 389) return ValueKind.Short;
            if (code >= 390 && code <= 399) return ValueKind.String;
            if (code >= 400 && code <= 409) return ValueKind.Short;
            if (code >= 410 && code <= 419) return ValueKind.String;
            if (code >= 420 && code <= 429) return ValueKind.Int;
            if (code >= 430 && code <= 439) return ValueKind.String;
            if (code >= 440 && code <= 459) return ValueKind.Int;
            if (code >= 460 && code <= 469) return ValueKind.Double;
            if (code >= 470 && code <= 481) return ValueKind.String;
            if (code == 999) return ValueKind.String;
            if (code >= 1000 && code <= 1003) return ValueKind.String;
            if (code == 1004) return ValueKind.Binary;
            if (code >= 1005 && code <= 1009) return ValueKind.String;
            if (code >= 1010 && code <= 1059) return ValueKind.Double;
            if (code >= 1060 && code <= 1070) return ValueKind.Short;
            if (code == 1071) return ValueKind.Int;
            // Codes outside the listed ranges, negative ones included, are read as strings, which
            // in binary files means up to a 0 byte.
            return ValueKind.String;
        }

        /// <summary>A copy of the current pair.</summary>
        public DxfPair Current => new DxfPair(Code, text, dbl, lng, bytes);

        public string String => Current.String;
        public string Text => Current.Text;
        public double Double => Current.Double;
        public long Long => Current.Long;
        public int Int => Current.Int;
        public short Short => Current.Short;
        public bool Bool => Current.Bool;
        public string Handle => Current.Handle;
        public byte[] Binary => Current.Binary;

        internal static byte[] HexToBytes(string hex)
        {
            // An odd last digit is ignored, and reading stops at the first non-hex pair. For
            // example, "0A1" gives {0x0A} and "0AZZ11" also gives {0x0A}.
            int n = hex.Length / 2;
            byte[] b = new byte[n];
            for (int i = 0; i < n; i++)
            {
                int hi = HexDigit(hex[2 * i]), lo = HexDigit(hex[2 * i + 1]);
                if (hi < 0 || lo < 0) { Array.Resize(ref b, i); break; }
                b[i] = (byte)((hi << 4) | lo);
            }
            return b;
        }

        private static int HexDigit(char c)
        {
            if (c >= '0' && c <= '9') return c - '0';
            if (c >= 'A' && c <= 'F') return c - 'A' + 10;
            if (c >= 'a' && c <= 'f') return c - 'a' + 10;
            return -1;
        }

        internal static string BytesToHex(byte[] b)
        {
            StringBuilder sb = new StringBuilder(b.Length * 2);
            foreach (byte x in b) sb.Append(x.ToString("X2", CultureInfo.InvariantCulture));
            return sb.ToString();
        }

        internal static string DecodeUnicode(string s)
        {
            if (s == null || s.IndexOf("\\U+", StringComparison.OrdinalIgnoreCase) < 0) return s;
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                // An escape needs 7 characters. For example, "\U+00E9" gives 'é', and i += 6 plus
                // the loop step skips all seven. Only 16 bit values can be written.
                if (s[i] == '\\' && i + 7 <= s.Length && (s[i + 1] == 'U' || s[i + 1] == 'u') && s[i + 2] == '+')
                {
                    int v;
                    if (int.TryParse(s.Substring(i + 3, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v))
                    {
                        sb.Append((char)v);
                        i += 6;
                        continue;
                    }
                }
                sb.Append(s[i]);
            }
            return sb.ToString();
        }

        #endregion
    }

    /// <summary>One group code and its value.</summary>
    internal struct DxfPair
    {
        private readonly string text;
        private readonly double dbl;
        private readonly long lng;
        private readonly byte[] bytes;

        public DxfPair(int code, string text, double dbl, long lng, byte[] bytes)
        {
            Code = code; this.text = text; this.dbl = dbl; this.lng = lng; this.bytes = bytes;
        }

        public int Code { get; }

        /// <summary>The value as text (numbers of binary files are formatted invariantly).</summary>
        public string String
        {
            get
            {
                if (text != null) return text;
                if (bytes != null) return DxfCodeReader.BytesToHex(bytes);
                // "R" keeps enough digits for the double to parse back to the same value.
                if (DxfCodeReader.KindOf(Code) == DxfCodeReader.ValueKind.Double) return dbl.ToString("R", CultureInfo.InvariantCulture);
                return lng.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>A string value with the \\U+XXXX escapes of older versions decoded.</summary>
        public string Text => DxfCodeReader.DecodeUnicode(String);

        public double Double
        {
            get
            {
                // Text is null only for numeric pairs from binary files, where the integer kinds
                // are held in lng.
                if (text == null) return DxfCodeReader.KindOf(Code) == DxfCodeReader.ValueKind.Double ? dbl : lng;
                double d;
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
                return 0.0;
            }
        }

        public long Long
        {
            get
            {
                // The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2. Text such as
                // "2.5" in an integer group also gives 2.
                if (text == null) return DxfCodeReader.KindOf(Code) == DxfCodeReader.ValueKind.Double ? (long)dbl : lng;
                long l;
                if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
                double d;
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return (long)d;
                return 0;
            }
        }

        public int Int => unchecked((int)Long);
        /// <summary>
        /// Values wrap instead of failing. For example, 70000 gives 4464 as a short.
        /// </summary>
        public short Short => unchecked((short)Long);
        /// <summary>
        /// Any non-zero value counts as true, not only 1.
        /// </summary>
        public bool Bool => Long != 0;

        /// <summary>A handle value (hex string), upper case.</summary>
        public string Handle => String.Trim().ToUpperInvariant();

        /// <summary>The bytes of a binary chunk (310, 1004).</summary>
        public byte[] Binary => bytes ?? DxfCodeReader.HexToBytes(String.Trim());

        public override string ToString() => Code + " " + String;
    }
}
