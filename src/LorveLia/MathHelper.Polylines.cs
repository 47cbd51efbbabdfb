/*
 * Geometry checks for polylines and point lists in the MathHelper partial class. They normalize
 * polyline vertex counts, find duplicate points and self-crossings, test whether a point list fits
 * a straight line or a circular arc, find the largest collinear subset, search rotations for the
 * smallest-area bounding rectangle, and list entity endpoints that no other entity shares.
 * PointsOnArc and PointsOnLine read LUprec from the drawing variables at LorveLiaControl.myDXF.DXF
 * before checking their input, so that shared object must be set before they run.
 * IsSelfIntersectingPolyline builds on DoSegmentsIntersect, which builds on the IsCounterClockwise
 * orientation test; PointsOnLine relies on CalculateSlope and FindCollinearSubset on IsCollinear.
 * _NotConnectedPoints collects rounded endpoints, passes them to CountPointMultiplicity to keep
 * the ones seen once, and also writes the class-wide Epsilon.
 */
using LorveLia.Entities;
using LorveLia.Tables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace LorveLia
{
    /// <summary>
    /// Mathematical helper library.
    /// </summary>
    public partial class MathHelper
    {
        /// <summary>
        /// Normalize a Polyline entity
        /// </summary>
        /// <param name="pl"></param>
        /// <returns></returns>
        private static Polyline NormalizeEntPolyline(Polyline pl)
        {
            // Null yields null and an empty polyline comes back unchanged. The one- and two-vertex
            // branches append an existing vertex to the same instance, while more than two
            // vertices produce a new Polyline, so callers must use the return value rather than
            // the argument.
            if (pl == null)
                return null;
            else if (pl.Vertexes.Count == 0)
                return pl;
            else if (pl.Vertexes.Count == 1)
            {
                // A single vertex is appended to itself, giving two vertices at the same position.
                pl.Vertexes.Add(pl.Vertexes[0]);
                return pl;
            }
            else if (pl.Vertexes.Count == 2)
            {
                // Two vertices always get a third; for a closed polyline it is the first vertex
                // again, so the list ends where it began.
                if (pl.IsClosed)
                {
                    pl.Vertexes.Add(pl.Vertexes[0]);
                    return pl;
                }
                else if (pl.Vertexes[0].Position == pl.Vertexes[1].Position)
                {
                    // Coincident ends also get the first vertex repeated, e.g. two vertices at
                    // (5,5) become three at (5,5).
                    pl.Vertexes.Add(pl.Vertexes[0]);
                    return pl;
                }
                else
                {
                    // Otherwise the second vertex is repeated, so an open segment A-B becomes
                    // A-B-B and keeps its direction and end point.
                    pl.Vertexes.Add(pl.Vertexes[1]);
                    return pl;
                }
            }
            else if (pl.Vertexes.Count > 2)
            {
                List<EntityObject> ents = new List<EntityObject>();
                // The list created on the previous line is replaced at once by the exploded
                // pieces, which are filtered and then reassembled below.
                ents = pl.Explode();
                //give pseudo handles
                Random r = new Random();
                // Handles start at a random value from 10000 to 99999 and rise by one per entity,
                // written in hexadecimal, so each exploded piece gets a distinct handle within
                // this list; a start of 20000 gives 4E20, 4E21, 4E22 and so on.
                long l = r.Next(10000, 100000);
                foreach (EntityObject e in ents)
                {
                    e.Handle = l.ToString("X");
                    l++;
                }
                // Every entity that CoincidentEntities reports for the handled list is taken out
                // before the polyline is rebuilt from the rest.
                foreach (EntityObject e in CoincidentEntities(ents))
                {
                    ents.Remove(e);
                }
                pl = new Polyline(ents, true, 100);
            }
            return pl;
        }

        /// <summary>
        /// Finds duplicate points
        /// </summary>
        /// <param name="vertexes"></param>
        /// <returns></returns>
        internal static List<LwPolylineVertex> FindLwDuplicatePoints(List<LwPolylineVertex> vertexes)
        {
            // Reports every repeat after the first occurrence of a position; for positions A, B,
            // A, A the result holds the third and fourth vertices, and a list without repeats
            // gives an empty list.
            List<LwPolylineVertex> duplicates = new List<LwPolylineVertex>();
            HashSet<Vector2> points = new HashSet<Vector2>();
            foreach (LwPolylineVertex item in vertexes)
            {
                // HashSet.Add returns false when an equal Vector2 is already present, so matching
                // uses the set's Vector2 equality rather than a distance tolerance.
                if (!points.Add(item.Position))
                {
                    // If the point is already in the list, it's a duplicate
                    duplicates.Add(item);
                }
            }
            return duplicates;

        }

        /// <summary>
        /// Checks whether a polyline crosses itself.
        /// </summary>
        /// <param name="vertices"></param>
        /// <returns></returns>
        private static bool IsSelfIntersectingPolyline(List<Vector2> vertices)
        {
            // Tests each pair of non-adjacent segments between consecutive entries; n points make
            // n-1 segments and the work grows with the square of that.
            int n = vertices.Count;
            for (int i = 0; i < n - 1; i++)
            {
                // j starts at i+2 so a segment is never compared with itself or with the next one,
                // which shares an endpoint; j stays below n-1 so j+1 is in range. A closing
                // segment is examined only when the list repeats its first point at the end.
                for (int j = i + 2; j < n - 1; j++)
                {
                    if (DoSegmentsIntersect(vertices[i], vertices[i + 1], vertices[j], vertices[j + 1]))
                    {
                        return true; // Found an intersection
                    }
                }
            }
            return false; // No self-intersections found
        }

        /// <summary>
        /// Checks whether two line segments intersect, using the orientation of their end points
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="q1"></param>
        /// <param name="q2"></param>
        /// <returns></returns>

        private static bool DoSegmentsIntersect(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2)
        {
            // Check if the line segments (p1, p2) and (q1, q2) intersect
            return IsCounterClockwise(p1, q1, q2) != IsCounterClockwise(p2, q1, q2) &&
                   IsCounterClockwise(p1, p2, q1) != IsCounterClockwise(p1, p2, q2);
        }

        /// <summary>
        /// Method that checks if three points are counter clockwise
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="c"></param>
        /// <returns></returns>
        private static bool IsCounterClockwise(Vector2 a, Vector2 b, Vector2 c)
        {
            // Sign of the cross product of (b - a) and (c - a): true when c lies left of the
            // directed line a to b. For a=(0,0), b=(1,0), c=(0,1) the left side is 1*1=1 and the
            // right 0*0=0, so it returns true; collinear points give equal sides and false.
            return (c.Y - a.Y) * (b.X - a.X) > (b.Y - a.Y) * (c.X - a.X);
        }

        /// <summary>
        /// Check if points represent an arc and calculate center, startAngle and endAngle
        /// </summary>
        /// <param name="Vertexes"></param>
        /// <param name="center"></param>
        /// <param name="radius"></param>
        /// <param name="startAngle"></param>
        /// <param name="endAngle"></param>
        /// <returns></returns>
        public static bool PointsOnArc(List<Vector2> Vertexes, out Vector2 center, out double radius, out double startAngle, out double endAngle)
        {
            // LUprec comes from the shared drawing and is read before the input is checked, so the
            // drawing must be loaded even for a null list.
            int LUprecTemp = LorveLiaControl.myDXF.DXF.DrawingVariables.LUprec;
            // If the precision is high (e.g., more than 2), reduce it by 2 decimal places.
            // This helps when comparing floating-point values, which may have tiny rounding errors.
            // Example: if LUprec is 3, reduce it to 1 decimal place for comparison.
            if (LUprecTemp > 2)
            {
                LUprecTemp -= 2;
            }

            // Calculate the precision factor based on the adjusted LUprec.
            // This determines how accurately we can compare distances.
            // If LUprecTemp = 1, precision = 0.1 (i.e., we compare values with one decimal place).
            double precision = Math.Pow(10, -LUprecTemp);
            // The tolerance used below is fixed at 0.1, replacing the value derived from LUprec on
            // the line above.
            precision = 0.1;
            // The out values get defaults first, so a false return for null or short input yields
            // a zero center, zero radius and zero angles.
            center = Vector2.Zero;
            startAngle = 0.0;
            endAngle = 0.0;
            radius = 0.0;

            if (Vertexes == null || Vertexes.Count < 3)
            {
                return false;
            }

            // The circle is fitted through the first, middle and last points; for five points
            // these are indices 0, 2 and 4.
            Vector2 p1 = Vertexes[0];
            Vector2 p2 = Vertexes[Vertexes.Count / 2];
            Vector2 p3 = Vertexes[Vertexes.Count - 1];

            Vector2 circleCenter = CircleCenterFrom3Points(p1, p2, p3);
            // When the list closes on itself the first and last points coincide and cannot define
            // a circle with the middle point, so the second-to-last point takes the place of the
            // third.
            if (p3 == p1)
            {
                circleCenter = CircleCenterFrom3Points(p1, p2, Vertexes[Vertexes.Count - 2]);
            }
            // Center and radius are stored in the out parameters before validation, so they keep
            // the fitted circle even when the loop below returns false.
            double circleRadius = Vector2.Distance(circleCenter, p1);
            center = circleCenter;
            radius = circleRadius;

            foreach (Vector2 point in Vertexes)
            {
                // Exact hits skip rounding; every other point must deviate from the radius by no
                // more than 0.1 after rounding to LUprec decimals. With radius 10, a point at
                // distance 10.05 passes and one at 10.2 returns false.
                if (Math.Abs(Vector2.Distance(center, point) - radius) == 0)
                {
                    continue;
                }
                if (Math.Round(Math.Abs(Vector2.Distance(center, point) - radius), (int)LorveLiaControl.myDXF.DXF.DrawingVariables.LUprec) > precision)
                {
                    return false;
                }
            }

            double tempstartAngle, tempendAngle;
            // Start and end angles come from the same first, middle and last points and are then
            // passed through NormalizeAngle.
            ArcAnglesFrom3Points(p1, p2, p3, out tempstartAngle, out tempendAngle);
            startAngle = tempstartAngle;
            endAngle = tempendAngle;

            startAngle = NormalizeAngle(startAngle);
            endAngle = NormalizeAngle(endAngle);

            // A closed point list is reported as a full circle from 0 to 360, overriding the
            // computed angles.
            if (p3 == p1)
            {
                startAngle = 0;
                endAngle = 360;
            }

            // A NaN center makes every distance NaN, and NaN comparisons are false, so such input
            // passes the loop above and is only rejected here.
            if (double.IsNaN(radius) || double.IsNaN(startAngle) || double.IsNaN(endAngle))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check if points are in a straight line
        /// </summary>
        /// <param name="Vertexes"></param>
        /// <returns></returns>
        public static bool PointsOnLine(List<Vector2> Vertexes)
        {
            // LUprec is read before the input check and lowered by one when above one, so the
            // tolerance is one decimal coarser than the drawing: LUprec 4 gives 0.001, while
            // LUprec 1 stays 1 and gives 0.1.
            int LUprecTemp = LorveLiaControl.myDXF.DXF.DrawingVariables.LUprec;

            if (LUprecTemp > 1) LUprecTemp--;

            double precision = Math.Pow(10, -LUprecTemp);

            if (Vertexes == null || Vertexes.Count < 2)
            {
                return false;
            }

            // Any two points define a line, so they return true without a tolerance check.
            if (Vertexes.Count == 2)
            {
                return true;
            }

            Vector2 firstPoint = Vertexes[0];
            Vector2 secondPoint = Vertexes[1];

            // Slopes are measured from the first point, so each later point is compared with the
            // direction of the first two. If the first two points share X within 0.000001,
            // including when they coincide, the vertical branch below is taken.
            double initialSlope = CalculateSlope(firstPoint, secondPoint);

            if (initialSlope == double.PositiveInfinity)
            {
                // Handle vertical line scenario
                for (int i = 2; i < Vertexes.Count; i++)
                {
                    // For a vertical line only X is checked against the first point's X; Y is
                    // never examined.
                    if (Math.Abs(Vertexes[i].X - firstPoint.X) > precision)
                    {
                        return false;
                    }
                }
                return true;
            }

            // The slope difference is an absolute tolerance, so steep lines fail at smaller angle
            // changes than flat ones. A later point directly above or on the first point gives an
            // infinite slope and an infinite difference, so it fails. With precision 0.001,
            // (0,0),(1,2),(3,6) gives slopes 2 and 2 and passes.
            for (int i = 2; i < Vertexes.Count; i++)
            {
                Vector2 currentPoint = Vertexes[i];
                double currentSlope = CalculateSlope(firstPoint, currentPoint);

                if (Math.Abs(currentSlope - initialSlope) > precision)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Calculate slope using two points
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        private static double CalculateSlope(Vector2 p1, Vector2 p2)
        {
            // X differences under 0.000001 count as vertical and return positive infinity, which
            // PointsOnLine tests for; otherwise rise over run, e.g. (0,0) to (2,1) gives 0.5.
            if (Math.Abs(p2.X - p1.X) < 0.000001)
            {
                return double.PositiveInfinity; // Denote a vertical line with infinity
            }

            return (p2.Y - p1.Y) / (p2.X - p1.X);
        }

        /// <summary>
        /// Find the biggest subset of collinear points and return them as collinearSubset
        /// </summary>
        /// <param name="vertices"></param>
        /// <param name="collinearSubset"></param>
        /// <returns></returns>
        public static bool FindCollinearSubset(List<Vector2> vertices, out List<Vector2> collinearSubset)
        {
            // The out list is always assigned; it stays empty when the input is null or has fewer
            // than two points.
            collinearSubset = new List<Vector2>();

            if (vertices == null || vertices.Count < 2)
            {
                return false;
            }

            // Each pair i<j defines a candidate line and every point is tested against it, so the
            // work is cubic in the point count. Only a strictly larger subset replaces the best
            // one, so ties keep the first pair found.
            for (int i = 0; i < vertices.Count - 1; i++)
            {
                for (int j = i + 1; j < vertices.Count; j++)
                {
                    // The subset holds the pair first, then the other matches in list order. If
                    // the two chosen points are identical, IsCollinear is true for any third
                    // point, so the subset becomes the whole list.
                    List<Vector2> subset = new List<Vector2> { vertices[i], vertices[j] };

                    for (int k = 0; k < vertices.Count; k++)
                    {
                        if (k != i && k != j && IsCollinear(vertices[i], vertices[j], vertices[k]))
                        {
                            subset.Add(vertices[k]);
                        }
                    }

                    if (subset.Count > collinearSubset.Count)
                    {
                        collinearSubset = subset;
                    }
                }
            }
            // Only three or more points count; with two input points the out list holds both but
            // the method returns false.
            if (collinearSubset.Count > 2)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Verifica se um ponto especifico esta presente numa lista de pontos, podendo ser usado para definir uma
        /// precisao de pontos a pesquisar
        /// 
        /// </summary>
        internal static bool IsPointContainedInList(HashSet<Vector2> points, Vector2 point, double precision)
        {
            // Linear scan with the three-argument Vector2.Equals and the given precision, so the
            // set's hashing is not used and the cost grows with the set size; an empty set returns
            // false.
            foreach (Vector2 pointInList in points)
            {
                if (Vector2.Equals(pointInList, point, precision))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Calculate cross product to check if three points are in the same line
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <returns></returns>
        private static bool IsCollinear(Vector2 p1, Vector2 p2, Vector2 p3)
        {
            // Cross product of p2-p1 and p3-p2 compared with an absolute 0.000001, so the result
            // depends on coordinate scale; (0,0),(1,1),(2,2) gives 1*1-1*1=0 and is collinear.
            return Math.Abs((p2.Y - p1.Y) * (p3.X - p2.X) - (p2.X - p1.X) * (p3.Y - p2.Y)) < 0.000001;
        }

        /// <summary>
        /// From a list of entities, find the minumum area boundingbox and return 4 points
        /// </summary>
        /// <param name="Precision"></param>
        /// <param name="RotateEntities">Define if the entities are rotates to get the final boundingb box,
        /// or keep them in place and just rotate the fake bounding box </param>
        /// <returns> Returns 4 points in the order: if RotateEntities true: 00,01,11,01,
        /// else if RoateEntites false: start top left and then the other points in anti-clock wise</returns>
        public static List<Vector2> FindMinimumAreaBoundingRectangle(List<EntityObject> Entities, double Precision = 1.0, bool RotateEntities = true)
        {
            // An empty entity list returns an empty list before any drawing state is touched.
            List<Vector2> convexHull = new List<Vector2>();
            if (Entities.Count() == 0)
            {
                return convexHull;
            }
            // 1e20 marks that no area has been recorded yet, and the final check tests for it.
            double minimumArea = 1e20; // Initialize with a large value
            double rotationAngleToUse = 0;
            Vector2 Min, Max;
            Min = new Vector2();
            Max = new Vector2();

            // The entities are turned into sample points by EntitiesToPolygonNotSorted with 18 as
            // its second argument; the rotation search measures the box of these points.
            List<Vector2> points = EntitiesToPolygonNotSorted(Entities, 18);

            FindVertexesExtension(points, out Min, out Max);
            // Rotations pivot on the center of the points' axis-aligned box, and the same pivot is
            // used later to rotate the entities or the corners, so the result stays in place.
            Vector2 center = new Vector2((Max.X + Min.X) / 2, (Max.Y + Min.Y) / 2);

            Vector2 minBRC, maxBRC;
            minBRC = new Vector2();
            maxBRC = new Vector2();

            // Brute-force search in steps of Precision degrees over a full turn; Precision 1 means
            // 360 trials, and Precision must be positive or the angle never reaches 360.
            for (double rotationAngle = 0; rotationAngle < 360; rotationAngle += Precision)
            {
                List<Vector2> rotatedPoints = new List<Vector2>();

                // Rotate input points
                foreach (Vector2 point in points)
                {
                    // Rotation properties
                    Matrix scaling = new Matrix(1, 0, 0, 0, 1, 0, 0, 0, 1);
                    Vector3 rotation = new Vector3(0, 0, rotationAngle);
                    // The X and Y rotation components are zero, so only the turn about Z by
                    // rotationAngle degrees has any effect.
                    Matrix rotationMatrix = Matrix.RotationX(rotation.X * DegToRad) * Matrix.RotationY(rotation.Y * DegToRad) * Matrix.RotationZ(rotation.Z * DegToRad);
                    Vector2 rotatedPoint = point;
                    rotatedPoint = ModifyPoint(rotatedPoint.ToVector3(), center.ToVector3(), new Vector3(0, 0, 0), scaling, rotationMatrix).ToVector2();

                    rotatedPoints.Add(rotatedPoint);
                }

                // Find bounding box of rotated points
                FindVertexesExtension(rotatedPoints, out Min, out Max);

                // Calculate BRC area
                double area = (Max.X - Min.X) * (Max.Y - Min.Y);

                // Update minimum BRC if current area is smaller
                if (area < minimumArea)
                {
                    // The strict comparison above keeps the first angle that reaches the minimum;
                    // an axis-aligned 4 by 2 rectangle already has area 8 at angle 0, and the area
                    // 8 at 90 degrees does not replace it.
                    minimumArea = area;
                    minBRC = Min;
                    maxBRC = Max;
                    if (rotationAngle == 0)
                    {
                        rotationAngleToUse = 0;
                    }
                    else
                    {
                        rotationAngleToUse = rotationAngle + 1;
                    }
                    // The angle kept for the result is the trial angle itself, whatever the branch
                    // above assigned.
                    rotationAngleToUse = rotationAngle;
                }
            }

            if (RotateEntities)
            {
                // Rotate the entities and take their extents
                Vector3 entMinBRC, entMaxBRC;
                entMinBRC = new Vector3();
                entMaxBRC = new Vector3();
                // The caller's entities are passed to ModifyEntities with the winning angle about
                // the same center, and the box is then read from their extents, so the returned
                // corners describe the entities after that call.
                LorveLiaControl.myDXF.DXF.ModifyEntities(Entities, center, new Vector2(0, 0), 1, rotationAngleToUse);
                EntitiesExtensions(Entities, out entMinBRC, out entMaxBRC, 100);
                Vector2 BRCTL = new Vector2(entMinBRC.X, entMinBRC.Y); // TopLeft
                Vector2 BRCTR = new Vector2(entMaxBRC.X, entMinBRC.Y); // TopRight
                Vector2 BRCBR = new Vector2(entMaxBRC.X, entMaxBRC.Y); // BottomRight
                Vector2 BRCBL = new Vector2(entMinBRC.X, entMaxBRC.Y); // BottomLeft
                // Corners are listed as min-min, max-min, max-max, min-max, and this branch keeps
                // all four even if some coincide.
                convexHull = new List<Vector2> { BRCTL, BRCTR, BRCBR, BRCBL };
            }
            else
            {
                // Without moving the entities, the box found in the rotated frame is turned back
                // by the negative angle around the same center, so its corners lie around the
                // original geometry.
                Min = minBRC;
                Max = maxBRC;
                Vector2 BRCTL = new Vector2(Min.X, Min.Y); // TopLeft
                Vector2 BRCTR = new Vector2(Max.X, Min.Y); // TopRight
                Vector2 BRCBR = new Vector2(Max.X, Max.Y); // BottomRight
                Vector2 BRCBL = new Vector2(Min.X, Max.Y); // BottomLeft

                // Apply rotations in point
                Matrix scaling = new Matrix(1, 0, 0, 0, 1, 0, 0, 0, 1);
                Vector3 rotation = new Vector3(0, 0, -rotationAngleToUse);
                Matrix rotationMatrix = Matrix.RotationX(rotation.X * DegToRad) * Matrix.RotationY(rotation.Y * DegToRad) * Matrix.RotationZ(rotation.Z * DegToRad);
                BRCTL = ModifyPoint(BRCTL.ToVector3(), center.ToVector3(), new Vector3(0, 0, 0), scaling, rotationMatrix).ToVector2();
                BRCTR = ModifyPoint(BRCTR.ToVector3(), center.ToVector3(), new Vector3(0, 0, 0), scaling, rotationMatrix).ToVector2();
                BRCBR = ModifyPoint(BRCBR.ToVector3(), center.ToVector3(), new Vector3(0, 0, 0), scaling, rotationMatrix).ToVector2();
                BRCBL = ModifyPoint(BRCBL.ToVector3(), center.ToVector3(), new Vector3(0, 0, 0), scaling, rotationMatrix).ToVector2();

                // Duplicate corners are dropped, so a zero-width or zero-height box yields fewer
                // than four points and the method then returns an empty list.
                convexHull.Add(BRCTL);
                if (!convexHull.Contains(BRCTR)) convexHull.Add(BRCTR);
                if (!convexHull.Contains(BRCBR)) convexHull.Add(BRCBR);
                if (!convexHull.Contains(BRCBL)) convexHull.Add(BRCBL);
            }


            // Check if BRC was actually computed
            if (convexHull.Count == 4 && minimumArea != 1e20)
            {
                return convexHull;
            }
            // Otherwise return an empty list
            return new List<Vector2>();
        }

        /// <summary>
        /// Returns a list of points that are the end points, which are not connected to from a line;
        /// </summary>
        /// <param name="Entities"></param>
        /// <returns></returns>
        public static List<Vector2> NotConnectedPoints(IEnumerable<EntityObject> Entities)
        {
            // Empty input and lists of more than 3000 entities both return an empty list without
            // any search; Count() enumerates the sequence each time it is called.
            List<Vector2> points = new List<Vector2>();
            if (Entities.Count() == 0)
            {
                return points;
            }
            if (Entities.Count() > 3000)
            {
                return points;
            }
            int intRound = LorveLiaControl.myDXF.DXF.DrawingVariables.LUprec;
            // Endpoints are rounded to four decimals, replacing the LUprec value read above; the
            // later matching uses LUprec rounding in CountPointMultiplicity.
            intRound = 4;
            points = _NotConnectedPoints(Entities, intRound);
            return points;
        }

        /// <summary>
        /// Returns a list of points that are the end points, which are not connected to from a line;
        /// </summary>
        /// <param name="Entities"></param>
        /// <param name="intRound"></param>
        /// <returns></returns>
        internal static List<Vector2> _NotConnectedPoints(IEnumerable<EntityObject> Entities, int intRound)
        {
            // Collects two endpoints per open entity, then keeps the points whose LUprec-rounded
            // position occurs exactly once. For lines (0,0)-(1,0) and (1,0)-(2,0) the list is
            // (0,0),(1,0),(1,0),(2,0), the counts are 1, 2 and 1, and (0,0) and (2,0) are
            // returned; a point shared by three entities is not returned either.
            List<Vector2> points = new List<Vector2>();
            if (Entities.Count() == 0)
            {
                return points;
            }
            Vector2 startPoint = new Vector2();
            Vector2 endPoint = new Vector2();
            //Fill the points list
            foreach (EntityObject ent in Entities)
            {
                bool isAllowedLayer = true;
                // A non-empty HighlightNotContinuousLayersList limits the check to entities on
                // those layers; an empty list allows every layer.
                if (LorveLiaControl.myDXF.HighlightNotContinuousLayersList.Count() > 0)
                {
                    if (!LorveLiaControl.myDXF.HighlightNotContinuousLayersList.Contains(ent.Layer))
                    {
                        isAllowedLayer = false;
                    }
                }
                // Check if the Layer, Block and Entity is visible
                if (isAllowedLayer && isEntityVisible(ent))
                {
                    switch (ent.Type)
                    {
                        case EntityType.Ellipse:
                            // Inside the switch, continue moves on to the next entity, so full
                            // ellipses, and further down closed or too-short polylines, closed
                            // splines and closed multilines, add no points.
                            if (((Ellipse)ent).IsFullEllipse)
                                continue;
                            // Calculate the coordinates of the ellipse
                            Ellipse ellipse = (Ellipse)ent;

                            // Each end is the point at the given angle on an ellipse with half
                            // axes MajorAxis/2 and MinorAxis/2, turned by Rotation degrees about
                            // Z, moved from the normal-based object system into world coordinates
                            // and shifted by the center.
                            double angle = ellipse.StartAngle;
                            Vector3 vectorS = RotateAboutAxis(
                                                new Vector3(
                                                    ((ellipse.MajorAxis / 2) * Math.Cos(angle)),
                                                    ((ellipse.MinorAxis / 2) * Math.Sin(angle)),
                                                    0),
                                                Vector3.UnitZ, ellipse.Rotation * DegToRad);

                            Vector3 pCalcEllipseS = new Vector3();
                            // To coordenada do mundo
                            pCalcEllipseS = Transform(
                                vectorS,
                                ellipse.Normal,
                                CoordinateSystem.Object,
                                CoordinateSystem.World) + ellipse.Center;

                            startPoint = pCalcEllipseS.ToVector2();

                            angle = ellipse.EndAngle;
                            Vector3 vectorE = RotateAboutAxis(
                                                new Vector3(
                                                    ((ellipse.MajorAxis / 2) * Math.Cos(angle)),
                                                    ((ellipse.MinorAxis / 2) * Math.Sin(angle)),
                                                    0),
                                                Vector3.UnitZ, ellipse.Rotation * DegToRad);

                            Vector3 pCalcEllipseE = new Vector3();
                            // To coordenada do mundo
                            pCalcEllipseE = Transform(
                                vectorE,
                                ellipse.Normal,
                                CoordinateSystem.Object,
                                CoordinateSystem.World) + ellipse.Center;
                            endPoint = pCalcEllipseE.ToVector2();

                            startPoint = Vector2.Round(startPoint, intRound);
                            endPoint = Vector2.Round(endPoint, intRound);
                            // An ellipse whose two ends round to the same point is treated as
                            // closed and skipped.
                            if (startPoint == endPoint)
                                continue;
                            points.Add(startPoint);
                            points.Add(endPoint);
                            break;
                        case EntityType.Line:
                            startPoint = Vector2.Round(((Line)ent).StartPoint.ToVector2(), intRound);
                            endPoint = Vector2.Round(((Line)ent).EndPoint.ToVector2(), intRound);
                            points.Add(startPoint);
                            points.Add(endPoint);
                            break;
                        case EntityType.Arc:
                            //Ignore the z_axis to start_point
                            startPoint = Vector2.Round(((Arc)ent).StartPoint.ToVector2(), intRound);
                            endPoint = Vector2.Round(((Arc)ent).EndPoint.ToVector2(), intRound);

                            // For arcs and the types below, points are rounded first and then
                            // moved to world coordinates when the normal is not +Z, so transformed
                            // points are not rounded again here.
                            if (ent.Normal != Vector3.UnitZ)
                            {
                                //n.z == -1
                                startPoint = Transform(startPoint.ToVector3(), ent.Normal, CoordinateSystem.Object, CoordinateSystem.World).ToVector2();
                                endPoint = Transform(endPoint.ToVector3(), ent.Normal, CoordinateSystem.Object, CoordinateSystem.World).ToVector2();
                            }

                            points.Add(startPoint);
                            points.Add(endPoint);
                            break;
                        case EntityType.LightWeightPolyline:
                            if (((LwPolyline)ent).IsClosed)
                                continue;
                            // Polylines need at least two vertices; only the first and last
                            // positions are taken, whatever lies between them.
                            if (((LwPolyline)ent).Vertexes.Count() <= 1)
                                continue;
                            startPoint = Vector2.Round(((LwPolyline)ent).Vertexes.First().Position, intRound);
                            endPoint = Vector2.Round(((LwPolyline)ent).Vertexes.Last().Position, intRound);
                            if (ent.Normal != Vector3.UnitZ)
                            {
                                //n.z == -1
                                startPoint = Transform(startPoint.ToVector3(), ent.Normal, CoordinateSystem.Object, CoordinateSystem.World).ToVector2();
                                endPoint = Transform(endPoint.ToVector3(), ent.Normal, CoordinateSystem.Object, CoordinateSystem.World).ToVector2();
                            }

                            points.Add(startPoint);
                            points.Add(endPoint);
                            break;
                        case EntityType.Polyline:
                            if (((Polyline)ent).IsClosed)
                                continue;
                            if (((Polyline)ent).Vertexes.Count() <= 1)
                                continue;
                            startPoint = Vector2.Round(((Polyline)ent).Vertexes.First().Position.ToVector2(), intRound);
                            endPoint = Vector2.Round(((Polyline)ent).Vertexes.Last().Position.ToVector2(), intRound);
                            if (ent.Normal != Vector3.UnitZ)
                            {
                                //n.z == -1
                                startPoint = Transform(startPoint.ToVector3(), ent.Normal, CoordinateSystem.Object, CoordinateSystem.World).ToVector2();
                                endPoint = Transform(endPoint.ToVector3(), ent.Normal, CoordinateSystem.Object, CoordinateSystem.World).ToVector2();
                            }

                            points.Add(startPoint);
                            points.Add(endPoint);
                            break;
                        case EntityType.Spline:
                            if (((Spline)ent).IsClosed)
                                continue;
                            // Spline ends are taken from the first and last control points.
                            startPoint = Vector2.Round(((Spline)ent).ControlPoints.First().Position.ToVector2(), intRound);
                            endPoint = Vector2.Round(((Spline)ent).ControlPoints.Last().Position.ToVector2(), intRound);
                            if (ent.Normal != Vector3.UnitZ)
                            {
                                //n.z == -1
                                startPoint = Transform(startPoint.ToVector3(), ent.Normal, CoordinateSystem.Object, CoordinateSystem.World).ToVector2();
                                endPoint = Transform(endPoint.ToVector3(), ent.Normal, CoordinateSystem.Object, CoordinateSystem.World).ToVector2();
                            }

                            points.Add(startPoint);
                            points.Add(endPoint);
                            break;
                        case EntityType.MLine:
                            if (((MLine)ent).IsClosed)
                                continue;
                            // Each multiline element gives one point at the first vertex and one
                            // at the last: the vertex location plus the element's first distance
                            // times the miter direction. For location (0,0), miter (0,1) and
                            // distance 0.5 the point is (0,0.5).
                            MLine mline = (MLine)ent;
                            int noPoint = 0;
                            for (int i = 0; i < mline.Vertexes[noPoint].Distances.Count(); i++)
                            {
                                noPoint = 0;
                                Vector2 point = new Vector2((mline.Vertexes[noPoint].Location.X + (mline.Vertexes[noPoint].Distances[i][0] * mline.Vertexes[noPoint].Miter.X)), (mline.Vertexes[noPoint].Location.Y + (mline.Vertexes[noPoint].Distances[i][0] * mline.Vertexes[noPoint].Miter.Y)));
                                point = Vector2.Round(point, intRound);
                                if (ent.Normal != Vector3.UnitZ)
                                {
                                    //n.z == -1
                                    point = Transform(point.ToVector3(), ent.Normal, CoordinateSystem.Object, CoordinateSystem.World).ToVector2();
                                }
                                points.Add(point);

                                noPoint = mline.Vertexes.Count() - 1;
                                point = new Vector2((mline.Vertexes[noPoint].Location.X + (mline.Vertexes[noPoint].Distances[i][0] * mline.Vertexes[noPoint].Miter.X)), (mline.Vertexes[noPoint].Location.Y + (mline.Vertexes[noPoint].Distances[i][0] * mline.Vertexes[noPoint].Miter.Y)));
                                point = Vector2.Round(point, intRound);
                                if (ent.Normal != Vector3.UnitZ)
                                {
                                    //n.z == -1
                                    point = Transform(point.ToVector3(), ent.Normal, CoordinateSystem.Object, CoordinateSystem.World).ToVector2();
                                }
                                points.Add(point);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            //Find points that are only once in the list
            List<Vector2> notcontinuouspoints = new List<Vector2>();
            // Keys are rounded to LUprec while the points hold four-decimal values, so for each
            // key seen once, the first point whose LUprec rounding matches is returned with its
            // four-decimal coordinates.
            foreach (var item in CountPointMultiplicity(points))
            {
                if (item.Value == 1)
                {
                    foreach (var point in points)
                    {
                        if (item.Key == Vector2.Round(point, LorveLiaControl.myDXF.DXF.DrawingVariables.LUprec))
                        {
                            notcontinuouspoints.Add(point);
                            break;
                        }
                    }
                }
            }
            // Sets the class-wide Epsilon to 0.000001 as a side effect for later callers.
            Epsilon = 0.000001;
            return notcontinuouspoints;
        }

        /// <summary>
        /// Count the appearences of each vertex of an entity outline
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        private static Dictionary<Vector2, int> CountPointMultiplicity(List<Vector2> points)
        {
            Dictionary<Vector2, int> pointMultiplicity = new Dictionary<Vector2, int>();

            // Keys are rounded to the drawing's LUprec, so nearby points merge; with LUprec 2,
            // (1.004,2) and (1.001,2) both become (1.00,2.00) and count 2.
            int intRound = LorveLiaControl.myDXF.DXF.DrawingVariables.LUprec;
            for (int i = 0; i < points.Count; i++)
            {
                Vector2 roundedPoint = Vector2.Round(points[i], intRound);

                // Every point is counted, including both ends of one entity, so a line whose two
                // ends round to the same key counts twice and is not reported.
                if (pointMultiplicity.ContainsKey(roundedPoint))
                {
                    pointMultiplicity[roundedPoint]++;
                }
                else
                {
                    pointMultiplicity[roundedPoint] = 1;
                }
            }

            return pointMultiplicity;
        }
    }
}
