/*
 * Builds a new drawing in the control from one of two line-oriented part files. ReadNC1 turns
 * keyed blocks into outlines, cutouts, holes and bend lines, and ReadGEO turns indexed point,
 * line, arc, circle and text records into entities. Both call NewDrawing before adding anything.
 * Both return false for an empty file or a wrong first line, while malformed numbers or indexes
 * throw. ReadNC1 works in two passes, first cutting the file into blocks and then handling them in
 * file order, so ST and B values only reach blocks after them. ReadGEO is one pass in which points
 * must be listed before the records that refer to them.
 */
using LorveLia.Entities;
using LorveLia.Tables;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LorveLia.Header;
using LorveLia;
using System.Globalization;
namespace LorveLia
{
    public partial class LorveLiaControl : UserControl
    {
        /// <summary>
        /// Returns true after the drawing is built, redrawn and zoomed. ShowDimensions adds a DimNC
        /// style, diameter dimensions on BO holes and a call to ViewPolyContour. ShowFilledArea
        /// adds a gradient hatch built from the FILLEDAREAS and EMPTYAREAS entities. NewDrawing and
        /// the layer setup run before the block loop, so a false result from a too short ST or B
        /// block leaves a partly built drawing.
        /// </summary>
        public bool ReadNC1(string NCFileName, bool ShowDimensions = false, bool ShowFilledArea = false)
        {
            // The whole file is loaded at once; File.ReadLines throws when the file cannot be
            // opened, so a missing file surfaces as an exception rather than as false.
            var file = File.ReadLines(NCFileName).ToArray();

            // An empty file or a wrong header returns false before NewDrawing, so the current
            // drawing is left untouched in these two cases.
            if (file.Length == 0) return false;
            // The header check ignores case and surrounding whitespace, so a first line of " st "
            // is accepted.
            if (file[0].Trim().ToUpper() != "ST") return false;

            // A block starts only at a line that equals one of these keys exactly after trimming
            // and upper-casing, so a key followed by other text on the same line is not
            // recognised.
            nc1keys.Add("B");
            nc1keys.Add("AK");
            nc1keys.Add("IK");
            nc1keys.Add("BO");
            nc1keys.Add("PU");
            nc1keys.Add("KO");
            nc1keys.Add("EN");
            nc1keys.Add("ST");
            nc1keys.Add("SC");
            nc1keys.Add("TO");
            nc1keys.Add("UE");
            nc1keys.Add("PR");
            nc1keys.Add("KA");
            nc1keys.Add("SI");
            nc1keys.Add("I");
            nc1keys.Add("L");
            nc1keys.Add("RU");
            nc1keys.Add("RO");
            nc1keys.Add("M");
            nc1keys.Add("C");
            nc1keys.Add("T");

            nc1keys.Add("SO");

            // First pass: every key line except EN becomes a block through ReadNC1Block2, which
            // gets the key, the raw lines and the line index; the header line itself therefore
            // yields the ST block.
            List<_nc1Block> blocks = new List<_nc1Block>();
            bool IKpiece = false;
            for (int i = 0; i < file.Length; i++)
            {
                // Trimming and upper-casing are used only for key detection; the block reader
                // still receives the untouched lines.
                string ss = file[i].Trim().ToUpper();
                if (ss != "EN")
                    if (nc1keys.Contains(ss))
                        blocks.Add(ReadNC1Block2(ss, file, i));

                // Any AK line marks the part as having its own outer contour, which later
                // suppresses the rectangle built from DimX and DimY.
                if (ss == "AK")
                    IKpiece = true;
            }

            // These are filled by the ST and B blocks and stay empty or zero when those blocks are
            // absent; without a B block, KO and PU marks get radius 0 and the fallback rectangle
            // collapses to a point.
            string IYB = "";
            string name = "";
            string Qty = "";
            double DimX = 0;
            double DimY = 0;
            double Thickness = 0;
            double Hole = 0;
            NewDrawing(Header.DxfVersion.AutoCad2018);

            // Called before the layer setup, which looks up m_DXFdoc.Linetypes by name for
            // AUXILIARY.
            AddCommonLineTypes();

            // FILLEDAREAS receives AK contours and the fallback rectangle, and EMPTYAREAS receives
            // IK contours and BO holes. The filled-area step later selects entities by exactly
            // these two layer names.
            AddLayerIfNotPresent("EMPTYAREAS");
            AddLayerIfNotPresent("FILLEDAREAS");
            // SERVICE holds the KO and PU marks and the hatch; it is locked once created.
            AddLayerIfNotPresent("SERVICE");
            m_DXFdoc.Layers["SERVICE"].IsLocked = true;
            m_DXFdoc.Layers["SERVICE"].Color = AciColor.DarkGray;
            m_DXFdoc.Layers["SERVICE"].Linetype = LorveLia.Tables.Linetype.ByLayer;

            AddLayerIfNotPresent("DIMENSION");
            m_DXFdoc.Layers["DIMENSION"].Color = AciColor.Yellow;

            AddLayerIfNotPresent("AUXILIARY");
            m_DXFdoc.Layers["AUXILIARY"].Color = AciColor.FromCadIndex(10);
            m_DXFdoc.Layers["AUXILIARY"].Linetype = m_DXFdoc.Linetypes["ISO double-dash dot __ __ . __ __ . __ __ . __ _"];
            m_DXFdoc.Layers["AUXILIARY"].Transparency.Value = 50;

            AddLayerIfNotPresent("BENDING");
            m_DXFdoc.Layers["BENDING"].Color = AciColor.Green;
            m_DXFdoc.Layers["BENDING"].Linetype = LorveLia.Tables.Linetype.ByLayer;

            DimensionStyle dimStyle;

            // The DimNC style is a clone of ISO-25 that is renamed, made the drawing's current
            // DimStyle and added. It has oblique ticks, no decimal places for lengths and angles,
            // a text offset of 2 and extension-line settings of 0.5 and 2.
            if (ShowDimensions)
            {
                dimStyle = new DimensionStyle("DimNC");
                dimStyle = (DimensionStyle)m_DXFdoc.DimensionStyles["ISO-25"].Clone();

                m_DXFdoc.DrawingVariables.DimStyle = "DimNC";
                dimStyle.Name = "DimNC";
                dimStyle.DimArrow1 = DimensionArrowhead.Oblique;
                dimStyle.DimArrow2 = DimensionArrowhead.Oblique;
                dimStyle.LengthPrecision = 0;
                dimStyle.AngularPrecision = 0;
                dimStyle.TextOffset = 2;
                dimStyle.ExtLineExtend = 0.5;
                dimStyle.ExtLineOffset = 2;
                m_DXFdoc.DimensionStyles.Add(dimStyle);
            }

            // Second pass: blocks are handled in file order, so a B block must come before the BO,
            // KO and PU blocks that use its thickness or hole diameter. Keys without a case here,
            // such as SC, TO or SO, are collected but ignored.
            foreach (_nc1Block block in blocks)
            {
                string key = block.type;
                switch (key)
                {
                    case "ST":
                        {
                            List<string> datael = block.blockLines;
                            if (datael.Count < 3) return false;
                            else
                            {
                                // The ST block's last three lines are read from the end, so it
                                // needs at least three lines.
                                IYB = datael[datael.Count - 1].Trim();
                                Qty = datael[datael.Count - 2].Trim();
                                // IYB later goes to ViewPolyContour, and name and Qty end up in
                                // the drawing's custom properties.
                                name = datael[datael.Count - 3].Trim();
                            }
                        }
                        break;

                    case "B":
                        {
                            List<string> datael = block.blockLines;
                            if (datael.Count < 8) return false;
                            else
                            {
                                string[] coords = datael[0].Trim().Split(new char[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
                                DimX = nc1Double(coords[0]);
                                coords = datael[1].Trim().Split(new char[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
                                DimY = nc1Double(coords[0]);
                                coords = datael[4].Trim().Split(new char[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
                                Thickness = nc1Double(coords[0]);
                                coords = datael[6].Trim().Split(new char[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
                                nc1Double(coords[0]);
                                coords = datael[7].Trim().Split(new char[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
                                Hole = nc1Double(coords[0]);
                            }
                        }
                        break;

                    case "BO":
                        {
                            List<string> datael = block.blockLines;
                            // continue moves on to the next block, with the same effect that break
                            // would have here.
                            if (datael.Count == 0) continue;
                            else
                            {
                                for (int i = 0; i < datael.Count; i++)
                                {
                                    // Lines containing a lowercase t or m are skipped. Otherwise
                                    // tokens 1 to 3 are centre X, centre Y and diameter, and token
                                    // 0 is not used. For example "v 50 40 18" gives a circle at
                                    // (50, 40) with radius 9 on EMPTYAREAS.
                                    if (!datael[i].Contains('t') && !datael[i].Contains('m'))
                                    {
                                        string[] coords = datael[i].Trim().Split(new char[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
                                        AddCircle(new Vector3(nc1Double(coords[1]), nc1Double(coords[2]), 0), nc1Double(coords[3]) / 2, m_DXFdoc.CurrentColor.Index, "EMPTYAREAS");
                                        // The new circle is taken as the last entry of Circles, so
                                        // it must be the one AddCircle just added; it receives the
                                        // sheet thickness.
                                        if (m_DXFdoc.Circles.Count > 0)
                                        {
                                            Circle c = m_DXFdoc.Circles[m_DXFdoc.Circles.Count - 1];
                                            c.Thickness = Thickness;
                                            if (ShowDimensions)
                                            {
                                                // The diameter dimension is anchored at the circle's
                                                // rightmost point, centre X plus radius, at the
                                                // centre's height.
                                                AddDiametricDimension(c,new Vector3(c.Center.X+c.Radius,c.Center.Y,c.Center.Z), "", AciColor.ByLayer.Index, "DIMENSION");
                                            }
                                        }


                                    }
                                }
                            }
                        }
                        break;

                    // AK and IK share the same parsing and bulge computation and differ only in
                    // the target layer: AK contours go to FILLEDAREAS, IK contours to EMPTYAREAS.
                    case "AK":
                        {
                            List<Vector3> points = new List<Vector3>();
                            List<double> bulges = new List<double>();
                            List<string> datael = block.blockLines;

                            if (datael.Count > 0)
                            {
                                for (int i = 0; i < datael.Count; i++)
                                {
                                    string[] coords = datael[i].Trim().Split(new char[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    // A line needs at least three tokens and must not contain
                                    // lowercase t, m or w. When token 0 is not a number it is a
                                    // flag and the values move one place right, so "v 100 0 5" and
                                    // "100 0 5" both give x 100, y 0 and arc value 5. A flagged
                                    // line with only three tokens throws because coords[3] does
                                    // not exist.
                                    if (coords.Length > 2)
                                        if (!datael[i].Contains('t') && !datael[i].Contains('m') && !datael[i].Contains('w'))
                                        {
                                            double bulge = 0;
                                            double x = 0, y = 0, z = 0;

                                            if (!IsNumeric(coords[0]))
                                            {
                                                bulge = nc1Double(coords[3]);
                                                x = nc1Double(coords[1]);
                                                y = nc1Double(coords[2]);
                                                z = 0;
                                            }
                                            else
                                            {
                                                bulge = nc1Double(coords[2]);
                                                x = nc1Double(coords[0]);
                                                y = nc1Double(coords[1]);
                                                z = 0;
                                            }

                                            Vector3 p = new Vector3(x, y, z);
                                            // A point already in the list is skipped together with
                                            // its arc value, so bulges and points stay
                                            // index-aligned. A revisit anywhere in the list is
                                            // dropped, not only an immediate repeat.
                                            if (!points.Contains(p))
                                            {
                                                bulges.Add(bulge);
                                                points.Add(p);
                                            }

                                        }
                                }

                                if (points.Count > 0)
                                {
                                    if (points[0] == points[points.Count - 1]) points.Remove(points[points.Count - 1]);
                                    List<PolylineVertex> vertexes = new List<PolylineVertex>();
                                    // Each vertex's bulge describes the segment from it to the
                                    // next point. The last vertex pairs with point 0 because the
                                    // polyline is added as closed.
                                    for (int i = 0; i < points.Count; i++)
                                    {
                                        int i0 = i;
                                        int i1 = i + 1;
                                        if (i == points.Count - 1)
                                        {
                                            i0 = points.Count - 1;
                                            i1 = 0;
                                        }

                                        double b = 0;
                                        // The third value acts as a signed radius r: s = half
                                        // chord / r is clamped to [-1, 1], the included angle is
                                        // 2·asin(s) and the bulge is tan(angle / 4). For a chord
                                        // from (0,0) to (10,0), r = 5 gives s = 1, angle π and
                                        // bulge 1, a half circle. r = 10 gives s = 0.5, angle π/3
                                        // and bulge ≈ 0.268. A radius below half the chord is
                                        // clamped to a half circle, a negative r flips the arc's
                                        // side, and zero keeps the segment straight.
                                        if (bulges[i0] != 0)
                                        {
                                            double halfDist = Vector3.Distance(points[i0], points[i1]) / 2;
                                            double s = 0;
                                            if (bulges[i] != 0)
                                            {
                                                s = halfDist / bulges[i];
                                                if (s > 1) s = 1;
                                                if (s < -1) s = -1;
                                            }
                                            b = Math.Tan(2.0 * Math.Asin(s) / 4.0);
                                        }

                                        PolylineVertex newvertex = new PolylineVertex(points[i]);
                                        newvertex.Bulge = b;
                                        newvertex.StartWidth = 0;
                                        newvertex.EndWidth = 0;
                                        vertexes.Add(newvertex);
                                    }

                                    // The sheet thickness goes to the last entry of Polylines only
                                    // when AddPolyline returned an entity.
                                    if (AddPolyline(vertexes, true, m_DXFdoc.DrawingVariables.Polylinewidth, m_DXFdoc.CurrentColor.Index, "FILLEDAREAS") != null)
                                        m_DXFdoc.Polylines[m_DXFdoc.Polylines.Count - 1].Thickness = Thickness;
                                }

                            }

                        }
                        break;

                    case "IK":
                        {
                            List<Vector3> points = new List<Vector3>();
                            List<double> bulges = new List<double>();
                            List<string> datael = block.blockLines;

                            if (datael.Count > 0)
                            {
                                for (int i = 0; i < datael.Count; i++)
                                {
                                    string[] coords = datael[i].Trim().Split(new char[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (coords.Length > 2)
                                        if (!datael[i].Contains('t') && !datael[i].Contains('m') && !datael[i].Contains('w'))
                                        {
                                            double bulge = 0;
                                            double x = 0, y = 0, z = 0;

                                            if (!IsNumeric(coords[0]))
                                            {
                                                bulge = nc1Double(coords[3]);
                                                x = nc1Double(coords[1]);
                                                y = nc1Double(coords[2]);
                                                z = 0;
                                            }
                                            else
                                            {
                                                bulge = nc1Double(coords[2]);
                                                x = nc1Double(coords[0]);
                                                y = nc1Double(coords[1]);
                                                z = 0;
                                            }

                                            Vector3 p = new Vector3(x, y, z);
                                            if (!points.Contains(p))
                                            {
                                                bulges.Add(bulge);
                                                points.Add(p);
                                            }

                                        }
                                }

                            }

                            if (points.Count > 0)
                            {
                                if (points[0] == points[points.Count - 1]) points.Remove(points[points.Count - 1]);
                                List<PolylineVertex> vertexes = new List<PolylineVertex>();
                                for (int i = 0; i < points.Count; i++)
                                {
                                    int i0 = i;
                                    int i1 = i + 1;
                                    if (i == points.Count - 1)
                                    {
                                        i0 = points.Count - 1;
                                        i1 = 0;
                                    }

                                    double b = 0;
                                    if (bulges[i0] != 0)
                                    {
                                        double halfDist = Vector3.Distance(points[i0], points[i1]) / 2;
                                        double s = 0;
                                        if (bulges[i] != 0)
                                        {
                                            s = halfDist / bulges[i];
                                            if (s > 1) s = 1;
                                            if (s < -1) s = -1;
                                        }
                                        b = Math.Tan(2.0 * Math.Asin(s) / 4.0);
                                    }

                                    PolylineVertex newvertex = new PolylineVertex(points[i]);
                                    newvertex.Bulge = b;
                                    newvertex.StartWidth = 0;
                                    newvertex.EndWidth = 0;
                                    vertexes.Add(newvertex);
                                }

                                // IK contours land on EMPTYAREAS, which the filled-area step
                                // collects apart from FILLEDAREAS.
                                if (AddPolyline(vertexes, true, m_DXFdoc.DrawingVariables.Polylinewidth, m_DXFdoc.CurrentColor.Index, "EMPTYAREAS") != null)
                                    m_DXFdoc.Polylines[m_DXFdoc.Polylines.Count - 1].Thickness = Thickness;

                            }

                        }
                        break;

                    case "KA":
                        {
                            List<string> datael = block.blockLines;
                            if (datael.Count == 0) continue;
                            else
                            {
                                for (int i = 0; i < datael.Count; i++)
                                {
                                    // KA lines need at least four tokens X1 Y1 X2 Y2, and lines
                                    // with t, m or w are skipped. Each line is drawn on BENDING at
                                    // z = Thickness, so "0 150 1200 150" with thickness 8 runs
                                    // from (0,150,8) to (1200,150,8).
                                    string[] coords = datael[i].Trim().Split(new char[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (coords.Length > 3)
                                        if (!datael[i].Contains('t') && !datael[i].Contains('m') && !datael[i].Contains('w'))
                                        {
                                            double X1 = nc1Double(coords[0]);
                                            double Y1 = nc1Double(coords[1]);
                                            double X2 = nc1Double(coords[2]);
                                            double Y2 = nc1Double(coords[3]);
                                            AddLine(new Vector3(X1, Y1, Thickness), new Vector3(X2, Y2, Thickness), m_DXFdoc.CurrentColor.Index, "BENDING");
                                        }

                                }

                            }
                        }
                        break;

                    case "KO":
                        {
                            List<string> datael = block.blockLines;
                            if (datael.Count == 0) continue;
                            else
                            {
                                for (int i = 0; i < datael.Count; i++)
                                {
                                    string[] coords = datael[i].Trim().Split(new char[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    // KO lines need at least four tokens and skip any line with t,
                                    // m or w. A flag in token 0 moves X and Y to tokens 1 and 2,
                                    // and the remaining value is parsed without being used. Each
                                    // mark is a SERVICE circle at z = Thickness whose diameter is
                                    // the B block's Hole, so Hole 22 gives radius 11.
                                    if (coords.Length > 3)
                                        if (!datael[i].Contains('t') && !datael[i].Contains('m') && !datael[i].Contains('w'))
                                        {
                                            double x = 0;
                                            double y = 0;

                                            if ((!IsNumeric(coords[0])))
                                            {
                                                nc1Double(coords[3]);
                                                x = nc1Double(coords[1]);
                                                y = nc1Double(coords[2]);
                                            }
                                            else
                                            {
                                                nc1Double(coords[2]);
                                                x = nc1Double(coords[0]);
                                                y = nc1Double(coords[1]);
                                            }


                                            AddCircle(new Vector3(x, y, Thickness), Hole / 2, m_DXFdoc.CurrentColor.Index, "SERVICE");
                                        }

                                }

                            }
                        }
                        break;

                    // PU entries are handled exactly like KO: same token layout, same SERVICE
                    // circle with diameter Hole at the sheet thickness.
                    case "PU":
                        {
                            List<string> datael = block.blockLines;
                            if (datael.Count == 0) continue;
                            else
                            {
                                for (int i = 0; i < datael.Count; i++)
                                {
                                    string[] coords = datael[i].Trim().Split(new char[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (coords.Length > 3)
                                        if (!datael[i].Contains('t') && !datael[i].Contains('m') && !datael[i].Contains('w'))
                                        {
                                            double x = 0;
                                            double y = 0;

                                            if ((!IsNumeric(coords[0])))
                                            {
                                                nc1Double(coords[3]);
                                                x = nc1Double(coords[1]);
                                                y = nc1Double(coords[2]);
                                            }
                                            else
                                            {
                                                nc1Double(coords[2]);
                                                x = nc1Double(coords[0]);
                                                y = nc1Double(coords[1]);
                                            }
                                            AddCircle(new Vector3(x, y, Thickness), Hole / 2, m_DXFdoc.CurrentColor.Index,"SERVICE");
                                        }

                                }

                            }
                        }
                        break;
                }
            }


            // Without any AK block, the part outline is the DimX by DimY rectangle from the origin
            // on FILLEDAREAS. For example, 1200 by 300 gives corners (0,0), (1200,0), (1200,300)
            // and (0,300).
            if (!IKpiece)
            {
                List < PolylineVertex > polylinevertexes = new List<PolylineVertex>();
                PolylineVertex polylinevertex = new PolylineVertex(0, 0, 0);
                polylinevertexes.Add(polylinevertex);
                polylinevertex = new PolylineVertex(DimX,0,0);
                polylinevertexes.Add(polylinevertex);
                polylinevertex = new PolylineVertex(DimX, DimY, 0);
                polylinevertexes.Add(polylinevertex);
                polylinevertex = new PolylineVertex(0,DimY, 0);
                polylinevertexes.Add(polylinevertex);              
                AddPolyline(polylinevertexes, true, m_DXFdoc.DrawingVariables.Polylinewidth, m_DXFdoc.CurrentColor.Index, "FILLEDAREAS");
                m_DXFdoc.Polylines[m_DXFdoc.Polylines.Count - 1].Thickness = Thickness;

            }

            // ViewPolyContour is called only with ShowDimensions, receiving the last ST line (IYB)
            // and the thickness.
            if (ShowDimensions) ViewPolyContour(IYB, Thickness);
            if (ShowFilledArea)
            {
                List<EntityObject> EmptyareasPolylines = new List<EntityObject>();
                List<EntityObject> FilledareasPolylines = new List<EntityObject>();
                // Entities are grouped by exact layer name. BO circles also sit on EMPTYAREAS, so
                // they join the IK contours in the second list, while SERVICE, BENDING and
                // DIMENSION entities are left out.
                foreach (EntityObject entity in m_DXFdoc.Entities)
                {
                    switch (entity.Layer.Name)
                    {
                        case "FILLEDAREAS":
                            FilledareasPolylines.Add(entity);
                            break;
                        case "EMPTYAREAS":
                            EmptyareasPolylines.Add(entity);
                            break;
                    }
                }

                // The hatch is placed on SERVICE with the numeric arguments passed unchanged. When
                // one is created, the newest hatch is lifted to the sheet thickness and given
                // transparency 25.
                if (AddGradientHatch(HatchGradientPatternType.Cylinder, FilledareasPolylines,EmptyareasPolylines,140,180,30,true,"SERVICE") !=null)
                {
                    m_DXFdoc.Hatches[m_DXFdoc.Hatches.Count - 1].Elevation = Thickness;
                    m_DXFdoc.Hatches[m_DXFdoc.Hatches.Count - 1].Transparency = new Transparency(25);
                }
                   

                       
            }

            // MaterialGroup joins the ST name with the thickness at one decimal and at least one
            // integer digit. For example, name X and thickness 8 give "X - 8.0 mm", and 12.34
            // shows as 12.3. The decimal separator follows the current culture.
            m_DXFdoc.DrawingVariables.CustomProperties.Add("MaterialGroup", $"{name} - {Thickness.ToString("#####0.0")} mm");
            m_DXFdoc.DrawingVariables.CustomProperties.Add("Qty", Qty);

            // Refresh and ZoomCenter run last, after all entities, the hatch and the custom
            // properties are in place.
            Refresh();
            ZoomCenter();

                return true;
        }

        /// <summary>
        /// Returns false only for an empty file or a first trimmed line other than #~1; a malformed
        /// record throws out of the method instead. With ContoursToPolylines, the lines and arcs
        /// collected for a contour become one LwPolyline at #~KONT_END. With false, they are added
        /// as separate entities. Circles and texts are always added singly, and Precision is
        /// written to the drawing's LUprec before parsing.
        /// </summary>
        public bool ReadGEO(string GEOFileName, bool ContoursToPolylines = true, short Precision = 4)
        {
            var file = File.ReadLines(GEOFileName).ToArray();

            if (file.Length == 0) return false;
            if (file[0].Trim().ToUpper() != "#~1") return false;

            NewDrawing(Header.DxfVersion.AutoCad2018);
            // This suppresses the change event while entities are added. It is cleared again when
            // the method ends, also when a malformed record throws.
            Global.StopBeforeDrawingChangedEvent = true;
            try
            {
                DXF.DrawingVariables.LUprec = Precision;

                List<Vector3> vectors = new List<Vector3>();
                // Index 0 holds a placeholder at the origin, so the first P record is stored at
                // index 1, and the indexes in LIN, ARC, CIR and TXT records are looked up directly
                // in this list.
                vectors.Add(new Vector3(0, 0, 0));
                // contur collects the current contour's lines and arcs. It is replaced only at a
                // #~331 marker, not at #~KONT_END, so contours without a marker in between keep
                // accumulating.
                List<EntityObject> contur = new List<EntityObject>();
                // Open polylines made of more than one entity are kept here for the gap-bridging
                // step after the loop.
                List<LwPolyline> allpolylines = new List<LwPolyline>();
                for (int i = 0; i < file.Length; i++)
                {
                   string str = file[i].Trim();
                   // Record values sit at fixed offsets after the keyword line. For P, the third
                   // line holds x y z separated by single spaces and parsed with invariant
                   // culture, so "10.5 20 0" gives (10.5, 20, 0). A double space yields an empty
                   // token and a FormatException, and a keyword too close to the end of the array
                   // indexes past it.
                   if(str=="P")
                    {
                        string coordStr = file[i+2].Trim();
                        Vector3 point = new Vector3(double.Parse(coordStr.Split(' ')[0], CultureInfo.InvariantCulture), double.Parse(coordStr.Split(' ')[1], CultureInfo.InvariantCulture), double.Parse(coordStr.Split(' ')[2], CultureInfo.InvariantCulture));
                        vectors.Add(point);

                    }
                   if(str=="#~331") contur = new List<EntityObject>();
            
                    if (str=="LIN")
                    {
                        // The third line holds start and end point indexes. The segment always
                        // joins the contour and becomes a standalone Line only when
                        // ContoursToPolylines is false.
                        string coordStr = file[i+2].Trim();
                        int start = int.Parse(coordStr.Split(' ')[0], CultureInfo.InvariantCulture);
                        int end= int.Parse(coordStr.Split(' ')[1], CultureInfo.InvariantCulture);
                        contur.Add(new Line(vectors[start],vectors[end]));
                        if (ContoursToPolylines==false)
                        {
                            Line line = new Line { StartPoint = vectors[start], EndPoint = vectors[end]};
                            m_DXFdoc.AddEntity(line);
                        }
     
                    }

                    if (str== "ARC")
                    {
                        // The third line holds the centre, first point and second point indexes,
                        // and the fourth holds a flag. The radius is the distance from the centre
                        // to the first point, and Vector2.Angle results are in radians and
                        // converted with MathHelper.RadToDeg.
                        string coordStr = file[i + 2].Trim();
                        int C = int.Parse(coordStr.Split(' ')[0], CultureInfo.InvariantCulture);
                        int A= int.Parse(coordStr.Split(' ')[1], CultureInfo.InvariantCulture);
                        int B = int.Parse(coordStr.Split(' ')[2], CultureInfo.InvariantCulture);
                        int reg = int.Parse(file[i + 3].Trim());
                        double startAngle = Vector2.Angle(new Vector2(vectors[C].X, vectors[C].Y), new Vector2(vectors[A].X, vectors[A].Y));
                        double endAngle = Vector2.Angle(new Vector2(vectors[C].X, vectors[C].Y), new Vector2(vectors[B].X, vectors[B].Y));

                        // For a flag other than 1, start and end are swapped so the arc runs from
                        // the second point to the first; with 1 it runs from the first point to
                        // the second. The same order is used for the standalone Arc and for the
                        // contour arc.
                        if(reg != 1)
                        {
                            if(ContoursToPolylines==false)
                            {
                                double start = Vector2.Angle(new Vector2(vectors[C].X, vectors[C].Y), new Vector2(vectors[B].X, vectors[B].Y))*MathHelper.RadToDeg;
                                double end = Vector2.Angle(new Vector2(vectors[C].X, vectors[C].Y), new Vector2(vectors[A].X, vectors[A].Y)) * MathHelper.RadToDeg;
                                // The standalone arc's Handle is Global.handleValue written in
                                // hexadecimal.
                                Arc arc = new Arc { Handle = Global.handleValue.ToString("X"), Center = vectors[C], Radius = Vector3.Distance(vectors[C], vectors[A]), StartAngle = start, EndAngle = end };
                                m_DXFdoc.AddEntity(arc);
                            }

                            startAngle = Vector2.Angle(new Vector2(vectors[C].X, vectors[C].Y), new Vector2(vectors[B].X, vectors[B].Y));
                            endAngle = Vector2.Angle(new Vector2(vectors[C].X, vectors[C].Y), new Vector2(vectors[A].X, vectors[A].Y));

                        }
                        else
                        {
                            if (ContoursToPolylines == false)
                            {
                                    double start = Vector2.Angle(new Vector2(vectors[C].X, vectors[C].Y), new Vector2(vectors[A].X, vectors[A].Y)) * MathHelper.RadToDeg;
                                    double end = Vector2.Angle(new Vector2(vectors[C].X, vectors[C].Y), new Vector2(vectors[B].X, vectors[B].Y)) * MathHelper.RadToDeg;
                                Arc arc = new Arc { Handle = Global.handleValue.ToString("X"), Center = vectors[C], Radius = Vector3.Distance(vectors[C], vectors[A]), StartAngle = start, EndAngle = end };
                                m_DXFdoc.AddEntity(arc);
                            }
                        }

                        contur.Add(new Arc(vectors[C],Vector3.Distance(vectors[C],vectors[A]), startAngle*MathHelper.RadToDeg, endAngle * MathHelper.RadToDeg));

                    }

                    // The centre index comes from the third line and the radius from the fourth.
                    // Circles never join a contour, so ContoursToPolylines does not affect them.
                    if (str == "CIR")
                    {
                        int center = int.Parse(file[i + 2].Trim().Split(' ')[0], CultureInfo.InvariantCulture);
                        double radius= double.Parse(file[i + 3].Trim(), CultureInfo.InvariantCulture);
                    
                        Circle circle = new Circle { Center=vectors[center], Radius = radius};
                        m_DXFdoc.AddEntity(circle);

                    }

                    // The anchor index comes from the third line, the height from the first token
                    // of the fourth and the rotation from the second token of the fifth. The text
                    // itself is the seventh line, and position and alignment point are both set to
                    // the anchor.
                    if (str == "TXT")
                    {
                        int center = int.Parse(file[i + 2].Trim().Split(' ')[0], CultureInfo.InvariantCulture);
                        double height = double.Parse(file[i + 3].Trim().Split(' ')[0], CultureInfo.InvariantCulture);
                        double rotation = double.Parse(file[i + 4].Trim().Split(' ')[1], CultureInfo.InvariantCulture);
                        string txt = file[i + 6].Trim();
                        Text text= new Text { Value=txt,Position=vectors[center],AlignmentPoint=vectors[center],Height=height,Rotation=rotation};
                        m_DXFdoc.AddEntity(text);
                    }

                    if (str == "#~KONT_END")
                    {
                        // The collected lines and arcs are merged into one LwPolyline. An open
                        // result whose first and last vertices lie closer than a thousandth of its
                        // extents' diagonal is closed; a 300 by 400 contour has diagonal 500 and
                        // tolerance 0.5. Otherwise an open polyline from more than one entity is
                        // kept for bridging, and the polyline is added either way.
                        if(contur.Count>0)
                        {
                            if (ContoursToPolylines == true)
                            {
                                LwPolyline polyline = new LwPolyline(contur, true, 18);
                                Vector3 min = new Vector3();
                                Vector3 max = new Vector3();
                                MathHelper.EntitiesExtensions(new List<EntityObject>() { polyline },out min,out max);
                                double maxDist= Vector3.Distance(min, max);
                                if(polyline.IsClosed==false)
                                {
                                    if (Vector2.Distance(polyline.Vertexes[0].ToVector2(), polyline.Vertexes[polyline.Vertexes.Count-1].ToVector2()) < maxDist/1000.0)
                                        polyline.IsClosed = true;
                                    else
                                        if (contur.Count > 1)
                                            allpolylines.Add(polyline);
                                }
                                m_DXFdoc.AddEntity(polyline);
                            }
                        }
                    }


                }

                // NotConnectedPoints returns the open ends of the kept polylines. Each point i is
                // paired greedily with its nearest later point, and a Line is drawn only when
                // neither point is used yet. With ends P0..P3, if P0's nearest later point is P2,
                // the line P0–P2 is drawn and both are marked; if P1's nearest later point is then
                // P2, P1 gets no line. For the last point the inner loop is empty, so id1 and id2
                // keep the already marked previous pair.
                List<Vector2> noconnectedLines = MathHelper.NotConnectedPoints(allpolylines);

                if(noconnectedLines.Count>0)
                {
                    List<int> conected = new List<int>();
                    int id1 = -1;
                    int id2 = -1;
                    for (int i = 0; i < noconnectedLines.Count; i++)
                    {
                        double minDist = 1E20;
                        for (int j = i+1; j < noconnectedLines.Count; j++)
                        {
                            double dist= Vector2.Distance(noconnectedLines[i], noconnectedLines[j]);
                            if(dist< minDist)
                            {
                                id1 = i;
                                id2 = j;
                                minDist = dist;
                            }
                        }

                        if(conected.Contains(id1)==false && conected.Contains(id2)==false)
                        {
                            Line line = new Line { StartPoint = noconnectedLines[id1].ToVector3(), EndPoint = noconnectedLines[id2].ToVector3()};
                            m_DXFdoc.AddEntity(line);

                            conected.Add(id1);
                            conected.Add(id2);
                        }
                    }
                }

                return true;
            }
            finally
            {
                Global.StopBeforeDrawingChangedEvent = false;
            }
        }

        /// <summary>
        /// NumberStyles.Any with invariant formatting accepts signs, thousands separators and
        /// exponents, so "1,000" counts as numeric while a flag token such as "v" does not. The
        /// callers use this to decide whether token 0 is a flag.
        /// </summary>
        private bool IsNumeric(object Expression)
    {
            double retNum;
            bool isNum = double.TryParse(Convert.ToString(Expression), System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo, out retNum);
            return isNum;
        }

        /// <summary>
        /// Every lowercase t, s, o, u, m, v and w is removed wherever it appears, and the rest is
        /// parsed with invariant culture. For example, "25.5u" gives 25.5, and a bare "s" becomes
        /// empty and gives 0. Any other leftover character that is not part of a number makes
        /// double.Parse throw a FormatException.
        /// </summary>
        private double nc1Double(string value)
        {
           string str= value.Replace("t", "").Replace("s", "").Replace("o", "").Replace("u", "").Replace("m", "").Replace("v", "").Replace("w", "");
            if (str == "") return 0;
            else return double.Parse(str, CultureInfo.InvariantCulture);
        }


        /// <summary>
        /// Existing names are trimmed and upper-cased before comparing, but layername is not, so
        /// callers must pass upper-case names, as every call here does. A missing layer is created
        /// with color index 7.
        /// </summary>
        private void AddLayerIfNotPresent (string layername)
        {
            bool IsLayerPresent=false;
            foreach (var l in m_DXFdoc.Layers)
            {
                if (l.Name.Trim().ToUpper() == layername) IsLayerPresent = true;
            }

            if (IsLayerPresent == false) AddLayer(layername, 7);

        }

    }
}
