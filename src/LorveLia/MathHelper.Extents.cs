/*
 * Computes a world-space bounding box over a collection of drawing entities and returns its two
 * corners through ExtMin and ExtMax. A first pass walks every visible entity and, by its Type,
 * picks a few sample points: endpoints, vertices, circle extremes, polyline approximations, or
 * text, block and hatch extents. Each sample is passed through Transform from object to world
 * coordinates with the entity's Normal and widens six running per-axis minima and maxima.
 * Polylines and splines are not measured in that pass; they are exploded into a list that a second
 * pass measures after the first ends. Text and MText read from the static LorveLiaControl.myDXF,
 * and hatches go through HatchExtension, so both must be usable whenever such entities are
 * present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static System.Math;

namespace LorveLia
{
    /// <summary>
    /// Defines a set of useful constants and utility functions.
    /// </summary>
    public partial class MathHelper
    {
        #region Entities extensions

        /// <summary>
        /// Precision is used only for ellipse and spline approximation; arcs use fixed sample
        /// counts, 360 in the first pass and 36 for exploded pieces. An empty input gives two zero
        /// vectors. A non-empty input whose entities add no points, for example all invisible or
        /// all of unhandled types, keeps the sentinels and returns ExtMin = (1e20, 1e20, 1e20) and
        /// ExtMax = (-1e20, -1e20, -1e20), so a caller can spot that case by ExtMin.X &gt;
        /// ExtMax.X.
        /// </summary>
        public static void EntitiesExtensions(IEnumerable<Entities.EntityObject> Entities, out Vector3 ExtMin, out Vector3 ExtMax, int Precision = 100)
        {
            // Count() walks the sequence here, and the foreach below walks it again, so a lazily
            // built sequence is produced twice. A null Entities throws from Count before anything
            // else happens.
            if (Entities.Count() == 0) { 
                // Zero vectors, not the sentinels, are returned for empty input, so this case
                // reads as a degenerate box at the origin rather than an inverted one.
                ExtMin = Vector3.Zero;
                ExtMax = Vector3.Zero;
                return;
            }
            // vectori holds the current sample point. Each case first writes the raw point into it
            // and then its transformed value, and only after that do the six comparisons read it,
            // so no value carries over between samples.
            Vector3 vectori = new Vector3();
            // Holds the normal of the polyline or spline being collected, and in the second pass
            // the normal of the piece being measured, which Explode copies from the piece's source.
            // With no polyline or spline it stays UnitZ and mEs stays empty.
            Vector3 normal = Vector3.UnitZ;
            // The six running extremes start at opposite sentinels, so the first point measured
            // becomes both min and max on each axis. Example: a first point (3, -2, 0) sets X_min
            // = X_max = 3, Y_min = Y_max = -2 and Z_min = Z_max = 0.
            double X_min = 1.0E+20;
            double Y_min = 1.0E+20;
            double Z_min = 1.0E+20;
            // Coordinates past the sentinels are caught only on one side. A lone point with X =
            // 2e20 is not below 1e20, so X_min stays 1e20 while X_max becomes 2e20.
            double X_max = -1.0E+20;
            double Y_max = -1.0E+20;
            double Z_max = -1.0E+20;
            // mEs collects the pieces that Explode produces from polylines and splines. It is
            // filled only during the first loop and read only by the second, so every piece is
            // measured after all directly measured entities.
            List<LorveLia.Entities.EntityObject> mEs = new List<LorveLia.Entities.EntityObject>();
            // vertexes is reused by the Arc and Ellipse cases and by the second pass. Each time it
            // holds the vertex list of a temporary polyline built for that one entity.
            List<LorveLia.Entities.LwPolylineVertex> vertexes;
            LorveLia.Entities.Ole2Frame ole2F;
            // The four corner variables are shared by the Ole2Frame and Image cases. Each of those
            // cases assigns all four before reading them, so no value from one entity leaks into
            // the next.
            Vector3 PointMinCorner;
            Vector3 PointMaxCorner;
            Vector3 PointMaxminCorner;
            Vector3 PointMinmaxCorner;
            // Entities are processed in input order, but the order does not change the result,
            // because a minimum or maximum over a set of points is the same in any order.
            foreach (LorveLia.Entities.EntityObject Entitie in Entities)
            {
                // isEntityVisible decides which entities count. An entity for which it returns
                // false adds nothing, and a hidden polyline or spline is never exploded, so its
                // pieces add nothing either.
                if (isEntityVisible(Entitie))
                {
                    // There is no default case, so any Type not named below passes through the
                    // switch and adds no points.
                    switch (Entitie.Type)
                    {
                        case LorveLia.Entities.EntityType.Point:
                            {
                                // A point contributes only its Position, which is then transformed
                                // like every other sample.
                                vectori = ((LorveLia.Entities.Point)Entitie).Position;
                                // Transform is called with the entity's own Normal to go from the
                                // Object coordinate system to the World one. Every first-pass case
                                // follows this raw-then-transformed pattern before comparing.
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                // Each axis is compared on its own with strict < and >, so a
                                // coordinate equal to the current extreme changes nothing. A NaN
                                // coordinate fails every comparison and is ignored on that axis.
                                // Min and max are tested separately rather than with else, because
                                // the first point must set both.
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                    // This break and the one after the if both end the case, so
                                    // the case ends the same way whether or not Z_max changed. The
                                    // same pair closes most of the cases below.
                                    break;
                                }
                                break;
                            }
                        case LorveLia.Entities.EntityType.Line:
                            {
                                // A line is bounded by its two endpoints, so StartPoint and then
                                // EndPoint are each transformed with the line's Normal and
                                // measured.
                                vectori = ((LorveLia.Entities.Line)Entitie).StartPoint;
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                }
                                // EndPoint overwrites vectori only after StartPoint's coordinates
                                // have been folded into all six extremes.
                                vectori = ((LorveLia.Entities.Line)Entitie).EndPoint;
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                    break;
                                }
                                break;
                            }
                        case LorveLia.Entities.EntityType.Solid:
                            {
                                // A Solid is measured at its four vertices, in order, each
                                // transformed with the Solid's Normal. No points between the
                                // vertices are sampled.
                                vectori = ((LorveLia.Entities.Solid)Entitie).FirstVertex;
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                }
                                // The second vertex goes through the same transform and six
                                // comparisons as the first.
                                vectori = ((LorveLia.Entities.Solid)Entitie).SecondVertex;
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                }
                                vectori = ((LorveLia.Entities.Solid)Entitie).ThirdVertex;
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                }
                                // The fourth vertex is measured even when it equals the third,
                                // which only re-tests a point already counted and leaves the
                                // extremes unchanged.
                                vectori = ((LorveLia.Entities.Solid)Entitie).FourthVertex;
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                    break;
                                }
                                break;
                            }
                        case LorveLia.Entities.EntityType.Trace:
                            {
                                // A Trace is handled exactly like a Solid: its four vertices are
                                // each transformed with the Trace's Normal and measured.
                                vectori = ((LorveLia.Entities.Trace)Entitie).FirstVertex;
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                }
                                vectori = ((LorveLia.Entities.Trace)Entitie).SecondVertex;
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                }
                                // The third and fourth vertices follow the same pattern; none of
                                // the four is skipped, even when two coincide.
                                vectori = ((LorveLia.Entities.Trace)Entitie).ThirdVertex;
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                }
                                vectori = ((LorveLia.Entities.Trace)Entitie).FourthVertex;
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                    break;
                                }
                                break;
                            }
                        case LorveLia.Entities.EntityType.Arc:
                            {
                                // The arc is approximated by a polyline built with 360 as its
                                // argument, a fixed value that ignores Precision. Its vertices
                                // stand in for the curve, so the box follows the sampled points
                                // rather than the exact arc.
                                vertexes = ((LorveLia.Entities.Arc)Entitie).ToPolyline(360).Vertexes;
                                // The loop runs from 0 to Count - 1 inclusive, so every vertex is
                                // visited, and an empty vertex list adds nothing.
                                for (int i = 0; i <= vertexes.Count - 1; i++)
                                {
                                    // Only the vertex's 2D position is used: ToVector2 and then
                                    // ToVector3 lift it to a 3D point, which is then transformed
                                    // with the arc's Normal.
                                    vectori = vertexes[i].ToVector2().ToVector3();
                                    vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                    if (vectori.X < X_min)
                                    {
                                        X_min = vectori.X;
                                    }
                                    if (vectori.Y < Y_min)
                                    {
                                        Y_min = vectori.Y;
                                    }
                                    if (vectori.X > X_max)
                                    {
                                        X_max = vectori.X;
                                    }
                                    if (vectori.Y > Y_max)
                                    {
                                        Y_max = vectori.Y;
                                    }
                                    if (vectori.Z < Z_min)
                                    {
                                        Z_min = vectori.Z;
                                    }
                                    if (vectori.Z > Z_max)
                                    {
                                        Z_max = vectori.Z;
                                    }
                                }
                                break;
                            }
                        case LorveLia.Entities.EntityType.Circle:
                            {
                                // A circle is measured at four points on it in object coordinates:
                                // center plus and minus Radius along X, then along Y. Example:
                                // Center (10, 5, 0) with Radius 2 gives (12, 5, 0), (8, 5, 0),
                                // (10, 3, 0) and (10, 7, 0), bounding X 8..12 and Y 3..7 before
                                // the transform.
                                vectori = new Vector3(((LorveLia.Entities.Circle)Entitie).Center.X + ((LorveLia.Entities.Circle)Entitie).Radius, ((LorveLia.Entities.Circle)Entitie).Center.Y, ((LorveLia.Entities.Circle)Entitie).Center.Z);
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                }
                                // Center minus Radius along X gives the opposite end of the
                                // horizontal diameter; Y and Z are copied from Center.
                                vectori = new Vector3(((LorveLia.Entities.Circle)Entitie).Center.X - ((LorveLia.Entities.Circle)Entitie).Radius, ((LorveLia.Entities.Circle)Entitie).Center.Y, ((LorveLia.Entities.Circle)Entitie).Center.Z);
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                }
                                // The next two points move along Y instead, below and above Center
                                // by Radius, keeping Center.X and Center.Z.
                                vectori = new Vector3(((LorveLia.Entities.Circle)Entitie).Center.X, ((LorveLia.Entities.Circle)Entitie).Center.Y - ((LorveLia.Entities.Circle)Entitie).Radius, ((LorveLia.Entities.Circle)Entitie).Center.Z);
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                }
                                vectori = new Vector3(((LorveLia.Entities.Circle)Entitie).Center.X, ((LorveLia.Entities.Circle)Entitie).Center.Y + ((LorveLia.Entities.Circle)Entitie).Radius, ((LorveLia.Entities.Circle)Entitie).Center.Z);
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                    break;
                                }
                                break;
                            }
                        case LorveLia.Entities.EntityType.Ellipse:
                            {
                                // The ellipse is approximated by a polyline built with Precision
                                // as its argument, so a larger Precision gives more sample points;
                                // the default is 100.
                                vertexes = ((LorveLia.Entities.Ellipse)Entitie).ToPolyline(Precision).Vertexes;
                                // Each vertex is lifted from 2D to 3D and transformed with the
                                // ellipse's Normal, just like the arc vertices above.
                                for (int i = 0; i <= vertexes.Count - 1; i++)
                                {
                                    vectori = vertexes[i].ToVector2().ToVector3();
                                    vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                    if (vectori.X < X_min)
                                    {
                                        X_min = vectori.X;
                                    }
                                    if (vectori.Y < Y_min)
                                    {
                                        Y_min = vectori.Y;
                                    }
                                    if (vectori.X > X_max)
                                    {
                                        X_max = vectori.X;
                                    }
                                    if (vectori.Y > Y_max)
                                    {
                                        Y_max = vectori.Y;
                                    }
                                    if (vectori.Z < Z_min)
                                    {
                                        Z_min = vectori.Z;
                                    }
                                    if (vectori.Z > Z_max)
                                    {
                                        Z_max = vectori.Z;
                                    }
                                }
                                break;
                            }
                        case LorveLia.Entities.EntityType.LightWeightPolyline:
                            {
                                // Only the normal is kept here. The pieces from Explode carry it
                                // and are measured in the second pass with it.
                                normal = ((LorveLia.Entities.LwPolyline)Entitie).Normal;
                                // Explode is called for each visible LwPolyline, and its pieces
                                // are appended after any already collected, so mEs ends up holding
                                // the pieces of all polylines and splines together.
                                mEs.AddRange(((LorveLia.Entities.LwPolyline)Entitie).Explode());
                                break;
                            }
                        case LorveLia.Entities.EntityType.Polyline:
                            {
                                // A Polyline is handled like a LwPolyline: its normal goes to
                                // normal and its exploded pieces go to mEs.
                                normal = ((LorveLia.Entities.Polyline)Entitie).Normal;
                                // Nothing in mEs records which source a piece came from; the
                                // second pass relies only on each piece's own Type and Normal.
                                mEs.AddRange(((LorveLia.Entities.Polyline)Entitie).Explode());
                                break;
                            }
                        // A spline is the only entity that goes through two conversions,
                        // ToPolyline and then Explode, before any of it is measured.
                        case LorveLia.Entities.EntityType.Spline:
                            {
                                normal = ((LorveLia.Entities.Spline)Entitie).Normal;
                                // The spline is first turned into a polyline with Precision, and
                                // that polyline is then exploded. Its pieces go to mEs like
                                // polyline pieces and are measured with the spline's normal.
                                mEs.AddRange(((LorveLia.Entities.Spline)Entitie).ToPolyline(Precision).Explode());
                                break;
                            }
                        case LorveLia.Entities.EntityType.Ole2Frame:
                            {
                                // An Ole2Frame is measured at four corners built from StartPoint
                                // and EndPoint alone.
                                ole2F = (LorveLia.Entities.Ole2Frame)Entitie;
                                // The corners mix the two points' coordinates. Example: StartPoint
                                // (1, 9) and EndPoint (6, 2) give (1, 2), (6, 9), (1, 9) and (6,
                                // 2), the four corners of the rectangle spanned by the two points.
                                PointMinCorner = new Vector3(ole2F.StartPoint.X, ole2F.EndPoint.Y, 0);
                                PointMaxCorner = new Vector3(ole2F.EndPoint.X, ole2F.StartPoint.Y, 0);
                                PointMaxminCorner = ole2F.StartPoint;
                                PointMinmaxCorner = ole2F.EndPoint;
                                // Every corner below is measured with PointMinCorner.Z, which was
                                // set to 0, so the frame is measured at Z 0 before the transform,
                                // whatever the Z of StartPoint or EndPoint.
                                vectori = new Vector3(PointMinCorner.X, PointMinCorner.Y, PointMinCorner.Z);
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                }
                                // The second corner takes its X and Y from PointMaxCorner but its
                                // Z from PointMinCorner, which keeps all four corners in one
                                // plane.
                                vectori = new Vector3(PointMaxCorner.X, PointMaxCorner.Y, PointMinCorner.Z);
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                }
                                vectori = new Vector3(PointMaxminCorner.X, PointMaxminCorner.Y, PointMinCorner.Z);
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                }
                                vectori = new Vector3(PointMinmaxCorner.X, PointMinmaxCorner.Y, PointMinCorner.Z);
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                    break;
                                }
                                break;
                            }
                        case LorveLia.Entities.EntityType.Image:
                            {
                                // An image is measured at the four corners of its Width by Height
                                // rectangle anchored at Position.
                                LorveLia.Entities.Image mi = ((LorveLia.Entities.Image)Entitie);
                                double W = mi.Width;
                                double H = mi.Height;
                                PointMinCorner = mi.Position;
                                // Example with no rotation: Position (10, 10, 3), Width 4 and
                                // Height 2 give corners (10, 10), (14, 12), (10, 12) and (14, 10).
                                // The three built here have Z 0, while the min corner keeps
                                // Position.Z.
                                PointMaxCorner = new Vector3(mi.Position.X + W, mi.Position.Y + H, 0);
                                PointMaxminCorner = new Vector3(mi.Position.X, mi.Position.Y + H, 0);
                                PointMinmaxCorner = new Vector3(mi.Position.X + W, mi.Position.Y, 0);
                                // With a Rotation other than 0, each corner is rotated about
                                // Position. Position is subtracted, the point is multiplied by a
                                // Z-rotation matrix for Rotation times DegToRad, and Position is
                                // added back. When Position is the zero vector the subtraction and
                                // addition are skipped, which gives the same point.
                                if (mi.Rotation!=0) { 
                                    if (mi.Position!=Vector3.Zero) { 
                                        PointMinCorner -= mi.Position;                                       
                                    }
                                    // The min corner equals Position, so after the subtraction it
                                    // is the zero vector, which a pure rotation leaves at zero;
                                    // adding Position back returns it unchanged. Rotation
                                    // therefore moves only the other three corners.
                                    PointMinCorner = Matrix.RotationZ(mi.Rotation * DegToRad) * PointMinCorner;
                                    if (mi.Position != Vector3.Zero) { 
                                        PointMinCorner += mi.Position;
                                    }
                                    if (mi.Position != Vector3.Zero)
                                    {
                                        PointMaxCorner -= mi.Position;
                                    }
                                    // The other corners were built with Z 0, so after subtracting
                                    // Position their Z is minus Position.Z. A rotation about Z
                                    // leaves that value unchanged, and the Z of these corners is
                                    // not read afterwards.
                                    PointMaxCorner = Matrix.RotationZ(mi.Rotation * DegToRad) * PointMaxCorner;
                                    if (mi.Position != Vector3.Zero)
                                    {
                                        PointMaxCorner += mi.Position;
                                    }
                                    if (mi.Position != Vector3.Zero)
                                    {
                                        PointMaxminCorner -= mi.Position;
                                    }
                                    PointMaxminCorner = Matrix.RotationZ(mi.Rotation * DegToRad) * PointMaxminCorner;
                                    if (mi.Position != Vector3.Zero)
                                    {
                                        PointMaxminCorner += mi.Position;
                                    }
                                    if (mi.Position != Vector3.Zero)
                                    {
                                        PointMinmaxCorner -= mi.Position;
                                    }
                                    PointMinmaxCorner = Matrix.RotationZ(mi.Rotation * DegToRad) * PointMinmaxCorner;
                                    if (mi.Position != Vector3.Zero)
                                    {
                                        PointMinmaxCorner += mi.Position;
                                    }
                                    
                                }
                                // All four image corners are measured with PointMinCorner.Z, which
                                // is Position.Z, so the Z range sees the image at its Position
                                // height before the transform.
                                vectori = new Vector3(PointMinCorner.X, PointMinCorner.Y, PointMinCorner.Z);
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                }
                                vectori = new Vector3(PointMaxCorner.X, PointMaxCorner.Y, PointMinCorner.Z);
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                }
                                vectori = new Vector3(PointMaxminCorner.X, PointMaxminCorner.Y, PointMinCorner.Z);
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                }
                                vectori = new Vector3(PointMinmaxCorner.X, PointMinmaxCorner.Y, PointMinCorner.Z);
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                    break;
                                }
                                break;
                            }
                        case LorveLia.Entities.EntityType.Text:
                            {
                                LorveLia.Entities.Text mtext = (LorveLia.Entities.Text)Entitie;
                                // Text with a null Value, or one that is only whitespace, is
                                // skipped before any extents are asked for and adds no points.
                                // Because || short-circuits, Trim runs only on a non-null Value,
                                // so null reaches the break instead of throwing.
                                if (mtext.Value == null || mtext.Value.Trim() == string.Empty) {
                                    break;
                                }
                                // Both Vector2 values are overwritten by TextExtensions through
                                // its out parameters, so their initial values are never measured.
                                Vector2 ExtMini = new Vector2();
                                Vector2 ExtMaxi = new Vector2();
                                // The text box comes from LorveLiaControl.myDXF, so that
                                // instance must be set before this method meets a non-blank Text
                                // entity. The check above keeps blank text from reaching it. Only
                                // the two corners ExtMini and ExtMaxi are measured, each lifted
                                // from 2D to 3D and then transformed with the text's normal.
                                LorveLiaControl.myDXF.TextExtensions((LorveLia.Entities.Text)Entitie, out ExtMini, out ExtMaxi);
                                vectori = ExtMini.ToVector3();
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                }
                                vectori = ExtMaxi.ToVector3();
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                    break;
                                }
                                break;
                            }
                        case LorveLia.Entities.EntityType.MText:
                            {
                                LorveLia.Entities.MText mtext = (LorveLia.Entities.MText)Entitie;
                                // The same null-then-blank check as the Text case keeps empty
                                // MText from reaching myDXF; this break leaves the case early with
                                // no points added.
                                if (mtext.Value == null || mtext.Value.Trim() == string.Empty)
                                {
                                    break;
                                }
                                Vector2 ExtMini = new Vector2();
                                Vector2 ExtMaxi = new Vector2();
                                // The box comes from LorveLiaControl.myDXF through
                                // MTextExtensions, which has the same needs as the Text case. Only
                                // the two corners it returns are measured.
                                LorveLiaControl.myDXF.MTextExtensions((LorveLia.Entities.MText)Entitie, out ExtMini, out ExtMaxi);
                                // Each corner is lifted to 3D with ToVector3 and transformed with
                                // the MText's Normal, exactly as in the Text case.
                                vectori = ExtMini.ToVector3();
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                }
                                vectori = ExtMaxi.ToVector3();
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                    break;
                                }
                                break;
                            }
                        case LorveLia.Entities.EntityType.Insert:
                            {
                                // A block insert supplies its own MinExtension and MaxExtension.
                                // Only those two points are transformed and measured; no geometry
                                // inside the block is visited here.
                                vectori = ((LorveLia.Entities.Insert)Entitie).MinExtension;
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                }
                                // The max corner goes through the same transform with the insert's
                                // Normal, and the two corners together are the insert's whole
                                // contribution.
                                vectori = ((LorveLia.Entities.Insert)Entitie).MaxExtension;
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                    break;
                                }
                                break;
                            }
                        case LorveLia.Entities.EntityType.Dimension:
                            {
                                // A dimension is measured like an insert, from the MinExtension
                                // and MaxExtension it supplies, each transformed with the
                                // dimension's Normal.
                                vectori = ((LorveLia.Entities.Dimension)Entitie).MinExtension;
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                }
                                vectori = ((LorveLia.Entities.Dimension)Entitie).MaxExtension;
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                    break;
                                }
                                break;
                            }
                        case LorveLia.Entities.EntityType.Hatch:
                            {
                                // The hatch box comes from HatchExtension, a method of this class
                                // that returns two corners through out parameters; the initial
                                // Vector3 values are never read.
                                Vector3 ExtMn = new Vector3();
                                Vector3 ExtMx = new Vector3();
                                HatchExtension((LorveLia.Entities.Hatch)Entitie,out ExtMn,out ExtMx);
                                vectori = ExtMn;
                                // The hatch corners are transformed with the hatch's Normal, the
                                // same as every other first-pass sample, and only these two points
                                // are compared.
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                }
                                vectori = ExtMx;
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                    break;
                                }
                                break;
                            }
                        case LorveLia.Entities.EntityType.Face3D:
                            {
                                // A Face3D is measured at its four vertices. Each is copied
                                // component by component into a new Vector3 and transformed with
                                // the face's Normal.
                                LorveLia.Entities.Face3D face3 = (LorveLia.Entities.Face3D)Entitie;
                                vectori = new Vector3(face3.FirstVertex.X, face3.FirstVertex.Y, face3.FirstVertex.Z);
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                }
                                vectori = new Vector3(face3.SecondVertex.X, face3.SecondVertex.Y, face3.SecondVertex.Z);
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                }
                                vectori = new Vector3(face3.ThirdVertex.X, face3.ThirdVertex.Y, face3.ThirdVertex.Z);
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                }
                                // The fourth vertex is measured even when it repeats the third,
                                // which leaves the extremes as they were.
                                vectori = new Vector3(face3.FourthVertex.X, face3.FourthVertex.Y, face3.FourthVertex.Z);
                                vectori = Transform(vectori, Entitie.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                    break;
                                }
                                break;
                            }
                    }
                }
            }
            // This second pass measures the pieces collected from polylines and splines. It runs
            // only after the first loop has ended, and normal is set to each piece's Normal, which
            // Explode copies from the piece's source. Only Arc and Line pieces add
            // points, and a piece of any other type is passed over. No visibility check is made
            // here, since each piece came from an entity that already passed one.
            foreach (LorveLia.Entities.EntityObject entity in mEs)
            {
                // normal is read only by the Arc case below; Line pieces are compared without any
                // transform and do not use it.
                normal = entity.Normal;
                switch (entity.Type)
                {
                    case LorveLia.Entities.EntityType.Arc:
                        {
                            // Exploded arcs are sampled with 36 as the polyline argument, fewer
                            // points than the 360 used for arcs met directly, and independent of
                            // Precision. An arc piece contributes only these polyline vertices.
                            vertexes = ((LorveLia.Entities.Arc)entity).ToPolyline(36).Vertexes;
                            // Every vertex of the temporary polyline is visited, and its 2D
                            // position is lifted to 3D before the transform.
                            for (int i = 0; i <= vertexes.Count - 1; i++)
                            {
                                vectori = vertexes[i].ToVector2().ToVector3();
                                // Exploded pieces go from object to world coordinates with
                                // their own Normal.
                                vectori = Transform(vectori, normal, CoordinateSystem.Object, CoordinateSystem.World);
                                if (vectori.X < X_min)
                                {
                                    X_min = vectori.X;
                                }
                                if (vectori.Y < Y_min)
                                {
                                    Y_min = vectori.Y;
                                }
                                if (vectori.X > X_max)
                                {
                                    X_max = vectori.X;
                                }
                                if (vectori.Y > Y_max)
                                {
                                    Y_max = vectori.Y;
                                }
                                if (vectori.Z < Z_min)
                                {
                                    Z_min = vectori.Z;
                                }
                                if (vectori.Z > Z_max)
                                {
                                    Z_max = vectori.Z;
                                }
                            }
                            break;
                        }
                    case LorveLia.Entities.EntityType.Line:
                        {
                            // Exploded lines add both endpoints, which Explode already gives in
                            // world coordinates.
                            vectori = ((LorveLia.Entities.Line)entity).StartPoint;
                            // Unlike the first-pass Line case, no Transform is applied here, so
                            // these coordinates go straight into the six comparisons.
                            if (vectori.X < X_min)
                            {
                                X_min = vectori.X;
                            }
                            if (vectori.Y < Y_min)
                            {
                                Y_min = vectori.Y;
                            }
                            if (vectori.X > X_max)
                            {
                                X_max = vectori.X;
                            }
                            if (vectori.Y > Y_max)
                            {
                                Y_max = vectori.Y;
                            }
                            if (vectori.Z < Z_min)
                            {
                                Z_min = vectori.Z;
                            }
                            if (vectori.Z > Z_max)
                            {
                                Z_max = vectori.Z;
                            }
                            // The end point is folded in with the same six comparisons; if a
                            // piece's StartPoint equals its EndPoint, this second check changes
                            // nothing.
                            vectori = ((LorveLia.Entities.Line)entity).EndPoint;
                            if (vectori.X < X_min)
                            {
                                X_min = vectori.X;
                            }
                            if (vectori.Y < Y_min)
                            {
                                Y_min = vectori.Y;
                            }
                            if (vectori.X > X_max)
                            {
                                X_max = vectori.X;
                            }
                            if (vectori.Y > Y_max)
                            {
                                Y_max = vectori.Y;
                            }
                            if (vectori.Z < Z_min)
                            {
                                Z_min = vectori.Z;
                            }
                            if (vectori.Z > Z_max)
                            {
                                Z_max = vectori.Z;
                                break;
                            }
                            break;
                        }
                }
            }
            // The box is assembled only here, after both passes. If no point was measured, the
            // sentinels pass through unchanged and give ExtMin above ExtMax on every axis.
            ExtMin = new Vector3(X_min, Y_min, Z_min);
            // ExtMax is built from the max side of each axis. Example: measured points (0, 0, 0)
            // and (5, 3, 1) give ExtMin (0, 0, 0) and ExtMax (5, 3, 1).
            ExtMax = new Vector3(X_max, Y_max, Z_max);
            return;
        }
        #endregion
    }
}
