/*
 * Turns linetype and hatch dash lengths into pen dash arrays, and draws splines, MText,
 * single-line text and attribute definitions on the control's shared ctlGraphics with myPen's
 * colour. Splines are flattened into PointF polylines, and text becomes filled GraphicsPath
 * outlines built by _MTextPath, _MTextPathRubber or _TextPath. Each drawn point or text bounding
 * corner is also passed to the drawing-extension routines, which see the point before and after
 * _PointTransform. Text entities are laid out twice: first without the point transform, to measure
 * bounds and store them on the entity, then with it for the path that is actually painted.
 */
using VelbeRa;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using LorveLia.Entities;

namespace LorveLia
{
    public partial class LorveLiaControl : System.Windows.Forms.UserControl
    {

        /// <summary>
        /// Convert Dash Values To Pixel.
        /// </summary>
        /// <param name="segmenti">Array With Dashes Length.</param>
        /// <param name="scala">Ariable Scale.</param>
        /// <returns></returns>
        private float[] DashSegments(List<double> segmenti, double scala)
        {
            var dash = new float[segmenti.Count];

            for (var i = 0; i < segmenti.Count; i++)
            {
                // The sign is dropped because dash arrays alternate dash and gap by position. The
                // DXF sign of a segment (negative for gaps) does not carry into the array.
                var valueValue = (float)(Math.Abs(segmenti[i]) * m_DXFdoc.DrawingVariables.LtScale * scala);
                
                if (valueValue == 0)
                {
                    valueValue = psize;
                }

                if (m_AntiAlias)
                {
                    dash[i] = _WorldToPixel(valueValue);
                }
                else
                {
                    dash[i] = valueValue;
                }

            }
            // This scan decides whether the pattern collapses. Example: segments [0.1, -0.1] with
            // LtScale 1, scala 1 and no anti-aliasing give 0.1 and 0.1, both under 1, so the
            // method returns {1}.
            var smallerOne = true;
            for (var k = 0; k < segmenti.Count; k++)
            {
                
                if (dash[k] >= 1)
                {
                    smallerOne = false;
                }
            }

            if (smallerOne)
            {
                for (var k = 0; k < segmenti.Count; k++)
                {
                    dash[k] = 1;
                }

                // The collapsed result has length one whatever the input count, so callers cannot
                // rely on the returned length matching segmenti.Count.
                dash = new float[1];
                dash[0] = 1;
            }

            return dash;
        }
        
        /// <summary>
        /// Convert Dash Values To Pixel.
        /// </summary>
        /// <param name="segmenti">Array With Dashes Length.</param>
        /// <param name="scale">Ariable Scale.</param>
        /// <returns></returns>
        private float[] DashSegmentsHatch(List<double> segmenti, double scale)
        {

            var dash = new float[segmenti.Count];


            // offset is where reading starts in segmenti, and offs is where the next value is
            // written in dash. The two differ by one when the first entry is rotated.
            var offset = 0;
            var offs = 0;

            if (segmenti[0] < 0)
            {
                offset = 1;
            }
            for (var i = offset; i < segmenti.Count; i++)
            {
                
                var v = (float)(Math.Abs(segmenti[i]) * scale);
                if (v == 0)
                {
                    v = psize;
                }
                // Lengths are clamped to at least 0.0001, so the array never holds zero, whatever
                // psize is.
                if (v < 0.0001f)
                {
                    v = 0.0001f;
                }
                // Pixel conversion is used when anti-aliasing and not printing. OnEffectivePlot
                // then forces pixel conversion regardless of the first choice.
                if (m_AntiAlias&&!OnPrinting)
                {
                    dash[offs] = _WorldToPixel(v);
                }
                else
                {
                    dash[offs] = v;
                }
                if (OnEffectivePlot)
                {
                    dash[offs] = _WorldToPixel(v);
                }

                offs =offs+ 1;
            }

            // After the loop, offs equals segmenti.Count - 1, so the rotated first segment fills
            // the last slot. This tail value skips the psize substitution and the 0.0001 clamp
            // that the loop applies.
            if (offset == 1)
            {
                if (m_AntiAlias && !OnPrinting)
                {
                    dash[offs] = _WorldToPixel((float)Math.Abs(segmenti[0]) * (float)scale);
                }
                else
                {
                    dash[offs] = ((float)Math.Abs(segmenti[0]) * (float)scale);
                }
                if (OnEffectivePlot)
                {
                    dash[offs] = _WorldToPixel((float)Math.Abs(segmenti[0]) * (float)scale);
                }
            }

            return dash;
        }

