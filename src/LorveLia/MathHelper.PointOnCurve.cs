/*
 * Flattens curves into line and arc pieces and answers point-to-curve queries in the XY plane.
 * ToLineArcEntities splits lines, arcs, circles, ellipses, polylines, splines and mlines into Line
 * pieces (or keeps arcs when OnlyLines is false), and EllipticalArcsToArcs turns nearly circular
 * elliptical arcs into arcs through three points. The collection overload of ToLineArcEntities and
 * EqualLineArc set the shared Epsilon from the drawing's LUprec and put it back to 1E-6 before
 * returning. The distance helpers return 0 for a point on the curve, and PointOnArc2D returns
 * 100000000 for points outside the arc's span. Sorting helpers order points by angle, by
 * coordinates or by nearest neighbour, and FindTangents finds the tangent points from an outside
 * point to a circle, an arc or an ellipse.
 */
using LorveLia.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorveLia{
	public partial class MathHelper{
		
		/// <summary>
		/// Every input is cast to Ellipse, so any other entity type throws InvalidCastException.
		/// Full ellipses, and arcs whose Ratio is below ThresholdRatio, are skipped rather than
		/// copied, so the result holds only the converted arcs. Each arc is fitted through the
		/// start point, one sampled point and the end point, and it takes a new hex handle from
		/// Global.handleValue.
		/// </summary>
		public static List<EntityObject> EllipticalArcsToArcs(IEnumerable<EntityObject> Ellipses, double ThresholdRatio = 0.9){
			var Result = new List<EntityObject>();
			
			foreach(var _ellipse in Ellipses){
				var ellipse = (Ellipse)_ellipse;
				if(!ellipse.IsFullEllipse && ellipse.Ratio >= ThresholdRatio){
					var st = ellipse.StartPoint;
					var en = ellipse.EndPoint;
					var endAngle = ellipse.EndAngle;
					var startAngle = ellipse.StartAngle;
					// The third point of the circle fit is vertex 9 of an 18-vertex approximation
					// of the elliptical arc.
					var mp = ellipse.PolygonalVertexes(18)[9].ToVector3();
					// The vertex is relative to the center, so it is transformed to world
					// coordinates and the transformed center is then added. The start and end
					// points are transformed without adding the center.
					mp = Transform(mp, ellipse.Normal, CoordinateSystem.Object, CoordinateSystem.World);
					mp += Transform(ellipse.Center, ellipse.Normal, CoordinateSystem.Object, CoordinateSystem.World);
					st =  Transform(st, ellipse.Normal, CoordinateSystem.Object, CoordinateSystem.World);
					en =  Transform(en, ellipse.Normal, CoordinateSystem.Object, CoordinateSystem.World);
					// The fit uses only X and Y, and the radius is the distance from the fitted
					// center to the start point.
					var center = CircleCenterFrom3Points(st.ToVector2(), mp.ToVector2(), (en).ToVector2()).ToVector3();
					var radius = Vector3.Distance(center, st);
					ArcAnglesFrom3Points(st.ToVector2(), mp.ToVector2(), (en).ToVector2(), out var StartAngle, out var EndAngle);
					Global.handleValue++;
					var arc = new Arc(){
						Handle = Global.handleValue.ToString("X"),
						Center = center,
						Radius = radius,
						StartAngle = StartAngle,
						EndAngle = EndAngle,
					};
					Result.Add(arc);
				}
			}
			return Result;
		}

		/// <summary>
		/// Calculates a line-arc based outline from a list of entities. For exploding splines and mlines.
		/// </summary>
		/// <param name="Entities">List of entities.</param>
		/// <param name="Precision">Exploded entity precision.</param>
		/// <param name="OnlyLines">Creates an outline that only consists of Line objects.</param>
		/// <returns>
		/// Line-Arc outline of the list of entities.
		/// </returns>
		public static List<EntityObject> ToLineArcEntities(IEnumerable<EntityObject> Entities, int Precision = 100, bool OnlyLines = true){
			// Ties zero-length checks to the drawing precision. For example, LUprec 4 gives
			// Epsilon 1E-4, so pieces shorter than that are dropped.
			Epsilon = Math.Pow(10, -LorveLiaControl.myDXF.DXF.DrawingVariables.LUprec);
			var result = new List<EntityObject>();
			result.Clear();
			foreach(var ent in Entities){
				foreach(var seg in ToLineArcEntities(ent, Precision, OnlyLines))
					result.Add(seg);
			}
			Epsilon = 1E-6;
			return result;
		}
		
		/// <summary>
		/// Calculates a line-arc based outline from an entity. For exploding splines and mlines. Only a helper method.
		/// </summary>
		/// <param name="ent">Entity.</param>
		/// <param name="precision">Exploded entity precision.</param>
		/// <param name="OnlyLines">Creates an outline that only consists of Line objects.</param>
		/// <returns>
		/// Line-Arc outline of the entity.
		/// </returns>
		public static List<EntityObject> ToLineArcEntities(EntityObject ent, int precision = 100, bool OnlyLines = true){
			
			List<EntityObject> result = new List<EntityObject>();
			// A null entity yields an empty list.
			if(ent == null) return result;
			result.Clear();
			List<LwPolylineVertex> segments;
			AciColor color;
			Line seg;
			List<EntityObject> plines;
			switch(ent.Type){
				case EntityType.Line:
					// The caller's Line is changed in place: the Z of both ends is set to 0, and
					// the same instance is returned, not a copy. A zero-length line yields
					// nothing.
					if(!IsZero(((Line)ent).Lenght)){
						((Line)ent).StartPoint = new Vector3(((Line)ent).StartPoint.X, ((Line)ent).StartPoint.Y, 0);
						((Line)ent).EndPoint   = new Vector3(((Line)ent).EndPoint.X,   ((Line)ent).EndPoint.Y,   0);
						result.Add(ent);
					}
					break;
				case EntityType.Arc:
					if(OnlyLines){
						// Arcs are sampled with half the precision, so precision 100 gives
						// ToPolyline(50). Each pair of consecutive vertexes becomes a Line with
						// the arc's color. Each Line takes a new handle even if it is then dropped
						// for zero length.
						segments = ((Arc)ent).ToPolyline(precision/2).Vertexes;
						for(var i = 0; i < segments.Count-1; i++){
							var line = new Line();
							line.StartPoint = new Vector3(segments[i].Position.X, segments[i].Position.Y, 0);
							line.EndPoint = new Vector3(segments[i+1].Position.X, segments[i+1].Position.Y, 0);
							line.Color = ((Arc)ent).Color;
							Global.handleValue++;
							line.Handle = Global.handleValue.ToString("X");
							if(!IsZero(line.Lenght)) result.Add(line);
						}
					}
					else{
						result.Add(ent);
					}
					
					break;
				case EntityType.Circle:
					// Circle pieces get the circle's color but no handle. After the consecutive
					// pairs, an extra segment from the last vertex back to the first closes the
					// loop.
					segments = ((Circle)ent).ToPolyline(precision).Vertexes;
					color = ((Circle)ent).Color;
					for(var i = 0; i < segments.Count-1; i++){
						var line = new Line();
						line.StartPoint = new Vector3(segments[i].Position.X, segments[i].Position.Y, 0);
						line.EndPoint = new Vector3(segments[i+1].Position.X, segments[i+1].Position.Y, 0);
						line.Color = color;
						if(!IsZero(line.Lenght)) result.Add(line);
					}
					seg = new Line();
					seg.StartPoint = new Vector3(segments[segments.Count-1].Position.X, segments[segments.Count-1].Position.Y, 0);
					seg.EndPoint = new Vector3(segments[0].Position.X, segments[0].Position.Y, 0);
					seg.Color = color;
					if(!IsZero(seg.Lenght))	result.Add(seg);
					break;
				case EntityType.Ellipse:
					segments = ((Ellipse)ent).ToPolyline(precision).Vertexes;
					color = ((Ellipse)ent).Color;
					for(var i = 0; i < segments.Count-1; i++){
						var line = new Line();
						line.StartPoint = new Vector3(segments[i].Position.X, segments[i].Position.Y, 0);
						line.EndPoint = new Vector3(segments[i+1].Position.X, segments[i+1].Position.Y, 0);
						line.Color = color;
						if(!IsZero(line.Lenght)) result.Add(line);
					}
					// Only a full ellipse gets the closing segment. An elliptical arc stays open.
					if(((Ellipse)ent).IsFullEllipse){
						seg = new Line();
						seg.StartPoint = new Vector3(segments[segments.Count-1].Position.X, segments[segments.Count-1].Position.Y, 0);
						seg.EndPoint = new Vector3(segments[0].Position.X, segments[0].Position.Y, 0);
						seg.Color = color;
						if(!IsZero(seg.Lenght))	result.Add(seg);
					}
					break;
				case EntityType.LightWeightPolyline:
					// With OnlyLines, exploded lines are kept unless their length is zero, and
					// exploded arcs are resampled at precision/2 into Lines that get no color or
					// handle. Any other exploded type is dropped. Without OnlyLines, every
					// exploded piece is added unchanged, zero-length pieces included.
					plines = ((LwPolyline)ent).Explode();
					if(OnlyLines){
						foreach(var pent in plines){
							switch(pent.Type){
								case EntityType.Line:
									if(!IsZero(((Line)pent).Lenght))
										result.Add(pent);
									break;
								case EntityType.Arc:
									if(!IsZero(((Arc)pent).Lenght)){
										segments = ((Arc)pent).ToPolyline(precision/2).Vertexes;
										for(var i = 0; i < segments.Count-1; i++){
											var line = new Line();
											line.StartPoint = new Vector3(segments[i].Position.X, segments[i].Position.Y, 0);
											line.EndPoint = new Vector3(segments[i+1].Position.X, segments[i+1].Position.Y, 0);
											if(!IsZero(line.Lenght)) result.Add(line);
										}
									}
									break;
							}
						}
					}
					else
						result.AddRange(plines);
					break;
				case EntityType.Polyline:
					// Same handling as the lightweight polyline branch, applied to the pieces of
					// an exploded Polyline.
					plines = ((Polyline)ent).Explode();
					if(OnlyLines){
						foreach(var pent in plines){
							switch(pent.Type){
								case EntityType.Line:
									if(!IsZero(((Line)pent).Lenght))
										result.Add(pent);
									break;
								case EntityType.Arc:
									if(!IsZero(((Arc)pent).Lenght)){
										segments = ((Arc)pent).ToPolyline(precision/2).Vertexes;
										for(var i = 0; i < segments.Count-1; i++){
											var line = new Line();
											line.StartPoint = new Vector3(segments[i].Position.X, segments[i].Position.Y, 0);
											line.EndPoint = new Vector3(segments[i+1].Position.X, segments[i+1].Position.Y, 0);
											if(!IsZero(line.Lenght)) result.Add(line);
										}
									}
									break;
							}
						}
					}
					else
						result.AddRange(plines);
					break;
				case EntityType.Spline:
					// The sample count is twice the number of control points. For example, 5
					// control points give ToPolyline(10), and a resulting length of 200 gives a
					// simplify tolerance of 200/(10*40) = 0.5.
					var vc = ((Spline)ent).ControlPoints.Count*2;
					var plyl = ((Spline)ent).ToPolyline(vc);
					var explSpline = (Polyline)SimplifyPolyline((Polyline)plyl, ((Polyline)plyl).Lenght/(vc*40));
					var pp = ((Polyline)explSpline).Explode();
					// The pieces of the spline are added without the OnlyLines filter or the
					// zero-length check.
					result.AddRange(pp);
					break;
				case EntityType.MLine:
					result.AddRange(((MLine)ent).Explode());
					break;
			}
			Epsilon = 1E-6;
			return result;
		}

		/// <summary>
		/// Compares two line or arc entities.
		/// </summary>
		/// <param name="ent1">First EntityObject.</param>
		/// <param name="ent2">Second EntityObject.</param>
		/// <returns>
		/// True if both objects are equal.
		/// </returns>
		internal static bool EqualLineArc(EntityObject ent1, EntityObject ent2){
			// Entities of different types are never equal.
			if(ent1.Type != ent2.Type){
				return false;
			}
			Vector2 start1 = new Vector2();
			Vector2 end1 = new Vector2();
			Vector2 start2 = new Vector2();
			Vector2 end2 = new Vector2();
			double startAngle1 = 0;
			double endAngle1 = 0;
			double startAngle2 = 0;
			double endAngle2 = 0;
			switch(ent1.Type){
				case EntityType.Arc:
					start1 = ((Arc)ent1).StartPoint.ToVector2();
					end1 = ((Arc)ent1).EndPoint.ToVector2();
					startAngle1 = ((Arc)ent1).StartAngle;
					endAngle1 = ((Arc)ent1).EndAngle;
					break;
				case EntityType.Line:
					start1 = ((Line)ent1).StartPoint.ToVector2();
					end1 = ((Line)ent1).EndPoint.ToVector2();
					break;
			}
			switch(ent2.Type){
				case EntityType.Arc:
				start2 = ((Arc)ent2).StartPoint.ToVector2();
				end2 = ((Arc)ent2).EndPoint.ToVector2();
				startAngle2 = ((Arc)ent2).StartAngle;
				endAngle2 = ((Arc)ent2).EndAngle;
				break;
				case EntityType.Line:
				start2 = ((Line)ent2).StartPoint.ToVector2();
				end2 = ((Line)ent2).EndPoint.ToVector2();
				break;
			}
			// Epsilon is switched to the drawing precision for the point comparisons, and it is
			// set back to 1E-6 on every return path.
			Epsilon = Math.Pow(10, -LorveLiaControl.myDXF.DXF.DrawingVariables.LUprec);
			// Lines match when their endpoints agree in either direction. Two arcs also need
			// exactly equal start angles and exactly equal end angles.
			if(ent1.Type != EntityType.Arc || ent2.Type != EntityType.Arc){
				if(start1 == start2 && end1 == end2){
					Epsilon = 1E-6;
					return true;
				}
				else if(start1 == end2 && start2 == end1){
					Epsilon = 1E-6;
					return true;
				}
			}
			else{
				if(start1 == start2 && end1 == end2 && startAngle1 == startAngle2 && endAngle1 == endAngle2){
					Epsilon = 1E-6;
					return true;
				}
				else if(start1 == end2 && start2 == end1 && startAngle1 == startAngle2 && endAngle1 == endAngle2){
					Epsilon = 1E-6;
					return true;
				}
			}
			Epsilon = 1E-6;
			return false;
		}

		/// <summary>
		/// The points are shifted in place, so the caller's list is left holding center-relative
		/// points. The returned list is a new one with the center added back.
		/// </summary>
		internal static List<Vector2> SortPointsOnCircumference(List<Vector2> points, Vector2 center){
			for(int i = 0; i < points.Count; i++){
				points[i] -= center;
			}
			// The sort key is each point's polar angle about the center, converted to degrees and
			// passed through NormalizeAngle.
			var sortedPoints = points.OrderBy(p => NormalizeAngle(Math.Atan2(p.Y, p.X) * MathHelper.RadToDeg)).ToList();
			for(int i = 0; i < sortedPoints.Count; i++){
				sortedPoints[i] += center;
			}
			return sortedPoints;
		}

		internal static List<Vector2> SortPointsOnPolygon(List<Vector2> points, Vector2 center){
			// The caller's list is sorted in place and returned. Atan2 yields angles in (-π, π],
			// so the order runs counterclockwise from just past the negative X axis.
			points.Sort((a, b) => 
			{
				double angleA = Math.Atan2(a.Y - center.Y, a.X - center.X);
				double angleB = Math.Atan2(b.Y - center.Y, b.X - center.X);
			
				return angleA.CompareTo(angleB);
			});
			return points;
		}
		
		internal static List<Vector2> SortAlignedPoints(List<Vector2> points){
			// Returns a new list sorted by X, with ties broken by Y.
			return points.OrderBy(p => p.X).ThenBy(p => p.Y).ToList();
		}

		/// <summary>
		/// Builds a greedy nearest-neighbour path that starts at the first point. Each step appends
		/// the current point, removes it from a working copy and moves to the closest remaining
		/// point. For example, (0,0),(5,0),(1,0) becomes (0,0),(1,0),(5,0). An empty list throws
		/// when the first element is read.
		/// </summary>
		internal static List<Vector2> _OrderByDistance(List<Vector2> pointList){
			List<Vector2> listX = new List<Vector2>();
			foreach(var p in pointList){
				listX.Add(p);
			}
			List<Vector2> orderedlist = new List<Vector2>();
			Vector2 closestPT = listX[0];
			while(listX.Count > 1){
				orderedlist.Add(closestPT);
				// IndexOf removes the first matching point, so a duplicate is found at distance 0
				// and is visited next.
				listX.RemoveAt(listX.IndexOf(closestPT));
				int pos = 0; // closest element position
				double minLength = double.MaxValue;
				for(int i = 0; i < listX.Count; i++){
					var calcLength = Vector2.Distance(closestPT, listX[i]);
					if(calcLength < minLength){
						pos = i;
						minLength = calcLength;
					}
				}
				closestPT = listX[pos];
			}
			// We are adding the last element of the list manually.
			orderedlist.Add(closestPT);
			return orderedlist;
		}

		/// <summary>
		/// Classifies where p projects onto the segment: -1 before start, 1 at or past end, and 0
		/// between or exactly on an endpoint. With start (0,0,0) and end (2,0,0), p (3,0,0) gives a
		/// dot product of 6 ≥ 4, so 1. p (-1,0,0) gives -2, so -1. p (1,5,0) gives 2, so 0, because
		/// sideways offset is ignored.
		/// </summary>
		internal static int PointInSegment(Vector3 p, Vector3 start, Vector3 end){
			if(p == start || p == end)
				return 0;
			var l1 = end - start;
			var l2 = p - start;
			// The dot product is rounded to 3 decimals but compared against the unrounded squared
			// length.
			var result = Math.Round(Vector3.DotProduct(l1, l2), 3);
			if (result < 0)
				return -1;
			var length = Vector3.DotProduct(l1, l1);
			if (result >= length)
				return 1;
			return 0;
		}
		
		internal static double PointOnCircle2D(Vector3 p, Vector3 center, double r){
			// The gap between the radius and the 3D distance from the center. For example, r 5 and
			// a distance of 3 give 2.
			var val = r - Vector3.Distance(p, center);
			return Math.Abs(val);
		}
		
		
		internal static bool PointInsideCircle2D(Vector3 p, Vector3 center, double r){
			var val = r - Vector3.Distance(p, center);
			
			// A point exactly on the circle counts as inside.
			return val >= 0;
		}
		
		/// <summary>
		/// Gives the XY distance from p to segment ab, ignoring Z. t is the projection parameter,
		/// clamped to the nearer endpoint outside [0,1]. With a (0,0), b (4,0) and p (2,3), t =
		/// 0.5, the closest point is (2,0) and the distance is 3. With p (6,0), t = 1.5, so the
		/// distance to b is 2.
		/// </summary>
		internal static double PointOnLine2D(Vector3 p, Vector3 a, Vector3 b){
			var val = new Vector3();
			var l2x = b.X - a.X;
			var l2y = b.Y - a.Y;
			// A zero-length segment gives the distance from p to a.
			if(l2x == 0 && l2y == 0){
				val = a;
				l2x = p.X - a.X;
				l2y = p.Y - a.Y;
				return Math.Sqrt(l2x*l2x + l2y*l2y);
			}
			var t = ((p.X - a.X) * l2x + (p.Y - a.Y) * l2y) / (l2x * l2x + l2y * l2y);
			if (t < 0){
				val = new Vector3(a.X, a.Y, 0);
				l2x = p.X - a.X;
				l2y = p.Y - a.Y;
			}
			else if (t > 1){
				val = new Vector3(b.X, b.Y, 0);
				l2x = p.X - b.X;
				l2y = p.Y - b.Y;
			}
			else{
				val = new Vector3(a.X + t * l2x, a.Y + t * l2y, 0);
				l2x = p.X - val.X;
				l2y = p.Y - val.Y;
			}
			return Math.Sqrt(l2x*l2x + l2y*l2y);
		}
		
		/// <summary>
		/// Same computation as the Vector3 overload, done on 2D points.
		/// </summary>
		internal static double PointOnLine2D(Vector2 p, Vector2 a, Vector2 b){
			var val = new Vector2();
			var l2x = b.X - a.X;
			var l2y = b.Y - a.Y;
			if(l2x == 0 && l2y == 0){
				val = a;
				l2x = p.X - a.X;
				l2y = p.Y - a.Y;
				return Math.Sqrt(l2x*l2x + l2y*l2y);
			}
			var t = ((p.X - a.X) * l2x + (p.Y - a.Y) * l2y) / (l2x * l2x + l2y * l2y);
			if (t < 0){
				val = new Vector2(a.X, a.Y);
				l2x = p.X - a.X;
				l2y = p.Y - a.Y;
			}
			else if (t > 1){
				val = new Vector2(b.X, b.Y);
				l2x = p.X - b.X;
				l2y = p.Y - b.Y;
			}
			else{
				val = new Vector2(a.X + t * l2x, a.Y + t * l2y);
				l2x = p.X - val.X;
				l2y = p.Y - val.Y;
			}
			return Math.Sqrt(l2x*l2x + l2y*l2y);
		}
		
		/// <summary>
		/// All three angles are first moved into (0, 360]. If start &lt; end, the range is a plain
		/// inclusive one. Otherwise the arc wraps through 360: with start 350 and end 10, an angle
		/// of 5 passes because 5 ≤ 10. When start equals end, every angle passes.
		/// </summary>
		internal static bool IsAngleInsideArc(double Angle, double arcStartAngle, double arcEndAngle){
			Angle = Angle_1to360(Angle);
			arcStartAngle = Angle_1to360(arcStartAngle);
			arcEndAngle = Angle_1to360(arcEndAngle);
			if(arcStartAngle < arcEndAngle){
				return arcStartAngle <= Angle && Angle <= arcEndAngle;
			}
			return arcStartAngle <= Angle || Angle <= arcEndAngle;
		}
		
		internal static double Angle_1to360(double angle){
			// Keeps the fractional part while taking the integer remainder. For example, 725.5
			// becomes 5.5, -90 becomes 270, and both 0 and 360 become 360.
			angle = (int)angle % 360 + (angle - Math.Truncate(angle));
			if(angle > 0)
				return angle;
			return angle + 360;
		}
		
		internal static double PointOnArc2D(Vector2 p, Vector2 center, double r, Vector2 StartPoint, Vector2 EndPoint, double prec = 0){
			// Turns the endpoint directions seen from the center into degrees for the angle-based
			// overload.
			var StartAngle = Vector2.Angle(center, StartPoint) * MathHelper.RadToDeg;
			var EndAngle = Vector2.Angle(center, EndPoint) * MathHelper.RadToDeg;
			return PointOnArc2D(p.ToVector3(), center.ToVector3(), r, StartAngle, EndAngle, prec);
		}
		
		/// <summary>
		/// Returns |r - distance| when p's angle lies in the arc's angular span, widened by a
		/// tolerance. Otherwise it returns 100000000. A point exactly on either computed endpoint
		/// returns 0 at once.
		/// </summary>
		public static double PointOnArc2D(Vector3 p, Vector3 center, double r, double StartAngle, double EndAngle, double prec = 0){
			var ptStart = Vector3.Zero;
			ptStart.X = center.X + r * Math.Cos(StartAngle * DegToRad);
			ptStart.Y = center.Y + r * Math.Sin(StartAngle * DegToRad);
			ptStart.Z = center.Z;
			if(p == ptStart)
				return 0;
			var ptEnd = Vector3.Zero;
			ptEnd.X = center.X + r * Math.Cos(EndAngle * DegToRad);
			ptEnd.Y = center.Y + r * Math.Sin(EndAngle * DegToRad);
			ptEnd.Z = center.Z;
			if(p == ptEnd)
				return 0;
			var val = Math.Abs(r - Vector3.Distance(p, center));
			var pointAngle = Vector2.Angle(center.ToVector2(), p.ToVector2());
			// arcAngle is how much p's angle changes when p is offset by prec, which gives an
			// angular tolerance. With prec 0 it is 0.
			var arcAngle =	Math.Abs(pointAngle - Vector2.Angle(center.ToVector2(), p.ToVector2() + prec));
			var prec0 = Math.Round(StartAngle,4);
			// A start angle that rounds to 360 is treated as 0.
			if(prec0 == 360)
				StartAngle = 0;
			
			var arcEndAngle = EndAngle * MathHelper.DegToRad;
			var arcStartAngle = StartAngle * MathHelper.DegToRad;
			
			// An end past 2π moves both bounds down by 2π. Point angles in (π, 2π) move to
			// negative values to match. For example, a start of 300° and an end of 420° become
			// -60° and 60°, and a point at 330° becomes -30°, which is inside.
			if(arcEndAngle > MathHelper.TwoPI){
				arcEndAngle -= MathHelper.TwoPI;
				arcStartAngle -= MathHelper.TwoPI;
				if(pointAngle > MathHelper.PI && pointAngle < MathHelper.TwoPI){
					pointAngle -= MathHelper.TwoPI;
				}
			}
			// Start and end both 0 mean the full circle.
			if(arcStartAngle == 0 && arcEndAngle == 0){
				arcStartAngle = 0;
				arcEndAngle = MathHelper.TwoPI;
			}
			
			// Any other zero-length span is never hit.
			if(arcStartAngle == arcEndAngle)
				return 100000000;
			
			// An end below the start means the arc crosses 0°, so the end is raised by 2π and low
			// point angles are raised to match. For example, a start of 300° and an end of 30°
			// give an end of 390°, and a point at 10° becomes 370°, which is inside.
			if(arcEndAngle < arcStartAngle){
				
				if(pointAngle >= 0 && pointAngle < MathHelper.PI && pointAngle < arcStartAngle) {
					pointAngle += MathHelper.TwoPI;
				}
				else if(pointAngle >= MathHelper.PI && arcEndAngle > MathHelper.PI && pointAngle < arcStartAngle){
					pointAngle += MathHelper.TwoPI;
				}
				arcEndAngle += MathHelper.TwoPI;
			}

			if(arcEndAngle >= arcStartAngle){
				if(pointAngle + arcAngle >= arcStartAngle && pointAngle - arcAngle <= arcEndAngle){
					return val;
				}
				return 100000000;
			}
			// Reached only when the end still lies below the start after the adjustment above.
			if(pointAngle + arcAngle >= arcStartAngle && pointAngle <= MathHelper.TwoPI && pointAngle - arcAngle >= 0 && pointAngle <= arcStartAngle){
				return val;
			}
			return 100000000;
		}

		///<summary>Calculates the distance of a point from an ellipse's curve.</summary>
		///<param name="p">Point.</param>
		///<param name="center">Center.</param>
		///<param name="majorAxis">Major axis.</param>
		///<param name="minorAxis">Minor axis.</param>
		///<param name="rotation">Rotation.</param>
		///<param name="StartPoint">Start point.</param>
		///<param name="EndPoint">End point.</param>
		///<returns>Distance from the curve.</returns>
		internal static double PointOnEllipse2D(Vector2 p, Vector2 center, double majorAxis, double minorAxis, double rotation, Vector2 StartPoint, Vector2 EndPoint){
			// Turns the endpoint directions into degrees for the angle-based overload.
			var StartAngle = Vector2.Angle(center, StartPoint) * MathHelper.RadToDeg;
			var EndAngle = Vector2.Angle(center, EndPoint) * MathHelper.RadToDeg;
			return PointOnEllipse2D(p, center, majorAxis, minorAxis, rotation, StartAngle, EndAngle);
		}
		
		///<summary>Calculates the distance of a point from an ellipse's curve.</summary>
		///<param name="p">Point is WCS.</param>
		///<param name="center">Center is WCS.</param>
		///<param name="majorAxis">Major axis.</param>
		///<param name="minorAxis">Minor axis.</param>
		///<param name="rotation">Rotation.</param>
		///<param name="startAngle">Start angle is degrees.</param>
		///<param name="endAngle">End angle is degrees.</param>
		///<returns>Distance from the curve.</returns>
		internal static double PointOnEllipse2D(Vector2 p, Vector2 center, double majorAxis, double minorAxis, double rotation, double startAngle, double endAngle){
			// Approximated by a 360-vertex polyline, including the pair from the last vertex back
			// to the first for a full ellipse. Stays 1E+20 if there are no vertexes.
			var dist = (double)1E+20;
			var Ellipse = new Ellipse(center, majorAxis, minorAxis);
			Ellipse.Rotation = rotation;
			// The angles are given in degrees but stored on the Ellipse in radians.
			Ellipse.StartAngle = startAngle * MathHelper.DegToRad;
			Ellipse.EndAngle = endAngle * MathHelper.DegToRad;
			var segments = Ellipse.ToPolyline(360).Vertexes.ToArray();
			for(var i = 0; i < segments.Count(); i++){
				int p0 = i;
				int p1 = i + 1;
				
				if (i == segments.Count() - 1){
					if(!Ellipse.IsFullEllipse) break;
					p0 = segments.Count() - 1;
					p1 = 0;
				}
				var q1 = new Vector3(segments[p0].Position.X, segments[p0].Position.Y, 0);
				var q2 = new Vector3(segments[p1].Position.X, segments[p1].Position.Y, 0);
				
				var tdist = PointOnLine2D(new Vector3(p.X, p.Y, 0), q1, q2);
				// Keeps the smallest distance to any sampled segment.
				if(tdist <= dist){
					dist = tdist;
				}
			}
			return dist;
		}
		
		internal static Vector2 ArcMidPoint(Vector2 Center, double Radius, double StartAngle, double EndAngle){
			Vector2 result = Vector2.Zero;
			// Angles are in degrees, and the result lies on the circle halfway along the
			// counterclockwise sweep. For example, a start of 350 and an end of 10 give a sweep of
			// 20, so the midpoint is at 360, on the positive X axis. Equal angles count as a full
			// circle, so the point is opposite the start.
			var val = EndAngle - StartAngle;
			if(val > 0){
				val = val/2 + StartAngle;
			}
			else{
				val = EndAngle - StartAngle + 360;
				val = val/2 + StartAngle;
			}
			result.X = Center.X + Radius * Math.Cos(val * DegToRad);
			result.Y = Center.Y + Radius * Math.Sin(val * DegToRad);
			return result;
		}
		
		internal static bool FindTangents(Circle circle, Vector2 external_point, out Vector2 pt1, out Vector2 pt2){
			// Calculate the distance squared between
			// the tangent point and external_point.
			var dx = circle.Center.X - external_point.X;
			var dy = circle.Center.Y - external_point.Y;
			double dist2 = dx * dx + dy * dy;
			// dist2 is the squared distance from the center to the outside point.
			dist2 = Vector2.Distance(circle.Center.ToVector2(), external_point);
			dist2 *= dist2;
			
			// See how far this point is from the circle.
			if (dist2 < circle.Radius * circle.Radius){
				pt1 = Vector2.NaN;
				pt2 = Vector2.NaN;
				return false;
			}
			// By the right triangle of center, tangent point and outside point, the tangent points
			// lie on a circle around the outside point with radius sqrt(d² - r²). For r = 3 and d
			// = 5 that radius is 4, and the points are (1.8, ±2.4) relative to a center at the
			// origin with the point on the +X axis.
			var dist = Math.Sqrt(dist2 - (circle.Radius * circle.Radius));
			// Find the points of intersection between
			// the original circle and the tangent circle.
			_FindCircleCircleIntersections(circle, new Circle(new Vector3(external_point.X, external_point.Y, 0), dist), out pt1, out pt2);
			return true;
		}

		internal static bool FindTangents(Arc arc, Vector2 external_point, out Vector2 pt1, out Vector2 pt2){
			// Calculate the distance squared between
			// the tangent point and external_point.
			var dx = arc.Center.X - external_point.X;
			var dy = arc.Center.Y - external_point.Y;
			double dist2 = dx * dx + dy * dy;
			dist2 = Vector2.Distance(arc.Center.ToVector2(), external_point);
			dist2 *= dist2;
			
			// See how far this point is from the circle.
			if (dist2 < arc.Radius * arc.Radius){
				pt1 = Vector2.NaN;
				pt2 = Vector2.NaN;
				return false;
			}
			var dist = Math.Sqrt(dist2 - (arc.Radius * arc.Radius));
			// Find the points of intersection between
			// the original circle and the tangent circle.
			_FindCircleCircleIntersections(new Circle(arc.Center, arc.Radius), new Circle(new Vector3(external_point.X, external_point.Y, 0), dist), out pt1, out pt2);
			// The tangents are found on the full circle first. Any tangent point outside the arc's
			// span, judged by PointOnArc2D within 0.001, becomes NaN. The method still returns
			// true, so callers must check each point for NaN.
			if(!IsZero(PointOnArc2D(pt1.ToVector3(), arc.Center, arc.Radius, arc.StartAngle, arc.EndAngle), 0.001))
				pt1 = Vector2.NaN;
			if(!IsZero(PointOnArc2D(pt2.ToVector3(), arc.Center, arc.Radius, arc.StartAngle, arc.EndAngle), 0.001))
				pt2 = Vector2.NaN;
			return true;
		}

		internal static bool FindTangents(Ellipse ellipse, Vector2 external_point, out Vector2 pt1, out Vector2 pt2){
			pt1 = new Vector2(double.NaN, double.NaN);
			pt2 = new Vector2(double.NaN, double.NaN);

			// Semi axes
			double a = ellipse.MajorAxis / 2.0;   // X semi-axis (major)
			double b = ellipse.MinorAxis / 2.0;   // Y semi-axis (minor)

			// Degenerate axes give no tangents.
			if (a <= 0 || b <= 0) return false;

			// Translate problem so the ellipse center is at the origin
			Vector2 p = external_point - ellipse.Center.ToVector2();

			// Remove ellipse rotation: rotate by -rotation
			double theta = ellipse.Rotation * MathHelper.DegToRad; // convert to radians
			// Rotation is in degrees. Undoing it and then scaling by the semi-axes turns the
			// ellipse into the unit circle. This affine map keeps tangency, so the problem reduces
			// to tangents to a unit circle.
			Vector2 pr = Rotate(p, -theta); // rotate point into canonical axis-aligned ellipse space

			// Scale coordinates so ellipse becomes unit-ish: X = xr / a, Y = yr / b
			Vector2 scaled = new Vector2(pr.X / a, pr.Y / b);

			// d = sqrt(X^2 + Y^2)
			double dsq = scaled.X * scaled.X + scaled.Y * scaled.Y;
			// A scaled squared distance below 1 means the point lies inside the ellipse.
			if (dsq < 1.0) return false; // External point is inside the ellipse

            // Handle the special tangent because there is only one
            if (NearlyEqual(dsq, 1.0)){
                // A point on the curve is its own single tangent point, so it is returned in both
                // outputs.
                pt1 = external_point;
                pt2 = external_point;
                return true;
            }

            // t = sqrt(d^2 - 1)
            double t = Math.Sqrt(dsq - 1.0);

			// Denominator = d^2
			double invDen = 1.0 / dsq;

			// Perpendicular unit vector to (X,Y): n = (-Y, X)
			Vector2 n = new Vector2(-scaled.Y, scaled.X);

			// Solutions in scaled space:
			// (X * d^2 ± n * t) / d^2
			Vector2 s1 = (scaled * invDen) + (n * (t * invDen));
			// For the unit circle and the point (2,0): dsq = 4, t = √3 and n = (0,2), so s = (0.5,
			// ±0.866). The ellipse's start and end angles are not checked.
			Vector2 s2 = (scaled * invDen) - (n * (t * invDen));

			// Unscaled back to ellipse axis-aligned local coords
			Vector2 local1 = new Vector2(s1.X * a, s1.Y * b);
			// For example, with semi-axes 4 and 2 and the point (8,0), the scaled point is (2,0)
			// and the local tangent points are (2, ±1.732).
			Vector2 local2 = new Vector2(s2.X * a, s2.Y * b);

			// Rotate back to world coordinates and add center
			pt1 = ellipse.Center.ToVector2() + Rotate(local1, theta);
			pt2 = ellipse.Center.ToVector2() + Rotate(local2, theta);

			return true;
		}

		/// <summary>
		/// Positive radians rotate counterclockwise about the origin.
		/// </summary>
		private static Vector2 Rotate(Vector2 v, double radians){
			double c = Math.Cos(radians);
			double s = Math.Sin(radians);
			// 2D rotation: [cos -sin; sin cos] * v
			return new Vector2(c * v.X - s * v.Y, s * v.X + c * v.Y);
		}

		private static bool NearlyEqual(double x, double y, double eps = 1e-6){
			// An absolute tolerance, so it does not scale with the size of the values.
			return Math.Abs(x - y) <= eps;
		}
	}
}
