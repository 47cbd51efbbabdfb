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
		private GraphicsPath _TextPath(string testo, Vector3 posizione, TextStyle stile, TextAlignment allineamento, double altezzaTesto, double rotazioneTesto, Vector3 normal, Vector3 alignmentpoint, double fattoreLarghezza, bool TrasformPoint = true)
		{
			// Empty or whitespace text yields null, not an empty path, so callers must check for
			// null.
			if (string.IsNullOrWhiteSpace(testo))
			{
				return null;
			}
			// Only used by Aligned and Fit. A zero width factor leaves the distance undivided.
			double num = Vector3.Distance(posizione, alignmentpoint);
			if (fattoreLarghezza != 0.0)
			{
				num /= fattoreLarghezza;
			}
			string text = testo;
			FontFamily fontFamily = null;
			fontFamily = stile.fontFamily;
			int num2 = 0;
			if (IsUnicode(text))
			{
				num2 = 0;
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
			// Ratio of line spacing to em height for the style's font. Height is scaled by 2 /
			// ratio². For example, a ratio of 1.15 gives a factor of about 1.51, so height 10
			// becomes about 15.1. A zero ratio leaves the height unchanged.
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
			float num6 = (float)altezzaTesto * num3 / num4;
			// Keeps the em size positive for AddString and for the Font constructor, which rejects
			// sizes of zero or less.
			if (num6 <= 0f)
			{
				num6 = 1f;
			}
			// Keeps the untransformed insertion point for the normal transform at the end.
			Vector3 vector = posizione;
			if (TrasformPoint)
			{
				posizione = _PointTransform(posizione, normal);
			}
			if (TrasformPoint)
			{
				alignmentpoint = _PointTransform(alignmentpoint, normal);
			}
			PointF pointF = posizione.ToPointF();
			// The Top alignments anchor on the alignment point, the others on the insertion point.
			switch (allineamento)
			{
			case TextAlignment.TopLeft:
			case TextAlignment.TopRight:
			case TextAlignment.TopCenter:
				pointF = alignmentpoint.ToPointF();
				break;
			}
			text = _AcadChars(text);
			// Only a leading %%u counts, but every occurrence is removed. Since %%u is tested
			// before %%o, underline is applied only when it comes first. 4 and 8 are
			// FontStyle.Underline and FontStyle.Strikeout.
			if (text.StartsWith("%%u") || text.StartsWith("%%U"))
			{
				num2 += 4;
				text = text.Replace("%%u", "");
				text = text.Replace("%%U", "");
			}
			if (text.StartsWith("%%o") || text.StartsWith("%%O"))
			{
				num2 += 8;
				text = text.Replace("%%o", "");
				text = text.Replace("%%O", "");
			}
			GraphicsPath graphicsPath = new GraphicsPath();
			// Mirror in Y. GDI+ prepends later Translate/Scale calls, so they act on points before
			// this flip. The dy terms of about -2·Y then flip the text in place, not about the
			// origin. With the default dy = -2Y - h, a glyph row at Y+k lands at Y+h-k.
			System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix(1f, 0f, 0f, -1f, 0f, 0f);
			float dx = 0f;
			float dy = 0f;
			float num7 = 1f;
			float num8 = 1f;
			if (isBlockEntity)
			{
				num7 = (float)BlockScale.X;
				num8 = (float)BlockScale.Y;
			}
			num7 *= (float)fattoreLarghezza;
			switch (allineamento)
			{
			default:
				dy = 0f - pointF.Y * 2f - num6;
				break;
			case TextAlignment.MiddleLeft:
			case TextAlignment.MiddleRight:
				dy = 0f - pointF.Y * 2f - num6 / 1.5f;
				break;
			case TextAlignment.MiddleCenter:
				if (posizione == alignmentpoint)
				{
					dy = 0f - pointF.Y * 2f - (float)((double)num6 / 1.5);
				}
				else
				{
					dy = 0f - (float)(pointF.Y * 2f - (pointF.Y - alignmentpoint.Y) / num8) - (float)((double)num6 / 1.5);
					// The shift is applied before the scale, so it is divided by the X scale and
					// arrives at the true distance after scaling.
					dx = 0f - (float)(pointF.X - alignmentpoint.X) / num7;
				}
				break;
			case TextAlignment.Middle:
				if (posizione == alignmentpoint)
				{
					dy = 0f - pointF.Y * 2f - (float)((double)num6 / 1.5);
				}
				else
				{
					dy = 0f - (float)(pointF.Y * 2f - (pointF.Y - alignmentpoint.Y) / num8) - (float)((double)num6 / 1.5);
					dx = 0f - (float)(pointF.X - alignmentpoint.X) / num7;
				}
				break;
			case TextAlignment.TopLeft:
				dy = 0f - pointF.Y * 2f - (float)(altezzaTesto - num4 * num5);
				break;
			case TextAlignment.TopRight:
				dy = 0f - pointF.Y * 2f - (float)(altezzaTesto - num4 * num5);
				break;
			case TextAlignment.TopCenter:
				if (posizione == alignmentpoint)
				{
					dy = 0f - pointF.Y * 2f - (float)(altezzaTesto - num4 * num5);
				}
				else
				{
					dy = 0f - (float)(pointF.Y * 2f - (pointF.Y - alignmentpoint.Y)) - num4 / 1.5f;
					dx = 0f - (float)(pointF.X - alignmentpoint.X);
				}
				break;
			case TextAlignment.BaselineCenter:
				if (posizione == alignmentpoint)
				{
					dy = 0f - pointF.Y * 2f - num6 * 1.01f;
				}
				else
				{
					dy = 0f - (float)(pointF.Y * 2f - (pointF.Y - alignmentpoint.Y) / num8) - (float)num6;
					dx = 0f - (float)(pointF.X - alignmentpoint.X) / num7;
				}
				break;
			case TextAlignment.BaselineRight:
				// This alignment takes its Y from the alignment point, not from the anchor.
				dy = 0f - (float)(alignmentpoint.Y * 2.0) - num6 * 1.01f;
				break;
			case TextAlignment.BaselineLeft:
				dy = 0f - pointF.Y * 2f - num6 * 1.01f;
				break;
			case TextAlignment.BottomLeft:
				dy = 0f - pointF.Y * 2f - num6 - num4 / 1.5f;
				break;
			case TextAlignment.BottomRight:
				dy = 0f - pointF.Y * 2f - num6 - num4 / 1.5f;
				break;
			case TextAlignment.BottomCenter:
				if (posizione == alignmentpoint)
				{
					dy = 0f - pointF.Y * 2f - num6 - num4 / 1.5f;
				}
				else
				{
					dy = 0f - (float)(pointF.Y * 2f - (pointF.Y - alignmentpoint.Y) / num8) - num6 - num4 / 1.5f;
					dx = 0f - (float)(pointF.X - alignmentpoint.X) / num7;
				}
				break;
			case TextAlignment.Aligned:
			case TextAlignment.Fit:
			{
				dy = 0f - pointF.Y * 2f - num6;
				SizeF sizeF = MeasureString(ctlGraphics, testo, new Font(fontFamily, num6), num6);
				// Stretches the text so its measured width, times 1.4, spans the distance between
				// the two points. num was divided by the width factor and num7 was multiplied by
				// it, so the factor cancels. For example, distance 50, factor 1 and measured width
				// 35 give num7 = 2.
				num7 *= (float)(num * 1.4 / (double)sizeF.Width);
				break;
			}
			}
			if (num7 != 1f || num8 != 1f)
			{
				// Scales about the anchor as it sits before the mirror (X, -Y), so width factor
				// and block scale stretch the text without moving the anchor.
				matrix.Translate(pointF.X, 0f - pointF.Y);
				matrix.Scale(num7, num8);
				matrix.Translate(0f - pointF.X, pointF.Y);
			}
			matrix.Translate(dx, dy);
			AddString(graphicsPath, text, fontFamily, num2, num6, pointF, stringFormat);
			graphicsPath.Transform(matrix);
			// Aligned text is never rotated. Middle turns about the alignment point, the rest
			// about the anchor. RotateAt takes degrees and acts after the mirror.
			if (rotazioneTesto != 0.0 && allineamento != TextAlignment.Aligned)
			{
				System.Drawing.Drawing2D.Matrix matrix2 = new System.Drawing.Drawing2D.Matrix(1f, 0f, 0f, 1f, 0f, 0f);
				if (allineamento == TextAlignment.Middle)
				{
					matrix2.RotateAt((float)rotazioneTesto, alignmentpoint.ToPointF());
				}
				else
				{
					matrix2.RotateAt((float)rotazioneTesto, pointF);
				}
				graphicsPath.Transform(matrix2);
			}
			// Applied only when a view transform or a non-Z normal is present. The 2x2 part of
			// trans·ArbitraryAxis is passed as M11, M21, M12, M22 to suit GDI+'s row-vector
			// convention. The constructor offset and the prepended Translate(-v) give p' = M(p -
			// v) + v, so the text turns about its transformed insertion point.
			if (TrasformPoint && (trans != Matrix.Identity || normal != Vector3.UnitZ))
			{
				Vector3 vector2 = vector;
				vector2 = _PointTransform(vector2, normal);
				Matrix matrix3 = trans * MathHelper.ArbitraryAxis(normal);
				System.Drawing.Drawing2D.Matrix matrix4 = new System.Drawing.Drawing2D.Matrix((float)matrix3.M11, (float)matrix3.M21, (float)matrix3.M12, (float)matrix3.M22, (float)vector2.X, (float)vector2.Y);
				matrix4.Translate((float)(-vector2.X), (float)(-vector2.Y));
				graphicsPath.Transform(matrix4);
			}
			return graphicsPath;
		}

		/// <summary>
		/// Overload for points already in screen space. No _PointTransform and no normal or view
		/// transform is applied.
		/// </summary>
		private GraphicsPath _TextPath(string testo, PointF posizione, TextStyle stile, TextAlignment allineamento, double altezzaTesto, double rotazioneTesto, Vector3 normal, PointF alignmentpoint, double fattoreLarghezza, bool TrasformPoint = true)
		{
			if (string.IsNullOrWhiteSpace(testo))
			{
				return null;
			}
			double num = Math.Sqrt((posizione.X - alignmentpoint.X) * (posizione.X - alignmentpoint.X) + (posizione.Y - alignmentpoint.Y) * (posizione.Y - alignmentpoint.Y));
			if (fattoreLarghezza != 0.0)
			{
				num /= fattoreLarghezza;
			}
			string text = testo;
			FontFamily fontFamily = null;
			fontFamily = stile.fontFamily;
			int num2 = 0;
			if (IsUnicode(text))
			{
				num2 = 0;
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
			float num6 = (float)altezzaTesto * num3 / num4;
			if (num6 <= 0f)
			{
				num6 = 1f;
			}
			PointF empty = posizione;
			switch (allineamento)
			{
			case TextAlignment.TopLeft:
			case TextAlignment.TopRight:
			case TextAlignment.TopCenter:
				empty = alignmentpoint;
				break;
			}
			text = _AcadChars(text);
			if (text.StartsWith("%%u") || text.StartsWith("%%U"))
			{
				num2 += 4;
				text = text.Replace("%%u", "");
				text = text.Replace("%%U", "");
			}
			if (text.StartsWith("%%o") || text.StartsWith("%%O"))
			{
				num2 += 8;
				text = text.Replace("%%o", "");
				text = text.Replace("%%O", "");
			}
			GraphicsPath graphicsPath = new GraphicsPath();
			System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix(1f, 0f, 0f, -1f, 0f, 0f);
			float num7 = 0f;
			float num8 = 0f;
			float num9 = 1f;
			float num10 = 1f;
			if (isBlockEntity)
			{
				num9 = (float)BlockScale.X;
				num10 = (float)BlockScale.Y;
			}
			num9 *= (float)fattoreLarghezza;
			switch (allineamento)
			{
			default:
				num7 = 0f - empty.Y * 2f - num6;
				break;
			case TextAlignment.MiddleLeft:
			case TextAlignment.MiddleRight:
				num7 = 0f - empty.Y * 2f - num6 / 1.5f;
				break;
			case TextAlignment.MiddleCenter:
				if (posizione == alignmentpoint)
				{
					num7 = 0f - empty.Y * 2f - (float)((double)num6 / 1.5);
				}
				else
				{
					num7 = 0f - (empty.Y * 2f - (empty.Y - alignmentpoint.Y) / num10) - (float)((double)num6 / 1.5);
					num8 = 0f - (empty.X - alignmentpoint.X) / num9;
				}
				break;
			case TextAlignment.Middle:
				if (posizione == alignmentpoint)
				{
					num7 = 0f - empty.Y * 2f - (float)((double)num6 / 1.5);
				}
				else
				{
					num7 = 0f - (empty.Y * 2f - (empty.Y - alignmentpoint.Y) / num10) - (float)((double)num6 / 1.5);
					num8 = 0f - (empty.X - alignmentpoint.X) / num9;
				}
				break;
			case TextAlignment.TopLeft:
				num7 = 0f - empty.Y * 2f - (float)(altezzaTesto - (double)num4 * num5);
				break;
			case TextAlignment.TopRight:
				num7 = 0f - empty.Y * 2f - (float)(altezzaTesto - (double)num4 * num5);
				break;
			case TextAlignment.TopCenter:
				if (posizione == alignmentpoint)
				{
					num7 = 0f - empty.Y * 2f - (float)(altezzaTesto - (double)num4 * num5);
				}
				else
				{
					num7 = 0f - (empty.Y * 2f - (empty.Y - alignmentpoint.Y)) - num4 / 1.5f;
					num8 = 0f - (empty.X - alignmentpoint.X);
				}
				break;
			case TextAlignment.BaselineCenter:
				if (posizione == alignmentpoint)
				{
					num7 = 0f - empty.Y * 2f - num6 * 1.01f;
				}
				else
				{
					num7 = 0f - (empty.Y * 2f - (empty.Y - alignmentpoint.Y) / num10) - (float)num6;
					num8 = 0f - (empty.X - alignmentpoint.X) / num9;
				}
				break;
			case TextAlignment.BaselineRight:
				num7 = 0f - (float)((double)alignmentpoint.Y * 2.0) - num6 * 1.01f;
				break;
			case TextAlignment.BaselineLeft:
				num7 = 0f - empty.Y * 2f - num6 * 1.01f;
				break;
			case TextAlignment.BottomLeft:
				num7 = 0f - empty.Y * 2f - num6 - num4 / 1.5f;
				break;
			case TextAlignment.BottomRight:
				num7 = 0f - empty.Y * 2f - num6 - num4 / 1.5f;
				break;
			case TextAlignment.BottomCenter:
				if (posizione == alignmentpoint)
				{
					num7 = 0f - empty.Y * 2f - num6 - num4 / 1.5f;
				}
				else
				{
					num7 = 0f - (empty.Y * 2f - (empty.Y - alignmentpoint.Y) / num10) - num6 - num4 / 1.5f;
					num8 = 0f - (empty.X - alignmentpoint.X) / num9;
				}
				break;
			case TextAlignment.Aligned:
			case TextAlignment.Fit:
			{
				num7 = 0f - empty.Y * 2f - num6;
				SizeF sizeF = MeasureString(ctlGraphics, testo, new Font(fontFamily, num6), num6);
				num9 *= (float)(num * 1.4 / (double)sizeF.Width);
				break;
			}
			}
			if (num9 != 1f || num10 != 1f)
			{
				matrix.Translate(empty.X, 0f - empty.Y);
				matrix.Scale(num9, num10);
				matrix.Translate(0f - empty.X, empty.Y);
			}
			// Together with the flip set at construction, this second Y mirror about the anchor
			// leaves glyphs in GDI+ orientation. For the default alignment the net move is up by
			// the font size.
			matrix.Translate(empty.X, 0f - empty.Y);
			matrix.Scale(1f, -1f);
			matrix.Translate(0f - empty.X, empty.Y);
			matrix.Translate(num8, num7);
			AddString(graphicsPath, text, fontFamily, num2, num6, empty, stringFormat);
			graphicsPath.Transform(matrix);
			if (rotazioneTesto != 0.0 && allineamento != TextAlignment.Aligned)
			{
				System.Drawing.Drawing2D.Matrix matrix2 = new System.Drawing.Drawing2D.Matrix(1f, 0f, 0f, 1f, 0f, 0f);
				if (allineamento == TextAlignment.Middle)
				{
					matrix2.RotateAt((float)rotazioneTesto, alignmentpoint);
				}
				else
				{
					matrix2.RotateAt((float)rotazioneTesto, empty);
				}
				graphicsPath.Transform(matrix2);
			}
			return graphicsPath;
		}

		/// <summary>
		/// True when some character needs more than one UTF-8 byte. For example, "é" counts 1 ASCII
		/// byte but 2 UTF-8 bytes. A null input throws.
		/// </summary>
		private static bool IsUnicode(string input)
		{
			int byteCount = System.Text.Encoding.ASCII.GetByteCount(input);
			int byteCount2 = System.Text.Encoding.UTF8.GetByteCount(input);
			return byteCount != byteCount2;
		}

		private void DrawArc(Arc arc)
		{
			// Radii that round to zero at six decimals draw nothing.
			if (Math.Round(arc.Radius, 6) == 0.0)
			{
				return;
			}
			double startAngle = arc.StartAngle;
			double num = arc.EndAngle;
			// Start and end both zero is drawn as a single point-sized square at angle 0,
			// transformed with UnitZ rather than the arc normal.
			if (startAngle == 0.0 && num == 0.0)
			{
				Vector3 vector = arc.Center + new Vector3(arc.Radius, 0.0, 0.0);
				_FindDrawingExtensionHeader(vector);
				vector = _PointTransform(vector, Vector3.UnitZ);
				SolidBrush brush = new SolidBrush(myPen.Color);
				ctlGraphics.FillRectangle(brush, (float)vector.X, (float)vector.Y, psize, psize);
				_FindDrawingExtensionFromPoint(vector, false);
				return;
			}
			// Any other equal pair of angles draws nothing.
			if (startAngle == num)
			{
				return;
			}
			// Handles sweeps across 0°. For example, 350→10 becomes 350→370, a 20° sweep.
			if (num < startAngle)
			{
				num += 360.0;
			}
			int num2 = 36;
			// Point count grows with the radius relative to the visible width and is clamped to
			// 3..36. For example, radius 1 on width 100 gives 36 points, and radius 0.05 gives 3.
			double num3 = arc.Radius / VisibleClipBoundsWidth * 360.0;
			num2 = (int)(num3 * 10.0);
			if (num2 < 3)
			{
				num2 = 3;
			}
			if (num2 > 36)
			{
				num2 = 36;
			}
			// Dividing by count-1 makes the first and last points land exactly on the start and
			// end angles.
			double num4 = (num - startAngle) / (double)(num2 - 1);
			PointF[] array = new PointF[num2];
			PointF[] array2 = new PointF[num2];
			Vector3[] array3 = new Vector3[num2];
			Vector3[] array4 = new Vector3[num2];
			for (int i = 0; i < array.Length; i++)
			{
				double num5 = (double)i * num4 + startAngle;
				Vector3 vector2 = new Vector3(arc.Center.X + arc.Radius * Math.Cos(num5 * (Math.PI / 180.0)), arc.Center.Y + arc.Radius * Math.Sin(num5 * (Math.PI / 180.0)), arc.Center.Z);
				_FindDrawingExtensionHeader(vector2);
				Vector3 vector3 = _PointTransform(vector2, arc.Normal);
				array[i].X = (float)vector3.X;
				array[i].Y = (float)vector3.Y;
				array3[i] = vector3;
				_FindDrawingExtensionFromPoint(vector3, true);
				if ((OnHighLight || m_HighlightSquares) && (i == 0 || i == array.Length - 1))
				{
					_AddSmallSquare((float)vector3.X, (float)vector3.Y, false);
				}
				if (arc.Thickness != 0.0)
				{
					// Thickness extrudes along Z before the transform, so it follows the arc
					// normal.
					Vector3 vector4 = vector2 + new Vector3(0.0, 0.0, arc.Thickness);
					Vector3 vector5 = _PointTransform(vector4, arc.Normal);
					array2[i].X = (float)vector5.X;
					array2[i].Y = (float)vector5.Y;
					array4[i] = vector5;
					if (m_Rendering != RenderingType.Shaded)
					{
						try
						{
							ctlGraphics.DrawLine(myPen, array[i].X, array[i].Y, array2[i].X, array2[i].Y);
						}
						catch
						{
						}
					}
				}
			}
			// DrawCurve draws a cardinal spline through the sampled points.
			DrawCurve(ctlGraphics, myPen, array);
			if (arc.Thickness != 0.0)
			{
				DrawCurve(ctlGraphics, myPen, array2);
			}
			if (OnHighLight || m_HighlightSquares)
			{
				Vector3 vector6 = _PointTransform(arc.Center, arc.Normal);
				_AddSmallSquare((float)vector6.X, (float)vector6.Y, true);
			}
			// Faces are filled only for thick arcs in a non-Normal rendering mode, one quad per
			// pair of adjacent samples.
			if (arc.Thickness == 0.0 || m_Rendering == RenderingType.Normal)
			{
				return;
			}
			for (int j = 0; j < array.Length - 1; j++)
			{
				DrawRenderedPolygon(array3[j], array3[j + 1], array4[j + 1], array4[j]);
			}
		}
	}
}
