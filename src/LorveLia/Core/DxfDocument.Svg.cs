using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using LorveLia.Entities;
using LorveLia.IO;
using LorveLia.Units;
using Color = System.Drawing.Color;

namespace LorveLia
{
    public sealed partial class DxfDocument
    {
        /// <summary>
        /// The visible model space as an SVG document: the viewBox covers the drawing extents (Y pointing up as in the
        /// drawing), one element per primitive of each entity (blocks and dimensions through their entities), stroke colour
        /// from the entity colour (ByLayer through its layer), width and height in the units asked for.
        /// </summary>
        public string ToSVG(SVGUnits units)
        {
            // This first pass only measures the extents. Its primitives are cleared below and
            // drawn again.
            List<Prim> prims = new List<Prim>();
            DrawingPrimitives builder = new DrawingPrimitives(prims);
            List<EntityObject> list = new List<EntityObject>(Entities);
            LorveLia.Blocks.Block model = Blocks?[LorveLia.Blocks.Block.ModelSpaceName];
            // Model-space block entities that are not already in Entities are appended, so an
            // entity held in both places is drawn once.
            if (model != null) foreach (EntityObject e in model.Entities) if (!list.Contains(e)) list.Add(e);
            foreach (EntityObject e in list) builder.Add(e, Xform.Identity, Color.Black, null, 0);

            BoundingBox box = new BoundingBox();
            foreach (Prim p in prims) box.Add(p);
            // An empty drawing gets a 1 x 1 box at the origin, so the viewBox never has zero size.
            if (box.IsEmpty) { box.Add(Vector3.Zero); box.Add(new Vector3(1, 1, 0)); }
            double w = box.MaxX - box.MinX, h = box.MaxY - box.MinY;
            double size = Math.Max(w, h);
            // Size is zero when every primitive lies on one point. Using 1 keeps the pad and
            // stroke width above zero.
            if (size <= 0) size = 1.0;
            // The pad is 1% of the larger side on each edge. For 200 x 100 extents, pad = 2 and
            // the viewBox is 204 x 104.
            double pad = size * 0.01;
            double minX = box.MinX - pad, maxY = box.MaxY + pad;
            w += 2 * pad;
            h += 2 * pad;
            // rays and xlines again, now reaching across the extents
            prims.Clear();
            // This is the diagonal of the padded box, about 229 for 204 x 104. A ray this long
            // from any point inside the box crosses the whole view.
            builder.InfiniteLength = Math.Sqrt(w * w + h * h);
            foreach (EntityObject e in list) builder.Add(e, Xform.Identity, Color.Black, null, 0);
            // The stroke is 1/1000 of the larger extent and is in drawing units, because it sits
            // inside the viewBox.
            double stroke = size / 1000.0;

            // Only width and height are scaled to the asked units. The viewBox stays in drawing
            // units, and the viewer scales the content to fit.
            double factor = SvgFactor(DrawingVariables.InsUnits, units);
            // Any other unit writes a bare number, which SVG reads as CSS pixels. This matches the
            // 96-per-inch default in SvgFactor.
            string suffix = units == SVGUnits.Millimeter ? "mm" : units == SVGUnits.Centimeter ? "cm" : units == SVGUnits.Inch ? "in" : units == SVGUnits.Point ? "pt" : string.Empty;

            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"no\"?>\n");
            sb.Append("<svg xmlns=\"http://www.w3.org/2000/svg\" version=\"1.1\"");
            sb.Append(" width=\"").Append(N(w * factor)).Append(suffix).Append('"');
            sb.Append(" height=\"").Append(N(h * factor)).Append(suffix).Append('"');
            // Every y is written negated, so the viewBox starts at -maxY: the highest drawing
            // point becomes the top edge.
            sb.Append(" viewBox=\"").Append(N(minX)).Append(' ').Append(N(-maxY)).Append(' ').Append(N(w)).Append(' ').Append(N(h)).Append("\">\n");
            if (!string.IsNullOrEmpty(Name)) sb.Append("<title>").Append(Escape(Name)).Append("</title>\n");
            // Fill is none for the whole group. Only points, text and filled primitives set their
            // own fill.
            sb.Append("<g fill=\"none\" stroke-width=\"").Append(N(stroke)).Append("\" stroke-linecap=\"round\" stroke-linejoin=\"round\">\n");
            foreach (Prim p in prims) SvgElement(sb, p, stroke);
            sb.Append("</g>\n</svg>\n");
            return sb.ToString();
        }

