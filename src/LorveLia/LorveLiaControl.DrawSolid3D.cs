/*
 * Turns a solid's text records into wireframe outlines, draws region members one by one, and draws
 * four-sided 3D faces. DrawSolid3D rebuilds the shared ACISlines list, finds the last "transform"
 * record, then walks the records again and turns each sphere, torus, plane, ellipse or straight
 * record into circles, points, arcs or lines drawn through _DrawEntity. Arc and line records reach
 * their end points through "$"-prefixed indices into ACISlines, with Region_find_edge finding the
 * edge record for a curve. MinPointIns and MaxPointIns are reset before drawing and copied to the
 * entity afterwards, and the RotX/RotZ/RotCenter fields are set only around single draw calls.
 * DrawFace3D either outlines the edges its flags allow or passes the whole face to
 * DrawRenderedPolygon, which shades it and then draws it or queues it in Face3Ds, depending on
 * m_Rendering.
 */
using VelbeRa;
using LorveLia.Entities;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace LorveLia
{
    public partial class LorveLiaControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Draws the solid as outlines built from its stored text lines. Every parse and index step
        /// is inside one try with an empty catch, so a bad token, a missing field or an index past
        /// the end of ACISlines silently stops the drawing at that record. It also skips the extent
        /// assignment at the end, leaving the solid's MinExtension and MaxExtension as they were.
        /// </summary>
        private void DrawSolid3D(Solid3D solid3D)
        {
            try
            {
                // Inverted sentinel bounds, so any real point can narrow them. If nothing narrows
                // them, the solid ends up with a minimum of 1e8 and a maximum of -1e8 on every
                // axis.
                MinPointIns = new Vector3(100000000, 100000000, 100000000);
                MaxPointIns = new Vector3(-100000000, -100000000, -100000000);

                // ACISlines is rebuilt from scratch and seeded with one "asmheader" entry at index
                // 0. The later "$n" references are used directly as positions in this list, so
                // this seeded entry and the line skipping below fix which record each reference
                // lands on. Index 0 also serves as the "not found" result of Region_find_edge.
                int i = 0;
                ACISlines.Clear();
                ACISlines.Add("asmheader");
                if (solid3D.ProprietaryDataLines != null && solid3D.ProprietaryDataLines.Count > 0)
                {
                    foreach (string line in solid3D.ProprietaryDataLines)
                    {
                        i++;
                        string currentline = Global.ConvertACIS(line);
                        // i counts from 1, so the first three source lines are always dropped, and
                        // any converted line starting with "asmheader" (in any letter case) is
                        // dropped too. Example: five source lines give the seeded header followed
                        // by converted lines four and five.
                        if (i > 3 && !currentline.ToLower().StartsWith("asmheader"))
                        {
                            ACISlines.Add(currentline);
                        }
                    }
                }

                // m and t start as identity and zero, so a solid with no "transform" record is
                // drawn at its stored coordinates. Each "transform" record overwrites both, so
                // when there are several, only the last one in the list takes effect.
                Matrix m = Matrix.Identity;
                Vector3 t = Vector3.Zero;
                if (ACISlines.Count > 0)
                {
                    for (int i1 = 0; i1 < ACISlines.Count; i1++)
                    {
                        string[] values = ACISlines[i1].Split(' ');
                        if (values.Length > 0 && values[0] == "transform")
                        {
                            string[] lineValues = ACISlines[i1].Split(' ');
                            double x = 0;
                            double y = 0;
                            double z = 0;

                            // Tokens 12 to 14 are the translation. Fields must be separated by
                            // single spaces, because Split(' ') turns each extra space into an
                            // empty token and shifts every index after it.
                            x = double.Parse(lineValues[12], System.Globalization.CultureInfo.InvariantCulture);
                            y = double.Parse(lineValues[13], System.Globalization.CultureInfo.InvariantCulture);
                            z = double.Parse(lineValues[14], System.Globalization.CultureInfo.InvariantCulture);
                            t = new Vector3(x, y, z);

                            // Tokens 3 to 11 fill the 3x3 part three at a time into M11/M21/M31,
                            // then M12/M22/M32, then M13/M23/M33. Matrix entries outside that
                            // block keep their identity values.
                            m.M11 = double.Parse(lineValues[3], System.Globalization.CultureInfo.InvariantCulture);
                            m.M21 = double.Parse(lineValues[4], System.Globalization.CultureInfo.InvariantCulture);
                            m.M31 = double.Parse(lineValues[5], System.Globalization.CultureInfo.InvariantCulture);
                            m.M12 = double.Parse(lineValues[6], System.Globalization.CultureInfo.InvariantCulture);
                            m.M22 = double.Parse(lineValues[7], System.Globalization.CultureInfo.InvariantCulture);
                            m.M32 = double.Parse(lineValues[8], System.Globalization.CultureInfo.InvariantCulture);
                            m.M13 = double.Parse(lineValues[9], System.Globalization.CultureInfo.InvariantCulture);
                            m.M23 = double.Parse(lineValues[10], System.Globalization.CultureInfo.InvariantCulture);
                            m.M33 = double.Parse(lineValues[11], System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                }
                // Second pass, in which each record is dispatched on its first token. This must
                // run after the transform scan so every shape uses the final m and t, whatever
                // position the transform record holds.
                for (int i1 = 0; i1 < ACISlines.Count; i1++)
                {
                    string[] values = ACISlines[i1].Split(' ');
                    if (values.Length > 0)
                    {
                        switch (values[0])
                        {
                            // Transform, face and unknown records draw nothing. Inside this
                            // switch, continue has the same effect as break because nothing
                            // follows the switch in the loop body.
                            case "transform":
                                break;

                            case "face":
                                continue;

                            // Tokens 2 to 4 are the centre and token 5 is the radius, all rounded
                            // with MathHelper.Round. The sphere is suggested by an equator circle,
                            // three pairs of parallel circles and four vertical circles, all drawn
                            // in the solid's colour, layer and normal.
                            case "sphere-surface":
                                {
                                Vector3 Center = Vector3.Zero;
                                Center.X = MathHelper.Round(Double.Parse(values[2], System.Globalization.CultureInfo.InvariantCulture));
                                Center.Y = MathHelper.Round(Double.Parse(values[3], System.Globalization.CultureInfo.InvariantCulture));
                                Center.Z = MathHelper.Round(Double.Parse(values[4], System.Globalization.CultureInfo.InvariantCulture));
                                double Radius = MathHelper.Round(Double.Parse(values[5], System.Globalization.CultureInfo.InvariantCulture));
                                // Only the centre goes through m and t. The radius is used as
                                // parsed, so any scale in the transform does not change the drawn
                                // size. The multiply is skipped when m is still identity.
                                if (m != Matrix.Identity)
                                {
                                    Center = Matrix.Multiply(m, Center);
                                }
                                Center = Center + t;
                                Circle Circle = new Circle
                                {
                                    Center = Center,
                                    Normal = solid3D.Normal,
                                    Color = solid3D.Color,
                                    Radius = Radius
                                };
                                Circle.Layer = solid3D.Layer;
                                _DrawEntity(Circle, null);
                                // Parallels at 22.5, 45 and 67.5 degrees, where 0.0174532...
                                // converts degrees to radians. Each is offset by R·sin(a) along
                                // world Z and has radius R·cos(a). Example: R = 10 and i2 = 2 give
                                // 45 degrees, an offset of ±7.07 and a radius of 7.07.
                                for (int i2 = 1; i2 < 4; i2++)
                                {
                                    Circle = new Circle
                                    {
                                        Center = Center + new Vector3(0, 0, Radius * Math.Sin(i2 * 22.5 * 0.017453292519943295)),
                                        Normal = solid3D.Normal,
                                        Color = solid3D.Color,
                                        Radius = Radius * Math.Cos(i2 * 22.5 * 0.017453292519943295)
                                    };
                                    Circle.Layer = solid3D.Layer;
                                    _DrawEntity(Circle, null);
                                    Circle = new Circle
                                    {
                                        Center = Center - new Vector3(0, 0, Radius * Math.Sin(i2 * 22.5 * 0.017453292519943295)),
                                        Normal = solid3D.Normal,
                                        Color = solid3D.Color,
                                        Radius = Radius * Math.Cos(i2 * 22.5 * 0.017453292519943295)
                                    };
                                    Circle.Layer = solid3D.Layer;
                                    _DrawEntity(Circle, null);
                                }
                                // The same full-size circle is drawn four times with RotX = π/2
                                // and RotZ set to 0, π/2, π/4 and -π/4 about the centre. Each
                                // rotation is set only for its one _DrawEntity call and cleared
                                // right after, so later entities are drawn unrotated.
                                Circle = new Circle
                                {
                                    Center = Center,
                                    Normal = solid3D.Normal,
                                    Color = solid3D.Color,
                                    Radius = Radius
                                };
                                RotX = Math.PI / 2;
                                RotCenter = Center;
                                Circle.Layer = solid3D.Layer;
                                _DrawEntity(Circle, null);
                                RotX = 0; RotCenter = Vector3.Zero;
                                Circle = new Circle
                                {
                                    Center = Center,
                                    Normal = solid3D.Normal,
                                    Color = solid3D.Color,
                                    Radius = Radius
                                };
                                RotX = Math.PI / 2;
                                RotZ = Math.PI / 2;
                                RotCenter = Center;
                                Circle.Layer = solid3D.Layer;
                                _DrawEntity(Circle, null);
                                RotX = 0; RotZ = 0; RotCenter = Vector3.Zero;
                                Circle = new Circle
                                {
                                    Center = Center,
                                    Normal = solid3D.Normal,
                                    Color = solid3D.Color,
                                    Radius = Radius
                                };
                                RotX = Math.PI / 2;
                                RotZ = Math.PI / 4;
                                RotCenter = Center;
                                Circle.Layer = solid3D.Layer;
                                _DrawEntity(Circle, null);
                                RotX = 0; RotZ = 0; RotCenter = Vector3.Zero;
                                Circle = new Circle
                                {
                                    Center = Center,
                                    Normal = solid3D.Normal,
                                    Color = solid3D.Color,
                                    Radius = Radius
                                };
                                RotX = Math.PI / 2;
                                RotZ = -(Math.PI / 4);
                                RotCenter = Center;
                                Circle.Layer = solid3D.Layer;
                                _DrawEntity(Circle, null);
                                RotX = 0; RotZ = 0; RotCenter = Vector3.Zero;
                                break;
                                }
                            // Tokens 4 to 6 are the centre and tokens 10 and 11 are the major and
                            // minor radii. The outline is made of the outer and inner equators,
                            // top and bottom rings, eight tube sections and four rings at 45
                            // degrees on the tube.
                            case "torus-surface":
                                {
                                Vector3 Center = Vector3.Zero;
                                Vector3 Normal = Vector3.Zero;
                                Center.X = MathHelper.Round(Double.Parse(values[4], System.Globalization.CultureInfo.InvariantCulture));
                                Center.Y = MathHelper.Round(Double.Parse(values[5], System.Globalization.CultureInfo.InvariantCulture));
                                Center.Z = MathHelper.Round(Double.Parse(values[6], System.Globalization.CultureInfo.InvariantCulture));
                                Normal.X = MathHelper.Round(Double.Parse(values[7], System.Globalization.CultureInfo.InvariantCulture));
                                Normal.Y = MathHelper.Round(Double.Parse(values[8], System.Globalization.CultureInfo.InvariantCulture));
                                Normal.Z = MathHelper.Round(Double.Parse(values[9], System.Globalization.CultureInfo.InvariantCulture));
                                double Majr = MathHelper.Round(Double.Parse(values[10], System.Globalization.CultureInfo.InvariantCulture));
                                double Minr = MathHelper.Round(Double.Parse(values[11], System.Globalization.CultureInfo.InvariantCulture));
                                if (m != Matrix.Identity)
                                {
                                    Center = Matrix.Multiply(m, Center);
                                }
                                Center = Center + t;
                                // The outer equator has radius Majr + Minr and the inner one Majr
                                // - Minr. Example: Majr = 10 and Minr = 2 give 12 and 8.
                                Circle Circle = new Circle
                                {
                                    Center = Center,
                                    Normal = solid3D.Normal,
                                    Color = solid3D.Color,
                                    Radius = Majr + Minr
                                };
                                Circle.Layer = solid3D.Layer;
                                _DrawEntity(Circle, null);
                                Circle = new Circle
                                {
                                    Center = Center,
                                    Normal = solid3D.Normal,
                                    Color = solid3D.Color,
                                    Radius = Majr - Minr
                                };
                                Circle.Layer = solid3D.Layer;
                                _DrawEntity(Circle, null);
                                // Top and bottom rings of radius Majr, shifted by ±Minr along
                                // world Z from the transformed centre.
                                Circle = new Circle
                                {
                                    Center = new Vector3(Center.X, Center.Y, Center.Z - Minr),
                                    Normal = solid3D.Normal,
                                    Color = solid3D.Color,
                                    Radius = Majr
                                };
                                Circle.Layer = solid3D.Layer;
                                _DrawEntity(Circle, null);
                                Circle = new Circle
                                {
                                    Center = new Vector3(Center.X, Center.Y, Center.Z + Minr),
                                    Normal = solid3D.Normal,
                                    Color = solid3D.Color,
                                    Radius = Majr
                                };
                                Circle.Layer = solid3D.Layer;
                                _DrawEntity(Circle, null);
                                // Eight tube sections at θ = i2·π/4 around Z, each centred at
                                // Majr·(sin θ, cos θ, 0) from the centre with radius Minr. Each is
                                // rotated with RotX = π/2 and RotZ = π/2 - θ about its own centre.
                                // Example: i2 = 2 gives θ = π/2, an offset of (Majr, 0, 0) and
                                // RotZ = 0. All rotation fields are cleared after each call.
                                for (int i2 = 0; i2 <= 7; i2++)
                                {
                                    Circle = new Circle
                                    {
                                        Center = Center + new Vector3(Majr * Math.Sin(i2 * Math.PI / 2 / 2), Majr * Math.Cos(i2 * Math.PI / 2 / 2), 0),
                                        Normal = solid3D.Normal,
                                        Color = solid3D.Color,
                                        Radius = Minr
                                    };
                                    RotX = Math.PI / 2;
                                    RotZ = (Math.PI / 2) - i2 * Math.PI / 2 / 2;
                                    RotCenter = Circle.Center;
                                    Circle.Layer = solid3D.Layer;
                                    _DrawEntity(Circle, null);
                                    RotX = 0; RotY = 0; RotZ = 0; RotCenter = Vector3.Zero;
                                }
                                // Four rings where the tube is at 45 degrees: at Z ± Minr·sin 45°
                                // with radius Majr ± Minr·sin 45°. Example: Majr = 10 and Minr = 2
                                // give Z ± 1.414 and radii 11.414 and 8.586.
                                Circle = new Circle
                                {
                                    Center = Center + new Vector3(0, 0, Minr * Math.Sin(Math.PI / 4)),
                                    Normal = solid3D.Normal,
                                    Color = solid3D.Color,
                                    Radius = Majr + (Minr * Math.Sin(Math.PI / 4))
                                };
                                Circle.Layer = solid3D.Layer;
                                _DrawEntity(Circle, null);
                                Circle = new Circle
                                {
                                    Center = Center - new Vector3(0, 0, Minr * Math.Sin(Math.PI / 4)),
                                    Normal = solid3D.Normal,
                                    Color = solid3D.Color,
                                    Radius = Majr + (Minr * Math.Sin(Math.PI / 4))
                                };
                                Circle.Layer = solid3D.Layer;
                                _DrawEntity(Circle, null);
                                Circle = new Circle
                                {
                                    Center = Center + new Vector3(0, 0, Minr * Math.Sin(Math.PI / 4)),
                                    Normal = solid3D.Normal,
                                    Color = solid3D.Color,
                                    Radius = Majr - (Minr * Math.Sin(Math.PI / 4))
                                };
                                Circle.Layer = solid3D.Layer;
                                _DrawEntity(Circle, null);
                                Circle = new Circle
                                {
                                    Center = Center - new Vector3(0, 0, Minr * Math.Sin(Math.PI / 4)),
                                    Normal = solid3D.Normal,
                                    Color = solid3D.Color,
                                    Radius = Majr - (Minr * Math.Sin(Math.PI / 4))
                                };
                                Circle.Layer = solid3D.Layer;
                                _DrawEntity(Circle, null);
                                break;
                                }
                            // A plane record is drawn as a single point at tokens 2 to 4, used as
                            // parsed, without rounding and without m or t applied.
                            case "plane-surface":
                                {
                                Vector3 Position = Vector3.Zero;
                                Position.X = Double.Parse(values[2], System.Globalization.CultureInfo.InvariantCulture);
                                Position.Y = Double.Parse(values[3], System.Globalization.CultureInfo.InvariantCulture);
                                Position.Z = Double.Parse(values[4], System.Globalization.CultureInfo.InvariantCulture);
                                EntityObject objPoint = new LorveLia.Entities.Point
                                {
                                    Position = Position,
                                    Normal = solid3D.Normal,
                                    Color = solid3D.Color
                                };
                                objPoint.Layer = solid3D.Layer;
                                _DrawEntity(objPoint, null);
                                break;
                                }
                            // Token 8 (FaceDir) and token 9 (FaceConType) give the arc radius, and
                            // the sign of token 7 (FaceScale) picks the arc's direction. The
                            // centre comes from tokens 4 to 6, and the end points come from vertex
                            // records reached through the curve's edge record.
                            case "ellipse-curve":
                                {
                                float FaceDir = Convert.ToSingle(values[8], System.Globalization.CultureInfo.InvariantCulture);
                                float FaceScale = Convert.ToSingle(values[7], System.Globalization.CultureInfo.InvariantCulture);
                                float FaceConType = Convert.ToSingle(values[9], System.Globalization.CultureInfo.InvariantCulture);

                                // Both values are squared below, so taking the absolute value does
                                // not change the radius.
                                if (FaceDir < 0)
                                {
                                    FaceDir = Math.Abs(FaceDir);
                                }
                                if (FaceConType < 0)
                                {
                                    FaceConType = Math.Abs(FaceConType);
                                }
                                // Zero means no edge record refers to this curve line, in which
                                // case nothing is drawn for it.
                                int EdgeIndx = Region_find_edge(i1);
                                if (EdgeIndx > 0)
                                {
                                    Vector3 ExtStart = Vector3.Zero;
                                    Vector3 ExtEnd = Vector3.Zero;
                                    int EdgeLine1 = 0;
                                    int EdgeLine2 = 0;
                                    string[] Line_Edge = ACISlines[EdgeIndx].Split(' ');
                                    // Tokens 4 and 6 of the edge record are "$n" references to two
                                    // records. A reference of "$-1" becomes -1, fails the check
                                    // below, and nothing is drawn.
                                    EdgeLine1 = Convert.ToInt32(Line_Edge[4].Replace("$", ""));
                                    EdgeLine2 = Convert.ToInt32(Line_Edge[6].Replace("$", ""));
                                    int VertexIndex1 = 0;
                                    int VertexIndex2 = 0;

                                    if (EdgeLine1 > 0 && EdgeLine2 > 0)
                                    {
                                        Line_Edge = ACISlines[EdgeLine1].Split(' ');
                                        // For arcs, the second-to-last token of each referenced
                                        // record points to the record holding the point. That
                                        // record's tokens 4 to 6 are the coordinates.
                                        VertexIndex1 = Convert.ToInt32(Line_Edge[Line_Edge.Length - 2].Replace("$", ""));
                                        Line_Edge = ACISlines[EdgeLine2].Split(' ');
                                        VertexIndex2 = Convert.ToInt32(Line_Edge[Line_Edge.Length - 2].Replace("$", ""));
                                        Line_Edge = ACISlines[VertexIndex1].Split(' ');
                                        ExtStart.X = MathHelper.Round(Double.Parse(Line_Edge[4], System.Globalization.CultureInfo.InvariantCulture));
                                        ExtStart.Y = MathHelper.Round(Double.Parse(Line_Edge[5], System.Globalization.CultureInfo.InvariantCulture));
                                        ExtStart.Z = MathHelper.Round(Double.Parse(Line_Edge[6], System.Globalization.CultureInfo.InvariantCulture));
                                        Line_Edge = ACISlines[VertexIndex2].Split(' ');
                                        ExtEnd.X = MathHelper.Round(Double.Parse(Line_Edge[4], System.Globalization.CultureInfo.InvariantCulture));
                                        ExtEnd.Y = MathHelper.Round(Double.Parse(Line_Edge[5], System.Globalization.CultureInfo.InvariantCulture));
                                        ExtEnd.Z = MathHelper.Round(Double.Parse(Line_Edge[6], System.Globalization.CultureInfo.InvariantCulture));
                                        Vector3 MidPoint = Vector3.Zero;
                                        // The arc centre comes from the curve record itself,
                                        // rounded like the end points.
                                        MidPoint.X = MathHelper.Round(Double.Parse(values[4], System.Globalization.CultureInfo.InvariantCulture));
                                        MidPoint.Y = MathHelper.Round(Double.Parse(values[5], System.Globalization.CultureInfo.InvariantCulture));
                                        MidPoint.Z = MathHelper.Round(Double.Parse(values[6], System.Globalization.CultureInfo.InvariantCulture));
                                        // All three points get the same m and t, so the angles
                                        // measured below are in the transformed frame.
                                        if (m != Matrix.Identity)
                                        {
                                            ExtStart = Matrix.Multiply(m, ExtStart);
                                            ExtEnd = Matrix.Multiply(m, ExtEnd);
                                            MidPoint = Matrix.Multiply(m, MidPoint);
                                        }
                                        MidPoint = MidPoint + t;
                                        ExtStart += t;
                                        ExtEnd += t;
                                        double Angle1 = MathHelper.Angle2Points(MidPoint, ExtStart);
                                        double Angle2 = MathHelper.Angle2Points(MidPoint, ExtEnd);
                                        // Radius is the length of the vector (FaceDir,
                                        // FaceConType). Example: 3 and 4 give 5. A zero result
                                        // skips the arc entirely.
                                        double Radius = Math.Sqrt(Math.Pow(FaceDir, 2) + Math.Pow(FaceConType, 2));
                                        // Equal start and end angles, as when both ends sit on the
                                        // same vertex, are turned into a closed loop from 0 to
                                        // 360.
                                        if (Angle1 == Angle2)
                                        {
                                            Angle1 = 0;
                                            Angle2 = 360;
                                        }
                                        if (Radius > 0)
                                        {
                                            Arc Arc = new Arc
                                            {
                                                Center = MidPoint,
                                                Radius = Radius
                                            };
                                            // A positive FaceScale keeps the start-to-end order.
                                            // Zero or negative swaps the angles, so the arc sweeps
                                            // the other way round.
                                            if (FaceScale > 0)
                                            {
                                                Arc.StartAngle = Angle1;
                                                Arc.EndAngle = Angle2;
                                            }
                                            else
                                            {
                                                Arc.StartAngle = Angle2;
                                                Arc.EndAngle = Angle1;
                                            }
                                            Arc.Normal = solid3D.Normal;
                                            Arc.Color = solid3D.Color;
                                            Arc.Layer = solid3D.Layer;
                                            _DrawEntity(Arc, null);
                                        }
                                    }
                                }
                                break;
                                }

                            // Same edge lookup as for arcs, but here each record named by edge
                            // tokens 4 and 6 holds its vertex reference in token 6, and the end
                            // points become a Line.
                            case "straight-curve":
                                int EdgeLineIndx = Region_find_edge(i1);
                                if (EdgeLineIndx > 0)
                                {
                                    Vector3 Start = Vector3.Zero;
                                    Vector3 End = Vector3.Zero;
                                    int RegionIndex1 = 0;
                                    int RegionIndex2 = 0;
                                    string[] Line_Edge = ACISlines[EdgeLineIndx].Split(' ');
                                    // "$" is stripped before conversion, and any reference of zero
                                    // or less skips the line.
                                    RegionIndex1 = Convert.ToInt32(Line_Edge[4].Replace("$", ""));
                                    RegionIndex2 = Convert.ToInt32(Line_Edge[6].Replace("$", ""));
                                    int VertexIndex1 = 0;
                                    int VertexIndex2 = 0;
                                    if (RegionIndex1 > 0 && RegionIndex2 > 0)
                                    {
                                        Line_Edge = ACISlines[RegionIndex1].Split(' ');
                                        VertexIndex1 = Convert.ToInt32(Line_Edge[6].Replace("$", ""));
                                        Line_Edge = ACISlines[RegionIndex2].Split(' ');
                                        VertexIndex2 = Convert.ToInt32(Line_Edge[6].Replace("$", ""));
                                        Line_Edge = ACISlines[VertexIndex1].Split(' ');
                                        // A point record that begins with a space has an empty
                                        // first token, so its coordinates sit in tokens 1 to 3
                                        // rather than 4 to 6.
                                        if (Line_Edge[0].Trim() != "")
                                        {
                                            Start.X = MathHelper.Round(Double.Parse(Line_Edge[4], System.Globalization.CultureInfo.InvariantCulture));
                                            Start.Y = MathHelper.Round(Double.Parse(Line_Edge[5], System.Globalization.CultureInfo.InvariantCulture));
                                            Start.Z = MathHelper.Round(Double.Parse(Line_Edge[6], System.Globalization.CultureInfo.InvariantCulture));
                                        }
                                        else
                                        {
                                            Start.X = MathHelper.Round(Double.Parse(Line_Edge[1], System.Globalization.CultureInfo.InvariantCulture));
                                            Start.Y = MathHelper.Round(Double.Parse(Line_Edge[2], System.Globalization.CultureInfo.InvariantCulture));
                                            Start.Z = MathHelper.Round(Double.Parse(Line_Edge[3], System.Globalization.CultureInfo.InvariantCulture));
                                        }
                                        Line_Edge = ACISlines[VertexIndex2].Split(' ');
                                        if (Line_Edge[0].Trim() != "")
                                        {
                                            End.X = MathHelper.Round(Double.Parse(Line_Edge[4], System.Globalization.CultureInfo.InvariantCulture));
                                            End.Y = MathHelper.Round(Double.Parse(Line_Edge[5], System.Globalization.CultureInfo.InvariantCulture));
                                            End.Z = MathHelper.Round(Double.Parse(Line_Edge[6], System.Globalization.CultureInfo.InvariantCulture));
                                        }
                                        else
                                        {
                                            End.X = MathHelper.Round(Double.Parse(Line_Edge[1], System.Globalization.CultureInfo.InvariantCulture));
                                            End.Y = MathHelper.Round(Double.Parse(Line_Edge[2], System.Globalization.CultureInfo.InvariantCulture));
                                            End.Z = MathHelper.Round(Double.Parse(Line_Edge[3], System.Globalization.CultureInfo.InvariantCulture));
                                        }
                                        // Start and end go through the same transform as every
                                        // other shape, so lines stay joined to the arcs and
                                        // circles drawn from the same solid.
                                        if (m != Matrix.Identity)
                                        {
                                            Start = Matrix.Multiply(m, Start);
                                            End = Matrix.Multiply(m, End);
                                        }
                                        Start += t;
                                        End += t;
                                        EntityObject objLine = new Line
                                        {
                                            Normal = solid3D.Normal,
                                            StartPoint = Start,
                                            Color = solid3D.Color,
                                            EndPoint = End
                                        };
                                        objLine.Layer = solid3D.Layer;
                                        _DrawEntity(objLine, null);
                                    }
                                }
                                break;

                            default:
                                break;
                        }
                    }
                }
                // Reached only when no record threw. The values stored are whatever the draw calls
                // above left in MinPointIns and MaxPointIns.
                solid3D.MinExtension = MinPointIns;
                solid3D.MaxExtension = MaxPointIns;
            }
            catch { }
        }
        /// <summary>
        /// Scans every "edge" record and returns the index of the last one whose curve reference
        /// equals index, or 0 when none does. A non-numeric reference token throws, which
        /// DrawSolid3D's catch absorbs.
        /// </summary>
        private int Region_find_edge(int index)
        {
            int res = 0;
            for (int i2 = 0; i2 < ACISlines.Count; i2++)
            {
                string[] values = ACISlines[i2].Split(' ');
                if (values[0] == "edge")
                {
                    if (values.Length > 8)
                    {
                        // The curve reference is read from token 9 only when the record has more
                        // than 12 tokens and token 12 is "unknown". Otherwise it is token 5. The
                        // length test comes first, so a record with 9 to 12 tokens never reads
                        // token 12. Example: a 14-token record with "unknown" at token 12 compares
                        // token 9.
                        if (values.Length <= 12 || values[12] != "unknown")
                        {
                            if (Convert.ToInt32(values[5].Replace("$", "")) == index)
                            {
                                res = i2;
                            }
                        }
                        else
                        {
                            if (Convert.ToInt32(values[9].Replace("$", "")) == index)
                            {
                                res = i2;
                            }
                        }
                    }
                    else
                    {
                        if (Convert.ToInt32(values[5].Replace("$", "")) == index)
                        {
                            res = i2;
                        }
                    }
                }
            }
            return res;
        }
        /// <summary>
        /// Resets the shared extents, draws each member entity through _DrawEntity, and stores the
        /// resulting bounds on the region. Unlike DrawSolid3D, it has no catch, so any exception
        /// from a member's draw leaves this method.
        /// </summary>
        private void DrawRegion(LorveLia.Entities.Region region)
        {
            MinPointIns = new Vector3(100000000, 100000000, 100000000);
            MaxPointIns = new Vector3(-100000000, -100000000, -100000000);

            foreach (EntityObject entity in region.RegionEntities())
            {
                _DrawEntity(entity, null);
            }
            region.MinExtension = MinPointIns;
            region.MaxExtension = MaxPointIns;
        }

        /// <summary>
        /// Takes vertices already transformed by DrawFace3D. It shades the face from its normal,
        /// then either outlines it at once or queues it in Face3Ds, depending on m_Rendering. Modes
        /// with no case here draw nothing.
        /// </summary>
        private void DrawRenderedPolygon(Vector3 FirstVertex, Vector3 SecondVertex, Vector3 ThirdVertex, Vector3 FourthVertex)
        {
            Vector3 temp1 = SecondVertex - FirstVertex;
            Vector3 temp2 = ThirdVertex - SecondVertex;
            // When the second edge rounds to zero, as in a triangle stored with a repeated vertex,
            // the third edge is used so the cross product still gives a normal.
            if (Vector3.Round(temp2, 3) == Vector3.Zero)
            {
                temp2 = FourthVertex - ThirdVertex;
            }
            Vector3 Normal = Vector3.CrossProduct(Vector3.Round(temp1, 3), Vector3.Round(temp2, 3));
            Vector3 LightDir = new Vector3(1, 1, 0);

            Normal.Normalize();
            LightDir.Normalize();
            // Maps the dot product of the light direction and the normal from [-1, 1] to [0, 1]. A
            // NaN from normalising a zero normal is treated as 0. Example: the normal (0,0,1) is
            // at right angles to the light (1,1,0), which gives 0.5.
            double col = (1 + Vector3.DotProduct(LightDir, Normal)) / 2;
            if (Double.IsNaN(col))
            {
                col = 0;
            }
            if (col < 0)
            {
                col = 0;
            }
            // 0.2 of ambient light keeps faces turned away from the light visible, and the clamp
            // caps the result at 1. Example: 0.5 becomes 0.7, and a normal facing the light gives
            // 1.2, which is cut to 1.
            col += .2;
            if (col > 1)
            {
                col = 1;
            }

            // Only the pen colour's value channel is scaled, so hue and saturation stay the same
            // and the face just becomes darker or lighter.
            Global.ColorToHSV(myPen.Color, out double H, out double S, out double V);
            Color newcol = Global.ColorFromHSV(H, S, V * col);
            System.Drawing.PointF[] polyPoints = new System.Drawing.PointF[4];
            polyPoints[0] = FirstVertex.ToPointF();
            polyPoints[1] = SecondVertex.ToPointF();
            polyPoints[2] = ThirdVertex.ToPointF();
            polyPoints[3] = FourthVertex.ToPointF();
            switch (m_Rendering)
            {
                // Wireframe draws the outline immediately with a hairline pen of width 0, or 0.001
                // when printing.
                case RenderingType.WireFrame:
                    {
                        myPen.Width = 0;
                        if (OnPrinting == true)
                        {
                            myPen.Width = (float)0.001;
                        }

                        ctlGraphics.DrawPolygon(myPen, polyPoints);
                        break;
                    }
                // Shaded modes draw nothing here. They append the face with its shaded colour and
                // an EyeDistance value to Face3Ds.
                case RenderingType.Shaded:
                case RenderingType.ShadedEdges:
                    {
                        // EyeDistance is the distance from the midpoint of the diagonal from
                        // vertex 1 to vertex 3 to the point -ViewDirection·1000. It is negated
                        // when that point has a positive Z, and it becomes 0 when that point's Z
                        // is exactly 0, because Math.Sign returns 0.
                        double EyeDistance = Vector3.Distance(Vector3.MidPoint(FirstVertex, ThirdVertex), -ViewDirection * 1000);
                        double Result = Vector3.DotProduct(Vector3.UnitZ, (-ViewDirection * 1000));
                        EyeDistance *= -Math.Sign(Result);
                        _Face3D Face = new _Face3D
                        {
                            FirstVertex = polyPoints[0],
                            SecondVertex = polyPoints[1],
                            ThirdVertex = polyPoints[2],
                            FourthVertex = polyPoints[3],
                            EyeDistance = EyeDistance,
                            Color = newcol
                        };
                        Face3Ds.Add(Face);
                        break;
                    }
                // Hidden mode queues the face the same way but with the unshaded pen colour, and
                // it also sets the pen to hairline width.
                case RenderingType.Hidden:
                    {
                        myPen.Width = 0;
                        if (OnPrinting == true)
                        {
                            myPen.Width = (float)0.001;
                        }
                        double EyeDistance = Vector3.Distance(Vector3.MidPoint(FirstVertex, ThirdVertex), -ViewDirection * 1000);
                        double Result = Vector3.DotProduct(Vector3.UnitZ, (-ViewDirection * 1000));
                        EyeDistance *= -Math.Sign(Result);
                        _Face3D Face = new _Face3D
                        {
                            FirstVertex = polyPoints[0],
                            SecondVertex = polyPoints[1],
                            ThirdVertex = polyPoints[2],
                            FourthVertex = polyPoints[3],
                            EyeDistance = EyeDistance,
                            Color = myPen.Color
                        };
                        Face3Ds.Add(Face);
                        break;
                    }
            }
        }
        /// <summary>
        /// Projects the four vertices, then either hands the whole face to DrawRenderedPolygon when
        /// no edge flags are set, or draws only the edges whose flags are clear, in whatever
        /// rendering mode.
        /// </summary>
        private void DrawFace3D(Face3D face3d)
        {
            myPen.Width = 0;
            if (OnPrinting == true)
            {
                myPen.Width = (float)0.001;
            }

            Vector3 temp1 = face3d.FirstVertex;
            Vector3 temp2 = face3d.SecondVertex;
            Vector3 temp3 = face3d.ThirdVertex;
            Vector3 temp4 = face3d.FourthVertex;

            System.Drawing.PointF[] polyPoints = new System.Drawing.PointF[4];
            Vector3 Vertex1 = temp1;
            Vector3 Vertex2 = temp2;
            Vector3 Vertex3 = temp3;
            Vector3 Vertex4 = temp4;
            // For each vertex, _FindDrawingExtensionHeader gets the untransformed point and
            // _FindDrawingExtensionFromPoint gets the point after _PointTransform, so the two
            // calls see different coordinates.
            _FindDrawingExtensionHeader(Vertex1);
            Vertex1 = _PointTransform(Vertex1, face3d.Normal);
            _FindDrawingExtensionHeader(Vertex2);
            Vertex2 = _PointTransform(Vertex2, face3d.Normal);
            _FindDrawingExtensionHeader(Vertex3);
            Vertex3 = _PointTransform(Vertex3, face3d.Normal);
            _FindDrawingExtensionHeader(Vertex4);
            Vertex4 = _PointTransform(Vertex4, face3d.Normal);
            _FindDrawingExtensionFromPoint(Vertex1, false);
            polyPoints[0].X = (float)Vertex1.X;
            polyPoints[0].Y = (float)Vertex1.Y;
            _FindDrawingExtensionFromPoint(Vertex2, false);
            polyPoints[1].X = (float)Vertex2.X;
            polyPoints[1].Y = (float)Vertex2.Y;
            _FindDrawingExtensionFromPoint(Vertex3, false);
            polyPoints[2].X = (float)Vertex3.X;
            polyPoints[2].Y = (float)Vertex3.Y;
            _FindDrawingExtensionFromPoint(Vertex4, false);
            polyPoints[3].X = (float)Vertex4.X;
            polyPoints[3].Y = (float)Vertex4.Y;

            // With no flags, the transformed vertices go to DrawRenderedPolygon, which builds its
            // own point array, so polyPoints is used only by the edge branch.
            if ((int)face3d.EdgeFlags == 0)
            {
                DrawRenderedPolygon(Vertex1, Vertex2, Vertex3, Vertex4);
            }
            else
            {
                // A set flag suppresses its edge, and each edge runs from one vertex to the next,
                // wrapping from the fourth back to the first. Example: First | Third draws only
                // the edges 2→3 and 4→1.
                if ((face3d.EdgeFlags & LorveLia.Entities.Face3DEdgeFlags.First) != LorveLia.Entities.Face3DEdgeFlags.First)
                {
                    ctlGraphics.DrawLine(myPen, polyPoints[0].X, polyPoints[0].Y, polyPoints[1].X, polyPoints[1].Y);
                }
                if ((face3d.EdgeFlags & LorveLia.Entities.Face3DEdgeFlags.Second) != LorveLia.Entities.Face3DEdgeFlags.Second)
                {
                    ctlGraphics.DrawLine(myPen, polyPoints[1].X, polyPoints[1].Y, polyPoints[2].X, polyPoints[2].Y);
                }
                if ((face3d.EdgeFlags & LorveLia.Entities.Face3DEdgeFlags.Third) != LorveLia.Entities.Face3DEdgeFlags.Third)
                {
                    ctlGraphics.DrawLine(myPen, polyPoints[2].X, polyPoints[2].Y, polyPoints[3].X, polyPoints[3].Y);
                }
                if ((face3d.EdgeFlags & LorveLia.Entities.Face3DEdgeFlags.Fourth) != LorveLia.Entities.Face3DEdgeFlags.Fourth)
                {
                    ctlGraphics.DrawLine(myPen, polyPoints[3].X, polyPoints[3].Y, polyPoints[0].X, polyPoints[0].Y);
                }
            }
        }
    }
}
