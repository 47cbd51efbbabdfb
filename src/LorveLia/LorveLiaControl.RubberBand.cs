/*
 * Builds the temporary "rubber band" previews drawn over a CAD drawing and paints the document's
 * entities. The previews cover snap-marker outlines, boxes, polygons, lines, arcs, circles and
 * dimensions. Most public ShowRubberBand* methods wrap their shape in entity objects with a
 * linetype named after the requested RubberBandType and an optional true color. They then hand the
 * list to ShowRubberBandEntities, which stores it with an offset and calls Invalidate. The polygon
 * preview instead converts its points to screen coordinates at once, offset by the current
 * RubberPosition. DrawDXF draws images and hatches first, then all other entities, then the
 * collected 3D faces, and leaves the document's Modified flag as it found it.
 */
namespace LorveLia {
    public partial class LorveLiaControl : System.Windows.Forms.UserControl {

        /// <summary>
        /// Replaces _osnapSymbols with one symbol built around Position and records the shape in
        /// ShowRubberGrabType. A symbol holds a closed outline in polygonPoints, segments in
        /// linesPoints, or both. In linesPoints each consecutive pair is one segment's start and
        /// end. A shape with no case here leaves the list empty.
        /// </summary>
        private void ShowRubberBandGrabPoint(Vector2 Position, int Size = 6, LorveLiaControl.PointShapeEnum shape = LorveLiaControl.PointShapeEnum.Square) {
            // Size is in pixels and PixelToWorld turns it into world units. Nearly every vertex is
            // offset by half of PixSize, so with PixSize 6 most shapes reach 3 units from
            // Position.
            var PixSize = PixelToWorld(Size);
            this.ShowRubberGrabType = shape;
            // These arrays are only placeholders; each case allocates the arrays it fills with the
            // size it needs.
            var Points = new Vector2[4];
            var P1 = new Vector2[4];
            var P2 = new Vector2[4];
            var P3 = new Vector2[4];
            var P4 = new Vector2[4];
            // A fresh list on every call means the previous marker is always discarded, not
            // accumulated.
            this._osnapSymbols = new System.Collections.Generic.List<LorveLiaControl.osnapSymbols>();
            var points = new LorveLiaControl.osnapSymbols();
            switch (shape) {
                // Diamond with one vertex half a size away on each axis. For Position (10,10) and
                // PixSize 6, the vertices are (7,10), (10,7), (13,10), (10,13).
                case LorveLiaControl.PointShapeEnum.Quadrant:
                    Points = new Vector2[4];
                    Points[0] = new Vector2(Position.X - (PixSize / 2.0f), Position.Y);
                    Points[1] = new Vector2(Position.X, Position.Y - (PixSize / 2.0f));
                    Points[2] = new Vector2(Position.X + (PixSize / 2.0f), Position.Y);
                    Points[3] = new Vector2(Position.X, Position.Y + (PixSize / 2.0f));
                    points = new LorveLiaControl.osnapSymbols();
                    for (var idx = 0; idx < 4; idx++)
                        points.polygonPoints.Add(Points[idx]);
                    this._osnapSymbols.Add(points);
                    break;
                // Axis-aligned square walked corner to corner from (X-h, Y-h), where h is half of
                // PixSize and X-h+PixSize equals X+h. For Position (10,10) and PixSize 6, the
                // corners are (7,7), (13,7), (13,13), (7,13).
                case LorveLiaControl.PointShapeEnum.Square:
                    Points = new Vector2[4];
                    Points[0] = new Vector2(Position.X - (PixSize / 2.0f), Position.Y - (PixSize / 2.0f));
                    Points[1] = new Vector2(Position.X - (PixSize / 2.0f) + PixSize, Position.Y - (PixSize / 2.0f));
                    Points[2] = new Vector2(Position.X - (PixSize / 2.0f) + PixSize, Position.Y - (PixSize / 2.0f) + PixSize);
                    Points[3] = new Vector2(Position.X - (PixSize / 2.0f), Position.Y - (PixSize / 2.0f) + PixSize);
                    points = new LorveLiaControl.osnapSymbols();
                    for (var idx = 0; idx < 4; idx++)
                        points.polygonPoints.Add(Points[idx]);
                    this._osnapSymbols.Add(points);
                    break;
                case LorveLiaControl.PointShapeEnum.Triangle:
                    Points = new Vector2[3];
                    // Three vertices on a circle of radius PixSize/2, 120 degrees apart, starting
                    // on the +X axis. With PixSize 6 around the origin they are (3,0), (-1.5,2.6)
                    // and (-1.5,-2.6).
                    var angle = (2 * System.Math.PI) / 3.0d;
                    points = new LorveLiaControl.osnapSymbols();
                    for (var i = 0; i < 3; i++) {
                        Points[i] = new Vector2(Position.X + ((PixSize / 2.0f) * System.Math.Cos(angle * i)),
                            Position.Y + ((PixSize / 2.0f) * System.Math.Sin(angle * i)));
                        points.polygonPoints.Add(Points[i]);
                    }
                    this._osnapSymbols.Add(points);
                    break;
                // Approximates a circle with 12 vertices, one every 30 degrees, starting on the +X
                // axis.
                case LorveLiaControl.PointShapeEnum.Circle:
                    var n = 12;
                    Points = new Vector2[n];
                    angle = (2 * System.Math.PI) / n;
                    // The radius is pulled in by one fortieth of PixSize. With PixSize 6 that is 3
                    // - 0.15 = 2.85.
                    var r = (PixSize / 2.0f) - (PixSize / 40.0f);
                    points = new LorveLiaControl.osnapSymbols();
                    for (var i = 0; i < n; i++) {
                        Points[i] = new Vector2(Position.X + (r * System.Math.Cos(angle * i)), Position.Y + (r * System.Math.Sin(angle * i)));
                        points.polygonPoints.Add(Points[i]);
                    }
                    this._osnapSymbols.Add(points);
                    break;
                // Two diagonal segments of the square around Position, stored only as line pairs
                // with no outline.
                case LorveLiaControl.PointShapeEnum.Cross:
                    P1 = new Vector2[2];
                    P1[0] = new Vector2(Position.X - (PixSize / 2.0f), Position.Y + (PixSize / 2.0f));
                    P1[1] = new Vector2(Position.X + (PixSize / 2.0f), Position.Y - (PixSize / 2.0f));
                    P2 = new Vector2[2];
                    P2[0] = new Vector2(Position.X - (PixSize / 2.0f), Position.Y - (PixSize / 2.0f));
                    P2[1] = new Vector2(Position.X + (PixSize / 2.0f), Position.Y + (PixSize / 2.0f));
                    points = new LorveLiaControl.osnapSymbols();
                    points.linesPoints.Add(P1[0]);
                    points.linesPoints.Add(P1[1]);
                    points.linesPoints.Add(P2[0]);
                    points.linesPoints.Add(P2[1]);
                    this._osnapSymbols.Add(points);
                    break;
                // Four segments through Position: both diagonals of the square, plus a horizontal
                // and a vertical line, each half a size to either side.
                case LorveLiaControl.PointShapeEnum.GeometricCenter:
                    P1 = new Vector2[2];
                    P1[0] = new Vector2(Position.X - (PixSize / 2.0f), Position.Y - (PixSize / 2.0f));
                    P1[1] = new Vector2(Position.X - (PixSize / 2.0f) + PixSize, Position.Y - (PixSize / 2.0f) + PixSize);
                    P2 = new Vector2[2];
                    P2[0] = new Vector2(Position.X - (PixSize / 2.0f) + PixSize, Position.Y - (PixSize / 2.0f));
                    P2[1] = new Vector2(Position.X - (PixSize / 2.0f), Position.Y - (PixSize / 2.0f) + PixSize);
                    P3 = new Vector2[2];
                    P3[0] = new Vector2(Position.X - (PixSize / 2.0f), Position.Y);
                    P3[1] = new Vector2(Position.X + (PixSize / 2.0f), Position.Y);
                    P4 = new Vector2[2];
                    P4[0] = new Vector2(Position.X, Position.Y - (PixSize / 2.0f));
                    P4[1] = new Vector2(Position.X, Position.Y + (PixSize / 2.0f));
                    points = new LorveLiaControl.osnapSymbols();
                    points.linesPoints.Add(P1[0]);
                    points.linesPoints.Add(P1[1]);
                    points.linesPoints.Add(P2[0]);
                    points.linesPoints.Add(P2[1]);
                    points.linesPoints.Add(P3[0]);
                    points.linesPoints.Add(P3[1]);
                    points.linesPoints.Add(P4[0]);
                    points.linesPoints.Add(P4[1]);
                    this._osnapSymbols.Add(points);
                    break;
                // Eight-vertex stepped outline. Opposite corners sit at the full half size, and
                // the inner notch is set by small = PixSize/8.
                case LorveLiaControl.PointShapeEnum.Insertion:
                    // With PixSize 8, small is 1. Relative to Position the vertices are (-4,4),
                    // (1,4), (1,1), (4,1), (4,-4), (-1,-4), (-1,-1), (-4,-1).
                    float small = PixSize / 8.0f;
                    Points = new Vector2[8];
                    Points[0] = new Vector2(Position.X - (PixSize / 2.0f), Position.Y + (PixSize / 2.0f));
                    Points[1] = new Vector2(Position.X + small, Position.Y + (PixSize / 2.0f));
                    Points[2] = new Vector2(Position.X + small, Position.Y + small);
                    Points[3] = new Vector2(Position.X + (PixSize / 2.0f), Position.Y + small);
                    Points[4] = new Vector2(Position.X + (PixSize / 2.0f), Position.Y - (PixSize / 2.0f));
                    Points[5] = new Vector2(Position.X - small, Position.Y - (PixSize / 2.0f));
                    Points[6] = new Vector2(Position.X - small, Position.Y - small);
                    Points[7] = new Vector2(Position.X - (PixSize / 2.0f), Position.Y - small);
                    points = new LorveLiaControl.osnapSymbols();
                    for (var idx = 0; idx < 8; idx++)
                        points.polygonPoints.Add(Points[idx]);
                    this._osnapSymbols.Add(points);
                    break;
                // The same 12-vertex circle as the Circle case, plus two segments.
                case LorveLiaControl.PointShapeEnum.Tangent:
                    n = 12;
                    Points = new Vector2[n];
                    angle = (2 * System.Math.PI) / n;
                    r = (PixSize / 2.0f) - (PixSize / 40.0f);
                    points = new LorveLiaControl.osnapSymbols();
                    for (var i = 0; i < n; i++) {
                        Points[i] = new Vector2(Position.X + (r * System.Math.Cos(angle * i)), Position.Y + (r * System.Math.Sin(angle * i)));
                        points.polygonPoints.Add(Points[i]);
                    }
                    P1 = new Vector2[2];
                    P1[0] = new Vector2(Position.X - (PixSize / 2.0f), Position.Y + (PixSize / 2.0f));
                    P1[1] = new Vector2(Position.X + (PixSize / 2.0f), Position.Y + (PixSize / 2.0f));
                    // The first segment joins the circle's first two vertices, at 0 and 30
                    // degrees. The second runs across the square's Y+h edge from X-h to X+h.
                    points.linesPoints.Add(Points[0]);
                    points.linesPoints.Add(Points[1]);
                    points.linesPoints.Add(P1[0]);
                    points.linesPoints.Add(P1[1]);
                    this._osnapSymbols.Add(points);
                    break;
                // The 12-vertex circle plus a horizontal and a vertical line through Position.
                // These lines extend a full PixSize each way, twice the circle's reach: with
                // PixSize 6 they run from X-6 to X+6.
                case LorveLiaControl.PointShapeEnum.Center:
                    n = 12;
                    Points = new Vector2[n];
                    angle = (2 * System.Math.PI) / n;
                    r = (PixSize / 2.0f) - (PixSize / 40.0f);
                    points = new LorveLiaControl.osnapSymbols();
                    for (var i = 0; i < n; i++) {
                        Points[i] = new Vector2(Position.X + (r * System.Math.Cos(angle * i)), Position.Y + (r * System.Math.Sin(angle * i)));
                        points.polygonPoints.Add(Points[i]);
                    }
                    P3 = new Vector2[2];
                    P3[0] = new Vector2(Position.X - PixSize, Position.Y);
                    P3[1] = new Vector2(Position.X + PixSize, Position.Y);
                    P4 = new Vector2[2];
                    P4[0] = new Vector2(Position.X, Position.Y - PixSize);
                    P4[1] = new Vector2(Position.X, Position.Y + PixSize);
                    points.linesPoints.Add(P3[0]);
                    points.linesPoints.Add(P3[1]);
                    points.linesPoints.Add(P4[0]);
                    points.linesPoints.Add(P4[1]);
                    this._osnapSymbols.Add(points);
                    break;
                // Eight vertices taken from the corners of the square around Position. They are
                // added to one polygon in the order listed, so the outline follows that order.
                case LorveLiaControl.PointShapeEnum.Nearest:
                    Points = new Vector2[8];
                    Points[0] = new Vector2(Position.X - (PixSize / 2.0f), Position.Y - (PixSize / 2.0f));
                    Points[1] = new Vector2(Position.X - (PixSize / 2.0f) + PixSize, Position.Y - (PixSize / 2.0f));
                    Points[2] = new Vector2(Position.X - (PixSize / 2.0f), Position.Y - (PixSize / 2.0f) + PixSize);
                    Points[3] = new Vector2(Position.X - (PixSize / 2.0f), Position.Y - (PixSize / 2.0f) + PixSize);
                    Points[4] = new Vector2(Position.X - (PixSize / 2.0f), Position.Y + (PixSize / 2.0f));
                    Points[5] = new Vector2(Position.X + (PixSize / 2.0f), Position.Y + (PixSize / 2.0f));
                    Points[6] = new Vector2(Position.X - (PixSize / 2.0f), Position.Y - (PixSize / 2.0f));
                    Points[7] = new Vector2(Position.X + (PixSize / 2.0f), Position.Y - (PixSize / 2.0f));
                    points = new LorveLiaControl.osnapSymbols();
                    for (var idx = 0; idx < 8; idx++)
                        points.polygonPoints.Add(Points[idx]);
                    this._osnapSymbols.Add(points);
                    break;
                // The 12-vertex circle with both diagonals of the surrounding square drawn through
                // it.
                case LorveLiaControl.PointShapeEnum.Node:
                    n = 12;
                    Points = new Vector2[n];
                    angle = (2 * System.Math.PI) / n;
                    r = (PixSize / 2.0f) - (PixSize / 40.0f);
                    points = new LorveLiaControl.osnapSymbols();
                    for (var i = 0; i < n; i++) {
                        Points[i] = new Vector2(Position.X + (r * System.Math.Cos(angle * i)), Position.Y + (r * System.Math.Sin(angle * i)));
                        points.polygonPoints.Add(Points[i]);
                    }
                    P1 = new Vector2[2];
                    P1[0] = new Vector2(Position.X - (PixSize / 2.0f), Position.Y - (PixSize / 2.0f));
                    P1[1] = new Vector2(Position.X - (PixSize / 2.0f) + PixSize, Position.Y - (PixSize / 2.0f) + PixSize);
                    P2 = new Vector2[2];
                    P2[0] = new Vector2(Position.X - (PixSize / 2.0f) + PixSize, Position.Y - (PixSize / 2.0f));
                    P2[1] = new Vector2(Position.X - (PixSize / 2.0f), Position.Y - (PixSize / 2.0f) + PixSize);
                    points.linesPoints.Add(P1[0]);
                    points.linesPoints.Add(P1[1]);
                    points.linesPoints.Add(P2[0]);
                    points.linesPoints.Add(P2[1]);
                    this._osnapSymbols.Add(points);
                    break;
                // Four segments in a right-angle figure. One runs from the left midpoint into
                // Position and one from Position down to Y-h. The last two lie along the square's
                // Y-h edge and X-h edge, each the full width or height.
                case LorveLiaControl.PointShapeEnum.Perpendicular:
                    P1 = new Vector2[2];
                    P1[0] = new Vector2(Position.X - (PixSize / 2.0f), Position.Y);
                    P1[1] = new Vector2(Position.X, Position.Y);
                    P2 = new Vector2[2];
                    P2[0] = new Vector2(Position.X, Position.Y);
                    P2[1] = new Vector2(Position.X, Position.Y - (PixSize / 2.0f));
                    P3 = new Vector2[2];
                    P3[0] = new Vector2(Position.X - (PixSize / 2.0f), Position.Y - (PixSize / 2.0f));
                    P3[1] = new Vector2(Position.X + (PixSize / 2.0f), Position.Y - (PixSize / 2.0f));
                    P4 = new Vector2[2];
                    P4[0] = new Vector2(Position.X - (PixSize / 2.0f), Position.Y - (PixSize / 2.0f));
                    P4[1] = new Vector2(Position.X - (PixSize / 2.0f), Position.Y + (PixSize / 2.0f));
                    points = new LorveLiaControl.osnapSymbols();
                    points.linesPoints.Add(P1[0]);
                    points.linesPoints.Add(P1[1]);
                    points.linesPoints.Add(P2[0]);
                    points.linesPoints.Add(P2[1]);
                    points.linesPoints.Add(P3[0]);
                    points.linesPoints.Add(P3[1]);
                    points.linesPoints.Add(P4[0]);
                    points.linesPoints.Add(P4[1]);
                    this._osnapSymbols.Add(points);
                    break;
            }
        }
        /// <summary>
        /// Previews a closed four-vertex rectangle. The vertex order is (Sx,Sy), (Sx,Ey), (Ex,Ey),
        /// (Ex,Sy), so the two corners may be given in any order.
        /// </summary>
        public void ShowRubberBandBox(Vector2 StartPoint, Vector2 EndPoint, System.Nullable<System.Drawing.Color> Color = default, RubberBandType RubberBandType = LorveLia.RubberBandType.Dashed) {
            this.ShowRubberBandType = LorveLiaControl.ShowRubberBandTypeEnum.Entities;
            // RubberPen is refreshed from the same color and style even though the preview itself
            // is drawn from the entity.
            this.RubberPen = this.CreateRubberPen(Color, RubberBandType);
            var polyline = new LorveLia.Entities.LwPolyline(
                new System.Collections.Generic.List<LorveLia.Entities.LwPolylineVertex>() {
                    new (StartPoint.X,StartPoint.Y),
                    new (StartPoint.X,EndPoint.Y),
                    new (EndPoint.X,EndPoint.Y),
                    new (EndPoint.X,StartPoint.Y)
                });
            polyline.IsClosed = true;
            var lw = polyline;
            // The linetype is named after the enum value's text, for example "Dashed".
            lw.Linetype = new LorveLia.Tables.Linetype(RubberBandType.ToString());
            // With no color given, the entity's color is left as constructed. A given color is
            // passed to AciColor.FromTrueColor as its 32-bit ARGB value.
            if (Color.HasValue)
                lw.Color = LorveLia.AciColor.FromTrueColor(Color.Value.ToArgb());
            // No position is passed, so ShowRubberBandEntities resets RubberPosition to zero.
            this.ShowRubberBandEntities(new System.Collections.Generic.List<LorveLia.Entities.EntityObject>() { lw });
        }
        /// <summary>
        /// Unlike the entity previews, this stores screen points in pPol together with fill and
        /// closed flags. Each world point is shifted by the current RubberPosition, which this
        /// method does not reset, before WorldToCoords converts it.
        /// </summary>
        public void ShowRubberBandPolygon(System.Collections.Generic.List<Vector2> Points, bool Closed, System.Nullable<System.Drawing.Color> Color = default, RubberBandType RubberBandType = LorveLia.RubberBandType.Solid, System.Nullable<System.Drawing.Color> FillColor = default) {
            // The fill is cleared first so a fill from an earlier call does not carry over when
            // FillColor is absent.
            this.RubberFillColor = null;
            if (FillColor.HasValue)
                this.RubberFillColor = FillColor.Value;
            this.ShowRubberBandType = LorveLiaControl.ShowRubberBandTypeEnum.Polygon;
            this.RubberPen = this.CreateRubberPen(Color, RubberBandType);
            this.RubberClosed = Closed;
            // The array matches Points.Count, so an empty list gives an empty array. A null list
            // throws when Count is read.
            this.pPol = new System.Drawing.Point[Points.Count];
            for (var i = 0; i < Points.Count; i++)
                this.pPol[i] = this.WorldToCoords(Points[i] + this.RubberPosition);
            this.Invalidate();
        }
        /// <summary>
        /// Builds the pen used for rubber-band drawing. The start is a width-0 pen, which GDI+
        /// draws one pixel wide, in Color.Empty. The given color is applied next, and some line
        /// types then replace it.
        /// </summary>
        private System.Drawing.Pen CreateRubberPen(System.Nullable<System.Drawing.Color> Color, RubberBandType RubberBandType) {
            var RbBrush1 = new System.Drawing.Pen(System.Drawing.Color.Empty, 0.0f);
            if (Color.HasValue)
                RbBrush1.Color = Color.Value;
            // A RubberBandType with no case keeps the Pen default of a solid line.
            switch (RubberBandType) {
                case LorveLia.RubberBandType.Solid:
                    RbBrush1.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                    break;
                // Ignores any given color. The pen takes the document's current color or, when
                // that is ByLayer, the current layer's color. When the document has no current
                // color, the control's ForeColor is used.
                case LorveLia.RubberBandType.CurrentColor:
                    RbBrush1.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                    if (this.m_DXFdoc.CurrentColor != null) {
                        if (!this.m_DXFdoc.CurrentColor.IsByLayer)
                            RbBrush1.Color = this.m_DXFdoc.CurrentColor.ToColor();
                        else
                            RbBrush1.Color = this.m_DXFdoc.Layers[this.m_DXFdoc.CurrentLayer].Color.ToColor();
                    }
                    else
                        RbBrush1.Color = this.ForeColor;
                    break;
                // Solid, keeping whatever color was passed in.
                case LorveLia.RubberBandType.EntityColor:
                    RbBrush1.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                    break;
                // Always uses ForeColor, whatever color was passed. Setting DashPattern switches
                // the pen to a custom dash style of 2 units drawn and 4 left blank; pattern values
                // are multiples of the pen width.
                case LorveLia.RubberBandType.Dot:
                    float[] dashpattern = { 2.0f, 4.0f };
                    RbBrush1.DashPattern = dashpattern;
                    RbBrush1.Color = this.ForeColor;
                    break;
                // Long dashes of 20 units with gaps of 10, keeping the given color.
                case LorveLia.RubberBandType.Dashed:
                    var dashpattern2 = new float[] { 20.0f, 10.0f };
                    RbBrush1.DashPattern = dashpattern2;
                    break;
            }
            return RbBrush1;
        }
        /// <summary>
        /// The far corner is Position plus (Width, Height), so negative sizes put the box on the
        /// other side of Position.
        /// </summary>
        public void ShowRubberBandBox(Vector2 Position, double Width, double Height, System.Nullable<System.Drawing.Color> Color = default, RubberBandType RubberBandType = LorveLia.RubberBandType.Dashed) => this.ShowRubberBandBox(Position, new Vector2(Position.X + Width, Position.Y + Height), Color, RubberBandType);
        /// <summary>
        /// Previews a single Line entity. Keep is stored in keepLine only after the entities have
        /// been handed over.
        /// </summary>
        public void ShowRubberBandLine(Vector2 StartPoint, Vector2 EndPoint, System.Nullable<System.Drawing.Color> Color = default, RubberBandType RubberBandType = LorveLia.RubberBandType.Dashed, bool Keep = false) {
            var Entities = new System.Collections.Generic.List<LorveLia.Entities.EntityObject>() {
                new LorveLia.Entities.Line(StartPoint,EndPoint)
                {
                    Linetype=new LorveLia.Tables.Linetype(RubberBandType.ToString())
                }
            };
            if (Color.HasValue)
                Entities[0].Color = LorveLia.AciColor.FromTrueColor(Color.Value.ToArgb());
            this.ShowRubberBandEntities(Entities);
            this.keepLine = Keep;
        }
        /// <summary>
        /// Previews an aligned dimension by creating it through AddAlignedDimension with the
        /// document's current color index. The entities come from the dimension's block in
        /// DXF.Blocks, looked up by block name. The cast throws InvalidCastException if the
        /// returned object is not a Dimension.
        /// </summary>
        public void ShowRubberBandAlignedDimension(Vector2 StartPoint, Vector2 EndPoint, Vector2 Position, System.Nullable<System.Drawing.Color> Color = default, RubberBandType RubberBandType = LorveLia.RubberBandType.Dashed) {
            var Entities = new System.Collections.Generic.List<LorveLia.Entities.EntityObject>();
            var dim = this.AddAlignedDimension(StartPoint.ToVector3(), EndPoint.ToVector3(), Position.ToVector3(), "", this.DXF.CurrentColor.Index, "", "", false);
            foreach (var resultEntity in this.DXF.Blocks[((LorveLia.Entities.Dimension)dim).Block.Name].Entities) {
                // Once these entities are shown on their own, outside their block, there is no
                // block color for ByBlock to take. Such entities get ACI index 7 instead.
                if (resultEntity.Color.IsByBlock)
                    resultEntity.Color = LorveLia.AciColor.FromCadIndex(7);
                // Every block entity's linetype is replaced with one named after the requested
                // style.
                resultEntity.Linetype = new LorveLia.Tables.Linetype(RubberBandType.ToString());
                Entities.Add(resultEntity);
            }
            this.ShowRubberBandEntities(Entities);
        }
        /// <summary>
        /// Takes the endpoints from an existing line; ToVector2 leaves out their Z coordinate.
        /// </summary>
        public void ShowRubberBandAlignedDimension(LorveLia.Entities.Line ReferenceLine, Vector2 Position, System.Nullable<System.Drawing.Color> Color = default, RubberBandType RubberBandType = LorveLia.RubberBandType.Dashed) => this.ShowRubberBandAlignedDimension(ReferenceLine.StartPoint.ToVector2(), ReferenceLine.EndPoint.ToVector2(), Position, Color, RubberBandType);
        /// <summary>
        /// Same flow as the aligned preview, but built with AddLinearDimension using Rotation and
        /// the document's current dimension style.
        /// </summary>
        public void ShowRubberBandLinearDimension(Vector2 StartPoint, Vector2 EndPoint, Vector2 Position, double Rotation = 0, System.Nullable<System.Drawing.Color> Color = default, RubberBandType RubberBandType = LorveLia.RubberBandType.Dashed) {
            var Entities = new System.Collections.Generic.List<LorveLia.Entities.EntityObject>();
            var dim = this.AddLinearDimension(StartPoint.ToVector3(), EndPoint.ToVector3(), Position.ToVector3(), Rotation, this.DXF.DrawingVariables.DimStyle, this.DXF.CurrentColor.Index, "", "", false);
            foreach (var resultEntity in this.DXF.Blocks[((LorveLia.Entities.Dimension)dim).Block.Name].Entities) {
                if (resultEntity.Color.IsByBlock)
                    resultEntity.Color = LorveLia.AciColor.FromCadIndex(7);
                resultEntity.Linetype = new LorveLia.Tables.Linetype(RubberBandType.ToString());
                Entities.Add(resultEntity);
            }
            this.ShowRubberBandEntities(Entities);
        }
        /// <summary>
        /// Line-based overload of the linear preview; the line's Z coordinates are left out.
        /// </summary>
        public void ShowRubberBandLinearDimension(LorveLia.Entities.Line ReferenceLine, Vector2 Position, double Rotation = 0, System.Nullable<System.Drawing.Color> Color = default, RubberBandType RubberBandType = LorveLia.RubberBandType.Dashed) => this.ShowRubberBandLinearDimension(ReferenceLine.StartPoint.ToVector2(), ReferenceLine.EndPoint.ToVector2(), Position, Rotation, Color, RubberBandType);
        /// <summary>
        /// Central entry for entity previews. The mode and list are stored before the empty check,
        /// so a null or empty list replaces the old preview. In that case the method returns before
        /// RubberPosition is updated or a repaint is requested.
        /// </summary>
        public void ShowRubberBandEntities(System.Collections.Generic.List<LorveLia.Entities.EntityObject> Entities, System.Nullable<Vector2> Position = default) {
            this.ShowRubberBandType = LorveLiaControl.ShowRubberBandTypeEnum.Entities;
            this.RubberEntities = Entities;
            if (Entities == null || Entities.Count == 0)
                return;
            // Without a position the offset is zero, so the entities appear at their own
            // coordinates.
            if (!Position.HasValue)
                this.RubberPosition = Vector2.Zero;
            else
                this.RubberPosition = Position.Value;
            this.Invalidate();
        }
        /// <summary>
        /// Wraps the arc in a one-entity list; the angles go to the Arc constructor unchanged.
        /// </summary>
        public void ShowRubberBandArc(Vector2 CenterPoint, double Radius, double StartAngle, double EndAngle, System.Nullable<System.Drawing.Color> Color = default, RubberBandType RubberBandType = LorveLia.RubberBandType.Dashed) {
            var arc = new LorveLia.Entities.Arc(CenterPoint, Radius, StartAngle, EndAngle);
            arc.Linetype = new LorveLia.Tables.Linetype(RubberBandType.ToString());
            if (Color.HasValue)
                arc.Color = LorveLia.AciColor.FromTrueColor(Color.Value.ToArgb());
            this.ShowRubberBandEntities(new System.Collections.Generic.List<LorveLia.Entities.EntityObject>() { arc });
        }
        /// <summary>
        /// The center is converted to Vector3 for the Circle constructor, and the rest follows the
        /// arc preview.
        /// </summary>
        public void ShowRubberBandCircle(Vector2 CenterPoint, double Radius, System.Nullable<System.Drawing.Color> Color = default, RubberBandType RubberBandType = LorveLia.RubberBandType.Dashed) {
            var circle = new LorveLia.Entities.Circle(CenterPoint.ToVector3(), Radius);
            circle.Linetype = new LorveLia.Tables.Linetype(RubberBandType.ToString());
            if (Color.HasValue)
                circle.Color = LorveLia.AciColor.FromTrueColor(Color.Value.ToArgb());
            this.ShowRubberBandEntities(new System.Collections.Generic.List<LorveLia.Entities.EntityObject>() { circle });
        }
        /// <summary>
        /// Paints the whole document. Images and hatches go in one pass and all other entities in a
        /// second, so the later entities are painted over fills and pictures. Progress is reported
        /// as a percentage throughout. Any 3D faces gathered in Face3Ds are painted last, and the
        /// drawing extents are written back to the document's drawing variables.
        /// </summary>
        private void DrawDXF() {
            // Modified is captured here and restored at the end, so writing ExtMin and ExtMax
            // during a redraw leaves the flag as it was.
            var saveModified = this.m_DXFdoc != null && this.m_DXFdoc.Modified;
            if (this.m_DXFdoc != null) {
                // The extents frame is drawn only on screen, never when printing, and only when
                // m_ShowExtents is set.
                if (!this.OnPrinting && this.m_ShowExtents)
                    this._DrawExtents();
                // Bounds start at the reversed sentinels +1e20 and -1e20 so that any coordinate of
                // normal size narrows them. The same values are published to Global.
                this.MinPoint = new Vector3(1e20, 1e20, 1e20);
                this.MaxPoint = new Vector3(-1e20, -1e20, -1e20);
                LorveLia.Global.MinPoint = this.MinPoint;
                LorveLia.Global.MaxPoint = this.MaxPoint;
                // One progress step per entity across both passes. With 200 entities each step
                // adds 0.5 percent.
                var count = this.m_DXFdoc.Entities.Count;
                if (count > 0) {
                    var progress = 0.0f;
                    var increment = 100f / count;
                    // When printing, plot events are raised; on screen, drawing events are raised,
                    // except during zoom or pan, where no events are raised at all.
                    if (this.OnPrinting)
                        this.OnStartPlot(new StartPlotEventArgs(count));
                    else if (!this.OnZoomPan)
                        this.OnStartDrawing(new StartDrawingEventArgs());
                    foreach (var resultEntity in this.m_DXFdoc.Entities) {
                        if (resultEntity.Type == LorveLia.Entities.EntityType.Image) {
                            var img = (LorveLia.Entities.Image)resultEntity;
                            // Top-level entities are drawn with no block transform, so scale,
                            // rotation and normal are reset to identity before each one.
                            this.globalNormal = img.Normal;
                            this.BlockScale = new Vector3(1.0, 1.0, 1.0);
                            this.BlockRotation = 0;
                            this.BlockNormal = Matrix.Identity;
                            this._DrawEntity(img, null);
                            progress += increment;
                            if (this.OnPrinting)
                                this.OnPlot(new PlotStatusEventArgs((int)progress));
                            else if (!this.OnZoomPan)
                                this.OnDrawing(new DrawingStatusEventArgs((int)progress));
                        }
                        if (resultEntity.Type == LorveLia.Entities.EntityType.Hatch) {
                            var h = (LorveLia.Entities.Hatch)resultEntity;
                            this.globalNormal = resultEntity.Normal;
                            this.BlockScale = new Vector3(1.0, 1.0, 1.0);
                            this.BlockRotation = 0;
                            this.BlockNormal = Matrix.Identity;
                            this._DrawEntity(h, null);
                            progress += increment;
                            if (this.OnPrinting)
                                this.OnPlot(new PlotStatusEventArgs((int)progress));
                            else if (!this.OnZoomPan)
                                this.OnDrawing(new DrawingStatusEventArgs((int)progress));
                        }
                    }
                    // The second pass skips the images and hatches already drawn. It keeps adding
                    // to the same progress counter, so both passes together approach 100.
                    foreach (var resultEntity in this.m_DXFdoc.Entities)
                        if (resultEntity.Type != LorveLia.Entities.EntityType.Hatch && resultEntity.Type != LorveLia.Entities.EntityType.Image) {
                            this.BlockScale = new Vector3(1.0, 1.0, 1.0);
                            this.BlockRotation = 0;
                            this.BlockNormal = Matrix.Identity;
                            this._DrawEntity(resultEntity, null);
                            progress += increment;
                            if (this.OnPrinting)
                                this.OnPlot(new PlotStatusEventArgs((int)progress));
                            else if (!this.OnZoomPan)
                                this.OnDrawing(new DrawingStatusEventArgs((int)progress));
                        }
                    // An explicit 100 is sent because truncating a float sum can stop short. With
                    // 3 entities each step is 33.33 and the sum can come out as 99.99, which
                    // reports as 99.
                    if (this.OnPrinting)
                        this.OnPlot(new PlotStatusEventArgs(100));
                    else if (!this.OnZoomPan)
                        this.OnDrawing(new DrawingStatusEventArgs(100));
                    // The faces are sorted by EyeDistance in ascending order and filled in that
                    // order, so later faces cover earlier ones where they overlap.
                    if (this.Face3Ds.Count > 0) {
                        var Lis5D = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(this.Face3Ds, o => o.EyeDistance));
                        switch (this.m_Rendering) {
                            // Shaded fills each face with its own color. ShadedEdges also outlines
                            // the face in a color brightened by half.
                            case RenderingType.Shaded:
                            case RenderingType.ShadedEdges:
                                foreach (var Entry in Lis5D) {
                                    var gBrush = new System.Drawing.SolidBrush(Entry.Color);
                                    var gPoint = new System.Drawing.PointF[4];
                                    gPoint[0] = Entry.FirstVertex;
                                    gPoint[1] = Entry.SecondVertex;
                                    gPoint[2] = Entry.ThirdVertex;
                                    gPoint[3] = Entry.FourthVertex;
                                    this.ctlGraphics.FillPolygon(gBrush, gPoint);
                                    if (this.m_Rendering == RenderingType.ShadedEdges) {
                                        var percent = 1.5;
                                        // Each channel is multiplied by 1.5 and capped at 255,
                                        // which Color.FromArgb requires. R 100 becomes 150, while
                                        // R 200 would be 300 and is capped to 255.
                                        var r = (int)(Entry.Color.R * percent);
                                        var g = (int)(Entry.Color.G * percent);
                                        var b = (int)(Entry.Color.B * percent);
                                        if (r > 255)
                                            r = 255;
                                        if (g > 255)
                                            g = 255;
                                        if (b > 255)
                                            b = 255;
                                        var gPen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(r, g, b), 0.0f) {
                                            Width = 0.0f
                                        };
                                        // A width of 0 gives a one-pixel line on screen, and
                                        // printing uses 0.001 instead.
                                        if (this.OnPrinting)
                                            gPen.Width = 0.001f;
                                        this.ctlGraphics.DrawPolygon(gPen, gPoint);
                                    }
                                }
                                break;
                            // Hidden fills each face with the background color so it covers
                            // whatever was drawn behind it, then outlines it in the face's color.
                            case RenderingType.Hidden:
                                foreach (var item in Lis5D) {
                                    var gBrush = new System.Drawing.SolidBrush(this.BackColor);
                                    var gPoint = new System.Drawing.PointF[4];
                                    gPoint[0] = item.FirstVertex;
                                    gPoint[1] = item.SecondVertex;
                                    gPoint[2] = item.ThirdVertex;
                                    gPoint[3] = item.FourthVertex;
                                    var gPen = new System.Drawing.Pen(item.Color, 0.0f) {
                                        Width = 0.0f
                                    };
                                    if (this.OnPrinting)
                                        gPen.Width = 0.001f;
                                    this.ctlGraphics.FillPolygon(gBrush, gPoint);
                                    this.ctlGraphics.DrawPolygon(gPen, gPoint);
                                }
                                break;
                        }
                    }
                    if (this.OnPrinting)
                        this.OnEndPlot(new EndPlotEventArgs());
                    else if (!this.OnZoomPan)
                        this.OnEndDrawing(new EndDrawingEventArgs());
                    // The extents are written only when the document has at least one entity; an
                    // empty document keeps its previous values.
                    this.m_DXFdoc.DrawingVariables.ExtMin = this.MinExtPoint;
                    this.m_DXFdoc.DrawingVariables.ExtMax = this.MaxExtPoint;
                }
            }
            if (this.m_DXFdoc != null)
                this.m_DXFdoc.Modified = saveModified;
        }
        /// <summary>
        /// A custom cursor type other than None switches to the cross cursor; otherwise the current
        /// cursor is left unchanged.
        /// </summary>
        private void SetCursor() {
            if (this.m_CustomCursor != CustomCursorType.None)
                this.Cursor = this._CrossCursor();
        }
    }
}