        /// <summary>Size of one drawing unit in the SVG units (1 when the drawing is unitless).</summary>
        private static double SvgFactor(DrawingUnits drawing, SVGUnits units)
        {
            // For a unitless drawing, one drawing unit is one SVG unit whatever units were asked
            // for.
            if (drawing == DrawingUnits.Unitless) return 1.0;
            switch (units)
            {
                case SVGUnits.Millimeter: return UnitHelper.ConversionFactor(drawing, DrawingUnits.Millimeters);
                case SVGUnits.Centimeter: return UnitHelper.ConversionFactor(drawing, DrawingUnits.Centimeters);
                case SVGUnits.Inch: return UnitHelper.ConversionFactor(drawing, DrawingUnits.Inches);
                // There are 72 points per inch.
                case SVGUnits.Point: return UnitHelper.ConversionFactor(drawing, DrawingUnits.Inches) * 72.0;
                // There are 96 CSS pixels per inch.
                default: return UnitHelper.ConversionFactor(drawing, DrawingUnits.Inches) * 96.0;
            }
        }

        private static string N(double v)
        {
            // NaN or infinity would make an invalid attribute, so either is written as 0.
            if (double.IsNaN(v) || double.IsInfinity(v)) v = 0.0;
            // This also turns -0, from negating a zero y, into plain 0.
            if (Math.Abs(v) < 1e-12) v = 0.0;
            // The invariant culture keeps a dot as the decimal separator. The value has up to 10
            // significant digits and may use an exponent such as 1E-05, which SVG accepts.
            return v.ToString("G10", CultureInfo.InvariantCulture);
        }

        /// <summary>x and -y: SVG's Y axis points down.</summary>
        private static string P(Vector3 p) => N(p.X) + "," + N(-p.Y);

