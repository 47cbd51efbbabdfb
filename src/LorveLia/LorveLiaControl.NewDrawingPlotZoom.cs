/*
 * Adds a set of ISO-style linetypes to the document, dimensions a polyline contour, prints or
 * previews the drawing, resets the control to a fresh document, and changes what the active
 * viewport shows. Most view methods write ViewHeight, ViewCenter and ViewAspectRatio of the
 * "*Active" viewport, reset ZoomFactor and the xz/yz zoom origin, set OnMemVista and call
 * Invalidate, so the next paint applies the change. Pan and the zoom-in/out methods work
 * differently: they change only the xt/yt offsets or ZoomFactor and its origin. Most public
 * methods return without effect while m_DXFdoc is null, so NewDrawing or a file load has to run
 * first.
 */
using LorveLia.Units;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LorveLia.Blocks;
using LorveLia.Collections;
using LorveLia.Entities;
using LorveLia.Header;
using LorveLia.Tables;

namespace LorveLia
{
	public partial class LorveLiaControl : System.Windows.Forms.UserControl
	{
		#region Common LineTypes

        /// <summary>
        /// Adds fifteen dash/dot linetypes to the document's table, skipping any entry for which
        /// Linetypes.Contains already returns true. Each pattern follows the DXF linetype
        /// convention: a positive value is a dash length, a negative value is a gap and zero is a
        /// dot. For example, "ISO long-dash dot" is 24, -3, 0, -3. That is a 24-unit dash, a gap, a
        /// dot and another gap, which repeat every 30 units.
        /// </summary>
        private void AddCommonLineTypes()
        {
            // One list is rebuilt for every linetype. Clear empties it and then Add puts in the
            // values for the next pattern.
            List<double> LinePattern = new List<double>();

            // A 12-unit dash followed by a 3-unit gap is the basic "ISO dash" pattern. The later
            // patterns reuse the 12 and 24 dash lengths with 3-unit gaps.
            LinePattern.Add(12);
            LinePattern.Add(-3);
            Linetype LT = new Linetype("ISO dash __ __ __ __ __ __ __ __ __ __ __ __ __", LinePattern);
            if (!m_DXFdoc.Linetypes.Contains(LT))
                m_DXFdoc.Linetypes.Add(LT);

            LinePattern.Clear();
            LinePattern.Add(12);
            LinePattern.Add(-18);
            LT = new Linetype("ISO dash space __    __    __    __    __    __", LinePattern);
            if (!m_DXFdoc.Linetypes.Contains(LT))
                m_DXFdoc.Linetypes.Add(LT);

            LinePattern.Clear();
            LinePattern.Add(24);
            LinePattern.Add(-3);
            LinePattern.Add(0);
            LinePattern.Add(-3);
            LT = new Linetype("ISO long-dash dot ____ . ____ . ____ . ____ . _", LinePattern);
            if (!m_DXFdoc.Linetypes.Contains(LT))
                m_DXFdoc.Linetypes.Add(LT);

            LinePattern.Clear();
            LinePattern.Add(24);
            LinePattern.Add(-3);
            LinePattern.Add(0);
            LinePattern.Add(-3);
            LinePattern.Add(0);
            LinePattern.Add(-3);
            LT = new Linetype("ISO long-dash double-dot ____ .. ____ .. ____ .", LinePattern);
            if (!m_DXFdoc.Linetypes.Contains(LT))
                m_DXFdoc.Linetypes.Add(LT);

            LinePattern.Clear();
            LinePattern.Add(24);
            LinePattern.Add(-3);
            LinePattern.Add(0);
            LinePattern.Add(-3);
            LinePattern.Add(0);
            LinePattern.Add(-3);
            LinePattern.Add(0);
            LinePattern.Add(-3);
            LT = new Linetype("ISO long-dash triple-dot ____ ... ____ ... ____", LinePattern);
            if (!m_DXFdoc.Linetypes.Contains(LT))
                m_DXFdoc.Linetypes.Add(LT);

            // Pure dot pattern: a zero-length dash, so a dot, followed by a 3-unit gap.
            LinePattern.Clear();
            LinePattern.Add(0);
            LinePattern.Add(-3);
            LT = new Linetype("ISO dot . . . . . . . . . . . . . . . . . . . .", LinePattern);
            if (!m_DXFdoc.Linetypes.Contains(LT))
                m_DXFdoc.Linetypes.Add(LT);

            // A 6-unit dash is the short dash. Here it follows a 24-unit long dash, with 3-unit
            // gaps between them.
            LinePattern.Clear();
            LinePattern.Add(24);
            LinePattern.Add(-3);
            LinePattern.Add(6);
            LinePattern.Add(-3);
            LT = new Linetype("ISO long-dash short-dash ____ __ ____ __ ____ _", LinePattern);
            if (!m_DXFdoc.Linetypes.Contains(LT))
                m_DXFdoc.Linetypes.Add(LT);

            LinePattern.Clear();
            LinePattern.Add(24);
            LinePattern.Add(-3);
            LinePattern.Add(6);
            LinePattern.Add(-3);
            LinePattern.Add(6);
            LinePattern.Add(-3);
            LT = new Linetype("long-dash double-short-dash ____ __ __ ____", LinePattern);
            if (!m_DXFdoc.Linetypes.Contains(LT))
                m_DXFdoc.Linetypes.Add(LT);

            LinePattern.Clear();
            LinePattern.Add(12);
            LinePattern.Add(-3);
            LinePattern.Add(0);
            LinePattern.Add(-3);
            LT = new Linetype("ISO dash dot __ . __ . __ . __ . __ . __ . __ .", LinePattern);
            if (!m_DXFdoc.Linetypes.Contains(LT))
                m_DXFdoc.Linetypes.Add(LT);

            LinePattern.Clear();
            LinePattern.Add(12);
            LinePattern.Add(-3);
            LinePattern.Add(12);
            LinePattern.Add(-3);
            LinePattern.Add(0);
            LinePattern.Add(-3);
            LT = new Linetype("ISO double-dash dot __ __ . __ __ . __ __ . __ _", LinePattern);
            if (!m_DXFdoc.Linetypes.Contains(LT))
                m_DXFdoc.Linetypes.Add(LT);

            LinePattern.Clear();
            LinePattern.Add(12);
            LinePattern.Add(-3);
            LinePattern.Add(0);
            LinePattern.Add(-3);
            LinePattern.Add(0);
            LinePattern.Add(-3);
            LT = new Linetype("ISO dash double-dot __ . . __ . . __ . . __ . .", LinePattern);
            if (!m_DXFdoc.Linetypes.Contains(LT))
                m_DXFdoc.Linetypes.Add(LT);

            LinePattern.Clear();
            LinePattern.Add(12);
            LinePattern.Add(-3);
            LinePattern.Add(12);
            LinePattern.Add(-3);
            LinePattern.Add(0);
            LinePattern.Add(-3);
            LinePattern.Add(0);
            LinePattern.Add(-3);
            LT = new Linetype("ISO double-dash double-dot __ __ . . __ __ . . _", LinePattern);
            if (!m_DXFdoc.Linetypes.Contains(LT))
                m_DXFdoc.Linetypes.Add(LT);

            LinePattern.Clear();
            LinePattern.Add(12);
            LinePattern.Add(-3);
            LinePattern.Add(0);
            LinePattern.Add(-3);
            LinePattern.Add(0);
            LinePattern.Add(-3);
            LinePattern.Add(0);
            LinePattern.Add(-3);
            LT = new Linetype("ISO dash triple-dot __ . . . __ . . . __ . . . _", LinePattern);
            if (!m_DXFdoc.Linetypes.Contains(LT))
                m_DXFdoc.Linetypes.Add(LT);

            LinePattern.Clear();
            LinePattern.Add(12);
            LinePattern.Add(-3);
            LinePattern.Add(12);
            LinePattern.Add(-3);
            LinePattern.Add(0);
            LinePattern.Add(-3);
            LinePattern.Add(0);
            LinePattern.Add(-3);
            LinePattern.Add(0);
            LinePattern.Add(-3);
            LT = new Linetype("ISO double-dash triple-dot __ __ . . . __ __ . .", LinePattern);
            if (!m_DXFdoc.Linetypes.Contains(LT))
                m_DXFdoc.Linetypes.Add(LT);
            return;
        }
        #endregion

