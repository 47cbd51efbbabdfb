using System;
using System.Collections.Generic;
using LorveLia.Entities;

namespace LorveLia.IO
{
    internal sealed partial class DxfReader
    {
        /// <summary>HATCH: read in order (paths, edges, pattern lines, seed points and gradient repeat the same codes).</summary>
        private EntityObject BuildHatch(DxfRecord rec)
        {
            // All later phases read this one subclass's pairs in order, through a single shared
            // cursor.
            DxfRecord h = Subclass(rec, "AcDbHatch");
            List<DxfPair> ps = h.Pairs;
            // Each phase below resumes at the cursor where the previous phase stopped.
            int i = 0;
            double elevation = 0;
            // Used when the record carries no code 2.
            string name = "SOLID";
            bool solid = false, associative = false;
            List<HatchBoundaryPath> paths = new List<HatchBoundaryPath>();
            List<List<string>> pathSources = new List<List<string>>();
            // header up to the path count
            for (; i < ps.Count; i++)
            {
                DxfPair p = ps[i];
                // Code 91 ends the header. Its count is not kept; the path loop runs for as long
                // as code 92 starts a path.
                if (p.Code == 91) { i++; break; }
                switch (p.Code)
                {
                    case 30: elevation = p.Double; break;
                    case 2: name = p.Text.Trim(); break;
                    case 70: solid = p.Int != 0; break;
                    case 71: associative = p.Int != 0; break;
                }
            }
            // boundary paths
            while (i < ps.Count && ps[i].Code == 92)
            {
                // The polyline bit selects a vertex list. Without it, the path is a counted list
                // of typed edges.
                HatchBoundaryPathTypeFlags type = (HatchBoundaryPathTypeFlags)ps[i].Int; i++;
                List<HatchBoundaryPath.Edge> edges = new List<HatchBoundaryPath.Edge>();
                if ((type & HatchBoundaryPathTypeFlags.Polyline) != 0)
                {
                    // A missing code 73 leaves the polyline closed.
                    bool bulges = false, closed = true;
                    if (i < ps.Count && ps[i].Code == 72) { bulges = ps[i].Int != 0; i++; }
                    if (i < ps.Count && ps[i].Code == 73) { closed = ps[i].Int != 0; i++; }
                    int n = 0;
                    if (i < ps.Count && ps[i].Code == 93) { n = ps[i].Int; i++; }
                    List<Vector3> verts = new List<Vector3>();
                    // Stops at n vertices or at the first pair that is not code 10, whichever
                    // comes first. A missing count gives an empty polyline.
                    for (int k = 0; k < n && i < ps.Count && ps[i].Code == 10; k++)
                    {
                        double x = ps[i].Double, y = 0, b = 0; i++;
                        if (i < ps.Count && ps[i].Code == 20) { y = ps[i].Double; i++; }
                        if (i < ps.Count && ps[i].Code == 42) { b = ps[i].Double; i++; }
                        // The bulge travels in Z and is kept only when code 72 flagged bulges.
                        // Otherwise Z is 0 even if code 42 was present.
                        verts.Add(new Vector3(x, y, bulges ? b : 0.0));
                    }
                    edges.Add(new HatchBoundaryPath.Polyline(verts.ToArray(), closed));
                }
                else
                {
                    int n = 0;
                    if (i < ps.Count && ps[i].Code == 93) { n = ps[i].Int; i++; }
                    // Each edge starts with its type under code 72.
                    for (int k = 0; k < n && i < ps.Count && ps[i].Code == 72; k++)
                    {
                        int et = ps[i].Int; i++;
                        HatchBoundaryPath.Edge e = ReadEdge(et, ps, ref i);
                        // An unknown type returns null without moving the cursor, so that edge and
                        // any edges after it in the path are not read.
                        if (e != null) edges.Add(e);
                    }
                }
                List<string> sources = new List<string>();
                if (i < ps.Count && ps[i].Code == 97)
                {
                    int n = ps[i].Int; i++;
                    // Reads at most n handles and stops early at any pair that is not code 330.
                    for (int k = 0; k < n && i < ps.Count && ps[i].Code == 330; k++, i++) sources.Add(ps[i].Handle);
                }
                // After the path is stored, the loop below skips unread pairs up to the next 92,
                // 75, 76 or extended data (code 1000 and up).
                paths.Add(new HatchBoundaryPath(edges, type));
                pathSources.Add(sources);
                while (i < ps.Count && ps[i].Code != 92 && ps[i].Code != 75 && ps[i].Code != 76 && ps[i].Code < 1000) i++;
            }
            // pattern, seed points and gradient
            HatchStyle style = HatchStyle.Normal;
            HatchType patternType = HatchType.Predefined;
            double angle = 0, scale = 1;
            bool isDouble = false;
            List<double[]> lines = new List<double[]>();
            List<List<double>> dashes = new List<List<double>>();
            List<Vector2> seeds = new List<Vector2>();
            double pixel = 0;
            bool gradient = false, oneColor = false;
            double gradAngle = 0, shift = 0, tint = 1;
            string gradName = null;
            List<AciColor> colors = new List<AciColor>();
            for (; i < ps.Count; i++)
            {
                DxfPair p = ps[i];
                // Codes from 1000 up are extended data and end the hatch body.
                if (p.Code >= 1000) break;
                switch (p.Code)
                {
                    // Values outside 0..2 keep the default rather than casting to an undefined
                    // member.
                    case 75: if (p.Int >= 0 && p.Int <= 2) style = (HatchStyle)p.Int; break;
                    case 76: if (p.Int >= 0 && p.Int <= 2) patternType = (HatchType)p.Int; break;
                    case 52: angle = p.Double; break;
                    case 41: scale = p.Double; break;
                    case 77: isDouble = p.Int != 0; break;
                    case 53:
                        {
                            // Slots are angle (53), base X/Y (43/44) and offset X/Y (45/46). Code
                            // 79 is skipped because the dashes are counted from the 49 pairs
                            // themselves.
                            double[] l = new double[5];
                            l[0] = p.Double;
                            List<double> d = new List<double>();
                            int j = i + 1;
                            for (; j < ps.Count; j++)
                            {
                                int c = ps[j].Code;
                                if (c == 43) l[1] = ps[j].Double;
                                else if (c == 44) l[2] = ps[j].Double;
                                else if (c == 45) l[3] = ps[j].Double;
                                else if (c == 46) l[4] = ps[j].Double;
                                else if (c == 79) { }
                                else if (c == 49) d.Add(ps[j].Double);
                                else break;
                            }
                            lines.Add(l);
                            dashes.Add(d);
                            // Leaves the cursor on the last consumed pair, because the outer loop
                            // increments it.
                            i = j - 1;
                            break;
                        }
                    case 47: pixel = p.Double; break;
                    case 98:
                        {
                            int n = p.Int;
                            int j = i + 1;
                            // Collects up to n seed points and stops early at a pair that is not
                            // code 10.
                            for (int k = 0; k < n && j < ps.Count && ps[j].Code == 10; k++)
                            {
                                double x = ps[j].Double, y = 0; j++;
                                if (j < ps.Count && ps[j].Code == 20) { y = ps[j].Double; j++; }
                                seeds.Add(new Vector2(x, y));
                            }
                            i = j - 1;
                            break;
                        }
                    case 450: gradient = p.Int != 0; break;
                    case 452: oneColor = p.Int != 0; break;
                    // The file value is converted with RadToDeg before it is stored.
                    case 460: gradAngle = p.Double * MathHelper.RadToDeg; break;
                    case 461: shift = p.Double; break;
                    case 462: tint = p.Double; break;
                    case 63: colors.Add(ColorOf(p.Short)); break;
                    // A 421 true color replaces the 63 index color read just before it. With no
                    // earlier color, it is appended.
                    case 421: if (colors.Count > 0) colors[colors.Count - 1] = AciColor.FromTrueColor(p.Int); else colors.Add(AciColor.FromTrueColor(p.Int)); break;
                    case 470: gradName = p.Text; break;
                }
            }

            HatchPattern pattern;
            if (gradient)
            {
                // gradName stays null when code 470 is absent.
                HatchGradientPatternType gt = HatchGradientPattern.ParseGradientName(gradName);
                HatchGradientPattern g = oneColor
                    ? new HatchGradientPattern(colors.Count > 0 ? colors[0] : AciColor.Blue, tint, gt)
                    : new HatchGradientPattern(colors.Count > 0 ? colors[0] : AciColor.Blue, colors.Count > 1 ? colors[1] : AciColor.Yellow, gt);
                g.Angle = gradAngle;
                // Any shift within 1e-9 of zero counts as centered.
                g.Centered = Math.Abs(shift) < 1e-9;
                pattern = g;
            }
            else
            {
                pattern = new HatchPattern(name);
                // Code 70 alone decides solid against pattern fill, whatever the name says.
                pattern.Fill = solid ? HatchFillType.SolidFill : HatchFillType.PatternFill;
                pattern.Type = patternType;
                pattern.Style = style;
                pattern.Angle = angle;
                pattern.Scale = scale;
                pattern.IsDouble = isDouble;
                for (int k = 0; k < lines.Count; k++)
                {
                    double[] l = lines[k];
                    // Passes angle, base point, offset and the dash list in the order they were
                    // read.
                    pattern.LineDefinitions.Add(pattern.FromDxfLineDefinition(l[0], new Vector2(l[1], l[2]), new Vector2(l[3], l[4]), dashes[k]));
                }
            }
            // Repeated after the branch so that gradient patterns also receive the style.
            pattern.Style = style;

            Hatch hatch = new Hatch(pattern, associative);
            hatch.Elevation = elevation;
            hatch.PixelSize = pixel;
            hatch.SeedPoints.AddRange(seeds);
            for (int k = 0; k < paths.Count; k++)
            {
                hatch.BoundaryPaths.Add(paths[k]);
                // Source handles are linked only for associative hatches. Non-associative ones
                // keep their geometry without contours.
                if (!associative || pathSources[k].Count == 0) continue;
                HatchBoundaryPath path = paths[k];
                List<string> src = pathSources[k];
                // Deferred so that handles of entities read later in the file can resolve. path
                // and src are loop-body locals, so each closure keeps its own pair. Unresolved
                // handles are skipped.
                fixups.Add(() => { foreach (string s in src) { EntityObject e = Lookup<EntityObject>(s); if (e != null) path.AddContour(e); } });
            }
            return hatch;
        }