        private static string Hex(Color c)
        {
            // white (colour 7) is drawn black on the white page
            if (c.R > 250 && c.G > 250 && c.B > 250) c = Color.Black;
            // Alpha is not written.
            return "#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");
        }

        private static string Escape(string s)
        {
            StringBuilder r = new StringBuilder(s.Length);
            foreach (char ch in s)
            {
                switch (ch)
                {
                    case '&': r.Append("&amp;"); break;
                    case '<': r.Append("&lt;"); break;
                    case '>': r.Append("&gt;"); break;
                    case '"': r.Append("&quot;"); break;
                    // Apostrophes pass unescaped because every attribute uses double quotes.
                    // Control characters other than tab, including CR and LF, are dropped.
                    default: if (ch >= ' ' || ch == '\t') r.Append(ch); break;
                }
            }
            return r.ToString();
        }

        private static void SvgElement(StringBuilder sb, Prim p, double stroke)
        {
            string color = Hex(p.Color);
            switch (p.Kind)
            {
                case PrimKind.Point:
                    sb.Append("<circle cx=\"").Append(N(p.Position.X)).Append("\" cy=\"").Append(N(-p.Position.Y))
                      .Append("\" r=\"").Append(N(stroke * 1.5)).Append("\" fill=\"").Append(color).Append("\" stroke=\"none\"/>\n");
                    break;
                case PrimKind.Poly:
                    // An empty point list writes nothing.
                    if (p.Points.Count == 0) break;
                    sb.Append(p.Closed ? "<polygon points=\"" : "<polyline points=\"");
                    for (int i = 0; i < p.Points.Count; i++) { if (i > 0) sb.Append(' '); sb.Append(P(p.Points[i])); }
                    sb.Append("\" stroke=\"").Append(color).Append('"');
                    if (p.Filled) sb.Append(" fill=\"").Append(color).Append('"');
                    sb.Append("/>\n");
                    break;
                case PrimKind.Path:
                    sb.Append("<path d=\"");
                    foreach (List<Vector3> loop in p.Loops)
                    {
                        // Each loop becomes its own closed subpath.
                        for (int i = 0; i < loop.Count; i++) sb.Append(i == 0 ? "M" : " L").Append(P(loop[i]));
                        sb.Append(" Z ");
                    }
                    sb.Append("\" stroke=\"").Append(color).Append('"');
                    // Even-odd filling makes inner loops cut holes.
                    if (p.Filled) sb.Append(" fill=\"").Append(color).Append("\" fill-rule=\"evenodd\"");
                    sb.Append("/>\n");
                    break;
                case PrimKind.Conic: SvgConic(sb, p, color); break;
                case PrimKind.Text: SvgText(sb, p, color); break;
            }
        }

        /// <summary>Circle, ellipse or elliptical arc when the projected axes are perpendicular, otherwise a polyline.</summary>
        private static void SvgConic(StringBuilder sb, Prim p, string color)
        {
            double ux = p.U.X, uy = p.U.Y, vx = p.V.X, vy = p.V.Y;
            double lu = Math.Sqrt(ux * ux + uy * uy), lv = Math.Sqrt(vx * vx + vy * vy);
            // Only the X and Y parts of the axes count, with a relative tolerance of 1e-9. An axis
            // of zero length forces the polyline.
            bool orthogonal = lu > 1e-12 && lv > 1e-12 && Math.Abs(ux * vx + uy * vy) <= 1e-9 * lu * lv;
            if (!orthogonal)
            {
                Prim poly = new Prim { Kind = PrimKind.Poly, Points = DrawingPrimitives.ConicPoints(p, 72), Closed = p.Full, Color = p.Color };
                // The stroke argument is only read for points, so 0 is enough here.
                SvgElement(sb, poly, 0);
                return;
            }
            // rotation of the U axis on the page (Y down)
            double rot = -Math.Atan2(uy, ux) * 180.0 / Math.PI;
            // The radii are treated as equal within a relative 1e-9.
            bool circle = Math.Abs(lu - lv) <= 1e-9 * Math.Max(lu, lv);
            if (p.Full)
            {
                if (circle)
                    sb.Append("<circle cx=\"").Append(N(p.Center.X)).Append("\" cy=\"").Append(N(-p.Center.Y)).Append("\" r=\"").Append(N(lu)).Append('"');
                else
                    sb.Append("<ellipse cx=\"").Append(N(p.Center.X)).Append("\" cy=\"").Append(N(-p.Center.Y)).Append("\" rx=\"").Append(N(lu))
                      .Append("\" ry=\"").Append(N(lv)).Append("\" transform=\"rotate(").Append(N(rot)).Append(' ').Append(N(p.Center.X)).Append(' ').Append(N(-p.Center.Y)).Append(")\"");
                sb.Append(" stroke=\"").Append(color).Append("\"/>\n");
                return;
            }
            // The sign of span gives the direction of travel from Start to End, in radians.
            double span = p.End - p.Start;
            Vector3 a = p.Center + p.U * Math.Cos(p.Start) + p.V * Math.Sin(p.Start);
            Vector3 b = p.Center + p.U * Math.Cos(p.End) + p.V * Math.Sin(p.End);
            // the parameter runs from U toward V: counter-clockwise in the drawing when U x V points up, which is SVG's positive sweep once Y is flipped
            bool ccw = ux * vy - uy * vx > 0;
            // For counter-clockwise axes and a span of +pi/2, sweep is 1. A negative span or
            // clockwise axes flip it.
            int sweep = (span > 0) == ccw ? 1 : 0;
            // The large-arc flag is set only when the span exceeds pi. For example, 3pi/2 gives 1.
            int large = Math.Abs(span) > Math.PI ? 1 : 0;
            // rx is the U length and the ellipse is rotated by rot, so rx lies along U.
            sb.Append("<path d=\"M").Append(P(a)).Append(" A").Append(N(lu)).Append(',').Append(N(lv)).Append(' ').Append(N(rot)).Append(' ')
              .Append(large).Append(',').Append(sweep).Append(' ').Append(P(b)).Append("\" stroke=\"").Append(color).Append("\"/>\n");
        }

        private static void SvgText(StringBuilder sb, Prim p, string color)
        {
            // The length of YDir is the text height and the length of XDir is its width. Their
            // ratio is the width factor.
            double height = Math.Sqrt(p.YDir.X * p.YDir.X + p.YDir.Y * p.YDir.Y);
            double width = Math.Sqrt(p.XDir.X * p.XDir.X + p.XDir.Y * p.XDir.Y);
            // Zero-height text writes nothing, which also keeps width / height finite.
            if (height <= 1e-12) return;
            double rot = -Math.Atan2(p.XDir.Y, p.XDir.X) * 180.0 / Math.PI;
            string anchor = p.HAlign == 1 ? "middle" : p.HAlign == 2 ? "end" : "start";
            // VAlign 1, 2 and 3 set a baseline attribute. 0 and any other value keep the default
            // alphabetic baseline.
            string baseline = p.VAlign == 3 ? "text-before-edge" : p.VAlign == 2 ? "middle" : p.VAlign == 1 ? "text-after-edge" : null;
            double x = p.Position.X, y = -p.Position.Y;
            sb.Append("<text x=\"").Append(N(x)).Append("\" y=\"").Append(N(y)).Append("\" font-family=\"sans-serif\" font-size=\"").Append(N(height)).Append('"');
            if (anchor != "start") sb.Append(" text-anchor=\"").Append(anchor).Append('"');
            if (baseline != null) sb.Append(" dominant-baseline=\"").Append(baseline).Append('"');
            // For example, width 3 and height 2 give stretch 1.5.
            double stretch = width / height;
            if (Math.Abs(rot) > 1e-9 || Math.Abs(stretch - 1.0) > 1e-6)
            {
                // Transforms apply right to left. The text is first stretched, then rotated about
                // its anchor, so the stretch runs along the text direction.
                sb.Append(" transform=\"rotate(").Append(N(rot)).Append(' ').Append(N(x)).Append(' ').Append(N(y)).Append(')');
                if (Math.Abs(stretch - 1.0) > 1e-6)
                    sb.Append(" translate(").Append(N(x)).Append(' ').Append(N(y)).Append(") scale(").Append(N(stretch)).Append(",1) translate(").Append(N(-x)).Append(' ').Append(N(-y)).Append(')');
                sb.Append('"');
            }
            sb.Append(" fill=\"").Append(color).Append("\" stroke=\"none\">").Append(Escape(p.Text)).Append("</text>\n");
        }
    }
}