        /// <summary>
        /// Distance Between Two Vectors.
        /// </summary>
        /// <param name="u">Point 1.</param>
        /// <param name="v">Point 2.</param>
        /// <returns></returns>
        private double _DistanceF(PointF u, PointF v)
        {
            return Math.Sqrt((u.X - v.X) * (u.X - v.X) + (u.Y - v.Y) * (u.Y - v.Y));
        }

        /// <summary>
        /// Render a _Line in Edge Collection.
        /// </summary>
        /// <param name="StartPoint"></param>
        /// <param name="EndPoint"></param>
        private void _AddHatchBoundaryLine(PointF StartPoint, PointF EndPoint)
        {
            var HatchEdge = new _Line { StartPoint = StartPoint, EndPoint = EndPoint };


            HatchEdges.Add(HatchEdge);
        }

        /// <summary>
        /// Draw Spline Entity With High Level Quality.
        /// </summary>
        /// <param name="spline"></param>
        private void DrawSpline(Spline spline)
        {

            var points = PointsArrayFromSpline(spline);

            if (spline.IsClosed)
            {
                DrawClosedCurve(ctlGraphics, myPen, points);
            }
            else
            {
                DrawCurve(ctlGraphics, myPen, points);
            }

            if (!(OnHighLight || m_HighlightSquares))
            {
                return;
            }

            if (spline.ControlPoints.Count > 1000)
            {
                return;
            }
            foreach (var t in spline.ControlPoints)
            {
                var point = _PointTransform(new Vector3(t.Position.X, t.Position.Y, t.Position.Z), spline.Normal);

                _AddSmallSquare((float)point.X, (float)point.Y, true);
            }


        }

        /// <summary>
        /// Return PointF Array from Polyline Entity.
        /// </summary>
        /// <param name="spline"></param>
        /// <returns></returns>
        private PointF[] PointsArrayFromSpline(Spline spline)
        {
            var sc = spline.Knots.Count * spline.ControlPoints.Count;
            if (sc < 20) { sc = 20; }
            if (sc > 500) { sc = 500; }

            var points = new PointF[sc];
            // Above 1000 control points, the spline is not evaluated. The raw control points are
            // used as the polyline vertices, and the sc-sized array allocated above is replaced.
            if (spline.ControlPoints.Count > 1000)
            {
                points = new PointF[spline.ControlPoints.Count];
                for (var i = 0; i < spline.ControlPoints.Count; i++)
                {
                    var point = new Vector3(spline.ControlPoints[i].Position.X, spline.ControlPoints[i].Position.Y,
                        spline.ControlPoints[i].Position.Z);
                    // The header extension is fed the untransformed point. Only after
                    // _PointTransform is the same point passed to _FindDrawingExtensionFromPoint
                    // and _MinMaxHatch.
                    _FindDrawingExtensionHeader(point);
                    point = _PointTransform(point, spline.Normal);
                    _FindDrawingExtensionFromPoint(point, true);
                    points[i] = new PointF((float)point.X, (float)point.Y);
                    _MinMaxHatch(points[i]);

                }
            }
            else
            {
                // PolygonalVertexes may return a different count than sc, so the array is re-sized
                // to match its result.
                var vertexes = spline.PolygonalVertexes(sc);
                points = new PointF[vertexes.Count];
                for (var i = 0; i < vertexes.Count; i++)
                {
                    var point = vertexes[i];
                    _FindDrawingExtensionHeader(point);
                    point = _PointTransform(point, spline.Normal);
                    _FindDrawingExtensionFromPoint(point, true);
                    points[i] = new PointF((float)point.X, (float)point.Y);
                    _MinMaxHatch(points[i]);
                }
            }
            return points;
        }


