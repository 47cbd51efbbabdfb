/*
 * Rebuilds a drawing from a DXF text file, and draws point markers straight onto the control's
 * graphics surface. RecoverDXFFile checks the file and starts a new drawing. It then walks the
 * file as pairs of lines, a group code followed by its value: first the TABLES section to add
 * layers, then the ENTITIES section. There each entity's groups are gathered into locals and lists
 * and passed to an Add method for its type once the next code 0 record begins. Both scans share
 * one cursor and step back after each record, so the pair that ended one record is read again as
 * the start of the next. ClearDrawnElements empties the stored overlay collections, and DrawPoint
 * renders one marker in the shape chosen by the document's PdMode, optionally storing it in
 * DrawPoints.
 */
using LorveLia.Collections;
using LorveLia.Entities;
using LorveLia.Header;
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace LorveLia
{
    public partial class LorveLiaControl
    {
        #region public methods

        /// <summary>
        /// Analyzes the document and rebuilds a drawing after reading the file
        /// </summary>
        public bool RecoverDXFFile(string DXFFileName = "", bool DisplayAfterRead = true)
        {

            // An empty argument keeps the name already held in m_FileName, so a call with no
            // arguments reads the current file again.
            if (DXFFileName != "")
            {
                m_FileName = DXFFileName;
            }
            // A null name fails at once; an empty name skips everything below and reaches the
            // final return false, so only a non-empty name is ever read.
            if (m_FileName == null)
            {
                return false;
            }
            else if (m_FileName != "")
            {


                FileInfo fileInfo = new FileInfo(m_FileName);
                if (!fileInfo.Exists)
                {
                    // A missing file is reported through the document's OnError with code 10 and
                    // the full path, before NewDrawing is called, so the current drawing is left
                    // as it was.
                    myDXF.OnError(new ErrorEventArgs(10,
                        string.Format("File {0} not found.", fileInfo.FullName)));
                    return false;
                }
                // Only the first line is checked: after trimming it must be "0" or "999", the
                // comment group, so an empty file is not valid. If the file cannot be read, the
                // check is skipped and recovery continues.
                try
                {
                    string line = File.ReadLines(m_FileName).FirstOrDefault()?.Trim();
                    if (!((line == "0") || (line == "999")))
                    {
                        myDXF.OnError(new ErrorEventArgs(21, "File not valid"));
                        return false;
                    }
                }
                catch
                {
                }

                // The path is saved around NewDrawing and restored after it, so m_FileName names
                // the file being read whatever NewDrawing stores there.
                string path = m_FileName;
                NewDrawing(DxfVersion.AutoCad2018);
                m_FileName = path;

                // The whole file is read into memory a second time. Errors raised here are not
                // caught and leave the method as exceptions, unlike errors in the first-line check
                // above.
                string[] fileLines = File.ReadAllLines(m_FileName);
                int vertex = 0;
                // Array.IndexOf matches whole untrimmed lines, so a section name with surrounding
                // spaces is not found. EndLTYPEClass is the first ENDSEC after TABLES, or -1 when
                // either line is missing.
                int LTYPE = Array.IndexOf(fileLines, "TABLES");
                int EndLTYPEClass = LTYPE == -1 ? -1 : Array.IndexOf(fileLines, "ENDSEC", LTYPE);

                // Starting one line after the section name puts vertex on a group-code line,
                // because the name is itself the value of a group 2 pair; every later step is by
                // two to keep code and value lines apart.
                vertex = LTYPE + 1;
                // Only LTYPE and LAYER records are stepped into. LTYPE records are read through
                // but create nothing, while LAYER records add a layer.
                List<string> tableEntries = new List<string>() { "LTYPE", "LAYER" };

                string tableEntry = "";
                string name = "";
                // colorNumber starts at 7 and, like name, is not reset between records, so a LAYER
                // without group 62 takes the color of the record read before it.
                short colorNumber = 7;
                int FlagLW = 0;
                do
                {
                    // Each pass reads one code/value pair; both lines are trimmed because group
                    // codes may be written with leading spaces.
                    string _Value = fileLines[vertex].Trim();
                    string _line = fileLines[vertex + 1].Trim();

                    if (_Value == "0")
                    {
                        if (tableEntries.Contains(_line))
                        {
                            tableEntry = _line;
                            vertex += 2;
                            // Reads the record's pairs until the next code 0 pair whose value is
                            // not VERTEX, keeping only the name, color and flags.
                            do
                            {
                                _Value = fileLines[vertex].Trim();
                                _line = fileLines[vertex + 1].Trim();

                                switch (_Value)
                                {
                                    case "2":
                                        name = _line;
                                        break;
                                    case "62":
                                        // short.Parse and int.Parse use the current culture and
                                        // throw on text that is not an integer in range; nothing
                                        // here catches that, so one bad group ends the whole
                                        // recovery.
                                        colorNumber = short.Parse(_line);
                                        break;
                                    case "70":
                                        FlagLW = int.Parse(_line);
                                        break;
                                }
                                vertex += 2;
                            } while (!((_Value == "0") && _line != "VERTEX"));
                            vertex -= 4;

                            if (tableEntry == "LAYER")
                            {
                                // IsLayerPresent stops a layer name that appears twice from being
                                // added twice; the first occurrence and its color are kept.
                                if (!IsLayerPresent(name)) AddLayer(name, colorNumber);
                            }
                        }
                    }
                    vertex += 2;
                } while (vertex < EndLTYPEClass);

                LTYPE = Array.IndexOf(fileLines, "ENTITIES");
                EndLTYPEClass = LTYPE == -1 ? -1 : Array.IndexOf(fileLines, "ENDSEC", LTYPE);

                // When no ENDSEC follows ENTITIES, a final 0/ENDSEC pair is appended. The last
                // entity's inner loop then meets a code 0 pair, and the outer bound points at the
                // appended ENDSEC value line.
                if (EndLTYPEClass == -1)
                {
                    fileLines = fileLines.Append("0").ToArray();
                    fileLines = fileLines.Append("ENDSEC").ToArray();
                    EndLTYPEClass = fileLines.Length - 1;
                }


                // Línea
                double startX = 0.0;
                double startY = 0.0;
                double startZ = 0.0;
                double endX = 0.0;
                double endY = 0.0;
                double endZ = 0.0;

                // Face 3D
                double vertex3X = 0.0;
                double vertex3Y = 0.0;
                double vertex3Z = 0.0;
                double vertex4X = 0.0;
                double vertex4Y = 0.0;
                double vertex4Z = 0.0;

                // radio_circle holds group 40: a radius for CIRCLE and ARC, the height passed to
                // AddText for TEXT, and the minor-to-major axis ratio for ELLIPSE.
                double radio_circle = 0.0;
                double hStartAngle = 0.0;
                double hEndAngle = 0.0;
                // Group 42 fills bulge, endParameter and listB at once, serving as a vertex bulge
                // for polylines and as the end parameter for ELLIPSE.
                double bulge = 0.0;
                double startParameter = 0.0;
                double endParameter = 0.0;
                string layerName = "0";
                string textValue = "";
                string styleName = "STANDARD";
                string tipoEntity = "";

                // Groups 72 and 73 of a TEXT entity, combined later by Global.ObtainAlignment.
                short itemTXTGEN = 0;
                short itemPSIZFLAG = 0;

                double nX = 0.0;
                double nY = 0.0;
                double nZ = 0.0;

                // 256, the DXF BYLAYER color number, is used when an entity has no group 62.
                short colorN = 256;

                // Per-vertex lists: each group 10, 20 and 30 appends one coordinate, and listB is
                // kept to one bulge per X entry by padding with zeros.
                List<double> listX = new List<double>();
                List<double> listY = new List<double>();
                List<double> listZ = new List<double>();
                List<double> listB = new List<double>();

                bool FlagArc = false;

                vertex = LTYPE + 1;
                // Only these names start an entity; pairs of any other record are passed over one
                // at a time by the outer loop. HATCH is read through but creates nothing.
                List<string> entityTypes = new List<string>()
                {
                    "HATCH",
                    "3DFACE",
                    "LINE",
                    "ARC",
                    "POLYLINE",
                    "LWPOLYLINE",
                    "CIRCLE",
                    "ELLIPSE",
                    "TEXT",
                    "ELLIPSE",
                };
                // The outer loop visits pairs from the ENTITIES line up to the end bound, acting
                // only on code 0 pairs whose value is a handled type.
                do
                {
                    string _Value = fileLines[vertex].Trim();
                    string _line = fileLines[vertex + 1].Trim();

                    if (_Value == "0")
                    {
                        if (entityTypes.Contains(_line))
                        {
                            tipoEntity = _line;
                            vertex += 2;

                            // Per-entity values start fresh here. FlagLW and nX, nY, nZ are not
                            // reset, so an entity without groups 70 or 210 to 230 takes the last
                            // value read. FlagLW may still hold the value from the table scan.
                            listX = new List<double>();
                            listY = new List<double>();
                            listZ = new List<double>();
                            listB = new List<double>();
                            // isFirstItem keeps the first group 10 from padding listB; isVertex
                            // becomes true once a VERTEX marker inside a POLYLINE has been passed.
                            bool isFirstItem = true;
                            bool isVertex = false;

                            // Línea
                            startX = 0.0;
                            startY = 0.0;
                            startZ = 0.0;
                            endX = 0.0;
                            endY = 0.0;
                            endZ = 0.0;

                            // Face 3D
                            vertex3X = 0.0;
                            vertex3Y = 0.0;
                            vertex3Z = 0.0;
                            vertex4X = 0.0;
                            vertex4Y = 0.0;
                            vertex4Z = 0.0;

                            radio_circle = 0.0;
                            hStartAngle = 0.0;
                            hEndAngle = 0.0;
                            bulge = 0.0;
                            layerName = "0";
                            colorN = 256;
                            textValue = "";
                            styleName = "STANDARD";
                            startParameter = 0.0;
                            endParameter = 0.0;

                            itemTXTGEN = 0;
                            itemPSIZFLAG = 0;

                            // Gathers the entity's groups until a code 0 pair that is not VERTEX.
                            // For a POLYLINE this runs through all its VERTEX records, so their
                            // points land in the same lists.
                            do
                            {
                                _Value = fileLines[vertex].Trim();
                                _line = fileLines[vertex + 1].Trim();

                                switch (_Value)
                                {
                                    case "1":
                                        textValue = _line;
                                        break;

                                    case "7":
                                        styleName = _line;
                                        break;

                                    case "8":
                                        layerName = _line;
                                        break;

                                    case "10":
                                        // A new group 10 means the previous vertex is complete; if
                                        // it had no group 42, a zero bulge is added for it. For an
                                        // LWPOLYLINE with 10, 20, 42=0.5, 10, 20, 10, 20, listB is
                                        // [0.5] at the second 10, [0.5, 0] at the third, and the
                                        // last zero is added after the loop.
                                        if (!isFirstItem && listB.Count < listX.Count)
                                        {
                                            listB.Add(0.0);
                                        }
                                        // Reals are parsed with the invariant culture, so a period
                                        // is the decimal separator whatever the machine's locale.
                                        // A malformed number throws and ends the recovery.
                                        startX = double.Parse(_line, CultureInfo.InvariantCulture);
                                        listX.Add(startX);
                                        isFirstItem = false;
                                        break;

                                    case "11":
                                        // Group 11 is the second point: the LINE end, the TEXT
                                        // alignment point, the 3DFACE second corner, or the
                                        // ELLIPSE major axis endpoint relative to the center.
                                        endX = double.Parse(_line, CultureInfo.InvariantCulture);
                                        break;

                                    case "12":
                                        vertex3X = double.Parse(_line, CultureInfo.InvariantCulture);
                                        break;

                                    case "13":
                                        vertex4X = double.Parse(_line, CultureInfo.InvariantCulture);
                                        break;

                                    case "20":
                                        startY = double.Parse(_line, CultureInfo.InvariantCulture);
                                        // listY and listZ stay aligned with listX only if each
                                        // vertex gives its own group 20 and group 30; they are not
                                        // padded.
                                        listY.Add(startY);
                                        break;

                                    case "21":
                                        endY = double.Parse(_line, CultureInfo.InvariantCulture);
                                        break;

                                    case "22":
                                        vertex3Y = double.Parse(_line, CultureInfo.InvariantCulture);
                                        break;

                                    case "23":
                                        vertex4Y = double.Parse(_line, CultureInfo.InvariantCulture);
                                        break;

                                    case "30":
                                        startZ = double.Parse(_line, CultureInfo.InvariantCulture);
                                        listZ.Add(startZ);
                                        break;

                                    case "31":
                                        endZ = double.Parse(_line, CultureInfo.InvariantCulture);
                                        break;

                                    case "32":
                                        vertex3Z = double.Parse(_line, CultureInfo.InvariantCulture);
                                        break;

                                    case "33":
                                        vertex4Z = double.Parse(_line, CultureInfo.InvariantCulture);
                                        break;

                                    case "40":
                                        radio_circle = double.Parse(_line, CultureInfo.InvariantCulture);
                                        break;

                                    case "41":
                                        startParameter = double.Parse(_line, CultureInfo.InvariantCulture);
                                        break;

                                    case "42":
                                        bulge = double.Parse(_line, CultureInfo.InvariantCulture);
                                        endParameter = bulge;
                                        listB.Add(bulge);
                                        break;

                                    case "50":
                                        hStartAngle = double.Parse(_line, CultureInfo.InvariantCulture);
                                        break;

                                    case "51":
                                        hEndAngle = double.Parse(_line, CultureInfo.InvariantCulture);
                                        break;

                                    case "62":
                                        colorN = short.Parse(_line);
                                        break;

                                    // A VERTEX record's own group 70 flags leave the
                                    // POLYLINE's flag alone.
                                    case "0":
                                        isVertex = true;
                                        break;

                                    case "70":
                                        // FlagLW therefore holds the header's group 70, which is
                                        // where the closed bit is read from below.
                                        if (!isVertex) FlagLW = int.Parse(_line);
                                        break;

                                    case "72":
                                        itemTXTGEN = short.Parse(_line);
                                        break;

                                    case "73":
                                        itemPSIZFLAG = short.Parse(_line);
                                        break;

                                    case "210":
                                        nX = double.Parse(_line, CultureInfo.InvariantCulture);
                                        break;

                                    case "220":
                                        nY = double.Parse(_line, CultureInfo.InvariantCulture);
                                        break;

                                    case "230":
                                        nZ = double.Parse(_line, CultureInfo.InvariantCulture);
                                        break;
                                }
                                vertex += 2;
                                // Once fewer than two lines remain, _Value is forced to "0" so the
                                // loop can end at the file's last pair instead of reading past the
                                // array.
                                if (vertex > fileLines.Length - 2)
                                {
                                    _Value = "0";
                                }

                            } while (!((_Value == "0") && _line != "VERTEX"));
                            // Same step back as in the table scan, so the outer loop sees the code
                            // 0 pair that ended this entity as the start of the next one.
                            vertex -= 4;

                            LorveLia.Entities.EntityObject elemento = null;
                            switch (tipoEntity)
                            {
                                case "TEXT":
                                    // Group 10 is the insertion point, 11 the alignment point,
                                    // radio_circle the height from group 40 and hStartAngle the
                                    // rotation from group 50.
                                    var alignmentT = Global.ObtainAlignment(itemTXTGEN, itemPSIZFLAG);
                                    elemento = AddText(textValue, new Vector3(startX, startY, startZ),
                                        new Vector3(endX, endY, endZ), radio_circle, hStartAngle,
                                        alignmentT, styleName, colorN, layerName, "");
                                    break;

                                case "3DFACE":
                                    // Corners come from groups 10 to 13; a corner the file leaves
                                    // out stays at the origin because all were zeroed for this
                                    // entity.
                                    elemento = AddFace3D(new Vector3(startX, startY, startZ), new Vector3(endX, endY, endZ),
                                        new Vector3(vertex3X, vertex3Y, vertex3Z), new Vector3(vertex4X, vertex4Y, vertex4Z), colorN, layerName, "");
                                    break;

                                case "LINE":
                                    elemento = AddLine(new Vector3(startX, startY, startZ), new Vector3(endX, endY, endZ), colorN, layerName, "");
                                    break;

                                case "ARC":
                                    // Center from group 10, radius from 40, and start and end
                                    // angles from 50 and 51, passed as read.
                                    elemento = AddArc(new Vector3(startX, startY, startZ), radio_circle, hStartAngle, hEndAngle, colorN, layerName, "");
                                    break;

                                case "POLYLINE":
                                    // Pads the last vertex's bulge when it had no group 42, so
                                    // listB[j] exists for every j below.
                                    if (listB.Count < listX.Count)
                                    {
                                        listB.Add(0.0);
                                    }
                                    List<PolylineVertex> polylineVertices = new List<PolylineVertex>();

                                    // Entry 0 is dropped: in a POLYLINE it comes from the header's
                                    // own point, and the VERTEX records follow. For a header plus
                                    // three vertices listX has four entries and j runs from 1 to
                                    // 3.
                                    for (int j = 1; j < listX.Count; j++)
                                    {
                                        PolylineVertex plv = new PolylineVertex();

                                        // If any vertex lacks a Z, every vertex is placed at Z 0.
                                        // listY is indexed directly, so it needs at least as many
                                        // entries as listX.
                                        if (listZ.Count != listX.Count)
                                        {
                                            plv = new PolylineVertex(listX[j], listY[j], 0.0);
                                        }
                                        else
                                        {
                                            plv = new PolylineVertex(listX[j], listY[j], listZ[j]);
                                        }

                                        plv.Bulge = listB[j];
                                        polylineVertices.Add(plv);
                                    }

                                    FlagArc = false;
                                    // The closed flag is bit 1 of group 70.
                                    if ((FlagLW & 1) == 1)
                                    {
                                        FlagArc = true;
                                    }

                                    elemento = AddPolyline(polylineVertices, FlagArc, 0, colorN, layerName, "");

                                    break;

                                case "LWPOLYLINE":

                                    if (listB.Count < listX.Count)
                                    {
                                        listB.Add(0.0);
                                    }

                                    List<LwPolylineVertex> lwpolylineVertices = new List<LwPolylineVertex>();

                                    // Unlike POLYLINE, every entry is a vertex here and none is
                                    // skipped; each gets X, Y and its bulge, and any Z values read
                                    // are not used.
                                    for (int j = 0; j < listX.Count; j++)
                                    {
                                        LwPolylineVertex lwpl = new LwPolylineVertex(listX[j], listY[j], listB[j]);
                                        lwpolylineVertices.Add(lwpl);
                                    }

                                    FlagArc = false;
                                    // The same closed bit as for POLYLINE; FlagLW 129 has it set,
                                    // while 128 does not.
                                    if ((FlagLW & 1) == 1)
                                    {
                                        FlagArc = true;
                                    }

                                    elemento = AddLightWeightPolyline(lwpolylineVertices, FlagArc, 0, colorN, layerName, "");

                                    break;

                                case "CIRCLE":
                                    elemento = AddCircle(new Vector3(startX, startY, startZ), radio_circle, colorN, layerName, "");
                                    break;

                                case "ELLIPSE":
                                    // Groups 11 and 21 give the major axis endpoint relative to
                                    // the center; its Z from group 31 is not used.
                                    Vector2 vectorMajor = new Vector2(endX, endY);
                                    // The result of Vector2.Angle is turned from radians to
                                    // degrees by the factor 180 / π.
                                    double rotelip = Vector2.Angle(new Vector2(vectorMajor.X, vectorMajor.Y)) * 180 / Math.PI;

                                    // majAxis is twice the vector's Modulus and minAxis is majAxis
                                    // times the group 40 ratio; a Modulus of 5 and a ratio of 0.5
                                    // give 10 and 5.
                                    double majAxis = 2 * vectorMajor.Modulus();
                                    double minAxis = majAxis * radio_circle;

                                    // startParameter and endParameter come from groups 41 and 42
                                    // and are passed without conversion.
                                    elemento = AddEllipse(new Vector3(startX, startY, startZ), majAxis, minAxis,
                                        rotelip, startParameter, endParameter, colorN, layerName, "");
                                    break;
                                case "HATCH":
                                    break;
                                default:
                                    break;
                            }
                            // Only entities created above receive the normal; until some entity
                            // supplies groups 210 to 230, the value set is (0, 0, 0).
                            if (elemento != null) elemento.Normal = new Vector3(nX, nY, nZ);
                        }
                    }

                    // Advances to the next pair; after an entity this lands on the code 0 pair
                    // that ended it.
                    vertex += 2;
                } while (vertex < EndLTYPEClass);

                // dontDisplayAfterRead records the caller's choice. Refresh and ZoomCenter run
                // only when display was requested, after every entity has been added.
                dontDisplayAfterRead = !DisplayAfterRead;
                if (DisplayAfterRead)
                {
                    Refresh();
                    ZoomCenter();
                }

                // A document with no Groups collection gets a new one tied to it, so later group
                // access does not meet null.
                if (m_DXFdoc.Groups == null)
                {
                    m_DXFdoc.Groups = new Groups(m_DXFdoc, null);
                }

                // Success is reported through the control's own OnError with code 0, while the
                // failures above go through myDXF.OnError.
                OnError(new ErrorEventArgs(0, "Ok"));
                // Cleared last, after every Add call, so the freshly read drawing counts as
                // unmodified.
                m_DXFdoc.Modified = false;
                return true;
            }

            return false;
        }
        /// <summary>
        /// Clear display sets
        /// </summary>
        public void ClearDrawnElements(DrawElementsType drawElementsType = DrawElementsType.All)
        {
            // All empties every stored collection and each other value empties only its own; a
            // value with no case leaves everything as it is. The document's entities are not
            // touched.
            switch (drawElementsType)
            {
                case DrawElementsType.All:
                    DrawPoints.Clear();
                    DrawLines.Clear();
                    DrawCircles.Clear();
                    DrawArcs.Clear();
                    DrawPolygons.Clear();
                    DrawTexts.Clear();
                    DrawImages.Clear();
                    break;

                case DrawElementsType.Points:
                    DrawPoints.Clear();
                    break;

                case DrawElementsType.Lines:
                    DrawLines.Clear();
                    break;

                case DrawElementsType.Circles:
                    DrawCircles.Clear();
                    break;

                case DrawElementsType.Arcs:
                    DrawArcs.Clear();
                    break;

                case DrawElementsType.Polygons:
                    DrawPolygons.Clear();
                    break;

                case DrawElementsType.Texts:
                    DrawTexts.Clear();
                    break;

                case DrawElementsType.Images:
                    DrawImages.Clear();
                    break;
            }
        }
        /// <summary>
        /// Draw a point
        /// </summary>
        public void DrawPoint(Pen Pen, Vector2 Position, bool Store = false)
        {
            // With no graphics object yet, a new drawing is started before anything is drawn.
            if (ctlGraphics == null)
            {
                NewDrawing(DxfVersion.AutoCad2018);
            }

            _Point p = new _Point()
            {
                Position = Position.ToPointF(),
                Pen = Pen,
                Shape = DXF.DrawingVariables.PdMode
            };
            // Storing happens before the Empty check, so a point is kept in DrawPoints even when
            // the current mode draws nothing.
            if (Store) DrawPoints.Add(p);

            // The brush takes the pen's color and fills the dot in the dot variants.
            SolidBrush Brush = new SolidBrush(Pen.Color);
            if (m_DXFdoc.DrawingVariables.PdMode == PointShape.Empty)
            {
                return;
            }
            Vector3 position = Position.ToVector3();
            // myPen is a control field, so it keeps this pen after the call returns.
            myPen = Pen;

            switch (m_DXFdoc.DrawingVariables.PdMode)
            {
                case PointShape.Dot:
                    // The dot is a psize by psize square whose corner is at the position, so it
                    // extends toward larger X and Y rather than being centred.
                    ctlGraphics.FillRectangle(Brush, (float)position.X, (float)position.Y, psize, psize);
                    break;

                case PointShape.Cross:
                    // The diagonals run from -pointsize/2 to +pointsize/2 on each axis. With
                    // pointsize 4 at (10, 10), the lines go from (8, 8) to (12, 12) and from (8,
                    // 12) to (12, 8).
                    Vector3 p1 = new Vector3(position.X - pointsize / 2, position.Y - pointsize / 2, position.Z);
                    Vector3 p2 = new Vector3(position.X + pointsize / 2, position.Y + pointsize / 2, position.Z);
                    Vector3 p3 = new Vector3(position.X - pointsize / 2, position.Y + pointsize / 2, position.Z);
                    Vector3 p4 = new Vector3(position.X + pointsize / 2, position.Y - pointsize / 2, position.Z);
                    ctlGraphics.DrawLine(myPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
                    ctlGraphics.DrawLine(myPen, (float)p3.X, (float)p3.Y, (float)p4.X, (float)p4.Y);
                    break;

                case PointShape.Plus:
                    // The plus reaches a full pointsize each way, so it is twice as wide as the
                    // cross.
                    p1 = new Vector3(position.X, position.Y - pointsize, position.Z);
                    p2 = new Vector3(position.X, position.Y + pointsize, position.Z);
                    ctlGraphics.DrawLine(myPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
                    p1 = new Vector3(position.X - pointsize, position.Y, position.Z);
                    p2 = new Vector3(position.X + pointsize, position.Y, position.Z);
                    ctlGraphics.DrawLine(myPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
                    break;

                case PointShape.Line:
                    // A single segment from the position along +Y for half of pointsize.
                    p1 = position;
                    p2 = new Vector3(position.X, position.Y + pointsize / 2, position.Z);
                    ctlGraphics.DrawLine(myPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
                    break;

                case PointShape.CircleDot:
                case PointShape.CircleEmpty:
                case PointShape.CirclePlus:
                case PointShape.CircleCross:
                case PointShape.CircleLine:
                    // Eight points on a circle of radius pointsize are joined by DrawClosedCurve,
                    // a smooth closed spline through them. The step 360 / 8 = 45 is integer
                    // division, so a point count that does not divide 360 would truncate the step.
                    // Point 2, at 90 degrees, lies one radius along +Y.
                    PointF[] Points = new PointF[8];
                    double Angle = 360 / Points.Length;
                    for (int i = 0; i < Points.Length; i++)
                    {
                        Vector3 v = new Vector3(position.X + pointsize * Math.Cos(Angle * i * (Math.PI / 180)),
                            position.Y + pointsize * Math.Sin(Angle * i * (Math.PI / 180)), position.Z);
                        Points[i] = v.ToPointF();
                    }
                    ctlGraphics.DrawClosedCurve(myPen, Points);

                    // After the outline each circle mode adds its own centre mark, and CircleEmpty
                    // matches none of these tests. CircleLine's segment is a full pointsize long,
                    // twice that of the plain Line mode.
                    if (m_DXFdoc.DrawingVariables.PdMode == PointShape.CircleDot)
                    {
                        ctlGraphics.FillRectangle(Brush, (float)position.X, (float)position.Y, psize, psize);
                    }
                    if (m_DXFdoc.DrawingVariables.PdMode == PointShape.CirclePlus)
                    {
                        p1 = new Vector3(position.X, position.Y - pointsize, position.Z);
                        p2 = new Vector3(position.X, position.Y + pointsize, position.Z);
                        ctlGraphics.DrawLine(myPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
                        p1 = new Vector3(position.X - pointsize, position.Y, position.Z);
                        p2 = new Vector3(position.X + pointsize, position.Y, position.Z);
                        ctlGraphics.DrawLine(myPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
                    }
                    if (m_DXFdoc.DrawingVariables.PdMode == PointShape.CircleCross)
                    {
                        p1 = new Vector3(position.X - pointsize / 2, position.Y - pointsize / 2, position.Z);
                        p2 = new Vector3(position.X + pointsize / 2, position.Y + pointsize / 2, position.Z);
                        p3 = new Vector3(position.X - pointsize / 2, position.Y + pointsize / 2, position.Z);
                        p4 = new Vector3(position.X + pointsize / 2, position.Y - pointsize / 2, position.Z);
                        ctlGraphics.DrawLine(myPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
                        ctlGraphics.DrawLine(myPen, (float)p3.X, (float)p3.Y, (float)p4.X, (float)p4.Y);
                    }
                    if (m_DXFdoc.DrawingVariables.PdMode == PointShape.CircleLine)
                    {
                        p1 = position;
                        p2 = new Vector3(position.X, position.Y + pointsize, position.Z);
                        ctlGraphics.DrawLine(myPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
                    }
                    break;

                case PointShape.SquareDot:
                case PointShape.SquareEmpty:
                case PointShape.SquarePlus:
                case PointShape.SquareCross:
                case PointShape.SquareLine:

                    // The square has half-side pointsize, so it spans 2 × pointsize and the circle
                    // of the circle modes just fits inside it; its corners are joined p1, p2, p3,
                    // p4 and back to p1.
                    p1 = new Vector3(position.X - pointsize, position.Y - pointsize, position.Z);
                    p2 = new Vector3(position.X + pointsize, position.Y - pointsize, position.Z);
                    p3 = new Vector3(position.X + pointsize, position.Y + pointsize, position.Z);
                    p4 = new Vector3(position.X - pointsize, position.Y + pointsize, position.Z);
                    ctlGraphics.DrawLine(myPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
                    ctlGraphics.DrawLine(myPen, (float)p2.X, (float)p2.Y, (float)p3.X, (float)p3.Y);
                    ctlGraphics.DrawLine(myPen, (float)p3.X, (float)p3.Y, (float)p4.X, (float)p4.Y);
                    ctlGraphics.DrawLine(myPen, (float)p4.X, (float)p4.Y, (float)p1.X, (float)p1.Y);

                    // Same inner marks as the circle modes; SquareEmpty draws only the outline.
                    if (m_DXFdoc.DrawingVariables.PdMode == PointShape.SquareDot)
                    {
                        ctlGraphics.FillRectangle(Brush, (float)position.X, (float)position.Y, psize, psize);
                    }
                    if (m_DXFdoc.DrawingVariables.PdMode == PointShape.SquarePlus)
                    {
                        p1 = new Vector3(position.X, position.Y - pointsize, position.Z);
                        p2 = new Vector3(position.X, position.Y + pointsize, position.Z);
                        ctlGraphics.DrawLine(myPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
                        p1 = new Vector3(position.X - pointsize, position.Y, position.Z);
                        p2 = new Vector3(position.X + pointsize, position.Y, position.Z);
                        ctlGraphics.DrawLine(myPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
                    }
                    if (m_DXFdoc.DrawingVariables.PdMode == PointShape.SquareCross)
                    {
                        p1 = new Vector3(position.X - pointsize / 2, position.Y - pointsize / 2, position.Z);
                        p2 = new Vector3(position.X + pointsize / 2, position.Y + pointsize / 2, position.Z);
                        p3 = new Vector3(position.X - pointsize / 2, position.Y + pointsize / 2, position.Z);
                        p4 = new Vector3(position.X + pointsize / 2, position.Y - pointsize / 2, position.Z);
                        ctlGraphics.DrawLine(myPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
                        ctlGraphics.DrawLine(myPen, (float)p3.X, (float)p3.Y, (float)p4.X, (float)p4.Y);
                    }
                    if (m_DXFdoc.DrawingVariables.PdMode == PointShape.SquareLine)
                    {
                        p1 = position;
                        p2 = new Vector3(position.X, position.Y + pointsize, position.Z);
                        ctlGraphics.DrawLine(myPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
                    }
                    break;

                case PointShape.CircleSquareDot:
                case PointShape.CircleSquareEmpty:
                case PointShape.CircleSquarePlus:
                case PointShape.CircleSquareCross:
                case PointShape.CircleSquareLine:
                    // Draws the same circle and square as the modes above, with the circle
                    // touching the square's sides, then the matching inner mark.
                    PointF[] ePoints = new PointF[8];
                    double eAngle = 360 / ePoints.Length;
                    for (int i = 0; i < ePoints.Length; i++)
                    {
                        Vector3 v = new Vector3(position.X + pointsize * Math.Cos(eAngle * i * (Math.PI / 180)),
                            position.Y + pointsize * Math.Sin(eAngle * i * (Math.PI / 180)), position.Z);
                        ePoints[i] = v.ToPointF();
                    }
                    ctlGraphics.DrawClosedCurve(myPen, ePoints);

                    p1 = new Vector3(position.X - pointsize, position.Y - pointsize, position.Z);
                    p2 = new Vector3(position.X + pointsize, position.Y - pointsize, position.Z);
                    p3 = new Vector3(position.X + pointsize, position.Y + pointsize, position.Z);
                    p4 = new Vector3(position.X - pointsize, position.Y + pointsize, position.Z);
                    ctlGraphics.DrawLine(myPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
                    ctlGraphics.DrawLine(myPen, (float)p2.X, (float)p2.Y, (float)p3.X, (float)p3.Y);
                    ctlGraphics.DrawLine(myPen, (float)p3.X, (float)p3.Y, (float)p4.X, (float)p4.Y);
                    ctlGraphics.DrawLine(myPen, (float)p4.X, (float)p4.Y, (float)p1.X, (float)p1.Y);

                    if (m_DXFdoc.DrawingVariables.PdMode == PointShape.CircleSquareDot)
                    {
                        ctlGraphics.FillRectangle(Brush, (float)position.X, (float)position.Y, psize, psize);
                    }
                    if (m_DXFdoc.DrawingVariables.PdMode == PointShape.CircleSquarePlus)
                    {
                        p1 = new Vector3(position.X, position.Y - pointsize, position.Z);
                        p2 = new Vector3(position.X, position.Y + pointsize, position.Z);
                        ctlGraphics.DrawLine(myPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
                        p1 = new Vector3(position.X - pointsize, position.Y, position.Z);
                        p2 = new Vector3(position.X + pointsize, position.Y, position.Z);
                        ctlGraphics.DrawLine(myPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
                    }
                    if (m_DXFdoc.DrawingVariables.PdMode == PointShape.CircleSquareCross)
                    {
                        p1 = new Vector3(position.X - pointsize / 2, position.Y - pointsize / 2, position.Z);
                        p2 = new Vector3(position.X + pointsize / 2, position.Y + pointsize / 2, position.Z);
                        p3 = new Vector3(position.X - pointsize / 2, position.Y + pointsize / 2, position.Z);
                        p4 = new Vector3(position.X + pointsize / 2, position.Y - pointsize / 2, position.Z);
                        ctlGraphics.DrawLine(myPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
                        ctlGraphics.DrawLine(myPen, (float)p3.X, (float)p3.Y, (float)p4.X, (float)p4.Y);
                    }
                    if (m_DXFdoc.DrawingVariables.PdMode == PointShape.CircleSquareLine)
                    {
                        p1 = position;
                        p2 = new Vector3(position.X, position.Y + pointsize, position.Z);
                        ctlGraphics.DrawLine(myPen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
                    }
                    break;
            }
        }

        #endregion
    }
}