        #region Dimension Hatch

        /// <summary>
        /// Dimensions one polyline from the document. It adds an aligned dimension on every edge,
        /// then an overall width dimension below the shape whose text is prefixed with desc. When
        /// thickness is positive, it also draws a thickness strip above the shape, with a dimension
        /// and vertical reference lines for every circle in the document. The polyline used is the
        /// last one on layer "FILLEDAREAS", or the first polyline if none is on that layer.
        /// </summary>
        private void ViewPolyContour(string desc, double thickness)
        {
            if (m_DXFdoc.Polylines.Count > 0)
            {
                // The bounding-box accumulators start at opposite extremes of ±1e20, so the first
                // vertex replaces all four values.
                double MINX = 1e20;
                double MAXX = -1e20;
                double MINY = 1e20;
                double MAXY = -1e20;
                Polyline PL = m_DXFdoc.Polylines[0];
                // The loop does not stop at the first match, so when several polylines are on
                // "FILLEDAREAS" the last one wins.
                foreach(Polyline Pl in m_DXFdoc.Polylines)
                {
                    if (Pl.Layer.Name == "FILLEDAREAS")
                    PL = Pl;
                }

                Vector2[] P = new Vector2[PL.Vertexes.Count];
                for (int i = 0; i < PL.Vertexes.Count; i++)
                {
                    P[i] = PL.Vertexes[i].Position.ToVector2();
                    if (P[i].X < MINX)
                        MINX = P[i].X;
                    if (P[i].X > MAXX)
                        MAXX = P[i].X;
                    if (P[i].Y < MINY)
                        MINY = P[i].Y;
                    if (P[i].Y > MAXY)
                        MAXY = P[i].Y;
                }

                // Edge dimensions and the width dimension need at least three vertices, which is
                // enough for a polygon center and an inside test. With fewer vertices only the
                // thickness block can run.
                if (PL.Vertexes.Count > 2)
                {
                    Vector2 PC = MathHelper.PolygonCenter(P);

                    // r becomes the smallest distance from the polygon center to any vertex. For
                    // example, if the nearest vertex is 50 units from the center, r is 50, and
                    // after the 0.2 scaling each edge dimension sits 10 units off its edge.
                    double r = 100000000;
                    for (int i = 0; i < PL.Vertexes.Count; i++)
                    {
                        if (Vector2.Distance(P[i], PC) < r)
                            r = Vector2.Distance(P[i], PC);
                    }
                    // r stays at its starting value only if every vertex is at least 1e8 from the
                    // center. In that case no edge dimensions are added.
                    if (r < 100000000)
                    {
                        r *= 0.2;
                        for (int i = 0; i < P.Length; i++)
                        {
                            // The last index pairs with index 0, which closes the polygon. With
                            // four vertices the edges are 0-1, 1-2, 2-3 and 3-0.
                            int i1 = i;
                            int i2 = i + 1;
                            if (i == P.Length - 1)
                            {
                                i1 = P.Length - 1;
                                i2 = 0;
                            }
                            Vector2 v1 = P[i1];
                            Vector2 v2 = P[i2];
                            Vector2 vm = Vector2.MidPoint(v1, v2);
                            // Two candidate points lie r away from the edge midpoint, at a−90° and
                            // a+90° from the edge angle, one on each side of the edge.
                            double a = Vector2.Angle(v1, v2);
                            Vector2 p78 = new Vector2(vm.X + r * Math.Cos(a - Math.PI / 2), vm.Y + r * Math.Sin(a - Math.PI / 2));
                            Vector2 p79 = new Vector2(vm.X + r * Math.Cos(a + Math.PI / 2), vm.Y + r * Math.Sin(a + Math.PI / 2));
                            // The a−90° point is the default. The a+90° point is used instead when
                            // PointInPolygon reports it as outside, so the dimension line sits on
                            // the outer side of the edge.
                            Vector2 p710 = p78;
                            if (!MathHelper.PointInPolygon(P, p79))
                            {
                                p710 = p79;
                            }
                            // Arc segments (non-zero bulge) get their offset point moved 1.2 times
                            // as far from the edge midpoint.
                            if (PL.Vertexes[i1].Bulge == 0)
                                myDXF.AddAlignedDimension(v1.ToVector3(), v2.ToVector3(), p710.ToVector3(), "DimNC", AciColor.ByLayer.Index, "DIMENSION", "",true);
                            else
                                myDXF.AddAlignedDimension(v1.ToVector3(), v2.ToVector3(), (vm + (p710 - vm) * 1.2).ToVector3(), "DimNC", AciColor.ByLayer.Index, "DIMENSION", "", true);
                       }
                    }
                    
                    // The overall width dimension spans MINX to MAXX at the lowest Y, moved down
                    // by 2r. For example, with X from 0 to 200, MINY 0 and r 10, it runs from
                    // (0,-20) to (200,-20).
                    Vector3 startMinX = new Vector3(MINX, MINY, 0);
                    Vector3 endMaxX = new Vector3(MAXX, MINY, 0);
                    startMinX -= new Vector3(0, 2 * r, 0);
                    endMaxX -= new Vector3(0, 2 * r, 0);
                    myDXF.AddAlignedDimension(startMinX, endMaxX, 0, "", AciColor.ByLayer.Index, "DIMENSION", "", true);
                    // These lines assume that AddAlignedDimension appended the new dimension at
                    // the end of Dimensions and that the last entity of its block is the MText.
                    // For example, desc "PL10" and a measured text "200" become "PL10 x 200".
                    AlignedDimension LAD = (AlignedDimension)m_DXFdoc.Dimensions[m_DXFdoc.Dimensions.Count - 1];
                    MText MText = (MText)LAD.Block.Entities[LAD.Block.Entities.Count - 1];
                    MText.Value = desc + " x " + ((MText)LAD.Block.Entities[LAD.Block.Entities.Count - 1]).Value;
                }

                // The strip is placed relative to MAXY itself: textHeight is MAXY/2, so its lower
                // edge lies at MAXY + 2·textHeight = 2·MAXY. For example, with MAXY 40 the strip
                // runs from y 80 to y 80+thickness, across the full X range of the shape.
                if (thickness > 0)
                {
                    double textHeight = MAXY / 2;
                    Vector3 startMaxY = new Vector3(MINX, MAXY, 0);
                    Vector3 endMaxY = new Vector3(MAXX, MAXY, 0);
                    startMaxY += new Vector3(0, 2 * textHeight, 0);
                    endMaxY += new Vector3(0, 2 * textHeight, 0);
                    List<LwPolylineVertex> Poly = new List<LwPolylineVertex>();
                    Poly.Add(new LwPolylineVertex(startMaxY.ToVector2()));
                    Poly.Add(new LwPolylineVertex(endMaxY.ToVector2()));
                    Poly.Add(new LwPolylineVertex(endMaxY.ToVector2() + new Vector2(0, thickness)));
                    Poly.Add(new LwPolylineVertex(startMaxY.ToVector2() + new Vector2(0, thickness)));
                    // The four vertices form a rectangle, drawn closed on layer SERVICE with the
                    // document's polyline width and current color.
                    AddLightWeightPolyline(Poly, true, m_DXFdoc.DrawingVariables.Polylinewidth, m_DXFdoc.CurrentColor.Index, "SERVICE", "");
                    // A vertical dimension measures the thickness along the strip's right edge,
                    // offset by half the textHeight, with color index 2.
                    AddAlignedDimension(endMaxY + new Vector3(0, thickness, 0), endMaxY, -textHeight / 2, "", 2, "DIMENSION", "", true);
                    // Every circle in the document is projected onto the strip as three vertical
                    // lines spanning its height. A dotted line marks the circle's center X, and
                    // continuous lines mark center X minus and plus the radius.
                    foreach (Circle Cr in m_DXFdoc.Circles)
                    {
                        startMaxY = new Vector3(Cr.Center.X, MAXY + 2 * textHeight, 0);
                        endMaxY = startMaxY + new Vector3(0, thickness, 0);
                        myDXF.AddLine(startMaxY, endMaxY, m_DXFdoc.CurrentColor.Index, "SERVICE", "ISO dot . . . . . . . . . . . . . . . . . . . .");
                        startMaxY -= new Vector3(Cr.Radius, 0, 0);
                        endMaxY -= new Vector3(Cr.Radius, 0, 0);
                        myDXF.AddLine(startMaxY, endMaxY, m_DXFdoc.CurrentColor.Index, "SERVICE", "");
                        startMaxY += new Vector3(Cr.Radius * 2, 0, 0);
                        endMaxY += new Vector3(Cr.Radius * 2, 0, 0);
                        myDXF.AddLine(startMaxY, endMaxY, m_DXFdoc.CurrentColor.Index, "SERVICE", "");

                    }



                }

            }
        }
        #endregion

