/*
 * Tests whether drawing entities lie inside a polygon, and picks the closed boundary that
 * surrounds a given point. EntityInsidePolygon reduces each entity type to a few sample points,
 * and every one must pass the vertex-array PointInPolygon test. The entity-based PointInPolygon
 * overloads flatten entities into segments with ToLineArcEntities and sort them with
 * SortLineArcEntities. They then collect the distinct segment endpoints in order as polygon
 * vertices and pass them to the array overload. EntitiesOutsidePoint narrows the loops from
 * FindLoops to one containing the point using PolygonInPolygon, while EntityOutsidePoint chooses
 * among single visible, closed entities by distance to the point.
 */
using LorveLia.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorveLia
{
    /// <summary>
    /// This class gives several math functions concerning vectors
    /// </summary>
    
    public partial class MathHelper
    {
        #region public methods
        /// <summary>
        /// Returns false at the first sample point that falls outside, and true only when every
        /// tested point passes. Only the chosen sample points are checked, so what lies between
        /// them is not tested. For example, a line counts as inside whenever both of its endpoints
        /// are.
        /// </summary>
        public static bool EntityInsidePolygon(List<Vector2> Vertexes, EntityObject Entity)
        {
            // The switch has no default branch, so an entity type not listed here skips all tests
            // and reaches the final return true.
            switch (Entity.Type)
            {
                case EntityType.Point:
                    if (!PointInPolygon(Vertexes, ((Point)Entity).Position.ToVector2()))
                        return false;
                    break;
                case EntityType.Line:
                    if (!PointInPolygon (Vertexes, ((Line)Entity).StartPoint.ToVector2()))
                        return false;
                    if (!PointInPolygon(Vertexes, ((Line)Entity).EndPoint.ToVector2()))
                        return false;
                    break;
                case EntityType.Arc:
                    if (!PointInPolygon(Vertexes, ((Arc)Entity).StartPoint.ToVector2()))
                        return false;
                    if (!PointInPolygon(Vertexes, ((Arc)Entity).EndPoint.ToVector2()))
                        return false;
                    // An arc is sampled at its start, end and midpoint, so a bulge beyond those
                    // three points is not detected.
                    if (!PointInPolygon(Vertexes, ((Arc)Entity).MidPoint.ToVector2()))
                        return false;
                    break;
                case EntityType.MLine:
                    foreach (MLineVertex MLV in ((MLine)Entity).Vertexes)
                    {
                        for (int i = 0; i < MLV.Distances.Count(); i++)
                        {
                            // Each offset point is Location plus the first value of Distances[i]
                            // times Miter. For example, Location (10,0), Miter (0,1) and a
                            // distance of 2 give (10,2). Only index 0 of each distance array is
                            // used.
                            Vector2 V2 = new Vector2(MLV.Location.X + MLV.Distances[i][0] * MLV.Miter.X, MLV.Location.Y + MLV.Distances[i][0] * MLV.Miter.Y);

                            if (!PointInPolygon(Vertexes, V2))
                                return false;
                        }
                    }
                    break;
                case EntityType.LightWeightPolyline:
                    foreach (LwPolylineVertex LWV in ((LwPolyline)Entity).Vertexes)
                    {
                        // LwPolyline vertex positions are already Vector2, so unlike the Polyline
                        // branch no conversion is needed.
                        if (!PointInPolygon(Vertexes, LWV.Position))
                           return false;
                    }
                    break;
                case EntityType.Polyline:
                    foreach (PolylineVertex PV in ((LorveLia.Entities.Polyline)Entity).Vertexes)
                    {
                        if (!PointInPolygon(Vertexes, PV.Position.ToVector2()))
                            return false;
                    }
                    break;
                // Tests the four axis-extreme points of the circle, center ± radius along X and Y.
                // For center (0,0) and radius 5 these are (-5,0), (5,0), (0,-5) and (0,5).
                case EntityType.Circle:
                    if (!PointInPolygon(Vertexes, ((Circle)Entity).Center.ToVector2() - new Vector2(((Circle)Entity).Radius, 0.0)))
                        return false;
                    if (!PointInPolygon(Vertexes, ((Circle)Entity).Center.ToVector2() + new Vector2(((Circle)Entity).Radius, 0.0)))
                        return false;
                    if (!PointInPolygon(Vertexes, ((Circle)Entity).Center.ToVector2() - new Vector2(0.0, ((Circle)Entity).Radius)))
                        return false;
                    if (!PointInPolygon(Vertexes, ((Circle)Entity).Center.ToVector2() + new Vector2(0.0, ((Circle)Entity).Radius)))
                        return false;
                    break;
                case EntityType.Ellipse:
                    // The ellipse is first turned into a polyline with an argument of 4, and each
                    // resulting vertex must lie inside the polygon.
                    foreach (LwPolylineVertex LWV in ((Ellipse)Entity).ToPolyline(4).Vertexes)
                    {
                        if (!PointInPolygon(Vertexes, LWV.Position))
                            return false;
                    }
                    break;
                case EntityType.Spline:
                    foreach (PolylineVertex PV in ((Spline)Entity).ToPolyline(4).Vertexes)
                    {
                        if (!PointInPolygon(Vertexes, PV.Position.ToVector2()))
                            return false;
                    }
                    break;
                case EntityType.Insert:
                    // Inserts, dimensions, leaders, texts and hatches are tested only at the min
                    // and max corners of their extents; the other two corners of that box are not
                    // checked.
                    if (!PointInPolygon(Vertexes, ((Insert)Entity).MinExtension.ToVector2()))
                        return false;
                    if (!PointInPolygon(Vertexes, ((Insert)Entity).MaxExtension.ToVector2()))
                        return false;
                    break;
                case EntityType.Dimension:
                    if (!PointInPolygon(Vertexes, ((Dimension)Entity).MinExtension.ToVector2()))
                        return false;
                    if (!PointInPolygon(Vertexes, ((Dimension)Entity).MaxExtension.ToVector2()))
                        return false;
                    break;
                case EntityType.Leader:
                    if (!PointInPolygon(Vertexes, ((Leader)Entity).MinExtension.ToVector2()))
                        return false;
                    if (!PointInPolygon(Vertexes, ((Leader)Entity).MaxExtension.ToVector2()))
                        return false;
                    break;
                case EntityType.MText:
                    // MText and Text extents are passed as they are, with no ToVector2 call,
                    // unlike the other extent-based branches.
                    if (!PointInPolygon(Vertexes, ((MText)Entity).MinExtension))
                        return false;
                    if (!PointInPolygon(Vertexes, ((MText)Entity).MaxExtension))
                        return false;
                    break;
                case EntityType.Text:
                    if (!PointInPolygon(Vertexes, ((Text)Entity).MinExtension))
                        return false;
                    if (!PointInPolygon(Vertexes, ((Text)Entity).MaxExtension))
                        return false;
                    break;
                case EntityType.Hatch:
                    if (!PointInPolygon(Vertexes, ((Hatch)Entity).MinExtension.ToVector2()))
                        return false;
                    if (!PointInPolygon(Vertexes, ((Hatch)Entity).MaxExtension.ToVector2()))
                        return false;
                    break;
                case EntityType.Ole2Frame:
                    if (!PointInPolygon(Vertexes, ((Ole2Frame)Entity).StartPoint.ToVector2()))
                        return false;
                    if (!PointInPolygon(Vertexes, ((Ole2Frame)Entity).EndPoint.ToVector2()))
                        return false;
                    break;
                case EntityType.Image:
                    if (!PointInPolygon(Vertexes, ((Image)Entity).Position.ToVector2()))
                        return false;
                    // The second corner is Position offset by (Width, Height). Position (1,1),
                    // width 4 and height 2 give (5,3).
                    if (!PointInPolygon(Vertexes, ((Image)Entity).Position.ToVector2() + new Vector2(((Image)Entity).Width, ((Image)Entity).Height)))
                        return false;
                    break;
                case EntityType.Solid:
                    // Solid, Trace and Face3D are checked at all four corner vertices, projected
                    // to 2D.
                    if (!PointInPolygon(Vertexes, ((Solid)Entity).FirstVertex.ToVector2()))
                        return false;
                    if (!PointInPolygon(Vertexes, ((Solid)Entity).SecondVertex.ToVector2()))
                        return false;
                    if (!PointInPolygon(Vertexes, ((Solid)Entity).ThirdVertex.ToVector2()))
                        return false;
                    if (!PointInPolygon(Vertexes, ((Solid)Entity).FourthVertex.ToVector2()))
                        return false;
                    break;
                case EntityType.Trace:
                    if (!PointInPolygon(Vertexes, ((Trace)Entity).FirstVertex.ToVector2()))
                        return false;
                    if (!PointInPolygon(Vertexes, ((Trace)Entity).SecondVertex.ToVector2()))
                        return false;
                    if (!PointInPolygon(Vertexes, ((Trace)Entity).ThirdVertex.ToVector2()))
                        return false;
                    if (!PointInPolygon(Vertexes, ((Trace)Entity).FourthVertex.ToVector2()))
                        return false;
                    break;
                case EntityType.Face3D:
                    if (!PointInPolygon(Vertexes, ((Face3D)Entity).FirstVertex.ToVector2()))
                        return false;
                    if (!PointInPolygon(Vertexes, ((Face3D)Entity).SecondVertex.ToVector2()))
                        return false;
                    if (!PointInPolygon(Vertexes, ((Face3D)Entity).ThirdVertex.ToVector2()))
                        return false;
                    if (!PointInPolygon(Vertexes, ((Face3D)Entity).FourthVertex.ToVector2()))
                        return false;
                    break;
                case EntityType.Ray:
                    // Rays and construction lines are tested only at their origin, since they have
                    // no second endpoint.
                    if (!PointInPolygon(Vertexes, ((Ray)Entity).Origin.ToVector2()))
                        return false;
                    break;
                case EntityType.XLine:
                    if (!PointInPolygon(Vertexes, ((XLine)Entity).Origin.ToVector2()))
                        return false;
                    break;
                case EntityType.Underlay:
                    if (!PointInPolygon(Vertexes, ((Underlay)Entity).Position.ToVector2()))
                        return false;
                    break;
            }
            return true;
        }

        /// <summary>
        /// Returns one loop of entities that contains Position, or null when FindLoops finds no
        /// loop or no loop contains the point.
        /// </summary>
        public static List<EntityObject> EntitiesOutsidePoint(List<EntityObject> Entities, Vector2 Position)
        {
            List<List<EntityObject>> LEs = FindLoops(Entities);

            // Any non-zero count enters the else-if branch. If no loop contains the point, none of
            // the inner branches return, and control reaches the final null.
            if (LEs.Count == 0)
                return null;
            else if (LEs.Count >= 1)
            {
                List<List<EntityObject>> LEsTruncated = new List<List<EntityObject>>();
                List<List<Vector2>> LVerticesTruncated = new List<List<Vector2>>();

                foreach (List<EntityObject> LE in LEs)
                {
                    // Each loop is flattened into a vertex list, which is kept in the same order
                    // as its loop so that the two lists can be indexed together below.
                    List<Vector2> Vertexes = EntitiesToPolygon(LE, 18);
                    if (PointInPolygon(Vertexes, Position))
                    {
                        // List.Contains compares lists by reference here, so this only skips the
                        // same loop instance appearing twice.
                        if (!LEsTruncated.Contains(LE))
                        {
                            LVerticesTruncated.Add(Vertexes);
                            LEsTruncated.Add(LE);
                        }
                    }
                }

                if (LEsTruncated.Count() == 1)
                    return LEsTruncated.First();
                else if (LEsTruncated.Count() == 2)
                {
                    // With exactly two candidates, the second is returned when PolygonInPolygon
                    // reports true for the pair, otherwise the first.
                    if (PolygonInPolygon(LVerticesTruncated[0].ToArray(), LVerticesTruncated[1].ToArray()))
                        return LEsTruncated[1];
                    else
                        return LEsTruncated[0];
                }
                else if (LEsTruncated.Count() > 2)
                {
                    List<List<EntityObject>> LEsTruncatedToKeep = new List<List<EntityObject>>();
                    List<List<Vector2>> LVerticesTruncatedToKeep = new List<List<Vector2>>();

                    // Compares each consecutive pair. When the test is true, the second loop is
                    // appended; when it is false, the first loop is put at the front. For
                    // candidates A, B, C where (A,B) is true and (B,C) is false, the kept list
                    // becomes [B, B]. The kept list always has one entry fewer than the
                    // candidates.
                    for (int i = 0; i < LEsTruncated.Count() - 1; i++)
                    {
                        if (PolygonInPolygon(LVerticesTruncated[i].ToArray(), LVerticesTruncated[i + 1].ToArray()))
                        {
                            LEsTruncatedToKeep.Add(LEsTruncated[i + 1]);
                            LVerticesTruncatedToKeep.Add(LVerticesTruncated[i + 1]);
                        }
                        else
                        {
                            LEsTruncatedToKeep.Insert(0, LEsTruncated[i]);
                            LVerticesTruncatedToKeep.Insert(0, LVerticesTruncated[i]);
                        }
                    }

                    List<EntityObject> LEsResult = new List<EntityObject>();

                    // LEsResult holds the tightest loop found so far and is replaced whenever a
                    // later kept loop lies inside it.
                    LEsResult = LEsTruncatedToKeep[0];
                    List<Vector2> VResult = LVerticesTruncatedToKeep[0];
                    // A single pass over the kept loops, each tested only against the current
                    // result, so the outcome depends on the order built above.
                    for (int i = 1; i < LEsTruncatedToKeep.Count(); i++)
                    {
                        if (PolygonInPolygon(VResult.ToArray(), LVerticesTruncatedToKeep[i].ToArray()))
                        {
                            LEsResult = LEsTruncatedToKeep[i];
                            VResult = LVerticesTruncatedToKeep[i];
                        }
                    }

                    return LEsResult;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the single visible, closed entity that contains Position. With several such
        /// entities, it returns the one whose flattened outline comes nearest to the point.
        /// Otherwise it returns null.
        /// </summary>
        public static EntityObject EntityOutsidePoint(IEnumerable<EntityObject> Entities, Vector2 Position)
        {
            List<EntityObject> ResultEntities = new List<EntityObject>();

            foreach (var ent in Entities)
            {
                // All three conditions must hold. PointInPolygon(ent, Position) flattens the
                // entity, so the cheaper checks run first.
                if (isEntityVisible(ent)) 
                    if (isEntityClosed(ent))
                        if (PointInPolygon(ent, Position))
                            ResultEntities.Add(ent);
            }

            if (ResultEntities.Count() == 1 && isEntityClosed(ResultEntities[0]))
                return ResultEntities[0];
            else if (ResultEntities.Count() > 1)
            {
                int Count = 0;
                int CountToRetur = 0;
                // Acts as a very large starting distance, so the first endpoint measured always
                // replaces it.
                double MinDist = 1e20;

                foreach (EntityObject entity in ResultEntities)
                {
                    // Every element is cast to Line below, so any element of another type throws
                    // InvalidCastException.
                    List<EntityObject> LLA = ToLineArcEntities(entity, 100, true);

                    for (int i = 0; i < LLA.Count; i++)
                    {
                        double Dist = Vector2.Distance(((Line)LLA[i]).StartPoint.ToVector2(), Position); 
                        // The strict comparison keeps the earlier entity on a tie. Count tracks
                        // the index into ResultEntities of the entity being scanned.
                        if (MinDist > Dist)
                        {
                            MinDist = Dist;
                            CountToRetur = Count;
                        }
                        Dist = Vector2.Distance(((Line)LLA[i]).EndPoint.ToVector2(), Position);
                        if (MinDist > Dist)
                        {
                            MinDist = Dist;
                            CountToRetur = Count;
                        }
                    }
                    Count++;
                }

                // If the chosen entity fails this closed check, the method falls through and
                // returns null.
                if (isEntityClosed(ResultEntities[CountToRetur]))
                    return ResultEntities[CountToRetur];
            }

            return null;

        }

        /// <summary>Checks whether a point lies inside the polygon formed by a set of entities</summary>
        public static bool PointInPolygon(IEnumerable<EntityObject> Entities, Vector2 Position)
        {
            // Flattens all the entities with an argument of 100 and sorts the segments clockwise.
            // It then walks them in that order, so the vertex list follows the outline.
            List<EntityObject> LLA = SortLineArcEntities(ToLineArcEntities(Entities, 100, true), clockwise: true);
            List<Vector2> Vertexes = new List<Vector2>();
            Vector2 V2 = new Vector2();

            foreach (Line LL in LLA)
            {
                V2 = LL.StartPoint.ToVector2();
                // Consecutive segments share an endpoint. Skipping vertices already in the list
                // keeps each corner once, for example two joined segments give three vertices, not
                // four.
                if (!IsVertexContainedInList(V2, Vertexes))
                    Vertexes.Add(V2);

                V2 = LL.EndPoint.ToVector2();
                if (!IsVertexContainedInList(V2, Vertexes))
                    Vertexes.Add(V2);
            }

            // Copies the vertex list element by element into the array form taken by the core
            // test.
            Vector2[] VTPolygon = new Vector2[Vertexes.Count];

            for (int i = 0; i < Vertexes.Count; i++)
                VTPolygon[i] = Vertexes[i];

            return PointInPolygon(VTPolygon, Position);
        }

        /// <summary>Checks whether a point lies inside a polygon given by its vertexes</summary>
        public static bool PointInPolygon(List<Vector2> Vertexes, Vector2 Position)
        {
            // Converts the list to an array and defers to the array overload, which does the
            // actual point test.
            return PointInPolygon(Vertexes.ToArray(), Position);
        }

        /// <summary>
        /// Same construction as the multi-entity overload, but for a single entity and with an
        /// argument of 18 instead of 100.
        /// </summary>
        public static bool PointInPolygon(EntityObject Entity, Vector2 Position)
        {
            List<EntityObject> LLA = SortLineArcEntities(ToLineArcEntities(Entity, 18, true), clockwise: true);
            List<Vector2> Vertexes = new List<Vector2>();
            Vector2 V2 = new Vector2();

            // The foreach declares Line, so each element is cast. A non-Line element from the
            // flattening throws InvalidCastException.
            foreach (Line LL in LLA)
            {
                V2 = LL.StartPoint.ToVector2();
                if (!IsVertexContainedInList(V2, Vertexes))
                    Vertexes.Add(V2);

                V2 = LL.EndPoint.ToVector2();
                if (!IsVertexContainedInList(V2, Vertexes))
                    Vertexes.Add(V2);
            }

            return PointInPolygon(Vertexes.ToArray(), Position);
        }
        #endregion
    }
}
