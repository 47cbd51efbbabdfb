/*
 * Turns a text string into a GDI+ outline path placed, aligned, scaled and rotated for drawing,
 * and draws an arc as a polyline with optional thickness. The Vector3 overload maps its points
 * through _PointTransform and finishes with an axis transform about the insertion point. The
 * PointF overload works on the coordinates it is given and skips both of those steps. Both
 * overloads read the control's isBlockEntity, BlockScale and ctlGraphics. DrawArc samples points
 * on the arc, reports each one to the drawing-extension helpers and draws through myPen on
 * ctlGraphics, honouring the highlight flags and m_Rendering.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using LorveLia.Entities;
using LorveLia.IO;
using LorveLia.Objects;
using LorveLia.Tables;

namespace LorveLia
{
	public partial class LorveLiaControl : UserControl
	{
		/// <summary>
		/// Builds the path in a fixed order: alignment flags, em size, anchor choice, %% prefix
		/// flags, a per-alignment (dx, dy) offset, a Y-flipping matrix with optional stretch, then
		/// rotation, then the axis transform. Each later step acts on the result of the earlier
		/// ones, so reordering them moves or mirrors the text.
		/// </summary>
		private GraphicsPath _TextPath(string testo, Vector3 posizione, TextStyle stile, TextAlignment allineamento, double altezzaTesto, double rotazioneTesto, Vector3 normal, Vector3 alignmentpoint, double fattoreLarghezza, bool TrasformPoint = true)
		{
			// Null, empty or whitespace-only text yields null rather than an empty path, so
			// callers must check for null.
			if (string.IsNullOrWhiteSpace(testo))
			{
				return null;
			}
			// Only the Aligned and Fit cases read fitDistance. A width factor of 0 leaves it
			// undivided; for example, distance 50 with factor 0.5 gives 100.
			double fitDistance = Vector3.Distance(posizione, alignmentpoint);
			if (fattoreLarghezza != 0.0)
			{
				fitDistance /= fattoreLarghezza;
			}
			string text = testo;
			FontFamily fontFamily = null;
			fontFamily = stile.fontFamily;
			int fontStyle = 0;
			if (IsUnicode(text))
			{
				fontStyle = 0;
			}
			// Horizontal alignment comes from the enum: centre and Middle cases centre the string,
			// right cases use Far, and every other value, including Aligned and Fit, uses Near.
			StringFormat stringFormat = StringFormat.GenericTypographic;
			switch (allineamento)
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
			GraphicsPath result = new GraphicsPath();
			float num3 = 1f;
			float num4 = 0f;
			if (isBlockEntity)
			{
				num4 *= (float)BlockScale.Y;
			}
			if (num3 == 0f)
			{
				num3 = 1f;
			}
			// Scales the requested height by 2 / r², where r is the family's line spacing over its
			// em height. For example, r = 1.15 gives a factor of about 1.51, so a height of 10
			// becomes about 15.1.
			double lineSpacing = (float)stile.fontFamily.GetLineSpacing(System.Drawing.FontStyle.Regular) / (float)stile.fontFamily.GetEmHeight(System.Drawing.FontStyle.Regular);
			if (lineSpacing > 0.0)
			{
				altezzaTesto *= 2.0 / (lineSpacing * lineSpacing);
			}
			double num5 = altezzaTesto / (double)num3;
			if (num4 == 0f)
			{
				num4 = 1f;
			}
			// At this point num3 and num4 are both 1, so emSize equals the adjusted height; zero
			// or negative heights fall back to an em size of 1.
			float emSize = (float)altezzaTesto * num3 / num4;
			if (emSize <= 0f)
			{
				emSize = 1f;
			}
			// Holds the position from before _PointTransform; it is transformed again later to
			// serve as the pivot of the axis transform.
			Vector3 insertionPoint = posizione;
			if (TrasformPoint)
			{
				posizione = _PointTransform(posizione, normal);
			}
			if (TrasformPoint)
			{
				alignmentpoint = _PointTransform(alignmentpoint, normal);
			}
			// Top alignments hang the text from the alignment point, while every other case starts
			// from the insertion position.
			PointF anchor = posizione.ToPointF();
			switch (allineamento)
			{
			case TextAlignment.TopLeft:
			case TextAlignment.TopRight:
			case TextAlignment.TopCenter:
				anchor = alignmentpoint.ToPointF();
				break;
			}
			text = _AcadChars(text);
			// Only a leading %%u or %%o switches a flag on (4 and 8, the values of
			// FontStyle.Underline and FontStyle.Strikeout), but Replace then removes every
			// occurrence. "%%u%%oAB" becomes "AB" with style 12, while "%%o%%uAB" becomes "%%uAB"
			// with style 8.
			if (text.StartsWith("%%u") || text.StartsWith("%%U"))
			{
				fontStyle += 4;
				text = text.Replace("%%u", "");
				text = text.Replace("%%U", "");
			}
			if (text.StartsWith("%%o") || text.StartsWith("%%O"))
			{
				fontStyle += 8;
				text = text.Replace("%%o", "");
				text = text.Replace("%%O", "");
			}
			GraphicsPath graphicsPath = new GraphicsPath();
			// Translate prepends, so a path point is shifted by (dx, dy) before this Y flip. With
			// dy = -2·anchor.Y - emSize, anchor.Y = 100 and emSize = 10, a point at y = 100 goes
			// to -110 and flips to 110. The text is mirrored about the anchor and lifted by
			// emSize.
			System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix(1f, 0f, 0f, -1f, 0f, 0f);
			float dx = 0f;
			float dy = 0f;
			float scaleX = 1f;
			float scaleY = 1f;
			// Block scale and width factor only stretch the path through the matrix below; emSize
			// itself is not changed by them.
			if (isBlockEntity)
			{
				scaleX = (float)BlockScale.X;
				scaleY = (float)BlockScale.Y;
			}
			scaleX *= (float)fattoreLarghezza;
			switch (allineamento)
			{
			default:
				dy = 0f - anchor.Y * 2f - emSize;
				break;
			case TextAlignment.MiddleLeft:
			case TextAlignment.MiddleRight:
				dy = 0f - anchor.Y * 2f - emSize / 1.5f;
				break;
			case TextAlignment.MiddleCenter:
				// The two points are compared after any transform. When they differ, dx and dy
				// also move the text by the gap between them, divided by the block scale on each
				// axis.
				if (posizione == alignmentpoint)
				{
					dy = 0f - anchor.Y * 2f - (float)((double)emSize / 1.5);
				}
				else
				{
					dy = 0f - (float)(anchor.Y * 2f - (anchor.Y - alignmentpoint.Y) / scaleY) - (float)((double)emSize / 1.5);
					dx = 0f - (float)(anchor.X - alignmentpoint.X) / scaleX;
				}
				break;
			case TextAlignment.Middle:
				if (posizione == alignmentpoint)
				{
					dy = 0f - anchor.Y * 2f - (float)((double)emSize / 1.5);
				}
				else
				{
					dy = 0f - (float)(anchor.Y * 2f - (anchor.Y - alignmentpoint.Y) / scaleY) - (float)((double)emSize / 1.5);
					dx = 0f - (float)(anchor.X - alignmentpoint.X) / scaleX;
				}
				break;
			case TextAlignment.TopLeft:
				dy = 0f - anchor.Y * 2f - (float)(altezzaTesto - num4 * num5);
				break;
			case TextAlignment.TopRight:
				dy = 0f - anchor.Y * 2f - (float)(altezzaTesto - num4 * num5);
				break;
			case TextAlignment.TopCenter:
				if (posizione == alignmentpoint)
				{
					dy = 0f - anchor.Y * 2f - (float)(altezzaTesto - num4 * num5);
				}
				else
				{
					dy = 0f - (float)(anchor.Y * 2f - (anchor.Y - alignmentpoint.Y)) - num4 / 1.5f;
					dx = 0f - (float)(anchor.X - alignmentpoint.X);
				}
				break;
			case TextAlignment.BaselineCenter:
				if (posizione == alignmentpoint)
				{
					dy = 0f - anchor.Y * 2f - emSize * 1.01f;
				}
				else
				{
					dy = 0f - (float)(anchor.Y * 2f - (anchor.Y - alignmentpoint.Y) / scaleY) - (float)emSize;
					dx = 0f - (float)(anchor.X - alignmentpoint.X) / scaleX;
				}
				break;
			case TextAlignment.BaselineRight:
				// BaselineRight takes its vertical offset from alignmentpoint.Y, although anchor
				// here is still the insertion position.
				dy = 0f - (float)(alignmentpoint.Y * 2.0) - emSize * 1.01f;
				break;
			case TextAlignment.BaselineLeft:
				dy = 0f - anchor.Y * 2f - emSize * 1.01f;
				break;
			case TextAlignment.BottomLeft:
				dy = 0f - anchor.Y * 2f - emSize - num4 / 1.5f;
				break;
			case TextAlignment.BottomRight:
				dy = 0f - anchor.Y * 2f - emSize - num4 / 1.5f;
				break;
			case TextAlignment.BottomCenter:
				if (posizione == alignmentpoint)
				{
					dy = 0f - anchor.Y * 2f - emSize - num4 / 1.5f;
				}
				else
				{
					dy = 0f - (float)(anchor.Y * 2f - (anchor.Y - alignmentpoint.Y) / scaleY) - emSize - num4 / 1.5f;
					dx = 0f - (float)(anchor.X - alignmentpoint.X) / scaleX;
				}
				break;
			case TextAlignment.Aligned:
			case TextAlignment.Fit:
			{
				dy = 0f - anchor.Y * 2f - emSize;
				// The width is measured on testo, the raw input before _AcadChars and prefix
				// removal, while the path is built from text.
				SizeF textSize = MeasureString(ctlGraphics, testo, new Font(fontFamily, emSize), emSize);
				// Stretches the text so its measured width, times 1.4, spans the distance between
				// the two points. fitDistance was divided by the width factor and scaleX was
				// multiplied by it, so the factor cancels. For example, distance 50, factor 1 and
				// measured width 35 give scaleX = 2.
				scaleX *= (float)(fitDistance * 1.4 / (double)textSize.Width);
				break;
			}
			}
			// Each call prepends, so a point is shifted by (dx, dy), then scaled about (anchor.X,
			// -anchor.Y), then flipped. That centre is the point the flip sends to the anchor, so
			// x = anchor.X stays put while widths stretch.
			if (scaleX != 1f || scaleY != 1f)
			{
				matrix.Translate(anchor.X, 0f - anchor.Y);
				matrix.Scale(scaleX, scaleY);
				matrix.Translate(0f - anchor.X, anchor.Y);
			}
			matrix.Translate(dx, dy);
			// The string is laid out at anchor in untransformed path space, and the whole matrix
			// is applied afterwards in a single Transform call.
			AddString(graphicsPath, text, fontFamily, fontStyle, emSize, anchor, stringFormat);
			graphicsPath.Transform(matrix);
			// Rotation is in degrees and is skipped for Aligned text. Middle turns about the
			// alignment point and all other cases about the anchor, applied after flip and
			// stretch.
			if (rotazioneTesto != 0.0 && allineamento != TextAlignment.Aligned)
			{
				System.Drawing.Drawing2D.Matrix rotation = new System.Drawing.Drawing2D.Matrix(1f, 0f, 0f, 1f, 0f, 0f);
				if (allineamento == TextAlignment.Middle)
				{
					rotation.RotateAt((float)rotazioneTesto, alignmentpoint.ToPointF());
				}
				else
				{
					rotation.RotateAt((float)rotazioneTesto, anchor);
				}
				graphicsPath.Transform(rotation);
			}
			// Runs only when the view transform or the normal is not the default. The 2×2 part of
			// trans times ArbitraryAxis(normal) goes in transposed (M21 in the m12 slot), and the
			// prepended translate shifts points by -pivot first. The linear map therefore acts
			// about the transformed insertion point.
			if (TrasformPoint && (trans != Matrix.Identity || normal != Vector3.UnitZ))
			{
				Vector3 pivot = insertionPoint;
				pivot = _PointTransform(pivot, normal);
				Matrix axisMatrix = trans * MathHelper.ArbitraryAxis(normal);
				System.Drawing.Drawing2D.Matrix axisTransform = new System.Drawing.Drawing2D.Matrix((float)axisMatrix.M11, (float)axisMatrix.M21, (float)axisMatrix.M12, (float)axisMatrix.M22, (float)pivot.X, (float)pivot.Y);
				axisTransform.Translate((float)(-pivot.X), (float)(-pivot.Y));
				graphicsPath.Transform(axisTransform);
			}
			return graphicsPath;
		}

		/// <summary>
		/// Same steps as the Vector3 overload, but the two points are used as given. Neither point
		/// goes through _PointTransform, and no axis transform follows the rotation.
		/// </summary>
		private GraphicsPath _TextPath(string testo, PointF posizione, TextStyle stile, TextAlignment allineamento, double altezzaTesto, double rotazioneTesto, Vector3 normal, PointF alignmentpoint, double fattoreLarghezza, bool TrasformPoint = true)
		{
			if (string.IsNullOrWhiteSpace(testo))
			{
				return null;
			}
			// Plain Euclidean distance between the two points; for example, (0,0) and (30,40) give
			// 50 before the width-factor division.
			double fitDistance = Math.Sqrt((posizione.X - alignmentpoint.X) * (posizione.X - alignmentpoint.X) + (posizione.Y - alignmentpoint.Y) * (posizione.Y - alignmentpoint.Y));
			if (fattoreLarghezza != 0.0)
			{
				fitDistance /= fattoreLarghezza;
			}
			string text = testo;
			FontFamily fontFamily = null;
			fontFamily = stile.fontFamily;
			int fontStyle = 0;
			if (IsUnicode(text))
			{
				fontStyle = 0;
			}
			StringFormat stringFormat = StringFormat.GenericTypographic;
			switch (allineamento)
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
			GraphicsPath result = new GraphicsPath();
			float num3 = 1f;
			float num4 = 0f;
			if (isBlockEntity)
			{
				num4 *= (float)BlockScale.Y;
			}
			if (num3 == 0f)
			{
				num3 = 1f;
			}
			double lineSpacing = (float)stile.fontFamily.GetLineSpacing(System.Drawing.FontStyle.Regular) / (float)stile.fontFamily.GetEmHeight(System.Drawing.FontStyle.Regular);
			if (lineSpacing > 0.0)
			{
				altezzaTesto *= 2.0 / (lineSpacing * lineSpacing);
			}
			double num5 = altezzaTesto / (double)num3;
			if (num4 == 0f)
			{
				num4 = 1f;
			}
			float emSize = (float)altezzaTesto * num3 / num4;
			if (emSize <= 0f)
			{
				emSize = 1f;
			}
			// Anchor follows the same rule as the other overload: the alignment point for top
			// alignments, otherwise the insertion position.
			PointF anchor = posizione;
			switch (allineamento)
			{
			case TextAlignment.TopLeft:
			case TextAlignment.TopRight:
			case TextAlignment.TopCenter:
				anchor = alignmentpoint;
				break;
			}
			text = _AcadChars(text);
			if (text.StartsWith("%%u") || text.StartsWith("%%U"))
			{
				fontStyle += 4;
				text = text.Replace("%%u", "");
				text = text.Replace("%%U", "");
			}
			if (text.StartsWith("%%o") || text.StartsWith("%%O"))
			{
				fontStyle += 8;
				text = text.Replace("%%o", "");
				text = text.Replace("%%O", "");
			}
			GraphicsPath graphicsPath = new GraphicsPath();
			System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix(1f, 0f, 0f, -1f, 0f, 0f);
			float dy = 0f;
			float dx = 0f;
			float scaleX = 1f;
			float scaleY = 1f;
			if (isBlockEntity)
			{
				scaleX = (float)BlockScale.X;
				scaleY = (float)BlockScale.Y;
			}
			scaleX *= (float)fattoreLarghezza;
			switch (allineamento)
			{
			default:
				dy = 0f - anchor.Y * 2f - emSize;
				break;
			case TextAlignment.MiddleLeft:
			case TextAlignment.MiddleRight:
				dy = 0f - anchor.Y * 2f - emSize / 1.5f;
				break;
			case TextAlignment.MiddleCenter:
				if (posizione == alignmentpoint)
				{
					dy = 0f - anchor.Y * 2f - (float)((double)emSize / 1.5);
				}
				else
				{
					dy = 0f - (anchor.Y * 2f - (anchor.Y - alignmentpoint.Y) / scaleY) - (float)((double)emSize / 1.5);
					dx = 0f - (anchor.X - alignmentpoint.X) / scaleX;
				}
				break;
			case TextAlignment.Middle:
				if (posizione == alignmentpoint)
				{
					dy = 0f - anchor.Y * 2f - (float)((double)emSize / 1.5);
				}
				else
				{
					dy = 0f - (anchor.Y * 2f - (anchor.Y - alignmentpoint.Y) / scaleY) - (float)((double)emSize / 1.5);
					dx = 0f - (anchor.X - alignmentpoint.X) / scaleX;
				}
				break;
			case TextAlignment.TopLeft:
				dy = 0f - anchor.Y * 2f - (float)(altezzaTesto - (double)num4 * num5);
				break;
			case TextAlignment.TopRight:
				dy = 0f - anchor.Y * 2f - (float)(altezzaTesto - (double)num4 * num5);
				break;
			case TextAlignment.TopCenter:
				if (posizione == alignmentpoint)
				{
					dy = 0f - anchor.Y * 2f - (float)(altezzaTesto - (double)num4 * num5);
				}
				else
				{
					dy = 0f - (anchor.Y * 2f - (anchor.Y - alignmentpoint.Y)) - num4 / 1.5f;
					dx = 0f - (anchor.X - alignmentpoint.X);
				}
				break;
			case TextAlignment.BaselineCenter:
				if (posizione == alignmentpoint)
				{
					dy = 0f - anchor.Y * 2f - emSize * 1.01f;
				}
				else
				{
					dy = 0f - (anchor.Y * 2f - (anchor.Y - alignmentpoint.Y) / scaleY) - (float)emSize;
					dx = 0f - (anchor.X - alignmentpoint.X) / scaleX;
				}
				break;
			case TextAlignment.BaselineRight:
				dy = 0f - (float)((double)alignmentpoint.Y * 2.0) - emSize * 1.01f;
				break;
			case TextAlignment.BaselineLeft:
				dy = 0f - anchor.Y * 2f - emSize * 1.01f;
				break;
			case TextAlignment.BottomLeft:
				dy = 0f - anchor.Y * 2f - emSize - num4 / 1.5f;
				break;
			case TextAlignment.BottomRight:
				dy = 0f - anchor.Y * 2f - emSize - num4 / 1.5f;
				break;
			case TextAlignment.BottomCenter:
				if (posizione == alignmentpoint)
				{
					dy = 0f - anchor.Y * 2f - emSize - num4 / 1.5f;
				}
				else
				{
					dy = 0f - (anchor.Y * 2f - (anchor.Y - alignmentpoint.Y) / scaleY) - emSize - num4 / 1.5f;
					dx = 0f - (anchor.X - alignmentpoint.X) / scaleX;
				}
				break;
			case TextAlignment.Aligned:
			case TextAlignment.Fit:
			{
				dy = 0f - anchor.Y * 2f - emSize;
				SizeF textSize = MeasureString(ctlGraphics, testo, new Font(fontFamily, emSize), emSize);
				scaleX *= (float)(fitDistance * 1.4 / (double)textSize.Width);
				break;
			}
			}
			if (scaleX != 1f || scaleY != 1f)
			{
				matrix.Translate(anchor.X, 0f - anchor.Y);
				matrix.Scale(scaleX, scaleY);
				matrix.Translate(0f - anchor.X, anchor.Y);
			}
			// This adds a second flip about (anchor.X, -anchor.Y), which cancels the outer one.
			// The net vertical move is dy + 2·anchor.Y: with the default dy and emSize 10, a point
			// at y = 100 ends at 90, upright and raised by emSize in screen space.
			matrix.Translate(anchor.X, 0f - anchor.Y);
			matrix.Scale(1f, -1f);
			matrix.Translate(0f - anchor.X, anchor.Y);
			matrix.Translate(dx, dy);
			AddString(graphicsPath, text, fontFamily, fontStyle, emSize, anchor, stringFormat);
			graphicsPath.Transform(matrix);
			if (rotazioneTesto != 0.0 && allineamento != TextAlignment.Aligned)
			{
				System.Drawing.Drawing2D.Matrix rotation = new System.Drawing.Drawing2D.Matrix(1f, 0f, 0f, 1f, 0f, 0f);
				if (allineamento == TextAlignment.Middle)
				{
					rotation.RotateAt((float)rotazioneTesto, alignmentpoint);
				}
				else
				{
					rotation.RotateAt((float)rotazioneTesto, anchor);
				}
				graphicsPath.Transform(rotation);
			}
			return graphicsPath;
		}

		/// <summary>
		/// The ASCII encoder counts one byte per character, while UTF-8 needs two to four for
		/// anything above 127. "abc" gives 3 and 3 (false), "é" gives 1 and 2 (true), and an empty
		/// string gives false.
		/// </summary>
		private static bool IsUnicode(string input)
		{
			int asciiByteCount = System.Text.Encoding.ASCII.GetByteCount(input);
			int utf8ByteCount = System.Text.Encoding.UTF8.GetByteCount(input);
			return asciiByteCount != utf8ByteCount;
		}

		/// <summary>
		/// Draws the arc through myPen as a curve through 3 to 36 sampled points. With thickness it
		/// also draws a second curve offset along the arc's local Z, plus side lines or shaded
		/// faces depending on m_Rendering.
		/// </summary>
		private void DrawArc(Arc arc)
		{
			// Radii that round to zero at six decimals draw nothing at all.
			if (Math.Round(arc.Radius, 6) == 0.0)
			{
				return;
			}
			double startAngle = arc.StartAngle;
			double endAngle = arc.EndAngle;
			// Both angles at zero draw one filled psize square at the point radius units along +X
			// from the centre, transformed with UnitZ rather than the arc's normal.
			if (startAngle == 0.0 && endAngle == 0.0)
			{
				Vector3 point = arc.Center + new Vector3(arc.Radius, 0.0, 0.0);
				_FindDrawingExtensionHeader(point);
				point = _PointTransform(point, Vector3.UnitZ);
				SolidBrush brush = new SolidBrush(myPen.Color);
				ctlGraphics.FillRectangle(brush, (float)point.X, (float)point.Y, psize, psize);
				_FindDrawingExtensionFromPoint(point, false);
				return;
			}
			if (startAngle == endAngle)
			{
				return;
			}
			// Angles wrap counter-clockwise: start 350 and end 10 become end 370, a 20° sweep.
			if (endAngle < startAngle)
			{
				endAngle += 360.0;
			}
			int pointCount = 36;
			// The count grows with the radius relative to the visible width, then is clamped to
			// 3..36. Radius 1 at width 100 gives 36; radius 0.05 gives 1.8, truncated to 1 and
			// raised to 3.
			double relativeRadius = arc.Radius / VisibleClipBoundsWidth * 360.0;
			pointCount = (int)(relativeRadius * 10.0);
			if (pointCount < 3)
			{
				pointCount = 3;
			}
			if (pointCount > 36)
			{
				pointCount = 36;
			}
			// Dividing by pointCount - 1 makes the first and last samples land exactly on the
			// start and end angles; for example, a 90° sweep with 10 points gives a step of 10°.
			double angleStep = (endAngle - startAngle) / (double)(pointCount - 1);
			PointF[] points = new PointF[pointCount];
			PointF[] extrudedPoints = new PointF[pointCount];
			Vector3[] vertices = new Vector3[pointCount];
			Vector3[] extrudedVertices = new Vector3[pointCount];
			for (int i = 0; i < points.Length; i++)
			{
				double angle = (double)i * angleStep + startAngle;
				// Points are computed in the arc's own plane, keeping the centre's Z, and only
				// then mapped through _PointTransform with the arc's normal.
				Vector3 arcPoint = new Vector3(arc.Center.X + arc.Radius * Math.Cos(angle * (Math.PI / 180.0)), arc.Center.Y + arc.Radius * Math.Sin(angle * (Math.PI / 180.0)), arc.Center.Z);
				_FindDrawingExtensionHeader(arcPoint);
				Vector3 point = _PointTransform(arcPoint, arc.Normal);
				points[i].X = (float)point.X;
				points[i].Y = (float)point.Y;
				vertices[i] = point;
				_FindDrawingExtensionFromPoint(point, true);
				// Highlight squares mark just the two end samples here; the centre square is added
				// after the loop.
				if ((OnHighLight || m_HighlightSquares) && (i == 0 || i == points.Length - 1))
				{
					_AddSmallSquare((float)point.X, (float)point.Y, false);
				}
				if (arc.Thickness != 0.0)
				{
					// The extruded point is offset along local Z before the transform, so it
					// follows the arc's normal like the base point.
					Vector3 extrudedArcPoint = arcPoint + new Vector3(0.0, 0.0, arc.Thickness);
					Vector3 extrudedPoint = _PointTransform(extrudedArcPoint, arc.Normal);
					extrudedPoints[i].X = (float)extrudedPoint.X;
					extrudedPoints[i].Y = (float)extrudedPoint.Y;
					extrudedVertices[i] = extrudedPoint;
					if (m_Rendering != RenderingType.Shaded)
					{
						// An exception from DrawLine is caught, and the loop goes on to the
						// remaining samples.
						try
						{
							ctlGraphics.DrawLine(myPen, points[i].X, points[i].Y, extrudedPoints[i].X, extrudedPoints[i].Y);
						}
						catch
						{
						}
					}
				}
			}
			DrawCurve(ctlGraphics, myPen, points);
			if (arc.Thickness != 0.0)
			{
				DrawCurve(ctlGraphics, myPen, extrudedPoints);
			}
			if (OnHighLight || m_HighlightSquares)
			{
				Vector3 center = _PointTransform(arc.Center, arc.Normal);
				_AddSmallSquare((float)center.X, (float)center.Y, true);
			}
			// Faces are drawn only for thick arcs when rendering is not Normal. Shaded mode
			// skipped the side lines above, so there the faces alone show the thickness.
			if (arc.Thickness == 0.0 || m_Rendering == RenderingType.Normal)
			{
				return;
			}
			// Each pair of neighbouring samples and their extruded copies forms one quad, giving
			// pointCount - 1 side faces.
			for (int j = 0; j < points.Length - 1; j++)
			{
				DrawRenderedPolygon(vertices[j], vertices[j + 1], extrudedVertices[j + 1], extrudedVertices[j]);
			}
		}
	}
}
