using VelbeRa;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net;
using LorveLia;
using LorveLia.Blocks;
using LorveLia.Entities;
using LorveLia.Tables;
using LorveLia.Objects;
using View = LorveLia.Tables.View;
namespace LorveLia
{
  public partial class LorveLiaControl : System.Windows.Forms.UserControl
  {  
		#region DrawToGraphics

		/// <summary>
		/// Draw text.
		/// </summary>
		/// <param name="Pen">Color to be used for the text.</param>
		/// <param name="Text">Text.</param>
		/// <param name="Position">Text start point.</param>
		/// <param name="TextHeight">Text height.</param>
		/// <param name="Rotation">Text rotation.</param>
		/// <param name="Style">Font style.</param>
		/// <param name="Alignment">Text alignment.</param>
		/// <param name="Store">Requests the store the color, line, position and lentgh in Graphic.</param>
		public void DrawText(Pen Pen, string Text, Vector2 Position, double TextHeight, double Rotation = 0, System.Drawing.FontStyle Style = System.Drawing.FontStyle.Regular, StringAlignment Alignment = StringAlignment.Near, bool Store = false)
		{
			TextAlignment TextAlignment = TextAlignment.TopLeft;
			// StringAlignment has only these three members, so the TopLeft starting value is
			// always replaced. The stored record keeps the mapped baseline alignment, not the
			// StringAlignment.
			switch (Alignment)
			{
				case StringAlignment.Center:
					TextAlignment = TextAlignment.BaselineCenter;
					break;
				case StringAlignment.Far:
					TextAlignment = TextAlignment.BaselineRight;
					break;
				case StringAlignment.Near:
					TextAlignment = TextAlignment.BaselineLeft;
					break;
			}
			_Text MyLine = new()
			{
				Position = Position.ToPointF(),
				Text = Text,
				TextHeight = (float)TextHeight,
				TextAlignment = TextAlignment,
				Rotation = (float)Rotation,
				Style = Style,
				Pen = Pen
			};
			if (Store == true)
			{
				DrawTexts.Add(MyLine);
			}

			PointF sPoint = Position.ToPointF();
			StringFormat stringFormat = StringFormat.GenericTypographic;
			stringFormat.Alignment = Alignment;
			System.Drawing.Drawing2D.Matrix objMatrix = new(1, 0, 0, -1, 0, 0);

			float TextH = (float)TextHeight;

			// The mirror matrix flips Y, and this translation is applied before it, so the em box
			// lands back on the same rows. With Y 10 and TextH 2, glyph row 10 maps to 12 and row
			// 12 maps to 10, so the text reads upright between Y 10 and 12.
			objMatrix.Translate(0, -TextH - (float)sPoint.Y * 2);
			if (Rotation != 0)
			{
				// RotateAt prepends, so the turn happens before the Y mirror. The mirror reverses
				// the sense of rotation, which is why the angle is negated.
				objMatrix.RotateAt(-(float)Rotation, sPoint);
			}
			GraphicsPath objPath = new();
			FontFamily objFontFamily = null;
			objFontFamily = new FontFamily(this.Font.Name);
			int FontStyle = (int)Style;
			// The em size is TextH, in the same units as Position, so the text scales with the
			// drawing. The family is taken from the control's own Font.
			AddString(objPath, Text, objFontFamily, FontStyle, TextH, sPoint, stringFormat);
			objPath.Transform(objMatrix);

			SolidBrush SolidBrush = new(Pen.Color);
			ctlGraphics.FillPath(SolidBrush, objPath);
		}