        #region Plot

        /// <summary>
        /// Prints the drawing Copies times. Each copy is a separate Print call on the same
        /// PrintDocument, and _Doc_PrintPage renders the page. OnEffectivePlot is true for the
        /// whole loop. A null PrinterName leaves the PrintDocument's default printer in place, and
        /// Copies of zero or less prints nothing.
        /// </summary>
        public void Plot(string PrinterName = null, int Copies = 1)
        {
            if (m_DXFdoc != null)
            {
                OnEffectivePlot = true;
                PrintDocument pd = new PrintDocument();
                if (m_PlotOrientation == PlotOrientationType.Landscape)
                    pd.DefaultPageSettings.Landscape = true;
                pd.PrintPage += new PrintPageEventHandler(_Doc_PrintPage);
                for (int i = 0; i < Copies; i++)
                {
                    try
                    {
                        if (PrinterName != null)
                            pd.PrinterSettings.PrinterName = PrinterName;
                        // StandardPrintController sends the job without the progress dialog that
                        // WinForms shows by default.
                        StandardPrintController standardPrintController = new StandardPrintController();
                        pd.PrintController = standardPrintController;
                        pd.Print();
                        // The outcome is reported for each copy. Code 0 means the copy printed,
                        // and code 888 means an exception was caught. The exception itself is not
                        // rethrown.
                        OnError(new ErrorEventArgs(0, "Ok"));
                    }
                    catch
                    {
                        OnError(new ErrorEventArgs(888, "Plot error"));
                    }
                }
                OnEffectivePlot = false;
            }
        }

