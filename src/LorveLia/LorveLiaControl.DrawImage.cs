/*
 * Renders raster and frame entities onto the shared ctlGraphics surface: referenced images,
 * underlays rasterized to temporary PNG files, viewports and OLE frames. DrawImage and
 * DrawUnderlay follow the same path. They load a bitmap, build a ColorMatrix for transparency or
 * monochrome, and derive four corners from Position and size, scaled by BlockScale when
 * isBlockEntity is set. They then rotate the corners about Position, run each corner through the
 * extension helpers and _PointTransform, and draw the bitmap into the parallelogram fixed by three
 * corners. The outline uses the shared myPen, whose width each method resets to 0, or 0.001 while
 * OnPrinting. _MinMaxHatch grows the minX2/maxX2/minY2/maxY2 box.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using System.Windows.Forms;
using LorveLia;
using LorveLia.Entities;
using LorveLia.Tables;
using System.Drawing.Drawing2D;
using System.IO;
using LorveLia.Objects;
using System.Resources;

namespace LorveLia
{
    public partial class LorveLiaControl : UserControl
    {
        #region DRAWING_IMAGE

        /// <summary>
        /// Draws an image entity and, when the raster variables ask for it, its frame. If the file
        /// exists neither at its stored path nor beside this control's FileName, img stays null and
        /// nothing is drawn or reported.
        /// </summary>
        private void DrawImage(LorveLia.Entities.Image image)
        {
            // Any exception inside, such as a bitmap that cannot be decoded, is reported through
            // myDXF.OnError with code 123 and the definition's file name.
            try
            {
                System.Drawing.Bitmap img = null;
                // The stored path is tried first. The fallback keeps only the file name and looks
                // for it in the directory of this control's FileName.
                if (File.Exists(image.Definition.FileName))
                    img = new System.Drawing.Bitmap(image.Definition.FileName);
                else if (File.Exists(Path.GetDirectoryName(FileName) + "\\" + Path.GetFileName(image.Definition.FileName)))
                    img = new System.Drawing.Bitmap(Path.GetDirectoryName(FileName) + "\\" + Path.GetFileName(image.Definition.FileName));

                if (img != null)
                {
                    // A new ColorMatrix is the identity, so a transparency set by layer leaves the
                    // image fully opaque.
                    ColorMatrix colorMatrix = new ColorMatrix();
                    // Matrix33 scales alpha. A Transparency.Value of 30 gives 1 - 30/100 = 0.7, so
                    // every pixel keeps 70% of its alpha.
                    if (!image.Transparency.IsByLayer)
                        colorMatrix.Matrix33 = 1 - (float)image.Transparency.Value / 100f;
                    ImageAttributes imageAttribute = new ImageAttributes();
                    imageAttribute.SetColorMatrix(colorMatrix);

                    double iW = image.Width;
                    double iH = image.Height;
                    // Only the size is scaled for blocks. Position is used as stored.
                    if (isBlockEntity)
                    {
                        iW = iW * this.BlockScale.X;
                        iH = iH * this.BlockScale.Y;
                    }
                    // The corner names are fixed labels: uppLeft is Position itself, lowRight is
                    // the far corner (X+iW, Y+iH), uppRight lies iH along Y and lowLeft lies iW
                    // along X. Z is kept from Position.
                    Vector3 uppLeft = image.Position;
                    Vector3 lowRight = new Vector3(image.Position.X + iW, image.Position.Y + iH, image.Position.Z);
                    Vector3 uppRight = new Vector3(image.Position.X, image.Position.Y + iH, image.Position.Z);
                    Vector3 lowLeft = new Vector3(image.Position.X + iW, image.Position.Y, image.Position.Z);

                    // Each corner is moved so Position is the origin, turned by Rotation degrees
                    // about Z and moved back, so the image pivots on Position. The zero checks
                    // only skip a no-op shift. Rotating uppLeft gives Position again, because its
                    // offset is zero.
                    if (image.Rotation != 0) //apply transformations
                    {
                        if (image.Position != Vector3.Zero)
                            uppLeft -= image.Position;

                        uppLeft = Matrix.RotationZ(image.Rotation * Global.DegToRad) * uppLeft;

                        if (image.Position != Vector3.Zero)
                            uppLeft += image.Position;

                        if (image.Position != Vector3.Zero)
                            lowRight -= image.Position;

                        lowRight = Matrix.RotationZ(image.Rotation * Global.DegToRad) * lowRight;

                        if (image.Position != Vector3.Zero)
                            lowRight += image.Position;

                        if (image.Position != Vector3.Zero)
                            uppRight -= image.Position;

                        uppRight = Matrix.RotationZ(image.Rotation * Global.DegToRad) * uppRight;

                        if (image.Position != Vector3.Zero)
                            uppRight += image.Position;

                        if (image.Position != Vector3.Zero)
                            lowLeft -= image.Position;

                        lowLeft = Matrix.RotationZ(image.Rotation * Global.DegToRad) * lowLeft;

                        if (image.Position != Vector3.Zero)
                            lowLeft += image.Position;
                    }


                    // Each corner goes to _FindDrawingExtensionHeader in entity coordinates before
                    // _PointTransform replaces it with the version transformed against the image
                    // normal.
                    _FindDrawingExtensionHeader(uppLeft);
                    uppLeft = this._PointTransform(uppLeft, image.Normal);

                    _FindDrawingExtensionHeader(lowRight);
                    lowRight = this._PointTransform(lowRight, image.Normal);

                    _FindDrawingExtensionHeader(uppRight);
                    uppRight = this._PointTransform(uppRight, image.Normal);

                    _FindDrawingExtensionHeader(lowLeft);
                    lowLeft = this._PointTransform(lowLeft, image.Normal);

                    // Three points fix the target parallelogram. They are the corners at offset
                    // (0,iH), at (iW,iH) and at Position, so lowLeft is not needed for the bitmap
                    // itself.
                    System.Drawing.PointF[] pt = { uppRight.ToPointF(), lowRight.ToPointF(), uppLeft.ToPointF() };

                    _FindDrawingExtensionFromPoint(uppLeft, false);
                    _FindDrawingExtensionFromPoint(lowRight, false);
                    _FindDrawingExtensionFromPoint(uppRight, false);
                    _FindDrawingExtensionFromPoint(lowLeft, false);

                    // The source rectangle is sized from Definition.Width and Definition.Height,
                    // not from the loaded bitmap's own pixel size.
                    DrawImagePoints(ctlGraphics, img, pt, new Rectangle(0, 0, image.Definition.Width, image.Definition.Height), GraphicsUnit.Pixel, imageAttribute);

                    if (m_DXFdoc.RasterVariables.DisplayFrame)
                    {

                        // The frame visits all four corners in order around the edge, so the
                        // polygon closes as the rectangle's outline.
                        System.Drawing.PointF[] pt3 = { uppLeft.ToPointF(), uppRight.ToPointF(), lowRight.ToPointF(), lowLeft.ToPointF() };
                        myPen.Width = 0.0f;
                        if (OnPrinting)
                            myPen.Width = 0.001f;
                        ctlGraphics.DrawPolygon(myPen, pt3);

                    }

                    // The bitmap is released once both the picture and the frame have been drawn.
                    img.Dispose();
                }
            }
            catch
            {
                myDXF.OnError(new ErrorEventArgs(123, "Image file '" + image.Definition.FileName + "' not found: "));

            }
        }

        /// <summary>
        /// Draws an underlay from a PNG in the temp folder named "tmppdfpng" plus the underlay
        /// handle. If no such file exists, the method returns quietly without drawing anything.
        /// </summary>
        private void DrawUnderlay(LorveLia.Entities.Underlay underlay)
        {
            System.Drawing.Bitmap img = null;
            string underlayimagepath = System.IO.Path.GetTempPath() + "tmppdfpng" + underlay.Handle + ".png";

            if (!File.Exists(underlayimagepath))
                return;

            img = new System.Drawing.Bitmap(underlayimagepath);

            ColorMatrix colorMatrix = new ColorMatrix();
            // Monochrome replaces the transparency matrix and so ignores Transparency. Each
            // channel becomes 1 minus the weighted luminance 0.299R + 0.587G + 0.114B. White maps
            // to 0, black to 1, and alpha passes through.
            if (underlay.DisplayOptions.HasFlag(UnderlayDisplayFlags.Monochrome))
            {
                colorMatrix = new ColorMatrix(new[]
                {
                    new float[] {-0.299f, -0.299f, -0.299f, 0, 0},
                    new float[] {-0.587f, -0.587f, -0.587f, 0, 0},
                    new float[] {-0.114f, -0.114f, -0.114f, 0, 0},
                    new float[] {0, 0, 0, 1, 0},
                    new float[] {1, 1, 1, 0, 1}
                });
            }
            else if (!underlay.Transparency.IsByLayer)
                colorMatrix.Matrix33 = 1 - underlay.Transparency.Value / 100f;
            ImageAttributes imageAttribute = new ImageAttributes();
            imageAttribute.SetColorMatrix(colorMatrix);

            double iW = 0;
            double iH = 0;
            // Size in drawing units is pixels divided by DPI, times Scale. For example, 960 px at
            // 96 dpi with Scale.X 2 gives 10 × 2 = 20. A resolution of 0 leaves that side at 0.
            if (img.HorizontalResolution != 0)
                iW = (img.Width  / img.HorizontalResolution) * underlay.Scale.X;
            if (img.VerticalResolution != 0)
                iH = (img.Height / img.VerticalResolution )* underlay.Scale.Y;
            if (isBlockEntity)
            {
                iW = iW * this.BlockScale.X;
                iH = iH * this.BlockScale.Y;
            }
            Vector3 uppLeft = underlay.Position;
            // Unlike DrawImage, the derived corners take Z = 0 rather than Position.Z.
            Vector3 lowRight = new Vector3(underlay.Position.X + iW, underlay.Position.Y + iH, 0);
            Vector3 uppRight = new Vector3(underlay.Position.X, underlay.Position.Y + iH, 0);
            Vector3 lowLeft = new Vector3(underlay.Position.X + iW, underlay.Position.Y, 0);

            if (underlay.Rotation != 0) //apply transformations
            {
                if (underlay.Position != Vector3.Zero)
                    uppLeft -= underlay.Position;

                uppLeft = Matrix.RotationZ(underlay.Rotation * Global.DegToRad) * uppLeft;

                if (underlay.Position != Vector3.Zero)
                    uppLeft += underlay.Position;

                if (underlay.Position != Vector3.Zero)
                    lowRight -= underlay.Position;

                lowRight = Matrix.RotationZ(underlay.Rotation * Global.DegToRad) * lowRight;

                if (underlay.Position != Vector3.Zero)
                    lowRight += underlay.Position;

                if (underlay.Position != Vector3.Zero)
                    uppRight -= underlay.Position;

                uppRight = Matrix.RotationZ(underlay.Rotation * Global.DegToRad) * uppRight;

                if (underlay.Position != Vector3.Zero)
                    uppRight += underlay.Position;

                if (underlay.Position != Vector3.Zero)
                    lowLeft -= underlay.Position;

                lowLeft = Matrix.RotationZ(underlay.Rotation * Global.DegToRad) * lowLeft;

                if (underlay.Position != Vector3.Zero)
                    lowLeft += underlay.Position;
            }

            // The same extension and transform steps as in DrawImage are used, here against the
            // underlay normal.
            _FindDrawingExtensionHeader(uppLeft);
            uppLeft = this._PointTransform(uppLeft, underlay.Normal);

            _FindDrawingExtensionHeader(lowRight);
            lowRight = this._PointTransform(lowRight, underlay.Normal);

            _FindDrawingExtensionHeader(uppRight);
            uppRight = this._PointTransform(uppRight, underlay.Normal);

            _FindDrawingExtensionHeader(lowLeft);
            lowLeft = this._PointTransform(lowLeft, underlay.Normal);

            _FindDrawingExtensionFromPoint(uppLeft, false);
            _FindDrawingExtensionFromPoint(lowRight, false);
            _FindDrawingExtensionFromPoint(uppRight, false);
            _FindDrawingExtensionFromPoint(lowLeft, false);


            System.Drawing.PointF[] pt = { uppRight.ToPointF(), lowRight.ToPointF(), uppLeft.ToPointF() };

            // The source rectangle is the whole PNG. Disposal follows the draw, and the outline
            // below uses only the already computed points.
            DrawImagePoints(ctlGraphics, img, pt, new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel, imageAttribute);

            img.Dispose();

            // The outline is always drawn for underlays; no DisplayFrame check applies here.
            System.Drawing.PointF[] pt3 = { uppLeft.ToPointF(), uppRight.ToPointF(), lowRight.ToPointF(), lowLeft.ToPointF() };
            myPen.Width = 0.0f;
            if (OnPrinting)
                myPen.Width = 0.001f;
            ctlGraphics.DrawPolygon(myPen, pt3);
        }
        #endregion

        #region DRAWING_OLE2FRAME


        /// <summary>
        /// Outlines a viewport as a rectangle of Width by Height centred on Center. Here the
        /// corners are transformed with the fixed normal UnitZ before the extension helpers see
        /// them, the reverse of the order used for the other entities.
        /// </summary>
        private void DrawViewport(LorveLia.Entities.Viewport viewport)
        {
            Vector3 uppLeft = new Vector3(viewport.Center.X - (viewport.Width / 2), viewport.Center.Y - (viewport.Height / 2), 0.0);
            Vector3 lowRight = new Vector3((viewport.Width / 2) + viewport.Center.X, (viewport.Height / 2) + viewport.Center.Y, 0.0);
            Vector3 uppRight = new Vector3(viewport.Center.X + (viewport.Width / 2), viewport.Center.Y - (viewport.Height / 2), 0.0);
            Vector3 lowLeft = new Vector3(viewport.Center.X - (viewport.Width / 2), viewport.Center.Y + (viewport.Height / 2), 0.0);

            uppLeft = _PointTransform(uppLeft, Vector3.UnitZ);

            lowRight = _PointTransform(lowRight, Vector3.UnitZ);

            uppRight = _PointTransform(uppRight, Vector3.UnitZ);

            lowLeft = _PointTransform(lowLeft, Vector3.UnitZ);

            _FindDrawingExtensionHeader(uppLeft);

            _FindDrawingExtensionHeader(lowRight);

            _FindDrawingExtensionHeader(uppRight);

            _FindDrawingExtensionHeader(lowLeft);

            _FindDrawingExtensionFromPoint(uppLeft, false);
            _FindDrawingExtensionFromPoint(lowRight, false);
            _FindDrawingExtensionFromPoint(uppRight, false);
            _FindDrawingExtensionFromPoint(lowLeft, false);

            System.Drawing.PointF[] pt3 = { uppLeft.ToPointF(), uppRight.ToPointF(), lowRight.ToPointF(), lowLeft.ToPointF() };
            myPen.Width = 0.0f;
            if (OnPrinting)
                myPen.Width = 0.001f;
            ctlGraphics.DrawPolygon(myPen, pt3);

        }

        /// <summary>
        /// Draws an OLE frame spanned by StartPoint and EndPoint. The two mixed corners take one
        /// coordinate from each point and get Z = 0.
        /// </summary>
        private void DrawOle2Frame(LorveLia.Entities.Ole2Frame ole2frame)
        {
            Vector3 uppLeft = new Vector3(ole2frame.StartPoint.X, ole2frame.EndPoint.Y, 0.0);
            Vector3 lowRight = new Vector3(ole2frame.EndPoint.X, ole2frame.StartPoint.Y, 0.0);
            Vector3 uppRight = ole2frame.StartPoint;
            Vector3 lowLeft = ole2frame.EndPoint;

            _FindDrawingExtensionHeader(uppLeft);
            uppLeft = this._PointTransform(uppLeft, ole2frame.Normal);

            _FindDrawingExtensionHeader(lowRight);
            lowRight = this._PointTransform(lowRight, ole2frame.Normal);

            _FindDrawingExtensionHeader(uppRight);
            uppRight = this._PointTransform(uppRight, ole2frame.Normal);

            _FindDrawingExtensionHeader(lowLeft);
            lowLeft = this._PointTransform(lowLeft, ole2frame.Normal);


            // The parallelogram starts at StartPoint. Its first edge runs along X to EndPoint.X
            // and its second along Y to EndPoint.Y.
            System.Drawing.PointF[] pt = { uppRight.ToPointF(), lowRight.ToPointF(), uppLeft.ToPointF() };
            System.Drawing.PointF[] pt3 = { uppLeft.ToPointF(), uppRight.ToPointF(), lowRight.ToPointF(), lowLeft.ToPointF() };

            _FindDrawingExtensionFromPoint(uppLeft, false);
            _FindDrawingExtensionFromPoint(lowRight, false);
            _FindDrawingExtensionFromPoint(uppRight, false);
            _FindDrawingExtensionFromPoint(lowLeft, false);

            // While highlighting, the outline is drawn once before the image and once again after
            // it.
            if (OnHighLight || m_HighlightSquares)
            {
                myPen.Width = 0.0f;
                if (OnPrinting)
                    myPen.Width = 0.001f;
                ctlGraphics.DrawPolygon(myPen, pt3);
            }

            // The embedded image is drawn only if present, with no ImageAttributes, so no
            // transparency or colour adjustment applies.
            if (ole2frame.Image != null)
                DrawImagePoints(ctlGraphics, ole2frame.Image, pt, new Rectangle(0, 0, ole2frame.Image.Width, ole2frame.Image.Height), GraphicsUnit.Pixel, null);

            myPen.Width = 0.0f;
            if (OnPrinting)
                myPen.Width = 0.001f;
            ctlGraphics.DrawPolygon(myPen, pt3);
        }
        #endregion

        #region DRAWING_AcadProxyEntitye
        /// <summary>
        /// Joins every string in BinaryGraphicsData in list order into one hex string and passes it
        /// to Global.ConvertHexStringToByteArray.
        /// </summary>
        private void DrawAcadProxyEntitye(AcadProxyEntity acadproxyentity)
        {
            StringBuilder hexString = new StringBuilder();


            if (acadproxyentity.BinaryGraphicsData != null && acadproxyentity.BinaryGraphicsData.Count > 0)
            {
                foreach (string item in acadproxyentity.BinaryGraphicsData)
                {
                    hexString.Append(item);
                }
            }
            if (hexString!=null)
                Global.ConvertHexStringToByteArray(hexString.ToString());
        }
        #endregion

        #region DRAWING_HATCH

        /// <summary>
        /// Widens the hatch bounding box held in minX2, maxX2, minY2 and maxY2 so it includes p.
        /// Nothing here resets these fields, so across calls the box can only grow.
        /// </summary>
        private void _MinMaxHatch(PointF p)
        {
            if (p.X > this.maxX2)
                this.maxX2 = p.X;
            if (p.Y > this.maxY2)
                this.maxY2 = p.Y;
            if (p.X < this.minX2)
                this.minX2 = p.X;
            if (p.Y < this.minY2)
                this.minY2 = p.Y;
        }
        #endregion
    }
}
