using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace LorveLia.IO
{
    /// <summary>Writes DXF group code / value pairs in text or binary form.</summary>
    internal sealed class DxfCodeWriter
    {
        /// <summary>
        /// Sentinel the constructor writes at the very start of every binary file, before the first
        /// group code.
        /// </summary>
        internal static readonly byte[] BinarySentinel = Encoding.ASCII.GetBytes("AutoCAD Binary DXF\r\n\u001a\0");

        private Stream stream;
        private readonly bool binary;
        private readonly bool unicode;
        private readonly Encoding encoding;
        private readonly Dictionary<char, bool> representable = new Dictionary<char, bool>();
        private readonly byte[] buffer = new byte[8];
        private readonly StringBuilder sb = new StringBuilder();

        /// <param name="unicode">true from AC1021 on: strings are UTF-8; otherwise the ANSI code page with \U+XXXX escapes.</param>
        public DxfCodeWriter(Stream stream, bool binary, bool unicode, int codePage)
        {
            this.stream = stream;
            this.binary = binary;
            this.unicode = unicode;
            if (unicode)
                this.encoding = new UTF8Encoding(false);
            else
            {
                // Exception fallback on encode lets Encode and IsRepresentable detect characters
                // the code page cannot hold. A code page that cannot be loaded falls back to 1252.
                try { this.encoding = Encoding.GetEncoding(codePage, EncoderFallback.ExceptionFallback, DecoderFallback.ReplacementFallback); }
                catch { this.encoding = Encoding.GetEncoding(1252, EncoderFallback.ExceptionFallback, DecoderFallback.ReplacementFallback); }
            }
            // The sentinel goes to the stream given here only; a stream assigned later through
            // Output never receives it.
            if (binary)
                stream.Write(BinarySentinel, 0, BinarySentinel.Length);
        }

        public bool IsBinary => this.binary;

        /// <summary>The stream written to (the writer sends one entity at a time to a buffer first).</summary>
        public Stream Output
        {
            get { return this.stream; }
            set { this.stream = value; }
        }

        /// <summary>Type of the value a group code carries.</summary>
        internal enum ValueKind { String, Double, Int16, Int32, Int64, Bool, Binary }

        internal static ValueKind KindOf(int code)
        {
            if (code < 0) return ValueKind.Int16;
            if (code <= 9) return ValueKind.String;
            if (code <= 59) return ValueKind.Double;
            if (code <= 79) return ValueKind.Int16;
            if (code <= 89) return ValueKind.String;
            if (code <= 99) return ValueKind.Int32;
            if (code <= 109) return ValueKind.String;
            if (code <= 149) return ValueKind.Double;
            if (code <= 159) return ValueKind.String;
            if (code <= 169) return ValueKind.Int64;
            if (code <= 179) return ValueKind.Int16;
            if (code <= 209) return ValueKind.String;
            if (code <= 239) return ValueKind.Double;
            if (code <= 269) return ValueKind.String;
            if (code <= 289) return ValueKind.Int16;
            if (code <= 299) return ValueKind.Bool;
            if (code <= 309) return ValueKind.String;
            if (code <= 319) return ValueKind.Binary;
            if (code <= 369) return ValueKind.String;
            if (code <= 389) return ValueKind.Int16;
            if (code <= 399) return ValueKind.String;
            if (code <= 409) return ValueKind.Int16;
            if (code <= 419) return ValueKind.String;
            if (code <= 429) return ValueKind.Int32;
            if (code <= 439) return ValueKind.String;
            if (code <= 459) return ValueKind.Int32;
            if (code <= 469) return ValueKind.Double;
            if (code <= 481) return ValueKind.String;
            // Codes 482 to 1003 all come out as String; 1060 to 1070 are Int16, 1071 is Int32, and
            // anything above is String.
            if (code == 999) return ValueKind.String;
            if (code <= 1003) return ValueKind.String;
            if (code == 1004) return ValueKind.Binary;
            if (code <= 1009) return ValueKind.String;
            if (code <= 1059) return ValueKind.Double;
            if (code <= 1070) return ValueKind.Int16;
            if (code == 1071) return ValueKind.Int32;
            return ValueKind.String;
        }

        #region typed writers

        public void Write(int code, string value)
        {
            switch (KindOf(code))
            {
                case ValueKind.String: WriteString(code, value ?? string.Empty); break;
                case ValueKind.Binary: WriteHex(code, value ?? string.Empty); break;
                // Non-numeric or null text throws FormatException here and in the integer branch;
                // only String and Binary codes accept null.
                case ValueKind.Double: Write(code, double.Parse(value, CultureInfo.InvariantCulture)); break;
                // Any value other than "0" or "false" (case-insensitive) counts as true, including
                // null.
                case ValueKind.Bool: Write(code, value != "0" && !string.Equals(value, "false", StringComparison.OrdinalIgnoreCase)); break;
                default: WriteInteger(code, long.Parse(value, CultureInfo.InvariantCulture)); break;
            }
        }

        public void Write(int code, double value)
        {
            ValueKind k = KindOf(code);
            if (k != ValueKind.Double)
            {
                // Math.Round rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4, before
                // WriteInteger narrows the value to the code's width.
                WriteInteger(code, (long)Math.Round(value));
                return;
            }
            if (this.binary)
            {
                WriteCode(code);
                byte[] b = BitConverter.GetBytes(value);
                // Binary DXF numbers are little-endian whatever the host byte order.
                if (!BitConverter.IsLittleEndian) Array.Reverse(b);
                this.stream.Write(b, 0, 8);
            }
            else
                WriteText(code, FormatDouble(value));
        }

        public void Write(int code, short value) { WriteInteger(code, value); }
        public void Write(int code, int value) { WriteInteger(code, value); }
        public void Write(int code, long value) { WriteInteger(code, value); }
        public void Write(int code, bool value) { WriteInteger(code, value ? 1 : 0); }
        public void Write(int code, byte value) { WriteInteger(code, value); }

        /// <summary>Writes a 3D point as the codes code, code+10, code+20.</summary>
        public void Write(int code, Vector3 v)
        {
            Write(code, v.X);
            Write(code + 10, v.Y);
            Write(code + 20, v.Z);
        }

        /// <summary>Writes a 2D point as the codes code, code+10.</summary>
        public void Write(int code, Vector2 v)
        {
            Write(code, v.X);
            Write(code + 10, v.Y);
        }

        /// <summary>Writes an integer with the width the group code needs.</summary>
        public void WriteInteger(int code, long value)
        {
            ValueKind k = KindOf(code);
            if (!this.binary)
            {
                // Text mode writes integral values on double codes with a decimal point: 5 on code
                // 40 becomes "5.0".
                if (k == ValueKind.Double)
                    WriteText(code, FormatDouble(value));
                else if (k == ValueKind.String || k == ValueKind.Binary)
                    WriteString(code, value.ToString(CultureInfo.InvariantCulture));
                else
                    WriteText(code, value.ToString(CultureInfo.InvariantCulture));
                return;
            }
            switch (k)
            {
                case ValueKind.Double: Write(code, (double)value); return;
                case ValueKind.String: WriteString(code, value.ToString(CultureInfo.InvariantCulture)); return;
                // Binary-kind codes get an unpadded hex string, so 255 becomes "FF" and 5 becomes
                // "5".
                case ValueKind.Binary: WriteString(code, value.ToString("X")); return;
            }
            WriteCode(code);
            switch (k)
            {
                case ValueKind.Bool:
                    this.stream.WriteByte(value != 0 ? (byte)1 : (byte)0);
                    break;
                case ValueKind.Int16:
                    // Narrowing wraps without an exception: 70000 on an Int16 code is written as
                    // 4464.
                    WriteLE(unchecked((short)value), 2);
                    break;
                case ValueKind.Int32:
                    WriteLE(unchecked((int)value), 4);
                    break;
                default:
                    WriteLE(value, 8);
                    break;
            }
        }

        /// <summary>Writes a handle (hex string) code; "0" when none.</summary>
        public void WriteHandle(int code, string handle)
        {
            WriteString(code, string.IsNullOrEmpty(handle) ? "0" : handle);
        }

        /// <summary>Writes binary data as consecutive chunks of at most 127 bytes with the same code.</summary>
        public void WriteBytes(int code, byte[] data)
        {
            // Null writes nothing, but the do/while writes an empty array as one zero-length
            // chunk.
            if (data == null) return;
            int offset = 0;
            do
            {
                // 300 bytes go out as chunks of 127, 127 and 46, all with the same code.
                int n = Math.Min(127, data.Length - offset);
                WriteChunk(code, data, offset, n);
                offset += n;
            } while (offset < data.Length);
        }

        /// <summary>Writes one binary chunk given as a hex string.</summary>
        public void WriteHex(int code, string hex)
        {
            hex = hex ?? string.Empty;
            if (!this.binary)
            {
                WriteText(code, hex.ToUpperInvariant());
                return;
            }
            byte[] data = HexToBytes(hex);
            // One chunk's length byte holds at most 255, so only longer data is split into
            // 127-byte pieces. Text mode writes the hex unsplit.
            if (data.Length <= 255)
                WriteChunk(code, data, 0, data.Length);
            else
                WriteBytes(code, data);
        }

        private void WriteChunk(int code, byte[] data, int offset, int count)
        {
            if (this.binary)
            {
                WriteCode(code);
                // count must not exceed 255 or the length byte wraps.
                this.stream.WriteByte((byte)count);
                this.stream.Write(data, offset, count);
            }
            else
            {
                StringBuilder h = new StringBuilder(count * 2);
                for (int i = 0; i < count; i++) h.Append(data[offset + i].ToString("X2"));
                WriteText(code, h.ToString());
            }
        }

        public void WriteString(int code, string value)
        {
            value = value ?? string.Empty;
            if (this.binary)
            {
                WriteCode(code);
                // A zero byte terminates a binary string, so embedded NULs are dropped instead of
                // truncating the value.
                byte[] b = Encode(value.Replace("\0", string.Empty));
                this.stream.Write(b, 0, b.Length);
                this.stream.WriteByte(0);
            }
            else
                WriteText(code, EscapeControl(value));
        }

        #endregion

        #region internals

        internal static byte[] HexToBytes(string hex)
        {
            hex = hex.Trim();
            // An odd trailing digit is dropped. Non-hex characters throw FormatException.
            int n = hex.Length / 2;
            byte[] data = new byte[n];
            for (int i = 0; i < n; i++)
                data[i] = byte.Parse(hex.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return data;
        }

        internal static string FormatDouble(double value)
        {
            // NaN and infinities are written as 0.0.
            if (double.IsNaN(value) || double.IsInfinity(value)) value = 0.0;
            string s = value.ToString("R", CultureInfo.InvariantCulture);
            // "R" is re-parsed and replaced with "G17" when it does not give back the same value.
            if (double.Parse(s, CultureInfo.InvariantCulture) != value)
                s = value.ToString("G17", CultureInfo.InvariantCulture);
            // Integral results get ".0" appended, so 5 becomes "5.0", while "1E+20" is left as is.
            if (s.IndexOf('.') < 0 && s.IndexOf('E') < 0)
                s += ".0";
            return s;
        }

        private void WriteLE(long v, int bytes)
        {
            for (int i = 0; i < bytes; i++)
            {
                this.buffer[i] = (byte)(v & 0xFF);
                // Arithmetic shift, low byte first: -2 in two bytes is FE FF.
                v >>= 8;
            }
            this.stream.Write(this.buffer, 0, bytes);
        }

        private void WriteCode(int code)
        {
            // Code as two little-endian bytes: 1001 is E9 03, -1 is FF FF. Bits above 16 are lost.
            this.buffer[0] = (byte)(code & 0xFF);
            this.buffer[1] = (byte)((code >> 8) & 0xFF);
            this.stream.Write(this.buffer, 0, 2);
        }

        private void WriteText(int code, string value)
        {
            this.sb.Clear();
            string c = code.ToString(CultureInfo.InvariantCulture);
            // Codes are right-aligned in three columns: 8 becomes "  8", while 1001 keeps four
            // digits.
            if (c.Length < 3) this.sb.Append(' ', 3 - c.Length);
            this.sb.Append(c).Append("\r\n").Append(value).Append("\r\n");
            byte[] b = Encode(this.sb.ToString());
            this.stream.Write(b, 0, b.Length);
        }

        // a text-file value can't hold line breaks or other control characters: write them as ^X
        private static string EscapeControl(string value)
        {
            bool ok = true;
            foreach (char ch in value)
                if (ch < ' ') { ok = false; break; }
            // Strings without control characters are returned as the same instance.
            if (ok) return value;
            StringBuilder r = new StringBuilder(value.Length + 8);
            foreach (char ch in value)
            {
                // Control characters become caret escapes: 10 becomes "^J", 9 becomes "^I", 0
                // becomes "^@".
                if (ch < ' ')
                    r.Append('^').Append((char)(ch + 64));
                else
                    r.Append(ch);
            }
            return r.ToString();
        }

        private byte[] Encode(string s)
        {
            // Strings on unicode files go to UTF-8 without \U+ escapes.
            if (this.unicode) return this.encoding.GetBytes(s);
            bool ascii = true;
            foreach (char ch in s)
                if (ch > 127) { ascii = false; break; }
            if (ascii) return Encoding.ASCII.GetBytes(s);
            StringBuilder r = new StringBuilder(s.Length + 16);
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                if (ch <= 127 || IsRepresentable(ch))
                    r.Append(ch);
                else if (char.IsHighSurrogate(ch) && i + 1 < s.Length && char.IsLowSurrogate(s[i + 1]))
                {
                    // A surrogate pair is escaped as one code point, so U+1F600 becomes
                    // "\U+1F600". A lone surrogate is escaped as its own code unit.
                    r.Append("\\U+").Append(char.ConvertToUtf32(ch, s[i + 1]).ToString("X4"));
                    i++;
                }
                else
                    r.Append("\\U+").Append(((int)ch).ToString("X4"));
            }
            try { return this.encoding.GetBytes(r.ToString()); }
            catch (EncoderFallbackException) { return Encoding.ASCII.GetBytes(r.ToString()); }
        }

        private bool IsRepresentable(char ch)
        {
            bool ok;
            if (this.representable.TryGetValue(ch, out ok)) return ok;
            if (char.IsSurrogate(ch))
                ok = false;
            else
            {
                try
                {
                    byte[] b = this.encoding.GetBytes(new[] { ch });
                    string back = this.encoding.GetString(b);
                    // A character counts only if it encodes and decodes back to the same single
                    // character. Results are cached per character for the writer's lifetime.
                    ok = back.Length == 1 && back[0] == ch;
                }
                catch (EncoderFallbackException) { ok = false; }
            }
            this.representable[ch] = ok;
            return ok;
        }

        public void Flush()
        {
            // Flushes only; the stream stays open and owned by the caller.
            this.stream.Flush();
        }

        #endregion
    }
}