        /// <summary>
        /// Builds the same kind of PrintDocument as Plot but only hands it to the preview control,
        /// which calls the handlers when it renders. QueryPageSettings is routed to
        /// LandscapePreviewPage. Unlike Plot, this method does not set OnEffectivePlot.
        /// </summary>
        public void PlotPreview(PrintPreviewControl printPreviewControl)
        {
            if (m_DXFdoc != null)
            {
                PrintDocument pd = new PrintDocument();
                if (m_PlotOrientation == PlotOrientationType.Landscape)
                    pd.DefaultPageSettings.Landscape = true;
                pd.PrintPage += new PrintPageEventHandler(_Doc_PrintPage);
                pd.QueryPageSettings += new QueryPageSettingsEventHandler(LandscapePreviewPage);
                printPreviewControl.Document = pd; ;
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// When the distribution code check fails, _ControlloNumeroEsecuzioni runs. The one
        /// exception is a debugger session where IsRegistered is true, in which case it is skipped.
        /// The drawing is reset by myNewDrawing in every case.
        /// </summary>
        public void NewDrawing(DxfVersion DXFVersion = DxfVersion.AutoCad2018)
        {
            if (!Global.CheckDistributionCode(m_DistributionCode))
            {
                if (DebuggerIsAttached)
                {
                    if (!IsRegistered)
                       _ControlloNumeroEsecuzioni();
                }
                else if (!Global.CheckDistributionCode(m_DistributionCode))
                {
                    _ControlloNumeroEsecuzioni();
                }
            }
            myNewDrawing(DXFVersion);
        }

        /// <summary>
        /// Replaces the current document with an empty one and resets the view and transform state
        /// that the paint code shares. StopBeforeDrawingChangedEvent is true for the whole reset
        /// and is cleared just before the final Invalidate.
        /// </summary>
        internal void myNewDrawing(DxfVersion DXFVersion)
        {
            // Random.Next excludes its upper bound, so handleValue falls between 10000 and 99999.
            Global.handleValue = (new Random()).Next(10000, 100000);
            Global.StopBeforeDrawingChangedEvent = true;
            ShowRubberBandType = ShowRubberBandTypeEnum.None;
            Clear();
            ClearDrawnElements(DrawElementsType.All);
            InitGraphics();
            trans = Matrix.Identity;
            BlockTransInit = Matrix.Identity;
            BlockPosInit = Vector3.Zero;
            BlockTrans = Matrix.Identity;
            BlockNormal = Matrix.Identity;
            BlockPos = Vector3.Zero;
            DimensionPos = Vector3.Zero;
            BlockScaleInit = new Vector3(1, 1, 1);
            BlockRotationInit = 0;
            FileName = null;
            ZoomFactor = 1f;
            visteIndex = -1;
            viste.Clear();
            // The extents start inverted at ±1e20 so the first measured point sets both corners.
            // ZoomCenter treats these same values as meaning no box is set.
            MinExtPoint = new Vector3(1e20, 1e20, 1e20);
            MaxExtPoint = new Vector3(-1e20, -1e20, -1e20);
            xz = 0;
            yz = 0;
            xt = 0;
            yt = 0;
            m_ObjectSnap = true;
            // A NaN point marks that no previous WCS point exists yet.
            m_LastWCSpoint = new Vector2(Double.NaN, Double.NaN);
            m_DXFdoc = new DxfDocument(DXFVersion);

            m_DXFdoc.Entities.Clear();
            m_DXFdoc.ActiveLayout = "Model";
            //Set defaults
            m_DXFdoc.DrawingVariables.LUprec = 4;
            m_DXFdoc.DrawingVariables.LUnits = LinearUnitType.Decimal;
            m_DXFdoc.DrawingVariables.AUnits = AngleUnitType.DecimalDegrees;
            m_DXFdoc.DrawingVariables.AUprec = 2;
            // The limits are 0..500 by 0..300, but the initial view spans (-50,-50) to (600,400).
            // That gives ViewHeight 450, ViewCenter (275,175) and ViewAspectRatio 650/450 ≈ 1.44.
            m_DXFdoc.DrawingVariables.LimMin = new Vector2(0, 0);
            m_DXFdoc.DrawingVariables.LimMax = new Vector2(500, 300);
            Vector3 start = new Vector3(-50, -50, 0);
            Vector3 end = new Vector3(600, 400, 0);
            m_DXFdoc.VPorts["*Active"].ViewHeight = end.Y - start.Y;
            m_DXFdoc.VPorts["*Active"].ViewCenter = Vector3.MidPoint(start, end).ToVector2();
            m_DXFdoc.VPorts["*Active"].ViewAspectRatio = (end.X - start.X) / (end.Y - start.Y);
            m_DXFdoc.CurrentLayer = "0";
            m_DXFdoc.CurrentTextStyle = "STANDARD";
            m_DXFdoc.CurrentColor = AciColor.ByLayer;
            m_DXFdoc.CurrentLineTypeName = "ByLayer";
            m_DXFdoc.CurrentThickness = 0;
            m_DXFdoc.CurrentElevation = 0;
            m_DXFdoc.CurrentLineTypeScale = 1;
            m_DXFdoc.CurrentTextSize = 2.5;
            m_DXFdoc.DateCreated = DateTime.Now;
            m_DXFdoc.DateLastEdited = System.DateTime.Now;
            // TotalEditTime is set to midnight of the current day, and UserTimer starts from the
            // same value.
            m_DXFdoc.TotalEditTime = new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, 0, 0, 0);
            m_DXFdoc.TotalEditTimeDays = 0;
            m_DXFdoc.UserTimer = m_DXFdoc.TotalEditTime;
            m_DXFdoc.UserTimerDays = 0;
            m_DXFdoc.VPorts["*Active"].SnapMode = false;
            Vector2 V = new Vector2(10, 10);
            m_DXFdoc.VPorts["*Active"].SnapSpacing = V;
            m_DXFdoc.DrawingVariables.DimStyle = "ISO-25";
            m_DrawTime = new TimeSpan(0, 0, 0);
            m_PlotTime = new TimeSpan(0, 0, 0);
            m_ReadTime = new TimeSpan(0, 0, 0);
            m_WriteTime = new TimeSpan(0, 0, 0);
            OnMemVista = true;

            // MathHelper.Epsilon is static, so this tolerance applies to every MathHelper call,
            // not just calls for this control.
            MathHelper.Epsilon = 1e-6;
            Global.StopBeforeDrawingChangedEvent = false;
            Invalidate();
        }

        /// <summary>
        /// Draws each entity immediately with OnHighLight set. The block transform is reset after
        /// each one so the next starts from identity. The entities are also added to
        /// m_HighLightedEntities, so the repaint queued below draws them highlighted.
        /// </summary>
        public void HighLight(List<EntityObject> Entities)
        {
            if (m_DXFdoc != null)
            {
                OnHighLight = true;
                // AddRange keeps earlier highlights, so repeated calls accumulate entities. The
                // single-entity overload clears the list first.
                m_HighLightedEntities.AddRange(Entities);

                foreach (EntityObject SelectedEntity in Entities)
                {
                    _DrawEntity(SelectedEntity, null);

                    BlockScale = new Vector3(1, 1, 1);
                    BlockRotation = 0;
                    BlockNormal = Matrix.Identity;

                }
                OnHighLight = false;
                Invalidate();
            }
        }

        /// <summary>
        /// Replaces the highlight list with the one entity and draws nothing directly. Invalidate
        /// only queues a repaint, so OnHighLight is already false again when that paint runs.
        /// </summary>
        public void HighLight(EntityObject Entity)
        {
            if (m_DXFdoc != null)
            {
                OnHighLight = true;
                m_HighLightedEntities.Clear();
                m_HighLightedEntities.Add(Entity);

                BlockScale = new Vector3(1, 1, 1);
                BlockRotation = 0;
                BlockNormal = Matrix.Identity;                
                Invalidate();
                OnHighLight = false;
            }
        }

        /// <summary>
        /// Draws one entity immediately with OnAddEntity set, after resetting the block scale,
        /// rotation and normal so no earlier block transform carries over. Nothing is invalidated
        /// here.
        /// </summary>
        public void DrawEntity(EntityObject Entity)
        {
            if (m_DXFdoc != null)
            {
                //variabili di trasformazione blocchi settare di default
                BlockScale = new Vector3(1, 1, 1);
                BlockRotation = 0;
                BlockNormal = Matrix.Identity;
                OnAddEntity = true;
                InitGraphics();
                _DrawEntity(Entity, null);
                OnAddEntity = false;
            }
        }

        #endregion

        #region Zoom & Pan
        /// <summary>
        /// Restituisce lo zoom in limiti per vedere per tutta la sheet
        /// </summary>
        public void ZoomLimits()
        {
            // Fits the view to the drawing limits plus a margin of one thousandth of their size on
            // every side. For limits 0..500 by 0..300, d is (0.5,0.3) and the box is
            // (-0.5,-0.3)-(500.5,300.3). That gives ViewHeight 300.6, center (250,150) and aspect
            // about 1.667.
            if (m_DXFdoc != null)
            {
                //Imposta pan a zero
                xt = yt = 0;
                // minp and maxp start at opposite sentinels of ±1e7, and the four corners are
                // scanned to find the true minimum and maximum.
                Vector3 minp = new Vector3(1e7, 1e7, 0);
                Vector3 maxp = new Vector3(-1e7, -1e7, 0);
                Vector2 d = (m_DXFdoc.DrawingVariables.LimMax - m_DXFdoc.DrawingVariables.LimMin) / 1000;
                Vector3 p1 = new Vector3(m_DXFdoc.DrawingVariables.LimMin.X - d.X, m_DXFdoc.DrawingVariables.LimMin.Y - d.Y, 0);
                Vector3 p2 = new Vector3(m_DXFdoc.DrawingVariables.LimMin.X - d.X, m_DXFdoc.DrawingVariables.LimMax.Y + d.Y, 0);
                Vector3 p3 = new Vector3(m_DXFdoc.DrawingVariables.LimMax.X + d.X, m_DXFdoc.DrawingVariables.LimMax.Y + d.Y, 0);
                Vector3 p4 = new Vector3(m_DXFdoc.DrawingVariables.LimMax.X + d.X, m_DXFdoc.DrawingVariables.LimMin.Y - d.Y, 0);
                if (p1.X > maxp.X)
                    maxp.X = p1.X;
                if (p1.Y > maxp.Y)
                    maxp.Y = p1.Y;
                if (p2.X > maxp.X)
                    maxp.X = p2.X;
                if (p2.Y > maxp.Y)
                    maxp.Y = p2.Y;
                if (p3.X > maxp.X)
                    maxp.X = p3.X;
                if (p3.Y > maxp.Y)
                    maxp.Y = p3.Y;
                if (p4.X > maxp.X)
                    maxp.X = p4.X;
                if (p4.Y > maxp.Y)
                    maxp.Y = p4.Y;
                if (p1.X < minp.X)
                    minp.X = p1.X;
                if (p1.Y < minp.Y)
                    minp.Y = p1.Y;
                if (p2.X < minp.X)
                    minp.X = p2.X;
                if (p2.Y < minp.Y)
                    minp.Y = p2.Y;
                if (p3.X < minp.X)
                    minp.X = p3.X;
                if (p3.Y < minp.Y)
                    minp.Y = p3.Y;
                if (p4.X < minp.X)
                    minp.X = p4.X;
                if (p4.Y < minp.Y)
                    minp.Y = p4.Y;
                m_DXFdoc.VPorts["*Active"].ViewHeight = maxp.Y - minp.Y;
                m_DXFdoc.VPorts["*Active"].ViewCenter = Vector3.MidPoint(minp, maxp).ToVector2();
                // A zero-height box leaves the previous aspect ratio in place, which avoids a
                // division by zero.
                if (maxp.Y - minp.Y != 0)
                    m_DXFdoc.VPorts["*Active"].ViewAspectRatio = (maxp.X - minp.X) / (maxp.Y - minp.Y);
                ZoomFactor = 1f;
                xz = 0;
                yz = 0;
                OnMemVista = true;
                Invalidate();
            }
        }

        /// <summary>
        /// Restituisce lo zoom in a 2 punti per vedere l'area definita dai 2 punti
        /// </summary>
        public void ZoomWindow(Vector2 StartPoint, Vector2 EndPoint)
        {
            if (m_DXFdoc != null)
            {
                // Identical points would give an empty window, so the call is ignored.
                if (StartPoint != EndPoint)
                {
                    //Imposta pan a zero
                    xt = yt = 0;
                    // d1..d4 sort the two points into a lower-left and an upper-right corner. For
                    // example, (10,50) and (110,0) become (10,0) and (110,50), giving height 50,
                    // center (60,25) and aspect 2.
                    double d1 = StartPoint.X;
                    if (EndPoint.X < d1)
                        d1 = EndPoint.X;
                    double d2 = StartPoint.Y;
                    if (EndPoint.Y < d2)
                        d2 = EndPoint.Y;
                    double d3 = StartPoint.X;
                    if (EndPoint.X > d3)
                        d3 = EndPoint.X;
                    double d4 = StartPoint.Y;
                    if (EndPoint.Y > d4)
                        d4 = EndPoint.Y;
                    Vector3 minp = new Vector3(d1, d2, 0);
                    Vector3 maxp = new Vector3(d3, d4, 0);
                    m_DXFdoc.VPorts["*Active"].ViewHeight = maxp.Y - minp.Y;
                    m_DXFdoc.VPorts["*Active"].ViewCenter = Vector3.MidPoint(minp, maxp).ToVector2();
                    // A window with equal Y values but different X values still changes height and
                    // center, but it keeps the old aspect ratio.
                    if (maxp.Y - minp.Y != 0)
                        m_DXFdoc.VPorts["*Active"].ViewAspectRatio = (maxp.X - minp.X) / (maxp.Y - minp.Y);
                    ZoomFactor = 1f;
                    xz = 0;
                    yz = 0;
                    OnMemVista = true;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Changes only the viewing direction; ViewHeight and ViewCenter stay as they were. An enum
        /// value with no case leaves the direction unchanged. The isometric directions are not
        /// normalized, for example (-1,-1,1).
        /// </summary>
        public void DisplayPredefinedView(PredefinedViewType ViewType)
        {
            if (m_DXFdoc != null)
            {
                switch (ViewType)
                {
                    case PredefinedViewType.Top:
                        m_DXFdoc.VPorts["*Active"].ViewDirection = Vector3.UnitZ;
                        break;
                    case PredefinedViewType.Bottom:
                        m_DXFdoc.VPorts["*Active"].ViewDirection = -Vector3.UnitZ;
                        break;
                    case PredefinedViewType.Left:
                        m_DXFdoc.VPorts["*Active"].ViewDirection = -Vector3.UnitX;
                        break;
                    case PredefinedViewType.Right:
                        m_DXFdoc.VPorts["*Active"].ViewDirection = Vector3.UnitX;
                        break;
                    case PredefinedViewType.Front:
                        m_DXFdoc.VPorts["*Active"].ViewDirection = -Vector3.UnitY;
                        break;
                    case PredefinedViewType.Back:
                        m_DXFdoc.VPorts["*Active"].ViewDirection = Vector3.UnitY;
                        break;
                    case PredefinedViewType.SW_Isometric:
                        m_DXFdoc.VPorts["*Active"].ViewDirection = new Vector3(-1, -1, 1);
                        break;
                    case PredefinedViewType.SE_Isometric:
                        m_DXFdoc.VPorts["*Active"].ViewDirection = new Vector3(+1, -1, 1);
                        break;
                    case PredefinedViewType.NE_Isometric:
                        m_DXFdoc.VPorts["*Active"].ViewDirection = new Vector3(+1, +1, 1);
                        break;
                    case PredefinedViewType.NW_Isometric:
                        m_DXFdoc.VPorts["*Active"].ViewDirection = new Vector3(-1, +1, 1);
                        break;
                }
                OnMemVista = true;
                Invalidate();
            }
        }

        /// <summary>
        /// Ripristina una vista da saved named views
        /// </summary>
        public void DisplayView(string ViewName)
        {
            //Ripristina una vista salvata da nome
            if (m_DXFdoc != null)
            {
                // Every view whose name matches is applied in turn, so with duplicate names the
                // last one stays. The string comparison is ordinal and case-sensitive. Error 200
                // is raised only when nothing matched.
                bool trovato = false;
                foreach (Tables.View V in m_DXFdoc.Views)
                {
                    if (V.Name == ViewName)
                    {
                        Vector3 minp = new Vector3();
                        Vector3 maxp = new Vector3();
                        // Width and Height are halved around the stored center, so the viewport
                        // gets the view's own height and center, and an aspect of Width/Height.
                        minp.X = V.Center.X - V.Width / 2;
                        minp.Y = V.Center.Y - V.Height / 2;
                        maxp.X = V.Center.X + V.Width / 2;
                        maxp.Y = V.Center.Y + V.Height / 2;
                        m_DXFdoc.VPorts["*Active"].ViewHeight = maxp.Y - minp.Y;
                        m_DXFdoc.VPorts["*Active"].ViewCenter = Vector3.MidPoint(minp, maxp).ToVector2();
                        m_DXFdoc.VPorts["*Active"].ViewAspectRatio = ((maxp.X - minp.X) / (maxp.Y - minp.Y));
                        ZoomFactor = 1f;
                        xz = 0;
                        yz = 0;
                        OnMemVista = true;
                        trovato = true;
                        Invalidate();
                    }
                }

                if (!trovato)
                    OnError(new ErrorEventArgs(200, "View not found."));
            }
        }


        /// <summary>
        /// Each call replaces the pan offset rather than adding to it, so the offset is the drag
        /// from StartPoint, negated and rounded to four decimals. For example, a drag from (10,10)
        /// to (15,7) gives xt -5 and yt 3. The viewport center itself is not changed.
        /// </summary>
        public void Pan(Vector2 StartPoint, Vector2 EndPoint)
        {
            if (m_DXFdoc != null)
            {
                xt = -(float)(Math.Round(EndPoint.X - StartPoint.X, 4));
                yt = -(float)(Math.Round(EndPoint.Y - StartPoint.Y, 4));
                OnZoomPan = true;
                Invalidate();
            }
        }

        public void Orbit(Vector2 StartPoint, Vector2 TargetPoint)
        {
            // StopDrawingEvent is set here and is not cleared in this method.
            StopDrawingEvent = true;
            // The new direction is built from the drag delta, with a Z component of dy − dx. For
            // example, a delta of (2,5) gives the direction (2,5,3). A zero delta leaves the
            // current direction in place.
            Vector3 dVP = new Vector3((TargetPoint - StartPoint).X, (TargetPoint - StartPoint).Y, (TargetPoint - StartPoint).Y - (TargetPoint - StartPoint).X);
            if (dVP != Vector3.Zero)
                m_DXFdoc.VPorts["*Active"].ViewDirection = dVP;
            Invalidate();
        }

        /// <summary>
        /// Operazione di zoom out del drawing 
        /// </summary>
        public void ZoomOut()
        {
            if (m_DXFdoc != null)
            {
                // The zoom is centered on the current viewport center. ZoomFactor is multiplied,
                // not reset, so repeated calls compound.
                xz = (float)m_DXFdoc.VPorts["*Active"].ViewCenter.X;
                yz = (float)m_DXFdoc.VPorts["*Active"].ViewCenter.Y;
                // With m_ZoomInOutPercent 20, ZoomOut multiplies by 0.8 and ZoomIn by 1.2. A zoom
                // in followed by a zoom out therefore leaves 0.96, not 1. A percent of 100 or more
                // makes the factor zero or negative.
                ZoomFactor *= (1f - m_ZoomInOutPercent / 100f);
                OnMemVista = true;
                Invalidate();
            }
        }

        /// <summary>
        /// Operazione di zoom in del drawing 
        /// </summary>
        public void ZoomIn()
        {
            if (m_DXFdoc != null)
            {
                xz = (float)m_DXFdoc.VPorts["*Active"].ViewCenter.X;
                yz = (float)m_DXFdoc.VPorts["*Active"].ViewCenter.Y;
                ZoomFactor *= (1f + m_ZoomInOutPercent / 100f);
                OnMemVista = true;
                Invalidate();
            }
        }

        /// <summary>
        /// Operazione di zoom in del drawing in un punto
        /// </summary>
        public void ZoomSpotIn(Vector2 Position)
        {
            if (m_DXFdoc != null)
            {
                // The zoom origin is the given drawing point rather than the viewport center.
                // OnZoomPan is also set, which the center-based zooms do not do.
                xz = (float)Position.X;
                yz = (float)Position.Y;
                ZoomFactor *= (float)(1f + (m_ZoomInOutPercent / 100f));
                OnMemVista = true;
                OnZoomPan = true;
                Invalidate();
            }
        }

        /// <summary>
        /// Operazione di zoom out del drawing in un punto
        /// </summary>
        public void ZoomSpotOut(Vector2 Position)
        {
            if (m_DXFdoc != null)
            {
                // This uses the same shrink factor as ZoomOut, but around the given point, with
                // OnZoomPan set.
                xz = (float)Position.X;
                yz = (float)Position.Y;
                ZoomFactor *= (1f - (m_ZoomInOutPercent / 100f));
                OnZoomPan = true;
                OnMemVista = true;
                Invalidate();
            }
        }

        /// <summary>
        /// Fits the view to the MinPoint/MaxPoint box, falling back to the Global box when neither
        /// local corner has been set. A drawing whose extents are taller than they are wide gets
        /// ZoomExtents instead.
        /// </summary>
        public void ZoomCenter()
        {
            // Ensure we are using the globally defined box if no explicit box is set.
            if (MinPoint == new Vector3(1e20, 1e20, 1e20) && MaxPoint == new Vector3(-1e20, -1e20, -1e20))
            {
                if (Global.MinPoint != new Vector3(1e20, 1e20, 1e20) || Global.MaxPoint != new Vector3(-1e20, -1e20, -1e20))
                {
                    MinPoint = Global.MinPoint;
                    MaxPoint = Global.MaxPoint;
                }
            }

            // Uses the document's ExtMin/ExtMax rather than the box: when their height exceeds
            // their width, only ZoomExtents runs.
            if ((myDXF.DXF.DrawingVariables.ExtMax - myDXF.DXF.DrawingVariables.ExtMin).Y > (myDXF.DXF.DrawingVariables.ExtMax - myDXF.DXF.DrawingVariables.ExtMin).X)
            {
                ZoomExtents();
                return;
            }

            // A box still at both ±1e20 sentinels means no box is set, and the view is left alone.
            if (MinPoint != new Vector3(1e20, 1e20, 1e20) || MaxPoint != new Vector3(-1e20, -1e20, -1e20))
            {
                if (m_DXFdoc != null)
                {
                    // ZoomExtents and InitGraphics run first, so the aspect ratio compared below
                    // is the one ZoomExtents produced.
                    ZoomExtents();
                    InitGraphics();


                    //Imposta pan a zero
                    xt = yt = 0;

                    // d is one fiftieth of the box size, added once to the height and width as a
                    // margin. For a (0,0)-(200,50) box, d is (4,1) and ViewHeight becomes 51.
                    Vector3 d = (MaxPoint - MinPoint) / 50;
          
                    m_DXFdoc.VPorts["*Active"].ViewHeight = MaxPoint.Y - MinPoint.Y+ d.Y;
                    m_DXFdoc.VPorts["*Active"].ViewCenter = Vector3.MidPoint(MinPoint, MaxPoint).ToVector2();
                    // The center is moved down by half the distance between the bottom of the
                    // visible clip bounds and MaxPoint.Y.
                    m_DXFdoc.VPorts["*Active"].ViewCenter -= new Vector2(0, (VisibleClipBounds(ctlGraphics).Bottom - MaxPoint.Y) / 2);
                    if (MaxPoint.Y - MinPoint.Y+ d.Y != 0)
                        if ((MaxPoint.X - MinPoint.X + d.X) / (MaxPoint.Y - MinPoint.Y + d.Y) >= m_DXFdoc.VPorts["*Active"].ViewAspectRatio)
                        {
                            if (MaxPoint.Y - MinPoint.Y != 0)
                            {
                                if (MaxPoint.Y - MinPoint.Y != 0)
                                {
                                    m_DXFdoc.VPorts["*Active"].ViewAspectRatio = (MaxPoint.X - MinPoint.X + d.X) / (MaxPoint.Y - MinPoint.Y+ d.Y);
                                }
                            }

                        }
                    OnMemVista = true;
                    Invalidate();
                }
            }
        }

        #endregion
    }
}
