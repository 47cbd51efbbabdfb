/*
 * Geometry helpers for the drawing control: bounding extents of vertex lists and hatch boundaries,
 * choosing the nearest straight or bulged segment of a polyline, recognising closed polylines with
 * many vertexes as ellipses, and small entity tests. Ellipse recognition runs from
 * EllipsePolyline2Ellipse into TryFindEllipse or FindEllipseFromPoints, and both call FitEllipse.
 * FitEllipse builds a least-squares design matrix, SolveNormalEquations forms its normal matrix,
 * and FindSmallestEigenvector finds the conic by inverse iteration using SolveLinearSystem,
 * NormalizeVector and HasConverged. Hatch extents are kept in the static MinPointIns and
 * MaxPointIns, so HatchExtension must reset them before FindHatchgExtensionFromPoint widens them,
 * and simultaneous calls would share those fields. Angles pass between degrees and radians through
 * DegToRad and RadToDeg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LorveLia.Entities;
using System.Drawing;

namespace LorveLia
{
    public partial class MathHelper
        
    {
        /// <summary>Represents the value of Pi divided by 180.</summary>
        public const double DegToRad = 0.017453292519943295; // Pi/180
        /// <summary>Represents the value of 180 divided by Pi.</summary>
        public const double RadToDeg = 57.29577951308232; // 180/Pi
        /// <summary>
        /// Multiplying degrees by this gives grads, for example 90 degrees times 10/9 is 100 grads;
        /// GradToDeg reverses it.
        /// </summary>
        public const double DegToGrad = 10.0 / 9.0;
        public const double GradToDeg = 9.0 / 10.0;
        /// <summary>
        /// These are quarter, half, three-quarter and full turns in radians, for code that works in
        /// radians rather than degrees.
        /// </summary>
        public const double HalfPI = 1.5707963267948966;
        public const double PI = 3.141592653589793;
        public const double ThreeHalfPI = 4.71238898038469;
        public const double TwoPI = 6.283185307179586;


        //--------------------------------------------------------------------------------------------------
        public static double Epsilon
        {
            // The property is static, so its backing field is static too, and any change is seen
            // by every caller in the process.
            get { return epsilon; }
            set { epsilon = value; }
        }
        //--------------------------------------------------------------------------------------------------
        internal static void FindVertexesExtension(List<Vector2> vertextes, out Vector2 ExtMin, out Vector2 ExtMax)
        {
            // Null and empty input both give Zero for both corners, so a caller cannot tell them
            // apart from a single vertex at the origin.
            if (vertextes == null || vertextes.Count == 0)
            {
                ExtMin = Vector2.Zero;
                ExtMax = Vector2.Zero;
                return;
            }
            // Starting from the infinities lets the first vertex set all four bounds. For example,
            // (1,5) and (3,2) give ExtMin (1,2) and ExtMax (3,5).
            double minX = double.PositiveInfinity;
            double minY = double.PositiveInfinity;
            double maxX = double.NegativeInfinity;
            double maxY = double.NegativeInfinity;
            for (int i = 0; i < vertextes.Count; i++)
            {
                // X and Y are tracked separately, so the two corners may not be vertexes of the
                // list.
                if (vertextes[i].X < minX)
                {
                    minX = vertextes[i].X;
                }

                if (vertextes[i].Y < minY)
                {
                    minY = vertextes[i].Y;
                }

                if (vertextes[i].X > maxX)
                {
                    maxX = vertextes[i].X;
                }

                if (vertextes[i].Y > maxY)
                {
                    maxY = vertextes[i].Y;
                }
            }
            ExtMin = new Vector2(minX, minY);
            ExtMax = new Vector2(maxX, maxY);
        }
        //--------------------------------------------------------------------------------------------------
        internal static EntityObject SelectLineArcFromPolyline(EntityObject Polyline, Vector2 Position)
        {
            // Only one of the two indexes holds a value at a time, because each new winner resets
            // the other to -1. The return step uses this to choose between the line la and the arc
            // sa.
            int iPl = -1; // index to polylinesegment
            int iPl2 = -1; // index to polylinearcsegment
            Arc sa = new Arc();
            Line la = new Line();
            double tmpDist;
            switch (Polyline.Type)
            {
                case EntityType.LightWeightPolyline:
                    // 1e20 is a starting distance larger than any real one, so the first segment
                    // tested always wins.
                    tmpDist = 1e20;
                    // Segment i runs from vertex i to vertex i+1, so a list of n vertexes gives
                    // n-1 open segments. The bulge of the starting vertex decides whether the
                    // segment is an arc.
                    for (int vertexNo = 0; vertexNo < ((LwPolyline)Polyline).Vertexes.Count - 1; vertexNo++)
                    {
                        double BulgeSign = ((LwPolyline)Polyline).Vertexes[vertexNo].Bulge;
                        if (!IsZero(BulgeSign))
                        {
                            Vector2 Center;
                            double Radius, StartDeg, EndDeg;
                            MathHelper.BulgeParam(((LwPolyline)Polyline).Vertexes[vertexNo].Position,
                                ((LwPolyline)Polyline).Vertexes[vertexNo + 1].Position,
                                BulgeSign,
                                out Center,
                                out Radius,
                                out StartDeg,
                                out EndDeg);
                            // The arc's start and end angles are normalized only for the distance
                            // test. The Arc stored below keeps the raw values from BulgeParam.
                            double TryDist = DistanceFromArc(Position, Center, Radius, NormalizeAngle(StartDeg), NormalizeAngle(EndDeg));
                            // Because the test is <=, a tie goes to the later segment.
                            if (TryDist <= tmpDist)
                            {
                                tmpDist = TryDist;
                                iPl = -1; iPl2 = vertexNo;
                                sa = new Arc(Center, Radius, StartDeg, EndDeg);
                            }

                        }
                        else
                        {
                            // The distance is measured from Position to the foot point that
                            // FootPerpendicular returns for the segment's two vertexes.
                            Vector2 res = FootPerpendicular(((LwPolyline)Polyline).Vertexes[vertexNo].Position, ((LwPolyline)Polyline).Vertexes[vertexNo + 1].Position, Position);
                            double TryDist = Vector2.Distance(res, Position);
                            if (TryDist <= tmpDist)
                            {
                                tmpDist = TryDist;
                                iPl = vertexNo; iPl2 = -1;
                                la = new Line();
                                la.StartPoint = ((LwPolyline)Polyline).Vertexes[vertexNo].Position.ToVector3();
                                la.EndPoint = ((LwPolyline)Polyline).Vertexes[vertexNo + 1].Position.ToVector3();
                            }
                        }
                    }
                    // A closed polyline has one more segment, from the last vertex back to vertex
                    // 0, and it uses the last vertex's bulge.
                    if (((LwPolyline)Polyline).IsClosed)
                    {
                        double BulgeSign = ((LwPolyline)Polyline).Vertexes[((LwPolyline)Polyline).Vertexes.Count - 1].Bulge;
                        if (!IsZero(BulgeSign))
                        {
                            Vector2 Center;
                            double Radius, StartDeg, EndDeg;
                            MathHelper.BulgeParam(((LwPolyline)Polyline).Vertexes[((LwPolyline)Polyline).Vertexes.Count - 1].Position,
                                ((LwPolyline)Polyline).Vertexes[0].Position,
                                BulgeSign,
                                out Center,
                                out Radius,
                                out StartDeg,
                                out EndDeg);
                            double TryDist = DistanceFromArc(Position, Center, Radius, NormalizeAngle(StartDeg), NormalizeAngle(EndDeg));
                            if (TryDist <= tmpDist)
                            {
                                tmpDist = TryDist;
                                iPl = -1; iPl2 = ((LwPolyline)Polyline).Vertexes.Count - 1;
                                sa = new Arc(Center, Radius, StartDeg, EndDeg);
                            }

                        }
                        else
                        {
                            Vector2 res = FootPerpendicular(((LwPolyline)Polyline).Vertexes[((LwPolyline)Polyline).Vertexes.Count - 1].Position, ((LwPolyline)Polyline).Vertexes[0].Position, Position);
                            double TryDist = Vector2.Distance(res, Position);
                            if (TryDist <= tmpDist)
                            {
                                tmpDist = TryDist;
                                iPl = ((LwPolyline)Polyline).Vertexes.Count - 1; iPl2 = -1;
                                la = new Line();
                                la.StartPoint = ((LwPolyline)Polyline).Vertexes[iPl].Position.ToVector3();
                                la.EndPoint = ((LwPolyline)Polyline).Vertexes[0].Position.ToVector3();
                            }
                        }
                    }
                    break;
                // This branch repeats the lightweight case for the 3D polyline. Arc tests drop Z
                // through ToVector2, while a chosen straight segment keeps its full 3D end points.
                case EntityType.Polyline:
                    tmpDist = 1e20;
                    for (int vertexNo = 0; vertexNo < ((Polyline)Polyline).Vertexes.Count - 1; vertexNo++)
                    {
                        double BulgeSign = ((Polyline)Polyline).Vertexes[vertexNo].Bulge;
                        if (!IsZero(BulgeSign))
                        {
                            Vector2 Center;
                            double Radius, StartDeg, EndDeg;
                            MathHelper.BulgeParam(((Polyline)Polyline).Vertexes[vertexNo].Position.ToVector2(),
                                ((Polyline)Polyline).Vertexes[vertexNo + 1].Position.ToVector2(),
                                BulgeSign,
                                out Center,
                                out Radius,
                                out StartDeg,
                                out EndDeg);
                            double TryDist = DistanceFromArc(Position, Center, Radius, NormalizeAngle(StartDeg), NormalizeAngle(EndDeg));
                            if (TryDist <= tmpDist)
                            {
                                tmpDist = TryDist;
                                iPl = -1; iPl2 = vertexNo;
                                sa = new Arc(Center, Radius, StartDeg, EndDeg);
                            }

                        }
                        else
                        {
                            Vector2 res = FootPerpendicular(((Polyline)Polyline).Vertexes[vertexNo].Position.ToVector2(), ((Polyline)Polyline).Vertexes[vertexNo + 1].Position.ToVector2(), Position);
                            double TryDist = Vector2.Distance(res, Position);
                            if (TryDist <= tmpDist)
                            {
                                tmpDist = TryDist;
                                iPl = vertexNo; iPl2 = -1;
                                la = new Line();
                                la.StartPoint = ((Polyline)Polyline).Vertexes[vertexNo].Position;
                                la.EndPoint = ((Polyline)Polyline).Vertexes[vertexNo + 1].Position;
                            }
                        }
                    }
                    if (((Polyline)Polyline).IsClosed)
                    {
                        double BulgeSign = ((Polyline)Polyline).Vertexes[((Polyline)Polyline).Vertexes.Count - 1].Bulge;
                        if (!IsZero(BulgeSign))
                        {
                            Vector2 Center;
                            double Radius, StartDeg, EndDeg;
                            MathHelper.BulgeParam(((Polyline)Polyline).Vertexes[((Polyline)Polyline).Vertexes.Count - 1].Position.ToVector2(), ((Polyline)Polyline).Vertexes[0].Position.ToVector2(), BulgeSign, out Center, out Radius, out StartDeg, out EndDeg);
                            double TryDist = DistanceFromArc(Position, Center, Radius, NormalizeAngle(StartDeg), NormalizeAngle(EndDeg));
                            if (TryDist <= tmpDist)
                            {
                                tmpDist = TryDist;
                                iPl = -1; iPl2 = ((Polyline)Polyline).Vertexes.Count - 1;
                                sa = new Arc(Center, Radius, StartDeg, EndDeg);
                            }

                        }
                        else
                        {
                            Vector2 res = FootPerpendicular(((Polyline)Polyline).Vertexes[((Polyline)Polyline).Vertexes.Count - 1].Position.ToVector2(), ((Polyline)Polyline).Vertexes[0].Position.ToVector2(), Position);
                            double TryDist = Vector2.Distance(res, Position);
                            if (TryDist <= tmpDist)
                            {
                                tmpDist = TryDist;
                                iPl = ((Polyline)Polyline).Vertexes.Count - 1; iPl2 = -1;
                                la = new Line();
                                la.StartPoint = ((Polyline)Polyline).Vertexes[iPl].Position;
                                la.EndPoint = ((Polyline)Polyline).Vertexes[0].Position;
                            }
                        }
                    }
                    break;

                // Any other entity type gives null, as does a polyline with no segment tested.
                default:
                    return null;
            }
            // return entity type and segment number of selected polyline segment

            if (iPl >= 0)
            {
                // The line and the arc are freshly built entities, not references to segments of
                // the source polyline.
                return la;
            }
            else if (iPl2 >= 0)
            {
                return sa;
            }
            return null;
        }
        //--------------------------------------------------------------------------------------------------
        internal static void FindAnglesOfEllipseArc(Ellipse ellipse, Vector2 StartPoint, Vector2 EndPoint,
            out double StartAngle, out double EndAngle)
        {
            // The start and end points are mapped to parametric angles of the ellipse. A ray from
            // the centre through each point meets the ellipse, that point is pushed perpendicular
            // to the major axis onto the auxiliary circle, and the circle point's angle is taken
            // relative to the major axis.
            Vector2 center = ellipse.Center.ToVector2();
            Line l = new Line(center, StartPoint);
            // This is the auxiliary circle, with a radius of half of MajorAxis, the full major
            // length, so the radius equals the semi-major axis.
            Circle c = new Circle(ellipse.Center, ellipse.MajorAxis / 2);
            List<Vector2> islist = FindIntersections(l, ellipse);
            // If the ray misses the ellipse, the start stays 0 and becomes -ellrotation after the
            // subtraction below.
            double newstart = 0;
            // Rotation is held in degrees and converted here, so that it can be combined with the
            // angles from Vector2.Angle.
            double ellrotation = ellipse.Rotation * MathHelper.DegToRad;
            if (islist.Count > 0)
            {
                newstart = Vector2.Angle(center, islist[0]);
                // The sign picks the side of the major axis the point lies on, so the
                // perpendicular heads toward the circle. On the axis itself the sign is 0, the
                // direction vector is zero, and the ray angle is kept only if that yields no
                // intersection.
                int sign = Math.Sign(Math.Sin(newstart - ellrotation));
                // The perpendicular has a fixed length of 1000 units in the direction of the
                // rotation plus a quarter turn.
                List<Vector2> islist2 = FindIntersections(new Line(islist[0], islist[0] + new Vector2(1000 * Math.Cos(ellrotation + MathHelper.HalfPI) * sign, 1000 * Math.Sin(ellrotation + MathHelper.HalfPI) * sign)), c);
                if (islist2.Count > 0)
                {
                    newstart = Vector2.Angle(center, islist2[0]);
                }
            }

            // The end point goes through the same ray, ellipse and auxiliary-circle steps as the
            // start point.
            islist = FindIntersections(new Line(center, EndPoint), ellipse);
            double newend = 0;
            if (islist.Count > 0)
            {
                newend = Vector2.Angle(center, islist[0]);
                int sign = Math.Sign(Math.Sin(newend - ellrotation));
                List<Vector2> islist2 = FindIntersections(new Line(islist[0], islist[0] + new Vector2(1000 * Math.Cos(ellrotation + MathHelper.HalfPI) * sign, 1000 * Math.Sin(ellrotation + MathHelper.HalfPI) * sign)), c);
                if (islist2.Count > 0)
                {
                    newend = Vector2.Angle(center, islist2[0]);
                }
            }
            // The results are relative to the major axis and are not normalized, so they may be
            // negative or pass a full turn.
            newstart -= ellrotation;
            newend -= ellrotation;
            StartAngle = newstart;
            EndAngle = newend;
        }
        //--------------------------------------------------------------------------------------------------
        public static Ellipse EllipsePolyline2Ellipse(EntityObject Polyline)
        {
            double epsilon = LorveLiaControl.myDXF.DXF.DrawingVariables.LUprec;
            if (Polyline.Type == EntityType.LightWeightPolyline)
            {
                LwPolyline pl = (LwPolyline)Polyline;
                // Only polylines with more than 12 vertexes are tried, and open ones are rejected.
                // Bulges are ignored, so only vertex positions are fitted.
                if (pl.Vertexes.Count > 12)
                {
                    if (!pl.IsClosed)
                    {
                        return null;
                    }
                    Vector2[] arrayofvertex = new Vector2[pl.Vertexes.Count];
                    for (int i = 0; i < pl.Vertexes.Count; i++)
                    {
                        arrayofvertex[i] = pl.Vertexes[i].Position;
                    }

                    // The lightweight path uses TryFindEllipse, where 1e-3 bounds each point's
                    // error in the normalized ellipse equation. The ellipse it returns gets none
                    // of the polyline's layer, color or thickness.
                    if (TryFindEllipse(arrayofvertex.ToList(), 1e-3, out Ellipse ell))
                    {
                        return ell;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            if (Polyline.Type == EntityType.Polyline)
            {
                Polyline pl = (Polyline)Polyline;
                if (pl.Vertexes.Count > 12)
                {

                    if (!pl.IsClosed)
                    {
                        return null;
                    }
                    Vector2[] arrayofvertex = new Vector2[pl.Vertexes.Count];
                    for (int i = 0; i < pl.Vertexes.Count; i++)
                    {
                        // Z is dropped, so the fit is done in the XY plane.
                        arrayofvertex[i] = pl.Vertexes[i].Position.ToVector2();
                    }
                    
                    // Here 1e-3 is the degeneracy threshold of FindEllipseFromPoints, which is a
                    // different test from the per-point check in the lightweight branch.
                    if (FindEllipseFromPoints(arrayofvertex.ToList(), out Vector2 c, out double ma, out double mi, out double ang,1e-3))
                    {
                        // The semi-axes are doubled to full lengths, and the rotation already
                        // comes back in degrees. Layer, color and thickness are copied from the
                        // polyline.
                        return new Ellipse(c.ToVector3(), 2 * ma, 2 * mi) { Layer = pl.Layer, Color = pl.Color, Thickness = pl.Thickness, Rotation = ang };
                    }
                    else
                    {
                        return null;


                    }
                }
            }
            return null;

        }


        /// <summary>
        /// Fits an ellipse to the points by least squares; the rotation is returned in degrees.
        /// </summary>
        public static bool FindEllipseFromPoints(List<Vector2> points, out Vector2 center, out double majorAxis, out double minorAxis, out double rotation, double tolerance = 1e-06)
        {
            // All out values are set first, so every false return leaves zero defaults.
            center = new Vector2();
            majorAxis = 0;
            minorAxis = 0;
            rotation = 0;

            // A general conic has five degrees of freedom, so fewer than five points cannot fix
            // one.
            if (points == null || points.Count < 5)
            {
                return false;
            }

            // Fit conic section to points using least squares
            var coefficients = FitEllipse(points);
            if (coefficients == null)
            {
                return false;
            }

            double A = coefficients[0];
            double B = coefficients[1];
            double C = coefficients[2];
            double D = coefficients[3];
            double E = coefficients[4];
            double F = coefficients[5];

            // Center of the ellipse
            double deltaX = A * C - B * B / 4.0;
            // deltaX = AC - B²/4 is positive only for an ellipse-type conic. Near zero the centre
            // has no stable solution, so the fit is rejected. The tolerance is compared with this
            // product relative to the squared size of A, B and C, not with point distances.
            if (Math.Abs(deltaX) < tolerance * (A * A + C * C + B * B / 2.0))
            {
                return false;
            }

            // The centre is where both partial derivatives vanish: 2Ax + By + D = 0 and Bx + 2Cy +
            // E = 0. For x² + y² - 4x - 6y + F = 0, deltaX is 1 and the centre is (2,3).
            center = new Vector2(
                (B * E / 2.0 - C * D) / (2 * deltaX),
                (B * D / 2.0 - A * E) / (2 * deltaX));

            // Rotation angle
            rotation = 0.5 * Math.Atan2(-B, C - A) * RadToDeg;

            // Semi-major and semi-minor axes
            double numerator = 2 * (A * E * E / 4.0 + C * D * D / 4.0 + F * B * B / 4.0 - A * C * F - B * D * E / 4.0);
            double d1 = deltaX * (C + A - Math.Sqrt((A - C) * (A - C) + B * B));
            double d2 = deltaX * (C + A + Math.Sqrt((A - C) * (A - C) + B * B));

            // Both denominators must be positive, or the square roots below would take negative or
            // infinite values. With deltaX > 0, d1 ≤ d2, so majorAxis ≥ minorAxis whenever numerator
            // is positive.
            if (d1 <= 0 || d2 <= 0)
            {
                return false;
            }

            // These are semi-axes; callers that need full lengths double them.
            majorAxis = Math.Sqrt(numerator / d1);
            minorAxis = Math.Sqrt(numerator / d2);

            return true;
        }

        /// <summary>
        /// Fit an ellipse to a set of points using least squares method.
        /// </summary>
        /// <returns>Coefficients A, B, C, D, E, F of the conic equation: A*x^2 + B*x*y + C*y^2 + D*x + E*y + F = 0.</returns>
        private static double[] FitEllipse(List<Vector2> points)
        {
            // Each row of the design matrix holds the conic terms of one point. For example, (2,3)
            // gives the row [4, 6, 9, 2, 3, 1].
            int n = points.Count;
            double[,] D = new double[n, 6];

            // Create design matrix D
            for (int i = 0; i < n; i++)
            {
                double x = points[i].X;
                double y = points[i].Y;

                D[i, 0] = x * x;
                D[i, 1] = x * y;
                D[i, 2] = y * y;
                D[i, 3] = x;
                D[i, 4] = y;
                D[i, 5] = 1;
            }

            // Solve (D^T * D) * S = 0
            double[] coefficients = SolveNormalEquations(D);
            // The eigenvector's sign is arbitrary; a positive A + C keeps the callers' tests valid.
            if (coefficients[0] + coefficients[2] < 0)
            {
                // Negating every coefficient describes the same conic, so the flip changes only
                // the sign convention.
                for (int i = 0; i < coefficients.Length; i++)
                {
                    coefficients[i] = -coefficients[i];
                }
            }
            return coefficients;
        }

        /// <summary>
        /// Forms the 6×6 normal matrix DᵀD by summing over all point rows, so the cost grows
        /// linearly with the number of points.
        /// </summary>
        private static double[] SolveNormalEquations(double[,] D)
        {
            int n = D.GetLength(0);
            int m = D.GetLength(1);

            // Compute D^T * D
            double[,] DTD = new double[m, m];
            for (int i = 0; i < m; i++)
            {
                for (int j = 0; j < m; j++)
                {
                    for (int k = 0; k < n; k++)
                    {
                        DTD[i, j] += D[k, i] * D[k, j];
                    }
                }
            }

            // Solve DTD * S = 0 using a basic null space method
            return FindSmallestEigenvector(DTD);
        }

        /// <summary>
        /// Inverse iteration: solving M·x = v again and again amplifies the component along the
        /// eigenvector with the smallest-magnitude eigenvalue, which gives the least-squares conic.
        /// </summary>
        private static double[] FindSmallestEigenvector(double[,] matrix)
        {
            int size = matrix.GetLength(0);
            if (size != matrix.GetLength(1))
            {
                throw new ArgumentException("Matrix must be square.");
            }

            // Start with an initial guess
            double[] eigenvector = new double[size];
            // The start vector is random and unseeded, so runs can differ in the last digits; the
            // converged direction is the same.
            Random rand = new Random();
            for (int i = 0; i < size; i++)
            {
                eigenvector[i] = rand.NextDouble();
            }

            // Normalize the initial vector
            NormalizeVector(eigenvector);

            double[] newVector = new double[size];
            const int maxIterations = 1000;

            // The loop stops when successive unit vectors agree within 1e-10 in every component,
            // or after 1000 passes, and then returns the last accepted vector.
            for (int iter = 0; iter < maxIterations; iter++)
            {
                // Solve matrix * newVector = eigenvector
                SolveLinearSystem(matrix, eigenvector, newVector);

                // Normalize the new vector
                NormalizeVector(newVector);

                // Check for convergence
                if (HasConverged(eigenvector, newVector, 1e-10))
                {
                    break;
                }

                // Update eigenvector
                Array.Copy(newVector, eigenvector, size);
            }

            return eigenvector;
        }

        /// <summary>
        /// Solves A·x = b by Gaussian elimination on copies of A and b, so the caller's matrix and
        /// right-hand side stay unchanged. Only x is written.
        /// </summary>
        private static void SolveLinearSystem(double[,] A, double[] b, double[] x)
        {
            int n = A.GetLength(0);
            double[,] matrix = (double[,])A.Clone();
            double[] rhs = (double[])b.Clone();

            // Gaussian elimination
            for (int i = 0; i < n; i++)
            {
                // Find pivot
                int maxRow = i;
                // Partial pivoting brings the row with the largest absolute value in column i up
                // to the diagonal, which limits rounding growth.
                for (int j = i + 1; j < n; j++)
                {
                    if (Math.Abs(matrix[j, i]) > Math.Abs(matrix[maxRow, i]))
                    {
                        maxRow = j;
                    }
                }

                // Swap rows
                if (maxRow != i)
                {
                    for (int j = 0; j < n; j++)
                    {
                        double temp = matrix[i, j];
                        matrix[i, j] = matrix[maxRow, j];
                        matrix[maxRow, j] = temp;
                    }
                    double tempRhs = rhs[i];
                    rhs[i] = rhs[maxRow];
                    rhs[maxRow] = tempRhs;
                }

                // Eliminate
                for (int j = i + 1; j < n; j++)
                {
                    double factor = matrix[j, i] / matrix[i, i];
                    // The inner loop starts at column i because the columns to its left are
                    // already zero below the diagonal.
                    for (int k = i; k < n; k++)
                    {
                        matrix[j, k] -= factor * matrix[i, k];
                    }
                    rhs[j] -= factor * rhs[i];
                }
            }

            // Back-substitution
            for (int i = n - 1; i >= 0; i--)
            {
                // Back-substitution runs from the last row upward, because each x[i] needs the x
                // values after it.
                x[i] = rhs[i];
                for (int j = i + 1; j < n; j++)
                {
                    x[i] -= matrix[i, j] * x[j];
                }
                x[i] /= matrix[i, i];
            }
        }

        private static void NormalizeVector(double[] vector)
        {
            // Divides by the Euclidean norm, so the vector ends up with length 1. An all-zero
            // vector would turn into NaN values.
            double norm = Math.Sqrt(vector.Sum(v => v * v));
            for (int i = 0; i < vector.Length; i++)
            {
                vector[i] /= norm;
            }
        }

        /// <summary>
        /// This is a max-norm test: every component must differ by no more than the tolerance. v2
        /// must be at least as long as v1.
        /// </summary>
        private static bool HasConverged(double[] v1, double[] v2, double tolerance)
        {
            for (int i = 0; i < v1.Length; i++)
            {
                if (Math.Abs(v1[i] - v2[i]) > tolerance)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Tries to find an ellipse through the points within the given tolerance.
        /// </summary>
        public static bool TryFindEllipse(List<Vector2> points, double tolerance, out Ellipse ellipse)
        {
            // A fresh Ellipse is assigned even on failure, so the out value is never null.
            ellipse = new Ellipse();

            if (points == null || points.Count < 5)
            {
                return false;
            }

            // Fit conic section to points using least squares
            double[] solution = FitEllipse(points);

            double a = solution[0];
            double b = solution[1];
            double c = solution[2];
            double d = solution[3];
            double e = solution[4];
            double f = solution[5];

            // Verify if parameters are matching an ellipse
            if (b * b - 4 * a * c >= 0)
            {
                return false; // Not an ellipse
            }

            // Convert conic coordinates to ellipse parameters
            double denominator = b * b - 4 * a * c;
            double numeratorX = 2 * c * d - b * e;
            double numeratorY = 2 * a * e - b * d;

            double x0 = numeratorX / denominator;
            double y0 = numeratorY / denominator;

            double numerator = 2 * (a * e * e + c * d * d - b * d * e + f * denominator);
            double root = Math.Sqrt((a - c) * (a - c) + b * b);
            // These are semi-axes, and Abs makes them independent of the overall sign. For x² +
            // 4y² - 4 = 0, numerator is 128 and root is 3, giving semi-axes 2 and 1.
            double majorAxis = Math.Sqrt(Math.Abs(numerator * (a + c + root))) / Math.Abs(denominator);
            double minorAxis = Math.Sqrt(Math.Abs(numerator * (a + c - root))) / Math.Abs(denominator);
            // The larger semi-axis lies along this angle. In the example above the angle is 0, and
            // for 4x² + y² - 4 = 0 it is a quarter turn, so the axis of length 2 lies along Y.
            double rotation = 0.5 * Math.Atan2(-b, c - a); // Rotation angle in terms of radians


            // Additional verification: Check the maximum error of points relative to the ellipse
            foreach (var point in points)
            {
                // Each point is shifted to the centre and turned back by the rotation, so the
                // ellipse becomes axis-aligned for the test.
                double xPrime = (point.X - x0) * Math.Cos(-rotation) - (point.Y - y0) * Math.Sin(-rotation);
                double yPrime = (point.X - x0) * Math.Sin(-rotation) + (point.Y - y0) * Math.Cos(-rotation);
                double ellipseEquation = (xPrime * xPrime) / (majorAxis * majorAxis) + (yPrime * yPrime) / (minorAxis * minorAxis);

                // The error is algebraic, not a distance. A point scaled radially by k gives k²,
                // so with 1e-3 a point 0.04% outside gives 1.0008 and passes, while one 0.1%
                // outside gives about 1.002 and fails.
                if (Math.Abs(ellipseEquation - 1) > tolerance)
                {
                    return false; // Points exceed error tolerance
                }
            }

            // Ellipse successfully found
            ellipse.Center = new Vector3((float)x0, (float)y0, 0.0);
            // Max/Min guarantee MajorAxis ≥ MinorAxis, stored as full lengths, twice the semi-axes.
            // The values are narrowed to float, and the rotation is stored in degrees, as
            // FindEllipseFromPoints returns.
            ellipse.MajorAxis = (float)(2 * Math.Max(majorAxis, minorAxis));
            ellipse.MinorAxis = (float)(2 * Math.Min(majorAxis, minorAxis));
            ellipse.Rotation = (float)(rotation * RadToDeg);
            return true;
        }

        /// <summary>
        /// The result keeps the source order and holds the result of each entity's Clone. A null
        /// sequence throws when the loop starts.
        /// </summary>
        public static List<EntityObject> CloneEntities(IEnumerable<EntityObject> Entities)
        {
            List<EntityObject> ret = new List<EntityObject>();
            foreach (EntityObject e in Entities)
            {
                ret.Add((EntityObject)e.Clone());
            }

            return ret;
        }

        //--------------------------------------------------------------------------------------------------
        private static Vector3 ModifyPoint(Vector3 po, Vector3 mBasePoint, Vector3 mTraslation, Matrix matScale, Matrix matRotation)
        {
            // The steps run in order: move the base point to the origin, scale, rotate, move back,
            // then translate. With a 2× scale and a 90° turn about Z, po (2,0,0), base (1,0,0) and
            // translation (0,5,0) give (1,7,0).
            Vector3 temp = po;
            temp -= mBasePoint;
            temp = matScale * temp;
            temp = matRotation * temp;
            temp += mBasePoint;
            temp += mTraslation;
            return temp;
        }
        //--------------------------------------------------------------------------------------------------
        internal static bool isEntityClosed(EntityObject ent)
        {
            bool closed = false;

            // Circles are always closed, an ellipse only when it is full, and the four path types
            // take their IsClosed flag. Every other type counts as open.
            switch (ent.Type)
            {
                case EntityType.Circle:
                    closed = true;
                    break;
                case EntityType.Ellipse:
                    closed = ((Ellipse)ent).IsFullEllipse;
                    break;
                case EntityType.LightWeightPolyline:
                    closed = ((LwPolyline)ent).IsClosed;
                    break;
                case EntityType.Polyline:
                    closed = ((Polyline)ent).IsClosed;
                    break;
                case EntityType.Spline:
                    closed = ((Spline)ent).IsClosed;
                    break;
                case EntityType.MLine:
                    closed = ((MLine)ent).IsClosed;
                    break;

            }

            return closed;
        }
        //--------------------------------------------------------------------------------------------------
        internal static bool isEntityVisible(EntityObject ent)
        {
            // The entity's own flag is checked first, then the state of the layer with the same
            // name in the document's layer table.
            if (!ent.IsVisible)
            {
                return false;
            }
            // An entity with no layer, or whose layer name is not in the table, depends on its own
            // flag alone.
            if (ent.Layer != null && LorveLiaControl.myDXF.DXF.Layers[ent.Layer.Name] != null)
            {
                if (LorveLiaControl.myDXF.DXF.Layers[ent.Layer.Name].IsFrozen)
                {
                    return false;
                }
                // A locked layer is treated as not visible here, just like a frozen or hidden one.
                if (LorveLiaControl.myDXF.DXF.Layers[ent.Layer.Name].IsLocked)
                {
                    return false;
                }
                if (!LorveLiaControl.myDXF.DXF.Layers[ent.Layer.Name].IsVisible)
                {
                    return false;
                }
            }


            return true;
        }
        /// <summary>
        /// Widens the shared MinPointIns/MaxPointIns box to include p, one axis at a time. The box
        /// must be reset first, otherwise points from earlier calls stay inside it.
        /// </summary>
        internal static void FindHatchgExtensionFromPoint(Vector3 p)
        {
            if (p.X > MaxPointIns.X)
            {
                MaxPointIns.X = p.X;
            }

            if (p.Y > MaxPointIns.Y)
            {
                MaxPointIns.Y = p.Y;
            }

            if (p.Z > MaxPointIns.Z)
            {
                MaxPointIns.Z = p.Z;
            }

            if (p.X < MinPointIns.X)
            {
                MinPointIns.X = p.X;
            }

            if (p.Y < MinPointIns.Y)
            {
                MinPointIns.Y = p.Y;
            }

            if (p.Z < MinPointIns.Z)
            {
                MinPointIns.Z = p.Z;
            }
        }

        internal static void HatchExtension(Entities.Hatch hatch, out Vector3 ExtMin, out Vector3 ExtMax)
        {
            // The ±1e20 start values make the box inverted until a point arrives. If no boundary
            // path qualifies, the outputs stay inverted with ExtMin above ExtMax.
            MinPointIns = new Vector3(1.0E+20, 1.0E+20, 1.0E+20);
            MaxPointIns = new Vector3(-1.0E+20, -1.0E+20, -1.0E+20);
            ExtMin = MinPointIns;
            ExtMax = MaxPointIns;

            foreach (Entities.HatchBoundaryPath bp in hatch.BoundaryPaths)
            {
                // Only paths without the Outermost flag that have at least one edge are measured;
                // all others are skipped.
                if (!bp.PathType.HasFlag(HatchBoundaryPathTypeFlags.Outermost) && bp.Edges.Count > 0)
                {
                    foreach (Entities.HatchBoundaryPath.Edge b in bp.Edges)
                    {
                        switch (b.Type)
                        {
                            case Entities.HatchBoundaryPath.EdgeType.Polyline:
                                Entities.LwPolyline plEnt = (Entities.LwPolyline)((Entities.HatchBoundaryPath.Polyline)b).ConvertTo();
                                for (int i = 0; i < plEnt.Vertexes.Count; i++)
                                {
                                    // Polyline edges are measured at their vertexes, with Z taken
                                    // from the hatch elevation.
                                    FindHatchgExtensionFromPoint(new Vector3(plEnt.Vertexes[i].Position.X, plEnt.Vertexes[i].Position.Y, hatch.Elevation));
                                }
                                break;
                            case Entities.HatchBoundaryPath.EdgeType.Line:
                                Entities.Line lEnt = (Entities.Line)((Entities.HatchBoundaryPath.Line)b).ConvertTo();
                                FindHatchgExtensionFromPoint(lEnt.StartPoint);
                                FindHatchgExtensionFromPoint(lEnt.EndPoint);
                                break;
                            case Entities.HatchBoundaryPath.EdgeType.Arc:
                                double startAngle = ((Entities.Arc)((Entities.HatchBoundaryPath.Arc)b).ConvertTo()).StartAngle;
                                double endAngle = ((Entities.Arc)((Entities.HatchBoundaryPath.Arc)b).ConvertTo()).EndAngle;
                                // A 0 to 0 span counts as a full circle, and an end angle below
                                // the start wraps by adding 360.
                                if (startAngle == 0 && endAngle == 0)
                                {
                                    startAngle = 0;
                                    endAngle = 360;
                                }

                                if (endAngle < startAngle)
                                {
                                    endAngle += 360;
                                }

                                // The arc is sampled at about one point per 2 degrees, with at
                                // least 2 points. A 90° span gives 45 points spaced 90/44 ≈ 2.05°,
                                // and both ends are included.
                                int segments = (int)(Math.Abs((endAngle - startAngle) / 2));
                                if (segments < 2)
                                {
                                    segments = 2;
                                }

                                PointF[] pt = new PointF[segments];

                                double delta = Math.Abs((endAngle - startAngle) / (pt.Length - 1));
                                for (int i = 0; i < pt.Length; i++)
                                {
                                    double ang;
                                    // Both directions cover the same set of angles and only their
                                    // order differs, so the extents do not depend on the
                                    // direction.
                                    if (((Entities.HatchBoundaryPath.Arc)b).IsCounterclockwise)
                                    {
                                        ang = (i * delta) + startAngle;
                                    }
                                    else
                                    {
                                        ang = endAngle - (i * delta);
                                    }

                                    FindHatchgExtensionFromPoint(new Vector3(((Entities.Arc)((Entities.HatchBoundaryPath.Arc)b).ConvertTo()).Center.X + ((Entities.Arc)((Entities.HatchBoundaryPath.Arc)b).ConvertTo()).Radius * Math.Cos(ang * DegToRad),
                                        ((Entities.Arc)((Entities.HatchBoundaryPath.Arc)b).ConvertTo()).Center.Y + ((Entities.Arc)((Entities.HatchBoundaryPath.Arc)b).ConvertTo()).Radius * Math.Sin(ang * DegToRad),
                                        hatch.Elevation));

                                }
                                break;
                            case Entities.HatchBoundaryPath.EdgeType.Ellipse:
                                Entities.HatchBoundaryPath.Ellipse el = (Entities.HatchBoundaryPath.Ellipse)b;
                                Vector3 minA = new Vector3(el.EndMajorAxis.X, el.EndMajorAxis.Y, 0.0);
                                // The major-axis end vector is passed through Transform with a
                                // UnitZ normal before its angle is taken as the ellipse rotation.
                                Vector3 rotEll = Transform(minA, Vector3.UnitZ, CoordinateSystem.World, CoordinateSystem.Object);
                                double rotationEllDeg = (Vector2.Angle(new Vector2(rotEll.X, rotEll.Y)) * RadToDeg);
                                // major is the full length, twice the axis vector's length. The
                                // minor semi-axis below is major × MinorRatio / 2.
                                double major = 2 * minA.Modulus();
                                double startAngEll = el.StartAngle * DegToRad;
                                double endAngEll = el.EndAngle * DegToRad;
                                // Equal start and end angles count as the full ellipse; an end
                                // below the start wraps by adding a full turn.
                                if (startAngEll == endAngEll)
                                {
                                    startAngEll = 0; endAngEll = MathHelper.TwoPI;
                                }
                                if (endAngEll < startAngEll)
                                {
                                    endAngEll += MathHelper.TwoPI;
                                }

                                PointF[] ptEll = new PointF[36];

                                // 36 samples include both ends, so there are 35 steps; for a full
                                // ellipse each step is 360/35 ≈ 10.3 degrees.
                                double deltaEll = ((endAngEll - startAngEll) / (ptEll.Length - 1));
                                for (int i = 0; i < ptEll.Length; i++)
                                {
                                    double ang = (i * deltaEll) + startAngEll;
                                    // Each point is taken on the axis-aligned ellipse at the hatch
                                    // elevation, turned about Z by the rotation, then moved by the
                                    // edge centre.
                                    FindHatchgExtensionFromPoint(RotateAboutAxis(new Vector3((major / 2) * Math.Cos(ang),(major  * el.MinorRatio / 2) * Math.Sin(ang), hatch.Elevation), Vector3.UnitZ, rotationEllDeg * DegToRad) + new Vector3(el.Center.X, el.Center.Y, 0.0));
                                }
                                break;
                            case Entities.HatchBoundaryPath.EdgeType.Spline:

                                // The spline is flattened into a polyline with 36 as the argument
                                // to ToPolyline, and its vertexes keep their own Z rather than the
                                // hatch elevation.
                                Entities.Polyline splPl = ((Entities.Spline)((Entities.HatchBoundaryPath.Spline)b).ConvertTo()).ToPolyline(36);
                                for (int i = 0; i < splPl.Vertexes.Count; i++)
                                {
                                    FindHatchgExtensionFromPoint(new Vector3(splPl.Vertexes[i].Position.X, splPl.Vertexes[i].Position.Y, splPl.Vertexes[i].Position.Z ));
                                }

                                break;
                        }
                    }
                }

                // The outputs are refreshed after each path. The fields accumulate, so the last
                // assignment covers every path measured.
                ExtMin = MinPointIns;
                ExtMax = MaxPointIns;
            }
        }
        //--------------------------------------------------------------------------------------------------
        internal static bool IsVertexContainedInList(Vector2 v, List<Vector2>vertexes)
        { 
            // Returns true at the first element that Equals with a threshold of 0.01 accepts; an
            // empty list gives false.
            foreach(var vertex in vertexes)
            {
                if (v.Equals(vertex,0.01))
                {
                    return true;
                }
            }
            return false;
        }
    }//end class
}//end namespace