        /// <summary>
        /// Returns without drawing when the plain text is blank. The path is built once without the
        /// point transform, to measure bounds and store Lenght, MinExtension and MaxExtension on
        /// the entity. It is then built again with the transform, and filled and outlined with a
        /// colour that may be overridden by an inline \C code or the plot rendering mode.
        /// </summary>
        private void DrawMText(MText mtext)
        {
            if (_AcadChars(mtext.PlainText()).Trim() == "")
            {
                return;
            }
            var rotText = mtext.Rotation;

            // Inside a block insert, the block's rotation is added to the text's own rotation.
            if (isBlockEntity)
            {
                rotText += BlockRotation;
            }
            var colourmttext = "";
            if (mtext.Value.Contains("\\C"))
            {
                // Takes the text after the first \C up to the next ';'. For example, "\C1;Hello"
                // yields "1", which becomes red below.
                colourmttext = mtext.Value.Substring(mtext.Value.IndexOf("\\C") + 2).Split(new[] { ';' }, StringSplitOptions.None)[0];

            }
            // This first, untransformed path exists only for measurement. Its bounds are written
            // back onto the mtext entity before the extension routines read them.
            var path = _MTextPath(mtext, rotText, false);

            mtext.Lenght = path.GetBounds().Width;
            mtext.MinExtension = new Vector2(path.GetBounds().X, path.GetBounds().Y);
            mtext.MaxExtension = new Vector2(path.GetBounds().X + path.GetBounds().Width, path.GetBounds().Y + path.GetBounds().Height);

            var min = mtext.MinExtension.ToVector3();
            // The 2D extents carry no Z, so the text's own Z is restored before the corners are
            // transformed with the world Z axis.
            min.Z = mtext.Position.Z;
            _FindDrawingExtensionHeader(min);
            min = _PointTransform(min, Vector3.UnitZ);
            _FindDrawingExtensionFromPoint(min, false);


            var max = mtext.MaxExtension.ToVector3();
            max.Z = mtext.Position.Z;
            _FindDrawingExtensionHeader(max);
            max = _PointTransform(max, Vector3.UnitZ);
            _FindDrawingExtensionFromPoint(max, false);



            // The second build uses the default TrasformPoint = true, so this path, not the
            // measured one, is the one painted.
            path = _MTextPath(mtext, rotText);            

            var Ncolor = myPen.Color;


            // Codes 1 to 7 map to named colours. Any other code, such as "8", leaves the pen
            // colour unchanged.
            if (colourmttext != "")
            {                
                switch(colourmttext)
                {
                    case "1":
                        Ncolor = System.Drawing.Color.FromName(KnownColor.Red.ToString());
                        break;
                    case "2":
                        Ncolor = System.Drawing.Color.FromName(KnownColor.Yellow.ToString());
                        break;
                    case "3":
                        Ncolor = System.Drawing.Color.FromName(KnownColor.Green.ToString());
                        break;
                    case "4":
                        Ncolor = System.Drawing.Color.FromName(KnownColor.Cyan.ToString());
                        break;
                    case "5":
                        Ncolor = System.Drawing.Color.FromName(KnownColor.Blue.ToString());
                        break;
                    case "6":
                        Ncolor = System.Drawing.Color.FromName(KnownColor.Magenta.ToString());
                        break;
                    case "7":
                        Ncolor = System.Drawing.Color.FromName(KnownColor.White.ToString());
                        break;

                } 
            }

            if (OnPrinting)
            {
                switch (m_PlotRendering)
                {

                    case PlotRenderingType.Color:
                        break;
                    case PlotRenderingType.Monochrome:
                        Ncolor = Color.Black;

                        break;
                    case PlotRenderingType.GrayScale:
                        // For a colour not built from a known name, Color.Name is its ARGB hex, so
                        // "ffffffff" and "white" both catch opaque white. White is drawn black in
                        // grayscale output.
                        if (Ncolor.Name.ToLower() == "ffffffff" || Ncolor.Name.ToLower() == "white")
                        {
                            Ncolor = Color.Black;
                        }
                        else
                        {
                            Ncolor = _GetGrayValue(Ncolor);
                        }

                        break;

                }
            }

            // The outline pen is set to 0.001 width after construction. The path is filled first
            // and then stroked in the same colour.
            var nPen = new System.Drawing.Pen(Ncolor, 0);
            nPen.Width = 0.001f;

            var nBrush = new System.Drawing.SolidBrush(nPen.Color);

            ctlGraphics.FillPath(nBrush, path);
            ctlGraphics.DrawPath(nPen, path);
        }

