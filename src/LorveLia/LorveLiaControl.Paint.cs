/*
 * Paints a DXF document into a cached bitmap and overlays the live interaction graphics on top.
 * OnPaint rebuilds the bitmap only when no rubber band is shown or a zoom or pan is in progress.
 * Otherwise it copies the bitmap from the previous full render to the screen, so a moving rubber
 * band does not redraw the whole drawing. Object-snap symbols and the rubber band (either a
 * polygon or a set of entities offset by RubberPosition) are then drawn straight onto the paint
 * surface, over the copied bitmap. DrawPolylineLikeObjects handles the polyline cases and uses the
 * shared RubberPen that OnPaint sets up for each entity.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using LorveLia.Entities;
using LorveLia.Objects;
using LorveLia.Tables;
using LorveLia.Blocks;
using LwPolylineVertex = LorveLia.Entities.LwPolylineVertex;
using Image = LorveLia.Entities.Image;
using Point = System.Drawing.Point;
using PolylineVertex = LorveLia.Entities.PolylineVertex;

namespace LorveLia
{
    /// <summary>
    /// DXF Reader in .NET.
    /// </summary>
    public partial class LorveLiaControl : System.Windows.Forms.UserControl
    {
        #region Event Functions

        /// <summary>
        /// Runs in three stages: refresh the cached drawing bitmap when needed and copy it to the
        /// screen, draw any pending object-snap markers, then draw the rubber band. The later
        /// stages paint directly on e.Graphics, so they sit above the bitmap and are never stored
        /// in it.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // A one-shot flag. The first paint after it is set does nothing at all and clears the
            // flag, so the next paint behaves normally.
            if (dontDisplayAfterRead)
            {
                dontDisplayAfterRead = false;
                return;
            }

            // With no document loaded, the bitmap stage is skipped entirely, but snap markers and
            // the rubber band below are still drawn.
            if (m_DXFdoc != null)
            {
                base.OnPaint(e);

                // The full render runs only when there is nothing interactive to overlay, or when
                // the view itself is changing. During a rubber-band drag with a fixed view, the
                // existing myBitmap is reused as is.
                if (ShowRubberBandType == ShowRubberBandTypeEnum.None || OnZoomPan)
                {
                    InitGraphics();
                    // The clip bounds are read after InitGraphics has set up ctlGraphics, so they
                    // reflect the current view. Their width is kept in myWidth.
                    RectangleF visible = VisibleClipBounds(ctlGraphics);
                    myWidth = visible.Width;

                    // The corners are the visible clip area in world units, as the view transform is set.
                    m_LowerLeftCorner = new Vector2(visible.X, visible.Y);
                    m_UpperRightCorner = new Vector2(visible.Right, visible.Bottom);

                    // Drawing order sets stacking: loose images first, then the document entities,
                    // then the non-DXF overlay from DrawNoDXF, so later layers cover earlier ones.
                    if (DrawImages.Count > 0)
                        this.DrawNoDXFImages();

                    if (m_DXFdoc.Entities.Count > 0) 
                    {
                        this.DrawDXF();
                        if (m_HighlightNotContinuous)
                        {
                            // The check for unconnected endpoints runs only when the active
                            // viewport looks straight down the Z axis, that is, in a plain top
                            // view.
                            if (m_DXFdoc.VPorts["*Active"].ViewDirection == Vector3.UnitZ)
                                CheckNotConnectedPoints();
                        }
                    }

                    this.DrawNoDXF();
                }

                // This copy happens on every paint with a document, whether or not the bitmap was
                // just rebuilt. That is how the cached drawing stays under the rubber band.
                e.Graphics.DrawImage(myBitmap, 0, 0);

                // m_Image is given the same bitmap object that was just painted.
                this.m_Image = myBitmap;

                // Highlighted entities only last for one paint. The list is emptied after each
                // paint with a document, so whoever fills it must do so again before the next
                // repaint.
                m_HighLightedEntities.Clear();
            }

            // Snap markers are drawn once per request. The flag is cleared at the end of this
            // block, so the markers disappear on the next paint unless something sets the flag and
            // fills _osnapSymbols again.
            if (flagOsnapPoint)
            {
                System.Drawing.Pen greenPen = new System.Drawing.Pen(this.HighlightGrabPointsOnHoverColor, (float)Global.m_GrabPointsPenWidth);
                Point p1 = new Point();
                Point p2 = new Point();
                foreach(osnapSymbols item in _osnapSymbols)
                {
                    if (item.linesPoints.Count > 0)
                    {
                        // linesPoints holds line segments as consecutive pairs of world points,
                        // entries i and i+1, so its count is expected to be even.
                        for (int i = 0; i < item.linesPoints.Count; i += 2)
                        {
                            p1 = WorldToCoords(item.linesPoints[i]);
                            p2 = WorldToCoords(item.linesPoints[i + 1]);
                            e.Graphics.DrawLine(greenPen, p1.X, p1.Y, p2.X, p2.Y);
                        }
                    }

                    if (item.polygonPoints.Count > 0)
                    {
                        // The polygon points are converted from world to pixel coordinates one by
                        // one, and DrawPolygon closes the shape back to the first point.
                        Point[] pPoly = new Point[item.polygonPoints.Count()];
                        for (int i = 0; i < item.polygonPoints.Count(); i++)
                        {
                            pPoly[i] = WorldToCoords(item.polygonPoints[i]);
                        }
                        e.Graphics.DrawPolygon(greenPen, pPoly);
                    }
                }

                flagOsnapPoint = false;
            }

            // The rubber band is drawn last, so it sits above both the drawing and the snap
            // markers.
            switch (ShowRubberBandType)
            {
                case ShowRubberBandTypeEnum.None:
                    break;
                case ShowRubberBandTypeEnum.Polygon:
                    // DrawLines needs at least two points, so a polygon band with zero or one
                    // point draws nothing.
                    if (pPol.Length > 1)
                    {
                        // A null fill color means outline only. Otherwise the fill goes first so
                        // the outline stays visible on top. An open polygon's outline has no
                        // closing edge.
                        if (RubberFillColor != null)
                        {
                            System.Drawing.SolidBrush redBrush = new System.Drawing.SolidBrush(RubberFillColor.Value);
                            e.Graphics.FillPolygon(redBrush, pPol);
                        }
                        if (RubberClosed)
                            e.Graphics.DrawPolygon(this.RubberPen, pPol);
                        else
                            e.Graphics.DrawLines(this.RubberPen, pPol);
                    }
                    break;
                // RubberEntities is drawn as a preview, shifted in world units by RubberPosition
                // and styled according to each entity's linetype name.
                case ShowRubberBandTypeEnum.Entities:
                    if (RubberEntities != null)
                    {
                        // Dimensions and inserts have no geometry of their own in the switch
                        // below, so their exploded parts are collected here and drawn in their
                        // place. Only one level is expanded, because the loop stops at the
                        // original count and a nested insert inside an exploded block is not
                        // expanded again.
                        List<EntityObject> myBlockEntities = new List<EntityObject>();
                        for (int i = 0; i < RubberEntities.Count; i++)
                        {
                            if (RubberEntities[i] != null)
                            {
                                if (RubberEntities[i] != null)
                                {
                                    if (RubberEntities[i].Type == EntityType.Dimension)
                                        myBlockEntities.AddRange(((Dimension)RubberEntities[i]).Explode());
                                    if (RubberEntities[i].Type == EntityType.Insert)
                                        myBlockEntities.AddRange(((Insert)RubberEntities[i]).Explode());
                                }
                            }
                        }

                        // Remembering the original count lets the temporary exploded entities be
                        // removed after drawing, so the caller's list comes back unchanged.
                        int myOriginalCount = RubberEntities.Count;
                        RubberEntities.AddRange(myBlockEntities);

                        // This loop runs over the original entries and the appended exploded parts
                        // together. The original Dimension and Insert entries reach cases that
                        // draw nothing.
                        for (int j = 0; j < RubberEntities.Count; j++)
                        {
                            if (RubberEntities[j] != null)
                            {
                                // The linetype name is used as a style key, not as a real
                                // linetype. It chooses both the dash pattern and where the color
                                // comes from. The default color is the entity's own color value,
                                // without resolving ByLayer.
                                RubberBandType rbt = RubberBandType.EntityColor;
                                Color rubberColor = RubberEntities[j].Color.ToColor();
                                switch (RubberEntities[j].Linetype.Name)
                                {
                                    // "Solid" ignores the entity's color and uses the control's
                                    // rubber-band color.
                                    case "Solid":
                                        rbt = RubberBandType.Solid;
                                        rubberColor = m_RubberBandColor;
                                        break;
                                    case "Dashed":
                                        rbt = RubberBandType.Dashed;
                                        break;
                                    case "Dot":
                                        rbt = RubberBandType.Dot;
                                        break;
                                    // "CurrentColor" follows the document's current drawing color.
                                    // A ByLayer current color is taken from the current layer. If
                                    // no current color is set, the control's ForeColor is used.
                                    case "CurrentColor":
                                        rbt = RubberBandType.CurrentColor;
                                        if (m_DXFdoc.CurrentColor != null)
                                        {
                                            if (!m_DXFdoc.CurrentColor.IsByLayer)
                                                rubberColor = m_DXFdoc.CurrentColor.ToColor();
                                            else
                                                rubberColor = m_DXFdoc.Layers[m_DXFdoc.CurrentLayer].Color.ToColor();
                                        }
                                        else
                                            rubberColor = ForeColor;
                                        break;
                                    // "EntityColor" resolves ByLayer to the entity's layer color,
                                    // so an entity on a red layer with a ByLayer color previews in
                                    // red.
                                    case "EntityColor":
                                        rbt = RubberBandType.EntityColor;
                                        if (RubberEntities[j].Color.IsByLayer)
                                            rubberColor = RubberEntities[j].Layer.Color.ToColor();
                                        else
                                            rubberColor = RubberEntities[j].Color.ToColor();
                                        break;
                                    // Any other linetype name falls back to a dotted pen with the
                                    // entity's raw color.
                                    default:
                                        rbt = RubberBandType.Dot;
                                        break;
                                }
                                // RubberPen is a shared field and is replaced for every entity.
                                // The pen made for the last entity stays in place after the loop
                                // and is the one used for later polygon rubber bands.
                                RubberPen = CreateRubberPen(rubberColor, rbt);
                                switch (RubberEntities[j].Type)
                                {
                                    case EntityType.Arc:
                                        {
                                            // The arc is first sampled into a 36-segment polyline
                                            // and then turned into a point list. Those points are
                                            // in the arc's own plane, so each one is transformed
                                            // by the arc's normal before the RubberPosition offset
                                            // and the conversion to pixels.
                                            System.Collections.Generic.List<Vector2> myPol = MathHelper.PolylineToPolygon(((LorveLia.Entities.Arc)RubberEntities[j]).ToPolyline(36), 100);
                                            Point[] Pnt = new Point[myPol.Count()];

                                            for (int k = 0; k < myPol.Count(); k++)
                                            {
                                                Vector2 _tmpPnt2 = myPol[k];
                                                Vector3 _tmpPnt3 = this._PointTransform(_tmpPnt2.ToVector3(), ((LorveLia.Entities.Arc)RubberEntities[j]).Normal);
                                                Pnt[k] = WorldToCoords(_tmpPnt3.ToVector2() + RubberPosition);
                                            }

                                            e.Graphics.DrawLines(RubberPen, Pnt);
                                            break;
                                        }
                                    case EntityType.Attribute:
                                        break;
                                    case EntityType.AttributeDefinition:
                                        break;
                                    case EntityType.Body:
                                        break;
                                    case EntityType.Circle:
                                        {
                                            Circle h = (Circle)RubberEntities[j];

                                            // The circle is sampled at 36 points spaced 360 / 36 =
                                            // 10 degrees apart. For example, k = 9 gives 90
                                            // degrees, which is the point (Center.X, Center.Y +
                                            // Radius) before the normal transform.
                                            int myPoints = 36;
                                            double myAngle = 360 / myPoints;
                                            System.Drawing.PointF[] Pnt = new System.Drawing.PointF[myPoints];
                                            for (int k = 0; k < myPoints; k++)
                                            {
                                                Vector3 pnt = new Vector3(h.Center.X + h.Radius * Math.Cos(myAngle * k * (Math.PI / 180.0)), h.Center.Y + h.Radius * Math.Sin(myAngle * k * (Math.PI / 180.0)), h.Center.Z);
                                                Vector3 _tmpPnt = this._PointTransform(pnt, h.Normal);

                                                Pnt[k] = WorldToCoords(_tmpPnt.ToVector2() + RubberPosition);
                                            }

                                            // DrawClosedCurve draws a smooth closed curve through
                                            // the 36 points. Any exception it throws is swallowed,
                                            // so that entity is simply left out and the rest of
                                            // the rubber band still draws.
                                            try
                                            {
                                                e.Graphics.DrawClosedCurve(RubberPen, Pnt);
                                            }
                                            catch
                                            {
                                            }

                                            break;
                                        }
                                    case EntityType.Dimension:
                                        break;
                                    case EntityType.Ellipse:
                                        {
                                            // The ellipse is sampled into a 100-vertex polyline.
                                            // Only the X and Y of each vertex are kept, and unlike
                                            // arcs and circles these points are not passed through
                                            // _PointTransform.
                                            List<Vector2> pnt = new List<Vector2>();
                                            pnt.Clear();
                                            foreach (LwPolylineVertex item in ((Ellipse)RubberEntities[j]).ToPolyline(100).Vertexes)
                                            {
                                                pnt.Add(new Vector2(item.Position.X, item.Position.Y));
                                            }

                                            Point[] Pnt = new Point[pnt.Count()];
                                            for (int k = 0; k < pnt.Count(); k++)
                                            {
                                                Pnt[k] = WorldToCoords(pnt[k] + RubberPosition);
                                            }

                                            // A full ellipse is closed back to its first point,
                                            // while an elliptical arc is left open.
                                            if (((Ellipse)RubberEntities[j]).IsFullEllipse)
                                            {
                                                e.Graphics.DrawPolygon(this.RubberPen, Pnt);
                                            }
                                            else
                                            {
                                                e.Graphics.DrawLines(this.RubberPen, Pnt);
                                            }

                                            break;
                                        }
                                    case EntityType.Face3D:
                                        {
                                            // The vertices are taken in stored order, so the
                                            // polygon runs first, second, third, fourth around
                                            // the outline.
                                            Point[] Pnt = new Point[4];
                                            Pnt[0] = WorldToCoords(((Face3D)RubberEntities[j]).FirstVertex.ToVector2() + RubberPosition);
                                            Pnt[1] = WorldToCoords(((Face3D)RubberEntities[j]).SecondVertex.ToVector2() + RubberPosition);
                                            Pnt[2] = WorldToCoords(((Face3D)RubberEntities[j]).ThirdVertex.ToVector2() + RubberPosition);
                                            Pnt[3] = WorldToCoords(((Face3D)RubberEntities[j]).FourthVertex.ToVector2() + RubberPosition);
                                            System.Drawing.SolidBrush myBrush = new System.Drawing.SolidBrush(RubberPen.Color);
                                            e.Graphics.DrawPolygon(RubberPen, Pnt);
                                            break;
                                        }
                                    case EntityType.Hatch:
                                        break;
                                    case EntityType.Helix:
                                        break;
                                    case EntityType.Image:
                                        {
                                            Image image = (Image)RubberEntities[j];
                                            // The image file is loaded from disk on every paint
                                            // and disposed at the end of this case.
                                            Bitmap myImage = new Bitmap(image.Definition.FileName);

                                            ColorMatrix colorMatrix = new ColorMatrix();

                                            // Matrix33 of a ColorMatrix scales alpha. A
                                            // transparency of 30 gives 1 - 30 / 100 = 0.7, so the
                                            // image is 70% opaque. A ByLayer transparency leaves
                                            // the identity matrix, which draws fully opaque.
                                            if (!image.Transparency.IsByLayer)
                                                colorMatrix.Matrix33 = 1f - image.Transparency.Value / 100f;

                                            ImageAttributes imageAttributes = new ImageAttributes();
                                            imageAttributes.SetColorMatrix(colorMatrix);

                                            double width = image.Width;
                                            double height = image.Height;

                                            // The four corners of the unrotated image rectangle in
                                            // world units: Position (lower left), upper right,
                                            // upper left, and lower right.
                                            Vector3 _tmpPnt1 = image.Position;
                                            Vector3 _tmpPnt2 = new Vector3(image.Position.X + width, image.Position.Y + height, 0);
                                            Vector3 _tmpPnt3 = new Vector3(image.Position.X, image.Position.Y + height, 0);
                                            Vector3 _tmpPnt4 = new Vector3(image.Position.X + width, image.Position.Y, 0);

                                            _tmpPnt1 = this._PointTransform(_tmpPnt1, Vector3.UnitZ);
                                            _tmpPnt2 = this._PointTransform(_tmpPnt2, Vector3.UnitZ);
                                            _tmpPnt3 = this._PointTransform(_tmpPnt3, Vector3.UnitZ);
                                            _tmpPnt4 = this._PointTransform(_tmpPnt4, Vector3.UnitZ);

                                            // apply rotation
                                            if (image.Rotation != 0.0)
                                            {
                                                // Each corner is rotated about image.Position: it is
                                                // moved so the position becomes the origin, rotated
                                                // about Z by the angle converted from degrees to
                                                // radians (90 becomes pi / 2), and moved back.
                                                if (image.Position != Vector3.Zero)
                                                    _tmpPnt1 -= image.Position;
                                                _tmpPnt1 = Matrix.RotationZ(image.Rotation * (Math.PI / 180.0)) * _tmpPnt1;
                                                if (image.Position != Vector3.Zero)
                                                    _tmpPnt1 += image.Position;

                                                if (image.Position != Vector3.Zero)
                                                    _tmpPnt2 -= image.Position;
                                                _tmpPnt2 = Matrix.RotationZ(image.Rotation * (Math.PI / 180.0)) * _tmpPnt2;
                                                if (image.Position != Vector3.Zero)
                                                    _tmpPnt2 += image.Position;

                                                if (image.Position != Vector3.Zero)
                                                    _tmpPnt3 -= image.Position;
                                                _tmpPnt3 = Matrix.RotationZ(image.Rotation * (Math.PI / 180.0)) * _tmpPnt3;
                                                if (image.Position != Vector3.Zero)
                                                    _tmpPnt3 += image.Position;

                                                if (image.Position != Vector3.Zero)
                                                    _tmpPnt4 -= image.Position;
                                                _tmpPnt4 = Matrix.RotationZ(image.Rotation * (Math.PI / 180.0)) * _tmpPnt4;
                                                if (image.Position != Vector3.Zero)
                                                    _tmpPnt4 += image.Position;
                                            }

                                            // The corners are stored out of order, giving the
                                            // outline order lower left, upper left, upper right,
                                            // lower right, so DrawPolygon traces the rectangle
                                            // without crossing itself.
                                            Point[] Pnt = new Point[4];
                                            Pnt[0] = WorldToCoords(_tmpPnt1.ToVector2() + RubberPosition);
                                            Pnt[2] = WorldToCoords(_tmpPnt2.ToVector2() + RubberPosition);
                                            Pnt[1] = WorldToCoords(_tmpPnt3.ToVector2() + RubberPosition);
                                            Pnt[3] = WorldToCoords(_tmpPnt4.ToVector2() + RubberPosition);

                                            e.Graphics.DrawPolygon(RubberPen, Pnt);

                                            // DrawImage with three points maps the source
                                            // rectangle's upper-left, upper-right and lower-left
                                            // corners to these points. Using upper left (Pnt[1]),
                                            // upper right (Pnt[2]) and lower left (Pnt[0]) keeps
                                            // the picture upright in a Y-up world, and a rotation
                                            // turns it into a parallelogram.
                                            PointF[] destPoints = {
                                                            new PointF((float)Pnt[1].X, (float)Pnt[1].Y),
                                                            new PointF((float)Pnt[2].X, (float)Pnt[2].Y),
                                                            new PointF((float)Pnt[0].X, (float)Pnt[0].Y),
                                                        };

                                            // The source rectangle covers the full pixel size
                                            // recorded in the image definition, and the color
                                            // matrix above controls the opacity.
                                            e.Graphics.DrawImage(myImage, 
                                                destPoints, 
                                                new Rectangle(0, 0, image.Definition.Width, image.Definition.Height), 
                                                GraphicsUnit.Pixel, 
                                                imageAttributes);

                                            imageAttributes.Dispose();
                                            myImage.Dispose();

                                            break;
                                        }
                                    case EntityType.Insert:
                                        break;
                                    case EntityType.Leader:
                                        break;
                                    case EntityType.Line:
                                        {
                                            LorveLia.Entities.Line l = (LorveLia.Entities.Line)RubberEntities[j];

                                            Vector3 _tmpPnt1 = l.StartPoint;
                                            Vector3 _tmpPnt2 = l.EndPoint;
                                            _tmpPnt1 = this._PointTransform(_tmpPnt1, Vector3.UnitZ);
                                            _tmpPnt2 = this._PointTransform(_tmpPnt2, Vector3.UnitZ);

                                            Point p1 = WorldToCoords(_tmpPnt1.ToVector2() + RubberPosition);
                                            Point p2 = WorldToCoords(_tmpPnt2.ToVector2() + RubberPosition);
                                            e.Graphics.DrawLine(RubberPen, p1.X, p1.Y, p2.X, p2.Y);
                                            break;
                                        }
                                    case EntityType.LightWeightPolyline:
                                        // LwPolyline and Polyline share one routine, which also
                                        // sets RubberPen's width from the entity's start width.
                                        DrawPolylineLikeObjects(e, RubberEntities[j]);
                                        break;
                                    case EntityType.Mesh:
                                        break;
                                    case EntityType.MLine:
                                        {
                                            LorveLia.Entities.MLine l = (LorveLia.Entities.MLine)RubberEntities[j];

                                            // Each pass draws one segment of every MLine element,
                                            // between vertex i and vertex i + 1. A multiline with
                                            // fewer than two vertices therefore draws nothing.
                                            for (int i = 0; i < l.Vertexes.Count - 1; i++)
                                            {
                                                // The element count is taken from vertex i, and
                                                // vertex i + 1 is indexed with the same k, so
                                                // consecutive vertices are expected to carry the
                                                // same number of element distances.
                                                for (int k = 0; k < l.Vertexes[i].Distances.Count(); k++)
                                                {
                                                    // Each element is offset from the vertex location
                                                    // along that vertex's miter direction by the
                                                    // element's first distance value. For example,
                                                    // location (0, 0), miter (0, 1) and distance 0.5
                                                    // give (0, 0.5). The Z value is the multiline's
                                                    // elevation.
                                                    Vector3 _tmpPnt1 = new Vector3(l.Vertexes[i].Location.X + (l.Vertexes[i].Distances[k][0]) * l.Vertexes[i].Miter.X, l.Vertexes[i].Location.Y + (l.Vertexes[i].Distances[k][0]) * l.Vertexes[i].Miter.Y, l.Elevation);
                                                    Vector3 _tmpPnt2 = new Vector3(l.Vertexes[i + 1].Location.X + (l.Vertexes[i + 1].Distances[k][0]) * l.Vertexes[i + 1].Miter.X, l.Vertexes[i + 1].Location.Y + (l.Vertexes[i + 1].Distances[k][0]) * l.Vertexes[i + 1].Miter.Y, l.Elevation);

                                                    _tmpPnt1 = this._PointTransform(_tmpPnt1, Vector3.UnitZ);
                                                    _tmpPnt2 = this._PointTransform(_tmpPnt2, Vector3.UnitZ);

                                                    Point p1 = WorldToCoords(_tmpPnt1.ToVector2() + RubberPosition);
                                                    Point p2 = WorldToCoords(_tmpPnt2.ToVector2() + RubberPosition);

                                                    GraphicsPath trace = new GraphicsPath();
                                                    trace.AddLine(
                                                        (float)p1.X, 
                                                        (float)p1.Y,
                                                        (float)p2.X,
                                                        (float)p2.Y);
                                                    e.Graphics.DrawPath(RubberPen, trace);
                                                }
                                            }

                                            break;
                                        }
                                    case EntityType.MText:
                                        {
                                            LorveLia.Entities.MText t = (LorveLia.Entities.MText)RubberEntities[j];
                                            // The angle is passed as 360 minus the rotation, so a
                                            // text rotated 30 degrees is drawn at 330. Screen Y
                                            // points down, so angles run the other way from the
                                            // Y-up drawing.
                                            GraphicsPath path = _MTextPathRubber(t, 360.0 - t.Rotation);
                                            // The glyph path is first outlined with a hairline pen
                                            // and then filled with a brush of the same color, so
                                            // the text shows as solid letters in the rubber-band
                                            // color.
                                            Pen priceLetter = new Pen(RubberPen.Color, 0.0f);
                                            priceLetter.Width = 0.001f;
                                            e.Graphics.DrawPath(priceLetter, path);
                                            System.Drawing.SolidBrush priceBrash = new System.Drawing.SolidBrush(RubberPen.Color);
                                            e.Graphics.FillPath(priceBrash, path);
                                            break;
                                        }
                                    case EntityType.Point:
                                        {
                                            // A point is drawn as a filled square psize pixels on
                                            // each side, with its top-left corner at the point's
                                            // pixel position.
                                            Point p = WorldToCoords(((LorveLia.Entities.Point)RubberEntities[j]).Position.ToVector2() + RubberPosition);
                                            System.Drawing.SolidBrush redBrush = new System.Drawing.SolidBrush(RubberPen.Color);
                                            e.Graphics.FillRectangle(redBrush, p.X + 0, p.Y + 0, psize, psize);
                                            break;
                                        }
                                    case EntityType.Polyline:
                                        DrawPolylineLikeObjects(e, RubberEntities[j]);
                                        break;
                                    case EntityType.Shape:
                                        break;
                                    case EntityType.Solid:
                                        {
                                            Point[] Pnt = new Point[4];
                                            // The third and fourth vertices are swapped. In DXF
                                            // Solid and Trace entities, taking the
                                            // vertices in stored order would draw a crossed
                                            // bow-tie.
                                            Pnt[0] = WorldToCoords(((Solid)RubberEntities[j]).FirstVertex.ToVector2() + RubberPosition);
                                            Pnt[1] = WorldToCoords(((Solid)RubberEntities[j]).SecondVertex.ToVector2() + RubberPosition);
                                            Pnt[3] = WorldToCoords(((Solid)RubberEntities[j]).ThirdVertex.ToVector2() + RubberPosition);
                                            Pnt[2] = WorldToCoords(((Solid)RubberEntities[j]).FourthVertex.ToVector2() + RubberPosition);
                                            System.Drawing.SolidBrush myBrush = new System.Drawing.SolidBrush(this.RubberPen.Color);
                                            e.Graphics.FillPolygon(myBrush, Pnt);
                                            break;
                                        }
                                    case EntityType.Solid3D:
                                        break;
                                    case EntityType.Spline:
                                        {
                                            // The spline is sampled into a 50-segment polyline.
                                            // Only the X and Y of each vertex are used, with no
                                            // normal transform.
                                            Polyline poly =((Spline)RubberEntities[j]).ToPolyline(50);
                                            List<Vector2> pnt = new List<Vector2>();
                                            pnt.Clear();
                                            foreach (PolylineVertex item in poly.Vertexes)
                                            {
                                                pnt.Add(new Vector2(item.Position.X, item.Position.Y));
                                            }

                                            Point[] Pnt = new Point[pnt.Count()];
                                            for (int k = 0; k < pnt.Count(); k++)
                                            {
                                                Pnt[k] = WorldToCoords(pnt[k] + RubberPosition);
                                            }

                                            // A closed spline is drawn as a polygon, and an open
                                            // spline as an open chain of lines.
                                            if (((Spline)RubberEntities[j]).IsClosed)
                                            {
                                                e.Graphics.DrawPolygon(this.RubberPen, Pnt);
                                            }
                                            else
                                            {
                                                e.Graphics.DrawLines(this.RubberPen, Pnt);
                                            }

                                            break;
                                        }
                                    case EntityType.Text:
                                        {
                                            LorveLia.Entities.Text t = (LorveLia.Entities.Text)RubberEntities[j];
                                            // Empty or whitespace-only text is skipped, so nothing
                                            // is rendered for it.
                                            if (string.IsNullOrWhiteSpace(t.Value) == false)
                                            {
                                                Point p1 = WorldToCoords(t.Position.ToVector2() + RubberPosition);
                                                Point p2 = WorldToCoords(t.AlignmentPoint.ToVector2() + RubberPosition);
                                                // The text height is converted from world units to
                                                // pixels, so the glyph size follows the current
                                                // zoom.
                                                double height = _WorldToPixel((float)t.Height);
                                                // Both the insertion point and the alignment point
                                                // are converted to pixels and passed to _TextPath,
                                                // which places the trimmed string using the text's
                                                // style, alignment, width factor and the same
                                                // 360-minus-rotation angle.
                                                GraphicsPath path = _TextPath(t.Value.Trim(), p1, t.Style, t.Alignment, height, 360.0 - t.Rotation, t.Normal, p2, t.WidthFactor, true);
                                                Pen priceLetter = new Pen(RubberPen.Color, 0.0f);
                                                priceLetter.Width = 0.001f;
                                                e.Graphics.DrawPath(priceLetter, path);

                                                System.Drawing.SolidBrush priceBrash = new System.Drawing.SolidBrush(RubberPen.Color);
                                                e.Graphics.FillPath(priceBrash, path);
                                            }
                                            break;
                                        }
                                    case EntityType.Tolerance:
                                        break;
                                    case EntityType.Trace:
                                        {
                                            // The Trace vertices are placed in the same swapped
                                            // order as in the Solid case, and the shape is filled
                                            // rather than outlined.
                                            Point[] Pnt = new Point[4];

                                            Pnt[0] = WorldToCoords(((Trace)RubberEntities[j]).FirstVertex.ToVector2() + RubberPosition);
                                            Pnt[1] = WorldToCoords(((Trace)RubberEntities[j]).SecondVertex.ToVector2() + RubberPosition);
                                            Pnt[3] = WorldToCoords(((Trace)RubberEntities[j]).ThirdVertex.ToVector2() + RubberPosition);
                                            Pnt[2] = WorldToCoords(((Trace)RubberEntities[j]).FourthVertex.ToVector2() + RubberPosition);

                                            System.Drawing.SolidBrush myBrush = new System.Drawing.SolidBrush(RubberPen.Color);

                                            e.Graphics.FillPolygon(myBrush, Pnt);

                                            break;
                                        }
                                }
                            }
                        }

                        // The exploded parts appended earlier are removed by position, leaving
                        // exactly the first myOriginalCount entries the caller supplied.
                        RubberEntities.RemoveRange(myOriginalCount, myBlockEntities.Count);
                    }

                    break;
            }
        }

        /// <summary>
        /// Previews an LwPolyline or a Polyline using the current RubberPen. Both types share this
        /// path because MathHelper.PolylineToPolygon accepts either entity and returns its outline
        /// as 2D points.
        /// </summary>
        private void DrawPolylineLikeObjects(PaintEventArgs e, EntityObject entity)
        {
            bool isClosedPolyline = false;
            // Only these two entity types set the closed flag and the pen width. For any other
            // type, the polyline stays open and RubberPen keeps its current width.
            if (entity.Type == EntityType.LightWeightPolyline)
            {
                isClosedPolyline = ((LwPolyline)entity).IsClosed;
                // Pen width is set in pixels from the polyline's start width, and it changes the
                // shared RubberPen itself. A start width of 0 gives the thinnest line GDI+ can
                // draw.
                RubberPen.Width = (float)((LwPolyline)entity).StartWidth;
            }

            if (entity.Type == EntityType.Polyline)
            {
                isClosedPolyline = ((Polyline)entity).IsClosed;
                RubberPen.Width = (float)((Polyline)entity).StartWidth;
            }

            // The 100 is passed to the polygon conversion along with the entity, and the result is
            // a list of 2D outline points.
            List<Vector2> pol = MathHelper.PolylineToPolygon(entity, 100);

            Point[] Pnt = new Point[pol.Count()];
            for (int k = 0; k < pol.Count(); k++)
            {
                Vector2 _tmpPnt1 = new Vector2(pol[k].X, pol[k].Y);
                // Each point is lifted to the document's current elevation before the Z-normal
                // transform, and is then shifted by RubberPosition and converted to pixel
                // coordinates.
                Vector3 _tmpPnt2 = this._PointTransform(new Vector3(_tmpPnt1.X, _tmpPnt1.Y, this.DXF.CurrentElevation), Vector3.UnitZ);

                Pnt[k] = WorldToCoords(_tmpPnt2.ToVector2() + RubberPosition);
            }

            // DrawLines and DrawPolygon need at least two points, so a polyline that gives fewer
            // points is not drawn.
            if (Pnt.Count() > 1)
            {
                if (isClosedPolyline)
                {
                    e.Graphics.DrawPolygon(RubberPen, Pnt);
                }
                else
                {
                    e.Graphics.DrawLines(RubberPen, Pnt);
                }
            }
        }

        #endregion
    }
}
