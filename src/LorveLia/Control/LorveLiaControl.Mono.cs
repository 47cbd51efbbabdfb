using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace LorveLia
{
    public partial class LorveLiaControl : UserControl
    {
        /// <summary>
        /// Graphics.TransformPoints between World and Device, done with the world transform: libgdiplus (Mono)
        /// leaves GdipTransformPoints unimplemented and returns the points unchanged. The page transform is the
        /// identity here (pixel unit, scale 1), so the world transform alone maps world to device.
        /// </summary>
        private static void TransformPoints(Graphics g, CoordinateSpace dest, CoordinateSpace src, PointF[] points)
        {
            if (dest == src) return;
            using (System.Drawing.Drawing2D.Matrix m = g.Transform)
            {
                if (dest == CoordinateSpace.World) m.Invert();
                m.TransformPoints(points);
            }
        }

        /// <summary>
        /// Graphics.DrawImage onto the parallelogram of three world points (upper-left, upper-right, lower-left).
        /// libgdiplus (Mono) ignores the world transform for this overload, so the points are mapped to device
        /// pixels here and drawn with the identity transform, which is what GDI+ does with the transform set.
        /// </summary>
        private static void DrawImagePoints(Graphics g, System.Drawing.Image image, PointF[] dest, Rectangle src, GraphicsUnit unit, ImageAttributes attributes)
        {
            PointF[] device = (PointF[])dest.Clone();
            TransformPoints(g, CoordinateSpace.Device, CoordinateSpace.World, device);
            using (System.Drawing.Drawing2D.Matrix world = g.Transform)
            {
                g.ResetTransform();
                try { g.DrawImage(image, device, src, unit, attributes); }
                finally { g.Transform = world; }
            }
        }

        /// <summary>
        /// The printable area of the page in 1/100 inch, which Windows gives as the VisibleClipBounds of the PrintPage
        /// Graphics. Under Mono that Graphics has no visible bounds (0x0, whatever the clip) and PrintableArea is empty
        /// too, with no hard margins: the page bounds are the printable area then.
        /// </summary>
        private static RectangleF PrintableArea(System.Drawing.Printing.PrintPageEventArgs e)
        {
            RectangleF visible = e.Graphics.VisibleClipBounds;
            return visible.Width > 0 && visible.Height > 0 ? visible : e.PageBounds;
        }

        /// <summary>
        /// Graphics.DrawCurve, the cardinal spline through the points. libgdiplus (Mono) draws it without the page
        /// unit scale of the printer page (100/72: 1/100 inch to points), so printed curves came out 1.39 times too
        /// big and shifted; the same curve drawn through a GraphicsPath is scaled as GDI+ does.
        /// </summary>
        private static void DrawCurve(Graphics g, Pen pen, PointF[] points)
        {
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddCurve(points);
                g.DrawPath(pen, path);
            }
        }

        /// <summary>Graphics.DrawClosedCurve through a GraphicsPath, for the same reason as DrawCurve.</summary>
        private static void DrawClosedCurve(Graphics g, Pen pen, PointF[] points)
        {
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddClosedCurve(points);
                g.DrawPath(pen, path);
            }
        }

        /// <summary>
        /// The page of a landscape preview. Windows turns the preview page and PageBounds for Landscape (1169 x 827 for
        /// A4); Mono's PrintDocument.Print and PreviewPrintController take both from the PaperSize alone (827 x 1169), so
        /// the landscape layout of InitGraphicsPrinter was cut off on a portrait page. Under Mono the paper of each
        /// preview page is turned here; a printer job is landscape under Mono already and is left alone.
        /// </summary>
        private static void LandscapePreviewPage(object sender, System.Drawing.Printing.QueryPageSettingsEventArgs e)
        {
            System.Drawing.Printing.PaperSize paper = e.PageSettings.PaperSize;
            if (System.Type.GetType("Mono.Runtime") != null && e.PageSettings.Landscape && ((System.Drawing.Printing.PrintDocument)sender).PrintController.IsPreview)
                e.PageSettings.PaperSize = new System.Drawing.Printing.PaperSize(paper.PaperName, paper.Height, paper.Width);
        }

        /// <summary>
        /// Graphics.MeasureString of text that GraphicsPath.AddString then lays out at emSize (the control adds its glyphs at
        /// 1.1 times the font size), so that each line fits its box as on Windows. libgdiplus (Mono) rounds the measured
        /// width to whole world units and adds no padding, and AddString breaks its lines at the width that MeasureString
        /// gives at the layout em size without the world transform: the text is measured so here, at LayoutEmSize as the
        /// AddString helper lays it out, and scaled to emSize.
        /// </summary>
        private static SizeF MeasureString(Graphics g, string text, Font font, float emSize)
        {
            using (Font laid = new Font(font.FontFamily, LayoutEmSize, font.Style, font.Unit))
            using (System.Drawing.Drawing2D.Matrix world = g.Transform)
            {
                g.ResetTransform();
                try { SizeF size = g.MeasureString(text, laid); return new SizeF(size.Width * emSize / LayoutEmSize, size.Height * emSize / LayoutEmSize); }
                finally { g.Transform = world; }
            }
        }

        /// <summary>The em size at which the AddString helpers lay text out before scaling it to the em size asked for.</summary>
        private const float LayoutEmSize = 1000f;

        /// <summary>
        /// GraphicsPath.AddString at any em size as GDI+ gives it: GDI+ scales the outline with the em size. libgdiplus (Mono)
        /// lays the glyphs out on a whole-unit grid of the em size, so text a few units high comes out unevenly spaced, too
        /// wide and low, and text under a unit high not at all. The text is laid out here at LayoutEmSize from the origin and
        /// scaled and moved into place.
        /// </summary>
        private static void AddString(GraphicsPath path, string s, FontFamily family, int style, float emSize, PointF origin, StringFormat format)
        {
            using (GraphicsPath laid = new GraphicsPath())
            {
                laid.AddString(s, family, style, LayoutEmSize, PointF.Empty, format);
                AddLaidOut(path, laid, emSize, origin);
            }
        }

        /// <summary>
        /// GraphicsPath.AddString into a layout box, as the PointF form. The box is scaled with the text, and its width put on
        /// the whole-unit grid of the layout, so that a box that the MeasureString helper sized still holds its line.
        /// </summary>
        private static void AddString(GraphicsPath path, string s, FontFamily family, int style, float emSize, RectangleF layout, StringFormat format)
        {
            float k = LayoutEmSize / emSize;
            using (GraphicsPath laid = new GraphicsPath())
            {
                laid.AddString(s, family, style, LayoutEmSize, new RectangleF(0, 0, (float)System.Math.Round(layout.Width * k), layout.Height * k), format);
                AddLaidOut(path, laid, emSize, layout.Location);
            }
        }

        /// <summary>Scales the laid-out text to emSize and adds it at origin. Text with no glyphs (spaces) adds nothing, as in
        /// GDI+; libgdiplus fails on an empty path in AddPath.</summary>
        private static void AddLaidOut(GraphicsPath path, GraphicsPath laid, float emSize, PointF origin)
        {
            using (System.Drawing.Drawing2D.Matrix place = new System.Drawing.Drawing2D.Matrix(emSize / LayoutEmSize, 0, 0, emSize / LayoutEmSize, origin.X, origin.Y))
            {
                laid.Transform(place);
                if (laid.PointCount > 0) path.AddPath(laid, false);
            }
        }

        /// <summary>
        /// new Region(path) as GDI+ makes it: GDI+ closes each open figure of the path for the region, as a fill does.
        /// libgdiplus (Mono) keeps them open, and such a region is empty as a clip and in Union, Exclude and Equals.
        /// </summary>
        private static Region PathRegion(GraphicsPath path)
        {
            using (GraphicsPath closed = (GraphicsPath)path.Clone())
            {
                closed.CloseAllFigures();
                return new Region(closed);
            }
        }

        /// <summary>
        /// Graphics.VisibleClipBounds in world units as GDI+ gives it: the visible device area mapped back through the world
        /// transform. libgdiplus (Mono) rounds it to whole world units (322.58 wide comes back as 323), which the view then
        /// takes over. The device area is read without the transform, in whole pixels, and mapped here.
        /// </summary>
        private static RectangleF VisibleClipBounds(Graphics g)
        {
            PointF[] corners;
            using (System.Drawing.Drawing2D.Matrix world = g.Transform)
            {
                g.ResetTransform();
                RectangleF device = g.VisibleClipBounds;
                g.Transform = world;
                corners = new[] { device.Location, new PointF(device.Right, device.Bottom) };
            }
            TransformPoints(g, CoordinateSpace.World, CoordinateSpace.Device, corners);
            return RectangleF.FromLTRB(System.Math.Min(corners[0].X, corners[1].X), System.Math.Min(corners[0].Y, corners[1].Y),
                System.Math.Max(corners[0].X, corners[1].X), System.Math.Max(corners[0].Y, corners[1].Y));
        }
    }
}
