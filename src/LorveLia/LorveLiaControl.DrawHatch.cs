/*
 * Fills one hatch entity on ctlGraphics. Each boundary path is turned into screen points through
 * _PointTransform and collected into its own GraphicsPath: paths flagged Outermost, plus some
 * consecutive External and Derived paths, go to PathAreaOuter, and all others go to PathAreaInner.
 * A path whose edges include no Polyline or Spline edge is rebuilt afterwards from HatchEdges,
 * once its straight segments have been chained end to end. The fill region is the union of the
 * inner paths minus the outer ones. It is painted with a solid color, a GDI+ gradient or
 * DrawHatchPattern, and then inner paths lying wholly inside an outer path are painted again.
 * Vertices also feed the shared extent fields through _FindDrawingExtensionHeader,
 * _FindDrawingExtensionFromPoint and _MinMaxHatch, and the region bounds are written back to
 * hatch.MinExtension and hatch.MaxExtension.
 */
using VelbeRa;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace LorveLia;

public partial class LorveLiaControl : UserControl
{
    /// <summary>
    /// Builds the boundary paths of hatch in screen coordinates, fills the region they enclose,
    /// repaints islands nested in cut-out areas and records the region bounds on the hatch. It
    /// overwrites control fields as it goes: MinPointIns and MaxPointIns outside blocks, minX2
    /// through maxY2, HatchEdges, and myPen when highlighting.
    /// </summary>
    private void DrawHatch(Entities.Hatch hatch)
    {
        // A hatch with more than 10000 boundary paths is reported through OnError with code 999
        // and is not drawn at all. The clip on ctlGraphics is reset before returning.
        if (hatch.BoundaryPaths.Count > 10000)
        {
            OnError(new ErrorEventArgs(999, "Too many hatch boundary path"));
            ctlGraphics.ResetClip();
            return;
        }


        // Outside a block insertion, the insertion extents start over from the opposite extremes
        // of ±1e20. Inside a block, the values gathered so far are left as they are.
        if (!isBlockEntity)
        {
            MinPointIns = new Vector3(1e20, 1e20, 1e20);
            MaxPointIns = new Vector3(-1e20, -1e20, -1e20);
        }

        bool PrintFlag = false;

        // A pen width of 0 makes GDI+ draw the thinnest line the device allows, whatever the world
        // transform. This pen outlines the inner paths at the very end.
        Pen pen = new Pen(myPen.Color, 0.0f);
        pen.Width = 0;

        // These bounds are reset to ±1e7 for every hatch, before any _MinMaxHatch call below.
        minX2 = 1e7f;
        minY2 = 1e7f;
        maxX2 = -1e7f;
        maxY2 = -1e7f;

        // -1 means no path of that kind yet. Each classified path increments its counter first, so
        // the counter is always the index of the newest element of its array. Example: paths
        // flagged Outermost, none, none leave areaOuter 0 and areaInner 1.
        int areaOuter = -1;
        int areaInner = -1;

        // Each array grows by one element per classified path. PathAreaOuter holds the paths later
        // cut out of the fill; the union of PathAreaInner forms the fill.
        GraphicsPath[] PathAreaInner = new GraphicsPath[0];
        GraphicsPath[] PathAreaOuter = new GraphicsPath[0];
        // Flags of the previous path, starting as Outermost, compared by the reclassification test
        // below.
        Entities.HatchBoundaryPathTypeFlags oldFlag = Entities.HatchBoundaryPathTypeFlags.Outermost;

        foreach (Entities.HatchBoundaryPath path in hatch.BoundaryPaths)
        {
            // Cleared for every path, so the chaining step at the end of this loop body sees only
            // segments of the current path.
            HatchEdges.Clear();
            Vector3 vert = Vector3.Zero, point = Vector3.Zero;
            PointF vert1 = new(), vert2 = new();
            // Stays true only when the path has edges and none of them is a Polyline or Spline
            // edge; only then is the path rebuilt from chained segments.
            bool polyline = true;

            bool isOuter = path.PathType.HasFlag(Entities.HatchBoundaryPathTypeFlags.Outermost);

            // A path flagged External and Derived but not Polyline, following a path also flagged
            // External and Derived, is moved to the outer set once at least one inner path exists.
            // Example: two consecutive External|Derived paths without Outermost: the first becomes
            // inner path 0, and the second is cut out as an outer path.
            if (path.PathType.HasFlag(Entities.HatchBoundaryPathTypeFlags.External) &&
                path.PathType.HasFlag(Entities.HatchBoundaryPathTypeFlags.Derived)
                && oldFlag.HasFlag(Entities.HatchBoundaryPathTypeFlags.External) &&
                oldFlag.HasFlag(Entities.HatchBoundaryPathTypeFlags.Derived) && areaInner >= 0)
            {
                if (!path.PathType.HasFlag(Entities.HatchBoundaryPathTypeFlags.Polyline))
                    isOuter = true;
            }

            // Recorded after the test, so the next path is compared against this one.
            oldFlag = path.PathType;

            // Each path gets its own GraphicsPath, so it later becomes a separate region to unite
            // or exclude.
            if (isOuter)
            {
                areaOuter++;
                Array.Resize(ref PathAreaOuter, areaOuter + 1);
                PathAreaOuter[areaOuter] = new GraphicsPath();
            }
            else
            {
                areaInner++;
                Array.Resize(ref PathAreaInner, areaInner + 1);
                PathAreaInner[areaInner] = new GraphicsPath();
            }

            Pen shpen = new Pen(Color.Red, 0f);
            Pen shpen2 = new Pen(Color.Blue, 0f);
            shpen.Width = 0;
            shpen2.Width = 0;
            // Paths with explicit edges take this branch; paths with no edges are built from
            // path.Entities in the else branch below.
            if (path.Edges.Count > 0)
                foreach (Entities.HatchBoundaryPath.Edge entity in path.Edges)
                {
                    switch (entity.Type)
                    {
                        case Entities.HatchBoundaryPath.EdgeType.Polyline:
                            // The edge is converted to an LwPolyline and walked with wrap-around,
                            // so the last vertex joins the first and the ring is always closed.
                            // Example with 3 vertices: j=1 gives 0→1, j=2 gives 1→2 and j=3 gives
                            // 2→0.
                            Entities.LwPolyline polyline2 = (Entities.LwPolyline)entity.ConvertTo();
                            polyline = false;
                            for (int j = 1; j <= polyline2.Vertexes.Count; j++)
                            {
                                int k = j - 1;
                                int next = j;
                                if (j == polyline2.Vertexes.Count)
                                {
                                    k = polyline2.Vertexes.Count - 1;
                                    next = 0;
                                }

                                // Every vertex goes through the same three steps: the raw point
                                // for the header extents, a transform by the hatch normal into
                                // screen space, then the screen point for the drawing extents.
                                vert = new Vector3(polyline2.Vertexes[k].Position.X, polyline2.Vertexes[k].Position.Y,
                                    hatch.Elevation);
                                _FindDrawingExtensionHeader(vert);
                                point = _PointTransform(vert, hatch.Normal);
                                _FindDrawingExtensionFromPoint(point, false);
                                vert1 = point.ToPointF();
                                vert = new Vector3(polyline2.Vertexes[next].Position.X, polyline2.Vertexes[next].Position.Y,
                                    hatch.Elevation);
                                _FindDrawingExtensionHeader(vert);
                                point = _PointTransform(vert, hatch.Normal);
                                _FindDrawingExtensionFromPoint(point, false);
                                vert2 = point.ToPointF();
                                _MinMaxHatch(vert1);
                                _MinMaxHatch(vert2);
                                // Coincident screen points are skipped, so zero-length segments
                                // add nothing to the path.
                                if (vert1 != vert2)
                                {
                                    // A bulge of zero means a straight segment. Otherwise AddBulge
                                    // is handed the untransformed vertices, the bulge, the hatch
                                    // normal and the target path.
                                    if (MathHelper.IsZero(polyline2.Vertexes[k].Bulge))
                                    {
                                        if (isOuter)
                                        {
                                            PathAreaOuter[areaOuter].AddLine(vert1, vert2);
                                            if (PrintFlag)
                                                ctlGraphics.DrawLine(shpen2, vert1, vert2);
                                        }
                                        else
                                        {
                                            PathAreaInner[areaInner].AddLine(vert1, vert2);
                                            _MinMaxHatch(vert1);
                                            _MinMaxHatch(vert2);
                                            if (PrintFlag)
                                                ctlGraphics.DrawLine(shpen, vert1, vert2);
                                        }
                                    }
                                    else
                                    {
                                        Vector3 ve1 = new Vector3(polyline2.Vertexes[k].Position.X,
                                            polyline2.Vertexes[k].Position.Y, hatch.Elevation);
                                        Vector3 ve2 = new Vector3(polyline2.Vertexes[next].Position.X,
                                            polyline2.Vertexes[next].Position.Y, hatch.Elevation);
                                        if (isOuter)
                                            AddBulge(ve1, ve2, polyline2.Vertexes[k].Bulge, hatch.Normal, 0,
                                                PathAreaOuter[areaOuter], 0, 0);
                                        else
                                            AddBulge(ve1, ve2, polyline2.Vertexes[k].Bulge, hatch.Normal, 0,
                                                PathAreaInner[areaInner], 0, 0);
                                        if (PrintFlag)
                                        {
                                            Color fc = myPen.Color;
                                            myPen.Color = Color.DeepSkyBlue;
                                            if (isOuter)
                                            {
                                                fc = shpen2.Color;
                                                myPen.Color = shpen2.Color;
                                            }
                                            else
                                            {
                                                fc = shpen.Color;
                                                myPen.Color = shpen.Color;
                                            }

                                            AddBulge(ve1, ve2, polyline2.Vertexes[k].Bulge, hatch.Normal,
                                                hatch.Elevation, null, 0, 0);
                                            myPen.Color = fc;
                                        }
                                    }
                                }
                            }

                            break;
                        case Entities.HatchBoundaryPath.EdgeType.Line:


                            // A line edge adds one segment. _AddHatchBoundaryLine is called even
                            // when both ends coincide, whereas the GraphicsPath skips that case.
                            Entities.Line line = (Entities.Line)entity.ConvertTo();
                            vert = new Vector3(line.StartPoint.X, line.StartPoint.Y, hatch.Elevation);
                            _FindDrawingExtensionHeader(vert);
                            point = _PointTransform(vert, hatch.Normal);
                            _FindDrawingExtensionFromPoint(point, false);
                            vert1 = point.ToPointF();
                            vert = new Vector3(line.EndPoint.X, line.EndPoint.Y, hatch.Elevation);
                            _FindDrawingExtensionHeader(vert);
                            point = _PointTransform(vert, hatch.Normal);
                            _FindDrawingExtensionFromPoint(point, false);
                            vert2 = point.ToPointF();

                            if (vert1 != vert2)
                            {
                                if (isOuter)
                                {
                                    PathAreaOuter[areaOuter].AddLine(vert1.X, vert1.Y, vert2.X, vert2.Y);
                                    if (PrintFlag)
                                        ctlGraphics.DrawLine(shpen2, vert1, vert2);
                                }
                                else
                                {
                                    PathAreaInner[areaInner].AddLine(vert1.X, vert1.Y, vert2.X, vert2.Y);
                                    _MinMaxHatch(vert1);
                                    _MinMaxHatch(vert2);
                                    if (PrintFlag)
                                        ctlGraphics.DrawLine(shpen, vert1, vert2);
                                }
                            }

                            _AddHatchBoundaryLine(vert1, vert2);

                            break;
                        case Entities.HatchBoundaryPath.EdgeType.Arc:

                            // Angles are in degrees. A start and end that are both 0 mean a full
                            // circle, and an end below the start is raised by 360 so the sweep is
                            // positive. Example: start 270 and end 90 become 270 to 450, a sweep
                            // of 180.
                            double ang2 = ((Entities.Arc)entity.ConvertTo()).StartAngle;
                            double ang3 = ((Entities.Arc)entity.ConvertTo()).EndAngle;
                            if (ang2 == 0.0 && ang3 == 0.0)
                            {
                                ang2 = 0.0;
                                ang3 = 360.0;
                            }

                            if (ang3 < ang2)
                                ang3 += 360.0;

                            // 36 samples give 35 steps, so the first and last samples fall exactly
                            // on the arc ends. A full circle uses steps of 360/35, about 10.29
                            // degrees.
                            PointF[] arrayIP2 = new PointF[36];
                            double incAngle = Math.Abs((ang3 - ang2) / (arrayIP2.Length - 1));
                            for (int j = 0; j < arrayIP2.Length; j++)
                            {
                                double ang;
                                // Counterclockwise arcs are sampled from the start angle upward;
                                // the others are sampled from the end angle back down to the
                                // start.
                                if (((Entities.HatchBoundaryPath.Arc)entity).IsCounterclockwise)
                                    ang = j * incAngle + ang2;
                                else
                                    ang = ang3 - j * incAngle;
                                // Each sample is computed in the hatch plane from the converted
                                // Arc's center and radius at the hatch elevation, then transformed
                                // like a polyline vertex.
                                vert = new Vector3(
                                    ((Entities.Arc)entity.ConvertTo()).Center.X +
                                    ((Entities.Arc)entity.ConvertTo()).Radius * Math.Cos(ang * (Math.PI / 180)),
                                    ((Entities.Arc)entity.ConvertTo()).Center.Y +
                                    ((Entities.Arc)entity.ConvertTo()).Radius * Math.Sin(ang * (Math.PI / 180)),
                                    hatch.Elevation);
                                _FindDrawingExtensionHeader(vert);
                                point = _PointTransform(vert, hatch.Normal);
                                _FindDrawingExtensionFromPoint(point, true);
                                arrayIP2[j].X = (float)point.X;
                                arrayIP2[j].Y = (float)point.Y;
                                _MinMaxHatch(arrayIP2[j]);
                                // Each pair of neighboring samples is also recorded as a straight
                                // segment for the chaining step that may rebuild this path.
                                if (j > 0)
                                {
                                    _AddHatchBoundaryLine(arrayIP2[j - 1], arrayIP2[j]);
                                    if (isOuter)
                                    {
                                        if (PrintFlag)
                                            ctlGraphics.DrawLine(shpen2, arrayIP2[j - 1], arrayIP2[j]);
                                    }
                                    else
                                    {
                                        if (PrintFlag)
                                            ctlGraphics.DrawLine(shpen2, arrayIP2[j - 1], arrayIP2[j]);
                                    }
                                }
                            }

                            // AddCurve fits a cardinal spline through the 36 samples, so the path
                            // follows the arc smoothly.
                            if (isOuter)
                                PathAreaOuter[areaOuter].AddCurve(arrayIP2);
                            else
                                PathAreaInner[areaInner].AddCurve(arrayIP2);
                            break;
                        case Entities.HatchBoundaryPath.EdgeType.Ellipse:


                            // The ellipse is rebuilt from its major-axis endpoint. The rotation is
                            // the angle of that vector after the world-to-object transform about
                            // Z, and the full major axis is twice its length. Example: an endpoint
                            // of (3,4) gives a major axis of 10.
                            Entities.HatchBoundaryPath.Ellipse ellipse = (Entities.HatchBoundaryPath.Ellipse)entity;
                            Vector3 zv = new Vector3(ellipse.EndMajorAxis.X, ellipse.EndMajorAxis.Y, 0);
                            Vector3 axis = MathHelper.Transform(zv, Vector3.UnitZ, CoordinateSystem.World,
                                CoordinateSystem.Object);
                            double rota = Vector2.Angle(new Vector2(axis.X, axis.Y)) * MathHelper.RadToDeg;
                            double majorAxis = 2 * zv.Modulus();
                            // Start and end angles arrive in degrees and are turned into radians.
                            // Equal angles mean a full ellipse, and an end below the start gets 2π
                            // added.
                            double ang4 = ellipse.StartAngle * (Math.PI / 180);
                            double ang5 = ellipse.EndAngle * (Math.PI / 180);
                            if (ang4 == ang5)
                            {
                                ang4 = 0.0;
                                ang5 = 2 * Math.PI;
                            }

                            if (ang5 < ang4)
                                ang5 += 2 * Math.PI;

                            // Ellipses whose major axis is under 1% of diagVideo get 6 samples
                            // instead of 36. Example: diagVideo 1000 and a major axis of 5 give
                            // 0.005, so 6 samples.
                            int numberOfVertex = 36;
                            if (majorAxis / diagVideo < .01)
                                numberOfVertex = 6;
                            PointF[] arrayIP = new PointF[numberOfVertex];

                            // Dividing by the sample count minus one puts the last sample exactly
                            // on the end angle.
                            incAngle = (ang5 - ang4) / (arrayIP.Length - 1);
                            for (int k = 0; k < arrayIP.Length; k++)
                            {
                                // Parametric point with semi-axes majorAxis/2 and
                                // majorAxis·MinorRatio/2, rotated about Z by rota (converted to
                                // radians) and shifted to the center. Unlike the other edges, it
                                // is transformed with UnitZ rather than the hatch normal.
                                double ang = k * incAngle + ang4;
                                vert = new Vector3(majorAxis / 2 * Math.Cos(ang),
                                    majorAxis * ellipse.MinorRatio / 2 * Math.Sin(ang),
                                    hatch.Elevation);
                                Vector3 arcArbitraryAxis = MathHelper.RotateAboutAxis(vert, Vector3.UnitZ, rota * MathHelper.DegToRad);

                                _FindDrawingExtensionHeader(arcArbitraryAxis + new Vector3(ellipse.Center.X, ellipse.Center.Y, 0));
                                point = _PointTransform(arcArbitraryAxis + new Vector3(ellipse.Center.X, ellipse.Center.Y, 0), Vector3.UnitZ);
                                _FindDrawingExtensionFromPoint(point, true);
                                arrayIP[k] = point.ToPointF();
                                _MinMaxHatch(arrayIP[k]);
                                if (k > 0)
                                {
                                    _AddHatchBoundaryLine(arrayIP[k - 1], arrayIP[k]);
                                    if (isOuter)
                                    {
                                        if (PrintFlag)
                                            ctlGraphics.DrawLine(shpen2, arrayIP[k - 1], arrayIP[k]);
                                    }
                                    else
                                    {
                                        if (PrintFlag)
                                            ctlGraphics.DrawLine(shpen, arrayIP[k - 1], arrayIP[k]);
                                    }
                                }

                                // While highlighting, small squares mark grip points: indices 0,
                                // 9, 18 and 27 for a full ellipse (only 0 exists with 6 samples),
                                // and the two end samples for a partial one.
                                if (OnHighLight || m_HighlightSquares)
                                {
                                    if (ang4 == ang5 || MathHelper.IsZero(Math.Abs(ang5 - ang4) - 2 * Math.PI, 0.001))
                                    {
                                        if (k == 0 || k == 9 || k == 18 || k == 27) //Punti notevoli solo in un cerchio
                                            _AddSmallSquare((float)(point.X), (float)(point.Y));
                                    }
                                    else if (k == 0 || k == arrayIP.Length - 1) //Punti notevoli in arco di  ellisse
                                        _AddSmallSquare((float)(point.X), (float)(point.Y));
                                }
                            }

                            // A full ellipse, 0 to 2π after the reset above, closes its figure
                            // with AddClosedCurve; a partial one stays an open curve.
                            if (isOuter)
                                if (ang4 == 0 && ang5 == 2 * Math.PI)
                                    PathAreaOuter[areaOuter].AddClosedCurve(arrayIP);
                                else
                                    PathAreaOuter[areaOuter].AddCurve(arrayIP);
                            else if (ang4 == 0 && ang5 == 2 * Math.PI)
                                PathAreaInner[areaInner].AddClosedCurve(arrayIP);
                            else
                                PathAreaInner[areaInner].AddCurve(arrayIP);
                            break;

                        case Entities.HatchBoundaryPath.EdgeType.Spline:

                            polyline = false;
                            // PointsArrayFromSpline supplies the points fed to AddCurve. A spline
                            // records no boundary segments and clears polyline, so its path is
                            // never rebuilt by chaining.
                            Entities.Spline spline = (Entities.Spline)entity.ConvertTo();

                            PointF[] controlPoints = PointsArrayFromSpline(spline);

                            if (isOuter)
                                PathAreaOuter[areaOuter].AddCurve(controlPoints);
                            else
                                PathAreaInner[areaInner].AddCurve(controlPoints);

                            // The control-point squares use m_DXFdoc.CurrentElevation as Z rather
                            // than the hatch elevation, and are transformed with the hatch normal.
                            if (OnHighLight || m_HighlightSquares)
                                for (int i = 0; i < spline.ControlPoints.Count; i++)
                                {
                                    point = _PointTransform(
                                        new Vector3(spline.ControlPoints[i].Position.X, spline.ControlPoints[i].Position.Y, m_DXFdoc.CurrentElevation),
                                        hatch.Normal);
                                    _AddSmallSquare((float)(point.X), (float)(point.Y), true);
                                }

                            break;
                    }
                }
            else
            {
                // Entity-based paths are never chained; their segments enter the GraphicsPath in
                // the entity's own vertex order.
                polyline = false;

                for (int i = 0; i <= path.Entities.Count - 1; i++)
                {
                    switch (path.Entities[i].Type)
                    {
                        case Entities.EntityType.LightWeightPolyline:

                            // Only vertex positions are read, so every segment here is straight.
                            // Segments run from vertex j-1 to vertex j, so n vertices give n-1
                            // segments before any closing one.
                            for (int j = 1; j < ((Entities.LwPolyline)path.Entities[i]).Vertexes.Count; j++)
                            {
                                vert = new Vector3(((Entities.LwPolyline)path.Entities[i]).Vertexes[j - 1].Position.X,
                                    ((Entities.LwPolyline)path.Entities[i]).Vertexes[j - 1].Position.Y,
                                    hatch.Elevation);
                                _FindDrawingExtensionHeader(vert);
                                point = _PointTransform(vert, hatch.Normal);
                                _FindDrawingExtensionFromPoint(point, false);
                                vert1.X = (float)point.X;
                                vert1.Y = (float)point.Y;
                                vert = new Vector3(((Entities.LwPolyline)path.Entities[i]).Vertexes[j].Position.X,
                                    ((Entities.LwPolyline)path.Entities[i]).Vertexes[j].Position.Y,
                                    hatch.Elevation);
                                _FindDrawingExtensionHeader(vert);
                                point = _PointTransform(vert, hatch.Normal);
                                _FindDrawingExtensionFromPoint(point, false);
                                vert2.X = (float)point.X;
                                vert2.Y = (float)point.Y;
                                if (vert1 != vert2)
                                {
                                    if (isOuter)
                                        PathAreaOuter[areaOuter].AddLine(vert1, vert2);
                                    else
                                    {
                                        PathAreaInner[areaInner].AddLine(vert1, vert2);
                                        _MinMaxHatch(vert1);
                                        _MinMaxHatch(vert2);
                                    }
                                }
                            }

                            // A closed polyline gets one more segment, from its last vertex back
                            // to the first; an open one leaves its figure open.
                            if (((Entities.LwPolyline)path.Entities[i]).IsClosed)
                            {
                                vert = new Vector3(
                                    ((Entities.LwPolyline)path.Entities[i])
                                    .Vertexes[((Entities.LwPolyline)path.Entities[i]).Vertexes.Count - 1].Position.X,
                                    ((Entities.LwPolyline)path.Entities[i])
                                    .Vertexes[((Entities.LwPolyline)path.Entities[i]).Vertexes.Count - 1].Position.Y,
                                    hatch.Elevation);
                                _FindDrawingExtensionHeader(vert);
                                point = _PointTransform(vert, hatch.Normal);
                                _FindDrawingExtensionFromPoint(point, false);
                                vert1.X = (float)point.X;
                                vert1.Y = (float)point.Y;
                                vert = new Vector3(
                                    ((Entities.LwPolyline)path.Entities[i]).Vertexes[0].Position.X,
                                    ((Entities.LwPolyline)path.Entities[i]).Vertexes[0].Position.Y,
                                    hatch.Elevation);
                                _FindDrawingExtensionHeader(vert);
                                point = _PointTransform(vert, hatch.Normal);
                                _FindDrawingExtensionFromPoint(point, false);
                                vert2.X = (float)point.X;
                                vert2.Y = (float)point.Y;
                                if (vert1 != vert2)
                                {
                                    if (isOuter)
                                        PathAreaOuter[areaOuter].AddLine(vert1, vert2);
                                    else
                                    {
                                        PathAreaInner[areaInner].AddLine(vert1, vert2);
                                        _MinMaxHatch(vert1);
                                        _MinMaxHatch(vert2);
                                    }
                                }
                            }

                            break;
                        case Entities.EntityType.Polyline:

                            // Handled exactly like the LwPolyline case above: straight segments
                            // between consecutive vertex positions, plus a closing segment when
                            // IsClosed.
                            for (int j = 1; j < ((Entities.Polyline)path.Entities[i]).Vertexes.Count; j++)
                            {
                                vert = new Vector3(((Entities.Polyline)path.Entities[i]).Vertexes[j - 1].Position.X,
                                    ((Entities.Polyline)path.Entities[i]).Vertexes[j - 1].Position.Y,
                                    hatch.Elevation);
                                _FindDrawingExtensionHeader(vert);
                                point = _PointTransform(vert, hatch.Normal);
                                _FindDrawingExtensionFromPoint(point, false);
                                vert1.X = (float)point.X;
                                vert1.Y = (float)point.Y;
                                vert = new Vector3(((Entities.Polyline)path.Entities[i]).Vertexes[j].Position.X,
                                    ((Entities.Polyline)path.Entities[i]).Vertexes[j].Position.Y,
                                    hatch.Elevation);
                                _FindDrawingExtensionHeader(vert);
                                point = _PointTransform(vert, hatch.Normal);
                                _FindDrawingExtensionFromPoint(point, false);
                                vert2.X = (float)point.X;
                                vert2.Y = (float)point.Y;
                                if (vert1 != vert2)
                                {
                                    if (isOuter)
                                        PathAreaOuter[areaOuter].AddLine(vert1, vert2);
                                    else
                                    {
                                        PathAreaInner[areaInner].AddLine(vert1, vert2);
                                        _MinMaxHatch(vert1);
                                        _MinMaxHatch(vert2);
                                    }
                                }
                            }

                            if (((Entities.Polyline)path.Entities[i]).IsClosed)
                            {
                                vert = new Vector3(
                                    ((Entities.Polyline)path.Entities[i])
                                    .Vertexes[((Entities.Polyline)path.Entities[i]).Vertexes.Count - 1].Position.X,
                                    ((Entities.Polyline)path.Entities[i])
                                    .Vertexes[((Entities.Polyline)path.Entities[i]).Vertexes.Count - 1].Position.Y,
                                    hatch.Elevation);
                                _FindDrawingExtensionHeader(vert);
                                point = _PointTransform(vert, hatch.Normal);
                                _FindDrawingExtensionFromPoint(point, false);
                                vert1.X = (float)point.X;
                                vert1.Y = (float)point.Y;
                                vert = new Vector3(
                                    ((Entities.Polyline)path.Entities[i]).Vertexes[0].Position.X,
                                    ((Entities.Polyline)path.Entities[i]).Vertexes[0].Position.Y,
                                    hatch.Elevation);
                                _FindDrawingExtensionHeader(vert);
                                point = _PointTransform(vert, hatch.Normal);
                                _FindDrawingExtensionFromPoint(point, false);
                                vert2.X = (float)point.X;
                                vert2.Y = (float)point.Y;
                                if (vert1 != vert2)
                                {
                                    if (isOuter)
                                        PathAreaOuter[areaOuter].AddLine(vert1, vert2);
                                    else
                                    {
                                        PathAreaInner[areaInner].AddLine(vert1, vert2);
                                        _MinMaxHatch(vert1);
                                        _MinMaxHatch(vert2);
                                    }
                                }
                            }

                            break;
                        // Line and Arc entities contribute nothing to an entity-based path.
                        case Entities.EntityType.Line:

                            break;
                        case Entities.EntityType.Arc:

                            break;
                        case Entities.EntityType.Circle:

                            // A circle is sampled every 10 degrees from 0 to 350 and added as a
                            // closed curve. Only the samples at 0, 90, 180 and 270 degrees feed
                            // _FindDrawingExtensionFromPoint.
                            polyline = false;
                            PointF[] arrayIP2 = new PointF[36];
                            for (int j = 0; j < arrayIP2.Length; j++)
                            {
                                vert = new Vector3(
                                    ((Entities.Circle)path.Entities[i]).Center.X +
                                    ((Entities.Circle)path.Entities[i]).Radius * Math.Cos(10 * j * (Math.PI / 180)),
                                    ((Entities.Circle)path.Entities[i]).Center.Y +
                                    ((Entities.Circle)path.Entities[i]).Radius * Math.Sin(10 * j * (Math.PI / 180)),
                                    hatch.Elevation);
                                _FindDrawingExtensionHeader(vert);
                                point = _PointTransform(vert, hatch.Normal);
                                arrayIP2[j].X = (float)point.X;
                                arrayIP2[j].Y = (float)point.Y;
                                _MinMaxHatch(arrayIP2[j]);
                                if (j == 0 || j == 9 || j == 18 || j == 27)
                                    _FindDrawingExtensionFromPoint(point, false);
                            }

                            if (isOuter)
                                PathAreaOuter[areaOuter].AddClosedCurve(arrayIP2);
                            else
                                PathAreaInner[areaInner].AddClosedCurve(arrayIP2);
                            break;
                    }
                }
            }

            // The recorded segments are reordered into a connected chain before they replace the
            // path. GraphicsPath.AddLine joins each new line to the end of the previous one in the
            // figure, so segments out of order would draw stray connecting lines.
            if (polyline)
            {
                // drawn marks the segments already in the chain; segment 0 seeds the chain and is
                // marked at once.
                bool[] drawn = new bool[HatchEdges.Count];
                for (int i = 0; i < drawn.Length; i++)
                    drawn[i] = false;

                List<_Line> vlines = new List<_Line>();
                vlines.Add(HatchEdges[0]);
                drawn[0] = true;
                int cont = 0;

                // Each pass appends exactly one segment, so N segments need N-1 passes. The cap of
                // 10000 passes therefore triggers only above 10001 segments; it raises OnError 999
                // and keeps the partial chain.
                do
                {
                    // found starts true and is cleared when a direct match is appended, so a true
                    // value after the scan means the nearest-segment fallback must run.
                    bool found = true;
                    double minimum_distance = 0.001;
                    cont++;
                    if (cont > 10000)
                    {
                        OnError(new ErrorEventArgs(999, @"Wrong hacth edges definition"));
                        break;
                    }

                    // Candidates are tested in index order against the chain's last segment, with
                    // a tolerance of 0.001, and the first match wins. The tests, in order: the
                    // candidate's start at the chain end; its end at the chain start (only for
                    // index 1, added reversed); its start at the chain start; its end at the chain
                    // end. The last two are added unreversed.
                    for (int i = 1; i < HatchEdges.Count; i++)
                    {
                        if (drawn[i]) continue;

                        if (_DistanceF(vlines[vlines.Count - 1].EndPoint, HatchEdges[i].StartPoint) < minimum_distance)
                        {
                            vlines.Add(HatchEdges[i]);
                            drawn[i] = true;
                            found = false;
                            break;
                        }

                        if (_DistanceF(vlines[vlines.Count - 1].StartPoint, HatchEdges[i].EndPoint) < minimum_distance &&
                            !drawn[i] && i == 1)
                        {
                            _Line li = new _Line();
                            li.StartPoint = HatchEdges[i].EndPoint;
                            li.EndPoint = HatchEdges[i].StartPoint;
                            vlines.Add(li);
                            drawn[i] = true;
                            found = false;
                            break;
                        }

                        if (_DistanceF(vlines[vlines.Count - 1].StartPoint, HatchEdges[i].StartPoint) <
                            minimum_distance && drawn[i] == false)
                        {
                            vlines.Add(HatchEdges[i]);
                            drawn[i] = true;
                            found = false;
                            break;
                        }

                        if (_DistanceF(vlines[vlines.Count - 1].EndPoint, HatchEdges[i].EndPoint) < minimum_distance &&
                            drawn[i] == false)
                        {
                            vlines.Add(HatchEdges[i]);
                            drawn[i] = true;
                            found = false;
                            break;
                        }
                    }

                    // With no direct match, the closest unused segment over the same four
                    // distances is appended instead, so gaps in the boundary are bridged rather
                    // than ending the chain. Only the end-to-start distance reverses the segment.
                    if (found)
                    {
                        double d = 0;
                        // minDistance starts at 1e10, so a candidate only wins if it is nearer
                        // than that. With no such candidate, iMin stays 0 and a default _Line is
                        // appended.
                        double minDistance = 1e10;
                        int iMin = 0;
                        _Line li = new _Line();
                        for (int i = 0; i < HatchEdges.Count; i++)
                        {
                            if (!drawn[i])
                            {
                                if (_DistanceF(vlines[vlines.Count - 1].EndPoint, HatchEdges[i].StartPoint) <
                                    minDistance)
                                {
                                    d = _DistanceF(vlines[vlines.Count - 1].EndPoint, HatchEdges[i].StartPoint);
                                    minDistance = d;
                                    iMin = i;
                                    li.StartPoint = HatchEdges[i].StartPoint;
                                    li.EndPoint = HatchEdges[i].EndPoint;
                                }

                                if (_DistanceF(vlines[vlines.Count - 1].StartPoint, HatchEdges[i].EndPoint) <
                                    minDistance)
                                {
                                    d = _DistanceF(vlines[vlines.Count - 1].StartPoint, HatchEdges[i].EndPoint);
                                    minDistance = d;
                                    iMin = i;
                                    li.StartPoint = HatchEdges[i].EndPoint;
                                    li.EndPoint = HatchEdges[i].StartPoint;
                                }

                                if (_DistanceF(vlines[vlines.Count - 1].StartPoint, HatchEdges[i].StartPoint) <
                                    minDistance)
                                {
                                    d = _DistanceF(vlines[vlines.Count - 1].StartPoint, HatchEdges[i].StartPoint);
                                    minDistance = d;
                                    iMin = i;
                                    li.StartPoint = HatchEdges[i].StartPoint;
                                    li.EndPoint = HatchEdges[i].EndPoint;
                                }

                                if (_DistanceF(vlines[vlines.Count - 1].EndPoint, HatchEdges[i].EndPoint) <
                                    minDistance)
                                {
                                    d = _DistanceF(vlines[vlines.Count - 1].EndPoint, HatchEdges[i].EndPoint);
                                    minDistance = d;
                                    iMin = i;
                                    li.StartPoint = HatchEdges[i].StartPoint;
                                    li.EndPoint = HatchEdges[i].EndPoint;
                                }
                            }
                        }
                        drawn[iMin] = true;
                        vlines.Add(li);
                    }
                } while (vlines.Count < HatchEdges.Count);

                // Reset discards the curves added earlier for this path, and the chained straight
                // segments replace them in chain order.
                if (isOuter)
                {
                    PathAreaOuter[areaOuter].Reset();
                    for (int i = 0; i < vlines.Count; i++)
                        PathAreaOuter[areaOuter].AddLine(vlines[i].StartPoint, vlines[i].EndPoint);
                }
                else
                {
                    PathAreaInner[areaInner].Reset();
                    for (int i = 0; i < vlines.Count; i++)
                        PathAreaInner[areaInner].AddLine(vlines[i].StartPoint, vlines[i].EndPoint);
                }
            }
        }

        // With no inner path there is no region to fill, and nothing below runs.
        if (PathAreaInner.Count() == 0) return;
        // Any path with more than 150000 points cancels the fill entirely. Inner paths are checked
        // from index 1, outer paths from index 0.
        bool isChecker = false;
        for (areaInner = 1; areaInner < PathAreaInner.Length; areaInner++)
        {
            if (PathAreaInner[areaInner].PointCount > 150000)
            {
                isChecker = true;
                break;
            }
        }

        for (int i = 0; i < PathAreaOuter.Length; i++)
        {
            if (PathAreaOuter[i].PointCount > 150000)
            {
                isChecker = true;
                break;
            }
        }

        if (isChecker) return;

        // Highlighting replaces myPen with a red pen of width Pwidth; the field keeps this pen
        // after the method returns.
        if (OnHighLight)
        {
            myPen = new Pen(Color.Red, Pwidth);
            myPen.Width = Pwidth;
        }

        // The fill region is the union of all non-empty inner paths minus every non-empty outer
        // path. Example: inner squares A and B plus an outer circle inside A give A ∪ B with the
        // circle cut out.
        Region rgn = PathRegion(PathAreaInner[0]);
        for (areaInner = 1; areaInner < PathAreaInner.Length; areaInner++)
            if (PathAreaInner[areaInner].PointCount != 0)
                rgn.Union(PathRegion(PathAreaInner[areaInner]));
        for (int i = 0; i < PathAreaOuter.Length; i++)
            if (PathAreaOuter[i].PointCount != 0)
                rgn.Exclude(PathRegion(PathAreaOuter[i]));

        if (hatch.Pattern.Name == "SOLID")
        {
            // A gradient is sized from rect, the region's bounding box on ctlGraphics. Its colors
            // are adjusted for transparency, inverted types and print mode before one of four
            // brush layouts is chosen.
            if (hatch.Pattern.GetType() == typeof(Entities.HatchGradientPattern))
            {
                RectangleF rect = rgn.GetBounds(ctlGraphics);
                GraphicsPath ellipsePath = new GraphicsPath();
                ellipsePath.AddEllipse(rect);
                GraphicsPath rectPath = new GraphicsPath();
                rectPath.AddRectangle(rect);
                // An exception anywhere in the gradient branch is swallowed. The region is then
                // left unfilled or partly filled, and the method continues with the island and
                // outline steps.
                try
                {
                    // This brush, built on the ellipse inscribed in the bounds, is the one used by
                    // the spherical types.
                    PathGradientBrush brush = new PathGradientBrush(ellipsePath);
                    PathGradientBrush brush2 = new PathGradientBrush(rectPath);

                    Color[] colors;

                    Entities.HatchGradientPatternType type =
                        ((Entities.HatchGradientPattern)hatch.Pattern).GradientType;
                    Color c1 = ((Entities.HatchGradientPattern)hatch.Pattern).Color1.ToColor();
                    Color c2 = ((Entities.HatchGradientPattern)hatch.Pattern).Color2.ToColor();

                    // A transparency of 0 to 100 becomes an alpha of 255 to 0. For example, 50
                    // gives 127. It is not applied while printing.
                    if (hatch.Transparency.Value > 0 && !OnPrinting)
                    {
                        c1 = Color.FromArgb((int)((100 - hatch.Transparency.Value) / 100.0 * 255), c1.R, c1.G, c1.B);
                        c2 = Color.FromArgb((int)((100 - hatch.Transparency.Value) / 100.0 * 255), c2.R, c2.G, c2.B);
                    }

                    switch (type)
                    {
                        // Inverted types swap the two colors. Both are re-read from the pattern,
                        // so for these types the alpha set above is dropped.
                        case Entities.HatchGradientPatternType.InvCylinder:
                        case Entities.HatchGradientPatternType.InvHemispherical:
                        case Entities.HatchGradientPatternType.InvSpherical:
                        case Entities.HatchGradientPatternType.InvCurved:
                            c2 = ((Entities.HatchGradientPattern)hatch.Pattern).Color1.ToColor();
                            c1 = ((Entities.HatchGradientPattern)hatch.Pattern).Color2.ToColor();
                            break;
                    }

                    //Brush obtained in print preview has some limit so we have to manage the color
                    if (OnPrinting)
                    {
                        // When printing, monochrome rendering forces c1 to black and c2 to white,
                        // grayscale converts both colors through _GetGrayValue, and color
                        // rendering leaves them unchanged.
                        switch (m_PlotRendering)
                        {
                            case PlotRenderingType.Color:

                                break;
                            case PlotRenderingType.Monochrome:
                                c2 = Color.White;
                                c1 = Color.Black;
                                break;
                            case PlotRenderingType.GrayScale:
                                c1 = _GetGrayValue(c1);
                                c2 = _GetGrayValue(c2);
                                break;
                        }
                    }

                    switch (type)
                    {
                        case Entities.HatchGradientPatternType.Linear:
                        case Entities.HatchGradientPatternType.Cylinder:
                        case Entities.HatchGradientPatternType.InvCylinder:
                            // The linear span runs along y = 0 from rect.X to the right edge of
                            // the bounds. Both ends are passed through Rotate with the pattern
                            // angle converted to radians.
                            Vector2 pt1 = new Vector2(rect.X, 0);
                            Vector2 pt2 = new Vector2(rect.X + rect.Width, 0);
                            pt1.Rotate(hatch.Pattern.Angle * (Math.PI / 180));
                            pt2.Rotate(hatch.Pattern.Angle * (Math.PI / 180));
                            LinearGradientBrush linearCylinder = new LinearGradientBrush(pt1.ToPointF(), pt2.ToPointF(), c1, c2);
                            linearCylinder.GammaCorrection = true;
                            // For the cylinder types, SetSigmaBellShape(0.5f) places c2 at the
                            // middle of the span, fading to c1 toward both ends.
                            if (type != Entities.HatchGradientPatternType.Linear)
                                linearCylinder.SetSigmaBellShape(0.5f);
                            // When the view is not along +Z and trans is not the identity, the
                            // brush is multiplied by trans's 2×2 block, passed with M21 and M12
                            // swapped, and offset to the transformed origin of the bounds.
                            if (ViewDirection != Vector3.UnitZ)
                                if (trans != Matrix.Identity)
                                {
                                    Vector3 pt = _PointTransform(new Vector3(rect.X, rect.Y, 0), hatch.Normal);
                                    System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix((float)trans.M11,
                                        (float)trans.M21, (float)trans.M12, (float)trans.M22, (float)pt.X, (float)pt.Y);
                                    linearCylinder.MultiplyTransform(matrix);
                                }

                            // An uncentered gradient is shifted left by the full width of the
                            // bounds.
                            if (!((Entities.HatchGradientPattern)hatch.Pattern).Centered)
                                linearCylinder.TranslateTransform(-rect.Width, 0);

                            ctlGraphics.FillRegion(linearCylinder, rgn);

                            break;
                        case Entities.HatchGradientPatternType.Hemispherical:
                        case Entities.HatchGradientPatternType.InvHemispherical:
                            // The hemispherical ellipse is twice the bounds' width and height,
                            // centered on the middle of the top edge of rect. Example: bounds
                            // (0,0,100,50) give an ellipse at (-50,-50,200,100) centered at
                            // (50,0).
                            GraphicsPath grphpath = new GraphicsPath();
                            RectangleF finalRect = new RectangleF(
                                rect.X - rect.Width / 2,
                                rect.Y - rect.Height,
                                rect.Width * 2,
                                rect.Height * 2);
                            grphpath.AddEllipse(finalRect);

                            PathGradientBrush linear = new PathGradientBrush(grphpath);
                            colors = new[] { c1 };
                            // The center color c2 fades to c1 at the rim, and FocusScales of 0.1
                            // keeps c2 solid over the innermost tenth.
                            linear.CenterColor = c2;
                            linear.SurroundColors = colors;
                            linear.FocusScales = new PointF(0.1f, 0.1f);

                            // The region is first filled solid with c1 because a PathGradientBrush
                            // paints nothing outside its own path, which would leave parts of the
                            // region bare.
                            ctlGraphics.FillRegion(new SolidBrush(c1), rgn);

                            if (ViewDirection != Vector3.UnitZ)
                                if (trans != Matrix.Identity)
                                {
                                    Vector3 pt = _PointTransform(new Vector3(rect.X, rect.Y, 0), hatch.Normal);
                                    System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix((float)trans.M11,
                                        (float)trans.M21, (float)trans.M12, (float)trans.M22, (float)pt.X, (float)pt.Y);
                                }

                            // An uncentered hemispherical gradient moves half the bounds' width to
                            // the left.
                            if (!((Entities.HatchGradientPattern)hatch.Pattern).Centered)
                                linear.TranslateTransform(-rect.Width / 2, 0);

                            ctlGraphics.FillRegion(linear, rgn);

                            break;
                        case Entities.HatchGradientPatternType.Spherical:
                        case Entities.HatchGradientPatternType.InvSpherical:

                            // The spherical types reuse the inscribed-ellipse brush with the same
                            // colors and focus. When uncentered, it is moved by (-width/2,
                            // +height/2).
                            colors = new[] { c1 };
                            brush.CenterColor = c2;
                            brush.SurroundColors = colors;
                            brush.FocusScales = new PointF(0.1f, 0.1f);
                            ctlGraphics.FillRegion(new SolidBrush(c1), rgn);

                            if (!((Entities.HatchGradientPattern)hatch.Pattern).Centered)
                                brush.TranslateTransform(-rect.Width / 2, rect.Height / 2);

                            ctlGraphics.FillRegion(brush, rgn);

                            break;
                        case Entities.HatchGradientPatternType.Curved:
                        case Entities.HatchGradientPatternType.InvCurved:
                            // The curved ellipse is three widths wide and two heights tall,
                            // centered on the middle of the top edge. Example: bounds (0,0,100,50)
                            // give (-100,-50,300,100), with the same solid c1 underlay for areas
                            // outside it.
                            GraphicsPath grphpath2 = new GraphicsPath();
                            RectangleF finalRect2 = new RectangleF(
                                rect.X - rect.Width,
                                rect.Y - rect.Height,
                                rect.Width * 3,
                                rect.Height * 2);
                            grphpath2.AddEllipse(finalRect2);

                            PathGradientBrush linear2 = new PathGradientBrush(grphpath2);
                            colors = new[] { c1 };
                            linear2.CenterColor = c2;
                            linear2.SurroundColors = colors;
                            linear2.FocusScales = new PointF(0.1f, 0.1f);

                            if (!((Entities.HatchGradientPattern)hatch.Pattern).Centered)
                                linear2.TranslateTransform(-rect.Width / 2, 0);

                            ctlGraphics.FillRegion(new SolidBrush(c1), rgn);
                            ctlGraphics.FillRegion(linear2, rgn);

                            break;
                    }
                }
                catch
                {
                }
            }
            else
            {
                // A plain SOLID hatch fills with the current pen color, which is the red highlight
                // pen when OnHighLight is set.
                SolidBrush myBrush = new SolidBrush(myPen.Color);
                ctlGraphics.FillRegion(myBrush, rgn);
            }
        }
        else
        {
            // Any other pattern name is drawn by DrawHatchPattern over the whole region.
            DrawHatchPattern(hatch.Pattern, rgn);
        }

        // An inner region that adds nothing when united with some outer region lies inside it, so
        // the exclusion above removed it; it is painted again here. Example: a square C inside a
        // circular hole of square A loses its fill to the hole and gets it back in this loop.
        for (areaInner = 0; areaInner < PathAreaInner.Length; areaInner++)
        {
            Region rgn2 = PathRegion(PathAreaInner[areaInner]);
            bool Empty = false;

            for (int i = 0; i < PathAreaOuter.Length; i++)
            {
                Region rgn3 = PathRegion(PathAreaOuter[i]);
                Region rgn4 = rgn3.Clone();
                rgn4.Union(rgn2);
                // Region.Equals compares the two regions on ctlGraphics; equality means rgn3
                // already covers all of rgn2.
                Empty = rgn3.Equals(rgn4, ctlGraphics);
                if (Empty) break;
            }

            if (Empty)
            {
                if (hatch.Pattern.Name == "SOLID")
                {
                    SolidBrush myBrush = new SolidBrush(myPen.Color);
                    ctlGraphics.FillRegion(myBrush, rgn2);
                }
                else
                {
                    // Associative hatches also outline the island with myPen before its pattern is
                    // drawn.
                    if (hatch.Associative)
                        ctlGraphics.DrawPath(myPen, PathAreaInner[areaInner]);
                    DrawHatchPattern(hatch.Pattern, rgn2);
                }
            }
        }

        // Inner paths whose boundary path, looked up by the inner-path index, carries entities are
        // outlined with the zero-width pen.
        for (areaInner = 0; areaInner < PathAreaInner.Length; areaInner++)
        {
            if (hatch.BoundaryPaths[areaInner].Entities.Count > 0)
                ctlGraphics.DrawPath(pen, PathAreaInner[areaInner]);
        }

        // The hatch extensions take the fill region's bounds as measured on ctlGraphics, at Z 0.
        RectangleF bd = rgn.GetBounds(ctlGraphics);
        hatch.MinExtension = new Vector3(bd.X, bd.Y, 0);
        hatch.MaxExtension = new Vector3((bd.X + bd.Width), (bd.Y + bd.Height), 0);

        // clean up:
        rgn.Dispose();
    }
}