		/// <summary>
		/// Draw text. 
		/// </summary>
		/// <param name="Pen">Color to be used for the text.</param>
		/// <param name="Text">Text.</param>
		/// <param name="Position">Text start point.</param>
		/// <param name="TextHeight">Text height.</param>
		/// <param name="Rotation">Text rotation.</param>
		/// <param name="Style">Font style.</param>
		/// <param name="TextAlignment">Text alignment.</param>
		/// <param name="Store">Requests the store the color, line, position and lentgh in Graphic.</param>
		public void DrawText(Pen Pen, string Text, Vector2 Position, double TextHeight, double Rotation = 0, System.Drawing.FontStyle Style = System.Drawing.FontStyle.Regular, TextAlignment TextAlignment = TextAlignment.BaselineLeft, bool Store = false)
		{
			_Text MyLine = new() { Position = Position.ToPointF(), Text = Text, TextHeight = (float)TextHeight, Rotation = (float)Rotation, Style = Style, TextAlignment = TextAlignment, Pen = Pen };
			if (Store == true)
			{
				DrawTexts.Add(MyLine);
			}

			FontFamily objFontFamily = null;
			objFontFamily = new FontFamily(this.Font.Name);
			int FontStyle = (int)Style;

			PointF sPoint = Position.ToPointF();
			StringFormat stringFormat = StringFormat.GenericTypographic;

			// Horizontal Alignment
			switch (TextAlignment)
			{
				case TextAlignment.TopCenter:
				case TextAlignment.MiddleCenter:
				case TextAlignment.BottomCenter:
				case TextAlignment.BaselineCenter:
				case TextAlignment.Middle:
					stringFormat.Alignment = StringAlignment.Center;
					break;
				case TextAlignment.TopRight:
				case TextAlignment.MiddleRight:
				case TextAlignment.BottomRight:
				case TextAlignment.BaselineRight:
					stringFormat.Alignment = StringAlignment.Far;
					break;
				default:
					stringFormat.Alignment = StringAlignment.Near;
					break;
			}

			float H = 1f;
			float T = 0;

			if (H == 0)
			{
				H = 1f;
			}
			GraphicsPath objPath = new();
			System.Drawing.Drawing2D.Matrix objMatrix = new(1, 0, 0, -1, 0, 0);

			TextStyle Style2 = TextStyle.Default;

			if (H == 0)
			{
				H = 1;
			}
			double objHeight = TextHeight / H;

			if (T == 0)
			{
				T = 1;
			}
			// H and T are fixed at 1, so TextH equals TextHeight. A zero or negative height falls
			// back to 1.
			float TextH = (float)TextHeight * H / T;
			if (TextH <= 0)
			{
				TextH = 1;
			}

			float VerticalOffset = 0;
			float HorizontalOffset = 0;
			float Width = 1;
			float Height = 1;
			switch (TextAlignment)
			{
				case TextAlignment.MiddleLeft:
				case TextAlignment.MiddleRight:
					// Like the rows below, this starts from -2*Y so the mirror keeps the text near
					// Y, then shifts it by the alignment. With TextH 3 at Y 0, the em box spans Y
					// -1 to 2, a third below and two thirds above the point.
					VerticalOffset = -(float)sPoint.Y * 2 - (TextH / 1.5f);
					break;
				case TextAlignment.MiddleCenter:
					VerticalOffset = -(float)sPoint.Y * 2 - (float)(TextH / 1.5);
					break;
				case TextAlignment.Middle:
					VerticalOffset = -(float)(sPoint.Y * 2) - (float)(TextH / 1.5);
					break;
				case TextAlignment.TopLeft:
					// H and T are both 1 here, so the subtracted term is zero. The em box then
					// spans from Y down to Y - TextHeight, putting its top edge on the point.
					VerticalOffset = -(float)sPoint.Y * 2 - (float)((TextHeight) - T * objHeight);
					break;
				case TextAlignment.TopRight:
					VerticalOffset = -(float)sPoint.Y * 2 - (float)((TextHeight) - T * objHeight);
					break;
				case TextAlignment.TopCenter:
					VerticalOffset = -(float)sPoint.Y * 2 - (float)((TextHeight) - T * objHeight);
					break;
				case TextAlignment.BaselineCenter:
					// The extra 1% lifts the box slightly. With TextH 2 at Y 0, the em box spans Y
					// 0.02 to 2.02.
					VerticalOffset = -(float)sPoint.Y * 2 - (TextH * 1.01f);
					break;
				case TextAlignment.BaselineRight:
					VerticalOffset = -(float)(sPoint.Y * 2) - (TextH * 1.01f);
					break;
				case TextAlignment.BaselineLeft:
					VerticalOffset = -(float)sPoint.Y * 2 - (TextH * 1.01f);
					break;
				case TextAlignment.BottomLeft:
					// T is 1 here, so the lift is a fixed 2/3 unit whatever the height. With TextH
					// 2 at Y 5, the em box spans Y 5.67 to 7.67.
					VerticalOffset = -(float)sPoint.Y * 2 - TextH - (T / 1.5f);
					break;
				case TextAlignment.BottomRight:
					VerticalOffset = -(float)sPoint.Y * 2 - TextH - (T / 1.5f);
					break;
				case TextAlignment.BottomCenter:
					VerticalOffset = -(float)sPoint.Y * 2 - TextH - (T / 1.5f);
					break;
				case TextAlignment.Aligned:
				case TextAlignment.Fit:
					VerticalOffset = -(float)sPoint.Y * 2 - TextH;
					MeasureString(ctlGraphics, Text, new Font(objFontFamily, TextH), TextH);
					break;
				default:
					VerticalOffset = -(float)(sPoint.Y * 2) - (float)TextH;
					break;
			}

			if (Width != 1 || Height != 1)
			{
				objMatrix.Translate(sPoint.X, -sPoint.Y);
				objMatrix.Scale(Width, Height);
				objMatrix.Translate(-sPoint.X, sPoint.Y);
			}

			objMatrix.Translate(HorizontalOffset, VerticalOffset);

			AddString(objPath, Text, objFontFamily, FontStyle, TextH, sPoint, stringFormat);
			objPath.Transform(objMatrix);

			// Unlike the other overload, this rotation runs after the mirror, so the angle keeps
			// its sign. It turns about the insertion point, and Aligned text is never rotated
			// here.
			if (MyLine.Rotation != 0 && MyLine.TextAlignment != TextAlignment.Aligned)
			{
				System.Drawing.Drawing2D.Matrix objMatrixRot = new(1, 0, 0, 1, 0, 0);

				if (MyLine.TextAlignment == TextAlignment.Middle)
				{
					objMatrixRot.RotateAt(MyLine.Rotation, sPoint);
				}
				else
				{
					objMatrixRot.RotateAt(MyLine.Rotation, sPoint);
				}
				objPath.Transform(objMatrixRot);
			}

			float P = Pen.Width;
			Pen.Width = P;

			SolidBrush SolidBrush = new(Pen.Color);
			ctlGraphics.FillPath(SolidBrush, objPath);
		}

