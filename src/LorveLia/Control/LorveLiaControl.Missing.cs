using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using LorveLia.Entities;

namespace LorveLia
{
    /// <summary>
    /// Drawing members that the control's paint code calls and the first commit does not hold.
    /// </summary>
    public partial class LorveLiaControl : UserControl
    {
        /// <summary>
        /// Adds to path (or, when path is null, draws with myPen) the arc that a bulge makes between two
        /// object-coordinate points at the given elevation.
        /// </summary>
        private void AddBulge(Vector3 start, Vector3 end, double bulge, Vector3 normal, double elevation, GraphicsPath path, double startWidth, double endWidth)
        {
            Vector2 p0 = start.ToVector2();
            Vector2 p1 = end.ToVector2();
            double z = elevation != 0.0 ? elevation : start.Z;
            List<PointF> points = new List<PointF>();
            if (MathHelper.IsZero(bulge))
            {
                points.Add(BulgePoint(p0, z, normal));
                points.Add(BulgePoint(p1, z, normal));
            }
            else
            {
                MathHelper.BulgeParam(p0, p1, bulge, out Vector2 center, out double radius, out double startAngle, out double endAngle);
                // The sweep is 4 * atan(bulge): positive runs counterclockwise from start to end.
                double sweep = 4.0 * Math.Atan(bulge);
                double a0 = Vector2.Angle(p0 - center);
                // About one segment per 5 degrees of sweep, at least 4 and at most 72. A bulge of
                // 1 sweeps 180 degrees and gives 36 segments.
                int n = Math.Max(4, Math.Min(72, (int)(Math.Abs(sweep) * 180.0 / Math.PI / 5.0)));
                // The loop runs to n inclusive, so n + 1 points are added and the last one lies at
                // a0 + sweep, the end of the arc.
                for (int i = 0; i <= n; i++)
                {
                    double a = a0 + sweep * i / n;
                    points.Add(BulgePoint(new Vector2(center.X + radius * Math.Cos(a), center.Y + radius * Math.Sin(a)), z, normal));
                }
            }
            // Given a path, the points are only appended and the caller draws them. The widths are
            // used only when drawing directly.
            if (path != null)
            {
                path.AddLines(points.ToArray());
                return;
            }
            Pen pen = myPen;
            // A tapered segment is drawn at the larger of its two widths.
            if (startWidth > 0.0 || endWidth > 0.0)
                pen = new Pen(myPen.Color, (float)Math.Max(startWidth, endWidth));
            // Any exception from drawing is discarded, so one bad segment does not stop the rest
            // of the paint.
            try { ctlGraphics.DrawLines(pen, points.ToArray()); }
            catch { }
        }

        private PointF BulgePoint(Vector2 p, double z, Vector3 normal)
        {
            Vector3 v = new Vector3(p.X, p.Y, z);
            // The first call gets the point in object coordinates and the second gets it after
            // _PointTransform.
            _FindDrawingExtensionHeader(v);
            v = _PointTransform(v, normal);
            _FindDrawingExtensionFromPoint(v);
            return v.ToPointF();
        }

        /// <summary>
        /// The outline of a straight segment whose width runs from startWidth to endWidth.
        /// </summary>
        private GraphicsPath PuntiPolyStartEnd(PointF start, PointF end, double startWidth, double endWidth)
        {
            GraphicsPath path = new GraphicsPath();
            double dx = end.X - start.X;
            double dy = end.Y - start.Y;
            double len = Math.Sqrt(dx * dx + dy * dy);
            // A zero-length segment gives an empty path, which also avoids dividing by zero below.
            if (len == 0.0)
                return path;
            // This is the unit normal to the segment, and each side is offset by half the width.
            // From (0,0) to (10,0) with widths 2 and 4, the corners are (0,1), (10,2), (10,-2) and
            // (0,-1).
            double nx = -dy / len;
            double ny = dx / len;
            float sx = (float)(nx * startWidth / 2.0), sy = (float)(ny * startWidth / 2.0);
            float ex = (float)(nx * endWidth / 2.0), ey = (float)(ny * endWidth / 2.0);
            path.AddPolygon(new[]
            {
                new PointF(start.X + sx, start.Y + sy), new PointF(end.X + ex, end.Y + ey),
                new PointF(end.X - ex, end.Y - ey), new PointF(start.X - sx, start.Y - sy)
            });
            return path;
        }