        /// <summary>
        /// Return GraphicsPath from MText.
        /// </summary>
        /// <param name="mtext"></param>
        /// <param name="rotText"></param>
        /// <param name="TrasformPoint"></param>
        /// <returns></returns>
        private GraphicsPath _MTextPath(MText mtext, double rotText = 0, bool TrasformPoint = true)
        {
            // The insertion point is converted from the entity's object coordinate system, defined
            // by its normal, to world coordinates. The untransformed world position is also reused
            // later as the pivot for the view transform.
            var position = MathHelper.Transform(mtext.Position, mtext.Normal, CoordinateSystem.Object, CoordinateSystem.World);

            var text = _AcadChars(mtext.PlainText());

            var pos = position;
            if (TrasformPoint)
            {
                pos = _PointTransform(pos, mtext.Normal);
            }

            var point = pos.ToPointF();

            // Take own Font propely from other mText Entity
            // can cause Error on custom SHX
            FontFamily fmFamily = null;

            var iSfont = "";

            if (mtext.Value.Contains("\\fgdt"))
            {
                mtext.Value = mtext.Value.Replace("\\fgdt", "");
            }
            if (mtext.Value.Contains("\\f"))
            {
                // The font name is the text after the first \f, cut at '|' and then at ';'. For
                // example, "\fArial|b0|i0;Text" gives "Arial".
                iSfont = mtext.Value.Substring(mtext.Value.IndexOf("\\f") + 2);
                iSfont = iSfont.Split('|')[0];
                iSfont = iSfont.Split(';')[0];
            }

            if (iSfont != "")
            {


                try
                {
                    // If constructing the named FontFamily throws, a family named "txt" is used
                    // instead. Without any \f code, the style's fontFamily is used.
                    fmFamily = new FontFamily(iSfont);
                }
                catch (Exception)
                {
                    fmFamily = new("txt");
                }
            }
            else
            {
                fmFamily = mtext.Style.fontFamily;
            }
            var fmStyle = (int)System.Drawing.FontStyle.Regular;

            var fmFormat = System.Drawing.StringFormat.GenericTypographic;

            if (IsUnicode(text))
            {
                fmStyle = (int)System.Drawing.FontStyle.Regular;
                fmFormat = StringFormat.GenericDefault;

            }

            // Alignment starts as Near and is set from the attachment point: Center for the center
            // points, Far for the right points. Left points keep Near.
            fmFormat.Alignment = StringAlignment.Near;
            switch (mtext.AttachmentPoint)
            {
                case MTextAttachmentPoint.TopCenter:
                    fmFormat.Alignment = StringAlignment.Center;
                    break;
                case MTextAttachmentPoint.TopRight:
                    fmFormat.Alignment = StringAlignment.Far;
                    break;
                case MTextAttachmentPoint.MiddleLeft:
                    fmFormat.Alignment = StringAlignment.Near;
                    break;
                case MTextAttachmentPoint.MiddleCenter:
                    fmFormat.Alignment = StringAlignment.Center;
                    break;
                case MTextAttachmentPoint.MiddleRight:
                    fmFormat.Alignment = StringAlignment.Far;
                    break;

                case MTextAttachmentPoint.BottomCenter:
                    fmFormat.Alignment = StringAlignment.Center;
                    break;
                case MTextAttachmentPoint.BottomRight:
                    fmFormat.Alignment = StringAlignment.Far;
                    break;
            }

            //Handle alignment style
            float scalingY = 1;

            // The pxq codes override the attachment alignment. They are checked in this order, so
            // if several are present, pxql wins over pxqc, and pxqc wins over pxqr.
            if (mtext.Value.Contains("pxqr"))
            {
                fmFormat.Alignment = StringAlignment.Far;
            }

            if (mtext.Value.Contains("pxqc"))
            {
                fmFormat.Alignment = StringAlignment.Center;
            }

            if (mtext.Value.Contains("pxql"))
            {
                fmFormat.Alignment = StringAlignment.Near;
            }

            if (mtext.Value.Contains("pxsm"))
            {
                // Parses the number between "pxsm" and the next ';' using invariant culture. For
                // example, "pxsm2;" sets scalingY to 2, which halves the MiddleCenter vertical
                // offset below. Without a following ';', IndexOf returns -1 and the value stays 1.
                var scaleStart = mtext.Value.IndexOf("pxsm") + 4;
                var scaleEnd = mtext.Value.IndexOf(";", scaleStart);
                if (scaleEnd >= scaleStart)
                {
                    scalingY = float.Parse(mtext.Value.Substring(scaleStart, scaleEnd - scaleStart), CultureInfo.InvariantCulture);
                }
            }


            // When a \S stacking code is present, every '#' in the text is shown as '/'.
            if (mtext.Value.Contains("\\S"))
            {
                text = text.Replace("#", "/");
            }


            var fmHeight = (float)mtext.Height;
            if (fmHeight <= 0)
            {
                fmHeight = 1;
            }
            //count newline 
            var a = 0;
            // Counts the line count as the number of \P breaks plus one. Every suffix of Value is
            // listed, and the count is how many start with \P. For example, "A\PB\PC" gives a = 3.
            var b = mtext.Value;
            var list = b.Select((c, i) => { return b[i..]; }).ToList();
            a = list.Count(sub => sub.StartsWith(@"\P"));
            a = a + 1;
            if (a == 0) a = 1;

            var height = mtext.Height;
          
            // A \H value ending in x is a multiplier. For example, with Height 2.5, "\H2x;" makes
            // both fmHeight and height 5. Without the x, the number replaces the height outright.
            // A '.' is swapped for decimalSeparetor, so the value parses under the current
            // culture.
            if (mtext.Value.Contains(@"\H"))
            {
                var heig = mtext.Value.Substring(mtext.Value.IndexOf(@"\H") + 2);
                heig = heig.Split(';')[0];
                if (heig.Contains("x"))
                {
                    fmHeight = fmHeight * float.Parse(heig.Replace("x", "").Replace('.', decimalSeparetor), CultureInfo.CurrentCulture);
                    height = height * double.Parse(heig.Replace("x", "").Replace('.', decimalSeparetor));
                }
                else
                {
                    fmHeight = float.Parse(heig.Replace('.', decimalSeparetor), CultureInfo.CurrentCulture);
                    height = double.Parse(heig.Replace('.', decimalSeparetor));
                }
            }
            
            var rectwidth = height* text.Length;

            // A \H value that parses to zero or less falls back to the entity's Height.
            if (fmHeight <= 0)
            {
                fmHeight = (float)mtext.Height;
            }
            
            var fmHeightFix = 1.1F;
            var mFont = new Font(fmFamily, fmHeight, System.Drawing.FontStyle.Regular, GraphicsUnit.Pixel);
            // The rough width estimate of height × character count is replaced by the measured
            // string width. That width uses a pixel-unit font of size fmHeight and a measuring
            // size of 1.1 × fmHeight.
            rectwidth = MeasureString(ctlGraphics, text, mFont, fmHeight * fmHeightFix).Width;
            // Falls back to the entity's reference rectangle width when the measured width times
            // the height is still smaller than that width.
            if (rectwidth * height < mtext.RectangleWidth)
            {
                rectwidth = mtext.RectangleWidth;
            }

            var ptStart = new PointF(point.X, point.Y);

            // Block scale stretches the layout width by X and both heights by Y. This happens
            // after measurement, so only the later em size and offsets see it.
            if (isBlockEntity)
            {
                rectwidth = rectwidth * BlockScale.X;
                height = height * BlockScale.Y;
                fmHeight = fmHeight * (float)BlockScale.Y;
                
            }

            // With far alignment, the start point moves right by 60% of the unused reference
            // width. For example, RectangleWidth 10 and rectwidth 4 shift X by 3.6.
            if (fmFormat.Alignment == StringAlignment.Far) {
                if (mtext.RectangleWidth-rectwidth > 0)
                {
                    ptStart.X = ptStart.X +(float) (mtext.RectangleWidth - rectwidth) *0.6f;
                }
                
            }

            // The rectangle height is negative, and spans all a lines of the text.
            var rect = new RectangleF(ptStart.X, ptStart.Y, (float)rectwidth, -(float)height * a);

            var path2 = new GraphicsPath();

            // The em size passed to AddString is 1.1 × fmHeight, multiplied by the style's width
            // factor when that factor is positive.
            var scaleWidth = fmHeight * fmHeightFix;
            if (mtext.Style.WidthFactor > 0)
            {
                scaleWidth = scaleWidth * (float)mtext.Style.WidthFactor;
            }
            AddString(path2, text, fmFamily, fmStyle, scaleWidth, rect, fmFormat);
            
            // The matrix starts as a Y mirror. Translate prepends by default, so each offset below
            // is applied before the mirror. For TopLeft this gives y' = 2·ptStart.Y − y +
            // height/5: with ptStart.Y 100 and height 10, a glyph at y 105 lands at 97.
            var mx2 = new System.Drawing.Drawing2D.Matrix(1, 0, 0, -1, 0, 0);
            switch (mtext.AttachmentPoint)
            {
                case MTextAttachmentPoint.TopLeft:
                    mx2.Translate(0 , -ptStart.Y*2-(float)height/5);
                    break;
                case MTextAttachmentPoint.TopCenter:
                    mx2.Translate(-(float)rectwidth/ 2, (float)(-ptStart.Y * 2 - height/5));
                    break;
                case MTextAttachmentPoint.TopRight:
                    mx2.Translate(-(float)rectwidth, -ptStart.Y * 2 - (float)height / 5);
                    break;

                // The middle rows add height/2 and the bottom rows add height × a to the mirrored
                // Y. Center and right attachments shift X left by half or all of rectwidth.
                case MTextAttachmentPoint.MiddleLeft:
                    mx2.Translate(0, -(float)(ptStart.Y * 2) - (float)height / 2-(float)height/5);
                    break;
                case MTextAttachmentPoint.MiddleCenter:
                    mx2.Translate(-(float)rectwidth / 2,( -(float)(ptStart.Y * 2) - (float)height / 2 - (float)height / 5) / scalingY);
                    break;
                case MTextAttachmentPoint.MiddleRight:
                    mx2.Translate(-(float)rectwidth, -(float)(ptStart.Y * 2) - (float)height / 2 - (float)height / 5);
                    break;

                case MTextAttachmentPoint.BottomLeft:
                    mx2.Translate(0, (float)(-ptStart.Y * 2 - height* a - height/5));
                    break;
                case MTextAttachmentPoint.BottomCenter:
                    mx2.Translate(-(float)rectwidth / 2, (float)(-ptStart.Y * 2 - height * a - height / 5));
                    break;
                case MTextAttachmentPoint.BottomRight:
                    mx2.Translate(-(float)rectwidth, (float)(-ptStart.Y * 2 - height * a - height / 5));
                    break;


            }

            path2.Transform(mx2);

            if (rotText != 0)
            {
                var me = new System.Drawing.Drawing2D.Matrix(1, 0, 0, 1, 0, 0);
                // Rotation is in degrees about the start point, and runs after the flip and
                // attachment offset.
                me.RotateAt((float)rotText, ptStart);
                path2.Transform(me);
            }



            if (TrasformPoint)
            {

                // Check transformation
                if (trans != Matrix.Identity || mtext.Normal != Vector3.UnitZ)
                {

                    var pt = _PointTransform(position, mtext.Normal);

                    // Combines the view matrix with the arbitrary-axis matrix of the normal. Its
                    // 2×2 part is passed to the GDI+ Matrix in transposed order, with offset pt.
                    var rt = trans * MathHelper.ArbitraryAxis(mtext.Normal);

                    var mx4 = new System.Drawing.Drawing2D.Matrix((float)rt.M11, (float)rt.M21, (float)rt.M12, (float)rt.M22, (float)pt.X, (float)pt.Y);
                    // The prepended translate by −pt makes the combined mapping p → R(p − pt) +
                    // pt. This applies the linear part about the transformed insertion point.
                    mx4.Translate(-(float)pt.X, -(float)pt.Y);
                    path2.Transform(mx4);
                }

            }

            try
            {

                // Return Text GraphicsPath

                return path2;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Return Path for MText Rendering Rubber Drag
        /// </summary>
        /// <param name="mtext"></param>
        /// <param name="rotText"></param>
        /// <returns></returns>
        private GraphicsPath _MTextPathRubber(MText mtext, double rotText = 0)
        {
            var text = _AcadChars(mtext.PlainText());


            var ptPos = WorldToCoords(mtext.Position.ToVector2() + RubberPosition);

            // Take own Font propely from other mText Entity
            // can cause Error on custom SHX
            FontFamily fmFamily = null;

            var iSfont = "";

            if (mtext.Value.Contains("\\fgdt"))
            {
                mtext.Value = mtext.Value.Replace("\\fgdt", "");
            }
            if (mtext.Value.Contains("\\f"))
            {
                iSfont = mtext.Value.Substring(mtext.Value.IndexOf("\\f") + 2);
                iSfont = iSfont.Split('|')[0];
                iSfont = iSfont.Split(';')[0];
            }

            if (iSfont != "")
            {


                try
                {
                    fmFamily = new FontFamily(iSfont);
                }
                catch (Exception)
                {
                    fmFamily = new("txt");
                }
            }
            else
            {
                fmFamily = mtext.Style.fontFamily;
            }
            var fmStyle = (int)System.Drawing.FontStyle.Regular;

            var fmFormat = System.Drawing.StringFormat.GenericTypographic;

            if (IsUnicode(text))
            {
                fmStyle = (int)System.Drawing.FontStyle.Regular;
                fmFormat = StringFormat.GenericDefault;

            }

            fmFormat.Alignment = StringAlignment.Near;
            switch (mtext.AttachmentPoint)
            {
                case MTextAttachmentPoint.TopCenter:
                    fmFormat.Alignment = StringAlignment.Center;
                    break;
                case MTextAttachmentPoint.TopRight:
                    fmFormat.Alignment = StringAlignment.Far;
                    break;
                case MTextAttachmentPoint.MiddleLeft:
                    fmFormat.Alignment = StringAlignment.Near;
                    break;
                case MTextAttachmentPoint.MiddleCenter:
                    fmFormat.Alignment = StringAlignment.Center;
                    break;
                case MTextAttachmentPoint.MiddleRight:
                    fmFormat.Alignment = StringAlignment.Far;
                    break;

                case MTextAttachmentPoint.BottomCenter:
                    fmFormat.Alignment = StringAlignment.Center;
                    break;
                case MTextAttachmentPoint.BottomRight:
                    fmFormat.Alignment = StringAlignment.Far;
                    break;
            }

            //Handle alignment style
            float scalingY = 1;

            if (mtext.Value.Contains("pxqr"))
            {
                fmFormat.Alignment = StringAlignment.Far;
            }

            if (mtext.Value.Contains("pxqc"))
            {
                fmFormat.Alignment = StringAlignment.Center;
            }

            if (mtext.Value.Contains("pxql"))
            {
                fmFormat.Alignment = StringAlignment.Near;
            }

            if (mtext.Value.Contains("pxsm"))
            {
                var scaleStart = mtext.Value.IndexOf("pxsm") + 4;
                var scaleEnd = mtext.Value.IndexOf(";", scaleStart);
                if (scaleEnd >= scaleStart)
                {
                    scalingY = float.Parse(mtext.Value.Substring(scaleStart, scaleEnd - scaleStart), CultureInfo.InvariantCulture);
                }
            }


            if (mtext.Value.Contains("\\S"))
            {
                text = text.Replace("#", "/");
            }


            // pixelHeight is kept separately from fmHeight, because \H and the block scale change
            // fmHeight, while the vertical correction below uses the unscaled pixel height.
            var pixelHeight = _WorldToPixel((float)mtext.Height);
            var fmHeight = pixelHeight;
            if (fmHeight <= 0)
            {
                fmHeight = 1;
            }


            // fix newLine and scale Text
            var a = 0;
            var b = mtext.Value;
            var list = b.Select((c, i) => { return b[i..]; }).ToList();
            a = list.Count(sub => sub.StartsWith(@"\P"));
            a = a + 1;
            if (a == 0) a = 1;

            var height = mtext.Height;
            
            if (mtext.Value.Contains(@"\H"))
            {
                var heig = mtext.Value.Substring(mtext.Value.IndexOf(@"\H") + 2);
                heig = heig.Split(';')[0];
                if (heig.Contains("x"))
                {
                    fmHeight = fmHeight * float.Parse(heig.Replace("x", "").Replace('.', decimalSeparetor), CultureInfo.CurrentCulture);
                    height = height * double.Parse(heig.Replace("x", "").Replace('.', decimalSeparetor));
                }
                else
                {
                    fmHeight = float.Parse(heig.Replace('.', decimalSeparetor), CultureInfo.CurrentCulture);
                    height = double.Parse(heig.Replace('.', decimalSeparetor));
                }
            }
            
            var rectwidth = height* text.Length;

            if (fmHeight <= 0)
            {
                fmHeight = (float)mtext.Height;
            }
           
            var fmHeightFix = 1.1F;
            var mFont = new Font(fmFamily, fmHeight, System.Drawing.FontStyle.Regular, GraphicsUnit.Pixel);
            rectwidth = MeasureString(ctlGraphics, text, mFont, fmHeight * fmHeightFix).Width;
            if (rectwidth * height < mtext.RectangleWidth)
            {
                rectwidth = mtext.RectangleWidth;
            }

            var ptStart = new PointF(ptPos.X, ptPos.Y);

            if (isBlockEntity)
            {

                rectwidth = rectwidth * BlockScale.X;
                height = height * BlockScale.Y;
                fmHeight = fmHeight * (float)BlockScale.Y;
                
            }

            if (fmFormat.Alignment == StringAlignment.Far)
            {
                if (mtext.RectangleWidth - rectwidth > 0)
                {
                    ptStart.X = ptStart.X + (float)(mtext.RectangleWidth - rectwidth) * 0.6f;
                }
            }

            var rect = new RectangleF(ptStart.X, ptStart.Y, (float)rectwidth, -(float)height * a);

            var path2 = new GraphicsPath();


            var scaleWidth = fmHeight * fmHeightFix;
            if (mtext.Style.WidthFactor > 0)
            {
                scaleWidth = scaleWidth * (float)mtext.Style.WidthFactor;
            }
            AddString(path2, text, fmFamily, fmStyle, scaleWidth, rect, fmFormat);

            var mx2 = new System.Drawing.Drawing2D.Matrix(1, 0, 0, -1, 0, 0);

            // The three prepended steps, together with the initial mirror, cancel into a pure
            // vertical shift of 2 × scaleFix with no flip, since screen Y already runs downward.
            // For TopLeft, the net result is y' = y − height/5 − 2·pixelHeight/3.
            var scaleFix = ptStart.Y - pixelHeight / 3;

            mx2.Translate(ptStart.X, -scaleFix);
            mx2.Scale(1, -1);
            mx2.Translate(-ptStart.X, scaleFix);

            // The attachment offsets match _MTextPath, and are applied first, before the shift and
            // the two mirrors above.
            switch (mtext.AttachmentPoint)
            {
                case MTextAttachmentPoint.TopLeft:
                    mx2.Translate(0 , -ptStart.Y*2-(float)height/5);
                    break;
                case MTextAttachmentPoint.TopCenter:
                    mx2.Translate(-(float)rectwidth/ 2, (float)(-ptStart.Y * 2 - height/5));
                    break;
                case MTextAttachmentPoint.TopRight:
                    mx2.Translate(-(float)rectwidth, -ptStart.Y * 2 - (float)height / 5);
                    break;

                case MTextAttachmentPoint.MiddleLeft:
                    mx2.Translate(0, -(float)(ptStart.Y * 2) - (float)height / 2-(float)height/5);
                    break;
                case MTextAttachmentPoint.MiddleCenter:
                    mx2.Translate(-(float)rectwidth / 2,( -(float)(ptStart.Y * 2) - (float)height / 2 - (float)height / 5) / scalingY);
                    break;
                case MTextAttachmentPoint.MiddleRight:
                    mx2.Translate(-(float)rectwidth, -(float)(ptStart.Y * 2) - (float)height / 2 - (float)height / 5);
                    break;

                case MTextAttachmentPoint.BottomLeft:
                    mx2.Translate(0, (float)(-ptStart.Y * 2 - height* a - height/5));
                    break;
                case MTextAttachmentPoint.BottomCenter:
                    mx2.Translate(-(float)rectwidth / 2, (float)(-ptStart.Y * 2 - height * a - height / 5));
                    break;
                case MTextAttachmentPoint.BottomRight:
                    mx2.Translate(-(float)rectwidth, (float)(-ptStart.Y * 2 - height * a - height / 5));
                    break;


            }

            path2.Transform(mx2);

            if (rotText != 0)
            {
                var me = new System.Drawing.Drawing2D.Matrix(1, 0, 0, 1, 0, 0);
                me.RotateAt((float)rotText, ptStart);
                path2.Transform(me);
            }

            // Return Rubber GraphicsPath

            try
            {
                return path2;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Draw a Tag Entity
        /// </summary>
        /// <param name="attributeDefinition"></param>
        private void DrawAttributeDefinition(AttributeDefinition attributeDefinition)
        {

            if (attributeDefinition.Value.ToString().Trim() == "")
            {
                return;
            }
            var rotText = attributeDefinition.Rotation;

            if (isBlockEntity)
            {
                rotText += BlockRotation;
            }

            var path2 = _TextPath(attributeDefinition.Value.ToString().Trim(), attributeDefinition.Position, attributeDefinition.Style, attributeDefinition.Alignment,attributeDefinition.Height, rotText, attributeDefinition.Normal, attributeDefinition.Position,1, true);

            // Unlike text and MText, these extents are stored on the entity but not passed to the
            // drawing-extension routines.
            attributeDefinition.MinExtension = new Vector3(path2.GetBounds().X, path2.GetBounds().Y, 0);
            attributeDefinition.MaxExtension = new Vector3(path2.GetBounds().X + path2.GetBounds().Width, path2.GetBounds().Y + path2.GetBounds().Height, 0);

            // A GDI+ pen of width 0 draws a one-pixel line whatever the transform. Here the
            // outline is drawn before the fill.
            var nPen = new System.Drawing.Pen(myPen.Color, 0);
            nPen.Width = 0;

            ctlGraphics.DrawPath(nPen, path2);
            var nBrush = new System.Drawing.SolidBrush(myPen.Color);
            ctlGraphics.FillPath(nBrush, path2);
        }


        /// <summary>
        /// Draw a Text entity
        /// </summary>
        /// <param name="text"></param>
        private void DrawTextPrivate(Entities.Text text)
        {

            if (text.Value.Trim() == "")
            {
                return;
            }

            var rotText = text.Rotation;


            if (isBlockEntity)
            {
                rotText = rotText + BlockRotation;
            }

            // Passes the alignment point and the entity's width factor, where attribute
            // definitions use the position and 1.
            var path2 = _TextPath(text.Value.Trim(), text.Position, text.Style,text.Alignment,text.Height,rotText,text.Normal,text.AlignmentPoint,text.WidthFactor, false);
            text.Lenght = path2.GetBounds().Width;
            text.MinExtension = new Vector2(path2.GetBounds().X, path2.GetBounds().Y);
            text.MaxExtension = new Vector2(path2.GetBounds().X + path2.GetBounds().Width, path2.GetBounds().Y + path2.GetBounds().Height);

            var min = text.MinExtension.ToVector3();
            min.Z = text.Position.Z;
            _FindDrawingExtensionHeader(min);
            min = _PointTransform(min,Vector3.UnitZ);
            _FindDrawingExtensionFromPoint(min, false);


            var max = text.MaxExtension.ToVector3();
            max.Z = text.Position.Z;
            _FindDrawingExtensionHeader(max);
            max = _PointTransform(max, Vector3.UnitZ);
            _FindDrawingExtensionFromPoint(max, false);



            // Only this second path, built with the final flag true, is painted. Its bounds are
            // not written back to the entity.
            path2 = _TextPath(text.Value.Trim(), text.Position, text.Style,text.Alignment, text.Height, rotText, text.Normal, text.AlignmentPoint, text.WidthFactor,true);

            var pen2 = new System.Drawing.Pen(myPen.Color, 0);
            pen2.Width = 0.001f;
            ctlGraphics.DrawPath(pen2, path2);
            var brush = new System.Drawing.SolidBrush(myPen.Color);
            ctlGraphics.FillPath(brush, path2);
        }

    }
}