		/// <summary>
		/// Draws a Polygon.
		/// </summary>
		/// <param name="Pen">Color to be used for the polygon.</param>
		/// <param name="Vertexes">List of polygon vertexes.</param>
		/// <param name="Filled">Dras Filled polygon.</param>
		/// <param name="Store">Requests the store the color, line, position and lentgh in Graphic.</param>
		public void DrawPolygon(Pen Pen, List<Vector2> Vertexes, bool Filled = false, bool Store = false)
		{
			// With fewer than two vertexes the method returns before storing, so nothing is kept
			// for repainting.
			if (Vertexes.Count < 2)
			{
				return;
			}

			_Polygon MyPolygon = new();
			for (int i = 0; i < Vertexes.Count; i++)
			{
				Array.Resize(ref MyPolygon.Vertexes, i + 1);
				MyPolygon.Vertexes[i] = Vertexes[i].ToPointF();
			}
			MyPolygon.Filled = Filled;
			MyPolygon.Pen = Pen;

			if (Store == true)
			{
				DrawPolygons.Add(MyPolygon);
			}

			if (Filled == true)
			{
				SolidBrush SolidBrush = new(Pen.Color);
				ctlGraphics.FillPolygon(SolidBrush, MyPolygon.Vertexes);
			}
			else
			{
				if (MyPolygon.Vertexes.Count() > 1)
				{
					float P = Pen.Width;
					Pen.Width = P;
					ctlGraphics.DrawPolygon(Pen, MyPolygon.Vertexes);
				}
			}
		}

		/// <summary>
		/// Draws a Line.
		/// </summary>
		/// <param name="Pen">Color to be used for the line.</param>
		/// <param name="StartPoint">Line start point.</param>
		/// <param name="EndPoint">Line end point.</param>
		/// <param name="Store">Requests the store the color, line, position and lentgh in Graphic.</param>		
		public void DrawLine(Pen Pen, Vector2 StartPoint, Vector2 EndPoint, bool Store = false)
		{
			// A zero-length line is neither stored nor drawn.
			if (MathHelper.IsZero(Vector2.Distance(StartPoint, EndPoint)))
			{
				return;
			}
			_Line MyLine = new()
			{
				StartPoint = StartPoint.ToPointF(),
				EndPoint = EndPoint.ToPointF(),
				Pen = Pen
			};
			if (Store == true)
			{
				DrawLines.Add(MyLine);
			}

			float P = Pen.Width;
			Pen.Width = P;
			ctlGraphics.DrawLine(Pen, MyLine.StartPoint, MyLine.EndPoint);
		}

		/// <summary>
		/// Draws an Image.
		/// </summary>
		/// <param name="Image">Image object.</param>
		/// <param name="Boundary">List of vertexes defining the clipping region.</param>
		/// <param name="HollowBoundary">List of vertexes defining a hollow region within the clipping region.</param>
		/// <param name="Transparency">The transparency of the image (0-100%)</param>
		/// <param name="Store">Requests the store the color, line, position and lentgh in Graphic.</param>
		public void DrawImage(System.Drawing.Image Image, List<EntityObject> Boundary, List<EntityObject> HollowBoundary = null, short Transparency = 0, bool Store = false)
		{
			if (Boundary == null)
			{
				return;
			}
			if (Boundary.Count == 0)
			{
				return;
			}

			// Plot the clipping area of the image
			GraphicsPath objPathOnScreen = new();
			LwPolyline Boundary2 = new(Boundary, true, 100);

			// Boundary entities are flattened into one polygon in drawing coordinates. If the
			// result is empty, nothing is drawn or stored.
			List<Vector2> Vertexes = MathHelper.EntitiesToPolygon(EntitiesToLwPolylines(Boundary, 36), 100);
			if (Vertexes.Count == 0)
			{
				return;
			}
			PointF[] PolygonPointF = new PointF[Vertexes.Count];
			for (int i = 0; i < PolygonPointF.Length; i++)
			{
				Vector3 objPoint = Vertexes[i].ToVector3();
				// Each vertex is moved into screen space. Only these transformed points shape the
				// clip, while the stored _Image keeps the untransformed Vertexes.
				objPoint = _PointTransform(objPoint, Vector3.UnitZ);
				PolygonPointF[i] = objPoint.ToPointF();
			}

			// Hollow loops go into the same path. GraphicsPath fills with the alternate rule by
			// default, and the Region takes the path's fill, so a loop inside the boundary becomes
			// a hole in the clip.
			objPathOnScreen.AddPolygon(PolygonPointF);
			PointF[] PolygonHollowPointF = new PointF[0];
			List<List<Vector2>> HollowVertexes = [];
			if (HollowBoundary != null)
			{
				if (HollowBoundary.Count > 0)
				{
					List<List<EntityObject>> HollowPaths = MathHelper.FindLoops(HollowBoundary);
					foreach (var HollowPath in HollowPaths)
					{
						List<Vector2> HollowVertex = MathHelper.EntitiesToPolygon(HollowPath, 100);
						HollowVertexes.Add(HollowVertex);
						if (HollowVertexes.Count > 0)
						{
							PolygonHollowPointF = new PointF[HollowVertex.Count];
							for (int i = 0; i < PolygonHollowPointF.Length; i++)
							{
								Vector3 objPoint = HollowVertex[i].ToVector3();
								objPoint = _PointTransform(objPoint, Vector3.UnitZ);
								PolygonHollowPointF[i] = objPoint.ToPointF();
							}
							objPathOnScreen.AddPolygon(PolygonHollowPointF);
						}

					}
				}
			}
			System.Drawing.Region objRegOnScreen =
				new(objPathOnScreen);

			GraphicsPath objPath2 = new();
			objRegOnScreen.Exclude(objPath2);

			// Width and Height record the control's size at the moment of storing, not the image's
			// size.
			// RotateFlip changes only a copy, so the passed Image stays as it is. The flipped copy
			// is kept in DrawImages, which a repaint draws as it is.
			System.Drawing.Image Flipped = (System.Drawing.Image)Image.Clone();
			Flipped.RotateFlip(RotateFlipType.RotateNoneFlipY);
			_Image MyImage = new() { Width = this.Width, Height = this.Height, Transparency = Transparency, Image = Flipped, Boundary = Vertexes, HollowBoundary = HollowVertexes };
			if (Store == true)
			{
				DrawImages.Add(MyImage);
			}

			// Transparency is a percentage: 30 gives an alpha scale of 0.7, and 100 makes the copy
			// fully transparent.
			using Bitmap img = ChangeImageOpacity(Flipped, Transparency);

			// Save the graphics state.			
			GraphicsState gState = ctlGraphics.Save();
			// Set the clipping region of the output shape.
			ctlGraphics.SetClip(objRegOnScreen, CombineMode.Replace);

			// draw the image here!!			
			ctlGraphics.DrawImage(img, objRegOnScreen.GetBounds(ctlGraphics));

			// restore the state!
			ctlGraphics.Restore(gState);
			if (Store == false)
			{
				Flipped.Dispose();
			}
		}

