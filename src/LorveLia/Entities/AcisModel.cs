using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace LorveLia.Entities
{
    /// <summary>
    /// Reader of the ACIS SAT text that REGION, BODY, 3DSOLID and SURFACE entities carry in DXF
    /// (codes 1 and 3, each character c other than a space stored as 159 - c; "^ " stands for 'A').
    /// It turns the edges of the model into lines, arcs, circles and ellipses.
    /// </summary>
    internal sealed class AcisModel
    {
        /// <summary>
        /// Records are kept in file order with any leading sequence number removed, so a "$n"
        /// reference is the position n in this list.
        /// </summary>
        private readonly List<string[]> records = new List<string[]>();
        private int version;

        /// <summary>Decodes one line of DXF modeler data.</summary>
        internal static string Decode(string line)
        {
            // A null line comes back as an empty string; an empty line comes back unchanged.
            if (string.IsNullOrEmpty(line)) return line ?? string.Empty;
            StringBuilder sb = new StringBuilder(line.Length);
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                // The pair "^ " stands for 'A' and the space after the caret is consumed. Any
                // other character maps to 159 - c, which reverses itself: 'e' (101) becomes ':'
                // (58) and ':' becomes 'e'.
                if (c == '^' && i + 1 < line.Length && line[i + 1] == ' ') { sb.Append('A'); i++; }
                else if (c == ' ') sb.Append(' ');
                else sb.Append((char)(159 - c));
            }
            return sb.ToString();
        }

        /// <summary>Encodes one line of modeler data for DXF (the inverse of Decode).</summary>
        internal static string Encode(string line)
        {
            if (string.IsNullOrEmpty(line)) return line ?? string.Empty;
            StringBuilder sb = new StringBuilder(line.Length);
            foreach (char c in line)
            {
                // Spaces are kept as they are so that tokens stay separated after encoding. 'A'
                // would map to '^' (159 - 65 = 94), so it is written as "^ ", the pair that Decode
                // reads back.
                if (c == ' ') sb.Append(' ');
                else if (c == 'A') sb.Append("^ ");
                else sb.Append((char)(159 - c));
            }
            return sb.ToString();
        }

        /// <summary>
        /// The encoded data of a model moved by p' = m p + t: the transformation is composed into the
        /// transform record of every body (a new record is appended when a body has none). The result
        /// has the three header lines, one record per line and the closing line. Returns null when the
        /// data cannot be read.
        /// </summary>
        internal static List<string> Transform(IList<string> encodedLines, Matrix m, Vector3 t)
        {
            // Three header lines plus at least one record line are needed; with fewer, the caller
            // gets null rather than unchanged data.
            if (encodedLines == null || encodedLines.Count < 4) return null;
            List<string> lines = new List<string>();
            foreach (string l in encodedLines) lines.Add(Decode(l));
            List<List<string>> recs = new List<List<string>>();
            List<string> current = new List<string>();
            StringBuilder rest = new StringBuilder();
            // The current token list carries over from one line to the next, so a record that
            // wraps over several lines is still read as one record.
            for (int i = 3; i < lines.Count; i++)
                foreach (string token in lines[i].Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // The "#" that ends a record may be a token of its own or stuck to the last
                    // token of the record.
                    if (token == "#" || token.EndsWith("#", StringComparison.Ordinal))
                    {
                        if (token != "#") current.Add(token.Substring(0, token.Length - 1));
                        if (current.Count > 0) recs.Add(current);
                        current = new List<string>();
                    }
                    else current.Add(token);
                }
            if (recs.Count == 0) return null;
            // Tokens after the last "#" (the closing line) are kept and written back after the
            // records.
            foreach (string token in current) rest.Append(rest.Length > 0 ? " " : string.Empty).Append(token);

            // Transform records appended below get indexes at or past this count, so the loop
            // never treats them as bodies.
            int originalCount = recs.Count;
            HashSet<int> done = new HashSet<int>();
            for (int r = 0; r < originalCount; r++)
            {
                List<string> body = recs[r];
                int first = TypeIndex(body);
                if (body[first] != "body") continue;
                int slot = -1;
                // The last "$" reference of the body is its transform slot.
                for (int i = body.Count - 1; i > first && slot < 0; i--) if (body[i].StartsWith("$", StringComparison.Ordinal)) slot = i;
                if (slot < 0) continue;
                int index;
                int.TryParse(body[slot].Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out index);
                // Bodies that share one transform record must compose the map into it only once.
                if (done.Contains(index)) continue;
                bool newFormat = IsNewFormat(body, first);
                Matrix rm = Matrix.Identity;
                Vector3 rt = Vector3.Zero;
                // This prefix is used for a new record: its type, a null attribute and, in the
                // newer format, a null history number.
                List<string> prefix = new List<string> { "transform", "$-1" };
                if (newFormat) prefix.Add("-1");
                // "$-1", an index out of range, or a referenced record that is not a transform all
                // lead to a new transform record being appended.
                if (index >= 0 && index < recs.Count && recs[index].Count > 1 && recs[index][TypeIndex(recs[index])] == "transform")
                {
                    List<string> tr = recs[index];
                    int start = TypeIndex(tr);
                    string[] arr = tr.GetRange(start, tr.Count - start).ToArray();
                    int ds = TransformDataStart(arr, newFormat);
                    List<double> n = Numbers(arr, ds);
                    if (n.Count >= 12)
                    {
                        // The 13th number scales the 3x3 part. When it is missing or not positive,
                        // the scale is 1.
                        double sc = n.Count > 12 && n[12] > 0 ? n[12] : 1.0;
                        rm = new Matrix(n[0] * sc, n[3] * sc, n[6] * sc, n[1] * sc, n[4] * sc, n[7] * sc, n[2] * sc, n[5] * sc, n[8] * sc);
                        rt = new Vector3(n[9], n[10], n[11]);
                    }
                    // The existing leading tokens (sequence number, type, attribute, history
                    // number) are kept, so only the numbers that follow them are replaced.
                    prefix = tr.GetRange(0, start + ds);
                }
                else
                {
                    index = recs.Count;
                    recs.Add(null);
                    body[slot] = "$" + index.ToString(CultureInfo.InvariantCulture);
                }
                // The new map is applied after the old one: m(rm p + rt) + t = (m rm) p + (m rt +
                // t).
                Matrix nm = m * rm;
                Vector3 nt = m * rt + t;
                List<string> record = new List<string>(prefix);
                // The values are written column by column, the same order they are read in. The
                // scale is written as 1 because any old scale is already part of nm; an old scale
                // of 2 is written as a doubled matrix with scale 1.
                double[] values = { nm.M11, nm.M21, nm.M31, nm.M12, nm.M22, nm.M32, nm.M13, nm.M23, nm.M33, nt.X, nt.Y, nt.Z, 1.0 };
                foreach (double v in values) record.Add(v.ToString("R", CultureInfo.InvariantCulture));
                // Reflect means the determinant is negative. Shear means the columns are not
                // mutually perpendicular (an off-diagonal term of nmᵀnm is non-zero). Rotate means
                // any off-diagonal term of nm is non-zero. A uniform scale alone gives all three
                // "no_" flags.
                bool reflect = nm.Determinant() < 0;
                Matrix g = nm.Transpose() * nm;
                bool shear = !(MathHelper.IsZero(g.M12) && MathHelper.IsZero(g.M13) && MathHelper.IsZero(g.M23));
                bool rotate = !MathHelper.IsZero(nm.M12) || !MathHelper.IsZero(nm.M21) || !MathHelper.IsZero(nm.M13)
                    || !MathHelper.IsZero(nm.M31) || !MathHelper.IsZero(nm.M23) || !MathHelper.IsZero(nm.M32);
                record.Add(rotate ? "rotate" : "no_rotate");
                record.Add(reflect ? "reflect" : "no_reflect");
                record.Add(shear ? "shear" : "no_shear");
                recs[index] = record;
                done.Add(index);
            }

            List<string> result = new List<string>();
            // The second header token is the record count. It grows by the number of appended
            // records, so 40 with two new transforms becomes 42. It is left unchanged when it is
            // missing or not positive.
            string[] head = lines[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int declared;
            if (head.Length > 1 && int.TryParse(head[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out declared) && declared > 0)
            {
                head[1] = (declared + recs.Count - originalCount).ToString(CultureInfo.InvariantCulture);
                lines[0] = string.Join(" ", head);
            }
            for (int i = 0; i < 3; i++) result.Add(Encode(lines[i]));
            foreach (List<string> rec in recs) result.Add(Encode(string.Join(" ", rec) + " #"));
            if (rest.Length > 0) result.Add(Encode(rest.ToString()));
            return result;
        }

        /// <summary>Parses the encoded data lines (three header lines, then records ended by '#').</summary>
        internal static AcisModel Parse(IList<string> encodedLines)
        {
            AcisModel model = new AcisModel();
            // Short or null input gives an empty model rather than null.
            if (encodedLines == null || encodedLines.Count < 4) return model;
            List<string> lines = new List<string>();
            foreach (string l in encodedLines) lines.Add(Decode(l));
            string[] head = lines[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // The version stays 0 when the first header token is not an integer.
            if (head.Length > 0) int.TryParse(head[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out model.version);
            StringBuilder body = new StringBuilder();
            // Lines are joined with a space so that a record which wraps over several lines splits
            // into one token stream.
            for (int i = 3; i < lines.Count; i++) body.Append(lines[i]).Append(' ');
            List<string> current = new List<string>();
            foreach (string token in body.ToString().Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (token == "#")
                {
                    model.AddRecord(current);
                    current = new List<string>();
                    continue;
                }
                if (token.EndsWith("#", StringComparison.Ordinal))
                {
                    current.Add(token.Substring(0, token.Length - 1));
                    model.AddRecord(current);
                    current = new List<string>();
                    continue;
                }
                current.Add(token);
            }
            return model;
        }

        private void AddRecord(List<string> tokens)
        {
            // Empty records are skipped. They take no index, which keeps record positions aligned
            // with "$n" references.
            if (tokens.Count == 0) return;
            // explicit sequence numbers ("-12 edge ...") are dropped
            if (tokens.Count > 1 && tokens[0].StartsWith("-", StringComparison.Ordinal) && IsInteger(tokens[0]) && !IsNumber(tokens[1]))
                tokens.RemoveAt(0);
            records.Add(tokens.ToArray());
        }

        internal int RecordCount { get { return records.Count; } }

        private static bool IsInteger(string s)
        {
            int v;
            return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v);
        }

        private static bool IsNumber(string s)
        {
            double v;
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
        }

        private string TypeOf(int index)
        {
            // An index out of range, including -1 from "$-1", gives an empty type that matches no
            // record kind.
            return index >= 0 && index < records.Count && records[index].Length > 0 ? records[index][0] : string.Empty;
        }

        /// <summary>Indexes of the records that a record references ("$n"), in order.</summary>
        private List<int> Refs(string[] rec)
        {
            List<int> refs = new List<int>();
            // The search starts at 1 to skip the type token.
            for (int i = 1; i < rec.Length; i++)
            {
                int v;
                if (rec[i].StartsWith("$", StringComparison.Ordinal) &&
                    int.TryParse(rec[i].Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
                    refs.Add(v);
            }
            return refs;
        }

        private int FirstRefOfType(string[] rec, Predicate<string> type)
        {
            foreach (int r in Refs(rec)) if (type(TypeOf(r))) return r;
            return -1;
        }

        /// <summary>Position of the record type: 1 when the record starts with an explicit sequence number.</summary>
        private static int TypeIndex(List<string> rec)
        {
            // Same test as AddRecord: a negative integer followed by a token that is not a number
            // is a sequence number.
            return rec.Count > 1 && rec[0].StartsWith("-", StringComparison.Ordinal) && IsInteger(rec[0]) && !IsNumber(rec[1]) ? 1 : 0;
        }

        /// <summary>Index of the first numeric datum of a record, after its leading references (and history number).</summary>
        private static int DataStart(string[] rec)
        {
            int i = 1;
            while (i < rec.Length && rec[i].StartsWith("$", StringComparison.Ordinal)) i++;
            // A history integer followed by more references is skipped together with those
            // references. For "point $-1 -1 $-1 1 2 3" the data starts at index 4.
            if (i + 1 < rec.Length && IsInteger(rec[i]) && rec[i + 1].StartsWith("$", StringComparison.Ordinal))
            {
                i++;
                while (i < rec.Length && rec[i].StartsWith("$", StringComparison.Ordinal)) i++;
            }
            return i;
        }

        /// <summary>Index of the matrix of a transform record: after its attribute and, in the newer format, the history number.</summary>
        private static int TransformDataStart(string[] rec, bool newFormat)
        {
            int i = 1;
            while (i < rec.Length && rec[i].StartsWith("$", StringComparison.Ordinal)) i++;
            // Only the newer format has a history integer between the attribute and the matrix.
            if (newFormat && i < rec.Length && IsInteger(rec[i])) i++;
            return i;
        }

        /// <summary>True when the body record has the history number of the newer SAT formats ("body $-1 -1 ...").</summary>
        private static bool IsNewFormat(List<string> body, int first)
        {
            return body.Count > first + 2 && IsInteger(body[first + 2]) && !body[first + 2].StartsWith("$", StringComparison.Ordinal);
        }

        /// <summary>Numeric data of a geometry record.</summary>
        private static List<double> Numbers(string[] rec) { return Numbers(rec, DataStart(rec)); }

        private static List<double> Numbers(string[] rec, int start)
        {
            List<double> values = new List<double>();
            // Reading stops at the first token that is not a number, so trailing keywords are
            // never counted.
            for (int i = start; i < rec.Length; i++)
            {
                double v;
                if (double.TryParse(rec[i], NumberStyles.Float, CultureInfo.InvariantCulture, out v)) values.Add(v);
                else break;
            }
            return values;
        }

        private bool PointOf(int vertexIndex, out Vector3 p)
        {
            p = Vector3.Zero;
            if (TypeOf(vertexIndex) != "vertex") return false;
            int pi = FirstRefOfType(records[vertexIndex], t => t == "point");
            if (pi < 0) return false;
            List<double> n = Numbers(records[pi]);
            if (n.Count < 3) return false;
            // The last three numbers are taken, so any extra number placed before the coordinates
            // is ignored.
            p = new Vector3(n[n.Count - 3], n[n.Count - 2], n[n.Count - 1]);
            return true;
        }

        /// <summary>The affine map of the first body that has a transform record (identity when none).</summary>
        private void BodyTransform(out Matrix m, out Vector3 t)
        {
            m = Matrix.Identity;
            t = Vector3.Zero;
            foreach (string[] rec in records)
            {
                if (rec[0] != "body") continue;
                int ti = FirstRefOfType(rec, x => x == "transform");
                if (ti < 0) continue;
                // A first index of 0 is correct here because AddRecord has already removed
                // sequence numbers.
                List<double> n = Numbers(records[ti], TransformDataStart(records[ti], IsNewFormat(new List<string>(rec), 0)));
                if (n.Count < 12) continue;
                double s = n.Count > 12 && n[12] > 0 ? n[12] : 1.0;
                // the three first triples are the images of the X, Y and Z axes
                m = new Matrix(n[0] * s, n[3] * s, n[6] * s, n[1] * s, n[4] * s, n[7] * s, n[2] * s, n[5] * s, n[8] * s);
                t = new Vector3(n[9], n[10], n[11]);
                return;
            }
        }

        /// <summary>Curves of the model's edges in world coordinates.</summary>
        internal List<EntityObject> Edges()
        {
            List<EntityObject> result = new List<EntityObject>();
            Matrix m;
            Vector3 t;
            BodyTransform(out m, out t);
            foreach (string[] rec in records)
            {
                if (rec[0] != "edge") continue;
                List<int> refs = Refs(rec);
                List<int> verts = new List<int>();
                int curve = -1;
                foreach (int r in refs)
                {
                    string type = TypeOf(r);
                    if (type == "vertex") verts.Add(r);
                    else if (curve < 0 && type.EndsWith("curve", StringComparison.Ordinal)) curve = r;
                }
                if (curve < 0 || verts.Count == 0) continue;
                // A "reversed" sense token anywhere after the type flips the edge's direction.
                bool reversed = Array.IndexOf(rec, "reversed") > 0;
                Vector3 p1, p2;
                if (!PointOf(verts[0], out p1)) continue;
                // A single vertex means the edge is closed and both ends are the same point.
                if (verts.Count < 2 || !PointOf(verts[1], out p2)) p2 = p1;
                p1 = m * p1 + t;
                p2 = m * p2 + t;
                EntityObject e = CurveEntity(records[curve], p1, p2, reversed, verts.Count < 2 || verts[0] == verts[1], m, t);
                if (e != null) result.Add(e);
            }
            return result;
        }

        private EntityObject CurveEntity(string[] curve, Vector3 p1, Vector3 p2, bool reversed, bool closed, Matrix m, Vector3 t)
        {
            string type = curve[0];
            // Straight curves, and any curve type other than an ellipse, become the chord between
            // the vertices; chords of zero length are dropped.
            if (type == "straight-curve")
                return Vector3.Distance(p1, p2) > 0 ? new Line(p1, p2) : null;
            if (type != "ellipse-curve")
                return Vector3.Distance(p1, p2) > 0 ? new Line(p1, p2) : null;
            List<double> n = Numbers(curve);
            // An ellipse curve needs a center (3), a normal (3), a major axis (3) and a ratio (1).
            if (n.Count < 10) return null;
            Vector3 center = m * new Vector3(n[0], n[1], n[2]) + t;
            Vector3 normal = m * new Vector3(n[3], n[4], n[5]);
            Vector3 major = m * new Vector3(n[6], n[7], n[8]);
            double ratio = Math.Abs(n[9]);
            if (normal.Modulus() < 1e-12 || major.Modulus() < 1e-12) return null;
            normal.Normalize();
            // the edge runs counterclockwise about the curve normal unless reversed; the entity
            // is built counterclockwise about a normal that points up, so flip when needed
            bool ccw = !reversed;
            // The normal is turned to point up: positive Z, or on a tie positive Y, then positive
            // X. Each flip reverses the sense of the edge.
            if (normal.Z < -1e-12 || (Math.Abs(normal.Z) <= 1e-12 && (normal.Y < 0 || (Math.Abs(normal.Y) <= 1e-12 && normal.X < 0))))
            {
                normal = -normal;
                ccw = !ccw;
            }
            // The endpoints are swapped so that the entity always runs counterclockwise from p1 to
            // p2.
            if (!ccw) { Vector3 tmp = p1; p1 = p2; p2 = tmp; }
            // Points are moved into the plane's object coordinate system, where arcs and ellipses
            // lie in XY.
            Vector3 c = MathHelper.Transform(center, normal, CoordinateSystem.World, CoordinateSystem.Object);
            Vector3 a = MathHelper.Transform(p1, normal, CoordinateSystem.World, CoordinateSystem.Object);
            Vector3 b = MathHelper.Transform(p2, normal, CoordinateSystem.World, CoordinateSystem.Object);
            Vector3 mj = MathHelper.Transform(major, normal, CoordinateSystem.World, CoordinateSystem.Object);
            // The radius is measured on the transformed major axis, so the body's scale is
            // included.
            double radius = major.Modulus();
            if (Math.Abs(ratio - 1.0) < 1e-9)
            {
                if (closed) return new Circle(new Vector3(c.X, c.Y, c.Z), radius) { Normal = normal };
                double sa = Math.Atan2(a.Y - c.Y, a.X - c.X) * MathHelper.RadToDeg;
                double ea = Math.Atan2(b.Y - c.Y, b.X - c.X) * MathHelper.RadToDeg;
                return new Arc(new Vector3(c.X, c.Y, c.Z), radius, sa, ea) { Normal = normal };
            }
            double rot = Math.Atan2(mj.Y, mj.X);
            // Ellipse takes full axis lengths: a semi-major axis of 5 with ratio 0.4 gives 10 and
            // 4.
            Ellipse el = new Ellipse(new Vector3(c.X, c.Y, c.Z), 2.0 * radius, 2.0 * radius * ratio) { Normal = normal };
            el.Rotation = rot * MathHelper.RadToDeg;
            if (!closed)
            {
                // Parameter returns radians.
                el.StartAngle = Parameter(a, c, rot, radius, ratio);
                el.EndAngle = Parameter(b, c, rot, radius, ratio);
            }
            return el;
        }

        /// <summary>Eccentric parameter (radians, 0 to 2PI) of an OCS point on the ellipse.</summary>
        private static double Parameter(Vector3 p, Vector3 c, double rot, double a, double ratio)
        {
            double dx = p.X - c.X, dy = p.Y - c.Y;
            // The offset is rotated into the ellipse's own axes.
            double x = dx * Math.Cos(rot) + dy * Math.Sin(rot);
            double y = -dx * Math.Sin(rot) + dy * Math.Cos(rot);
            // Dividing by the semi-axes turns the point into the eccentric angle. With a = 2,
            // ratio 0.5 and local point (0, 1), the result is atan2(1, 0) = PI/2.
            double t = Math.Atan2(y / (a * ratio), x / a);
            return t < 0 ? t + MathHelper.TwoPI : t;
        }
    }
}
