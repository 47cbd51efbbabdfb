/*
 * Finds which of a set of drawing entities make up the outer boundary, and computes the points
 * where arcs and circles cross. ExternalContour turns each visible entity into sample points and
 * takes the bounding box of those points. It then keeps the entities whose recomputed sample
 * points lie exactly on an edge of that box. A closed shape among them is returned alone;
 * otherwise the whole set and one open touching entity go to Contour. The three intersection
 * methods share one two-circle construction: the center distance, an offset a along the center
 * line, and a half-chord h across it. Each reports missing points as Vector2.NaN and returns how
 * many are valid.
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
		/// Returns a list holding either one closed outline (circle, full ellipse, or closed
		/// polyline, lwpolyline or spline), or whatever Contour builds. Entities is enumerated
		/// several times here (Count, First, two loops, NotConnectedEntities, Contour), so it must
		/// yield the same items on each pass.
		/// </summary>
		public static List<EntityObject> ExternalContour(IEnumerable<EntityObject> Entities)
		{

			// Every arc and ellipse is sampled with this same division count in both passes. The
			// second pass compares recomputed points with the box extremes using ==, so the two
			// samplings must produce identical coordinates.
			int divCircle = 36;

			List<EntityObject> newEntities = new List<EntityObject>();

			// With exactly one entity, no box is built and visibility is not checked. A closed
			// shape is returned as is, and anything else yields an empty list.
			if (Entities.Count() == 1)
			{
				EntityObject singleEntitiy = Entities.First();

				switch (singleEntitiy.Type)
				{
					case EntityType.Circle:
						newEntities.Add(singleEntitiy);
						return newEntities;

					case EntityType.Ellipse:
						if (((Ellipse)singleEntitiy).IsFullEllipse)
						{
							newEntities.Add(singleEntitiy);
							return newEntities;
						}
						break;

					case EntityType.LightWeightPolyline:
						if (((LwPolyline)singleEntitiy).IsClosed)
						{
							newEntities.Add(singleEntitiy);
							return newEntities;
						}
						break;

					case EntityType.Polyline:
						if (((Polyline)singleEntitiy).IsClosed)
						{
							newEntities.Add(singleEntitiy);
							return newEntities;
						}
						break;

					case EntityType.Spline:
						if (((Spline)singleEntitiy).IsClosed)
						{
							newEntities.Add(singleEntitiy);
							return newEntities;
						}
						break;

					default:
						return newEntities;
				}

				// Reached by an open ellipse, polyline, lwpolyline or spline, which all break out
				// of the switch with nothing added.
				return newEntities;
			}

			// Sample points used only to find the bounding box; they are not returned.
			List<Vector2> Points = new List<Vector2>();

			Vector2 tempPoint = new Vector2();

			foreach (var entity in Entities)
			{
				// Invisible entities add no points, so they cannot widen the box.
				if (isEntityVisible(entity))
				{
					switch (entity.Type)
					{
						case EntityType.Line:

							Points.Add(((Line)entity).StartPoint.ToVector2());
							Points.Add(((Line)entity).EndPoint.ToVector2());

							break;
						case EntityType.Arc:
							// An arc adds only the vertexes of its 36-division polyline, so the
							// box is the box of these samples rather than of the exact curve.
							var pline1 = ((Arc)entity).ToPolyline(divCircle);

							var ArcVertexes = pline1.Vertexes;

							for (int i = 0; i < ArcVertexes.Count; i++)
							{
								Points.Add(ArcVertexes[i].ToVector2());
							}

							break;
						case EntityType.Circle:

							// The four axis-extreme points of a circle give its exact box: center
							// ± radius on X, then on Y.
							tempPoint = new Vector2(((Circle)entity).Center.X + ((Circle)entity).Radius, ((Circle)entity).Center.Y);
							Points.Add(tempPoint);

							tempPoint = new Vector2(((Circle)entity).Center.X - ((Circle)entity).Radius, ((Circle)entity).Center.Y);
							Points.Add(tempPoint);

							tempPoint = new Vector2(((Circle)entity).Center.X, ((Circle)entity).Center.Y - ((Circle)entity).Radius);
							Points.Add(tempPoint);

							tempPoint = new Vector2(((Circle)entity).Center.X, ((Circle)entity).Center.Y + ((Circle)entity).Radius);
							Points.Add(tempPoint);

							break;
						case EntityType.Ellipse:

							var pline3 = ((Ellipse)entity).ToPolyline(divCircle);

							var EllipseVertexes = pline3.Vertexes;

							for (int i = 0; i < EllipseVertexes.Count; i++)
							{
								tempPoint = EllipseVertexes[i].ToVector2();
								Points.Add(tempPoint);
							}

							break;
						case EntityType.LightWeightPolyline:
							var explodedEntities = new List<EntityObject>();

							// Only the Line and Arc pieces of the exploded polyline add points;
							// any other piece type is ignored by the inner switch.
							foreach (var item in ((LwPolyline)entity).Explode())
							{
								switch (item.Type)
								{
									case EntityType.Line:
										Points.Add(((Line)item).StartPoint.ToVector2());
										Points.Add(((Line)item).EndPoint.ToVector2());
										break;
									case EntityType.Arc:
										var pline = ((Arc)item).ToPolyline(divCircle);

										var Vertexes = pline.Vertexes;
										for (int i = 0; i < Vertexes.Count; i++)
										{
											tempPoint = Vertexes[i].ToVector2();
											Points.Add(tempPoint);
										}
										break;
								}
							}
							break;
						case EntityType.Polyline:
						case EntityType.Spline:

							var tempPolyline = new Polyline();

							if (entity.Type == EntityType.Polyline)
							{
								foreach (var item in ((Polyline)entity).Explode())
								{
									switch (item.Type)
									{
										case EntityType.Line:
											Points.Add(((Line)item).StartPoint.ToVector2());
											Points.Add(((Line)item).EndPoint.ToVector2());
											break;
										case EntityType.Arc:
											var pline = ((Arc)item).ToPolyline(divCircle);

											var Vertexes = pline.Vertexes;
											for (int i = 0; i < Vertexes.Count; i++)
											{
												tempPoint = Vertexes[i].ToVector2();
												Points.Add(tempPoint);
											}
											break;
									}
								}

								// Leaves the outer switch, so the spline sampling below runs only
								// for splines.
								break;
							}

							// Sets the spline segment count from its tolerances. For example,
							// CtrlPointTolerance 1 and FitTolerance 0.01 give 1 / 0.01 / 10 = 10.
							// Any ratio below 10 truncates to 0 in the int cast, and 100 is used
							// instead.
							int segments = (int)(((Spline)entity).CtrlPointTolerance / ((Spline)entity).FitTolerance / 10);

							if (segments == 0)
							{
								segments = 100;
							}

							var splineTempPpolyline = ((Spline)entity).ToPolyline(segments);

							foreach (var item in splineTempPpolyline.Vertexes)
							{

								tempPoint = item.Position.ToVector2();
								Points.Add(tempPoint);
							}

							break;


					}
				}

			}

			// Sentinels for the running extremes. If no point was collected, the box stays
			// inverted at ±1e20 and no == test below can match.
			double minX = 1e20;
			double minY = 1e20;
			double maxX = -1e20;
			double maxY = -1e20;

			foreach (var item in Points)
			{
				if (item.X < minX)
					minX = item.X;

				if (item.Y < minY)
					minY = item.Y;

				if (item.X > maxX)
					maxX = item.X;

				if (item.Y > maxY)
					maxY = item.Y;
			}

			// Set when certain entities are added below, so after the loop it holds the last of
			// them. It is passed to Contour and stays null if none is set.
			EntityObject externalLine = null;

			// Entities returned here are skipped in this pass, although they still added points to
			// the box in the first pass.
			var entitiesNotConnected = NotConnectedEntities(Entities);

			foreach (var entity in Entities)
			{
				if (isEntityVisible(entity) && !entitiesNotConnected.Contains(entity))
				{
					switch (entity.Type)
					{
						case EntityType.Line:

							// Exact equality works because minX and the others were read from
							// these same coordinates. The Contains guard on each test adds a line
							// once, and externalLine is updated only on that first add.
							if (((Line)entity).StartPoint.X == minX)
							{
								if (!newEntities.Contains(entity))
								{
									newEntities.Add(entity);
									externalLine = entity;
								}

							}
							if (((Line)entity).StartPoint.X == maxX)
							{
								if (!newEntities.Contains(entity))
								{
									newEntities.Add(entity);
									externalLine = entity;
								}
							}

							if (((Line)entity).StartPoint.Y == minY)
							{
								if (!newEntities.Contains(entity))
								{
									newEntities.Add(entity);
									externalLine = entity;
								}
							}

							if (((Line)entity).StartPoint.Y == maxY)
							{
								if (!newEntities.Contains(entity))
								{
									newEntities.Add(entity);
									externalLine = entity;
								}
							}

							if (((Line)entity).EndPoint.X == minX)
							{
								if (!newEntities.Contains(entity))
								{
									newEntities.Add(entity);
									externalLine = entity;
								}
							}
							if (((Line)entity).EndPoint.X == maxX)
							{
								if (!newEntities.Contains(entity))
								{
									newEntities.Add(entity);
									externalLine = entity;
								}
							}

							if (((Line)entity).EndPoint.Y == minY)
							{
								if (!newEntities.Contains(entity))
								{
									newEntities.Add(entity);
									externalLine = entity;
								}
							}

							if (((Line)entity).EndPoint.Y == maxY)
							{
								if (!newEntities.Contains(entity))
								{
									newEntities.Add(entity);
									externalLine = entity;
								}
							}

							break;
						case EntityType.Arc:


							// Same ToPolyline(divCircle) call as in the first pass, so the
							// vertexes match the ones that set the extremes.
							var pline1 = ((Arc)entity).ToPolyline(divCircle);
							var ArcVertexes = pline1.Vertexes;

							for (int i = 0; i < ArcVertexes.Count; i++)
							{
								tempPoint = ArcVertexes[i].ToVector2();

								if (tempPoint.X == minX || tempPoint.X == maxX || tempPoint.Y == minY || tempPoint.Y == maxY)
								{
									if (!newEntities.Contains(entity))
									{
										newEntities.Add(entity);
										externalLine = entity;
									}
								}
							}

							break;

						case EntityType.LightWeightPolyline:

							var explodedEntities = new List<EntityObject>();

							foreach (var item in ((LwPolyline)entity).Explode())
							{
								switch (item.Type)
								{
									case EntityType.Line:

										tempPoint = ((Line)item).StartPoint.ToVector2();


										if (tempPoint.X == minX || tempPoint.X == maxX || tempPoint.Y == minY || tempPoint.Y == maxY)
										{
											if (!newEntities.Contains(entity))
											{
												newEntities.Add(entity);
												// A closed lwpolyline is still added to newEntities
												// but never becomes externalLine.
												if (!((LwPolyline)entity).IsClosed)
													externalLine = entity;
											}
										}

										tempPoint = ((Line)item).EndPoint.ToVector2();

										if (tempPoint.X == minX || tempPoint.X == maxX || tempPoint.Y == minY || tempPoint.Y == maxY)
										{
											if (!newEntities.Contains(entity))
											{
												newEntities.Add(entity);
												if (!((LwPolyline)entity).IsClosed)
													externalLine = entity;
											}
										}
										break;
									case EntityType.Arc:
										var pline2 = ((Arc)item).ToPolyline(divCircle);
										var ArcVertexes2 = pline2.Vertexes;

										for (int i = 0; i < ArcVertexes2.Count; i++)
										{
											tempPoint = ArcVertexes2[i].ToVector2();

											if (tempPoint.X == minX || tempPoint.X == maxX || tempPoint.Y == minY || tempPoint.Y == maxY)
											{
												if (!newEntities.Contains(entity))
												{
													newEntities.Add(entity);
													if (!((LwPolyline)entity).IsClosed)
														externalLine = entity;
												}
											}
										}
										break;
								}
							}
							break;

						case EntityType.Circle:

							// A circle is checked only while nothing has matched yet, so the
							// result depends on entity order. For example, a circle listed after a
							// line that touches the box is skipped.
							if (newEntities.Count != 0)
								break;

							// Rebuilds the same four extreme points as the first pass, each
							// compared only with the box side it can reach.
							tempPoint = new Vector2(((Circle)entity).Center.X + ((Circle)entity).Radius, ((Circle)entity).Center.Y);
							if (tempPoint.X == maxX)
								if (!newEntities.Contains(entity))
								{
									newEntities.Add(entity);
								}


							tempPoint = new Vector2(((Circle)entity).Center.X - ((Circle)entity).Radius, ((Circle)entity).Center.Y);
							if (tempPoint.X == minX)
								if (!newEntities.Contains(entity))
								{
									newEntities.Add(entity);
								}

							tempPoint = new Vector2(((Circle)entity).Center.X, ((Circle)entity).Center.Y - ((Circle)entity).Radius);
							if (tempPoint.Y == minY)
								if (!newEntities.Contains(entity))
								{
									newEntities.Add(entity);
								}

							tempPoint = new Vector2(((Circle)entity).Center.X, ((Circle)entity).Center.Y + ((Circle)entity).Radius);
							if (tempPoint.Y == maxY)
								if (!newEntities.Contains(entity))
								{
									newEntities.Add(entity);
								}

							break;

						case EntityType.Polyline:
						case EntityType.Spline:

							var tempPolyline = new Polyline();

							bool IsClosed = false;

							if (entity.Type == EntityType.Polyline)
							{
								tempPolyline = (Polyline)entity;
								IsClosed = tempPolyline.IsClosed;

								foreach (var item in tempPolyline.Explode())
								{
									switch (item.Type)
									{
										case EntityType.Line:

											tempPoint = ((Line)item).StartPoint.ToVector2();

											if (tempPoint.X == minX || tempPoint.X == maxX || tempPoint.Y == minY || tempPoint.Y == maxY)
											{
												if (!newEntities.Contains(entity))
												{
													newEntities.Add(entity);
													if (!tempPolyline.IsClosed)
														externalLine = entity;
												}
											}

											tempPoint = ((Line)item).EndPoint.ToVector2();

											if (tempPoint.X == minX || tempPoint.X == maxX || tempPoint.Y == minY || tempPoint.Y == maxY)
											{
												if (!newEntities.Contains(entity))
												{
													newEntities.Add(entity);
													if (!tempPolyline.IsClosed)
														externalLine = entity;
												}
											}
											break;
										case EntityType.Arc:
											var pline2 = ((Arc)item).ToPolyline(divCircle);
											var ArcVertexes2 = pline2.Vertexes;

											for (int i = 0; i < ArcVertexes2.Count; i++)
											{
												tempPoint = ArcVertexes2[i].ToVector2();

												if (tempPoint.X == minX || tempPoint.X == maxX || tempPoint.Y == minY || tempPoint.Y == maxY)
												{
													if (!newEntities.Contains(entity))
													{
														newEntities.Add(entity);
														if (!((Polyline)entity).IsClosed)
															externalLine = entity;
													}
												}
											}
											break;
									}
								}

							}
							else
							{
								// Same segment formula as the first pass, so these vertexes equal
								// the sampled ones.
								int segments = (int)(((Spline)entity).CtrlPointTolerance / ((Spline)entity).FitTolerance / 10);

								if (segments == 0)
								{
									segments = 100;
								}

								tempPolyline = ((Spline)entity).ToPolyline(segments);
								IsClosed = ((Spline)entity).IsClosed;

								foreach (var item in tempPolyline.Vertexes)
								{

									tempPoint = item.Position.ToVector2();

									if (tempPoint.X == minX || tempPoint.X == maxX || tempPoint.Y == minY || tempPoint.Y == maxY)
									{
										if (!newEntities.Contains(entity))
										{
											newEntities.Add(entity);
											if (!((Spline)entity).IsClosed)
												externalLine = entity;
										}
									}
								}
							}

							// Guards the first and last vertex lookups below against an empty
							// vertex list.
							if (tempPolyline.Vertexes.Count == 0)
								break;

							// The first and last vertexes are tested on their own here. Contains
							// keeps an entity that already matched from being added twice.
							tempPoint = tempPolyline.Vertexes[0].Position.ToVector2();
							if (tempPoint.X == minX || tempPoint.X == maxX || tempPoint.Y == minY || tempPoint.Y == maxY)
							{
								if (!newEntities.Contains(entity))
								{
									newEntities.Add(entity);
									if (IsClosed)
										externalLine = entity;
								}
							}

							tempPoint = tempPolyline.Vertexes[tempPolyline.Vertexes.Count - 1].Position.ToVector2();
							if (tempPoint.X == minX || tempPoint.X == maxX || tempPoint.Y == minY || tempPoint.Y == maxY)
							{
								if (!newEntities.Contains(entity))
								{
									newEntities.Add(entity);
									if (IsClosed)
										externalLine = entity;
								}
							}

							break;

						case EntityType.Ellipse:

							// An ellipse is sampled as in the first pass. A full ellipse is added
							// to newEntities but does not set externalLine.
							var pline3 = ((Ellipse)entity).ToPolyline(divCircle);
							var EllipseVertexes = pline3.Vertexes;

							for (int i = 0; i < EllipseVertexes.Count; i++)
							{

								tempPoint = EllipseVertexes[i].ToVector2();

								if (tempPoint.X == minX || tempPoint.X == maxX || tempPoint.Y == minY || tempPoint.Y == maxY)
								{
									if (!newEntities.Contains(entity))
									{
										newEntities.Add(entity);
										if (!((Ellipse)entity).IsFullEllipse)
											externalLine = entity;
									}
								}
							}



							break;

					}
				}
			}

			// One matching closed shape is returned alone. A single open match breaks out and
			// falls through to Contour.
			if (newEntities.Count == 1)
			{
				var tempEntities = new List<EntityObject>();

				var entity = newEntities[0];

				switch (entity.Type)
				{
					case EntityType.LightWeightPolyline:
						if (((LwPolyline)entity).IsClosed)
						{
							tempEntities.Add(entity);
							return tempEntities;
						}
						break;
					case EntityType.Circle:
						tempEntities.Add(entity);
						return tempEntities;

					case EntityType.Polyline:
						if (((Polyline)entity).IsClosed)
						{
							tempEntities.Add(entity);
							return tempEntities;
						}
						break;

					case EntityType.Spline:
						if (((Spline)entity).IsClosed)
						{
							tempEntities.Add(entity);
							return tempEntities;
						}
						break;

					case EntityType.Ellipse:
						if (((Ellipse)entity).IsFullEllipse)
						{
							tempEntities.Add(entity);
							return tempEntities;
						}
						break;
				}
			}
			else
			{
				// With zero or several matches, the first closed shape in newEntities order wins.
				// If there is none, control reaches Contour, with externalLine possibly null.
				var tempEntities = new List<EntityObject>();
				foreach (var entity in newEntities)
				{
					switch (entity.Type)
					{
						case EntityType.LightWeightPolyline:
							if (((LwPolyline)entity).IsClosed)
							{
								tempEntities.Add(entity);
								return tempEntities;
							}
							break;
						case EntityType.Circle:
							tempEntities.Add(entity);
							return tempEntities;

						case EntityType.Polyline:
							if (((Polyline)entity).IsClosed)
							{
								tempEntities.Add(entity);
								return tempEntities;
							}
							break;

						case EntityType.Spline:
							if (((Spline)entity).IsClosed)
							{
								tempEntities.Add(entity);
								return tempEntities;
							}
							break;

						case EntityType.Ellipse:
							if (((Ellipse)entity).IsFullEllipse)
							{
								tempEntities.Add(entity);
								return tempEntities;

							}
							break;
					}
				}
			}

			// Contour receives the full input set, not only the entities that touched the box.
			var finalEntities = Contour(Entities, externalLine);

			return finalEntities;
		}

		/// <summary>
		/// Intersects the circles carrying the two arcs, then keeps only points inside both angle
		/// ranges. Returns 0, 1 or 2, and a single survivor is always in Intersection1. For
		/// example, centers (0,0) and (6,0) with radii 5 give dist 6, a = (25 − 25 + 36) / 12 = 3
		/// and h = √(25 − 9) = 4, so P2 = (3,0), Intersection1 = (3,−4) and Intersection2 = (3,4).
		/// </summary>
		public static int FindArcArcIntersections(Arc Arc0, Arc Arc1, out Vector2 Intersection1, out Vector2 Intersection2)
		{
			// Find the distance between the centers.
			double dx = Arc0.Center.X - Arc1.Center.X;
			double dy = Arc0.Center.Y - Arc1.Center.Y;
			// The order of the tests below keeps dist above zero in the final branch. A zero
			// distance with unequal radii fails the containment test, and with equal radii it hits
			// the coincide test, so a never divides by zero.
			double dist = Math.Sqrt(dx * dx + dy * dy);

			// See how many solutions there are.
			if (dist > Arc0.Radius + Arc1.Radius)
			{
				// No solutions, the circles are too far apart.
				Intersection1 = Vector2.NaN;
				Intersection2 = Vector2.NaN;
				return 0;
			}
			else if (dist < Math.Abs(Arc0.Radius - Arc1.Radius))
			{
				// No solutions, one circle contains the other.
				Intersection1 = Vector2.NaN;
				Intersection2 = Vector2.NaN;
				return 0;
			}
			else if ((dist == 0) && (Arc0.Radius == Arc1.Radius))
			{
				// No solutions, the circles coincide.
				Intersection1 = Vector2.NaN;
				Intersection2 = Vector2.NaN;
				return 0;
			}
			else
			{
				// Find a and h.
				double a = (Arc0.Radius * Arc0.Radius -
							Arc1.Radius * Arc1.Radius + dist * dist) / (2 * dist);
				
				// Only this radius is rounded, to LUprec decimals, before h is taken. For example,
				// with LUprec 4, 2.00000001 becomes 2.0. If |a| then exceeds it, h is taken as 0,
				// giving a single touching point.
				double arc0Radius = Math.Round(Arc0.Radius, (int)LorveLiaControl.myDXF.DXF.DrawingVariables.LUprec);

				// a is the distance from Arc0's center to the chord midpoint along the center
				// line, and h is half the chord. Math.Max clamps a slightly negative difference to
				// 0, so Math.Sqrt never returns NaN for near-tangent circles.
				double h = Math.Sqrt(Math.Max(0, arc0Radius * arc0Radius - a * a));

				// Find P2.
				double cx2 = Arc0.Center.X + a * (Arc1.Center.X - Arc0.Center.X) / dist;
				// (cx2, cy2) is P2, the point at distance a from Arc0's center toward Arc1's
				// center.
				double cy2 = Arc0.Center.Y + a * (Arc1.Center.Y - Arc0.Center.Y) / dist;

				// Get the points P3.
				Intersection1 = new Vector2(
					(cx2 + h * (Arc1.Center.Y - Arc0.Center.Y) / dist),
					(cy2 - h * (Arc1.Center.X - Arc0.Center.X) / dist));
				// The two points sit at P2 ± h times the unit perpendicular to the center line,
				// built from (dy, −dx) / dist. With h = 0 they coincide.
				Intersection2 = new Vector2(
					(cx2 - h * (Arc1.Center.Y - Arc0.Center.Y) / dist),
					(cy2 + h * (Arc1.Center.X - Arc0.Center.X) / dist));

				// Equal points mean the circles touch at one point. Only the first copy is kept,
				// and it still goes through the arc-range checks below.
				if (Intersection1 == Intersection2)
				{
					Intersection2 = Vector2.NaN;
				}

				// Each point must lie on both arcs, so it is tested against Arc0's range and then
				// Arc1's. A PointOnArc2D result not within 0.01 of zero rejects the point.
				if (!MathHelper.IsZero(MathHelper.PointOnArc2D(Intersection1.ToVector3(), Arc0.Center, Arc0.Radius, Arc0.StartAngle, Arc0.EndAngle), 0.01))
					Intersection1 = Vector2.NaN;

				if (!MathHelper.IsZero(MathHelper.PointOnArc2D(Intersection2.ToVector3(), Arc0.Center, Arc0.Radius, Arc0.StartAngle, Arc0.EndAngle), 0.01))
					Intersection2 = Vector2.NaN;

				if (!MathHelper.IsZero(MathHelper.PointOnArc2D(Intersection1.ToVector3(), Arc1.Center, Arc1.Radius, Arc1.StartAngle, Arc1.EndAngle), 0.01))
					Intersection1 = Vector2.NaN;

				if (!MathHelper.IsZero(MathHelper.PointOnArc2D(Intersection2.ToVector3(), Arc1.Center, Arc1.Radius, Arc1.StartAngle, Arc1.EndAngle), 0.01))
					Intersection2 = Vector2.NaN;


				// NaN is the "no point" marker, so testing X alone is enough to tell which points
				// survived.
				if (double.IsNaN(Intersection1.X) && double.IsNaN(Intersection2.X))
				{
					return 0;
				}
				else if (!double.IsNaN(Intersection1.X) && !double.IsNaN(Intersection2.X))
				{
					return 2;
				}
				else if (!double.IsNaN(Intersection1.X) && double.IsNaN(Intersection2.X))
				{
					return 1;
				}
				else if (double.IsNaN(Intersection1.X) && !double.IsNaN(Intersection2.X))
				{
					// Moves the only surviving point into the first slot, so a return of 1 always
					// means Intersection1.
					Intersection1 = Intersection2;
					Intersection2 = Vector2.NaN;
					return 1;
				}


				return 0;
			}
		}

		/// <summary>
		/// Intersects an arc with a full circle. Unlike the arc-arc method, it has no
		/// center-distance tests before the formula. Only the arc's angle range is checked, since
		/// every point of the circle belongs to it.
		/// </summary>
		public static int FindArcCircleIntersections(Arc arc, Circle circle, out Vector2 intersection1, out Vector2 intersection2)
		{
			// Find the distance between the centers.
			double dx = arc.Center.X - circle.Center.X;
			double dy = arc.Center.Y - circle.Center.Y;
			double dist = Math.Sqrt(dx * dx + dy * dy);

			// Find a and h.
			double a = (arc.Radius * arc.Radius -
						circle.Radius * circle.Radius + dist * dist) / (2 * dist);

			// Both a and the arc radius are rounded to LUprec decimals before h is taken. For
			// example, with LUprec 4, a = 2.99996 and radius 3.00001 both become 3.0, so h is
			// exactly 0 and the two points coincide.
			a = Math.Round(a, (int)LorveLiaControl.myDXF.DXF.DrawingVariables.LUprec);
			double arcRad = Math.Round(arc.Radius, (int)LorveLiaControl.myDXF.DXF.DrawingVariables.LUprec);

			double h = Math.Sqrt(arcRad * arcRad - a * a);

			// Find P2.
			double cx2 = arc.Center.X + a * (circle.Center.X - arc.Center.X) / dist;
			double cy2 = arc.Center.Y + a * (circle.Center.Y - arc.Center.Y) / dist;

			// Get the points P3.
			intersection1 = new Vector2(
				(cx2 + h * (circle.Center.Y - arc.Center.Y) / dist),
				(cy2 - h * (circle.Center.X - arc.Center.X) / dist));
			intersection2 = new Vector2(
				(cx2 - h * (circle.Center.Y - arc.Center.Y) / dist),
				(cy2 + h * (circle.Center.X - arc.Center.X) / dist));

			// Coincident points return 1 at once, before the arc's angle range is checked.
			if (intersection1 == intersection2)
			{
				return 1;
			}

			// A PointOnArc2D result more than 0.01 from zero marks that point as off the arc.
			if (!MathHelper.IsZero(MathHelper.PointOnArc2D(intersection1.ToVector3(), arc.Center, arc.Radius, arc.StartAngle, arc.EndAngle), 0.01))
				intersection1 = Vector2.NaN;

			if (!MathHelper.IsZero(MathHelper.PointOnArc2D(intersection2.ToVector3(), arc.Center, arc.Radius, arc.StartAngle, arc.EndAngle), 0.01))
				intersection2 = Vector2.NaN;


			// Both points rejected gives 0, and both kept gives 2. Any other case falls to the
			// final return of 1, after a lone survivor in the second slot is moved to the first.
			if (double.IsNaN(intersection1.X) && double.IsNaN(intersection2.X))
			{
				return 0;
			}
			else if (!double.IsNaN(intersection1.X) && !double.IsNaN(intersection2.X))
			{
				return 2;
			}
			else if (double.IsNaN(intersection1.X) && !double.IsNaN(intersection2.X))
			{
				intersection1 = intersection2;
				intersection2 = Vector2.NaN;
			}

			return 1;

		}

		/// <summary>
		/// Full-circle version with no rounding and no range checks. It returns 0 for separate,
		/// nested or coincident circles and 2 otherwise.
		/// </summary>
		public static int FindCircleCircleIntersections(Circle circle0, Circle circle1, out Vector2 intersection1, out Vector2 intersection2)
		{
			// Find the distance between the centers.
			double dx = circle0.Center.X - circle1.Center.X;
			double dy = circle0.Center.Y - circle1.Center.Y;
			double dist = Math.Sqrt(dx * dx + dy * dy);

			// See how many solutions there are.
			if (dist > circle0.Radius + circle1.Radius)
			{
				// No solutions, the circles are too far apart.
				intersection1 = Vector2.NaN;
				intersection2 = Vector2.NaN;
				return 0;
			}
			else if (dist < Math.Abs(circle0.Radius - circle1.Radius))
			{
				// No solutions, one circle contains the other.
				intersection1 = Vector2.NaN;
				intersection2 = Vector2.NaN;
				return 0;
			}
			else if ((dist == 0) && (circle0.Radius == circle1.Radius))
			{
				// No solutions, the circles coincide.
				intersection1 = Vector2.NaN;
				intersection2 = Vector2.NaN;
				return 0;
			}
			else
			{
				// Find a and h.
				double a = (circle0.Radius * circle0.Radius -
							circle1.Radius * circle1.Radius + dist * dist) / (2 * dist);
				// Same a and h as in the arc-arc method, but with no clamp and the radius used
				// unrounded.
				double h = Math.Sqrt(circle0.Radius * circle0.Radius - a * a);

				// Find P2.
				double cx2 = circle0.Center.X + a * (circle1.Center.X - circle0.Center.X) / dist;
				double cy2 = circle0.Center.Y + a * (circle1.Center.Y - circle0.Center.Y) / dist;

				// Get the points P3.
				intersection1 = new Vector2(
					(cx2 + h * (circle1.Center.Y - circle0.Center.Y) / dist),
					(cy2 - h * (circle1.Center.X - circle0.Center.X) / dist));
				intersection2 = new Vector2(
					(cx2 - h * (circle1.Center.Y - circle0.Center.Y) / dist),
					(cy2 + h * (circle1.Center.X - circle0.Center.X) / dist));

				// Tangent circles also return 2. There h is 0, so both out points are the same
				// point.
				return 2;
			}
		}




	}
}
