/*
 * Draws the control's overlays onto the shared ctlGraphics surface and turns mouse input into
 * drawing coordinates. The overlays are the axes, a base-point cross, dashed drawing-limits and
 * extents boxes, and a grid with brighter major lines and optional ruler labels. All overlays
 * share the same projection helpers, and most of them are skipped while OnHighLight is set. Mouse
 * handlers convert screen positions to world points in m_CurrentWCSpoint, then apply grid snap
 * from the active viewport and the ortho constraint against m_LastWCSpoint, which holds the anchor
 * of the previous left click. Object-snap candidates go into NearestOsnapPoint and are used once
 * on mouse-up. Text bounds are read from the same glyph paths used for drawing.
 */
using LorveLia.Entities;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LorveLia
{
    public partial class LorveLiaControl : UserControl
    {
        /// <summary>
        /// Gives the device-space length of a world-space distance. It maps two world points one
        /// unit apart on X to device space and multiplies the distance by their X gap. Example: a
        /// gap of 2.5 pixels per unit turns a world value of 4 into 10. Only the X components are
        /// compared, so the result follows the horizontal scale.
        /// </summary>
        private float _WorldToPixel(float world)
        {
            PointF[] p = new PointF[]
            {
                new PointF(0.0f, 0.0f),
                new PointF(1.0f, 0.0f)
            };

            TransformPoints(ctlGraphics, CoordinateSpace.Device, CoordinateSpace.World, p);

            return (p[1].X - p[0].X) * world;
        }

        /// <summary>
        /// Draws the three axis lines from the projected origin, except while OnHighLight is set.
        /// Each end point is projected with _PointTransform and Vector3.UnitZ.
        /// </summary>
        private void _DrawAxes()
        {
            if (!OnHighLight)
            {
                // The axes reach to twice the visible clip's right and bottom edges so they still
                // cross the whole view. The Z axis also uses the Y length.
                float n = 2;
                RectangleF visible = VisibleClipBounds(ctlGraphics);
                float Xmax = visible.Right * n;
                float Ymax = visible.Bottom * n;
                Vector3 origin = Vector3.Zero;
                origin = _PointTransform(origin, Vector3.UnitZ);
                Vector3 Xxoord = new Vector3(Xmax, 0, 0);
                Xxoord = _PointTransform(Xxoord, Vector3.UnitZ);
                Vector3 Ycoord = new Vector3(0, Ymax, 0);
                Ycoord = _PointTransform(Ycoord, Vector3.UnitZ);
                Vector3 Zcoord = new Vector3(0, 0, Ymax);
                Zcoord = _PointTransform(Zcoord, Vector3.UnitZ);
                System.Drawing.Pen YellowPen = new Pen(m_AxisXColor);
                System.Drawing.Pen RedPen = new Pen(m_AxisYColor);
                System.Drawing.Pen GreenPen = new Pen(m_AxisZColor);
                // A width of 0 makes GDI+ draw a one-pixel line whatever the world transform's
                // scale.
                YellowPen.Width = 0;
                RedPen.Width = 0;
                GreenPen.Width = 0;

                // Any exception while drawing the axes is discarded, so a bad projection skips the
                // axes instead of breaking the paint.
                try
                {
                    ctlGraphics.DrawLine(GreenPen, (float)origin.X, (float)origin.Y, (float)Zcoord.X, (float)Zcoord.Y);
                    ctlGraphics.DrawLine(YellowPen, (float)origin.X, (float)origin.Y, (float)Xxoord.X, (float)Xxoord.Y);
                    ctlGraphics.DrawLine(RedPen, (float)origin.X, (float)origin.Y, (float)Ycoord.X, (float)Ycoord.Y);
                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// Draws a cross through the origin whose arms reach n on each side along X, Y and Z,
        /// except while OnHighLight is set.
        /// </summary>
        private void _DrawBasePoint()
        {
            if (!OnHighLight)
            {
                float n;
                // n is 40 pixels expressed in world units, so the cross keeps roughly the same
                // screen size at any zoom.
                float n2 = n = _PixelToWorld(40);
                Vector3 shortsX = _PointTransform(new Vector3(-n, 0.0, 0.0), Vector3.UnitZ);
                Vector3 longX = _PointTransform(new Vector3(n, 0.0, 0.0), Vector3.UnitZ);

                Vector3 shortY = _PointTransform(new Vector3(0.0, -n2, 0.0), Vector3.UnitZ);
                Vector3 longY = _PointTransform(new Vector3(0.0, n2, 0.0), Vector3.UnitZ);

                Vector3 shortZ = _PointTransform(new Vector3(0.0, 0.0, -n2), Vector3.UnitZ);
                Vector3 longZ = _PointTransform(new Vector3(0.0, 0.0, n2), Vector3.UnitZ);

                System.Drawing.Pen YellowPen = new Pen(m_AxisXColor, _PixelToWorld(4));
                System.Drawing.Pen RedPen = new Pen(m_AxisYColor, _PixelToWorld(4));
                System.Drawing.Pen GreenPen = new Pen(m_AxisZColor, _PixelToWorld(4));
                // The widths given to the constructors above are overwritten here, so all three
                // arms are one-pixel hairlines.
                YellowPen.Width = 0;
                RedPen.Width = 0;
                GreenPen.Width = 0;

                try
                {
                    ctlGraphics.DrawLine(YellowPen, shortsX.ToPointF(), longX.ToPointF());
                    ctlGraphics.DrawLine(RedPen, shortY.ToPointF(), longY.ToPointF());
                    ctlGraphics.DrawLine(GreenPen, shortZ.ToPointF(), longZ.ToPointF());
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Draws an axis-aligned rectangle through the corners StartPoint and EndPoint in the
        /// graphics' current coordinates, with no projection. It goes round p0→p1→p2→p3→p0. Unlike
        /// the other overlays it has no try/catch, so drawing errors reach the caller.
        /// </summary>
        private void _DrawBox(Vector2 StartPoint, Vector2 EndPoint, Color Color)
        {
            Vector3 p0 = new Vector3(StartPoint.X, StartPoint.Y, 0);
            Vector3 p1 = new Vector3(StartPoint.X, EndPoint.Y, 0);
            Vector3 p2 = new Vector3(EndPoint.X, EndPoint.Y, 0);
            Vector3 p3 = new Vector3(EndPoint.X, StartPoint.Y, 0);
            System.Drawing.Pen YellowPen = new Pen(Color, 0);
            YellowPen.Width = 0;

            ctlGraphics.DrawLine(YellowPen, p0.ToPointF(), p1.ToPointF());
            ctlGraphics.DrawLine(YellowPen, p1.ToPointF(), p2.ToPointF());
            ctlGraphics.DrawLine(YellowPen, p2.ToPointF(), p3.ToPointF());
            ctlGraphics.DrawLine(YellowPen, p3.ToPointF(), p0.ToPointF());
        }

        /// <summary>
        /// Outlines the drawing limits (LimMin to LimMax, at z = 0) with a dashed hairline, except
        /// while OnHighLight is set.
        /// </summary>
        private void _DrawLimits()
        {
            if (!OnHighLight)
            {
                System.Drawing.Pen DashPen;
                System.Drawing.Pen BlackPen = new Pen(m_AxesColor, 0)
                {
                    DashPattern = new float[] { 5.0f, 5.0f },
                    DashStyle = DashStyle.Custom
                };
                DashPen = BlackPen;
                DashPen.Width = 0;
                // Without anti-aliasing, the 5/5 dash pattern is replaced by one whose lengths
                // come from _PixelToWorld(5).
                if (!m_AntiAlias)
                    DashPen.DashPattern = new float[] { _PixelToWorld(5), _PixelToWorld(5) };

                try
                {
                    Vector3 p0 = new Vector3(m_DXFdoc.DrawingVariables.LimMin.X, m_DXFdoc.DrawingVariables.LimMin.Y, 0);
                    Vector3 p1 = new Vector3(m_DXFdoc.DrawingVariables.LimMin.X, m_DXFdoc.DrawingVariables.LimMax.Y, 0);
                    Vector3 p2 = new Vector3(m_DXFdoc.DrawingVariables.LimMax.X, m_DXFdoc.DrawingVariables.LimMax.Y, 0);
                    Vector3 p3 = new Vector3(m_DXFdoc.DrawingVariables.LimMax.X, m_DXFdoc.DrawingVariables.LimMin.Y, 0);
                    p0 = _PointTransform(p0, Vector3.UnitZ);
                    p1 = _PointTransform(p1, Vector3.UnitZ);
                    p2 = _PointTransform(p2, Vector3.UnitZ);
                    p3 = _PointTransform(p3, Vector3.UnitZ);
                    ctlGraphics.DrawLine(DashPen, p0.ToPointF(), p1.ToPointF());
                    ctlGraphics.DrawLine(DashPen, p1.ToPointF(), p2.ToPointF());
                    ctlGraphics.DrawLine(DashPen, p2.ToPointF(), p3.ToPointF());
                    ctlGraphics.DrawLine(DashPen, p3.ToPointF(), p0.ToPointF());
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Outlines the drawing extents in a faint dotted line, using the axes colour's RGB at
        /// alpha 50. Unlike the axes and limits, this runs even while OnHighLight is set. The
        /// bottom rectangle at ExtMin.Z is always drawn.
        /// </summary>
        private void _DrawExtents()
        {
            var DashPen = new Pen(Color.FromArgb(50, m_AxesColor.R, m_AxesColor.G, m_AxesColor.B), 0)
            {
                DashPattern = new float[] { 1.0f, 2.0f },
                DashStyle = DashStyle.Custom
            };

            DashPen.Width = 0;

            try
            {
                Vector3 p0, p1, p2, p3;
                p0 = new Vector3(m_DXFdoc.DrawingVariables.ExtMin.X, m_DXFdoc.DrawingVariables.ExtMin.Y, m_DXFdoc.DrawingVariables.ExtMin.Z);
                p1 = new Vector3(m_DXFdoc.DrawingVariables.ExtMin.X, m_DXFdoc.DrawingVariables.ExtMax.Y, m_DXFdoc.DrawingVariables.ExtMin.Z);
                p2 = new Vector3(m_DXFdoc.DrawingVariables.ExtMax.X, m_DXFdoc.DrawingVariables.ExtMax.Y, m_DXFdoc.DrawingVariables.ExtMin.Z);
                p3 = new Vector3(m_DXFdoc.DrawingVariables.ExtMax.X, m_DXFdoc.DrawingVariables.ExtMin.Y, m_DXFdoc.DrawingVariables.ExtMin.Z);
                p0 = _PointTransform(p0, Vector3.UnitZ);
                p1 = _PointTransform(p1, Vector3.UnitZ);
                p2 = _PointTransform(p2, Vector3.UnitZ);
                p3 = _PointTransform(p3, Vector3.UnitZ);
                ctlGraphics.DrawLine(DashPen, p0.ToPointF(), p1.ToPointF());
                ctlGraphics.DrawLine(DashPen, p1.ToPointF(), p2.ToPointF());
                ctlGraphics.DrawLine(DashPen, p2.ToPointF(), p3.ToPointF());
                ctlGraphics.DrawLine(DashPen, p3.ToPointF(), p0.ToPointF());
                // In any view other than straight down the Z axis, the top rectangle at ExtMax.Z
                // and the four vertical edges are added. Together with the bottom rectangle they
                // make a 12-edge wireframe box. From the top view those extra edges would fall on
                // the bottom rectangle.
                if (ViewDirection != Vector3.UnitZ)
                {
                    p0 = new Vector3(m_DXFdoc.DrawingVariables.ExtMin.X, m_DXFdoc.DrawingVariables.ExtMin.Y, m_DXFdoc.DrawingVariables.ExtMax.Z);
                    p1 = new Vector3(m_DXFdoc.DrawingVariables.ExtMin.X, m_DXFdoc.DrawingVariables.ExtMax.Y, m_DXFdoc.DrawingVariables.ExtMax.Z);
                    p2 = new Vector3(m_DXFdoc.DrawingVariables.ExtMax.X, m_DXFdoc.DrawingVariables.ExtMax.Y, m_DXFdoc.DrawingVariables.ExtMax.Z);
                    p3 = new Vector3(m_DXFdoc.DrawingVariables.ExtMax.X, m_DXFdoc.DrawingVariables.ExtMin.Y, m_DXFdoc.DrawingVariables.ExtMax.Z);
                    p0 = _PointTransform(p0, Vector3.UnitZ);
                    p1 = _PointTransform(p1, Vector3.UnitZ);
                    p2 = _PointTransform(p2, Vector3.UnitZ);
                    p3 = _PointTransform(p3, Vector3.UnitZ);
                    ctlGraphics.DrawLine(DashPen, p0.ToPointF(), p1.ToPointF());
                    ctlGraphics.DrawLine(DashPen, p1.ToPointF(), p2.ToPointF());
                    ctlGraphics.DrawLine(DashPen, p2.ToPointF(), p3.ToPointF());
                    ctlGraphics.DrawLine(DashPen, p3.ToPointF(), p0.ToPointF());
                    p0 = new Vector3(m_DXFdoc.DrawingVariables.ExtMin.X, m_DXFdoc.DrawingVariables.ExtMin.Y, m_DXFdoc.DrawingVariables.ExtMin.Z);
                    p1 = new Vector3(m_DXFdoc.DrawingVariables.ExtMin.X, m_DXFdoc.DrawingVariables.ExtMin.Y, m_DXFdoc.DrawingVariables.ExtMax.Z);
                    p0 = _PointTransform(p0, Vector3.UnitZ);
                    p1 = _PointTransform(p1, Vector3.UnitZ);
                    ctlGraphics.DrawLine(DashPen, p0.ToPointF(), p1.ToPointF());
                    p0 = new Vector3(m_DXFdoc.DrawingVariables.ExtMin.X, m_DXFdoc.DrawingVariables.ExtMax.Y, m_DXFdoc.DrawingVariables.ExtMin.Z);
                    p1 = new Vector3(m_DXFdoc.DrawingVariables.ExtMin.X, m_DXFdoc.DrawingVariables.ExtMax.Y, m_DXFdoc.DrawingVariables.ExtMax.Z);
                    p0 = _PointTransform(p0, Vector3.UnitZ);
                    p1 = _PointTransform(p1, Vector3.UnitZ);
                    ctlGraphics.DrawLine(DashPen, p0.ToPointF(), p1.ToPointF());
                    p0 = new Vector3(m_DXFdoc.DrawingVariables.ExtMax.X, m_DXFdoc.DrawingVariables.ExtMax.Y, m_DXFdoc.DrawingVariables.ExtMin.Z);
                    p1 = new Vector3(m_DXFdoc.DrawingVariables.ExtMax.X, m_DXFdoc.DrawingVariables.ExtMax.Y, m_DXFdoc.DrawingVariables.ExtMax.Z);
                    p0 = _PointTransform(p0, Vector3.UnitZ);
                    p1 = _PointTransform(p1, Vector3.UnitZ);
                    ctlGraphics.DrawLine(DashPen, p0.ToPointF(), p1.ToPointF());
                    p0 = new Vector3(m_DXFdoc.DrawingVariables.ExtMax.X, m_DXFdoc.DrawingVariables.ExtMin.Y, m_DXFdoc.DrawingVariables.ExtMin.Z);
                    p1 = new Vector3(m_DXFdoc.DrawingVariables.ExtMax.X, m_DXFdoc.DrawingVariables.ExtMin.Y, m_DXFdoc.DrawingVariables.ExtMax.Z);
                    p0 = _PointTransform(p0, Vector3.UnitZ);
                    p1 = _PointTransform(p1, Vector3.UnitZ);
                    ctlGraphics.DrawLine(DashPen, p0.ToPointF(), p1.ToPointF());
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Queues a square position in Squares, or in SquaresHighLight when evidenza is true. The
        /// position is only stored here.
        /// </summary>
        void _AddSmallSquare(float x, float y, bool evidenza = false)
        {
            if (!evidenza)
            {
                Squares.Add(new PointF(x, y));
                return;
            }
            SquaresHighLight.Add(new PointF(x, y));
        }

        /// <summary>
        /// Tells whether value lies on a multiple of five grid spacings. A tolerance of spacing ×
        /// 1e-6 absorbs the rounding error that builds up when grid loops keep adding the spacing.
        /// Example with spacing 10 (major 50): 150 gives 0 difference and is major; 120 rounds to
        /// 100 and is 20 away, so it is not; 149.9999999 is 1e-7 away, within the 1e-5 tolerance. A
        /// negative spacing gives the same result, because major changes sign too.
        /// </summary>
        private static bool _IsMajorGridValue(double value, double spacing)
        {
            double major = spacing * 5;
            return Math.Abs(value - Math.Round(value / major) * major) <= Math.Abs(spacing) * 1e-6;
        }

        /// <summary>
        /// Draws grid lines across a chosen range, outward in both directions from a start value.
        /// Every fifth line is brighter, and ruler labels and a limits box are added when
        /// configured. Any exception inside the drawing block is discarded.
        /// </summary>
        private void _DrawGrid()
        {
            // A zero spacing on either axis would make the stepping loops below never advance, so
            // the grid is skipped. The grid is also skipped with no document, with the grid turned
            // off, or while OnHighLight is set.
            if (m_DXFdoc == null ||
                m_DXFdoc.Viewport.GridSpacing.X == 0 ||
                m_DXFdoc.Viewport.GridSpacing.Y == 0 ||
                    !m_DXFdoc.Viewport.ShowGrid || OnHighLight)
                return;

            double x; double y;
            // By default the grid covers the visible clip rectangle.
            RectangleF visible = VisibleClipBounds(ctlGraphics);
            double xmin = visible.X;
            double ymin = visible.Y;
            double xmax = visible.Right;
            double ymax = visible.Bottom;
            // Despite the "Darkness" names, the major-line colour multiplies each channel of
            // m_GridColor by 1.2 and clamps at 255, so it is brighter. Example: (100, 200, 240)
            // becomes (120, 240, 255).
            float darknessCoeff = 1.2f;
            int SecondaryDivisionDarknessR = (int)(m_GridColor.R * darknessCoeff);
            int SecondaryDivisionDarknessG = (int)(m_GridColor.G * darknessCoeff);
            int SecondaryDivisionDarknessB = (int)(m_GridColor.B * darknessCoeff);

            if (SecondaryDivisionDarknessR > 255)
                SecondaryDivisionDarknessR = 255;
            if (SecondaryDivisionDarknessG > 255)
                SecondaryDivisionDarknessG = 255;
            if (SecondaryDivisionDarknessB > 255)
                SecondaryDivisionDarknessB = 255;

            Color SecondaryDivisionDarkness = Color.FromArgb(SecondaryDivisionDarknessR, SecondaryDivisionDarknessG, SecondaryDivisionDarknessB);

            // InsideDrawingLimits limits the grid exactly to the drawing limits.
            if (m_GridDisplay == GridDisplayType.InsideDrawingLimits)
            {
                xmin = m_DXFdoc.DrawingVariables.LimMin.X;
                ymin = m_DXFdoc.DrawingVariables.LimMin.Y;
                xmax = m_DXFdoc.DrawingVariables.LimMax.X;
                ymax = m_DXFdoc.DrawingVariables.LimMax.Y;
            }
            else
            {
                // In a non-top view the range becomes the limits widened by twice their size on
                // each side. Example: limits 0..100 give -200..300.
                if (ViewDirection != Vector3.UnitZ)
                {

                    var amX = m_DXFdoc.DrawingVariables.LimMax.X - m_DXFdoc.DrawingVariables.LimMin.X;
                    var amY = m_DXFdoc.DrawingVariables.LimMax.Y - m_DXFdoc.DrawingVariables.LimMin.Y;

                    xmin = m_DXFdoc.DrawingVariables.LimMin.X - (amX * 2);
                    ymin = m_DXFdoc.DrawingVariables.LimMin.Y - (amY * 2);
                    xmax = m_DXFdoc.DrawingVariables.LimMax.X + (amX * 2);
                    ymax = m_DXFdoc.DrawingVariables.LimMax.Y + (amY * 2);
                }
            }

            try
            {
                double StartNumberX = m_Base.X;
                double StartNumberY = m_Base.Y;

                // When min and max have the same sign, the start is min rounded to the nearest
                // spacing multiple. Example: xmin 23 with spacing 10 starts at 20. Otherwise the
                // range spans zero (or touches it, since Math.Sign(0) is 0), and lines start from
                // m_Base.
                if (Math.Sign(xmin) == Math.Sign(xmax))
                {
                    StartNumberX = Math.Round(xmin / m_DXFdoc.Viewport.GridSpacing.X) * m_DXFdoc.Viewport.GridSpacing.X;
                }
                if (Math.Sign(ymin) == Math.Sign(ymax))
                {
                    StartNumberY = Math.Round(ymin / m_DXFdoc.Viewport.GridSpacing.Y) * m_DXFdoc.Viewport.GridSpacing.Y;
                }

                Vector3 start;
                Vector3 end;
                float DivisionNumberMax = 200;

                // Lines and labels are drawn only when fewer than 200 spacings fit across the
                // visible width and height. Example: a width of 1000 with spacing 2 gives 500, so
                // nothing is drawn. The test always uses the visible size, even when the range
                // comes from the limits. The limits box further down does not depend on this test.
                if (visible.Width / m_DXFdoc.Viewport.GridSpacing.X < DivisionNumberMax)
                {
                    if (visible.Height / m_DXFdoc.Viewport.GridSpacing.Y < DivisionNumberMax)
                    {
                        // Vertical lines stepping up from the start to xmax. The next loop steps
                        // down to xmin, so the start line itself is drawn by both loops.
                        x = StartNumberX;
                        while (x <= xmax)
                        {
                            System.Drawing.Pen Pen;
                            System.Drawing.Pen GridPen = new Pen(m_GridColor, 0);
                            GridPen.Width = 0;
                            Pen = GridPen;
                            // Only coordinates that are multiples of five spacings get the
                            // major colour and, further down, a ruler label.
                            if (_IsMajorGridValue(x, m_DXFdoc.Viewport.GridSpacing.X))
                            {
                                GridPen = new Pen(SecondaryDivisionDarkness, 0);
                                GridPen.Width = 0;
                                Pen = GridPen;
                            }
                            // Grid points go through _PointTransformGrid rather than the
                            // _PointTransform used by the other overlays.
                            start = _PointTransformGrid(new Vector3(x, ymin, 0));
                            end = _PointTransformGrid(new Vector3(x, ymax, 0));
                            ctlGraphics.DrawLine(Pen, (float)start.X, (float)start.Y, (float)end.X, (float)end.Y);
                            x += m_DXFdoc.Viewport.GridSpacing.X;
                        }

                        x = StartNumberX;
                        while (x >= xmin)
                        {
                            System.Drawing.Pen Pen;
                            System.Drawing.Pen GridPen = new Pen(m_GridColor, 0);
                            GridPen.Width = 0;
                            Pen = GridPen;
                            if (_IsMajorGridValue(x, m_DXFdoc.Viewport.GridSpacing.X))
                            {
                                GridPen = new Pen(SecondaryDivisionDarkness, 0);
                                GridPen.Width = 0;
                                Pen = GridPen;
                            }
                            start = _PointTransformGrid(new Vector3(x, ymin, 0));
                            end = _PointTransformGrid(new Vector3(x, ymax, 0));
                            ctlGraphics.DrawLine(Pen, (float)start.X, (float)start.Y, (float)end.X, (float)end.Y);
                            x -= m_DXFdoc.Viewport.GridSpacing.X;
                        }

                        // Horizontal lines are stepped the same way, up to ymax and then down to
                        // ymin, each running from xmin to xmax.
                        y = StartNumberY;
                        while (y <= ymax)
                        {
                            System.Drawing.Pen Pen;
                            System.Drawing.Pen GridPen = new Pen(m_GridColor, 0);
                            GridPen.Width = 0;
                            Pen = GridPen;
                            if (_IsMajorGridValue(y, m_DXFdoc.Viewport.GridSpacing.Y))
                            {
                                GridPen = new Pen(SecondaryDivisionDarkness, 0);
                                GridPen.Width = 0;
                                Pen = GridPen;
                            }
                            start = _PointTransformGrid(new Vector3(xmin, y, 0));
                            end = _PointTransformGrid(new Vector3(xmax, y, 0));
                            ctlGraphics.DrawLine(Pen, (float)start.X, (float)start.Y, (float)end.X, (float)end.Y);
                            y += m_DXFdoc.Viewport.GridSpacing.Y;
                        }

                        y = StartNumberY;
                        while (y >= ymin)
                        {
                            System.Drawing.Pen Pen;
                            System.Drawing.Pen GridPen = new Pen(m_GridColor, 0);
                            GridPen.Width = 0;
                            Pen = GridPen;
                            if (_IsMajorGridValue(y, m_DXFdoc.Viewport.GridSpacing.Y))
                            {
                                GridPen = new Pen(SecondaryDivisionDarkness, 0);
                                GridPen.Width = 0;
                                Pen = GridPen;
                            }
                            start = _PointTransformGrid(new Vector3(xmin, y, 0));
                            end = _PointTransformGrid(new Vector3(xmax, y, 0));
                            ctlGraphics.DrawLine(Pen, (float)start.X, (float)start.Y, (float)end.X, (float)end.Y);
                            y -= m_DXFdoc.Viewport.GridSpacing.Y;
                        }
                        if (m_ShowGridRuler)
                        {
                            // The label height is tied to the visible height: 550 gives a font
                            // size of 10.
                            float fontSize = (((float)visible.Height) / 55);
                            StringFormat StringFormat = StringFormat.GenericTypographic;
                            FontFamily FontFamily = null;
                            FontFamily = new FontFamily("Arial");
                            int FontStyle = 0;
                            // X labels appear only at major values. Each sits at its line's
                            // projected X, one font height above the visible bottom edge, and
                            // shows the value formatted by ToFormattedUnit.
                            x = StartNumberX;
                            while (x <= xmax)
                            {
                                start = _PointTransformGrid(new Vector3(x, ymin, 0));
                                if (_IsMajorGridValue(x, m_DXFdoc.Viewport.GridSpacing.X))
                                {
                                    PointF Point = new PointF((float)start.X, visible.Bottom - fontSize);
                                    // The flip matrix with the prepended translation sends a path
                                    // point at height y to 2·Point.Y + fontSize − y. Example:
                                    // Point.Y 100 and fontSize 10 map 100 to 110 and 110 to 100.
                                    // The glyphs are mirrored vertically within the band from
                                    // Point.Y to Point.Y + fontSize.
                                    System.Drawing.Drawing2D.Matrix MatrixPlus = new System.Drawing.Drawing2D.Matrix(1, 0, 0, -1, 0, 0);
                                    MatrixPlus.Translate(0, 0 - fontSize - ((float)Point.Y * 2));
                                    GraphicsPath path = new GraphicsPath();
                                    AddString(path, m_DXFdoc.ToFormattedUnit(x), FontFamily, FontStyle, fontSize, Point, StringFormat);
                                    path.Transform(MatrixPlus);
                                    SolidBrush solidBrush = new SolidBrush(System.Drawing.Color.White);
                                    ctlGraphics.FillPath(solidBrush, path);
                                }
                                x += m_DXFdoc.Viewport.GridSpacing.X;
                            }

                            x = StartNumberX;
                            while (x >= xmin)
                            {
                                start = _PointTransformGrid(new Vector3(x, ymin, 0));
                                if (_IsMajorGridValue(x, m_DXFdoc.Viewport.GridSpacing.X))
                                {
                                    PointF Point = new PointF((float)start.X, visible.Bottom - fontSize);
                                    System.Drawing.Drawing2D.Matrix MatrixPlus = new System.Drawing.Drawing2D.Matrix(1, 0, 0, -1, 0, 0);
                                    MatrixPlus.Translate(0, 0 - fontSize - ((float)Point.Y * 2));
                                    GraphicsPath path = new GraphicsPath();
                                    AddString(path, m_DXFdoc.ToFormattedUnit(x), FontFamily, FontStyle, fontSize, Point, StringFormat);
                                    path.Transform(MatrixPlus);
                                    SolidBrush solidBrush = new SolidBrush(System.Drawing.Color.White);
                                    ctlGraphics.FillPath(solidBrush, path);
                                }
                                x -= m_DXFdoc.Viewport.GridSpacing.X;
                            }
                            // Y labels are placed at the visible left edge, at each major line's
                            // projected Y, and get the same vertical mirroring.
                            y = StartNumberY;
                            while (y <= ymax)
                            {
                                start = _PointTransformGrid(new Vector3(xmin, y, 0));
                                if (_IsMajorGridValue(y, m_DXFdoc.Viewport.GridSpacing.Y))
                                {
                                    PointF Point = new PointF((float)visible.Left, (float)start.Y);
                                    System.Drawing.Drawing2D.Matrix MatrixPlus = new System.Drawing.Drawing2D.Matrix(1, 0, 0, -1, 0, 0);
                                    MatrixPlus.Translate(0, 0 - fontSize - ((float)Point.Y * 2));
                                    GraphicsPath path = new GraphicsPath();
                                    AddString(path, m_DXFdoc.ToFormattedUnit(y), FontFamily, FontStyle, fontSize, Point, StringFormat);
                                    path.Transform(MatrixPlus);
                                    SolidBrush solidBrush = new SolidBrush(System.Drawing.Color.White);
                                    ctlGraphics.FillPath(solidBrush, path);
                                }
                                y += m_DXFdoc.Viewport.GridSpacing.Y;
                            }

                            y = StartNumberY;
                            while (y >= ymin)
                            {
                                start = _PointTransformGrid(new Vector3(xmin, y, 0));
                                if (_IsMajorGridValue(y, m_DXFdoc.Viewport.GridSpacing.Y))
                                {
                                    PointF Point = new PointF((float)visible.Left, (float)start.Y);
                                    System.Drawing.Drawing2D.Matrix MatrixPlus = new System.Drawing.Drawing2D.Matrix(1, 0, 0, -1, 0, 0);
                                    MatrixPlus.Translate(0, 0 - fontSize - ((float)Point.Y * 2));
                                    GraphicsPath path = new GraphicsPath();
                                    AddString(path, m_DXFdoc.ToFormattedUnit(y), FontFamily, FontStyle, fontSize, Point, StringFormat);
                                    path.Transform(MatrixPlus);
                                    SolidBrush solidBrush = new SolidBrush(System.Drawing.Color.White);
                                    ctlGraphics.FillPath(solidBrush, path);
                                }
                                y -= m_DXFdoc.Viewport.GridSpacing.Y;
                            }
                        }
                    }
                }
                // When the grid is clipped to the limits and the dashed limits overlay is off, a
                // solid grey outline still marks the grid's border. The pen is stored in the myPen
                // field.
                if (m_GridDisplay == GridDisplayType.InsideDrawingLimits)
                {
                    if (m_ShowLimits == false)
                    {
                        Vector3 p0, p1, p2, p3;
                        p0 = new Vector3(m_DXFdoc.DrawingVariables.LimMin.X, m_DXFdoc.DrawingVariables.LimMin.Y, 0);
                        p1 = new Vector3(m_DXFdoc.DrawingVariables.LimMin.X, m_DXFdoc.DrawingVariables.LimMax.Y, 0);
                        p2 = new Vector3(m_DXFdoc.DrawingVariables.LimMax.X, m_DXFdoc.DrawingVariables.LimMax.Y, 0);
                        p3 = new Vector3(m_DXFdoc.DrawingVariables.LimMax.X, m_DXFdoc.DrawingVariables.LimMin.Y, 0);
                        p0 = _PointTransformGrid(p0);
                        p1 = _PointTransformGrid(p1);
                        p2 = _PointTransformGrid(p2);
                        p3 = _PointTransformGrid(p3);
                        myPen = new System.Drawing.Pen(Color.FromArgb(0x88, 0x88, 0x88), 0);
                        myPen.Width = 0;
                        ctlGraphics.DrawLine(myPen, p0.ToPointF(), p1.ToPointF());
                        ctlGraphics.DrawLine(myPen, p1.ToPointF(), p2.ToPointF());
                        ctlGraphics.DrawLine(myPen, p2.ToPointF(), p3.ToPointF());
                        ctlGraphics.DrawLine(myPen, p3.ToPointF(), p0.ToPointF());
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Fixes the world point of a mouse release, in order: convert, ortho, snap, store the
        /// anchor. It then calls the base method, so MouseUp subscribers see the updated
        /// m_CurrentWCSpoint and m_LastWCSpoint.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            var CalledBa = e;
            var CurrenPoint = CoordsToWorld(e.X, e.Y);
            // Global.LastClick keeps the raw converted point, before ortho or snap.
            Global.LastClick = CurrenPoint;
            m_CurrentWCSpoint = CurrenPoint;
            if (m_DXFdoc != null && m_DXFdoc.DrawingVariables.OrthoMode != eOrthoMode.None)
            {
                // A NaN anchor means there is no previous left click to constrain against.
                if (!Double.IsNaN(m_LastWCSpoint.X))
                {
                    // Angles within 45° of 0° or 180° copy the anchor's Y, making the segment
                    // horizontal. All other angles copy X. Example: 30° keeps the anchor's Y, and
                    // 100° keeps its X. Values outside 0–360, including exactly 360, fall into the
                    // X branch.
                    double angle = Vector2.Angle(m_LastWCSpoint, m_CurrentWCSpoint) * MathHelper.RadToDeg;
                    if ((angle >= 0 && angle < 45) || (angle >= 135 && angle < 225) || (angle >= 315 && angle < 360))
                    {
                        //cord Y
                        m_CurrentWCSpoint.Y = m_LastWCSpoint.Y;
                    }
                    else
                    {
                        //cord X
                        m_CurrentWCSpoint.X = m_LastWCSpoint.X;
                    }
                }
            }
            if (m_DXFdoc != null && m_DXFdoc.VPorts["*Active"] != null)
            {
                if (m_DXFdoc.VPorts["*Active"].SnapMode)
                {
                    if (m_DXFdoc.VPorts["*Active"].SnapSpacing.X != 0)
                    {
                        if (m_DXFdoc.VPorts["*Active"].SnapSpacing.Y != 0)
                        {
                            // Rounds each coordinate to the nearest snap multiple. Math.Round uses
                            // banker's rounding, so with spacing 5, 12.6 snaps to 15 and 12.4 to
                            // 10. 12.5 gives 2.5, which rounds to 2 and snaps to 10; 17.5 gives
                            // 3.5 and snaps to 20.
                            m_CurrentWCSpoint = new Vector2(m_DXFdoc.VPorts["*Active"].SnapSpacing.X * (int)Math.Round(((double)m_CurrentWCSpoint.X / (double)m_DXFdoc.VPorts["*Active"].SnapSpacing.X), 0),
                m_DXFdoc.VPorts["*Active"].SnapSpacing.Y * (int)Math.Round(((double)m_CurrentWCSpoint.Y / (double)m_DXFdoc.VPorts["*Active"].SnapSpacing.Y), 0));
                        }
                    }
                }
            }
            // Only a left click sets the anchor for the next ortho constraint. Any other button
            // clears it to NaN, so the next point is unconstrained.
            if (e.Button == MouseButtons.Left)
            {
                m_LastWCSpoint = m_CurrentWCSpoint;
            }
            else
            {
                m_LastWCSpoint = Vector2.NaN;
            }
            base.OnMouseUp(CalledBa);
        }

        /// <summary>
        /// Completes a release. A pending object-snap point overrides the computed point and
        /// becomes the new anchor, and it is cleared to NaN so it is used once. Any button except
        /// the middle one resets xt and yt. The middle button only ends zoom/pan mode.
        /// </summary>
        private void LorveLia_MouseUp(object sender, MouseEventArgs e)
        {
            if (!double.IsNaN(NearestOsnapPoint.X))
            {
                m_CurrentWCSpoint = NearestOsnapPoint;
                m_LastWCSpoint = m_CurrentWCSpoint;
                NearestOsnapPoint = Vector2.NaN;
            }
            if (e.Button != MouseButtons.Middle)
            {
                xt = 0;
                yt = 0;
            }
            else
            {
                OnZoomPan = false;
            }
            // Any button except the right one ends an active rubber band. A new copy of myBitmap
            // becomes the background, which replaces whatever the band painted.
            if (e.Button != MouseButtons.Right && ShowRubberBandType != ShowRubberBandTypeEnum.None)
            {
                BackgroundImage = new Bitmap(myBitmap);
                ShowRubberBandType = ShowRubberBandTypeEnum.None;
            }
        }

        /// <summary>
        /// In zoom mode the wheel zooms about the world point under the cursor. A positive delta
        /// zooms in; zero or negative zooms out.
        /// </summary>
        private void LorveLia_MouseWheel(object sender, MouseEventArgs e)
        {
            if (m_MouseWheelBehavior == MouseWheelBehaviorType.Zoom)
            {
                Vector2 p0 = CoordsToWorld(e.X, e.Y);

                if (e.Delta > 0) ZoomSpotIn(p0);
                else ZoomSpotOut(p0);
            }
        }

        private void LorveLiaControl_MouseClick(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Returns the bounding box of a Text entity by building the same glyph path used for
        /// drawing, from the trimmed value, and reading its bounds. Example: bounds X=2, Y=3, W=10,
        /// H=4 give min (2,3) and max (12,7). The last argument passed to _TextPath is false.
        /// </summary>
        internal void TextExtensions(Text text, out Vector2 ExtMinT, out Vector2 ExtMaxT)
        {
            GraphicsPath path = _TextPath(
                (text.Value).Trim(),
                text.Position,
                text.Style,
                text.Alignment,
                text.Height,
                text.Rotation,
                text.Normal, text.AlignmentPoint,
                text.WidthFactor,
                false
                );

            ExtMinT = new Vector2(path.GetBounds().X, path.GetBounds().Y);
            ExtMaxT = new Vector2(path.GetBounds().X + path.GetBounds().Width, path.GetBounds().Y + path.GetBounds().Height);
        }

        /// <summary>
        /// Same as TextExtensions, but for an MText built through _MTextPath with its own rotation.
        /// </summary>
        internal void MTextExtensions(MText mtext, out Vector2 ExtMinT, out Vector2 ExtMaxT)
        {
            GraphicsPath path = _MTextPath(mtext, mtext.Rotation, false);
            ExtMinT = new Vector2(path.GetBounds().X, path.GetBounds().Y);
            ExtMaxT = new Vector2(path.GetBounds().X + path.GetBounds().Width, path.GetBounds().Y + path.GetBounds().Height);
        }

        /// <summary>
        /// Follows the pointer. It stores the raw world point in m_CurrentWCSpointNoSnap, updates
        /// hover highlighting and the object-snap candidate, then snaps and ortho-constrains
        /// m_CurrentWCSpoint. The order here is snap then ortho, while OnMouseUp applies ortho then
        /// snap.
        /// </summary>
        private void LorveLia_MouseMove(object sender, MouseEventArgs e)
        {
            if (e is not null)
            {
                m_CurrentWCSpointNoSnap = CoordsToWorld(e.X, e.Y);
                m_CurrentWCSpoint = m_CurrentWCSpointNoSnap;
            }
            // Hover testing runs only when it is enabled, no rubber band is showing and
            // flagOsnapPoint is false. It tests the point before snap and ortho are applied.
            if (m_HighlightEntityOnHover == true && ShowRubberBandType == ShowRubberBandTypeEnum.None)
            {
                if (flagOsnapPoint == false)
                {
                    EntityUnder = GetEntity(m_CurrentWCSpoint);

                    // A hit records the entity's handle, draws it and invalidates on every move
                    // over it. A miss invalidates only once, when a highlight was showing, so the
                    // highlight is cleared without repainting on every move.
                    if (EntityUnder != null)
                    {
                        EnanceEntity = true;
                        EntityUnderHandle = EntityUnder.Handle;
                        DrawEntity(EntityUnder);
                        Invalidate();
                    }
                    else
                    {
                        if (EnanceEntity == true)
                        {
                            EnanceEntity = false;
                            Invalidate();
                        }
                    }
                }
            }
            // The nearest object-snap point is searched only when an osnap mode is set and object
            // snap is enabled. It is stored in NearestOsnapPoint and consumed by the mouse-up
            // handler.
            if (this.ObjectOsnapMode != ObjectOsnapTypeFlags.None)
            {
                if (this.m_ObjectSnap)
                    NearestOsnapPoint = FindNearestOsnapPoint();
            }
            if (m_DXFdoc != null && m_DXFdoc.VPorts["*Active"] != null)
            {
                if (m_DXFdoc.VPorts["*Active"].SnapMode)
                {
                    if (m_DXFdoc.VPorts["*Active"].SnapSpacing.X != 0)
                    {
                        if (m_DXFdoc.VPorts["*Active"].SnapSpacing.Y != 0)
                        {
                            // Uses the same banker's-rounding snap to SnapSpacing as OnMouseUp.
                            m_CurrentWCSpoint = new Vector2(m_DXFdoc.VPorts["*Active"].SnapSpacing.X * (int)Math.Round(((double)m_CurrentWCSpoint.X / (double)m_DXFdoc.VPorts["*Active"].SnapSpacing.X), 0),
                m_DXFdoc.VPorts["*Active"].SnapSpacing.Y * (int)Math.Round(((double)m_CurrentWCSpoint.Y / (double)m_DXFdoc.VPorts["*Active"].SnapSpacing.Y), 0));
                        }
                    }
                }
            }
            if (m_DXFdoc != null && m_DXFdoc.DrawingVariables.OrthoMode != eOrthoMode.None)
            {
                if (!Double.IsNaN(m_LastWCSpoint.X))
                {
                    // Uses the same angle split as OnMouseUp, against the last left-click anchor.
                    // The return only skips the X assignment below.
                    double angle = Vector2.Angle(m_LastWCSpoint, m_CurrentWCSpoint) * MathHelper.RadToDeg;
                    if ((angle >= 0 && angle < 45) || (angle >= 135 && angle < 225) || (angle >= 315 && angle < 360))
                    {
                        //cord Y
                        m_CurrentWCSpoint.Y = m_LastWCSpoint.Y;
                        return;
                    }
                    //cord X
                    m_CurrentWCSpoint.X = m_LastWCSpoint.X;
                }
            }

        }

        private void LorveLiaControl_MouseHover(object sender, EventArgs e)
        {

        }
    }
}