        /// <summary>
        /// Draws a LWPOLYLINE entity: straight, tapered and bulged segments at the polyline's elevation.
        /// </summary>
        private void DrawLightWeightPolyline(LwPolyline lwPolyline)
        {
            List<LwPolylineVertex> vertexes = lwPolyline.Vertexes;
            if (vertexes.Count < 2)
                return;
            GraphicsPath path = new GraphicsPath();
            path.StartFigure();
            // A closed polyline gets one extra segment, from the last vertex back to the first,
            // through the modulo below.
            int segments = lwPolyline.IsClosed ? vertexes.Count : vertexes.Count - 1;
            for (int i = 0; i < segments; i++)
            {
                LwPolylineVertex v0 = vertexes[i];
                LwPolylineVertex v1 = vertexes[(i + 1) % vertexes.Count];
                Vector3 start = new Vector3(v0.Position.X, v0.Position.Y, lwPolyline.Elevation);
                Vector3 end = new Vector3(v1.Position.X, v1.Position.Y, lwPolyline.Elevation);
                // A zero vertex width falls back to the polyline's width. Only BlockScale.X scales
                // it.
                double w1 = (v0.StartWidth != 0.0 ? v0.StartWidth : lwPolyline.StartWidth) * BlockScale.X;
                double w2 = (v0.EndWidth != 0.0 ? v0.EndWidth : lwPolyline.EndWidth) * BlockScale.X;
                myPen.Width = (float)w1;
                // Bulges under 0.01 are drawn as straight segments. Bulged segments skip the
                // marker square and the thickness sides.
                if (!MathHelper.IsZero(v0.Bulge, 0.01))
                {
                    AddBulge(start, end, v0.Bulge, lwPolyline.Normal, lwPolyline.Elevation, path, w1, w2);
                    continue;
                }
                PointF p0 = BulgePoint(v0.Position, lwPolyline.Elevation, lwPolyline.Normal);
                PointF p1 = BulgePoint(v1.Position, lwPolyline.Elevation, lwPolyline.Normal);
                if (OnHighLight || m_HighlightSquares)
                    _AddSmallSquare(p0.X, p0.Y, false);
                // Equal widths add a plain line. Otherwise the tapered outline is added as its own
                // figure, not joined to the previous one.
                if (w1 == w2)
                    path.AddLine(p0, p1);
                else
                    path.AddPath(PuntiPolyStartEnd(p0, p1, w1, w2), false);
                // The thickness sides are drawn only when the view is not straight along Z.
                if (lwPolyline.Thickness != 0.0 && ViewDirection != Vector3.UnitZ)
                {
                    Vector3 t = new Vector3(0.0, 0.0, lwPolyline.Thickness);
                    DrawRenderedPolygon(_PointTransform(start, lwPolyline.Normal), _PointTransform(end, lwPolyline.Normal),
                        _PointTransform(end + t, lwPolyline.Normal), _PointTransform(start + t, lwPolyline.Normal));
                }
            }
            if (lwPolyline.IsClosed)
                path.CloseFigure();
            Pen pen = myPen;
            // When printing, the plot pen width multiplies a nonzero pen width, so 2 times 0.5
            // gives 1. A zero width is replaced by it.
            if (OnPrinting && m_PlotPenWidth > 0)
                pen.Width = pen.Width > 0 ? pen.Width * m_PlotPenWidth : m_PlotPenWidth;
            try { ctlGraphics.DrawPath(pen, path); }
            catch { }
        }

        /// <summary>
        /// Draws the edges of each face of a MESH entity.
        /// </summary>
        private void DrawMesh(Mesh mesh)
        {
            // Mesh face indexes are used as zero-based, unlike the one-based polyface indexes.
            foreach (int[] face in mesh.Faces)
                DrawFacePolygon(face, i => mesh.Vertexes[i], Vector3.UnitZ);
        }

        /// <summary>
        /// Draws the faces of a polyface mesh; its vertex indexes count from one, and a negative index hides the edge that starts there.
        /// </summary>
        private void DrawPolyfaceMesh(PolyfaceMesh mesh)
        {
            foreach (PolyfaceMeshFace face in mesh.Faces)
            {
                List<short> idx = face.VertexIndexes;
                for (int i = 0; i < idx.Count; i++)
                {
                    // A zero index is unused and a negative one hides its edge; either way no edge
                    // starts here.
                    if (idx[i] <= 0)
                        continue;
                    // The next index is made absolute because a hidden edge's start vertex still
                    // ends the visible edge before it.
                    int next = Math.Abs((int)idx[(i + 1) % idx.Count]);
                    if (next == 0)
                        continue;
                    PointF a = BulgePoint3(mesh.Vertexes[idx[i] - 1].Location, mesh.Normal);
                    PointF b = BulgePoint3(mesh.Vertexes[next - 1].Location, mesh.Normal);
                    ctlGraphics.DrawLine(myPen, a, b);
                }
            }
        }

        private void DrawFacePolygon(int[] face, Func<int, Vector3> vertex, Vector3 normal)
        {
            // Faces with fewer than two vertexes are skipped.
            if (face.Length < 2)
                return;
            PointF[] points = new PointF[face.Length];
            for (int i = 0; i < face.Length; i++)
                points[i] = BulgePoint3(vertex(face[i]), normal);
            ctlGraphics.DrawPolygon(myPen, points);
        }

        private PointF BulgePoint3(Vector3 v, Vector3 normal)
        {
            _FindDrawingExtensionHeader(v);
            v = _PointTransform(v, normal);
            _FindDrawingExtensionFromPoint(v);
            return v.ToPointF();
        }

        /// <summary>
        /// Draws an MLINE as the lines of its style's elements.
        /// </summary>
        private void DrawMLine(MLine mline)
        {
            // Only the lines and arcs of the exploded MLINE are drawn, and other entity types are
            // ignored.
            foreach (EntityObject e in mline.Explode())
            {
                if (e is Line line)
                    ctlGraphics.DrawLine(myPen, BulgePoint3(line.StartPoint, Vector3.UnitZ), BulgePoint3(line.EndPoint, Vector3.UnitZ));
                else if (e is Arc arc)
                    DrawArc(arc);
            }
        }
    }
}
