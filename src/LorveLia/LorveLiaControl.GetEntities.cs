/*
 * Collects the entities of the active layout that lie completely inside a selection rectangle
 * spanned by two points. Each visible entity on a visible, unfrozen, unlocked layer is turned into
 * a set of sample points that depends on its type: vertices, corners, extents, reference points or
 * a polyline approximation of a curve. The entity is kept only when every sample passes
 * MathHelper.PointInRectangle against StartPoint and EndPoint; types the switch does not list are
 * never returned. The document's Modified flag is saved on entry and written back before
 * returning.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Net;
using LorveLia.Entities;
using LorveLia.Tables;
using LorveLia.Objects;
using System.Security.Cryptography;
namespace LorveLia
{
	public partial class LorveLiaControl : UserControl
	{
        #region public methods
		/// <summary>
		/// Get entities inside rectangle
		/// </summary>
		public List<EntityObject> GetEntities(Vector2 StartPoint, Vector2 EndPoint)
		{
			// Matches are appended in layout reference order, so the result follows the drawing's
			// own entity order; an empty list is returned when there is no document or nothing
			// qualifies.
			List<EntityObject> mylist = new List<EntityObject>();			
			// Remembered so the flag can be put back at the end, whatever the calls below do to
			// it.
			var Modified = m_DXFdoc != null && m_DXFdoc.Modified;
			if (m_DXFdoc != null)
			{
				foreach (Layout item in m_DXFdoc.Layouts)
				{
					// Only the layout whose name equals ActiveLayout is searched; entities in
					// other layouts are ignored even if they lie inside the rectangle.
					if (item.Name == m_DXFdoc.ActiveLayout)
					{
						// Every reference in the layout is cast to EntityObject.
						foreach (EntityObject entity in m_DXFdoc.Layouts.GetReferences(item).Cast<EntityObject>())
						{
							// Hidden entities, and entities on frozen, hidden or locked layers,
							// are skipped before any geometry is tested.
							if (entity.IsVisible && !entity.Layer.IsFrozen && entity.Layer.IsVisible && !entity.Layer.IsLocked)
							{
								// Inside this switch, continue moves on to the next entity without
								// adding the current one, while break leaves the switch after an
								// Add or after a case that adds nothing.
								switch (entity.Type)
								{
									case EntityType.Arc:
										// The arc is tested through a polyline approximation made
										// with precision 4, so containment is judged only at those
										// sampled vertices, not along the true curve.
										var plinles = ((Arc)entity).ToPolyline(4).Vertexes;
										bool add = true;
										for (int i = 0; i < plinles.Count; i++)
										{
											if (!MathHelper.PointInRectangle(plinles[i].Position, StartPoint, EndPoint))
											{
												add = false;
												break;
											}

										}
										if (!add)
											continue;

										mylist.Add(entity);
										break;
									case EntityType.AttributeDefinition:
										// Attribute definitions, like inserts, regions and 3D
										// solids further down, are tested by the X and Y of their
										// minimum and maximum extension corners only.
										if (!MathHelper.PointInRectangle(((AttributeDefinition)entity).MinExtension.ToVector2(), StartPoint, EndPoint))
											continue;
										if (!MathHelper.PointInRectangle(((AttributeDefinition)entity).MaxExtension.ToVector2(), StartPoint, EndPoint))
											continue;
										mylist.Add(entity);
										break;
									case EntityType.Circle:
										// Circles use the same sampled polyline test as arcs, with
										// the same precision of 4.
										var plinlec = ((Circle)entity).ToPolyline(4).Vertexes;
										add = true;
										for (int i = 0; i < plinlec.Count; i++)
										{
											if (!MathHelper.PointInRectangle(plinlec[i].Position, StartPoint, EndPoint))
											{
												add = false;
												break;
											}

										}
										if (!add)
											continue;

										mylist.Add(entity);
										break;
									case EntityType.AcadTable:
										// A table is accepted on its insertion position alone; its
										// cell area is not checked.
										if (!MathHelper.PointInRectangle(((AcadTable)entity).Position.ToVector2(), StartPoint, EndPoint))
											continue;
										mylist.Add(entity);
										break;
									case EntityType.Dimension:
										var dim = (Dimension)entity;
										// Each dimension kind fills in the pair of points that
										// stands for it; the second pair stays NaN except for
										// two-line angular dimensions.
										var StartPointDim = Vector2.NaN;
										var EndPointDim = Vector2.NaN;
										var StartPointDim1 = Vector2.NaN;
										var EndPointDim1 = Vector2.NaN;
										switch (dim.DimensionType)
										{
											case DimensionType.Linear:
												StartPointDim = ((LinearDimension)entity).FirstReferencePoint;
												EndPointDim = ((LinearDimension)entity).SecondReferencePoint;
												break;

											case DimensionType.Aligned:
												StartPointDim = ((AlignedDimension)entity).FirstReferencePoint;
												EndPointDim = ((AlignedDimension)entity).SecondReferencePoint;
												break;
											case DimensionType.Diameter:
												StartPointDim = ((DiametricDimension)entity).DefinitionPoint.ToVector2();
												EndPointDim = ((DiametricDimension)entity).ReferencePoint;
												break;
											case DimensionType.Angular3Point:
												StartPointDim = ((Angular3PointDimension)entity).StartPoint;
												EndPointDim = ((Angular3PointDimension)entity).EndPoint;
												break;											
											case DimensionType.Angular:
												// A two-line angular dimension fills both pairs, one
												// per defining line, so either line lying inside can
												// select it.
												StartPointDim = ((Angular2LineDimension)entity).StartFirstLine;
												EndPointDim = ((Angular2LineDimension)entity).EndFirstLine;
												StartPointDim1 = ((Angular2LineDimension)entity).StartSecondLine;
												EndPointDim1 = ((Angular2LineDimension)entity).EndSecondLine;
												break;
											case DimensionType.Radius:												
												StartPointDim = ((RadialDimension)entity).CenterPoint;
												EndPointDim = ((RadialDimension)entity).ReferencePoint;
												break;
										}
										// The dimension is added when both points of the first
										// pair lie inside, or else when both points of the second
										// pair do.
										if (StartPointDim.X != double.NaN && MathHelper.PointInRectangle(StartPointDim, StartPoint, EndPoint) && MathHelper.PointInRectangle(EndPointDim, StartPoint, EndPoint))
											mylist.Add(entity);
										else if (StartPointDim1.X != double.NaN && MathHelper.PointInRectangle(StartPointDim1, StartPoint, EndPoint) && MathHelper.PointInRectangle(EndPointDim1, StartPoint, EndPoint))
											mylist.Add(entity);
										else if (dim.DimensionType == DimensionType.Ordinate)
										{
											// For an ordinate dimension, this branch looks at the
											// Line entities of the dimension's block and adds the
											// dimension as soon as one such line has both
											// endpoints inside, then stops scanning that block.
											foreach (var item2 in m_DXFdoc.Blocks[dim.Block.Name].Entities)
											{
												if (item2.Type == EntityType.Line)
													if (MathHelper.PointInRectangle(((Line)item2).StartPoint.ToVector2(), StartPoint, EndPoint))
														if (MathHelper.PointInRectangle(((Line)item2).EndPoint.ToVector2(), StartPoint, EndPoint))
														{
															mylist.Add(entity);
															break;
														}
											}
										}
										break;
									case EntityType.Ellipse:
										// Ellipses are sampled more finely than arcs and circles,
										// with precision 10, before the all-vertices test.
										List<LwPolylineVertex> plinble = ((Ellipse)entity).ToPolyline(10).Vertexes;
										add = true;
										for (int i = 0; i < plinble.Count; i++)
										{
											if (!MathHelper.PointInRectangle(plinble[i].Position, StartPoint, EndPoint))
											{
												add = false;
												break;
											}

										}
										if(!add)
											continue;
										
										mylist.Add(entity);
										break;
									case EntityType.Face3D:
										// Face3D, Solid and Trace are accepted only when all four
										// vertices lie inside, with Z dropped.
										if (!MathHelper.PointInRectangle(((Face3D)entity).FirstVertex.ToVector2(), StartPoint, EndPoint))
											continue;
										if (!MathHelper.PointInRectangle(((Face3D)entity).SecondVertex.ToVector2(), StartPoint, EndPoint))
											continue;
										if (!MathHelper.PointInRectangle(((Face3D)entity).ThirdVertex.ToVector2(), StartPoint, EndPoint))
											continue;
										if (!MathHelper.PointInRectangle(((Face3D)entity).FourthVertex.ToVector2(), StartPoint, EndPoint))
											continue;
										mylist.Add(entity);
										break;
									case EntityType.Hatch:										
										// OK starts true and is cleared by any edge sample
										// outside, so a hatch whose boundary paths contain no
										// edges is accepted.
										bool OK = true;
										foreach (HatchBoundaryPath edge1 in ((Hatch)entity).BoundaryPaths)
										{
											if (edge1.Edges.Count > 0)
											{
												foreach (HatchBoundaryPath.Edge edge in edge1.Edges)
												{
													switch(edge.Type)
													{												
														case HatchBoundaryPath.EdgeType.Polyline:
															// A polyline edge is converted to an LwPolyline and
															// each of its vertices is checked.
															for (int i = 0; i < ((LwPolyline)edge.ConvertTo()).Vertexes.Count; i++)
															{
																if (!MathHelper.PointInRectangle(((LwPolyline)edge.ConvertTo()).Vertexes[i].Position, StartPoint, EndPoint))
																{
																	OK = false;
																	break;
																}
															}
															break;
														case HatchBoundaryPath.EdgeType.Line:
															// A line edge fails if either endpoint lies outside.
															if (!MathHelper.PointInRectangle(((Line)edge.ConvertTo()).StartPoint.ToVector2(), StartPoint, EndPoint))
															{
																OK = false;
															}
															if (!MathHelper.PointInRectangle(((Line)edge.ConvertTo()).EndPoint.ToVector2(), StartPoint, EndPoint))
															{
																OK = false;
															}
															break;
														case HatchBoundaryPath.EdgeType.Arc:
															// Arc and ellipse edges are sampled with precision
															// 10; spline edges below use 100 and return 3D
															// positions that are flattened to X and Y.
															var plina = ((Arc)edge.ConvertTo()).ToPolyline(10).Vertexes;
															for (int i = 0; i < plina.Count; i++)
															{
																if (!MathHelper.PointInRectangle(plina[i].Position, StartPoint, EndPoint))
																{
																	OK = false;
																	break;
																}
																
															}
															break;
														case HatchBoundaryPath.EdgeType.Ellipse:
															var plinh = ((Ellipse)edge.ConvertTo()).ToPolyline(10).Vertexes;
															for (int i = 0; i < plinh.Count; i++)
															{
																if (!MathHelper.PointInRectangle(plinh[i].Position, StartPoint, EndPoint))
																{
																	OK = false;
																	break;
																}
															}
															break;
														case HatchBoundaryPath.EdgeType.Spline:
															var plinc = ((Spline)edge.ConvertTo()).ToPolyline(100).Vertexes;
															for (int i = 0; i < plinc.Count; i++)
															{
																if (!MathHelper.PointInRectangle(plinc[i].Position.ToVector2(), StartPoint, EndPoint))
																{
																	OK = false;
																	break;
																}
															}
															break;												
													}
												}
											}
										}
										// The hatch is added only if every sampled edge point of
										// every boundary path stayed inside.
										if(!OK)
											continue;

										mylist.Add(entity);
										break;
									case EntityType.Image:
										var img = (Entities.Image)entity;
										// The four image corners are built from Position, Width
										// and Height as if unrotated: p1 is the position, p2 the
										// far corner, p3 the top-left and p4 the bottom-right.
										var p1 = img.Position;
										var p2 = new Vector3(img.Position.X + img.Width, img.Position.Y + img.Height, 0);
										var p3 = new Vector3(img.Position.X, img.Position.Y  + img.Height, 0);
										var p4 = new Vector3(img.Position.X + img.Width, img.Position.Y, 0);
										// When rotated, each corner is shifted to the origin,
										// rotated about Z by Rotation degrees converted to
										// radians, and shifted back, so the image turns about its
										// position. For Position (10,0), Width 4, Height 2 and
										// Rotation 90, p2 (14,2) becomes (4,2), rotates
										// counter-clockwise to (-2,4), then moves back to (8,4).
										// Skipping the shift for a zero position gives the same
										// result.
										if (img.Rotation != 0)
										{
											if (img.Position != Vector3.Zero)
												p1 = p1 - img.Position;
											p1 = Matrix.RotationZ(img.Rotation * (System.Math.PI / 180)) * p1;
											if (img.Position != Vector3.Zero)
												p1 = p1 + img.Position;
											if (img.Position != Vector3.Zero)
												p2 = p2 - img.Position;
											p2 = Matrix.RotationZ(img.Rotation * (System.Math.PI / 180)) * p2;
											if (img.Position != Vector3.Zero)
												p2 = p2 + img.Position;
											if (img.Position != Vector3.Zero)
												p3 = p3 - img.Position;
											p3 = Matrix.RotationZ(img.Rotation * (System.Math.PI / 180)) * p3;
											if (img.Position != Vector3.Zero)
												p3 = p3 + img.Position;
											if (img.Position != Vector3.Zero)
												p4 = p4 - img.Position;
											p4 = Matrix.RotationZ(img.Rotation * (System.Math.PI / 180)) * p4;
											if (img.Position != Vector3.Zero)
												p4 = p4 + img.Position;
										}
										if (!MathHelper.PointInRectangle(p1.ToVector2(), StartPoint, EndPoint))
											continue;
										if (!MathHelper.PointInRectangle(p2.ToVector2(), StartPoint, EndPoint))
											continue;
										if (!MathHelper.PointInRectangle(p3.ToVector2(), StartPoint, EndPoint))
											continue;
										if (!MathHelper.PointInRectangle(p4.ToVector2(), StartPoint, EndPoint))
											continue;
										mylist.Add(entity);
										break;
									case EntityType.Ole2Frame:
										var ole = (Ole2Frame)entity;
										// The frame is treated as an axis-aligned box: StartPoint
										// and EndPoint are opposite corners, and the other two
										// corners mix their X and Y values.
										var p12 = new Vector3(ole.StartPoint.X, ole.EndPoint.Y, 0);
										var p22 = new Vector3(ole.EndPoint.X, ole.StartPoint.Y, 0);
										var p32 = ole.StartPoint;
										var p42 = ole.EndPoint;
										if (!MathHelper.PointInRectangle(p12.ToVector2(), StartPoint, EndPoint))
											continue;
										if (!MathHelper.PointInRectangle(p22.ToVector2(), StartPoint, EndPoint))
											continue;
										if (!MathHelper.PointInRectangle(p32.ToVector2(), StartPoint, EndPoint))
											continue;
										if (!MathHelper.PointInRectangle(p42.ToVector2(), StartPoint, EndPoint))
											continue;
										mylist.Add(entity);
										break;
									case EntityType.Insert:
										// An insert is judged by its minimum and maximum
										// extensions, not by the entities inside its block.
										if (!MathHelper.PointInRectangle(((Insert)entity).MinExtension.ToVector2(), StartPoint, EndPoint))
											continue;
										if (!MathHelper.PointInRectangle(((Insert)entity).MaxExtension.ToVector2(), StartPoint, EndPoint))
											continue;
										mylist.Add(entity);
										break;
									case EntityType.Leader:
										add = true;										
										// Every leader vertex must lie inside.
										for (int i = 0; i < ((Leader)entity).Vertexes.Count; i++)
										{
											if (!MathHelper.PointInRectangle(((Leader)entity).Vertexes[i], StartPoint, EndPoint))
											{
												add = false;
												break;
											}
										}
										if (((Leader)entity).HasHookline)
										{
											// With a hook line, an extra point is placed along X
											// from the hook at a distance of (ArrowSize +
											// ExtLineExtend) times TextHeight from the style. It
											// is then passed through _PointTransform with the
											// leader's normal and must also lie inside.
											Vector3 pnt = ((Leader)entity).Hook.ToVector3() + new Vector3((((Leader)entity).Style.ArrowSize + ((Leader)entity).Style.ExtLineExtend) * ((Leader)entity).Style.TextHeight, 0.0, 0.0);
											pnt = _PointTransform(pnt, ((Leader)entity).Normal);
											if (!MathHelper.PointInRectangle(pnt.ToVector2(), StartPoint, EndPoint))
											{
												add = false;
												// This continue leaves the switch and moves to the
												// next entity, so the leader is not added.
												continue;
											}
										}
										if (!add)
											continue;
										mylist.Add(entity);
										break;
									case EntityType.LightWeightPolyline:
										bool add2 = true;
										// A lightweight polyline is accepted only if all its
										// vertex positions are inside; its arc bulges are not
										// sampled.
										for (int i = 0; i < ((LwPolyline)entity).Vertexes.Count; i++)
										{
											if (!MathHelper.PointInRectangle(((LwPolyline)entity).Vertexes[i].Position, StartPoint, EndPoint))
											{
												add2 = false;
												break;
											}

										}
										if (!add2)
											continue;

										mylist.Add(entity);
										break;
									case EntityType.Line:
										if (!MathHelper.PointInRectangle(((Line)entity).StartPoint.ToVector2(), StartPoint, EndPoint))
											continue;
										if (!MathHelper.PointInRectangle(((Line)entity).EndPoint.ToVector2(), StartPoint, EndPoint))
											continue;
										mylist.Add(entity);
										break;
									case EntityType.Mesh:
										var old = (Mesh)entity;
										add2 = true;
										// Each face holds indexes into Vertexes, and only the X
										// and Y of each referenced vertex are tested.
										for (int i = 0; i < old.Faces.Count; i++)
										{
											int[] faces = new int[old.Faces[i].Length];
											for (int j = 0; j < faces.Length; j++)
											{
												faces[j] = old.Faces[i][j];
												int ve = old.Faces[i][j];
												if (!MathHelper.PointInRectangle(new Vector2(old.Vertexes[ve].X, old.Vertexes[ve].Y), StartPoint, EndPoint))
												{
													add2 = false;
													break;
												}

											}
										}
										if (!add2)
											continue;
										mylist.Add(entity);
										break;
									case EntityType.MLine:										
										bool add1;										
										// explodeMlineInGetEntities chooses between testing the
										// MLine as one entity and returning pieces of it.
										if (!explodeMlineInGetEntities)
										{
											add1 = true;
											for (int i = 0; i < ((MLine)entity).Vertexes.Count; i++)
											{
												// Unexploded, the MLine is accepted when every
												// vertex location lies inside.
												if (!MathHelper.PointInRectangle(((MLine)entity).Vertexes[i].Location, StartPoint, EndPoint))
												{
													add1 = false;
													break;
												}

											}
											if (!add1)
												continue;
											mylist.Add(entity);
										}
										else
										{
											// Exploded, the MLine's pieces are converted to
											// lightweight polylines. Each polyline that lies fully
											// inside is added on its own, so the result can hold
											// polylines built here rather than the MLine taken
											// from the layout.
											var plinsd = ((MLine)entity).Explode();
											foreach (var l in myDXF.EntitiesToLwPolylines(plinsd, 36))
											{
												add1 = true;
												for (int i = 0; i < l.Vertexes.Count; i++)
												{
													if (!MathHelper.PointInRectangle(l.Vertexes[i].Position, StartPoint, EndPoint))
													{
														add1 = false;
														break;
													}
												}
												if (add1)
													mylist.Add(l);
											}
										}
											break;
									case EntityType.MText:										
										// Text and MText extensions are already two-dimensional,
										// so they are passed without conversion.
										if (!MathHelper.PointInRectangle(((MText)entity).MinExtension, StartPoint, EndPoint))
											continue;										
										if (!MathHelper.PointInRectangle(((MText)entity).MaxExtension, StartPoint, EndPoint))
											continue;										
										mylist.Add(entity);
										break;
									case EntityType.Point:
										// A point entity needs only its position inside.
										if (!MathHelper.PointInRectangle(((Entities.Point)entity).Position.ToVector2(), StartPoint, EndPoint))
											continue;
										mylist.Add(entity);
										break;
									case EntityType.PolyfaceMesh:
										var old1 = (PolyfaceMesh)entity;
										add2 = true;
										for (int i = 0; i < old1.Faces.Count; i++)
										{
											for (int j = 0; j < old1.Faces[i].VertexIndexes.Count; j++)
											{
												// Polyface face indexes are one-based and may be
												// negative; in DXF a negative index marks an
												// invisible edge. Abs minus one gives the zero-based
												// vertex slot, so -3 and 3 both read Vertexes[2].
												int ve = System.Math.Abs(old1.Faces[i].VertexIndexes[j]) - 1;
												if (!MathHelper.PointInRectangle(new Vector2(old1.Vertexes[ve].Location.X, old1.Vertexes[ve].Location.Y), StartPoint, EndPoint))
												{
													add2 = false;
													break;
												}
											}
										}
										if (!add2)
											continue;
										mylist.Add(entity);
										break;
									case EntityType.Polyline:
										add2 = true;
										// Every vertex position of the 2D or 3D polyline is
										// flattened to X and Y and must lie inside.
										for (int i = 0; i < ((Polyline)entity).Vertexes.Count; i++)
										{
											if (!MathHelper.PointInRectangle(((Polyline)entity).Vertexes[i].Position.ToVector2(), StartPoint, EndPoint))
											{
												add2 = false;
												break;
											}

										}
										if (!add2)
											continue;
										mylist.Add(entity);
										break;
									case EntityType.Ray:
										// A ray is unbounded, so only its origin is tested.
										if (!MathHelper.PointInRectangle(new Vector2(((Ray)entity).Origin.X, ((Ray)entity).Origin.Y), StartPoint, EndPoint))
											continue;
										mylist.Add(entity);
										break;
									case EntityType.Region:
										if (!MathHelper.PointInRectangle(((Entities.Region)entity).MinExtension.ToVector2(), StartPoint, EndPoint))
											continue;
										if (!MathHelper.PointInRectangle(((Entities.Region)entity).MaxExtension.ToVector2(), StartPoint, EndPoint))
											continue;
										mylist.Add(entity);
										break;
									case EntityType.Solid3D:
										if (!MathHelper.PointInRectangle(((Solid3D)entity).MinExtension.ToVector2(), StartPoint, EndPoint))
											continue;
										if (!MathHelper.PointInRectangle(((Solid3D)entity).MaxExtension.ToVector2(), StartPoint, EndPoint))
											continue;
										mylist.Add(entity);
										break;
									case EntityType.Solid:
										if (!MathHelper.PointInRectangle(((Solid)entity).FirstVertex.ToVector2(), StartPoint, EndPoint))
											continue;
										if (!MathHelper.PointInRectangle(((Solid)entity).SecondVertex.ToVector2(), StartPoint, EndPoint))
											continue;
										if (!MathHelper.PointInRectangle(((Solid)entity).ThirdVertex.ToVector2(), StartPoint, EndPoint))
											continue;
										if (!MathHelper.PointInRectangle(((Solid)entity).FourthVertex.ToVector2(), StartPoint, EndPoint))
											continue;
										mylist.Add(entity);
										break;
									case EntityType.Spline:
										// Splines are approximated with precision 10 and each
										// resulting position is reduced to X and Y.
										var plins = ((Spline)entity).ToPolyline(10).Vertexes;
										add = true;
										for (int i = 0; i < plins.Count; i++)
										{
											if (!MathHelper.PointInRectangle(new Vector2(plins[i].Position.X, plins[i].Position.Y), StartPoint, EndPoint))
											{
												add = false;
												break;
											}

										}
										if (!add)
											continue;
										mylist.Add(entity);
										break;
									case EntityType.Text:										
										if (!MathHelper.PointInRectangle(((Text)entity).MinExtension, StartPoint, EndPoint))
											continue;										
										if (!MathHelper.PointInRectangle(((Text)entity).MaxExtension, StartPoint, EndPoint))
											continue;										
										mylist.Add(entity);
										break;
									case EntityType.Trace:
										if (!MathHelper.PointInRectangle(((Entities.Trace)entity).FirstVertex.ToVector2(), StartPoint, EndPoint))
											continue;
										if (!MathHelper.PointInRectangle(((Entities.Trace)entity).SecondVertex.ToVector2(), StartPoint, EndPoint))
											continue;
										if (!MathHelper.PointInRectangle(((Entities.Trace)entity).ThirdVertex.ToVector2(), StartPoint, EndPoint))
											continue;
										if (!MathHelper.PointInRectangle(((Entities.Trace)entity).FourthVertex.ToVector2(), StartPoint, EndPoint))
											continue;
										mylist.Add(entity);
										break;
									case EntityType.Underlay:
										var ulay = (Underlay)entity;
										var p1u = ulay.Position; ;
										// The underlay's size comes from a PNG in the temp folder
										// named by its handle. If that file does not exist, the
										// underlay is skipped and never selected.
										String tmpPngPath = Path.GetTempPath() + "tmppdfpng" + ulay.Handle + ".png";
										if (File.Exists(tmpPngPath))
										{
											var img1 = new Bitmap(tmpPngPath);
											double h = 0;
											double w = 0;
											// h is the extent along X, found from pixel width
											// divided by horizontal resolution times Scale.X. For
											// example, 850 pixels at 100 per unit with scale 2
											// gives 17. w is the matching extent along Y. A zero
											// resolution leaves that extent at 0.
											if (img1.HorizontalResolution != 0)
												h = img1.Width / img1.HorizontalResolution * ulay.Scale.X;
											if (img1.VerticalResolution != 0)
												w = img1.Height / img1.VerticalResolution * ulay.Scale.Y;
											var p2u = new Vector3(ulay.Position.X + h, ulay.Position.Y, 0);
											var p3u = new Vector3(ulay.Position.X + h, ulay.Position.Y + w, 0);
											var p4u = new Vector3(ulay.Position.X, ulay.Position.Y + w, 0);
											// Rotation works as for images, with each corner
											// turned about the underlay position.
											if (ulay.Rotation != 0)
											{												
												if (ulay.Position != Vector3.Zero)
													p1u = p1u - ulay.Position;
												p1u = Matrix.RotationZ(ulay.Rotation * (System.Math.PI / 180)) * p1u;
												if (ulay.Position != Vector3.Zero)
													p1u = p1u + ulay.Position;
												if (ulay.Position != Vector3.Zero)
													p2u = p2u - ulay.Position;
												p2u = Matrix.RotationZ(ulay.Rotation * (System.Math.PI / 180)) * p2u;
												if (ulay.Position != Vector3.Zero)
													p2u = p2u + ulay.Position;
												if (ulay.Position != Vector3.Zero)
													p3u = p3u - ulay.Position;
												p3u = Matrix.RotationZ(ulay.Rotation * (System.Math.PI / 180)) * p3u;
												if (ulay.Position != Vector3.Zero)
													p3u = p3u + ulay.Position;
												if (ulay.Position != Vector3.Zero)
													p4u = p4u - ulay.Position;
												p4u = Matrix.RotationZ(ulay.Rotation * (System.Math.PI / 180)) * p4u;
												if (ulay.Position != Vector3.Zero)
													p4u = p4u + ulay.Position;
											}											
											// The bitmap is disposed once its size has been read,
											// before the corner tests.
											img1.Dispose();
											if (!MathHelper.PointInRectangle(p1u.ToVector2(), StartPoint, EndPoint))
												continue;
											if (!MathHelper.PointInRectangle(p2u.ToVector2(), StartPoint, EndPoint))
												continue;
											if (!MathHelper.PointInRectangle(p3u.ToVector2(), StartPoint, EndPoint))
												continue;
											if (!MathHelper.PointInRectangle(p4u.ToVector2(), StartPoint, EndPoint))
												continue;
											mylist.Add(entity);
										}
										else
											continue;
										break;
									case EntityType.Wipeout:
										var wip = (Wipeout)entity;
										add2 = true;
										// All clipping boundary vertices of the wipeout must lie
										// inside, using only their X and Y.
										for (int i = 0; i < wip.ClippingBoundary.Vertexes.Count; i++)
										{
											if (!MathHelper.PointInRectangle(new Vector2(wip.ClippingBoundary.Vertexes[i].X, wip.ClippingBoundary.Vertexes[i].Y), StartPoint, EndPoint))
											{
												add2 = false;
												break;
											}
										}
										if (!add2)
											continue;
										mylist.Add(entity);
										break;									
									case EntityType.XLine:
										// Like a ray, a construction line is selected by its
										// origin alone.
										if (MathHelper.PointInRectangle(new Vector2(((XLine)entity).Origin.X, ((XLine)entity).Origin.Y), StartPoint, EndPoint))
											mylist.Add(entity);
										break;
								}
							}
						}
					}
				}				
			}
			// Writes back the flag saved on entry, so calling this method leaves the document's
			// modified state as it found it.
			if (m_DXFdoc != null)
				m_DXFdoc.Modified = Modified;
			// The returned list is newly built on each call; the caller may change it without
			// affecting the document's collections.
			return mylist;
		}
		#endregion
    }	
}