        /// <summary>
        /// The Y code is the X code plus 10, e.g. 10→20 and 11→21. A missing Y gives 0.
        /// </summary>
        private static Vector2 Point2At(List<DxfPair> ps, ref int i, int code)
        {
            double x = ps[i].Double, y = 0; i++;
            if (i < ps.Count && ps[i].Code == code + 10) { y = ps[i].Double; i++; }
            return new Vector2(x, y);
        }

        /// <summary>
        /// Types are 1 line, 2 arc, 3 ellipse and 4 spline. Any other type returns null and leaves
        /// the cursor untouched.
        /// </summary>
        private static HatchBoundaryPath.Edge ReadEdge(int type, List<DxfPair> ps, ref int i)
        {
            switch (type)
            {
                case 1:
                    {
                        // A missing point defaults to the origin.
                        Vector2 a = i < ps.Count && ps[i].Code == 10 ? Point2At(ps, ref i, 10) : Vector2.Zero;
                        Vector2 b = i < ps.Count && ps[i].Code == 11 ? Point2At(ps, ref i, 11) : Vector2.Zero;
                        return new HatchBoundaryPath.Line(a, b);
                    }
                case 2:
                    {
                        // Defaults to a counterclockwise arc from 0 to 360. The codes below may
                        // come in any order until an unrecognised code.
                        Vector2 c = Vector2.Zero; double r = 0, s = 0, e = 360; bool ccw = true;
                        for (; i < ps.Count; )
                        {
                            int code = ps[i].Code;
                            if (code == 10) c = Point2At(ps, ref i, 10);
                            else if (code == 40) { r = ps[i].Double; i++; }
                            else if (code == 50) { s = ps[i].Double; i++; }
                            else if (code == 51) { e = ps[i].Double; i++; }
                            else if (code == 73) { ccw = ps[i].Int != 0; i++; }
                            else break;
                        }
                        return new HatchBoundaryPath.Arc(c, r, s, e, ccw);
                    }
                case 3:
                    {
                        // Defaults are an X-axis major axis, ratio 1 and a full counterclockwise
                        // sweep.
                        Vector2 c = Vector2.Zero, axis = Vector2.UnitX; double ratio = 1, s = 0, e = 360; bool ccw = true;
                        for (; i < ps.Count; )
                        {
                            int code = ps[i].Code;
                            if (code == 10) c = Point2At(ps, ref i, 10);
                            else if (code == 11) axis = Point2At(ps, ref i, 11);
                            else if (code == 40) { ratio = ps[i].Double; i++; }
                            else if (code == 50) { s = ps[i].Double; i++; }
                            else if (code == 51) { e = ps[i].Double; i++; }
                            else if (code == 73) { ccw = ps[i].Int != 0; i++; }
                            else break;
                        }
                        return new HatchBoundaryPath.Ellipse(c, axis, ratio, s, e, ccw);
                    }
                case 4:
                    {
                        short degree = 3; bool rational = false, periodic = false;
                        List<double> knots = new List<double>();
                        List<Vector3> ctrl = new List<Vector3>();
                        List<Vector2> fit = new List<Vector2>();
                        Vector2 st = Vector2.Zero, et = Vector2.Zero;
                        for (; i < ps.Count; )
                        {
                            int code = ps[i].Code;
                            if (code == 94) { degree = ps[i].Short; i++; }
                            else if (code == 73) { rational = ps[i].Int != 0; i++; }
                            else if (code == 74) { periodic = ps[i].Int != 0; i++; }
                            else if (code == 95 || code == 96 || code == 97) i++;
                            else if (code == 40) { knots.Add(ps[i].Double); i++; }
                            else if (code == 10) { Vector2 p = Point2At(ps, ref i, 10); ctrl.Add(new Vector3(p.X, p.Y, 1.0)); }
                            else if (code == 42) { if (ctrl.Count > 0) { Vector3 c = ctrl[ctrl.Count - 1]; ctrl[ctrl.Count - 1] = new Vector3(c.X, c.Y, ps[i].Double); } i++; }
                            else if (code == 11) fit.Add(Point2At(ps, ref i, 11));
                            else if (code == 12) st = Point2At(ps, ref i, 12);
                            else if (code == 13) et = Point2At(ps, ref i, 13);
                            else break;
                        }
                        HatchBoundaryPath.Spline sp = new HatchBoundaryPath.Spline(degree, knots.ToArray(), ctrl.ToArray(), periodic);
                        // Stays rational if either the flag or the constructor already made it so.
                        sp.IsRational = rational || sp.IsRational;
                        sp.FitPoints = fit.ToArray();
                        sp.StartTangent = st;
                        sp.EndTangent = et;
                        return sp;
                    }
            }
            return null;
        }
    }
}
