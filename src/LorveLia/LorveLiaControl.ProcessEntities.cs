/*
 * Cleans up, re-expresses, fills, splits and copies groups of drawing entities held in the
 * control's document m_DXFdoc. OptimizeEntities first runs myDXF.NormalizeEntities, which rebuilds
 * tilted entities in world coordinates. It then swaps degenerate shapes for simpler ones and joins
 * connected entities into closed polylines. FlattenEntities only touches entities whose normal is
 * already +Z, so normalizing first lets tilted entities be flattened too. The editing methods set
 * Global.StopBeforeDrawingChangedEvent while they add entities, queue the originals, remove them
 * in one call, and clear the flag before returning. The other methods hatch closed areas, split
 * entities into separate DxfDocuments, build polar and grid arrays of clones, and extract a
 * contour.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LorveLia.Entities;
using LorveLia.Tables;
using Point = LorveLia.Entities.Point;
using Polyline = LorveLia.Entities.Polyline;
using PolylineVertex = LorveLia.Entities.PolylineVertex;

namespace LorveLia
{
    public partial class LorveLiaControl : UserControl
    {
        /// <summary>
        /// Replaces two-vertex polylines with lines, zero-radius circles with points and full arcs
        /// with circles. It also joins entities that form loops into closed LwPolylines, then
        /// removes every replaced original. It returns how many entries were queued for removal.
        /// </summary>
        public int OptimizeEntities(List<EntityObject> entities)
        {
            // Collects the originals that the new entities replace; they are removed in one call
            // after all the conversions and loop building.
            var removeEntities = new List<EntityObject>();

            // Normalizing first means the conversions below read world coordinates. The entities
            // it replaces leave the list, and their replacements join it.
            var before = m_DXFdoc.Entities.ToList();
            myDXF.NormalizeEntities(entities);
            var after = new HashSet<EntityObject>(m_DXFdoc.Entities);
            // The hash set keeps the membership test cheap; Except(before) yields exactly the
            // entities that normalization added to the document.
            entities = entities.Where(after.Contains).Concat(m_DXFdoc.Entities.Except(before)).ToList();

            foreach (var entity in entities)
            {
                switch (entity.Type)
                {
                    case EntityType.Polyline:
                        //convert polylines to lines
                        var pol = (Polyline)entity;
                        if (pol.Vertexes.Count == 2)
                        {
                            // The flag stays set through every add below and is cleared only once,
                            // after the final removal.
                            Global.StopBeforeDrawingChangedEvent = true;
                            // ToVector2().ToVector3() drops the vertex Z values, so the new line
                            // always lies at Z = 0.
                            myDXF.AddLine(pol.Vertexes[0].Position.ToVector2().ToVector3(), pol.Vertexes[1].Position.ToVector2().ToVector3(), pol.Color.Index, pol.Layer.Name, pol.Linetype.Name);
                            removeEntities.Add(entity);
                        }
                        break;
                    case EntityType.LightWeightPolyline:
                        var lwpol = (LwPolyline)entity;
                        if (lwpol.Vertexes.Count == 2)
                        {
                            Global.StopBeforeDrawingChangedEvent = true;
                            myDXF.AddLine(lwpol.Vertexes[0].Position.ToVector3(), lwpol.Vertexes[1].Position.ToVector3(), lwpol.Color.Index, lwpol.Layer.Name, lwpol.Linetype.Name);
                            removeEntities.Add(entity);
                        }
                        break;
                    case EntityType.Circle:
                        var c = (Circle)entity;
                        // Only an exactly zero radius qualifies; a tiny positive radius stays a
                        // circle.
                        if (c.Radius == 0)
                        {
                            Global.StopBeforeDrawingChangedEvent = true;
                            myDXF.AddPoint(c.Center, c.Color.Index, c.Layer.Name);
                            removeEntities.Add(entity);
                        }
                        break;
                    case EntityType.Arc:
                        var a = (Arc)entity;
                        // An Arc keeps its angles in [0, 360), so a full arc has equal start and
                        // end angles; angles that differ by rounding leave it an arc.
                        if (a.StartAngle == a.EndAngle)
                        {
                            Global.StopBeforeDrawingChangedEvent = true;
                            myDXF.AddCircle(a.Center, a.Radius, a.Color.Index, a.Layer.Name, a.Linetype.Name);
                            removeEntities.Add(entity);
                        }
                        break;
                }
            }
            // Loops are found over the same list used above, so entities already queued for
            // conversion still take part in loop finding.
            var _Loop = MathHelper.FindLoops(entities);
            foreach (var l in _Loop)
            {
                // A loop of one entity is added back to the document unchanged.
                if (l.Count == 1)
                {
                    m_DXFdoc.AddEntity(l[0]);
                }
                else
                {
                    // A loop of several entities becomes one closed LwPolyline built from the loop
                    // members.
                    var polyline = new LwPolyline(l, true, 36);
                    m_DXFdoc.AddEntity(polyline);
                }
            }
            // Every member of a loop of several entities that belongs to the input is queued for
            // removal, since the loop's polyline now stands in for it; a loop of one stays as it is.
            foreach (var l in _Loop)
            {
                foreach (var e in l)
                {
                    if (l.Count > 1 && entities.Contains(e))
                    {
                        removeEntities.Add(e);
                    }
                }
            }
            m_DXFdoc.RemoveEntities(removeEntities);
            Global.StopBeforeDrawingChangedEvent = false;
            // removeEntities is a List, so an entity queued by both passes counts twice in the
            // returned number.
            return removeEntities.Count;
        }
        /// <summary>
        /// Hatches the area inside the outer contour of the entities and passes every other loop as
        /// a further boundary path. It uses a gradient when the two colours differ and a solid fill
        /// when they match. It returns false when the hatch could not be added. The caller's list
        /// loses its zero-length entities.
        /// </summary>
        public bool ShowFilledAreas(List<EntityObject> entities, short Transparency = 20, short AciColor1 = 140, short AciColor2 = 180)
        {
            // LUprec is saved here and written back on every return path below.
            var tempLUprec = myDXF.DXF.DrawingVariables.LUprec;
            var zeroLenEnts = MathHelper.ZeroLenghtEntities(entities);

            // Zero-length entities are removed from the caller's own list, so the caller sees the
            // list shrink.
            for (var i = zeroLenEnts.Count - 1; i >= 0; i--)
            {
                entities.Remove(zeroLenEnts[i]);
            }

            List<EntityObject> external;

            var loops = MathHelper.FindLoops(entities);
            var newEntities = new List<EntityObject>();
            foreach (var loop in loops)
            {
                // A loop of one goes into newEntities as a clone rather than as the input entity
                // itself.
                if (loop.Count == 1)
                {
                    newEntities.Add((EntityObject)loop[0].Clone());
                }
                else
                {
                    // IsClosed is set explicitly on top of the constructor argument, so the
                    // boundary is always a closed path.
                    var newEntity = new LwPolyline(loop, true, 18);
                    newEntity.IsClosed = true;
                    newEntities.Add(newEntity);
                }
            }
            external = MathHelper.ExternalContour(newEntities);
            // With this fallback, external holds input entities that never appear in newEntities,
            // so every new loop becomes a hatch boundary path.
            if (external.Count == 0) external = MathHelper.ExternalContour(entities);
            var hatchBoundaryPaths = new List<EntityObject>();
            foreach (var entity in newEntities)
            {
                if (!external.Contains(entity))
                    hatchBoundaryPaths.Add(entity);
            }

            // Example: the default colours 140 and 180 differ, so a cylinder gradient is used;
            // passing the same value twice gives a SOLID hatch in that colour.
            if (AciColor1 != AciColor2)
            {
                //Use a gradient
                if (AddGradientHatch(HatchGradientPatternType.Cylinder, external, hatchBoundaryPaths, AciColor1, AciColor2, 30d, true, m_DXFdoc.CurrentLayer) != null)
                {
                    //Set the transparency
                    if (m_DXFdoc.Hatches.Count > 0)
                        m_DXFdoc.Hatches[m_DXFdoc.Hatches.Count - 1].Transparency = new Transparency(Transparency);
                }
                else
                {
                    // On failure, Epsilon is reset to 1.0e-6 and LUprec is restored before
                    // returning, the same as on success.
                    MathHelper.Epsilon = 1.0e-6;
                    myDXF.DXF.DrawingVariables.LUprec = tempLUprec;
                    return false;
                }
            }
            else
            {
                // The solid branch passes AciColor1 as the fill colour; AciColor2 is not used
                // here.
                if (AddHatch("SOLID", external, hatchBoundaryPaths, 0, 1, AciColor1, m_DXFdoc.CurrentLayer, "") != null)
                {
                    //Set the transparency
                    if (m_DXFdoc.Hatches.Count > 0)
                        m_DXFdoc.Hatches[m_DXFdoc.Hatches.Count - 1].Transparency = new Transparency(Transparency);
                }
                else
                {
                    MathHelper.Epsilon = 1.0e-6;
                    myDXF.DXF.DrawingVariables.LUprec = tempLUprec;
                    return false;
                }
            }
            // On success, the same reset happens before returning true.
            MathHelper.Epsilon = 1.0e-6;
            myDXF.DXF.DrawingVariables.LUprec = tempLUprec;
            return true;
        }
        /// <summary>
        /// Rebuilds each entity whose normal is not exactly +Z so that its geometry is in world
        /// coordinates. Some types are replaced by new entities and others are edited in place.
        /// Every such entity adds one to the returned count, including types that only get their
        /// normal reset.
        /// </summary>
        public int NormalizeEntities(IEnumerable<EntityObject> Entities)
        {
            var count = 0;
            Global.StopBeforeDrawingChangedEvent = true;
            // Replaced originals are removed in one call after the loop, so nothing leaves the
            // document while Entities is still being enumerated.
            var removeEntities = new List<EntityObject>();
            foreach (var ent in Entities)
            {
                // The comparison is exact: a normal that differs from +Z only by rounding still
                // goes through conversion.
                if (ent.Normal != new Vector3(0, 0, 1))
                {
                    var isPlanar = false;
                    // A normal of exactly ±Z keeps a circle flat in the XY plane once moved to world
                    // coordinates, so it can stay a circle.
                    if (Math.Abs(ent.Normal.Z) == 1.0)
                        isPlanar = true;
                    switch (ent.Type)
                    {
                        case EntityType.Polyline:
                            var polyVertexes = new List<PolylineVertex>();
                            foreach (var vertex in ((Polyline)ent).Vertexes)
                            {
                                // Each vertex is moved from object to world coordinates, and its
                                // bulge is copied unchanged.
                                var newPos = new PolylineVertex(MathHelper.Transform(vertex.Position, ent.Normal, CoordinateSystem.Object, CoordinateSystem.World)) { Bulge = vertex.Bulge };
                                polyVertexes.Add(newPos);
                            }
                            Global.StopBeforeDrawingChangedEvent = true;
                            AddPolyline(polyVertexes, ((Polyline)ent).IsClosed, ((Polyline)ent).StartWidth, ent.Color.Index, ent.Layer.Name);
                            removeEntities.Add(ent);
                            count++;
                            break;
                        case EntityType.LightWeightPolyline:
                            // The LwPolyline is first turned into a Polyline, so its vertices go
                            // through the same transform as the Polyline case.
                            var pl = ((LwPolyline)ent).ToPolyline();
                            polyVertexes = new List<PolylineVertex>();
                            foreach (var vertex in pl.Vertexes)
                            {
                                var newPos = new PolylineVertex(MathHelper.Transform(vertex.Position, ent.Normal, CoordinateSystem.Object, CoordinateSystem.World)) { Bulge = vertex.Bulge };
                                polyVertexes.Add(newPos);
                            }
                            Global.StopBeforeDrawingChangedEvent = true;
                            AddPolyline(polyVertexes, pl.IsClosed, pl.StartWidth, ent.Color.Index, ent.Layer.Name);
                            removeEntities.Add(ent);
                            count++;
                            var vertexes = new List<LwPolylineVertex>();
                            break;
                        case EntityType.Arc:
                            // The arc is sampled at 9 points and becomes an open polyline of
                            // straight segments with no bulges.
                            var polygonalVertexes = ((Arc)ent).PolygonalVertexes(9);
                            var arcVertexes = new List<PolylineVertex>();
                            foreach (var p in polygonalVertexes)
                            {
                                // The samples are offsets from the centre in the arc's plane;
                                // adding the centre X and Y gives object coordinates at the
                                // centre's Z.
                                arcVertexes.Add(new PolylineVertex(p.X + ((Arc)ent).Center.X, p.Y + ((Arc)ent).Center.Y, ((Arc)ent).Center.Z));
                            }
                            polyVertexes = new List<PolylineVertex>();
                            foreach (var vertex in arcVertexes)
                            {
                                var newPos = new PolylineVertex(MathHelper.Transform(vertex.Position, ent.Normal, CoordinateSystem.Object, CoordinateSystem.World));
                                polyVertexes.Add(newPos);
                            }
                            Global.StopBeforeDrawingChangedEvent = true;
                            AddPolyline(polyVertexes, false, 0, ent.Color.Index, ent.Layer.Name);
                            removeEntities.Add(ent);
                            count++;
                            break;
                        case EntityType.Line:
                            // Only the normal changes; the line's endpoints are kept as they are.
                            ent.Normal = Vector3.UnitZ;
                            count++;
                            break;
                        case EntityType.Point:
                            MathHelper.Transform(((Point)ent).Position, ent.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                            ent.Normal = Vector3.UnitZ;
                            count++;
                            break;
                        case EntityType.Circle:
                            Global.StopBeforeDrawingChangedEvent = true;
                            // isPlanar holds only for a normal of exactly ±Z. Here the normal is
                            // not +Z, so the circle can stay a circle, with its centre moved to
                            // world coordinates and its radius kept.
                            if (isPlanar)
                            {
                                var cen = MathHelper.Transform(((Circle)ent).Center, ent.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                var rad = ((Circle)ent).Radius;
                                AddCircle(cen, rad, ent.Color.Index, ent.Layer.Name);
                            }
                            else
                            {
                                // Any other tilt turns the circle into a closed 36-point
                                // LwPolyline. Only the world X and Y of each point are kept,
                                // because LwPolylineVertex takes two coordinates.
                                var lwPol = ((Circle)ent).ToPolyline(36);
                                vertexes = new List<LwPolylineVertex>();
                                foreach (var vertex in lwPol.Vertexes)
                                {
                                    var newPos = MathHelper.Transform(vertex.Position.ToVector3(), ent.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                    vertexes.Add(new LwPolylineVertex(newPos.X, newPos.Y));
                                }
                                AddLightWeightPolyline(vertexes, true, 0, ent.Color.Index, ent.Layer.Name);
                            }
                            count++;

                            removeEntities.Add(ent);
                            break;
                        case EntityType.Ellipse:
                            Global.StopBeforeDrawingChangedEvent = true;
                            // The centre is transformed once, for the rebuilt ellipse and for the
                            // rotation below.
                            var center = MathHelper.Transform(((Ellipse)ent).Center, ent.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                            var ellipseVertexes = ((Ellipse)ent).PolygonalVertexes(36);
                            vertexes = new List<LwPolylineVertex>();
                            foreach (var p in ellipseVertexes)
                            {
                                // The samples are offsets from the centre, so each one is shifted
                                // by the centre before going to world coordinates.
                                var newPos = MathHelper.Transform(p.ToVector3() + ((Ellipse)ent).Center, ent.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                vertexes.Add(new LwPolylineVertex(newPos.X, newPos.Y));
                            }

                            // A partial ellipse becomes an open polyline through its
                            // world-coordinate samples.
                            if (((Ellipse)ent).IsFullEllipse == false)
                            {
                                AddLightWeightPolyline(vertexes, false, 0, ent.Color.Index, ent.Layer.Name);
                            }
                            else
                            {
                                // With 36 evenly spaced samples, indices 0 and 18 lie half a turn
                                // apart, and so do 9 and 27, a quarter turn later. The two
                                // distances are therefore the full axis lengths in the plane.
                                var Width = Vector2.Distance(vertexes[0].ToVector2(), vertexes[18].ToVector2());
                                var Height = Vector2.Distance(vertexes[9].ToVector2(), vertexes[27].ToVector2());
                                // The rotation is the angle of the line from the centre to the
                                // first sample, converted from radians to degrees.
                                var rot = Vector2.Angle(center.ToVector2(), vertexes[0].ToVector2()) * MathHelper.RadToDeg;
                                // Start and end angles are copied from the original without
                                // conversion.
                                var start = ((Ellipse)ent).StartAngle;
                                var end = ((Ellipse)ent).EndAngle;
                                AddEllipse(center, Width, Height, rot, start, end, ent.Color.Index, ent.Layer.Name);
                            }
                            count++;

                            removeEntities.Add(ent);
                            break;
                        case EntityType.Spline:
                            Global.StopBeforeDrawingChangedEvent = true;
                            // The spline is sampled into a polyline, and each sample goes to world
                            // coordinates. The result is added through myDXF.AddPolyline rather
                            // than this control's AddPolyline.
                            var pols = ((Spline)ent).ToPolyline(36);
                            polyVertexes = new List<PolylineVertex>();
                            foreach (var vertex in pols.Vertexes)
                            {
                                var _p = MathHelper.Transform(vertex.Position, ent.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                polyVertexes.Add(new PolylineVertex(_p));
                            }
                            myDXF.AddPolyline(polyVertexes, ((Spline)ent).IsClosed, 0, ent.Color.Index, ent.Layer.Name);
                            removeEntities.Add(ent);
                            count++;
                            break;
                        case EntityType.Leader:
                            // Leader vertices are transformed in place; storing them back as
                            // Vector2 drops the world Z.
                            for (var i = 0; i < ((Leader)ent).Vertexes.Count; i++)
                            {
                                var p = ((Leader)ent).Vertexes[i];
                                var np = MathHelper.Transform(p.ToVector3(), ent.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                                ((Leader)ent).Vertexes[i] = np.ToVector2();
                            }
                            ent.Normal = Vector3.UnitZ;
                            count++;
                            break;
                        default:
                            // Any other type only has its normal set to +Z; its coordinates are
                            // left as they are.
                            ent.Normal = Vector3.UnitZ;
                            count++;
                            break;
                    }
                }
            }
            // All replaced originals go in one call, once enumeration has finished.
            m_DXFdoc.RemoveEntities(removeEntities);

            Global.StopBeforeDrawingChangedEvent = false;
            return count;
        }
        /// <summary>
        /// Sets the Z coordinates to 0 on entities whose normal is exactly +Z. Entities with any
        /// other normal are skipped, so NormalizeEntities should run first for tilted ones. The
        /// returned count covers only the types listed below; leaders and unlisted types are
        /// neither changed nor counted.
        /// </summary>
        public int FlattenEntities(IEnumerable<EntityObject> Entities)
        {
            var count = 0;
            Global.StopBeforeDrawingChangedEvent = true;
            var removeEntities = new List<EntityObject>();
            foreach (var ent in Entities)
            {
                if (ent.Normal == new Vector3(0, 0, 1))
                {
                    switch (ent.Type)
                    {
                        // Inside the switch, continue moves on to the next entity in the foreach.
                        case EntityType.Leader:
                            continue;
                        case EntityType.Polyline:
                            var polyVertexes = new List<PolylineVertex>();
                            foreach (var vertex in ((Polyline)ent).Vertexes)
                            {
                                // Each vertex keeps its X, Y and bulge, with Z set to 0.
                                var newPos = new PolylineVertex(new Vector3(vertex.Position.X, vertex.Position.Y, 0)) { Bulge = vertex.Bulge };
                                polyVertexes.Add(newPos);
                            }
                            Global.StopBeforeDrawingChangedEvent = true;
                            AddPolyline(polyVertexes, ((Polyline)ent).IsClosed, ((Polyline)ent).StartWidth, ent.Color.Index, ent.Layer.Name);
                            removeEntities.Add(ent);
                            count++;
                            continue;
                        case EntityType.Arc:
                            // The arc is rebuilt through its start, mid and end points projected
                            // to Z = 0, and the original is queued for removal.
                            var _s = new Vector3(((Arc)ent).StartPoint.X, ((Arc)ent).StartPoint.Y, 0);
                            var _m = new Vector3(((Arc)ent).MidPoint.X, ((Arc)ent).MidPoint.Y, 0);
                            var _e = new Vector3(((Arc)ent).EndPoint.X, ((Arc)ent).EndPoint.Y, 0);
                            Global.StopBeforeDrawingChangedEvent = true;
                            AddArc(_s, _m, _e, ent.Color.Index, ent.Layer.Name);
                            removeEntities.Add(ent);
                            count++;
                            continue;
                        // Lines, circles, ellipses, texts and splines are edited in place rather
                        // than replaced.
                        case EntityType.Line:
                            ((Line)ent).StartPoint = new Vector3(((Line)ent).StartPoint.X, ((Line)ent).StartPoint.Y, 0);
                            ((Line)ent).EndPoint = new Vector3(((Line)ent).EndPoint.X, ((Line)ent).EndPoint.Y, 0);
                            count++;
                            continue;
                        case EntityType.Point:
                            MathHelper.Transform(((Point)ent).Position, ent.Normal, CoordinateSystem.Object, CoordinateSystem.World);
                            ((Point)ent).Position = new Vector3(((Point)ent).Position.X, ((Point)ent).Position.Y, 0);
                            count++;
                            continue;
                        // Only the centre moves; the radius is unchanged.
                        case EntityType.Circle:
                            ((Circle)ent).Center = new Vector3(((Circle)ent).Center.X, ((Circle)ent).Center.Y, 0);
                            count++;
                            continue;
                        // Only the ellipse centre is flattened; its axes are not touched.
                        case EntityType.Ellipse:
                            Global.StopBeforeDrawingChangedEvent = true;
                            ((Ellipse)ent).Center= new Vector3(((Ellipse)ent).Center.X, ((Ellipse)ent).Center.Y, 0);
                            count++;
                            continue;
                        // Both the position and the alignment point are flattened, so the text
                        // keeps its alignment in plan.
                        case EntityType.Text:
                            ((Text)ent).Position = new Vector3(((Text)ent).Position.X, ((Text)ent).Position.Y, 0);
                            ((Text)ent).AlignmentPoint = new Vector3(((Text)ent).AlignmentPoint.X, ((Text)ent).AlignmentPoint.Y, 0);
                            count++;
                            continue;
                        case EntityType.Spline:
                            Global.StopBeforeDrawingChangedEvent = true;
                            // Each control point is flattened in place on the spline itself.
                            foreach (var p in ((Spline)ent).ControlPoints)
                            {
                                p.Position = new Vector3(p.Position.X, p.Position.Y, 0);
                            }
                            count++;
                            continue;
                    }
                }
            }
            m_DXFdoc.RemoveEntities(removeEntities);

            Global.StopBeforeDrawingChangedEvent = false;
            return count;
        }
        /// <summary>
        /// Groups the entities into parts with MathHelper.FindParts and puts each part into its own
        /// new DxfDocument. It returns null when FindParts returns null or finds no parts.
        /// </summary>
        public List<DxfDocument> SplitIntoParts(List<EntityObject> Entities)
        {
            var subparts = MathHelper.FindParts(Entities, true);
            if (subparts == null) { return null; }

            if (subparts.Count > 0)
            {
                var subpartsDoc = new List<DxfDocument>();
                foreach (var subpart in subparts)
                {
                    var newDoc = new DxfDocument();
                    newDoc.AddEntities(subpart);
                    foreach (var entity in subpart)
                    {
                        // A layer used by the part but absent from the new document is created
                        // with the same name and colour.
                        if (newDoc.Layers[entity.Layer.Name] == null)
                        {
                            var newLayer = new LorveLia.Tables.Layer(entity.Layer.Name);
                            newLayer.Color = entity.Layer.Color;
                            newLayer.IsFrozen = false;
                            newLayer.IsLocked = false;
                            newLayer.IsVisible = true;
                            newDoc.Layers.Add(newLayer);
                        }
                    }

                    // Every layer in the new document is unfrozen, unlocked and made visible,
                    // including layers that were not created above.
                    foreach (var l in newDoc.Layers)
                    {
                        l.IsFrozen = false;
                        l.IsLocked = false;
                        l.IsVisible = true;
                    }
                    subpartsDoc.Add(newDoc);
                }
                return subpartsDoc;
            }
            return null;
        }
        /// <summary>
        /// Clones every entity Items times and hands copy i to ModifyEntity with Center and angle *
        /// i. Example: Items = 4 passes 0, 90, 180 and 270. With Items at 0 or below the loop never
        /// runs and the list is empty; the double division by zero does not throw. Copies are
        /// ordered by copy index, then by input order.
        /// </summary>
        public List<EntityObject> PolarArrayOfEntities(IEnumerable<EntityObject> Entities, Vector2 Center, int Items = 4)
        {
            var element_entities = new List<EntityObject>();
            var angle = 360d / Items;
            // Copy i = 0 passes an angle of 0, so the first set of copies stays where the
            // originals are.
            for (var i = 0d; i < Items; i++)
            {
                foreach (var ent in Entities)
                {
                    var new_ent = (EntityObject)ent.Clone();
                    m_DXFdoc.ModifyEntity(new_ent, Center, null, 1, angle * i);
                    element_entities.Add(new_ent);
                }
            }
            return element_entities;
        }
        /// <summary>
        /// Builds a Rows by Columns grid of clones, with the step taken as Displacement minus
        /// BasePoint. Example: BasePoint (0,0), Displacement (10,5) and a 2 by 2 grid give offsets
        /// (0,0), (10,0), (0,5) and (10,5). The list holds Rows × Columns × the number of entities.
        /// </summary>
        public List<EntityObject> ArrayOfEntities(IEnumerable<EntityObject> Entities, Vector2 BasePoint, Vector2 Displacement, int Columns = 2, int Rows = 2)
        {
            var element_entities = new List<EntityObject>();
            var diff_x = (Displacement.X - BasePoint.X);
            var diff_y = (Displacement.Y - BasePoint.Y);
            // The offset grows by diff_x for each column and by diff_y for each row. X returns to
            // 0 at the start of each new row, so column c of row r is offset by (c·diff_x,
            // r·diff_y).
            var curr_displacement = Vector2.Zero;
            for (var r = 0; r < Rows; r++)
            {
                for (var c = 0; c < Columns; c++)
                {
                    foreach (var ent in Entities)
                    {
                        var new_ent = (EntityObject)ent.Clone();
                        m_DXFdoc.ModifyEntity(new_ent, Vector2.Zero, curr_displacement);
                        element_entities.Add(new_ent);
                    }
                    curr_displacement.X += diff_x;
                }
                curr_displacement.Y += diff_y;
                curr_displacement.X = 0;
            }
            return element_entities;
        }
        /// <summary>
        /// Builds the same kind of grid in three dimensions: copy (x, y, z) is offset by (x·diff_x,
        /// y·diff_y, z·diff_z) from the original. The list holds the product of the three counts ×
        /// the number of entities.
        /// </summary>
        public List<EntityObject> ArrayOfEntities(IEnumerable<EntityObject> Entities, Vector3 BasePoint, Vector3 Displacement, int ElementsAboutX = 2, int ElementsAboutY = 2, int ElementsAboutZ = 2)
        {
            var element_entities = new List<EntityObject>();
            var diff_x = (Displacement.X - BasePoint.X);
            var diff_y = (Displacement.Y - BasePoint.Y);
            var diff_z = (Displacement.Z - BasePoint.Z);
            var curr_displacement = Vector3.Zero;
            for (var z = 0; z < ElementsAboutZ; z++)
            {
                for (var y = 0; y < ElementsAboutY; y++)
                {
                    for (var x = 0; x < ElementsAboutX; x++)
                    {
                        foreach (var ent in Entities)
                        {
                            var new_ent = (EntityObject)ent.Clone();
                            m_DXFdoc.ModifyEntity(new_ent, Vector3.Zero, curr_displacement);
                            element_entities.Add(new_ent);
                        }
                        curr_displacement.X += diff_x;
                    }
                    curr_displacement.Y += diff_y;
                    curr_displacement.X = 0;
                }
                curr_displacement.Z += diff_z;
                // X and Y both return to 0 after each Z layer, so every layer starts again at the
                // first row and column.
                curr_displacement.X = 0;
                curr_displacement.Y = 0;
            }
            return element_entities;
        }
        /// <summary>
        /// Returns an empty list when Entity is not among Entities; otherwise it hands both to
        /// MathHelper.Contour.
        /// </summary>
        public List<EntityObject> Contour(IEnumerable<EntityObject> Entities, EntityObject Entity)
        {
            if (!Entities.Contains(Entity)) return new List<EntityObject>();
            return MathHelper.Contour(Entities, Entity);
        }
    }
}
