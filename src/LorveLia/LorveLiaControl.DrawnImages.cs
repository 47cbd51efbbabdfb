/*
 * Draws each entry of DrawImages onto ctlGraphics. Images without a Boundary are placed as a
 * parallelogram whose corners come from Position, Width and Height, turned by Rotation degrees
 * about Position. Images with a Boundary are drawn into the bounding box of a clip region made
 * from the boundary polygon minus each hollow polygon. Every point goes through _PointTransform
 * before it reaches the Graphics. An exception from any image ends the loop and is swallowed, so
 * later images in DrawImages are not drawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace LorveLia
{

    public partial class LorveLiaControl : UserControl
    {
        private void DrawNoDXFImages()
        {
            try
            {
                foreach (_Image imageObj in DrawImages)
                {
                    System.Drawing.Imaging.ColorMatrix cm = new System.Drawing.Imaging.ColorMatrix();
                    // Matrix33 scales the alpha channel, so Transparency acts as a percentage: 0
                    // gives alpha 1.0, 25 gives 0.75, and 100 gives 0.
                    cm.Matrix33 = 1.0f - imageObj.Transparency / 100.0F;
                    System.Drawing.Imaging.ImageAttributes ia = new System.Drawing.Imaging.ImageAttributes();
                    ia.SetColorMatrix(cm);

                    if (imageObj.Boundary == null)
                    {
                        // Corners are built in drawing units from Position, Width and Height, turned
                        // about Position, then mapped by _PointTransform.
                        Vector3 insPtLL = new Vector3(imageObj.Position.X, imageObj.Position.Y, 0);
                        Vector3 insPtUR = new Vector3(imageObj.Position.X + imageObj.Width, imageObj.Position.Y + imageObj.Height, 0);
                        Vector3 insPtUL = new Vector3(imageObj.Position.X, imageObj.Position.Y + imageObj.Height, 0);
                        Vector3 insPtLR = new Vector3(imageObj.Position.X + imageObj.Width, imageObj.Position.Y, 0);
                        
                        // Each corner is shifted by minus Position, rotated about the origin, then
                        // shifted back, so the rectangle turns about its own Position corner. When
                        // Position is (0,0) the shifts would change nothing and are skipped.
                        if (imageObj.Rotation != 0f)
                        {
                            if (imageObj.Position != new PointF(0, 0))
                                insPtLL -= new Vector3(imageObj.Position.X, imageObj.Position.Y, 0);
                            // Rotation is held in degrees and converted to radians here, so 90
                            // becomes π/2, about 1.5708.
                            insPtLL = Matrix.RotationZ(imageObj.Rotation * (Math.PI / 180)) * insPtLL;
                            if (imageObj.Position != new PointF(0, 0))
                                insPtLL += new Vector3(imageObj.Position.X, imageObj.Position.Y, 0);

                            if (imageObj.Position != new PointF(0, 0))
                                insPtUR -= new Vector3(imageObj.Position.X, imageObj.Position.Y, 0);
                            insPtUR = Matrix.RotationZ(imageObj.Rotation * (Math.PI / 180)) * insPtUR;
                            if (imageObj.Position != new PointF(0, 0))
                                insPtUR += new Vector3(imageObj.Position.X, imageObj.Position.Y, 0);

                            if (imageObj.Position != new PointF(0, 0))
                                insPtUL -= new Vector3(imageObj.Position.X, imageObj.Position.Y, 0);
                            insPtUL = Matrix.RotationZ(imageObj.Rotation * (Math.PI / 180)) * insPtUL;
                            if (imageObj.Position != new PointF(0, 0))
                                insPtUL += new Vector3(imageObj.Position.X, imageObj.Position.Y, 0);

                            if (imageObj.Position != new PointF(0, 0))
                                insPtLR -= new Vector3(imageObj.Position.X, imageObj.Position.Y, 0);
                            insPtLR = Matrix.RotationZ(imageObj.Rotation * (Math.PI / 180)) * insPtLR;
                            if (imageObj.Position != new PointF(0, 0))
                                insPtLR += new Vector3(imageObj.Position.X, imageObj.Position.Y, 0);
                        }

                        // All four corners are mapped with Vector3.UnitZ as the second argument,
                        // after any rotation, so rotation happens in drawing units before the
                        // mapping.
                        insPtLL = _PointTransform(insPtLL, Vector3.UnitZ);
                        insPtUR = _PointTransform(insPtUR, Vector3.UnitZ);
                        insPtUL = _PointTransform(insPtUL, Vector3.UnitZ);
                        insPtLR = _PointTransform(insPtLR, Vector3.UnitZ);

                        // Graphics.DrawImage with three points takes them in the order upper-left,
                        // upper-right, lower-left and infers the fourth corner. Swapping the order
                        // would mirror or shear the bitmap.
                        PointF[] destPara = new PointF[] { insPtUL.ToPointF(), insPtUR.ToPointF(), insPtLL.ToPointF() };
                        // The source rectangle covers the whole bitmap in pixels, and ia carries
                        // the transparency matrix built above.
                        DrawImagePoints(ctlGraphics, imageObj.Image, destPara, new Rectangle(0, 0, imageObj.Image.Width, imageObj.Image.Height), GraphicsUnit.Pixel, ia);
                    }
                    else
                    {
                        // Boundary vertices are mapped one by one into the same space as the
                        // corners above, keeping their order so the polygon outline is preserved.
                        PointF[] bndPts = new PointF[imageObj.Boundary.Count];
                        for (int i = 0; i < bndPts.Length; i++)
                        {
                            Vector3 pct = imageObj.Boundary[i].ToVector3();
                            pct = _PointTransform(pct, Vector3.UnitZ);
                            bndPts[i] = pct.ToPointF();
                        }

                        System.Drawing.Drawing2D.GraphicsPath pth = new System.Drawing.Drawing2D.GraphicsPath();
                        pth.AddPolygon(bndPts);
                        Region rgn = new Region(pth);
                        // Each hollow polygon is mapped the same way and excluded from the region,
                        // so the image stays hidden inside holes.
                        foreach (List<Vector2> hollowpts in imageObj.HollowBoundary)
                        {
                            PointF[] holePts = new PointF[hollowpts.Count];
                            for (int i = 0; i < holePts.Length; i++)
                            {
                                Vector3 pct = hollowpts[i].ToVector3();
                                pct = _PointTransform(pct, Vector3.UnitZ);
                                holePts[i] = pct.ToPointF();
                            }

                            System.Drawing.Drawing2D.GraphicsPath holepth = new System.Drawing.Drawing2D.GraphicsPath();
                            holepth.AddPolygon(holePts);
                            rgn.Exclude(holepth);
                        }

                        // The Graphics state is saved before the clip is replaced and restored
                        // afterwards, so the clip does not limit anything drawn later.
                        System.Drawing.Drawing2D.GraphicsState gs = ctlGraphics.Save();
                        ctlGraphics.SetClip(rgn, System.Drawing.Drawing2D.CombineMode.Replace);
                        // The whole bitmap is stretched to the region's bounding rectangle, and
                        // the clip then keeps only the part inside the boundary and outside the
                        // holes.
                        ctlGraphics.DrawImage(imageObj.Image, rgn.GetBounds(ctlGraphics));
                        ctlGraphics.Restore(gs);
                    }
                }
                
            }
            catch { }
        }
    }
}
