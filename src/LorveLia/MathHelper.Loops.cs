/*
 * Groups drawing entities into closed loops, and then into parts, where a part is an outermost
 * loop plus, if asked, whatever lies inside it. FindLoops drops some entities and sorts the rest
 * into ones that close on themselves and open pieces. Contour chains the pieces, and ClosedLoop
 * decides which chains count. LoopsInsideLoops and FindParts both start from FindLoops, turn each
 * loop into a point polygon with EntitiesToPolygon and test nesting with PolygonInPolygon.
 * FindParts first narrows the candidate pairs by area and bounding box, using SignedArea,
 * GetBounds and BoundsContains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorveLia.Entities;


namespace LorveLia
{
    public partial class MathHelper
    {

        /// <summary>
        /// Returns a list of loops, each a list of entities. Nothing is removed from the input
        /// list; filtering happens in a local copy.
        /// </summary>
        public static List<List<EntityObject>> FindLoops(List<EntityObject> Entities)
        {
            List<List<EntityObject>> myLoops = new();
            List<EntityObject> Internal = new();
            List<EntityObject> Lines = new();

            // Any entity returned by ZeroLenghtEntities or NotConnectedEntities is left out of
            // every later step.
            List<EntityObject> ZeroLenghtEnts = ZeroLenghtEntities(Entities);
            List<EntityObject> NotConnectedEnts = NotConnectedEntities(Entities);
            List<EntityObject> TempEntities = new();
            foreach (EntityObject item in Entities)
            {
                if (!ZeroLenghtEnts.Contains(item) && !NotConnectedEnts.Contains(item))
                {
                    TempEntities.Add(item);
                }
            }
            foreach (EntityObject item in TempEntities)
            {
                // Internal collects entities that form a loop on their own, while Lines collects
                // open pieces that still have to be chained into loops.
                switch (item.Type)
                {
                    case EntityType.Spline:
                        {
                            if ((item as Spline).IsClosed)
                            {
                                Internal.Add(item);
                            }
                            else
                            {
                                Lines.Add(item);
                            }
                        }
                        break;
                    case EntityType.MLine:
                        {
                            // The MLine is exploded and converted to LwPolylines, passing 36
                            // unchanged. All resulting polylines go to the same bucket, chosen by
                            // the MLine's own IsClosed flag.
                            List<EntityObject> mpLines = (item as MLine).Explode();
                            List<LwPolyline> lwPolylines = LorveLiaControl.myDXF.EntitiesToLwPolylines(mpLines, 36);
                            if ((item as MLine).IsClosed)
                            {
                                Internal.AddRange(lwPolylines);
                            }
                            else
                            {
                                Lines.AddRange(lwPolylines);
                            }
                        }
                        break;
                    case EntityType.Circle:
                        Internal.Add(item);
                        break;
                    case EntityType.Ellipse:
                        {
                            if ((item as Ellipse).IsFullEllipse)
                            {
                                Internal.Add(item);
                            }
                            else
                            {
                                Lines.Add(item);
                            }
                        }
                        break;
                    case EntityType.LightWeightPolyline:
                        {
                            // A closed polyline also needs more than two vertexes to count as a
                            // loop on its own; with two vertexes it goes to Lines and is treated
                            // as an open piece.
                            if ((item as LwPolyline).IsClosed && (item as LwPolyline).Vertexes.Count > 2)
                            {
                                Internal.Add(item);
                            }
                            else
                            {
                                Lines.Add(item);
                            }
                        }
                        break;
                    case EntityType.Polyline:
                        {
                            if ((item as Polyline).IsClosed && (item as Polyline).Vertexes.Count > 2)
                            {
                                Internal.Add(item);
                            }
                            else
                            {
                                Lines.Add(item);
                            }
                        }
                        break;
                    // Every type listed from here to XLine is dropped and takes part in no loop.
                    case EntityType.AcadProxyEntity:
                        break;
                    case EntityType.AcadTable:
                        break;
                    case EntityType.Body:
                        break;
                    case EntityType.Surface:
                        break;
                    case EntityType.Dimension:
                        break;
                    case EntityType.Face3D:
                        break;
                    case EntityType.Hatch:
                        break;
                    case EntityType.Helix:
                        break;
                    case EntityType.Image:
                        break;
                    case EntityType.Insert:
                        break;
                    case EntityType.Leader:
                        break;
                    case EntityType.MText:
                        break;
                    case EntityType.OleFrame:
                        break;
                    case EntityType.Ole2Frame:
                        break;
                    case EntityType.PolyfaceMesh:
                        break;
                    case EntityType.Ray:
                        break;
                    case EntityType.Region:
                        break;
                    case EntityType.Solid:
                        break;
                    case EntityType.Tolerance:
                        break;
                    case EntityType.Underlay:
                        break;
                    case EntityType.Viewport:
                        break;
                    case EntityType.Wipeout:
                        break;
                    case EntityType.XLine:
                        break;
                    // Any type not named in this switch is treated as an open piece to be chained.
                    default:
                        Lines.Add(item);
                        break;
                }
            }
            List<List<EntityObject>> internalLoops = new List<List<EntityObject>>();
            HashSet<EntityObject> loopedEntities = new HashSet<EntityObject>();

            foreach (EntityObject ent in Lines)
            {
                // Entities already collected into an earlier contour are skipped, so the same
                // chain is not gathered again from each of its members.
                if (loopedEntities.Contains(ent)) continue;


                var contour = Contour(Lines, ent);

                // Entities of any non-empty contour are marked, even if it later fails ClosedLoop,
                // so they are never retried as the start of another chain in this pass.
                if (contour.Count > 0)
                {
                    internalLoops.Add(contour);
                   foreach(var thisloop in contour)
                    {
                        loopedEntities.Add(thisloop);
                    }
                }
            }

            // The candidate set is the self-closed entities plus the members of every first-pass
            // contour that ClosedLoop accepts.
            List<EntityObject> FinalEnts = new();
            FinalEnts.AddRange(Internal);/// adding full circles as external and internal definitions
            foreach (List<EntityObject> thisObject in internalLoops)
            {

                if (ClosedLoop(thisObject))
                {

                    FinalEnts.AddRange(thisObject);
                }
            }


            // This set is separate from loopedEntities above; the two names differ only in case.
            HashSet<EntityObject> LoopedEntities = new HashSet<EntityObject>();

            foreach (EntityObject ent in FinalEnts)
            {
                if (LoopedEntities.Contains(ent)) continue;
                // An invisible entity is never used as a starting point, but it can still end up
                // in a contour started from a visible neighbour.
                if (!isEntityVisible(ent)) continue;

                var contour = Contour(FinalEnts, ent);

                if (ClosedLoop(contour))
                {
                    LoopedEntities.UnionWith(contour);
                    myLoops.Add(contour);
                }


            }

            return myLoops;

        }
        /// <summary>
        /// Returns the flattened entities of every loop that lies inside another loop, after the
        /// outer boundary has been removed.
        /// </summary>
        public static List<EntityObject> LoopsInsideLoops(IEnumerable<EntityObject> Entities)
        {
            List<EntityObject> insideLoops = new List<EntityObject>();

            List<EntityObject> externalenetities = new List<EntityObject>();
            // Entities returned by ExternalContour are excluded, so the outer boundary is not
            // among the loops compared.
            externalenetities = ExternalContour(Entities);
            List<EntityObject> InternalEntities = new List<EntityObject>();
            foreach (EntityObject ent in Entities)
            {
                if (externalenetities.Contains(ent)) continue;
                InternalEntities.Add(ent);

            }


            List<List<EntityObject>> AllLoops = FindLoops(InternalEntities);


            // The nesting test below is quadratic: 999 loops already means about 998,000 pairs. At
            // 1000 or more loops it is skipped and the empty list is returned.
            if (AllLoops.Count() < 1000)
            {
                List<List<Vector2>> loopContours = new List<List<Vector2>>();

                foreach (List<EntityObject> thisLoop in AllLoops)
                {
                    loopContours.Add(EntitiesToPolygon(thisLoop, 18));
                }

                for (int index = 0; index < AllLoops.Count; index++)
                {
                    for (int index2 = 0; index2 < AllLoops.Count; index2++)
                    {
                        // The != compares list references, so a loop is never tested against
                        // itself. A loop inside several others has its entities added once per
                        // enclosing loop, so the result can hold duplicates.
                        if (AllLoops[index] != AllLoops[index2] && PolygonInPolygon(loopContours[index].ToArray(), loopContours[index2].ToArray()))
                        {
                            insideLoops.AddRange(AllLoops[index2]);

                        }
                    }
                }
            }


            return insideLoops;



        }
        /// <summary>
        /// Returns each outermost loop as a part, optionally with the entities inside it.
        /// </summary>
        public static List<List<EntityObject>> FindParts(List<EntityObject> Entities, bool IncludeInternalEntities = false)
        {
            // The flag is written back before the final return, so on that path the document's
            // Modified state matches the one on entry.
            bool SaveModified = LorveLiaControl.myDXF.DXF.Modified;
            List<EntityObject> zeroEntities = ZeroLenghtEntities(Entities);
            // This removes the entities from the caller's own list. It walks backwards over
            // zeroEntities and removes each item by reference.
            for (int eindex = zeroEntities.Count - 1; eindex >= 0; eindex--)
            {
                EntityObject item = zeroEntities[eindex];
                Entities.Remove(item);
            }

            List<List<EntityObject>> AllLoops = FindLoops(Entities);

            List<List<Vector2>> loopContours = new List<List<Vector2>>();


            for (int index = 0; index < AllLoops.Count; index++)
            {
                List<Vector2> dummy = EntitiesToPolygon(AllLoops[index], 12);
                loopContours.Add(dummy);
            }

            List<List<EntityObject>> insideLoops = new List<List<EntityObject>>();
            int loopCount = loopContours.Count;
            var pts = new Vector2[loopCount][];
            var bounds = new (double Xmin, double Ymin, double Xmax, double Ymax)[loopCount];

            var areaAbs = new double[loopCount];
            for (int i = 0; i < loopCount; i++)
            {
                var loop = loopContours[i];

                var arr = loop.ToArray();
                // One loop with an empty polygon makes the whole method return null, so callers
                // must handle null. Stopping here also keeps GetBounds from reading p[0] of an
                // empty array.
                if (arr.Count() == 0)
                {
                    return null;
                }
                pts[i] = arr;
                bounds[i] = GetBounds(arr);
                areaAbs[i] = Math.Abs(SignedArea(arr));
            }
            var insideIndices = new HashSet<int>();
            for (int A = 0; A < loopCount; A++)
            {
                for (int B = 0; B < loopCount; B++)
                {
                    // B can only lie inside A if A's area is at least B's. Loops of equal area are
                    // tested in both directions.
                    if (A == B || areaAbs[A] < areaAbs[B])
                        continue;
                    // The box test is a cheap rejection before the costlier PolygonInPolygon call.
                    if (!BoundsContains(bounds[A], bounds[B]))
                        continue;
                    if (!PolygonInPolygon(pts[A], pts[B]))
                        continue;
                    // HashSet.Add returns false for an index already present, so a loop nested in
                    // several others is listed once.
                    if (insideIndices.Add(B))
                        insideLoops.Add(AllLoops[B]);
                }
            }


            List<List<Vector2>> partContours = new List<List<Vector2>>();
            List<List<EntityObject>> partLoops = new List<List<EntityObject>>();
            for (int index = 0; index < AllLoops.Count; index++)
            {
                // List.Contains here compares list references, which works because insideLoops
                // holds the same list objects as AllLoops.
                if (!insideLoops.Contains(AllLoops[index]))
                {
                    partLoops.Add(AllLoops[index]);
                    partContours.Add(loopContours[index]);
                }
            }

            List<List<EntityObject>> FinalParts = new();
            if (IncludeInternalEntities)
            {
                for (int index = 0; index < partLoops.Count; index++)
                {
                    List<EntityObject> FinalPart = new List<EntityObject>();
                    FinalPart.AddRange(partLoops[index]);
                    // Entities is the list after zero-length removal, so any entity that
                    // EntityInsidePolygon places inside this part's outline is added, including
                    // the members of inner loops.
                    foreach (EntityObject ent in Entities)
                    {
                        if (!partLoops[index].Contains(ent) && EntityInsidePolygon(partContours[index], ent) == true)
                        {
                            FinalPart.Add(ent);
                        }
                    }
                    FinalParts.Add(FinalPart);
                }


            }
            else
            {
                // Without internal entities, the parts are the loop lists from FindLoops
                // themselves, not copies.
                FinalParts = partLoops;
            }



            LorveLiaControl.myDXF.DXF.Modified = SaveModified;

            return FinalParts;
        }


        /// <summary>
        /// Requires at least one point, because p[0] seeds the bounds. For the points (0,0), (2,-1)
        /// and (1,3) it returns (0, -1, 2, 3). The else-if is enough because a value below the
        /// current minimum cannot also exceed the current maximum.
        /// </summary>
        private static (double Xmin, double Ymin, double Xmax, double Ymax) GetBounds(Vector2[] p)
        {
            // Compute the axis‐aligned bounding box of polygon p
            double minX = p[0].X, maxX = p[0].X;
            double minY = p[0].Y, maxY = p[0].Y;

            for (int i = 1; i < p.Length; i++)
            {
                double x = p[i].X;
                double y = p[i].Y;

                if (x < minX) minX = x;
                else if (x > maxX) maxX = x;

                if (y < minY) minY = y;
                else if (y > maxY) maxY = y;
            }

            return (minX, minY, maxX, maxY);
        }

        /// <summary>
        /// The comparisons are inclusive, so identical boxes count as contained; the area filter
        /// and PolygonInPolygon then decide.
        /// </summary>
        private static bool BoundsContains(
      (double Xmin, double Ymin, double Xmax, double Ymax) A,
      (double Xmin, double Ymin, double Xmax, double Ymax) B)
        {
            // Return true if B’s bounding box lies entirely inside A’s
            return (B.Xmin >= A.Xmin &&
                    B.Ymin >= A.Ymin &&
                    B.Xmax <= A.Xmax &&
                    B.Ymax <= A.Ymax);
        }



        /// <summary>
        /// Uses the shoelace formula, with j trailing i and starting at the last vertex so the
        /// closing edge is included. For the square (0,0), (1,0), (1,1), (0,1) the terms sum to 2,
        /// giving 1. The result is positive for counterclockwise order and negative for clockwise
        /// order; FindParts takes the absolute value, so direction does not matter there.
        /// </summary>
        private static double SignedArea(Vector2[] p)
        {
            double sum = 0;
            int i = 0, j = p.Length - 1;
            while (i < p.Length)
            {
                sum += (double)(p[j].X * (double)p[i].Y - (double)p[i].X * (double)p[j].Y);
                j = i;
                i++;
            }

            return 0.5 * sum;
        }
    }

}
