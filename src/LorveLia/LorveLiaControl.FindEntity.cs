/*
 * Picks the drawing entity nearest to a cursor position by measuring, in world units, how far each
 * visible entity lies from that point and keeping the closest one. A single method walks the given
 * entities twice. The first pass covers every supported type except hatches: outlined shapes use
 * point-to-segment distances, and filled or boxed shapes use a point-inside test that counts as
 * distance zero. Only when nothing was close enough does the second pass look at hatches, testing
 * the cursor against their boundary paths. The entities behind dimensions and tables, and the
 * pieces of regions, are searched by calling the method again on those child entities. A winner
 * must lie strictly closer than the cursor pick size converted to world units; otherwise null is
 * returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Vector2 = LorveLia.Vector2;
using Vector3 = LorveLia.Vector3;

namespace LorveLia;

public partial class LorveLiaControl : UserControl
{
    #region Methods

    /// <summary>
    ///     Looks for the DXF object under the cursor in the given "Position" parameter
    /// </summary>
    private Entities.EntityObject _FindEntity(IEnumerable<Entities.EntityObject> Entities, Vector2 Position,
        Vector3 InsertPosition, Vector3 InsertScale, double InsertRotation = 0, bool escludeDim = false,
        bool onlyLocked = false)
    {
        // The document's Modified flag is read here and written back after the first pass.
        // Whatever the search changes in the document, such as the layer flags copied in the
        // Dimension case, Modified therefore ends up with the value it had on entry.
        var _Modified = m_DXFdoc.Modified;
        var _WorldUnitSize = diagVideo / 1000;
        // Pick tolerance in world units: the cursor selection size converted by PixelToWorld. Both
        // return checks compare the best distance against it, and the Arc case also passes it to
        // PointOnArc2D.
        _WorldUnitSize = PixelToWorld(m_CursorSelectionSize);
        // P1 is the cursor point that every distance is measured against. P3 and P4 are reused as
        // the end points of whichever segment is being tested.
        var P1 = Position;
        var P3 = new Vector3();
        var P4 = new Vector3();
        var distance1 = 0.0;
        Entities.EntityObject retEntity = null;
        var tempPoints = new Vector2[] { };
        // minDistance starts at 1e+20, so any first measured distance replaces it. Each update
        // uses <=, so on equal distances the later entity in the sequence replaces the earlier
        // one. Inside tests set it to 0, after which only another distance of exactly 0 can take
        // over.
        var minDistance = 1e+20;
        foreach (var entity1 in Entities)
        {
            // Normal picking accepts an entity only when it and its layer are visible and the
            // layer is neither frozen nor locked. With onlyLocked the rule is replaced outright:
            // only the layer's locked flag counts, so a hidden entity or a frozen layer still
            // passes as long as the layer is locked.
            var entVisible = entity1.IsVisible && !entity1.Layer.IsFrozen && !entity1.Layer.IsLocked &&
                             entity1.Layer.IsVisible;
            if (onlyLocked) entVisible = entity1.Layer.IsLocked;
            if (!entVisible)
                continue;
            // Each case measures the distance from P1 to the entity and lowers minDistance when
            // that distance is not larger. Segment-based cases pass their points through
            // _PointTransform with the entity's normal before measuring. Box-based cases run a
            // point-in-polygon test and record distance 0 on a hit. A continue skips the entity
            // without changing the best match.
            switch (entity1.Type)
            {
                case LorveLia.Entities.EntityType.Point:
                    var point = (Entities.Point)entity1;
                    // The point's own position is compared directly: the insert offset is added,
                    // the result is transformed, and then the plain 2D distance to the cursor is
                    // taken.
                    P3 = point.Position + InsertPosition;
                    P3 = _PointTransform(P3, entity1.Normal);
                    distance1 = Vector2.Distance(P1, P3.ToVector2());
                    if (distance1 <= minDistance)
                    {
                        minDistance = distance1;
                        retEntity = entity1;
                    }

                    // For display modes drawn with a circle or a square, the drawn symbol of size
                    // pointsize is also tested, so touching the symbol selects the point. Other
                    // modes rely only on the centre distance above.
                    switch (m_DXFdoc.DrawingVariables.PdMode)
                    {
                        case Header.PointShape.CircleDot:
                        case Header.PointShape.CircleEmpty:
                        case Header.PointShape.CirclePlus:
                        case Header.PointShape.CircleCross:
                        case Header.PointShape.CircleLine:
                        case Header.PointShape.SquareDot:
                        case Header.PointShape.SquareEmpty:
                        case Header.PointShape.SquarePlus:
                        case Header.PointShape.SquareCross:
                        case Header.PointShape.SquareLine:
                        case Header.PointShape.CircleSquareDot:
                        case Header.PointShape.CircleSquareEmpty:
                        case Header.PointShape.CircleSquarePlus:
                        case Header.PointShape.CircleSquareCross:
                        case Header.PointShape.CircleSquareLine:
                        {
                            // Eight points on a circle of radius pointsize around the point. The
                            // step is 360 / 8 = 45 degrees converted to radians, so i = 0..7 gives
                            // 0, 45, ..., 315 degrees.
                            tempPoints = new Vector2[8];
                            var _incrementAngle = 360 / tempPoints.Length * MathHelper.DEG2RAD;
                            for (var i = 0; i < tempPoints.Length; i++)
                            {
                                var _centerPoint = new Vector3(point.Position.X, point.Position.Y, point.Position.Z);
                                var _point = new Vector3(_centerPoint.X + pointsize * Math.Cos(_incrementAngle * i),
                                    _centerPoint.Y + pointsize * Math.Sin(_incrementAngle * i), _centerPoint.Z);
                                _point = _PointTransform(_point, Vector3.UnitZ);
                                tempPoints[i] = _point.ToVector2();
                            }

                            // Consecutive ring points form segments. On the last index, 7, the
                            // pair becomes (7, 0), which closes the ring with eight segments in
                            // all.
                            for (var i = 0; i < tempPoints.Length; i++)
                            {
                                var p1 = i;
                                var p2 = i + 1;
                                if (i == tempPoints.Length - 1)
                                {
                                    p1 = tempPoints.Length - 1;
                                    p2 = 0;
                                }

                                P3 = new Vector3(tempPoints[p1].X, tempPoints[p1].Y, 0) + InsertPosition;
                                P4 = new Vector3(tempPoints[p2].X, tempPoints[p2].Y, 0) + InsertPosition;
                                // PointOnLine2D serves throughout as the distance from the cursor
                                // to the segment P3–P4 in the plane.
                                distance1 = MathHelper.PointOnLine2D(new Vector3(P1.X, P1.Y, 0), P3, P4);
                                if (distance1 <= minDistance)
                                {
                                    minDistance = distance1;
                                    retEntity = entity1;
                                }
                            }

                            // Two horizontal edges, at y - pointsize and y + pointsize, each span
                            // x - pointsize to x + pointsize and cover the bottom and top of a
                            // square symbol.
                            P3 = new Vector3(point.Position.X - pointsize, point.Position.Y - pointsize,
                                point.Position.Z);
                            P4 = new Vector3(point.Position.X + pointsize, point.Position.Y - pointsize,
                                point.Position.Z);
                            distance1 = MathHelper.PointOnLine2D(new Vector3(P1.X, P1.Y, 0), P3, P4);
                            if (distance1 <= minDistance)
                            {
                                minDistance = distance1;
                                retEntity = entity1;
                            }
                            P3 = new Vector3(point.Position.X + pointsize, point.Position.Y + pointsize,
                                point.Position.Z);
                            P4 = new Vector3(point.Position.X - pointsize, point.Position.Y + pointsize,
                                point.Position.Z);
                            distance1 = MathHelper.PointOnLine2D(new Vector3(P1.X, P1.Y, 0), P3, P4);
                            if (distance1 <= minDistance)
                            {
                                minDistance = distance1;
                                retEntity = entity1;
                            }

                            break;
                        }
                    }

                    break;
                case LorveLia.Entities.EntityType.Line:
                    var line = (Entities.Line)entity1;
                    // Both end points get the insert offset and the entity-normal transform before
                    // the segment distance is taken.
                    P3 = line.StartPoint + InsertPosition;
                    P4 = line.EndPoint + InsertPosition;
                    P3 = _PointTransform(P3, entity1.Normal);
                    P4 = _PointTransform(P4, entity1.Normal);
                    distance1 = MathHelper.PointOnLine2D(new Vector3(P1.X, P1.Y, 0), P3, P4);
                    if (distance1 <= minDistance)
                    {
                        minDistance = distance1;
                        retEntity = entity1;
                    }

                    break;

                case LorveLia.Entities.EntityType.Arc:
                    var arc = (Entities.Arc)entity1;
                    // When the view looks along +Z, the arc is measured analytically by
                    // PointOnArc2D, which also receives the pick tolerance. Other view directions
                    // fall back to sampling the arc as a polyline.
                    if (ViewDirection == Vector3.UnitZ)
                    {
                        distance1 = MathHelper.PointOnArc2D(new Vector3(P1.X, P1.Y, 0), arc.Center + InsertPosition,
                            arc.Radius, arc.StartAngle, arc.EndAngle, _WorldUnitSize);
                        if (distance1 <= minDistance)
                        {
                            minDistance = distance1;
                            retEntity = entity1;
                        }
                    }
                    else
                    {
                        // The arc centre's Z becomes the height of every sampled point. The
                        // nearest segment distance is gathered in _tempDistance and then compared
                        // once against minDistance.
                        var _Height = arc.Center.Z;
                        var numberofsegments = (int)Math.Abs(arc.EndAngle - arc.StartAngle);
                        if (numberofsegments < 36) numberofsegments = 36;
                        numberofsegments = 36;
                        var _tempDistance = 1e+20;
                        // ToPolyline turns the arc into sampled vertexes. Each pair of neighbours,
                        // with the last paired back to the first, is tested as a segment.
                        var arcPoints = arc.ToPolyline(numberofsegments).Vertexes.ToArray();
                        for (var i2 = 0; i2 < arcPoints.Count(); i2++)
                        {
                            var p1 = i2;
                            var p2 = i2 + 1;
                            if (i2 == arcPoints.Count() - 1)
                            {
                                p1 = arcPoints.Count() - 1;
                                p2 = 0;
                            }

                            P3 = new Vector3(arcPoints[p1].Position.X, arcPoints[p1].Position.Y, _Height) +
                                 InsertPosition;
                            P4 = new Vector3(arcPoints[p2].Position.X, arcPoints[p2].Position.Y, _Height) +
                                 InsertPosition;
                            P3 = _PointTransform(P3, entity1.Normal);
                            P4 = _PointTransform(P4, entity1.Normal);
                            distance1 = MathHelper.PointOnLine2D(new Vector3(P1.X, P1.Y, _Height), P3, P4);
                            if (distance1 <= _tempDistance) _tempDistance = distance1;
                        }

                        if (_tempDistance <= minDistance)
                        {
                            minDistance = _tempDistance;
                            retEntity = entity1;
                        }
                    }

                    break;

                case LorveLia.Entities.EntityType.LightWeightPolyline:
                    var lwpolyline = (Entities.LwPolyline)entity1;
                    // An empty polyline has nothing to measure and is skipped without touching
                    // minDistance.
                    if (lwpolyline.Vertexes.Count <= 0) continue;
                    var lwpolylinePoints = new Vector2[lwpolyline.Vertexes.Count];
                    // The vertexes carry only 2D positions, so the polyline's Elevation is used as
                    // the Z of every point.
                    var _val = lwpolyline.Elevation;
                    for (var i3 = 0; i3 < lwpolyline.Vertexes.Count; i3++)
                    {
                        // Raw vertex positions are collected for the centre test after the loop.
                        // They do not include the insert offset.
                        lwpolylinePoints[i3] = lwpolyline.Vertexes[i3].Position;

                        // The segment runs from vertex p1 to vertex p2. On a closed polyline the
                        // last vertex pairs with vertex 0.
                        var p1 = i3;
                        var p2 = i3 + 1;
                        if (p2 >= lwpolyline.Vertexes.Count) p2 = 0;
                        if (lwpolyline.IsClosed == false && p2 == 0) p2 = 1;

                        P3 = new Vector3(lwpolyline.Vertexes[p1].Position.X, lwpolyline.Vertexes[p1].Position.Y, _val) +
                             InsertPosition;
                        P4 = new Vector3(lwpolyline.Vertexes[p2].Position.X, lwpolyline.Vertexes[p2].Position.Y, _val) +
                             InsertPosition;
                        P3 = _PointTransform(P3, entity1.Normal);
                        P4 = _PointTransform(P4, entity1.Normal);
                        // The bulge stored on the segment's start vertex decides its shape: zero
                        // means a straight segment, and any other value an arc between the two
                        // vertexes.
                        var _bulge = lwpolyline.Vertexes[p1].Bulge;
                        if (MathHelper.IsZero(_bulge))
                        {
                            // For the straight-segment test the cursor takes the elevation as its
                            // Z.
                            distance1 = MathHelper.PointOnLine2D(new Vector3(P1.X, P1.Y, _val), P3, P4);
                            if (distance1 <= minDistance)
                            {
                                minDistance = distance1;
                                retEntity = entity1;
                            }
                        }
                        else
                        {
                            // For a bulge arc, the end points are rebuilt without the normal
                            // transform, so BulgeParam derives the arc centre, radius and start
                            // and end angles from plane coordinates. The transform is applied
                            // later to each sampled arc point.
                            P3 = new Vector3(lwpolyline.Vertexes[p1].Position.X, lwpolyline.Vertexes[p1].Position.Y,
                                _val) + InsertPosition;
                            P4 = new Vector3(lwpolyline.Vertexes[p2].Position.X, lwpolyline.Vertexes[p2].Position.Y,
                                _val) + InsertPosition;
                            var _PzP2 = P3.ToVector2();
                            var _PzP3 = P4.ToVector2();
                            MathHelper.BulgeParam(_PzP2, _PzP3, _bulge, out var cen, out var radius, out var ang1,
                                out var ang2);
                            // The bulge arc is rebuilt as an Arc at the polyline's elevation and
                            // sampled into 36 segments. Each neighbouring pair of samples is then
                            // tested like a straight segment.
                            var _arcpoly = new Entities.Arc(new Vector3(cen.X, cen.Y, _val), radius, ang1, ang2)
                                .ToPolyline(36).Vertexes.ToArray();
                            for (var i4 = 0; i4 < _arcpoly.Count(); i4++)
                            {
                                var p3 = i4;
                                var p4 = i4 + 1;
                                if (i4 == _arcpoly.Count() - 1)
                                {
                                    p3 = _arcpoly.Count() - 1;
                                    p4 = 0;
                                }

                                P3 = new Vector3(_arcpoly[p3].Position.X, _arcpoly[p3].Position.Y, _val) + InsertPosition;
                                P4 = new Vector3(_arcpoly[p4].Position.X, _arcpoly[p4].Position.Y, _val) + InsertPosition;
                                P3 = _PointTransform(P3, entity1.Normal);
                                P4 = _PointTransform(P4, entity1.Normal);
                                distance1 = MathHelper.PointOnLine2D(new Vector3(P1.X, P1.Y, _val), P3, P4);
                                if (distance1 <= minDistance)
                                {
                                    minDistance = distance1;
                                    retEntity = entity1;
                                }
                            }
                        }
                    }

                    // In a top view, a closed polyline can also be picked near its middle: the
                    // distance from the cursor to the polygon centre of its raw vertexes competes
                    // like any edge distance. lwpolylinePoints is fully filled by then, because
                    // the loop above visits every vertex.
                    if (ViewDirection == Vector3.UnitZ && lwpolyline.IsClosed)
                    {
                        var _cp = MathHelper.PolygonCenter(lwpolylinePoints);
                        distance1 = Math.Abs(Vector2.Distance(P1, _cp));
                        if (distance1 <= minDistance)
                        {
                            minDistance = distance1;
                            retEntity = entity1;
                        }
                    }

                    break;
                case LorveLia.Entities.EntityType.Circle:
                {
                    // In a top view, a circle is picked either near its rim, using |radius -
                    // distance to centre|, or near its centre, and both distances compete for
                    // minDistance. Example: with radius 10, a cursor 9.8 from the centre gives 0.2
                    // for the rim test.
                    if (ViewDirection == Vector3.UnitZ)
                    {
                        var circle1 = (Entities.Circle)entity1;
                        P3 = circle1.Center + InsertPosition;
                        P3 = _PointTransform(P3, entity1.Normal);
                        distance1 = Math.Abs(circle1.Radius - Vector2.Distance(P1, circle1.Center.ToVector2()));
                        if (distance1 <= minDistance)
                        {
                            minDistance = distance1;
                            retEntity = entity1;
                        }

                        distance1 = Math.Abs(Vector2.Distance(P1, circle1.Center.ToVector2()));
                        if (distance1 <= minDistance)
                        {
                            minDistance = distance1;
                            retEntity = entity1;
                        }
                    }
                    else
                    {
                        // Other views sample the circle into a 36-segment polyline at the centre's
                        // Z and test each segment, the last one closing back to the first sample.
                        var circle = (Entities.Circle)entity1;
                        var circlePoints = circle.ToPolyline(36).Vertexes.ToArray();
                        for (var i5 = 0; i5 < circlePoints.Count(); i5++)
                        {
                            var p1 = i5;
                            var p2 = i5 + 1;
                            if (i5 == circlePoints.Count() - 1)
                            {
                                p1 = circlePoints.Count() - 1;
                                p2 = 0;
                            }

                            P3 = new Vector3(circlePoints[p1].Position.X, circlePoints[p1].Position.Y,
                                circle.Center.Z) + InsertPosition;
                            P4 = new Vector3(circlePoints[p2].Position.X, circlePoints[p2].Position.Y,
                                circle.Center.Z) + InsertPosition;
                            P3 = _PointTransform(P3, entity1.Normal);
                            P4 = _PointTransform(P4, entity1.Normal);
                            distance1 =
                                MathHelper.PointOnLine2D(new Vector3(P1.X, P1.Y, circle.Center.Z), P3, P4);
                            if (distance1 <= minDistance)
                            {
                                minDistance = distance1;
                                retEntity = entity1;
                            }
                        }
                    }

                    break;
                }
                case LorveLia.Entities.EntityType.PolyfaceMesh:
                {
                    var polyface = (Entities.PolyfaceMesh)entity1;
                    for (var i6 = 0; i6 < polyface.Faces.Count; i6++)
                    {
                        // _WCSpoints holds each face's corner locations after the mesh-normal
                        // transform, in face-vertex order, so the edge loops below can index it by
                        // the same position.
                        var _WCSpoints = new Vector3[polyface.Faces[i6].VertexIndexes.Count];
                        var _Spoints = new PointF[polyface.Faces[i6].VertexIndexes.Count];

                        for (var i7 = 0; i7 < polyface.Faces[i6].VertexIndexes.Count; i7++)
                        {
                            // Face vertex indexes are 1-based and may be negative; Math.Abs and -
                            // 1 turn them into a 0-based index into Vertexes. Example: index -3
                            // selects Vertexes[2].
                            var _p = Math.Abs(polyface.Faces[i6].VertexIndexes[i7]) - 1;
                            var _loc = polyface.Vertexes[_p].Location;
                            _loc = _PointTransform(_loc, polyface.Normal);
                            _WCSpoints[i7] = _loc;
                            _Spoints[i7].X = (float)_loc.X;
                            _Spoints[i7].Y = (float)_loc.Y;
                        }

                        for (var i8 = 0; i8 < polyface.Faces[i6].VertexIndexes.Count - 1; i8++)
                        {
                            // A negative index marks the edge starting at that vertex as
                            // invisible, following the DXF polyface convention, so such an edge
                            // cannot be picked.
                            if (polyface.Faces[i6].VertexIndexes[i8] < 0) continue;

                            distance1 = MathHelper.PointOnLine2D(new Vector3(P1.X, P1.Y, 0), _WCSpoints[i8],
                                _WCSpoints[i8 + 1]);
                            if (distance1 <= minDistance)
                            {
                                minDistance = distance1;
                                retEntity = entity1;
                            }
                        }

                        // The closing edge from the last corner back to corner 0 is tested only
                        // when the last index is not negative.
                        if (!(polyface.Faces[i6].VertexIndexes[polyface.Faces[i6].VertexIndexes.Count - 1] >= 0))
                            continue;

                        distance1 =
                            MathHelper.PointOnLine2D(new Vector3(P1.X, P1.Y, 0),
                                _WCSpoints[polyface.Faces[i6].VertexIndexes.Count - 1], _WCSpoints[0]);
                        if (!(distance1 <= minDistance)) continue;
                        minDistance = distance1;
                        retEntity = entity1;
                    }

                    break;
                }
                case LorveLia.Entities.EntityType.Polyline:
                {
                    var polyline = (Entities.Polyline)entity1;
                    // This follows the same walk as the lightweight polyline: Elevation gives Z,
                    // and the start vertex's bulge chooses between a straight segment and a
                    // 36-segment sampled arc. This type has no centre test.
                    if (polyline.Vertexes.Count == 0) continue;
                    var _Elev = polyline.Elevation;
                    for (var i9 = 0; i9 < polyline.Vertexes.Count; i9++)
                    {
                        var p1 = i9;
                        var p2 = i9 + 1;
                        if (p2 >= polyline.Vertexes.Count) p2 = 0;
                        if (polyline.IsClosed == false && p2 == 0) p2 = 1;

                        P3 = new Vector3(polyline.Vertexes[p1].Position.X, polyline.Vertexes[p1].Position.Y, _Elev) +
                             InsertPosition;
                        P4 = new Vector3(polyline.Vertexes[p2].Position.X, polyline.Vertexes[p2].Position.Y, _Elev) +
                             InsertPosition;
                        P3 = _PointTransform(P3, entity1.Normal);
                        P4 = _PointTransform(P4, entity1.Normal);

                        var _bulge = polyline.Vertexes[p1].Bulge;
                        if (MathHelper.IsZero(_bulge))
                        {
                            distance1 = MathHelper.PointOnLine2D(new Vector3(P1.X, P1.Y, _Elev), P3, P4);
                            if (distance1 <= minDistance)
                            {
                                minDistance = distance1;
                                retEntity = entity1;
                            }
                        }
                        else
                        {
                            P3 = new Vector3(polyline.Vertexes[p1].Position.X, polyline.Vertexes[p1].Position.Y, _Elev) +
                                 InsertPosition;
                            P4 = new Vector3(polyline.Vertexes[p2].Position.X, polyline.Vertexes[p2].Position.Y, _Elev) +
                                 InsertPosition;
                            var _PzP2 = P3.ToVector2();
                            var _PzP3 = P4.ToVector2();
                            MathHelper.BulgeParam(_PzP2, _PzP3, _bulge, out var cen, out var radius, out var ang1,
                                out var ang2);
                            var _arcpoly = new Entities.Arc(new Vector3(cen.X, cen.Y, _Elev), radius, ang1, ang2)
                                .ToPolyline(36).Vertexes.ToArray();
                            for (var i10 = 0; i10 < _arcpoly.Count(); i10++)
                            {
                                var p3 = i10;
                                var p4 = i10 + 1;
                                if (i10 == _arcpoly.Count() - 1)
                                {
                                    p3 = _arcpoly.Count() - 1;
                                    p4 = 0;
                                }

                                P3 = new Vector3(_arcpoly[p3].Position.X, _arcpoly[p3].Position.Y, _Elev) +
                                     InsertPosition;
                                P4 = new Vector3(_arcpoly[p4].Position.X, _arcpoly[p4].Position.Y, _Elev) +
                                     InsertPosition;
                                P3 = _PointTransform(P3, entity1.Normal);
                                P4 = _PointTransform(P4, entity1.Normal);
                                distance1 = MathHelper.PointOnLine2D(new Vector3(P1.X, P1.Y, _Elev), P3, P4);
                                if (distance1 <= minDistance)
                                {
                                    minDistance = distance1;
                                    retEntity = entity1;
                                }
                            }
                        }
                    }

                    break;
                }
                case LorveLia.Entities.EntityType.Spline:
                {
                    var spline = (Entities.Spline)entity1;
                    // The number passed to PolygonalVertexes follows the knot count but is clamped
                    // to 20..500: 8 knots give 20, 120 knots give 120, and 800 knots give 500.
                    var _Interval = spline.Knots.Count;
                    if (_Interval < 20) _Interval = 20;
                    if (_Interval > 500) _Interval = 500;
                    var splinePoints = spline.PolygonalVertexes(_Interval);
                    for (var i11 = 0; i11 < splinePoints.Count() - 1; i11++)
                    {
                        var p1 = i11;
                        var p2 = i11 + 1;
                        // The wrap check compares against the number of sampled points. Since the
                        // loop stops one short of the end, p2 normally stays at i11 + 1.
                        if (p2 >= splinePoints.Count()) p2 = 0;
                        if (spline.IsClosed == false && p2 == 0) p2 = 1;

                        // Spline samples are full 3D points, so the insert offset is added to them
                        // directly.
                        P3 = splinePoints[p1] + InsertPosition;
                        P4 = splinePoints[p2] + InsertPosition;
                        P3 = _PointTransform(P3, entity1.Normal);
                        P4 = _PointTransform(P4, entity1.Normal);
                        distance1 = MathHelper.PointOnLine2D(new Vector3(P1.X, P1.Y, 0), P3, P4);
                        if (distance1 <= minDistance)
                        {
                            minDistance = distance1;
                            retEntity = entity1;
                        }
                    }

                    break;
                }
                case LorveLia.Entities.EntityType.Text:
                {
                    // Text and attribute definitions are left out when escludeDim is set, and so
                    // are dimensions further down.
                    if (escludeDim) continue;
                    var text = (Entities.Text)entity1;
                    // The text's extents rectangle, with corners in the order min-min, max-min,
                    // max-max, min-max, is transformed by the entity normal and tested as a
                    // polygon. A cursor inside counts as distance 0 and leaves the switch;
                    // outside, continue skips the entity.
                    tempPoints = new Vector2[4];
                    var p1 = new Vector3(text.MinExtension.X, text.MinExtension.Y, 0);
                    var p2 = new Vector3(text.MaxExtension.X, text.MinExtension.Y, 0);
                    var p3 = new Vector3(text.MaxExtension.X, text.MaxExtension.Y, 0);
                    var p4 = new Vector3(text.MinExtension.X, text.MaxExtension.Y, 0);
                    p1 = _PointTransform(p1, entity1.Normal);
                    p2 = _PointTransform(p2, entity1.Normal);
                    p3 = _PointTransform(p3, entity1.Normal);
                    p4 = _PointTransform(p4, entity1.Normal);
                    tempPoints[0] = p1.ToVector2();
                    tempPoints[1] = p2.ToVector2();
                    tempPoints[2] = p3.ToVector2();
                    tempPoints[3] = p4.ToVector2();
                    if (!MathHelper.PointInPolygon(tempPoints, P1)) continue;
                    minDistance = 0.0;
                    retEntity = entity1;
                    break;
                }
                case LorveLia.Entities.EntityType.AttributeDefinition:
                {
                    if (escludeDim) continue;
                    // Same extents-box polygon test as Text.
                    var attdef = (Entities.AttributeDefinition)entity1;
                    tempPoints = new Vector2[4];
                    var v1 = new Vector3(attdef.MinExtension.X, attdef.MinExtension.Y, 0);
                    var v2 = new Vector3(attdef.MaxExtension.X, attdef.MinExtension.Y, 0);
                    var v3 = new Vector3(attdef.MaxExtension.X, attdef.MaxExtension.Y, 0);
                    var v4 = new Vector3(attdef.MinExtension.X, attdef.MaxExtension.Y, 0);
                    v1 = _PointTransform(v1, entity1.Normal);
                    v2 = _PointTransform(v2, entity1.Normal);
                    v3 = _PointTransform(v3, entity1.Normal);
                    v4 = _PointTransform(v4, entity1.Normal);
                    tempPoints[0] = v1.ToVector2();
                    tempPoints[1] = v2.ToVector2();
                    tempPoints[2] = v3.ToVector2();
                    tempPoints[3] = v4.ToVector2();
                    if (!MathHelper.PointInPolygon(tempPoints, P1)) continue;
                    minDistance = 0.0;
                    retEntity = entity1;
                    break;
                }
                case LorveLia.Entities.EntityType.Dimension:
                {
                    if (escludeDim) continue;
                    // A dimension is searched through the entities of its block, which are handed
                    // to a recursive call. The layer of each block entity first receives the
                    // dimension layer's visible, frozen, locked and reserved flags, so the nested
                    // visibility filter follows the dimension's layer.
                    var entities = new Collections.EntityCollection();
                    foreach (var ent in m_DXFdoc.Blocks[((Entities.Dimension)entity1).Block.Name].Entities)
                    {
                        ent.Layer.IsVisible = entity1.Layer.IsVisible;
                        ent.Layer.IsFrozen = entity1.Layer.IsFrozen;
                        ent.Layer.IsLocked = entity1.Layer.IsLocked;
                        ent.Layer.IsReserved = entity1.Layer.IsReserved;
                        entities.Add(ent);
                    }

                    // The nested search uses a zero insert offset and zero scale and applies its
                    // own tolerance check. Any non-null result makes the whole dimension count as
                    // a hit at distance 0. The nested call writes Modified back itself before
                    // returning.
                    if (_FindEntity(entities, Position, Vector3.Zero, Vector3.Zero) == null) continue;
                    minDistance = 0.0;
                    retEntity = entity1;
                    break;
                }
                case LorveLia.Entities.EntityType.Ellipse:
                {
                    var ellipse = (Entities.Ellipse)entity1;
                    // The ellipse is sampled into a 36-segment polyline, and each sample's Z is
                    // taken as 0.
                    var elpoints = ellipse.ToPolyline(36).Vertexes.ToArray();
                    for (var i12 = 0; i12 < elpoints.Count(); i12++)
                    {
                        var p1 = i12;
                        var p2 = i12 + 1;
                        if (i12 == elpoints.Count() - 1)
                        {
                            p1 = elpoints.Count() - 1;
                            p2 = 0;
                        }

                        P3 = new Vector3(elpoints[p1].Position.X, elpoints[p1].Position.Y, 0) + InsertPosition;
                        P4 = new Vector3(elpoints[p2].Position.X, elpoints[p2].Position.Y, 0) + InsertPosition;
                        P3 = _PointTransform(P3, entity1.Normal);
                        P4 = _PointTransform(P4, entity1.Normal);
                        distance1 = MathHelper.PointOnLine2D(new Vector3(P1.X, P1.Y, 0), P3, P4);
                        if (distance1 <= minDistance)
                        {
                            minDistance = distance1;
                            retEntity = entity1;
                        }
                    }

                    break;
                }
                case LorveLia.Entities.EntityType.Face3D:
                {
                    // A 3D face is tested as the quadrilateral of its four vertexes after the
                    // normal transform; a cursor inside counts as distance 0.
                    var face3d = (Entities.Face3D)entity1;
                    tempPoints = new Vector2[4];
                    var p1 = face3d.FirstVertex;
                    var p2 = face3d.SecondVertex;
                    var p3 = face3d.ThirdVertex;
                    var p4 = face3d.FourthVertex;
                    p1 = _PointTransform(p1, entity1.Normal);
                    p2 = _PointTransform(p2, entity1.Normal);
                    p3 = _PointTransform(p3, entity1.Normal);
                    p4 = _PointTransform(p4, entity1.Normal);
                    tempPoints[0] = p1.ToVector2();
                    tempPoints[1] = p2.ToVector2();
                    tempPoints[2] = p3.ToVector2();
                    tempPoints[3] = p4.ToVector2();
                    if (!MathHelper.PointInPolygon(tempPoints, P1)) continue;
                    minDistance = 0.0;
                    retEntity = entity1;
                    break;
                }
                case LorveLia.Entities.EntityType.Image:
                {
                    var image = (Entities.Image)entity1;
                    // Image corners start at Position and span Width along X and Height along Y
                    // before any rotation.
                    var p1 = image.Position;
                    var p2 = new Vector3(image.Position.X + image.Width, image.Position.Y, 0);
                    var p3 = new Vector3(image.Position.X + image.Width, image.Position.Y + image.Height, 0);
                    var p4 = new Vector3(image.Position.X, image.Position.Y + image.Height, 0);
                    p1 = _PointTransform(p1, entity1.Normal);
                    p2 = _PointTransform(p2, entity1.Normal);
                    p3 = _PointTransform(p3, entity1.Normal);
                    p4 = _PointTransform(p4, entity1.Normal);
                    // A non-zero Rotation, in degrees, turns each transformed corner about
                    // Position around Z. Subtracting and re-adding Position is skipped when
                    // Position is the origin, where it would change nothing. Example: with an
                    // identity transform, Rotation 90 moves the corner at Position + (Width, 0) to
                    // Position + (0, Width).
                    if (image.Rotation != 0)
                    {
                        if (image.Position != Vector3.Zero) p1 -= image.Position;
                        p1 = Matrix.RotationZ(image.Rotation * MathHelper.DEG2RAD) * p1;
                        if (image.Position != Vector3.Zero) p1 += image.Position;
                        if (image.Position != Vector3.Zero) p2 -= image.Position;
                        p2 = Matrix.RotationZ(image.Rotation * MathHelper.DEG2RAD) * p2;
                        if (image.Position != Vector3.Zero) p2 += image.Position;
                        if (image.Position != Vector3.Zero) p3 -= image.Position;
                        p3 = Matrix.RotationZ(image.Rotation * MathHelper.DEG2RAD) * p3;
                        if (image.Position != Vector3.Zero) p3 += image.Position;
                        if (image.Position != Vector3.Zero) p4 -= image.Position;
                        p4 = Matrix.RotationZ(image.Rotation * MathHelper.DEG2RAD) * p4;
                        if (image.Position != Vector3.Zero) p4 += image.Position;
                    }

                    tempPoints = new Vector2[4];
                    tempPoints[0] = p1.ToVector2();
                    tempPoints[1] = p2.ToVector2();
                    tempPoints[2] = p3.ToVector2();
                    tempPoints[3] = p4.ToVector2();
                    // The corners are tested as a polygon in the order built above.
                    if (!MathHelper.PointInPolygon(tempPoints, P1)) continue;
                    minDistance = 0.0;
                    retEntity = entity1;
                    break;
                }
                case LorveLia.Entities.EntityType.Viewport:
                {
                    var vp = (Entities.Viewport)entity1;
                    // The corners are listed in order around the rectangle, starting at the min
                    // corner. This order decides the polygon that PointInPolygon receives.
                    var p1 = new Vector3(vp.Center.X - vp.Width / 2, vp.Center.Y - vp.Height / 2, 0);
                    var p2 = new Vector3(vp.Center.X + vp.Width / 2, vp.Center.Y - vp.Height / 2, 0);
                    var p3 = new Vector3(vp.Width / 2 + vp.Center.X, vp.Height / 2 + vp.Center.Y, 0);
                    var p4 = new Vector3(vp.Center.X - vp.Width / 2, vp.Center.Y + vp.Height / 2, 0);
                    // Viewport corners are transformed with the +Z normal rather than the entity's
                    // normal.
                    p1 = _PointTransform(p1, Vector3.UnitZ);
                    p2 = _PointTransform(p2, Vector3.UnitZ);
                    p3 = _PointTransform(p3, Vector3.UnitZ);
                    p4 = _PointTransform(p4, Vector3.UnitZ);
                    tempPoints = new Vector2[4];
                    tempPoints[0] = p1.ToVector2();
                    tempPoints[1] = p2.ToVector2();
                    tempPoints[2] = p3.ToVector2();
                    tempPoints[3] = p4.ToVector2();
                    if (!MathHelper.PointInPolygon(tempPoints, P1)) continue;
                    minDistance = 0.0;
                    retEntity = entity1;
                    break;
                }
                case LorveLia.Entities.EntityType.Ole2Frame:
                {
                    var oleframe = (Entities.Ole2Frame)entity1;
                    // An OLE frame is hit when the cursor lies in the rectangle spanned by its
                    // start and end points.
                    if (!MathHelper.PointInRectangle(P1, oleframe.StartPoint.ToVector2(),
                            oleframe.EndPoint.ToVector2())) continue;
                    minDistance = 0.0;
                    retEntity = entity1;
                    break;
                }
                case LorveLia.Entities.EntityType.Insert:
                {
                    // An insert is skipped when its block is missing or the document's Blocks has
                    // no entry under the block's name. Otherwise its extents box is tested as
                    // stored, with no insert offset or normal transform.
                    if (((Entities.Insert)entity1).Block == null ||
                        m_DXFdoc.Blocks[((Entities.Insert)entity1).Block.Name] == null) continue;
                    var insert = (Entities.Insert)entity1;
                    tempPoints = new Vector2[4];
                    tempPoints[0] = new Vector2(insert.MinExtension.X, insert.MinExtension.Y);
                    tempPoints[1] = new Vector2(insert.MaxExtension.X, insert.MinExtension.Y);
                    tempPoints[2] = new Vector2(insert.MaxExtension.X, insert.MaxExtension.Y);
                    tempPoints[3] = new Vector2(insert.MinExtension.X, insert.MaxExtension.Y);
                    if (!MathHelper.PointInPolygon(tempPoints, P1)) continue;
                    minDistance = 0.0;
                    retEntity = entity1;
                    break;
                }
                case LorveLia.Entities.EntityType.AcadTable:
                {
                    // A table is searched through the entities of its block. The cursor is moved
                    // into the table's frame by subtracting the table's position, and the nested
                    // call uses a zero offset and unit scale.
                    var entities = new Collections.EntityCollection();
                    foreach (var ent in m_DXFdoc.Blocks[((Entities.AcadTable)entity1).Block.Name].Entities)
                        entities.Add(ent);
                    if (_FindEntity(entities, Position - ((Entities.AcadTable)entity1).Position.ToVector2(),
                            Vector3.Zero, new Vector3(1, 1, 1)) == null) continue;
                    minDistance = 0.0;
                    retEntity = entity1;
                    break;
                }
                case LorveLia.Entities.EntityType.Leader:
                    var leader = (Entities.Leader)entity1;
                    // Each pair of consecutive leader vertexes forms a segment at Z 0.
                    for (var i13 = 0; i13 < leader.Vertexes.Count - 1; i13++)
                    {
                        P3 = new Vector3(leader.Vertexes[i13].X, leader.Vertexes[i13].Y, 0) + InsertPosition;
                        P4 = new Vector3(leader.Vertexes[i13 + 1].X, leader.Vertexes[i13 + 1].Y, 0) + InsertPosition;
                        P3 = _PointTransform(P3, entity1.Normal);
                        P4 = _PointTransform(P4, entity1.Normal);
                        distance1 = MathHelper.PointOnLine2D(new Vector3(P1.X, P1.Y, 0), P3, P4);
                        if (distance1 <= minDistance)
                        {
                            minDistance = distance1;
                            retEntity = entity1;
                        }

                        // With a hook line, the segment from the last vertex to Hook is also
                        // tested, with Hook shifted along X by (ArrowSize + ExtLineExtend) *
                        // TextHeight. Example: ArrowSize 0.18, ExtLineExtend 0.18 and TextHeight
                        // 2.5 give a shift of 0.9.
                        if (!leader.HasHookline) continue;
                        P3 = new Vector3(leader.Vertexes[leader.Vertexes.Count - 1].X,
                            leader.Vertexes[leader.Vertexes.Count - 1].Y, 0) + InsertPosition;
                        P4 = leader.Hook.ToVector3() + new Vector3(
                            (leader.Style.ArrowSize + leader.Style.ExtLineExtend) * leader.Style.TextHeight, 0,
                            0);
                        P3 = _PointTransform(P3, entity1.Normal);
                        P4 = _PointTransform(P4, entity1.Normal);
                        distance1 = MathHelper.PointOnLine2D(new Vector3(P1.X, P1.Y, 0), P3, P4);
                        if (distance1 <= minDistance)
                        {
                            minDistance = distance1;
                            retEntity = entity1;
                        }
                    }

                    break;
                case LorveLia.Entities.EntityType.Mesh:
                    var mesh = (Entities.Mesh)entity1;
                    // Mesh vertexes are taken in stored order, and each consecutive pair forms a
                    // segment at Z 0.
                    for (var i14 = 0; i14 < mesh.Vertexes.Count - 1; i14++)
                    {
                        P3 = new Vector3(mesh.Vertexes[i14].X, mesh.Vertexes[i14].Y, 0) + InsertPosition;
                        P4 = new Vector3(mesh.Vertexes[i14 + 1].X, mesh.Vertexes[i14 + 1].Y, 0) + InsertPosition;
                        P3 = _PointTransform(P3, entity1.Normal);
                        P4 = _PointTransform(P4, entity1.Normal);
                        distance1 = MathHelper.PointOnLine2D(new Vector3(P1.X, P1.Y, 0), P3, P4);
                        if (distance1 <= minDistance)
                        {
                            minDistance = distance1;
                            retEntity = entity1;
                        }
                    }

                    break;
                case LorveLia.Entities.EntityType.MLine:
                {
                    var mline = (Entities.MLine)entity1;
                    // index and index_alt choose which two elements are measured, by their
                    // position in each vertex's Distances list. Top and Bottom both use elements 0
                    // and 1, and Zero uses 1 and 0. Any other justification leaves both at 0.
                    byte index = 0;
                    byte index_alt = 0;

                    switch (mline.Justification)
                    {
                        case LorveLia.Entities.MLineJustification.Top:
                            index_alt = 1;
                            index = 0;
                            break;
                        case LorveLia.Entities.MLineJustification.Bottom:
                            index_alt = 1;
                            index = 0;
                            break;
                        case LorveLia.Entities.MLineJustification.Zero:
                            index_alt = 0;
                            index = 1;
                            break;
                    }

                    for (var i15 = 0; i15 < mline.Vertexes.Count - 1; i15++)
                    {
                        // Each element's line point is the vertex Location moved along its Miter
                        // by the first offset in that element's Distances. Example: Location (10,
                        // 0), Miter (0, 1) and offset 0.5 give (10, 0.5).
                        P3 = new Vector3(mline.Vertexes[i15].Location.X +
                                         mline.Vertexes[i15].Distances[index][0] * mline.Vertexes[i15].Miter.X,
                            mline.Vertexes[i15].Location.Y +
                            mline.Vertexes[i15].Distances[index][0] * mline.Vertexes[i15].Miter.Y,
                            mline.Elevation);
                        P4 = new Vector3(
                            mline.Vertexes[i15 + 1].Location.X +
                            mline.Vertexes[i15 + 1].Distances[index][0] * mline.Vertexes[i15 + 1].Miter.X,
                            mline.Vertexes[i15 + 1].Location.Y +
                            mline.Vertexes[i15 + 1].Distances[index][0] * mline.Vertexes[i15 + 1].Miter.Y,
                            mline.Elevation);
                        P3 = _PointTransform(P3, entity1.Normal);
                        P4 = _PointTransform(P4, entity1.Normal);
                        distance1 = MathHelper.PointOnLine2D(new Vector3(P1.X, P1.Y, 0), P3, P4);
                        if (distance1 <= minDistance)
                        {
                            minDistance = distance1;
                            retEntity = entity1;
                        }

                        // The same vertex pair is measured again for the second element,
                        // index_alt.
                        P3 = new Vector3(mline.Vertexes[i15].Location.X +
                                         mline.Vertexes[i15].Distances[index_alt][0] * mline.Vertexes[i15].Miter.X,
                            mline.Vertexes[i15].Location.Y +
                            mline.Vertexes[i15].Distances[index_alt][0] * mline.Vertexes[i15].Miter.Y,
                            mline.Elevation);
                        P4 = new Vector3(mline.Vertexes[i15 + 1].Location.X +
                                         mline.Vertexes[i15 + 1].Distances[index_alt][0] * mline.Vertexes[i15 + 1].Miter.X,
                            mline.Vertexes[i15 + 1].Location.Y +
                            mline.Vertexes[i15 + 1].Distances[index_alt][0] * mline.Vertexes[i15 + 1].Miter.Y,
                            mline.Elevation);
                        P3 = _PointTransform(P3, entity1.Normal);
                        P4 = _PointTransform(P4, entity1.Normal);
                        distance1 = MathHelper.PointOnLine2D(new Vector3(P1.X, P1.Y, 0), P3, P4);
                        if (distance1 <= minDistance)
                        {
                            minDistance = distance1;
                            retEntity = entity1;
                        }
                    }

                    // For a closed MLine, both elements also get a closing segment from the last
                    // vertex back to vertex 0.
                    if (!((Entities.MLine)entity1).IsClosed) continue;
                    P3 = new Vector3(
                        mline.Vertexes[mline.Vertexes.Count - 1].Location.X + mline
                                                                              .Vertexes[mline.Vertexes.Count - 1]
                                                                              .Distances[index][0] *
                                                                              mline.Vertexes[mline.Vertexes.Count - 1]
                                                                                  .Miter.X,
                        mline.Vertexes[mline.Vertexes.Count - 1].Location.Y + mline
                                                                              .Vertexes[mline.Vertexes.Count - 1]
                                                                              .Distances[index][0] *
                                                                              mline.Vertexes[mline.Vertexes.Count - 1]
                                                                                  .Miter.Y,
                        mline.Elevation);
                    P4 = new Vector3(mline.Vertexes[0].Location.X + mline.Vertexes[0].Distances[index][0] * mline
                                         .Vertexes[0].Miter.X,
                        mline.Vertexes[0].Location.Y + mline.Vertexes[0].Distances[index][0] * mline.Vertexes[0].Miter
                                                                                                .Y, mline.Elevation);
                    P3 = _PointTransform(P3, entity1.Normal);
                    P4 = _PointTransform(P4, entity1.Normal);
                    distance1 = MathHelper.PointOnLine2D(new Vector3(P1.X, P1.Y, 0), P3, P4);
                    if (distance1 <= minDistance)
                    {
                        minDistance = distance1;
                        retEntity = entity1;
                    }

                    P3 = new Vector3(
                        mline.Vertexes[mline.Vertexes.Count - 1].Location.X + mline
                                                                              .Vertexes[mline.Vertexes.Count - 1]
                                                                              .Distances[index_alt][0] * mline
                                                                              .Vertexes[mline.Vertexes.Count - 1].Miter.X,
                        mline.Vertexes[mline.Vertexes.Count - 1].Location.Y + mline
                                                                              .Vertexes[mline.Vertexes.Count - 1]
                                                                              .Distances[index_alt][0] * mline
                                                                              .Vertexes[mline.Vertexes.Count - 1].Miter.Y,
                        mline.Elevation);
                    P4 = new Vector3(mline.Vertexes[0].Location.X + mline.Vertexes[0].Distances[index_alt][0] * mline
                                         .Vertexes[0].Miter.X,
                        mline.Vertexes[0].Location.Y + mline.Vertexes[0].Distances[index_alt][0] * mline.Vertexes[0]
                                                                                                    .Miter.Y,
                        mline.Elevation);
                    P3 = _PointTransform(P3, entity1.Normal);
                    P4 = _PointTransform(P4, entity1.Normal);
                    distance1 = MathHelper.PointOnLine2D(new Vector3(P1.X, P1.Y, 0), P3, P4);
                    if (distance1 <= minDistance)
                    {
                        minDistance = distance1;
                        retEntity = entity1;
                    }

                    break;
                }
                case LorveLia.Entities.EntityType.MText:
                {
                    var mtext = (Entities.MText)entity1;
                    tempPoints = new Vector2[4];
                    // MText uses the same extents-box polygon test as Text, but escludeDim does
                    // not leave it out.
                    var p1 = new Vector3(mtext.MinExtension.X, mtext.MinExtension.Y, 0);
                    var p2 = new Vector3(mtext.MaxExtension.X, mtext.MinExtension.Y, 0);
                    var p3 = new Vector3(mtext.MaxExtension.X, mtext.MaxExtension.Y, 0);
                    var p4 = new Vector3(mtext.MinExtension.X, mtext.MaxExtension.Y, 0);
                    p1 = _PointTransform(p1, entity1.Normal);
                    p2 = _PointTransform(p2, entity1.Normal);
                    p3 = _PointTransform(p3, entity1.Normal);
                    p4 = _PointTransform(p4, entity1.Normal);
                    tempPoints[0] = p1.ToVector2();
                    tempPoints[1] = p2.ToVector2();
                    tempPoints[2] = p3.ToVector2();
                    tempPoints[3] = p4.ToVector2();
                    if (!MathHelper.PointInPolygon(tempPoints, P1)) continue;
                    minDistance = 0.0;
                    retEntity = entity1;
                    break;
                }
                case LorveLia.Entities.EntityType.Ray:
                    // A ray is turned into a finite line that starts at Origin and runs diagVideo
                    // long at the angle from AngleBetween, so the ordinary segment helpers apply.
                    var line5 = new Entities.Line();
                    var P2 = new Vector2();
                    var radians = 0.0;
                    radians = Vector3.AngleBetween(((Entities.Ray)entity1).Origin,
                        ((Entities.Ray)entity1).Origin + ((Entities.Ray)entity1).Direction);
                    line5.StartPoint = ((Entities.Ray)entity1).Origin;
                    line5.EndPoint = new Vector3(
                        ((Entities.Ray)entity1).Origin.X + diagVideo * Math.Cos(radians),
                        ((Entities.Ray)entity1).Origin.Y + diagVideo * Math.Sin(radians), 0);
                    P3 = _PointTransform(line5.StartPoint, Vector3.UnitZ);
                    P4 = _PointTransform(line5.EndPoint, Vector3.UnitZ);
                    // FootPerpendicular gives the cursor's foot on the line through P3 and P4. The
                    // foot counts only when PointOnLine2D places it within 0.01 of the segment;
                    // then the distance runs from the foot to the cursor, and otherwise it is
                    // 1e+20.
                    P2 = MathHelper.FootPerpendicular(P3.ToVector2(), P4.ToVector2(), Position);
                    if (MathHelper.IsZero(MathHelper.PointOnLine2D(P2.ToVector3(), P3, P4), 0.01))
                        distance1 = Vector2.Distance(P2, Position);
                    else
                        distance1 = 1e+20;
                    if (distance1 <= minDistance)
                    {
                        minDistance = distance1;
                        retEntity = entity1;
                    }

                    break;
                case LorveLia.Entities.EntityType.Region:
                    // A region is hit, at distance 0, when the recursive search over its
                    // RegionEntities returns any entity.
                    if (_FindEntity(((Entities.Region)entity1).RegionEntities(), Position, Vector3.Zero,
                            new Vector3(1, 1, 1)) == null) continue;
                    minDistance = 0.0;
                    retEntity = entity1;
                    break;
                case LorveLia.Entities.EntityType.Solid:
                {
                    // Solid here, and Trace below, use the same four-vertex polygon test as
                    // Face3D.
                    var solid = (Entities.Solid)entity1;
                    tempPoints = new Vector2[4];
                    var p1 = solid.FirstVertex;
                    var p2 = solid.SecondVertex;
                    var p3 = solid.ThirdVertex;
                    var p4 = solid.FourthVertex;
                    p1 = _PointTransform(p1, entity1.Normal);
                    p2 = _PointTransform(p2, entity1.Normal);
                    p3 = _PointTransform(p3, entity1.Normal);
                    p4 = _PointTransform(p4, entity1.Normal);
                    tempPoints[0] = p1.ToVector2();
                    tempPoints[1] = p2.ToVector2();
                    tempPoints[2] = p3.ToVector2();
                    tempPoints[3] = p4.ToVector2();
                    if (!MathHelper.PointInPolygon(tempPoints, P1)) continue;
                    minDistance = 0.0;
                    retEntity = entity1;
                    break;
                }
                case LorveLia.Entities.EntityType.Tolerance:
                {
                    var tolerance = (Entities.Tolerance)entity1;
                    if (!MathHelper.PointInRectangle(P1, tolerance.MinExtension.ToVector2(),
                            tolerance.MaxExtension.ToVector2())) continue;
                    minDistance = 0.0;
                    retEntity = entity1;
                    break;
                }
                case LorveLia.Entities.EntityType.Trace:
                {
                    var trace = (Entities.Trace)entity1;
                    tempPoints = new Vector2[4];
                    var p1 = trace.FirstVertex;
                    var p2 = trace.SecondVertex;
                    var p3 = trace.ThirdVertex;
                    var p4 = trace.FourthVertex;
                    p1 = _PointTransform(p1, entity1.Normal);
                    p2 = _PointTransform(p2, entity1.Normal);
                    p3 = _PointTransform(p3, entity1.Normal);
                    p4 = _PointTransform(p4, entity1.Normal);
                    tempPoints[0] = p1.ToVector2();
                    tempPoints[1] = p2.ToVector2();
                    tempPoints[2] = p3.ToVector2();
                    tempPoints[3] = p4.ToVector2();
                    if (!MathHelper.PointInPolygon(tempPoints, P1)) continue;
                    minDistance = 0.0;
                    retEntity = entity1;
                    break;
                }
                case LorveLia.Entities.EntityType.Underlay:
                {
                    var underlay = (Entities.Underlay)entity1;
                    var insertp1 = underlay.Position;
                    // The underlay is sized from a PNG in the temp folder named after its Handle.
                    // Without that file the underlay cannot be hit and is skipped.
                    var fullFileName = Path.GetTempPath() + "tmppdfpng" + underlay.Handle + ".png";
                    if (!File.Exists(fullFileName)) continue;
                    double sizeX = 0;
                    double sizeY = 0;
                    // The size in drawing units is pixels divided by the bitmap's DPI, times the
                    // underlay scale; a zero resolution leaves that size at 0. Example: 1700
                    // pixels at 200 DPI with scale 2 give 17. The using block releases the file
                    // once the size is read.
                    using (var bmp = new Bitmap(fullFileName))
                    {
                        if (bmp.HorizontalResolution != 0) sizeX = bmp.Width / bmp.HorizontalResolution * underlay.Scale.X;
                        if (bmp.VerticalResolution != 0) sizeY = bmp.Height / bmp.VerticalResolution * underlay.Scale.Y;
                    }
                    var insertp2 = new Vector3(underlay.Position.X + sizeX, underlay.Position.Y, 0);
                    var insertp3 = new Vector3(underlay.Position.X + sizeX, underlay.Position.Y + sizeY, 0);
                    var insertp4 = new Vector3(underlay.Position.X, underlay.Position.Y + sizeY, 0);
                    insertp1 = _PointTransform(insertp1, entity1.Normal);
                    insertp2 = _PointTransform(insertp2, entity1.Normal);
                    insertp3 = _PointTransform(insertp3, entity1.Normal);
                    insertp4 = _PointTransform(insertp4, entity1.Normal);
                    // Rotation works as for images: each transformed corner turns about Position
                    // by Rotation degrees.
                    if (underlay.Rotation != 0)
                    {
                        if (underlay.Position != Vector3.Zero) insertp1 -= underlay.Position;
                        insertp1 = Matrix.RotationZ(underlay.Rotation * MathHelper.DEG2RAD) * insertp1;
                        if (underlay.Position != Vector3.Zero) insertp1 += underlay.Position;
                        if (underlay.Position != Vector3.Zero) insertp2 -= underlay.Position;
                        insertp2 = Matrix.RotationZ(underlay.Rotation * MathHelper.DEG2RAD) * insertp2;
                        if (underlay.Position != Vector3.Zero) insertp2 += underlay.Position;
                        if (underlay.Position != Vector3.Zero) insertp3 -= underlay.Position;
                        insertp3 = Matrix.RotationZ(underlay.Rotation * MathHelper.DEG2RAD) * insertp3;
                        if (underlay.Position != Vector3.Zero) insertp3 += underlay.Position;
                        if (underlay.Position != Vector3.Zero) insertp4 -= underlay.Position;
                        insertp4 = Matrix.RotationZ(underlay.Rotation * MathHelper.DEG2RAD) * insertp4;
                        if (underlay.Position != Vector3.Zero) insertp4 += underlay.Position;
                    }

                    tempPoints = new Vector2[4];
                    tempPoints[0] = insertp1.ToVector2();
                    tempPoints[1] = insertp2.ToVector2();
                    tempPoints[2] = insertp3.ToVector2();
                    tempPoints[3] = insertp4.ToVector2();
                    if (!MathHelper.PointInPolygon(tempPoints, P1)) continue;
                    minDistance = 0.0;
                    retEntity = entity1;
                    break;
                }
                case LorveLia.Entities.EntityType.Wipeout:
                    var wipeout = (Entities.Wipeout)entity1;
                    // Each pair of consecutive clipping-boundary vertexes forms a segment at Z 0,
                    // offset by the insert position.
                    for (var i16 = 0; i16 < wipeout.ClippingBoundary.Vertexes.Count - 1; i16++)
                    {
                        P3 = new Vector3(wipeout.ClippingBoundary.Vertexes[i16].X,
                            wipeout.ClippingBoundary.Vertexes[i16].Y, 0) + InsertPosition;
                        P4 = new Vector3(wipeout.ClippingBoundary.Vertexes[i16 + 1].X,
                            wipeout.ClippingBoundary.Vertexes[i16 + 1].Y, 0) + InsertPosition;
                        P3 = _PointTransform(P3, entity1.Normal);
                        P4 = _PointTransform(P4, entity1.Normal);
                        distance1 = MathHelper.PointOnLine2D(new Vector3(P1.X, P1.Y, 0), P3, P4);
                        if (distance1 <= minDistance)
                        {
                            minDistance = distance1;
                            retEntity = entity1;
                        }
                    }

                    break;
                case LorveLia.Entities.EntityType.XLine:
                    // An xline is turned into a segment running diagVideo from Origin in each
                    // direction, the second end using the angle plus pi. Unlike the ray, the foot
                    // of the perpendicular is used with no on-segment check.
                    var xline = new Entities.Line();
                    radians = Vector3.AngleBetween(((Entities.XLine)entity1).Origin,
                        ((Entities.XLine)entity1).Origin + ((Entities.XLine)entity1).Direction);
                    xline.StartPoint = new Vector3(
                        ((Entities.XLine)entity1).Origin.X + diagVideo * Math.Cos(radians),
                        ((Entities.XLine)entity1).Origin.Y + diagVideo * Math.Sin(radians), 0);
                    xline.EndPoint = new Vector3(
                        ((Entities.XLine)entity1).Origin.X +
                        diagVideo * Math.Cos(radians + Math.PI),
                        ((Entities.XLine)entity1).Origin.Y +
                        diagVideo * Math.Sin(radians + Math.PI), 0);
                    P3 = _PointTransform(xline.StartPoint, Vector3.UnitZ);
                    P4 = _PointTransform(xline.EndPoint, Vector3.UnitZ);
                    P2 = MathHelper.FootPerpendicular(P3.ToVector2(), P4.ToVector2(), Position);
                    distance1 = Vector2.Distance(P2, Position);
                    if (distance1 <= minDistance)
                    {
                        minDistance = distance1;
                        retEntity = entity1;
                    }

                    break;
            }
        }

        // Modified is written back here, before the hatch pass and either return.
        m_DXFdoc.Modified = _Modified;
        // The first-pass result is returned only when the best distance is strictly below the pick
        // tolerance. Example: with a tolerance of 0.5, a best edge at 0.3 returns its entity,
        // while a best of 0.7, like an empty input, falls through to the hatch pass.
        if (minDistance < _WorldUnitSize) return retEntity;

        // Hatches are searched only after everything else missed, so a line or text lying over a
        // hatch wins. minDistance is reset, and a hatch can only become the result by containing
        // the cursor, which sets it to 0.
        minDistance = 1e+20;
        foreach (var entity1 in Entities)
            if (entity1.Type == LorveLia.Entities.EntityType.Hatch)
            {
                var entVisible = entity1.IsVisible && !entity1.Layer.IsFrozen && !entity1.Layer.IsLocked &&
                                 entity1.Layer.IsVisible;
                // Same visibility rule as the first pass, including the onlyLocked override.
                if (onlyLocked) entVisible = entity1.Layer.IsLocked;
                if (!entVisible)
                    continue;
                // Each boundary path that has edges is examined. Line and arc edges are gathered
                // into one outline in vertices, which is tested after all the path's edges are
                // read. Polyline, ellipse and spline edges are each tested as their own polygon
                // and clear hatchboundary, which stops the gathered outline from being tested for
                // that path.
                foreach (var boundaryPath in ((Entities.Hatch)entity1).BoundaryPaths)
                    if (boundaryPath.Edges.Count > 0)
                    {
                        var hatchboundary = true;
                        // vertices starts empty for every path, so outlines from different paths
                        // never mix.
                        var vertices = new Vector2[] { };
                        foreach (var edge in boundaryPath.Edges)
                            switch (edge.Type)
                            {
                                case LorveLia.Entities.HatchBoundaryPath.EdgeType.Polyline:
                                    // A polyline edge with 1000 or more vertexes is left out. The
                                    // break comes before hatchboundary is cleared, so such a path
                                    // can still be tested through its line and arc edges.
                                    if (((Entities.LwPolyline)edge.ConvertTo()).Vertexes.Count >= 1000) break;
                                    tempPoints =
                                        new Vector2[((Entities.LwPolyline)edge.ConvertTo()).Vertexes.Count];
                                    for (var i17 = 0;
                                         i17 <
                                         ((Entities.LwPolyline)edge.ConvertTo()).Vertexes.Count;
                                         i17++)
                                        tempPoints[i17] =
                                            new Vector2(
                                                ((Entities.LwPolyline)edge.ConvertTo()).Vertexes[i17].Position.X,
                                                ((Entities.LwPolyline)edge.ConvertTo()).Vertexes[i17].Position.Y);
                                    // hatchboundary is cleared before the inside test, so the
                                    // gathered outline is skipped whether or not this polyline
                                    // contains the cursor.
                                    hatchboundary = false;
                                    if (!MathHelper.PointInPolygon(tempPoints, P1)) break;
                                    minDistance = 0.0;
                                    retEntity = entity1;

                                    break;
                                case LorveLia.Entities.HatchBoundaryPath.EdgeType.Line:
                                    // Each line edge adds its start and end points to the outline,
                                    // in edge order.
                                    Array.Resize(ref vertices, vertices.Length + 2);
                                    vertices[vertices.Length - 2] =
                                        ((Entities.Line)edge.ConvertTo()).StartPoint.ToVector2();
                                    vertices[vertices.Length - 1] =
                                        ((Entities.Line)edge.ConvertTo()).EndPoint.ToVector2();
                                    break;
                                case LorveLia.Entities.HatchBoundaryPath.EdgeType.Arc:
                                    // An arc edge adds the vertexes of its 10-segment polyline to
                                    // the outline.
                                    var tmpvert = ((Entities.Arc)edge.ConvertTo()).ToPolyline(10).Vertexes;
                                    // The array grows by the arc's point count, and the arc
                                    // points fill its tail.
                                    Array.Resize(ref vertices, vertices.Length + tmpvert.Count);
                                    // The array grows by the arc's point count, and the arc points
                                    // fill its tail.
                                    for (var i18 = 0; i18 < tmpvert.Count; i18++)
                                        vertices[vertices.Length - tmpvert.Count + i18] =
                                            new Vector2(tmpvert[i18].Position.X, tmpvert[i18].Position.Y);
                                    break;
                                case LorveLia.Entities.HatchBoundaryPath.EdgeType.Ellipse:
                                    // Ellipse edges and spline edges are both sampled with 18
                                    // segments, and each is tested on its own.
                                    var tempVert = ((Entities.Ellipse)edge.ConvertTo()).ToPolyline(18).Vertexes;
                                    tempPoints = new Vector2[tempVert.Count];
                                    hatchboundary = false;
                                    for (var i19 = 0; i19 < tempVert.Count; i19++)
                                        tempPoints[i19] = new Vector2(tempVert[i19].Position.X,
                                            tempVert[i19].Position.Y);
                                    if (!MathHelper.PointInPolygon(tempPoints, P1)) break;
                                    minDistance = 0.0;
                                    retEntity = entity1;
                                    break;
                                case LorveLia.Entities.HatchBoundaryPath.EdgeType.Spline:
                                    hatchboundary = false;
                                    var tempVert2 = ((Entities.Spline)edge.ConvertTo()).ToPolyline(18).Vertexes;
                                    tempPoints = new Vector2[tempVert2.Count];
                                    for (var i20 = 0; i20 < tempVert2.Count; i20++)
                                        tempPoints[i20] =
                                            new Vector2(tempVert2[i20].Position.X, tempVert2[i20].Position.Y);
                                    if (!MathHelper.PointInPolygon(tempPoints, P1)) break;
                                    minDistance = 0.0;
                                    retEntity = entity1;
                                    break;
                            }

                        // The gathered outline is tested only when the path had no polyline,
                        // ellipse or spline edge that cleared hatchboundary.
                        if (hatchboundary && MathHelper.PointInPolygon(vertices, P1))
                        {
                            minDistance = 0.0;
                            retEntity = entity1;
                        }
                    }
            }

        // A hatch hit sets minDistance to 0, which passes this check for any positive tolerance.
        // With no hit it stays at 1e+20, and null is returned.
        if (minDistance < _WorldUnitSize) return retEntity;

        return null;
    }

    #endregion
}