		/// <summary>
		/// Always returns a new bitmap of the source's pixel size, with alpha scaled by 1 -
		/// opacity/100. The source image is left untouched.
		/// </summary>
		Bitmap ChangeImageOpacity(System.Drawing.Image image, float opacity)
		{
			Bitmap bmp = new(image.Width, image.Height);
			using (Graphics gfx = Graphics.FromImage(bmp))
			{
				ColorMatrix matrix = new()
				{
					Matrix33 = 1f - (opacity / 100)
				};
				ImageAttributes attributes = new();
				attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
				gfx.DrawImage(image, new Rectangle(0, 0, bmp.Width, bmp.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
			}
			return bmp;
		}

		/// <summary>
		/// Draws an Image.
		/// </summary>
		/// <param name="Image">Image object.</param>
		/// <param name="Position">The position of the image inside the viewport.</param>
		/// <param name="Width">Image width.</param>
		/// <param name="Height">Image height.</param>
		/// <param name="Rotation">Image rotation angle in degrees, the rotation is around its base point.</param>
		/// <param name="Transparency">The transparency of the image (0-100%)</param>
		/// <param name="Store">Requests the store the color, line, position and lentgh in Graphic.</param>
		public void DrawImage(System.Drawing.Image Image, Vector2 Position, float Width, float Height, float Rotation = 0, short Transparency = 50, bool Store = false)
		{
			_Image MyImage = new() { Position = Position.ToPointF(), Width = Width, Height = Height, Transparency = Transparency, Rotation = Rotation, Image = Image };
			if (Store == true)
			{
				DrawImages.Add(MyImage);
			}

			// The default Transparency of 50 gives an alpha scale of 0.5.
			ColorMatrix TransparencyMatrix = new()
			{
				Matrix33 = 1f - (Transparency / 100f)
			};
			ImageAttributes imgAttr = new();
			imgAttr.SetColorMatrix(TransparencyMatrix);

			Vector3 P1 = Position.ToVector3();
			Vector3 P2 = new(Position.X + Width, Position.Y + Height, 0);
			Vector3 P3 = new(Position.X, Position.Y + Height, 0);
			Vector3 P4 = new(Position.X + Width, Position.Y, 0);

			if (Rotation != 0)
			{
				if (Position != Vector2.Zero)
				{
					P1 -= Position.ToVector3();
				}
				P1 = Matrix.RotationZ(Rotation * MathHelper.DegToRad) * P1;
				if (Position != Vector2.Zero)
				{
					P1 += Position.ToVector3();
				}
				if (Position != Vector2.Zero)
				{
					P2 -= Position.ToVector3();
				}
				P2 = Matrix.RotationZ(Rotation * MathHelper.DegToRad) * P2;
				if (Position != Vector2.Zero)
				{
					P2 += Position.ToVector3();
				}
				if (Position != Vector2.Zero)
				{
					P3 -= Position.ToVector3();
				}
				P3 = Matrix.RotationZ(Rotation * MathHelper.DegToRad) * P3;
				if (Position != Vector2.Zero)
				{
					P3 += Position.ToVector3();
				}
				if (Position != Vector2.Zero)
				{
					P4 -= Position.ToVector3();
				}
				P4 = Matrix.RotationZ(Rotation * MathHelper.DegToRad) * P4;
				if (Position != Vector2.Zero)
				{
					P4 += Position.ToVector3();
				}
			}

			P1 = _PointTransform(P1, Vector3.UnitZ);
			P2 = _PointTransform(P2, Vector3.UnitZ);
			P3 = _PointTransform(P3, Vector3.UnitZ);
			P4 = _PointTransform(P4, Vector3.UnitZ);

			// Graphics.DrawImage reads three points as the destination's upper-left, upper-right
			// and lower-left corners. Here these are the drawing's top-left, top-right and
			// bottom-left corners, so the image's top row runs along Y + Height.
			PointF[] Coords =
			{
				P3.ToPointF(),
				P2.ToPointF(),
				P1.ToPointF()
			};

			DrawImagePoints(ctlGraphics, Image, Coords, new Rectangle(0, 0, Image.Width, Image.Height),
				GraphicsUnit.Pixel, imgAttr);
		}

		/// <summary>
		/// Draws a Circle.
		/// </summary>
		/// <param name="Pen">Color to be used for the circle.</param>
		/// <param name="Center">Center point of the circle.</param>
		/// <param name="Radius">Radius of the circle.</param>
		/// <param name="Filled">Dras Filled polygon.</param>
		/// <param name="Store">Requests the store the color, line, position and lentgh in Graphic.</param>
		public void DrawCircle(Pen Pen, Vector2 Center, double Radius, bool Filled = false, bool Store = false)
		{
			// A zero radius is neither stored nor drawn.
			if (MathHelper.IsZero(Radius))
			{
				return;
			}
			_Circle MyCircle = new() { Center = Center.ToPointF(), Radius = (float)Radius, Pen = Pen, Filled = Filled };
			if (Store == true)
			{
				DrawCircles.Add(MyCircle);
			}

			// Thirty-six points at 10° steps, joined by a closed cardinal spline. The shape is
			// smooth, though not an exact circle.
			PointF[] PolygonPointF = new PointF[36];
			int i;
			for (i = 0; i < PolygonPointF.Length; i++)
			{
				PolygonPointF[i].X = (float)(Center.X + Radius * Math.Cos(10 * i * MathHelper.DegToRad));
				PolygonPointF[i].Y = (float)(Center.Y + Radius * Math.Sin(10 * i * MathHelper.DegToRad));
			}

			if (Filled is true)
			{
				SolidBrush s = new(Pen.Color);
				ctlGraphics.FillClosedCurve(s, PolygonPointF);
			}
			else
			{
				float P = Pen.Width;
				Pen.Width = P;

				DrawClosedCurve(ctlGraphics, Pen, PolygonPointF);
			}
		}

		/// <summary>
		/// Draws an Arc.
		/// </summary>
		/// <param name="Pen">Color to be used for the arc.</param>
		/// <param name="Center">Center point of the arc.</param>
		/// <param name="Radius">Radius of the arc.</param>
		/// <param name="StartAngle">Starting angle in degrees.</param>
		/// <param name="EndAngle">Ending angle in degrees.</param>
		/// <param name="Store">Requests the store the color, line, position and lentgh in Graphic.</param>
		public void DrawArc(Pen Pen, Vector2 Center, double Radius, double StartAngle, double EndAngle, bool Store = false)
		{
			if (MathHelper.IsZero(Radius))
			{
				return;
			}
			_Arc MyArc = new() { Center = Center.ToPointF(), Radius = (float)Radius, StartAngle = (float)StartAngle, EndAngle = (float)EndAngle, Pen = Pen };
			// The arc is stored before the angle checks, so a stored arc with equal nonzero angles
			// is kept but never drawn.
			if (Store == true)
			{
				DrawArcs.Add(MyArc);
			}

			double x_StartAngle = StartAngle;
			double x_EndAngle = EndAngle;

			// A 0 to 0 pair means a full circle.
			if ((x_StartAngle == 0) && (x_EndAngle == 0))
			{
				x_StartAngle = 0;
				x_EndAngle = 360;
			}
			if (x_StartAngle == x_EndAngle)
			{
				return;
			}
			// A sweep that crosses 0° is unwrapped. For example, 350 to 10 becomes 350 to 370, a
			// 20° sweep.
			if (x_EndAngle < x_StartAngle)
			{
				x_EndAngle += 360;
			}

			PointF[] PolygonPointF = new PointF[36];
			// There are 35 intervals for 36 points, so the last point lands exactly on the end
			// angle. For 0 to 90 the step is about 2.57°.
			double sweepAngle = (x_EndAngle - x_StartAngle) / (PolygonPointF.Length - 1);
			for (int i = 0; i < PolygonPointF.Length; i++)
			{
				double angle = (i * sweepAngle) + x_StartAngle;

				PolygonPointF[i].X = (float)(Center.X + (Radius * Math.Cos(angle * MathHelper.DegToRad)));
				PolygonPointF[i].Y = (float)(Center.Y + (Radius * Math.Sin(angle * MathHelper.DegToRad)));
			}

			float P = Pen.Width;
			Pen.Width = P;
			DrawCurve(ctlGraphics, Pen, PolygonPointF);
		}

		#endregion
		#region AddEntity

		/// <summary>
		/// Add a PDF underlay to the drawing.
		/// </summary>
		/// <param name="Filename">Name of the file to be attached.</param>
		/// <param name="Position">The position of the image inside the viewport.</param>
		/// <param name="Rotation">Underlay rotation angle in degrees.</param>
		/// <param name="Scale">The image scale (1.0,1.0,1.0 by default).</param>
		/// <param name="Transparency">The transparency of the underlay (0-100%, default 50)</param>
		/// <param name="ACIColor">Underlay color according to the AutoCAD color index (0 to 256).</param>
		/// <param name="Monochrome">Display underlay in monochrome.</param>
		/// <param name="LayerName">Name of the layer that the underlay belongs to, if empty the current layer will be used.</param>
		/// <param name="LineTypeName">Name of the line type, if empty the current line type will be used.</param>
		/// <returns>Underlay added to the drawing.</returns>
		public EntityObject AddPDFUnderlay(string Filename, Vector3 Position, double Rotation = 0, Vector3 Scale = default, short Transparency = 50, short ACIColor = 256, bool Monochrome = false, string LayerName = "", string LineTypeName = "")
		{
			// With no file name, or with no open document, the result is null and no error is
			// raised.
			if ((Filename == "") || (Filename == null))
			{
				return null;
			}
			EntityObject tmp = null;
			if (m_DXFdoc != null)
			{
				if ((LayerName == "") || (LayerName == null))
				{
					LayerName = m_DXFdoc.CurrentLayer;
				}
				if ((LineTypeName == "") || (LineTypeName == null))
				{
					LineTypeName = m_DXFdoc.CurrentLineTypeName;
				}
				// A layer or line type name that the drawing does not contain falls back to the
				// current one. It does not raise an error.
				if (m_DXFdoc.Layers[LayerName] == null)
				{
					LayerName = m_DXFdoc.CurrentLayer;
				}
				if (m_DXFdoc.Linetypes[LineTypeName] == null)
				{
					LineTypeName = m_DXFdoc.CurrentLineTypeName;
				}
				// An omitted Scale arrives as default(Vector3), which is zero, and is read as unit
				// scale.
				if (Scale == Vector3.Zero)
				{
					Scale = Vector3.Unit;
				}
				Underlay Underlay = new()
				{
					Fade = (byte)50,
					Contrast = (byte)100,
					Position = Position,
					Scale = Scale,
					Color = AciColor.FromCadIndex(ACIColor),
					Rotation = 0,
					Layer = m_DXFdoc.Layers[LayerName],
					Linetype = m_DXFdoc.Linetypes[LineTypeName]
				};
				Underlay.Definition = new UnderlayPdfDefinition(Filename);
				Underlay.Transparency.IsByLayer = false;
				Underlay.Fade = 0;
				// The clipping rectangle is sized from the control's pixel dimensions.
				Underlay.ClippingBoundary = new ClippingBoundary(0, 0, this.Width, this.Height);
				Underlay.Rotation = Rotation;
				Underlay.ClippingBoundary.Type = ClippingBoundaryType.Rectangular;
				Underlay.Transparency.Value = Transparency;

				Underlay.DisplayOptions = UnderlayDisplayFlags.ShowUnderlay;
				// This assignment combines Monochrome with ShowUnderlay rather than replacing it.
				if (Monochrome == true)
				{
					Underlay.DisplayOptions |= UnderlayDisplayFlags.Monochrome;
				}

				// The before-change event fires ahead of AddEntity, and OnDrawingChanged fires
				// after it, so listeners see the state before and after the change.
				if (Global.StopBeforeDrawingChangedEvent == false)
				{
					myDXF.OnBeforeDrawingChanged();
				}
				m_DXFdoc.AddEntity(Underlay);
				this.OnDrawingChanged();
				// The temporary PNG name includes the underlay handle, so each underlay writes its
				// own file in the temp folder. It shows page 1 at the PDF page's size.
				var filePath = Path.GetTempPath() + "tmppdfpng" + Underlay.Handle + ".png";
				int dpi = 1;
				Pdf2Image.Convert(Underlay.Definition.FileName, filePath, dpi);
				tmp = Underlay;
			}
			return tmp;
		}

		/// <summary>
		/// Add a view to the drawing.
		/// </summary>
		/// <param name="ViewName">View name.</param>
		/// <param name="LowerLeftCorner">Lower left corner coordinates viewpoint.</param>
		/// <param name="UpperRightCorner">Upper right corner coordinates viewpoint.</param>
		/// <returns>View added to the drawing.</returns>
		public View AddView(string ViewName, Vector2? LowerLeftCorner = null, Vector2? UpperRightCorner = null)
		{
			if (ViewName == null)
			{
				return null;
			}
			if (ViewName == "")
			{
				return null;
			}
			if (m_DXFdoc != null)
			{
				bool Exists = false;
				// Names are compared with ==, which is case-sensitive. A duplicate raises error
				// 201 and adds nothing.
				foreach (View View in m_DXFdoc.Views)
				{
					if (View.Name == ViewName)
					{
						Exists = true;
					}
				}
				if (Exists == false)
				{
					View View = new(ViewName);
					// Missing corners default to the area the control currently shows.
					if (!LowerLeftCorner.HasValue)
					{
						LowerLeftCorner = this.LowerLeftCorner;
					}
					if (!UpperRightCorner.HasValue)
					{
						UpperRightCorner = this.UpperRightCorner;
					}
					// For corners (0,0) and (10,4), the center is (5,2), the height 4 and the
					// width 10.
					View.Center = Vector2.MidPoint(LowerLeftCorner.Value, UpperRightCorner.Value).ToVector3();
					View.Height = UpperRightCorner.Value.Y - LowerLeftCorner.Value.Y;
					View.Width = UpperRightCorner.Value.X - LowerLeftCorner.Value.X;

					m_DXFdoc.Views.Add(View);
					return View;
				}
				else
				{
					this.OnError(new ErrorEventArgs(201, "View already exists."));
					return null;
				}
			}
			else
			{
				return null;
			}

		}

		/// <summary>
		/// Add a Viewport's to the drawing.
		/// </summary>
		/// <param name="ViewPortName">Viewport name.</param>
		/// <returns>Viewport added to the drawing.</returns>
		public VPort AddViewPort(string ViewPortName)
		{
			if (ViewPortName == null)
			{
				return null;
			}
			if (ViewPortName == "")
			{
				return null;
			}
			if (m_DXFdoc != null)
			{
				bool Exists = false;
				foreach (VPort View in m_DXFdoc.VPorts)
				{
					if (View.Name == ViewPortName)
					{
						Exists = true;
					}
				}
				if (Exists == false)
				{

					VPort NewVP = new(ViewPortName);

					// copy all settings from *Active
					NewVP = (VPort)m_DXFdoc.VPorts["*Active"].Clone();

					// clear the reserved flag
					NewVP.IsReserved = false;

					// set the name you entered
					NewVP.Name = ViewPortName;

					// add it to the drawing
					m_DXFdoc.VPorts.Add(NewVP);

					return NewVP;
				}
				else
				{
					// A duplicate name raises error 211 and returns null without changing the
					// drawing.
					this.OnError(new ErrorEventArgs(211, "Viewport already exists."));
					return null;
				}
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Add an Leaders.
		/// </summary>
		/// <param name="StartPoint">Start point.</param>
		/// <param name="SecondPoint">Second point.</param>
		/// <param name="EndPoint">End point.</param>
		/// <param name="Annotation">Text annotation.</param>
		/// <param name="DimensionStyleName">Name of the dimension style.</param>
		/// <param name="ACIColor">Leader color entity according to the AutoCAD color index (0 to 256).</param>
		/// <param name="LayerName">Name of the layer that the Leader belongs to, if empty the current layer will be used.</param>
		/// <param name="LineTypeName">Name of the line type, if empty the current line type will be used.</param>
		/// <returns>Leaders.</returns>
		public EntityObject AddLeader(Vector2 StartPoint, Vector2 SecondPoint, Vector2 EndPoint, string Annotation = "", string DimensionStyleName = "", short ACIColor = 256, string LayerName = "", string LineTypeName = "")
		{
			EntityObject tmpLead = null;
			if (m_DXFdoc != null)
			{
				if ((LayerName == "") || (LayerName == null))
				{
					LayerName = m_DXFdoc.CurrentLayer;
				}
				if ((LineTypeName == "") || (LineTypeName == null))
				{
					LineTypeName = m_DXFdoc.CurrentLineTypeName;
				}
				if (m_DXFdoc.Layers[LayerName] == null)
				{
					LayerName = m_DXFdoc.CurrentLayer;
				}
				if (m_DXFdoc.Linetypes[LineTypeName] == null)
				{
					LineTypeName = m_DXFdoc.CurrentLineTypeName;
				}
				// The leader runs through the three points in this order.
				List<Vector2> points = [StartPoint, SecondPoint, EndPoint];
				// An empty style name uses the drawing's current DimStyle variable.
				if ((DimensionStyleName == "") || (DimensionStyleName == null))
				{
					DimensionStyleName = m_DXFdoc.DrawingVariables.DimStyle;
				}

				Leader L = new(Annotation, points, m_DXFdoc.DimensionStyles[DimensionStyleName])
				{
					Elevation = m_DXFdoc.CurrentElevation,
					LinetypeScale = m_DXFdoc.CurrentLineTypeScale,
					Color = AciColor.FromCadIndex(ACIColor),
					Layer = m_DXFdoc.Layers[LayerName],
					Linetype = m_DXFdoc.Linetypes[LineTypeName]
				};

				if (Global.StopBeforeDrawingChangedEvent == false)
				{
					myDXF.OnBeforeDrawingChanged();
				}
				m_DXFdoc.AddEntity(L);
				this.OnDrawingChanged();
				tmpLead = L;
			}
			return tmpLead;
		}


		/// <summary>
		/// Add an angular dimension to the drawing.
		/// </summary>
		/// <param name="ReferenceLine1">Dimension reference 1</param>
		/// <param name="ReferenceLine2">Dimension reference 2</param>
		/// <param name="Offset">Distance the dimension line is offset from start points</param>
		/// <param name="DimensionStyleName">Name of the dimension style.</param>
		/// <param name="ACIColor">Dimension color entity according to the AutoCAD color index (0 to 256).</param>
		/// <param name="LayerName">Name of the layer that the dimension belongs to, if empty the current layer will be used.</param>
		/// <param name="LineTypeName">Name of the line type, if empty the current line type will be used.</param>
		/// <param name="AddToDrawing">Add to Drawing flag.</param>
		/// <returns>Angular2LineDimension.</returns>
		public EntityObject AddAngularDimension(Line ReferenceLine1, Line ReferenceLine2, double Offset, string DimensionStyleName = "", short ACIColor = 256, string LayerName = "", string LineTypeName = "", bool AddToDrawing = true)
		{
			EntityObject tmpAng = null;
			if (m_DXFdoc == null)
			{
				return tmpAng;
			}
			if ((LayerName == "") || (LayerName == null))
			{
				LayerName = m_DXFdoc.CurrentLayer;
			}
			if ((LineTypeName == "") || (LineTypeName == null))
			{
				LineTypeName = m_DXFdoc.CurrentLineTypeName;
			}
			if (m_DXFdoc.Layers[LayerName] == null)
			{
				LayerName = m_DXFdoc.CurrentLayer;
			}
			if (m_DXFdoc.Linetypes[LineTypeName] == null)
			{
				LineTypeName = m_DXFdoc.CurrentLineTypeName;
			}
			if (m_DXFdoc != null)
			{
				Angular2LineDimension Ang = new(ReferenceLine1, ReferenceLine2, Offset)
				{
					Elevation = ReferenceLine1.StartPoint.Z,
					LinetypeScale = m_DXFdoc.CurrentLineTypeScale,
					Color = AciColor.FromCadIndex(ACIColor),
					Layer = m_DXFdoc.Layers[LayerName],
					Linetype = m_DXFdoc.Linetypes[LineTypeName]
				};
				if ((DimensionStyleName == "") || (DimensionStyleName == null))
				{
					DimensionStyleName = m_DXFdoc.DrawingVariables.DimStyle;
				}
				Ang.Style = m_DXFdoc.DimensionStyles[DimensionStyleName];
				tmpAng = Ang;
				// Any D_TMP block left by an earlier call is removed before the dimension is added
				// or its block is built.
				myDXF.DXF.RemoveBlock(myDXF.DXF.Blocks["D_TMP"]);
				if (AddToDrawing == true)
				{
					if (Global.StopBeforeDrawingChangedEvent == false)
					{
						myDXF.OnBeforeDrawingChanged();
					}
					m_DXFdoc.AddEntity(Ang);
					this.OnDrawingChanged();
				}
				else
				{
					int MaxD = 0;
					int objMaxD = 0;
					foreach (Block item in m_DXFdoc.Blocks.Items)
					{
						if (item.Name.ToLower().StartsWith("*d"))
						{
							objMaxD = Convert.ToInt32(item.Name.ToLower().Replace("*d", ""));
							if (objMaxD > MaxD)
							{
								MaxD = objMaxD;
							}
						}
					}
					MaxD += 1;

					myDXF.DXF.RemoveBlock(myDXF.DXF.Blocks["D_TMP"]);
					// When AddToDrawing is false, the dimension is not added as an entity. Its
					// block (named D_TMP unless it already has one) is added to the drawing's
					// blocks, and the dimension is registered as a reference to it.
					Block BlockDimension = Ang.Block ?? Ang.BuildBlock("D_TMP");
					Ang.Block = m_DXFdoc.Blocks.Add(BlockDimension);
					m_DXFdoc.Blocks.References[BlockDimension.Name].Add(Ang);
				}

				tmpAng = Ang;
				this.OnDrawingChanged();
			}
			return tmpAng;
		}

		/// <summary>
		/// Add an angular dimension to the drawing.
		/// </summary>
		/// <param name="ReferenceLine1">Dimension reference 1</param>
		/// <param name="ReferenceLine2">Dimension reference 2</param>
		/// <param name="Position">The position locates the dimension line.</param>
		/// <param name="DimensionStyleName">Name of the dimension style.</param>
		/// <param name="ACIColor">Dimension color entity according to the AutoCAD color index (0 to 256).</param>
		/// <param name="LayerName">Name of the layer that the dimension belongs to, if empty the current layer will be used.</param>
		/// <param name="LineTypeName">Name of the line type, if empty the current line type will be used.</param>
		/// <param name="AddToDrawing">Add to Drawing flag.</param>
		public EntityObject AddAngularDimension(Line ReferenceLine1, Line ReferenceLine2, Vector3 Position, string DimensionStyleName = "", short ACIColor = 256, string LayerName = "", string LineTypeName = "", bool AddToDrawing = true)
		{
			EntityObject tmpAng = null;
			if (m_DXFdoc == null)
			{
				return tmpAng;
			}
			if ((LayerName == "") || (LayerName == null))
			{
				LayerName = m_DXFdoc.CurrentLayer;
			}
			if ((LineTypeName == "") || (LineTypeName == null))
			{
				LineTypeName = m_DXFdoc.CurrentLineTypeName;
			}
			if (m_DXFdoc.Layers[LayerName] == null)
			{
				LayerName = m_DXFdoc.CurrentLayer;
			}
			if (m_DXFdoc.Linetypes[LineTypeName] == null)
			{
				LineTypeName = m_DXFdoc.CurrentLineTypeName;
			}
			if (m_DXFdoc != null)
			{
				Vector2 Intersection = MathHelper.FindIntersection(ReferenceLine1.StartPoint.ToVector2(), ReferenceLine1.Direction.ToVector2(), ReferenceLine2.StartPoint.ToVector2(), ReferenceLine2.Direction.ToVector2());
				// The offset is the distance from the intersection of the two reference lines to
				// Position. An intersection at (0,0) and a position at (3,4) give an offset of 5.
				double Offset = Vector2.Distance(Intersection, Position.ToVector2());
				Angular2LineDimension Ang = new(ReferenceLine1, ReferenceLine2, Offset)
				{
					Elevation = ReferenceLine1.StartPoint.Z,
					Color = AciColor.FromCadIndex(ACIColor),
					Layer = m_DXFdoc.Layers[LayerName],
					Linetype = m_DXFdoc.Linetypes[LineTypeName]
				};
				if ((DimensionStyleName == "") || (DimensionStyleName == null))
				{
					DimensionStyleName = m_DXFdoc.DrawingVariables.DimStyle;
				}
				Ang.Style = m_DXFdoc.DimensionStyles[DimensionStyleName];
				tmpAng = Ang;
				myDXF.DXF.RemoveBlock(myDXF.DXF.Blocks["D_TMP"]);
				if (Global.StopBeforeDrawingChangedEvent == false)
				{
					myDXF.OnBeforeDrawingChanged();
				}
				if (AddToDrawing == true)
				{
					if (Global.StopBeforeDrawingChangedEvent == false)
					{
						myDXF.OnBeforeDrawingChanged();
					}
					m_DXFdoc.AddEntity(Ang);
					this.OnDrawingChanged();
				}
				else
				{
					int MaxD = 0;
					int objMaxD = 0;
					foreach (Block item in m_DXFdoc.Blocks.Items)
					{
						if (item.Name.ToLower().StartsWith("*d"))
						{
							objMaxD = Convert.ToInt32(item.Name.ToLower().Replace("*d", ""));
							if (objMaxD > MaxD)
							{
								MaxD = objMaxD;
							}
						}
					}
					MaxD += 1;

					myDXF.DXF.RemoveBlock(myDXF.DXF.Blocks["D_TMP"]);
					Block BlockDimension = Ang.Block ?? Ang.BuildBlock("D_TMP");
					Ang.Block = m_DXFdoc.Blocks.Add(BlockDimension);
					m_DXFdoc.Blocks.References[BlockDimension.Name].Add(Ang);
				}

				tmpAng = Ang;
			}
			return tmpAng;
		}

		#endregion
	}
}
