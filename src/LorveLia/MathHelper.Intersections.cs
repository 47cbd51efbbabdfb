/*
 * Finds the 2D points where two drawing entities cross and returns them as a list of Vector2.
 * Unbounded XLine and Ray entities are first replaced by long finite Lines, and an MLine passed
 * first is moved to second. A switch on the first entity's type then sends each pairing to the
 * Line, Arc and Circle intersection helpers. Ellipses, splines, polylines, multilines and image
 * frames are broken into Line and Arc pieces and tested piece by piece. While the search runs, the
 * class-level Epsilon is set from the drawing's linear unit precision and the document's Modified
 * flag is held aside. Before the final return, Epsilon is set to 1E-06 and the flag is written
 * back.
 */
using LorveLia.Blocks;
using LorveLia.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorveLia
{
	public partial class MathHelper
	{
        /// <summary>
        /// Returns the intersection points found between Entity1 and Entity2, in the order they are
        /// found. The list is empty when either entity is null or when the type pairing has no case
        /// below. Pairings are handled asymmetrically in code even where the geometry is symmetric.
        /// For example, Line-then-Circle and Circle-then-Line reach different branches, but both
        /// call FindLineCircleIntersections with the line as the first argument. A Dimension is
        /// expanded only when it is the first argument.
        /// </summary>
        public static List<Vector2> FindIntersections(EntityObject Entity1, EntityObject Entity2)
        {
            // Keeps the document's Modified flag as it was on entry and writes it back just before
            // the final return. Whatever the calls in between (ToPolyline, Explode, building
            // Lines) do to the flag, the caller then sees the value it had before the search.
            bool modified = LorveLiaControl.myDXF.DXF.Modified;
            // Piece count passed to ToPolyline for ellipses in the Line branch and the compound
            // branch. The Arc and Circle branches pass splineSegments (36) for ellipses instead,
            // so the same ellipse is flattened more coarsely there.
            int ellipseSegments = 180;
            // Piece count for flattening splines, and for ellipses in the Arc and Circle branches.
            // Points found on flattened pieces only approximate those on the true curve. A higher
            // count follows the curve more closely, at the cost of more helper calls per test.
            int splineSegments = 36;
            // Sets the class-level tolerance to 10^-LUprec for this call. For example, LUprec = 4
            // gives 1E-4 and LUprec = 0 gives 1. Because Epsilon is a static member, any code that
            // reads it sees this value until it is set to 1E-06 near the end, including the
            // helpers below if they use it.
            Epsilon = Math.Pow(10.0, -LorveLiaControl.myDXF.DXF.DrawingVariables.LUprec);
            double farDistance = 10000.0;
            // Result list that every branch fills in place. Most branches add a point only after
            // checking Contains against what is already collected, so repeated points are dropped
            // there. The exceptions are noted where they occur.
            List<Vector2> intersections = new List<Vector2>();
            // A null on either side yields an empty list before any type checks or conversions.
            if (Entity1 == null || Entity2 == null)
            {
                return intersections;
            }
            // Scratch value for FindLineLineIntersection results, reused across cases. Throughout
            // the method, a NaN X component is how a result is recognized as "no intersection".
            Vector2 point = default(Vector2);
            // Holds the pieces of a flattened entity. Each branch that flattens something assigns
            // or fills it. The empty list created here only matters on paths where no case assigns
            // it.
            List<EntityObject> segments = new List<EntityObject>();
            // Working references that the XLine/Ray conversions below may replace or the MLine
            // swap may exchange. Entity1 and Entity2 themselves keep referring to the entities
            // passed in.
            EntityObject first = Entity1;
            EntityObject second = Entity2;
            // An XLine extends without end in both directions, so it is rebuilt as a Line centred
            // on its origin and farDistance long on each side. After this, the Line cases below
            // handle it.
            if (first.Type == EntityType.XLine)
            {
                Line line = new Line();
                // The value from Vector3.AngleBetween for the origin and the origin plus the
                // direction is used as a heading in radians by Cos and Sin when placing the
                // endpoints.
                double angle = Vector3.AngleBetween(((XLine)first).Origin, ((XLine)first).Origin + ((XLine)first).Direction);
                Vector3 origin = ((XLine)first).Origin;
                // The start is farDistance along the heading and the end is farDistance along the
                // opposite heading (angle + PI). For example, origin (0,0) with heading 0 gives
                // (10000,0) and (-10000,0). Z is set to 0, so the test runs in the XY plane.
                line.StartPoint = new Vector3(origin.X + farDistance * Math.Cos(angle), origin.Y + farDistance * Math.Sin(angle), 0.0);
                line.EndPoint = new Vector3(origin.X + farDistance * Math.Cos(angle + PI), origin.Y + farDistance * Math.Sin(angle + PI), 0.0);
                first = line;
            }
            // Same conversion for the second entity. The two conversions are independent, so two
            // XLines both become long Lines and meet in the Line-Line case.
            if (second.Type == EntityType.XLine)
            {
                Line line = new Line();
                double angle = Vector3.AngleBetween(((XLine)second).Origin, ((XLine)second).Origin + ((XLine)second).Direction);
                Vector3 origin = ((XLine)second).Origin;
                line.StartPoint = new Vector3(origin.X + farDistance * Math.Cos(angle), origin.Y + farDistance * Math.Sin(angle), 0.0);
                line.EndPoint = new Vector3(origin.X + farDistance * Math.Cos(angle + PI), origin.Y + farDistance * Math.Sin(angle + PI), 0.0);
                second = line;
            }
            // A Ray starts at its origin and runs one way only, so the Line keeps the origin as
            // StartPoint and places EndPoint farDistance along the heading. An entity has a single
            // type, so running these checks after the XLine ones does not change which conversion
            // applies.
            if (first.Type == EntityType.Ray)
            {
                Line line = new Line();
                double angle = Vector3.AngleBetween(((Ray)first).Origin, ((Ray)first).Origin + ((Ray)first).Direction);
                line.StartPoint = ((Ray)first).Origin;
                Vector3 origin = ((Ray)first).Origin;
                // For example, origin (5,5) with heading PI/2 gives an end point near (5,10005). Z
                // of the end is set to 0, like the XLine endpoints.
                line.EndPoint = new Vector3(origin.X + farDistance * Math.Cos(angle), origin.Y + farDistance * Math.Sin(angle), 0.0);
                first = line;
            }
            // Same Ray conversion for the second entity, so a Ray on either side reaches the Line
            // cases.
            if (second.Type == EntityType.Ray)
            {
                Line line = new Line();
                double angle = Vector3.AngleBetween(((Ray)second).Origin, ((Ray)second).Origin + ((Ray)second).Direction);
                line.StartPoint = ((Ray)second).Origin;
                Vector3 origin = ((Ray)second).Origin;
                line.EndPoint = new Vector3(origin.X + farDistance * Math.Cos(angle), origin.Y + farDistance * Math.Sin(angle), 0.0);
                second = line;
            }
            // Only the Line, Arc and Circle branches have a case for an MLine as second entity, so
            // an MLine given first is exchanged with the other entity. If the other entity is
            // compound too, the pair still lands in the compound branch after the swap. If both
            // are MLines, the swap leaves the types unchanged.
            if (first.Type == EntityType.MLine)
            {
                EntityObject swap = second;
                second = first;
                first = swap;
            }
            // Dispatch on the first entity's type. A first entity of any type without a case here
            // adds nothing, and so does a second entity type that the chosen branch does not list.
            // For example, a Dimension passed second to the Line branch falls through with no
            // result.
            switch (first.Type)
            {
                // A dimension's drawn geometry is taken from its block, found by name in the
                // document's Blocks collection. Each entity in that block is intersected with the
                // second entity by a recursive call. Each nested call saves and restores Modified
                // and sets Epsilon itself, and Epsilon is set again before this outer call
                // returns.
                case EntityType.Dimension:
                    {
                        Block block = LorveLiaControl.myDXF.DXF.Blocks[((Dimension)first).Block.Name];
                        // When the lookup gives null, nothing is added for the dimension.
                        if (block != null)
                        {
                            foreach (EntityObject entity in block.Entities)
                            {
                                // AddRange appends each nested result as is, without the Contains
                                // check. A point reported for two different block entities can
                                // therefore appear twice in the list.
                                intersections.AddRange(FindIntersections(entity, second));
                            }
                        }
                        break;
                    }
                // The first entity is a Line here. It was either passed as a Line or converted
                // above from an XLine or Ray.
                case EntityType.Line:
                    switch (second.Type)
                    {
                        // An MLine is not exploded here. Each of its elements is rebuilt per
                        // vertex span as a straight segment between two offset points. Each point
                        // is the vertex location plus Distances[j][0] times that vertex's miter
                        // vector. For example, location (0,0), miter (0,1) and Distances[j][0] =
                        // 0.5 give the point (0,0.5). Only the first value of each Distances entry
                        // is read.
                        case EntityType.MLine:
                            {
                                MLine mLine = (MLine)second;
                                // Walks spans between consecutive vertices, so n vertices give n -
                                // 1 spans. With fewer than two vertices the loop body does not
                                // run.
                                for (int i = 0; i < mLine.Vertexes.Count - 1; i++)
                                {
                                    // The element count comes from vertex i, while the same index
                                    // j is also read at vertex i + 1. Every vertex therefore needs
                                    // at least as many Distances entries as the vertex before it.
                                    for (int j = 0; j < mLine.Vertexes[i].Distances.Count(); j++)
                                    {
                                        Vector2 start = new Vector2(mLine.Vertexes[i].Location.X + mLine.Vertexes[i].Distances[j][0] * mLine.Vertexes[i].Miter.X, mLine.Vertexes[i].Location.Y + mLine.Vertexes[i].Distances[j][0] * mLine.Vertexes[i].Miter.Y);
                                        Vector2 end = new Vector2(mLine.Vertexes[i + 1].Location.X + mLine.Vertexes[i + 1].Distances[j][0] * mLine.Vertexes[i + 1].Miter.X, mLine.Vertexes[i + 1].Location.Y + mLine.Vertexes[i + 1].Distances[j][0] * mLine.Vertexes[i + 1].Miter.Y);
                                        // The element segment is wrapped in a temporary Line from
                                        // two Vector2 points, so the test runs in the XY plane. A
                                        // NaN X in the result means the two do not meet.
                                        point = FindLineLineIntersection((Line)first, new Line(start, end));
                                        if (!double.IsNaN(point.X) && !intersections.Contains(point))
                                        {
                                            intersections.Add(point);
                                        }
                                    }
                                }
                                // For a closed MLine, the span from the last vertex back to the
                                // first is tested as well. This reads Vertexes[Count - 1], so it
                                // relies on the MLine having at least one vertex.
                                if (mLine.IsClosed)
                                {
                                    // The element count here is taken from the last vertex, and
                                    // the same k indexes vertex 0's Distances.
                                    for (int k = 0; k < mLine.Vertexes[mLine.Vertexes.Count - 1].Distances.Count(); k++)
                                    {
                                        Vector2 start = new Vector2(mLine.Vertexes[mLine.Vertexes.Count - 1].Location.X + mLine.Vertexes[mLine.Vertexes.Count - 1].Distances[k][0] * mLine.Vertexes[mLine.Vertexes.Count - 1].Miter.X, mLine.Vertexes[mLine.Vertexes.Count - 1].Location.Y + mLine.Vertexes[mLine.Vertexes.Count - 1].Distances[k][0] * mLine.Vertexes[mLine.Vertexes.Count - 1].Miter.Y);
                                        Vector2 end = new Vector2(mLine.Vertexes[0].Location.X + mLine.Vertexes[0].Distances[k][0] * mLine.Vertexes[0].Miter.X, mLine.Vertexes[0].Location.Y + mLine.Vertexes[0].Distances[k][0] * mLine.Vertexes[0].Miter.Y);
                                        point = FindLineLineIntersection((Line)first, new Line(start, end));
                                        if (!double.IsNaN(point.X) && !intersections.Contains(point))
                                        {
                                            intersections.Add(point);
                                        }
                                    }
                                }
                                break;
                            }
                        // Two straight lines, including any converted from XLines or Rays. A
                        // single point or a NaN X comes back, and NaN is dropped.
                        case EntityType.Line:
                            {
                                point = FindLineLineIntersection((Line)first, (Line)second);
                                if (!double.IsNaN(point.X) && !intersections.Contains(point))
                                {
                                    intersections.Add(point);
                                }
                                break;
                            }
                        // The arc helper returns a count and fills up to two points. A count of 0
                        // skips both. Otherwise each out point is kept only when its X is not NaN
                        // and it is not already in the list.
                        case EntityType.Arc:
                            {
                                Vector2 intersection1 = Vector2.NaN;
                                Vector2 intersection2 = Vector2.NaN;
                                if (FindLineArcIntersections((Line)first, (Arc)second, out intersection1, out intersection2) > 0)
                                {
                                    if (!double.IsNaN(intersection1.X) && !intersections.Contains(intersection1))
                                    {
                                        intersections.Add(intersection1);
                                    }
                                    if (!double.IsNaN(intersection2.X) && !intersections.Contains(intersection2))
                                    {
                                        intersections.Add(intersection2);
                                    }
                                }
                                break;
                            }
                        // Same pattern as the arc case, using the circle helper with the line as
                        // first argument.
                        case EntityType.Circle:
                            {
                                Vector2 intersection1 = Vector2.NaN;
                                Vector2 intersection2 = Vector2.NaN;
                                if (FindLineCircleIntersections((Line)first, (Circle)second, out intersection1, out intersection2) > 0)
                                {
                                    if (!double.IsNaN(intersection1.X) && !intersections.Contains(intersection1))
                                    {
                                        intersections.Add(intersection1);
                                    }
                                    if (!double.IsNaN(intersection2.X) && !intersections.Contains(intersection2))
                                    {
                                        intersections.Add(intersection2);
                                    }
                                }
                                break;
                            }
                        // A curved or compound second entity is flattened into pieces, and each
                        // piece is tested against the line. MLine is not in this group because it
                        // has its own case above.
                        case EntityType.Spline:
                        case EntityType.Image:
                        case EntityType.Polyline:
                        case EntityType.Ellipse:
                        case EntityType.LightWeightPolyline:
                            {
                                // Fresh list for this test. Every case below except Image assigns
                                // a new list, and the Image case fills this one.
                                segments = new List<EntityObject>();
                                switch (second.Type)
                                {
                                    case EntityType.Ellipse:
                                        // Ellipse flattened with ellipseSegments (180) pieces,
                                        // then exploded into separate entities for the loop below.
                                        segments = ((Ellipse)second).ToPolyline(ellipseSegments).Explode();
                                        break;
                                    case EntityType.Spline:
                                        // Spline flattened with splineSegments (36) pieces before
                                        // exploding.
                                        segments = ((Spline)second).ToPolyline(splineSegments).Explode();
                                        break;
                                    case EntityType.LightWeightPolyline:
                                        // Polylines are exploded directly without a piece count.
                                        // Only the Line and Arc pieces they produce are tested
                                        // below.
                                        segments = ((LwPolyline)second).Explode();
                                        break;
                                    case EntityType.Polyline:
                                        segments = ((Polyline)second).Explode();
                                        break;
                                    // An image has no curve of its own, so its rectangular frame
                                    // is used. The four corners come from Position, Width and
                                    // Height. For example, Position (10,5), Width 4 and Height 2
                                    // give bottom-left (10,5), top-left (10,7), top-right (14,7)
                                    // and bottom-right (14,5).
                                    case EntityType.Image:
                                        {
                                            Image image = (Image)second;
                                            double width = image.Width;
                                            double height = image.Height;
                                            Vector3 bottomLeft = image.Position;
                                            Vector3 topRight = new Vector3(image.Position.X + width, image.Position.Y + height, 0.0);
                                            Vector3 topLeft = new Vector3(image.Position.X, image.Position.Y + height, 0.0);
                                            Vector3 bottomRight = new Vector3(image.Position.X + width, image.Position.Y, 0.0);
                                            // With a non-zero rotation, each corner is turned
                                            // about Position by Rotation degrees, converted to
                                            // radians with DegToRad. Each corner is shifted so
                                            // Position is the origin, multiplied by the RotationZ
                                            // matrix, then shifted back. The Position != Zero
                                            // guards only skip adding or subtracting a zero
                                            // vector, so the result is the same either way.
                                            if (image.Rotation != 0.0)
                                            {
                                                if (image.Position != Vector3.Zero)
                                                {
                                                    bottomLeft -= image.Position;
                                                }
                                                bottomLeft = Matrix.RotationZ(image.Rotation * DegToRad) * bottomLeft;
                                                if (image.Position != Vector3.Zero)
                                                {
                                                    bottomLeft += image.Position;
                                                }
                                                if (image.Position != Vector3.Zero)
                                                {
                                                    topRight -= image.Position;
                                                }
                                                topRight = Matrix.RotationZ(image.Rotation * DegToRad) * topRight;
                                                if (image.Position != Vector3.Zero)
                                                {
                                                    topRight += image.Position;
                                                }
                                                if (image.Position != Vector3.Zero)
                                                {
                                                    topLeft -= image.Position;
                                                }
                                                topLeft = Matrix.RotationZ(image.Rotation * DegToRad) * topLeft;
                                                if (image.Position != Vector3.Zero)
                                                {
                                                    topLeft += image.Position;
                                                }
                                                if (image.Position != Vector3.Zero)
                                                {
                                                    bottomRight -= image.Position;
                                                }
                                                bottomRight = Matrix.RotationZ(image.Rotation * DegToRad) * bottomRight;
                                                if (image.Position != Vector3.Zero)
                                                {
                                                    bottomRight += image.Position;
                                                }
                                            }
                                            // The edges run left, top, right, bottom, each
                                            // starting where the previous one ends, so the four
                                            // Lines close the frame.
                                            segments.Add(new Line(bottomLeft, topLeft));
                                            segments.Add(new Line(topLeft, topRight));
                                            segments.Add(new Line(topRight, bottomRight));
                                            segments.Add(new Line(bottomRight, bottomLeft));
                                            break;
                                        }
                                }
                                {
                                    // Tests the line against each piece in turn, pooling results
                                    // in the shared list.
                                    foreach (EntityObject segment in segments)
                                    {
                                        // Only Line and Arc pieces are handled. A piece of any
                                        // other type passes through the switch without adding
                                        // points.
                                        switch (segment.Type)
                                        {
                                            case EntityType.Line:
                                                // Straight piece: one point or NaN, with duplicates
                                                // from adjacent pieces meeting at a shared vertex
                                                // filtered by Contains.
                                                point = FindLineLineIntersection((Line)first, (Line)segment);
                                                if (!double.IsNaN(point.X) && !intersections.Contains(point))
                                                {
                                                    intersections.Add(point);
                                                }
                                                break;
                                            case EntityType.Arc:
                                                {
                                                    Vector2 intersection1 = Vector2.NaN;
                                                    Vector2 intersection2 = Vector2.NaN;
                                                    // Arc piece: the converted or given line is passed
                                                    // first, and both out points are filtered for NaN
                                                    // and duplicates.
                                                    if (FindLineArcIntersections((Line)first, (Arc)segment, out intersection1, out intersection2) > 0)
                                                    {
                                                        if (!double.IsNaN(intersection1.X) && !intersections.Contains(intersection1))
                                                        {
                                                            intersections.Add(intersection1);
                                                        }
                                                        if (!double.IsNaN(intersection2.X) && !intersections.Contains(intersection2))
                                                        {
                                                            intersections.Add(intersection2);
                                                        }
                                                    }
                                                    break;
                                                }
                                        }
                                    }
                                    break;
                                }
                            }
                    }
                    break;
                // The first entity is an Arc. In this branch, FindLineArcIntersections gets the
                // Line as its first argument and the arc second, whichever entity the line came
                // from.
                case EntityType.Arc:
                    switch (second.Type)
                    {
                        // Multiline elements are rebuilt from vertex offsets exactly as in the
                        // Line branch. The out variables are declared once outside the loops and
                        // overwritten by each helper call.
                        case EntityType.MLine:
                            {
                                MLine mLine = (MLine)second;
                                Vector2 intersection1 = Vector2.NaN;
                                Vector2 intersection2 = Vector2.NaN;
                                for (int i = 0; i < mLine.Vertexes.Count - 1; i++)
                                {
                                    for (int j = 0; j < mLine.Vertexes[i].Distances.Count(); j++)
                                    {
                                        Vector2 start = new Vector2(mLine.Vertexes[i].Location.X + mLine.Vertexes[i].Distances[j][0] * mLine.Vertexes[i].Miter.X, mLine.Vertexes[i].Location.Y + mLine.Vertexes[i].Distances[j][0] * mLine.Vertexes[i].Miter.Y);
                                        Vector2 end = new Vector2(mLine.Vertexes[i + 1].Location.X + mLine.Vertexes[i + 1].Distances[j][0] * mLine.Vertexes[i + 1].Miter.X, mLine.Vertexes[i + 1].Location.Y + mLine.Vertexes[i + 1].Distances[j][0] * mLine.Vertexes[i + 1].Miter.Y);
                                        // Each rebuilt element segment is tested against the arc.
                                        // Only points with a non-NaN X that are not yet collected
                                        // are kept.
                                        if (FindLineArcIntersections(new Line(start, end), (Arc)first, out intersection1, out intersection2) > 0)
                                        {
                                            if (!double.IsNaN(intersection1.X) && !intersections.Contains(intersection1))
                                            {
                                                intersections.Add(intersection1);
                                            }
                                            if (!double.IsNaN(intersection2.X) && !intersections.Contains(intersection2))
                                            {
                                                intersections.Add(intersection2);
                                            }
                                        }
                                    }
                                }
                                // The closing span of a closed MLine, from the last vertex to the
                                // first, is tested against the arc too. It relies on at least one
                                // vertex existing.
                                if (mLine.IsClosed)
                                {
                                    for (int k = 0; k < mLine.Vertexes[mLine.Vertexes.Count - 1].Distances.Count(); k++)
                                    {
                                        Vector2 start = new Vector2(mLine.Vertexes[mLine.Vertexes.Count - 1].Location.X + mLine.Vertexes[mLine.Vertexes.Count - 1].Distances[k][0] * mLine.Vertexes[mLine.Vertexes.Count - 1].Miter.X, mLine.Vertexes[mLine.Vertexes.Count - 1].Location.Y + mLine.Vertexes[mLine.Vertexes.Count - 1].Distances[k][0] * mLine.Vertexes[mLine.Vertexes.Count - 1].Miter.Y);
                                        Vector2 end = new Vector2(mLine.Vertexes[0].Location.X + mLine.Vertexes[0].Distances[k][0] * mLine.Vertexes[0].Miter.X, mLine.Vertexes[0].Location.Y + mLine.Vertexes[0].Distances[k][0] * mLine.Vertexes[0].Miter.Y);
                                        if (FindLineArcIntersections(new Line(start, end), (Arc)first, out intersection1, out intersection2) > 0)
                                        {
                                            if (!double.IsNaN(intersection1.X) && !intersections.Contains(intersection1))
                                            {
                                                intersections.Add(intersection1);
                                            }
                                            if (!double.IsNaN(intersection2.X) && !intersections.Contains(intersection2))
                                            {
                                                intersections.Add(intersection2);
                                            }
                                        }
                                    }
                                }
                                break;
                            }
                        // Arc against circle, with the arc as first argument.
                        case EntityType.Circle:
                            {
                                Vector2 intersection1 = Vector2.NaN;
                                Vector2 intersection2 = Vector2.NaN;
                                if (FindArcCircleIntersections((Arc)first, (Circle)second, out intersection1, out intersection2) > 0)
                                {
                                    if (!double.IsNaN(intersection1.X) && !intersections.Contains(intersection1))
                                    {
                                        intersections.Add(intersection1);
                                    }
                                    if (!double.IsNaN(intersection2.X) && !intersections.Contains(intersection2))
                                    {
                                        intersections.Add(intersection2);
                                    }
                                }
                                break;
                            }
                        // The Line is the second entity here but is passed to the helper first,
                        // matching the argument order used throughout.
                        case EntityType.Line:
                            {
                                Vector2 intersection1 = Vector2.NaN;
                                Vector2 intersection2 = Vector2.NaN;
                                if (FindLineArcIntersections((Line)second, (Arc)first, out intersection1, out intersection2) > 0)
                                {
                                    if (!double.IsNaN(intersection1.X) && !intersections.Contains(intersection1))
                                    {
                                        intersections.Add(intersection1);
                                    }
                                    if (!double.IsNaN(intersection2.X) && !intersections.Contains(intersection2))
                                    {
                                        intersections.Add(intersection2);
                                    }
                                }
                                break;
                            }
                        // Two arcs. The second arc is passed before the first, and the points come
                        // back in whatever order the helper uses.
                        case EntityType.Arc:
                            {
                                Vector2 intersection1 = Vector2.NaN;
                                Vector2 intersection2 = Vector2.NaN;
                                if (FindArcArcIntersections((Arc)second, (Arc)first, out intersection1, out intersection2) > 0)
                                {
                                    if (!double.IsNaN(intersection1.X) && !intersections.Contains(intersection1))
                                    {
                                        intersections.Add(intersection1);
                                    }
                                    if (!double.IsNaN(intersection2.X) && !intersections.Contains(intersection2))
                                    {
                                        intersections.Add(intersection2);
                                    }
                                }
                                // Endpoints shared by the two arcs are added whatever the helper
                                // returned. This matches arcs that meet end to end, as in a chain.
                                // All four pairings are checked: start-end, end-start, start-start
                                // and end-end. The match uses Vector3 ==, and the stored point is
                                // reduced to X and Y with ToVector2.
                                if (((Arc)first).StartPoint == ((Arc)second).EndPoint && !intersections.Contains(((Arc)first).StartPoint.ToVector2()))
                                {
                                    intersections.Add(((Arc)first).StartPoint.ToVector2());
                                }
                                if (((Arc)first).EndPoint == ((Arc)second).StartPoint && !intersections.Contains(((Arc)first).EndPoint.ToVector2()))
                                {
                                    intersections.Add(((Arc)first).EndPoint.ToVector2());
                                }
                                if (((Arc)first).StartPoint == ((Arc)second).StartPoint && !intersections.Contains(((Arc)first).StartPoint.ToVector2()))
                                {
                                    intersections.Add(((Arc)first).StartPoint.ToVector2());
                                }
                                if (((Arc)first).EndPoint == ((Arc)second).EndPoint && !intersections.Contains(((Arc)first).EndPoint.ToVector2()))
                                {
                                    intersections.Add(((Arc)first).EndPoint.ToVector2());
                                }
                                break;
                            }
                        // A curved or compound second entity is flattened and each piece is tested
                        // against the arc. MLine is handled by its own case above.
                        case EntityType.Spline:
                        case EntityType.Image:
                        case EntityType.Polyline:
                        case EntityType.Ellipse:
                        case EntityType.LightWeightPolyline:
                            {
                                segments = new List<EntityObject>();
                                switch (second.Type)
                                {
                                    case EntityType.Ellipse:
                                        // Here an ellipse is flattened with splineSegments (36),
                                        // not the 180 pieces used for ellipses in the Line branch.
                                        segments = ((Ellipse)second).ToPolyline(splineSegments).Explode();
                                        break;
                                    case EntityType.Spline:
                                        segments = ((Spline)second).ToPolyline(splineSegments).Explode();
                                        break;
                                    case EntityType.LightWeightPolyline:
                                        segments = ((LwPolyline)second).Explode();
                                        break;
                                    case EntityType.Polyline:
                                        segments = ((Polyline)second).Explode();
                                        break;
                                    case EntityType.Image:
                                        {
                                            // A fresh list replacing the one assigned just above,
                                            // then filled with the image frame.
                                            segments = new List<EntityObject>();
                                            Image image = (Image)second;
                                            double width = image.Width;
                                            double height = image.Height;
                                            Vector3 bottomLeft = image.Position;
                                            Vector3 topRight = new Vector3(image.Position.X + width, image.Position.Y + height, 0.0);
                                            Vector3 topLeft = new Vector3(image.Position.X, image.Position.Y + height, 0.0);
                                            Vector3 bottomRight = new Vector3(image.Position.X + width, image.Position.Y, 0.0);
                                            // Corners are rotated about Position by Rotation
                                            // degrees, as in the Line branch, before the four
                                            // frame edges are built.
                                            if (image.Rotation != 0.0)
                                            {
                                                if (image.Position != Vector3.Zero)
                                                {
                                                    bottomLeft -= image.Position;
                                                }
                                                bottomLeft = Matrix.RotationZ(image.Rotation * DegToRad) * bottomLeft;
                                                if (image.Position != Vector3.Zero)
                                                {
                                                    bottomLeft += image.Position;
                                                }
                                                if (image.Position != Vector3.Zero)
                                                {
                                                    topRight -= image.Position;
                                                }
                                                topRight = Matrix.RotationZ(image.Rotation * DegToRad) * topRight;
                                                if (image.Position != Vector3.Zero)
                                                {
                                                    topRight += image.Position;
                                                }
                                                if (image.Position != Vector3.Zero)
                                                {
                                                    topLeft -= image.Position;
                                                }
                                                topLeft = Matrix.RotationZ(image.Rotation * DegToRad) * topLeft;
                                                if (image.Position != Vector3.Zero)
                                                {
                                                    topLeft += image.Position;
                                                }
                                                if (image.Position != Vector3.Zero)
                                                {
                                                    bottomRight -= image.Position;
                                                }
                                                bottomRight = Matrix.RotationZ(image.Rotation * DegToRad) * bottomRight;
                                                if (image.Position != Vector3.Zero)
                                                {
                                                    bottomRight += image.Position;
                                                }
                                            }
                                            segments.Add(new Line(bottomLeft, topLeft));
                                            segments.Add(new Line(topLeft, topRight));
                                            segments.Add(new Line(topRight, bottomRight));
                                            segments.Add(new Line(bottomRight, bottomLeft));
                                            break;
                                        }
                                }
                                {
                                    // Each piece is tested against the arc. Results go into the
                                    // shared list with NaN and duplicate filtering.
                                    foreach (EntityObject segment in segments)
                                    {
                                        switch (segment.Type)
                                        {
                                            case EntityType.Line:
                                                // A straight piece is passed to the helper first and
                                                // the arc second.
                                                if (FindLineArcIntersections((Line)segment, (Arc)first, out var arcIntersection, out var arcIntersection2) > 0)
                                                {
                                                    if (!double.IsNaN(arcIntersection.X) && !intersections.Contains(arcIntersection))
                                                    {
                                                        intersections.Add(arcIntersection);
                                                    }
                                                    if (!double.IsNaN(arcIntersection2.X) && !intersections.Contains(arcIntersection2))
                                                    {
                                                        intersections.Add(arcIntersection2);
                                                    }
                                                }
                                                break;
                                            case EntityType.Arc:
                                                {
                                                    Vector2 intersection1 = Vector2.NaN;
                                                    Vector2 intersection2 = Vector2.NaN;
                                                    // Arc piece against the arc, with the piece first.
                                                    // As in the Arc-Arc case above, the order follows
                                                    // the helper's parameter order, not the entity
                                                    // order.
                                                    if (FindArcArcIntersections((Arc)segment, (Arc)first, out intersection1, out intersection2) > 0)
                                                    {
                                                        if (!double.IsNaN(intersection1.X) && !intersections.Contains(intersection1))
                                                        {
                                                            intersections.Add(intersection1);
                                                        }
                                                        if (!double.IsNaN(intersection2.X) && !intersections.Contains(intersection2))
                                                        {
                                                            intersections.Add(intersection2);
                                                        }
                                                    }
                                                    break;
                                                }
                                        }
                                    }
                                    break;
                                }
                            }
                    }
                    break;
                // The first entity is a Circle. Every helper call in this branch passes the circle
                // as its last argument, after the line, arc or other circle.
                case EntityType.Circle:
                    switch (second.Type)
                    {
                        // Multiline elements are rebuilt from vertex offsets as in the Line branch
                        // and each one is tested against the circle. The same Distances-count rule
                        // applies: each vertex needs at least as many entries as the one before
                        // it.
                        case EntityType.MLine:
                            {
                                MLine mLine = (MLine)second;
                                Vector2 intersection1 = Vector2.NaN;
                                Vector2 intersection2 = Vector2.NaN;
                                for (int i = 0; i < mLine.Vertexes.Count - 1; i++)
                                {
                                    for (int j = 0; j < mLine.Vertexes[i].Distances.Count(); j++)
                                    {
                                        Vector2 start = new Vector2(mLine.Vertexes[i].Location.X + mLine.Vertexes[i].Distances[j][0] * mLine.Vertexes[i].Miter.X, mLine.Vertexes[i].Location.Y + mLine.Vertexes[i].Distances[j][0] * mLine.Vertexes[i].Miter.Y);
                                        Vector2 end = new Vector2(mLine.Vertexes[i + 1].Location.X + mLine.Vertexes[i + 1].Distances[j][0] * mLine.Vertexes[i + 1].Miter.X, mLine.Vertexes[i + 1].Location.Y + mLine.Vertexes[i + 1].Distances[j][0] * mLine.Vertexes[i + 1].Miter.Y);
                                        if (FindLineCircleIntersections(new Line(start, end), (Circle)first, out intersection1, out intersection2) > 0)
                                        {
                                            if (!double.IsNaN(intersection1.X) && !intersections.Contains(intersection1))
                                            {
                                                intersections.Add(intersection1);
                                            }
                                            if (!double.IsNaN(intersection2.X) && !intersections.Contains(intersection2))
                                            {
                                                intersections.Add(intersection2);
                                            }
                                        }
                                    }
                                }
                                // Closing span of a closed MLine against the circle, reading the
                                // last vertex and vertex 0.
                                if (mLine.IsClosed)
                                {
                                    for (int k = 0; k < mLine.Vertexes[mLine.Vertexes.Count - 1].Distances.Count(); k++)
                                    {
                                        Vector2 start = new Vector2(mLine.Vertexes[mLine.Vertexes.Count - 1].Location.X + mLine.Vertexes[mLine.Vertexes.Count - 1].Distances[k][0] * mLine.Vertexes[mLine.Vertexes.Count - 1].Miter.X, mLine.Vertexes[mLine.Vertexes.Count - 1].Location.Y + mLine.Vertexes[mLine.Vertexes.Count - 1].Distances[k][0] * mLine.Vertexes[mLine.Vertexes.Count - 1].Miter.Y);
                                        Vector2 end = new Vector2(mLine.Vertexes[0].Location.X + mLine.Vertexes[0].Distances[k][0] * mLine.Vertexes[0].Miter.X, mLine.Vertexes[0].Location.Y + mLine.Vertexes[0].Distances[k][0] * mLine.Vertexes[0].Miter.Y);
                                        if (FindLineCircleIntersections(new Line(start, end), (Circle)first, out intersection1, out intersection2) > 0)
                                        {
                                            if (!double.IsNaN(intersection1.X) && !intersections.Contains(intersection1))
                                            {
                                                intersections.Add(intersection1);
                                            }
                                            if (!double.IsNaN(intersection2.X) && !intersections.Contains(intersection2))
                                            {
                                                intersections.Add(intersection2);
                                            }
                                        }
                                    }
                                }
                                break;
                            }
                        // Line second, circle first: the line is passed first as the helper
                        // expects, and both out points go through the NaN and duplicate filters.
                        case EntityType.Line:
                            {
                                Vector2 intersection1 = Vector2.NaN;
                                Vector2 intersection2 = Vector2.NaN;
                                if (FindLineCircleIntersections((Line)second, (Circle)first, out intersection1, out intersection2) > 0)
                                {
                                    if (!double.IsNaN(intersection1.X) && !intersections.Contains(intersection1))
                                    {
                                        intersections.Add(intersection1);
                                    }
                                    if (!double.IsNaN(intersection2.X) && !intersections.Contains(intersection2))
                                    {
                                        intersections.Add(intersection2);
                                    }
                                }
                                break;
                            }
                        // Arc second, circle first: the arc is passed first, as in the Arc-Circle
                        // case of the Arc branch.
                        case EntityType.Arc:
                            {
                                Vector2 intersection1 = Vector2.NaN;
                                Vector2 intersection2 = Vector2.NaN;
                                if (FindArcCircleIntersections((Arc)second, (Circle)first, out intersection1, out intersection2) > 0)
                                {
                                    if (!double.IsNaN(intersection1.X) && !intersections.Contains(intersection1))
                                    {
                                        intersections.Add(intersection1);
                                    }
                                    if (!double.IsNaN(intersection2.X) && !intersections.Contains(intersection2))
                                    {
                                        intersections.Add(intersection2);
                                    }
                                }
                                break;
                            }
                        // Two circles, with the second passed first. Both out points go through
                        // the same NaN and Contains filtering as the other cases.
                        case EntityType.Circle:
                            {
                                Vector2 intersection1 = Vector2.NaN;
                                Vector2 intersection2 = Vector2.NaN;
                                if (FindCircleCircleIntersections((Circle)second, (Circle)first, out intersection1, out intersection2) > 0)
                                {
                                    if (!double.IsNaN(intersection1.X) && !intersections.Contains(intersection1))
                                    {
                                        intersections.Add(intersection1);
                                    }
                                    if (!double.IsNaN(intersection2.X) && !intersections.Contains(intersection2))
                                    {
                                        intersections.Add(intersection2);
                                    }
                                }
                                break;
                            }
                        // A curved or compound second entity is flattened, and each piece is
                        // tested against the circle.
                        case EntityType.Spline:
                        case EntityType.Image:
                        case EntityType.Polyline:
                        case EntityType.Ellipse:
                        case EntityType.LightWeightPolyline:
                            {
                                segments = new List<EntityObject>();
                                switch (second.Type)
                                {
                                    case EntityType.Ellipse:
                                        // As in the Arc branch, an ellipse here is flattened with
                                        // splineSegments (36) pieces.
                                        segments = ((Ellipse)second).ToPolyline(splineSegments).Explode();
                                        break;
                                    case EntityType.Spline:
                                        segments = ((Spline)second).ToPolyline(splineSegments).Explode();
                                        break;
                                    case EntityType.LightWeightPolyline:
                                        segments = ((LwPolyline)second).Explode();
                                        break;
                                    case EntityType.Polyline:
                                        segments = ((Polyline)second).Explode();
                                        break;
                                    case EntityType.Image:
                                        {
                                            // The image frame is built the same way as in the
                                            // other branches: corners from Position, Width and
                                            // Height, then rotated about Position when Rotation is
                                            // non-zero.
                                            Image image = (Image)second;
                                            double width = image.Width;
                                            double height = image.Height;
                                            Vector3 bottomLeft = image.Position;
                                            Vector3 topRight = new Vector3(image.Position.X + width, image.Position.Y + height, 0.0);
                                            Vector3 topLeft = new Vector3(image.Position.X, image.Position.Y + height, 0.0);
                                            Vector3 bottomRight = new Vector3(image.Position.X + width, image.Position.Y, 0.0);
                                            if (image.Rotation != 0.0)
                                            {
                                                if (image.Position != Vector3.Zero)
                                                {
                                                    bottomLeft -= image.Position;
                                                }
                                                bottomLeft = Matrix.RotationZ(image.Rotation * DegToRad) * bottomLeft;
                                                if (image.Position != Vector3.Zero)
                                                {
                                                    bottomLeft += image.Position;
                                                }
                                                if (image.Position != Vector3.Zero)
                                                {
                                                    topRight -= image.Position;
                                                }
                                                topRight = Matrix.RotationZ(image.Rotation * DegToRad) * topRight;
                                                if (image.Position != Vector3.Zero)
                                                {
                                                    topRight += image.Position;
                                                }
                                                if (image.Position != Vector3.Zero)
                                                {
                                                    topLeft -= image.Position;
                                                }
                                                topLeft = Matrix.RotationZ(image.Rotation * DegToRad) * topLeft;
                                                if (image.Position != Vector3.Zero)
                                                {
                                                    topLeft += image.Position;
                                                }
                                                if (image.Position != Vector3.Zero)
                                                {
                                                    bottomRight -= image.Position;
                                                }
                                                bottomRight = Matrix.RotationZ(image.Rotation * DegToRad) * bottomRight;
                                                if (image.Position != Vector3.Zero)
                                                {
                                                    bottomRight += image.Position;
                                                }
                                            }
                                            segments.Add(new Line(bottomLeft, topLeft));
                                            segments.Add(new Line(topLeft, topRight));
                                            segments.Add(new Line(topRight, bottomRight));
                                            segments.Add(new Line(bottomRight, bottomLeft));
                                            break;
                                        }
                                }
                                {
                                    // Each piece is tested against the circle. Only Line and Arc
                                    // pieces are considered.
                                    foreach (EntityObject segment in segments)
                                    {
                                        switch (segment.Type)
                                        {
                                            case EntityType.Line:
                                                // A straight piece is passed first and the circle
                                                // last. The out variables are declared inline, and
                                                // both are filtered for NaN and duplicates.
                                                if (FindLineCircleIntersections((Line)segment, (Circle)first, out var circleIntersection, out var circleIntersection2) > 0)
                                                {
                                                    if (!double.IsNaN(circleIntersection.X) && !intersections.Contains(circleIntersection))
                                                    {
                                                        intersections.Add(circleIntersection);
                                                    }
                                                    if (!double.IsNaN(circleIntersection2.X) && !intersections.Contains(circleIntersection2))
                                                    {
                                                        intersections.Add(circleIntersection2);
                                                    }
                                                }
                                                break;
                                            case EntityType.Arc:
                                                {
                                                    Vector2 intersection1 = Vector2.NaN;
                                                    Vector2 intersection2 = Vector2.NaN;
                                                    // An arc piece is checked with
                                                    // FindArcCircleIntersections, with the same NaN and
                                                    // duplicate filtering.
                                                    if (FindArcCircleIntersections((Arc)segment, (Circle)first, out intersection1, out intersection2) > 0)
                                                    {
                                                        if (!double.IsNaN(intersection1.X) && !intersections.Contains(intersection1))
                                                        {
                                                            intersections.Add(intersection1);
                                                        }
                                                        if (!double.IsNaN(intersection2.X) && !intersections.Contains(intersection2))
                                                        {
                                                            intersections.Add(intersection2);
                                                        }
                                                    }
                                                    break;
                                                }
                                        }
                                    }
                                    break;
                                }
                            }
                    }
                    break;
                // The first entity is compound: an ellipse, image, multiline, polyline, spline or
                // lightweight polyline. The first entity is reduced to segments, and the second to
                // otherSegments when it is compound too. A Line, Arc or Circle second is tested
                // against each piece in the switch that follows. A compound second matches none of
                // that switch's cases and is handled by the pairwise loop after it.
                case EntityType.Ellipse:
                case EntityType.Image:
                case EntityType.MLine:
                case EntityType.Polyline:
                case EntityType.Spline:
                case EntityType.LightWeightPolyline:
                    // This inner switch repeats the outer case labels, so exactly one of its cases
                    // runs and assigns segments.
                    switch (first.Type)
                    {
                        case EntityType.Ellipse:
                            // An ellipse in first place is flattened with the full 180 pieces.
                            segments = ((Ellipse)first).ToPolyline(ellipseSegments).Explode();
                            break;
                        case EntityType.Spline:
                            segments = ((Spline)first).ToPolyline(splineSegments).Explode();
                            break;
                        case EntityType.LightWeightPolyline:
                            segments = ((LwPolyline)first).Explode();
                            break;
                        case EntityType.MLine:
                            // An MLine that reaches this branch is exploded, unlike the Line, Arc
                            // and Circle branches, which rebuild its element segments from vertex
                            // data.
                            segments = ((MLine)first).Explode();
                            break;
                        case EntityType.Polyline:
                            segments = ((Polyline)first).Explode();
                            break;
                        // A new list is filled with the four frame edges. Corners are rotated
                        // about Position when Rotation is non-zero, as elsewhere.
                        case EntityType.Image:
                            {
                                segments = new List<EntityObject>();
                                Image image = (Image)first;
                                double width = image.Width;
                                double height = image.Height;
                                Vector3 bottomLeft = image.Position;
                                Vector3 topRight = new Vector3(image.Position.X + width, image.Position.Y + height, 0.0);
                                Vector3 topLeft = new Vector3(image.Position.X, image.Position.Y + height, 0.0);
                                Vector3 bottomRight = new Vector3(image.Position.X + width, image.Position.Y, 0.0);
                                if (image.Rotation != 0.0)
                                {
                                    if (image.Position != Vector3.Zero)
                                    {
                                        bottomLeft -= image.Position;
                                    }
                                    bottomLeft = Matrix.RotationZ(image.Rotation * DegToRad) * bottomLeft;
                                    if (image.Position != Vector3.Zero)
                                    {
                                        bottomLeft += image.Position;
                                    }
                                    if (image.Position != Vector3.Zero)
                                    {
                                        topRight -= image.Position;
                                    }
                                    topRight = Matrix.RotationZ(image.Rotation * DegToRad) * topRight;
                                    if (image.Position != Vector3.Zero)
                                    {
                                        topRight += image.Position;
                                    }
                                    if (image.Position != Vector3.Zero)
                                    {
                                        topLeft -= image.Position;
                                    }
                                    topLeft = Matrix.RotationZ(image.Rotation * DegToRad) * topLeft;
                                    if (image.Position != Vector3.Zero)
                                    {
                                        topLeft += image.Position;
                                    }
                                    if (image.Position != Vector3.Zero)
                                    {
                                        bottomRight -= image.Position;
                                    }
                                    bottomRight = Matrix.RotationZ(image.Rotation * DegToRad) * bottomRight;
                                    if (image.Position != Vector3.Zero)
                                    {
                                        bottomRight += image.Position;
                                    }
                                }
                                segments.Add(new Line(bottomLeft, topLeft));
                                segments.Add(new Line(topLeft, topRight));
                                segments.Add(new Line(topRight, bottomRight));
                                segments.Add(new Line(bottomRight, bottomLeft));
                                break;
                            }
                    }
                    // Stays empty unless the second entity is compound. An empty otherSegments is
                    // what keeps the pairwise loop at the end from running for a Line, Arc or
                    // Circle second.
                    var otherSegments = new List<EntityObject>();
                    switch (second.Type)
                    {
                        case EntityType.Ellipse:
                            // A compound second entity is flattened the same way as the first: 180
                            // pieces for an ellipse, 36 for a spline, and a direct explode for
                            // polylines and MLines.
                            otherSegments = ((Ellipse)second).ToPolyline(ellipseSegments).Explode();
                            break;
                        case EntityType.Spline:
                            otherSegments = ((Spline)second).ToPolyline(splineSegments).Explode();
                            break;
                        case EntityType.LightWeightPolyline:
                            otherSegments = ((LwPolyline)second).Explode();
                            break;
                        case EntityType.MLine:
                            otherSegments = ((MLine)second).Explode();
                            break;
                        case EntityType.Polyline:
                            otherSegments = ((Polyline)second).Explode();
                            break;
                        case EntityType.Image:
                            {
                                otherSegments = new List<EntityObject>();
                                // The image frame for the second entity, built into otherSegments
                                // with the same corner and rotation steps.
                                Image image = (Image)second;
                                double width = image.Width;
                                double height = image.Height;
                                Vector3 bottomLeft = image.Position;
                                Vector3 topRight = new Vector3(image.Position.X + width, image.Position.Y + height, 0.0);
                                Vector3 topLeft = new Vector3(image.Position.X, image.Position.Y + height, 0.0);
                                Vector3 bottomRight = new Vector3(image.Position.X + width, image.Position.Y, 0.0);
                                if (image.Rotation != 0.0)
                                {
                                    if (image.Position != Vector3.Zero)
                                    {
                                        bottomLeft -= image.Position;
                                    }
                                    bottomLeft = Matrix.RotationZ(image.Rotation * DegToRad) * bottomLeft;
                                    if (image.Position != Vector3.Zero)
                                    {
                                        bottomLeft += image.Position;
                                    }
                                    if (image.Position != Vector3.Zero)
                                    {
                                        topRight -= image.Position;
                                    }
                                    topRight = Matrix.RotationZ(image.Rotation * DegToRad) * topRight;
                                    if (image.Position != Vector3.Zero)
                                    {
                                        topRight += image.Position;
                                    }
                                    if (image.Position != Vector3.Zero)
                                    {
                                        topLeft -= image.Position;
                                    }
                                    topLeft = Matrix.RotationZ(image.Rotation * DegToRad) * topLeft;
                                    if (image.Position != Vector3.Zero)
                                    {
                                        topLeft += image.Position;
                                    }
                                    if (image.Position != Vector3.Zero)
                                    {
                                        bottomRight -= image.Position;
                                    }
                                    bottomRight = Matrix.RotationZ(image.Rotation * DegToRad) * bottomRight;
                                    if (image.Position != Vector3.Zero)
                                    {
                                        bottomRight += image.Position;
                                    }
                                }
                                otherSegments.Add(new Line(bottomLeft, topLeft));
                                otherSegments.Add(new Line(topLeft, topRight));
                                otherSegments.Add(new Line(topRight, bottomRight));
                                otherSegments.Add(new Line(bottomRight, bottomLeft));
                                break;
                            }
                    }
                    // A simple second entity is tested against each piece of the first. For a
                    // compound second there is no matching case here, so control moves straight to
                    // the pairwise loop.
                    switch (second.Type)
                    {
                        case EntityType.Line:
                            foreach (EntityObject segment in segments)
                            {
                                switch (segment.Type)
                                {
                                    case EntityType.Line:
                                        {
                                            // Line-Line results in this loop are added without the
                                            // Contains check, so repeated points, such as a
                                            // crossing at a vertex shared by two adjacent pieces,
                                            // are not filtered here.
                                            Vector2 intersection = FindLineLineIntersection((Line)segment, (Line)second);
                                            if (!double.IsNaN(intersection.X))
                                            {
                                                intersections.Add(intersection);
                                            }
                                            break;
                                        }
                                    case EntityType.Arc:
                                        {
                                            Vector2 intersection1 = Vector2.NaN;
                                            Vector2 intersection2 = Vector2.NaN;
                                            // An arc piece is tested against the Line second, with
                                            // the line passed first as in every other line-arc
                                            // call.
                                            if (FindLineArcIntersections((Line)second, (Arc)segment, out intersection1, out intersection2) > 0)
                                            {
                                                if (!double.IsNaN(intersection1.X) && !intersections.Contains(intersection1))
                                                {
                                                    intersections.Add(intersection1);
                                                }
                                                if (!double.IsNaN(intersection2.X) && !intersections.Contains(intersection2))
                                                {
                                                    intersections.Add(intersection2);
                                                }
                                            }
                                            break;
                                        }
                                }
                            }
                            break;
                        // An Arc second is tested against each piece. A Line piece goes to
                        // FindLineArcIntersections with the piece first, and an Arc piece goes to
                        // FindArcArcIntersections with the piece first.
                        case EntityType.Arc:
                            foreach (EntityObject segment in segments)
                            {
                                switch (segment.Type)
                                {
                                    case EntityType.Line:
                                        {
                                            Vector2 intersection1 = Vector2.NaN;
                                            Vector2 intersection2 = Vector2.NaN;
                                            if (FindLineArcIntersections((Line)segment, (Arc)second, out intersection1, out intersection2) > 0)
                                            {
                                                if (!double.IsNaN(intersection1.X) && !intersections.Contains(intersection1))
                                                {
                                                    intersections.Add(intersection1);
                                                }
                                                if (!double.IsNaN(intersection2.X) && !intersections.Contains(intersection2))
                                                {
                                                    intersections.Add(intersection2);
                                                }
                                            }
                                            break;
                                        }
                                    case EntityType.Arc:
                                        {
                                            Vector2 intersection1 = Vector2.NaN;
                                            Vector2 intersection2 = Vector2.NaN;
                                            if (FindArcArcIntersections((Arc)segment, (Arc)second, out intersection1, out intersection2) > 0)
                                            {
                                                if (!double.IsNaN(intersection1.X) && !intersections.Contains(intersection1))
                                                {
                                                    intersections.Add(intersection1);
                                                }
                                                if (!double.IsNaN(intersection2.X) && !intersections.Contains(intersection2))
                                                {
                                                    intersections.Add(intersection2);
                                                }
                                            }
                                            break;
                                        }
                                }
                            }
                            break;
                        // A Circle second is tested against each piece, with the circle passed
                        // last to both helpers.
                        case EntityType.Circle:
                            foreach (EntityObject segment in segments)
                            {
                                switch (segment.Type)
                                {
                                    case EntityType.Line:
                                        {
                                            Vector2 intersection1 = Vector2.NaN;
                                            Vector2 intersection2 = Vector2.NaN;
                                            if (FindLineCircleIntersections((Line)segment, (Circle)second, out intersection1, out intersection2) > 0)
                                            {
                                                if (!double.IsNaN(intersection1.X) && !intersections.Contains(intersection1))
                                                {
                                                    intersections.Add(intersection1);
                                                }
                                                if (!double.IsNaN(intersection2.X) && !intersections.Contains(intersection2))
                                                {
                                                    intersections.Add(intersection2);
                                                }
                                            }
                                            break;
                                        }
                                    case EntityType.Arc:
                                        {
                                            Vector2 intersection1 = Vector2.NaN;
                                            Vector2 intersection2 = Vector2.NaN;
                                            if (FindArcCircleIntersections((Arc)segment, (Circle)second, out intersection1, out intersection2) > 0)
                                            {
                                                if (!double.IsNaN(intersection1.X) && !intersections.Contains(intersection1))
                                                {
                                                    intersections.Add(intersection1);
                                                }
                                                if (!double.IsNaN(intersection2.X) && !intersections.Contains(intersection2))
                                                {
                                                    intersections.Add(intersection2);
                                                }
                                            }
                                            break;
                                        }
                                }
                            }
                            break;
                    }
                    // Both entities are compound, so every piece of the first is tested against
                    // every piece of the second. The work grows with the product of the piece
                    // counts. For example, two ellipses flattened to 180 pieces each would need
                    // 180 × 180 = 32,400 pair tests.
                    if (segments.Count > 0 && otherSegments.Count > 0)
                    {
                        foreach (EntityObject segment in segments)
                        {
                            foreach (EntityObject otherSegment in otherSegments)
                            {
                                switch (segment.Type)
                                {
                                    case EntityType.Line:
                                        {
                                            Vector2 intersection1 = Vector2.NaN;
                                            Vector2 intersection2 = Vector2.NaN;
                                            // A non-Line other piece is cast to Arc. This assumes
                                            // the pieces are only Lines and Arcs; any other piece
                                            // type would fail the cast.
                                            if (otherSegment.Type == EntityType.Line)
                                            {
                                                // As in the Line-second loop above, Line-Line points
                                                // here skip the Contains check, so repeated points
                                                // are not filtered.
                                                intersection1 = FindLineLineIntersection((Line)segment, (Line)otherSegment);
                                                if (!double.IsNaN(intersection1.X))
                                                {
                                                    intersections.Add(intersection1);
                                                }
                                            }
                                            else if (FindLineArcIntersections((Line)segment, (Arc)otherSegment, out intersection1, out intersection2) > 0)
                                            {
                                                if (!double.IsNaN(intersection1.X) && !intersections.Contains(intersection1))
                                                {
                                                    intersections.Add(intersection1);
                                                }
                                                if (!double.IsNaN(intersection2.X) && !intersections.Contains(intersection2))
                                                {
                                                    intersections.Add(intersection2);
                                                }
                                            }
                                            break;
                                        }
                                    // Arc pieces mirror the Line case. A Line other piece goes to
                                    // FindLineArcIntersections with the line first, and any other
                                    // piece is cast to Arc for the arc-arc test.
                                    case EntityType.Arc:
                                        if (otherSegment.Type == EntityType.Line)
                                        {
                                            if (FindLineArcIntersections((Line)otherSegment, (Arc)segment, out var lineIntersection1, out var lineIntersection2) > 0)
                                            {
                                                if (!double.IsNaN(lineIntersection1.X) && !intersections.Contains(lineIntersection1))
                                                {
                                                    intersections.Add(lineIntersection1);
                                                }
                                                if (!double.IsNaN(lineIntersection2.X) && !intersections.Contains(lineIntersection2))
                                                {
                                                    intersections.Add(lineIntersection2);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            Vector2 intersection1 = Vector2.NaN;
                                            Vector2 intersection2 = Vector2.NaN;
                                            if (FindArcArcIntersections((Arc)segment, (Arc)otherSegment, out intersection1, out intersection2) > 0)
                                            {
                                                if (!double.IsNaN(intersection1.X) && !intersections.Contains(intersection1))
                                                {
                                                    intersections.Add(intersection1);
                                                }
                                                if (!double.IsNaN(intersection2.X) && !intersections.Contains(intersection2))
                                                {
                                                    intersections.Add(intersection2);
                                                }
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                    }
                    break;
            }
            // Epsilon is set to the fixed 1E-06, not to the value it had on entry. Any value a
            // caller set before calling is replaced.
            Epsilon = 1E-06;
            // Writes back the Modified flag captured at the start, so the search leaves the
            // document's changed state as it found it.
            LorveLiaControl.myDXF.DXF.Modified = modified;
            // Returns the collected points. Their order follows the branch and piece order in
            // which they were found.
            return intersections;
        }
    }
}
