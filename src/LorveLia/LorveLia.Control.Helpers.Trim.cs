/*
 * Trims a drawing entity at a clicked point. It collects where the entity meets other entities on
 * visible, unfrozen layers, plus the entity's own end points, places the click on the entity and
 * drops the span between the two cut points on either side of it. Lines, arcs, circles and
 * ellipses each have a branch of one switch, which removes the original from the document and adds
 * the kept pieces back. Polylines are exploded: the clicked segment is trimmed by a recursive call
 * and the other segments are added back as separate entities. A second overload wraps one boundary
 * entity in a list and passes it to a list-based overload.
 */
using LorveLia.Entities;
using System.Collections.Generic;
using System.Linq;
using System;

namespace LorveLia
{
    public partial class LorveLiaControl 
    {
        /// <summary>
        /// Returns true on each path that removes the entity, whether or not it adds kept pieces
        /// back. Paths that fall out of the switch return false. Position need not lie on the
        /// entity, since each branch first projects it onto the geometry.
        /// </summary>
        public bool Trim(EntityObject Entity, Vector2 Position)
        {
            #region Single line, only one entity
            // When the entity is the document's only entity there is nothing to cut against, so
            // the whole entity is deleted and the call reports success.
            if ((m_DXFdoc.Entities.Count == 1) && ReferenceEquals(m_DXFdoc.Entities.First(), Entity))
            {
                m_DXFdoc.RemoveEntity(DXF.Entities.First());
                return true;
            }
            #endregion

            // Read only by the default branch, which returns it.
            bool _trimsucess = false;
            // Holds the last piece added back; the default branch copies it to EntityUnder when it
            // is set.
            EntityObject _entityunder = null;

            // Every point where a cut may fall. Points are compared with exact equality, so two
            // points that differ only in the last digit are both kept.
            List<Vector2> CrossingPoints = new List<Vector2>();
            foreach (EntityObject _entity2 in m_DXFdoc.Entities)
            {
                // The else branch below also runs when _entity2 is the trimmed entity itself, so
                // while the entity is in the document its own end points join the list. It runs
                // again for each entity on a frozen or hidden layer, and the Contains tests keep
                // those repeats from adding duplicates.
                if (!ReferenceEquals(Entity, _entity2) && !_entity2.Layer.IsFrozen && _entity2.Layer.IsVisible) // se estão em layers ativas e não são a própria entidade
                {
                    foreach (Vector2 point2 in MathHelper.FindIntersections(Entity, _entity2))
                    {
                        if (!CrossingPoints.Contains(point2))
                            CrossingPoints.Add(point2);
                    }
                }
                else
                {
                    #region Fix trim position by adding startpoint and endpoint to CrossingPoints
                    switch (Entity.Type)
                    {
                        case EntityType.Line:
                            if (!CrossingPoints.Contains(((Line)Entity).StartPoint.ToVector2()))
                            {
                                CrossingPoints.Add(((Line)Entity).StartPoint.ToVector2());
                            }
                            if (!CrossingPoints.Contains(((Line)Entity).EndPoint.ToVector2()))
                            {
                                CrossingPoints.Add(((Line)Entity).EndPoint.ToVector2());
                            }
                            break;
                        case EntityType.Arc:
                            if (!CrossingPoints.Contains(((Arc)Entity).StartPoint.ToVector2()))
                            {
                                CrossingPoints.Add(((Arc)Entity).StartPoint.ToVector2());
                            }
                            if (!CrossingPoints.Contains(((Arc)Entity).EndPoint.ToVector2()))
                            {
                                CrossingPoints.Add(((Arc)Entity).EndPoint.ToVector2());
                            }
                            break;
                        // A full ellipse has no ends, so only a partial one adds its start and
                        // end.
                        case EntityType.Ellipse:
                            if (!((Ellipse)Entity).IsFullEllipse)
                            {
                                if (!CrossingPoints.Contains(((Ellipse)Entity).StartPoint.ToVector2()))
                                {
                                    CrossingPoints.Add(((Ellipse)Entity).StartPoint.ToVector2());
                                }
                                if (!CrossingPoints.Contains(((Ellipse)Entity).EndPoint.ToVector2()))
                                {
                                    CrossingPoints.Add(((Ellipse)Entity).EndPoint.ToVector2());
                                }
                            }
                            break;
                        // For an open spline the first and last control points count as its ends;
                        // a closed spline adds none.
                        case EntityType.Spline:
                            if (!((Spline)Entity).IsClosed)
                            {
                                if (!CrossingPoints.Contains(((Spline)Entity).ControlPoints.First().Position.ToVector2()))
                                {
                                    CrossingPoints.Add(((Spline)Entity).ControlPoints.First().Position.ToVector2());
                                }
                                if (!CrossingPoints.Contains(((Spline)Entity).ControlPoints.Last().Position.ToVector2()))
                                {
                                    CrossingPoints.Add(((Spline)Entity).ControlPoints.Last().Position.ToVector2());
                                }
                            }
                            break;

                        // Every vertex is added, not just the two ends, so each vertex bounds a
                        // span just as a crossing does.
                        case EntityType.LightWeightPolyline:
                            foreach (LwPolylineVertex v in ((LwPolyline)Entity).Vertexes)
                            {
                                Vector2 tempvert = v.Position;
                                if (!CrossingPoints.Contains(tempvert))
                                {
                                    CrossingPoints.Add(tempvert);
                                }
                            }
                            break;
                        case EntityType.Polyline:
                            foreach (PolylineVertex v in ((Polyline)Entity).Vertexes)
                            {
                                // The vertex's Z is dropped so it can be compared with the 2D
                                // crossings.
                                Vector2 tempvert = v.Position.ToVector2();
                                if (!CrossingPoints.Contains(tempvert))
                                {
                                    CrossingPoints.Add(tempvert);
                                }
                            }
                            break;

                    }
                    #endregion
                }
            }

            // Raised before any branch decides anything, so it fires even when no trim follows,
            // unless the global flag suppresses it.
            if (!Global.StopBeforeDrawingChangedEvent) { OnBeforeDrawingChanged(); }

            Vector2 _intersection;
            switch (Entity.Type)
            {
                case EntityType.Line:
                    {
                        Vector2 _sp = ((Line)Entity).StartPoint.ToVector2();
                        Vector2 _ep = ((Line)Entity).EndPoint.ToVector2();
                        List<Vector2> _sortedcrossingpoints = MathHelper.SortAlignedPoints(CrossingPoints);
                        // The click is projected square onto the line, so a click beside the line
                        // still picks the span it faces. The foot is later found in the sorted
                        // list by exact equality.
                        Vector2 _footperpendicular = MathHelper.FootPerpendicular(_sp, _ep, Position);
                        CrossingPoints.Add(_footperpendicular);
                        _sortedcrossingpoints = MathHelper.SortAlignedPoints(CrossingPoints); // sort crossingpoints from begining of the line to the end

                        // Removal comes before the count test, so a line with two or fewer sorted
                        // points leaves the switch and the method returns false with the line
                        // already gone.
                        m_DXFdoc.RemoveEntity(Entity);
                        if (_sortedcrossingpoints.Count > 2)
                        {
                            int _k1 = 0;
                            int _k2 = _sortedcrossingpoints.Count - 1;
                            int _kx = 0;

                            // The search stops before the last index, so a foot sorted last leaves
                            // _kx at 0, the same as a foot sorted first.
                            for (int _i = 0; _i < _sortedcrossingpoints.Count - 1; _i++)
                            {
                                if (_footperpendicular == _sortedcrossingpoints[_i])
                                    _kx = _i;
                            }
                            // Only a foot with points on both sides gets neighbours; otherwise _k1
                            // and _k2 keep the first and last indices.
                            if (_kx > 0 && _kx < _sortedcrossingpoints.Count - 1)
                            {
                                _k1 = _kx - 1;
                                _k2 = _kx + 1;
                            }


                            // Foot second in the list: the span from the first point to the next
                            // crossing is dropped. With sorted points S, F, C, E (F the foot), _kx
                            // is 1 and _k2 is 2, so the kept line runs from C to E.
                            if (_k1 == 0 && _kx > 0)
                            {
                                _intersection = _sortedcrossingpoints[_k2];
                                _entityunder = AddLine(_intersection.ToVector3(), _sortedcrossingpoints.Last().ToVector3(), ((Line)Entity).Color.Index, ((Line)Entity).Layer.Name, ((Line)Entity).Linetype.Name);
                                return true;
                            }
                            else if (_k2 == _sortedcrossingpoints.Count - 1 && _kx < _sortedcrossingpoints.Count - 1)
                            {
                                // Reached when the foot is second to last, or when _kx stayed 0.
                                // The kept line runs from the first point to _k1; with S, C, F, E
                                // that is S to C.
                                _intersection = _sortedcrossingpoints.First();
                                _entityunder = AddLine(_intersection.ToVector3(), _sortedcrossingpoints[_k1].ToVector3(), ((Line)Entity).Color.Index, ((Line)Entity).Layer.Name, ((Line)Entity).Linetype.Name);
                                return true;
                            }
                            // Foot with at least one crossing between it and each end: both outer
                            // pieces are kept. With S, C1, F, C2, E the lines S–C1 and C2–E are
                            // added, and _entityunder ends up holding the second.
                            if (_k1 > 0 && _k2 < _sortedcrossingpoints.Count - 1)
                            {
                                _intersection = _sortedcrossingpoints.First();
                                _entityunder = AddLine(_intersection.ToVector3(), _sortedcrossingpoints[_k1].ToVector3(), ((Line)Entity).Color.Index, ((Line)Entity).Layer.Name, ((Line)Entity).Linetype.Name);
                                _entityunder = AddLine(_sortedcrossingpoints[_k2].ToVector3(), _sortedcrossingpoints.Last().ToVector3(), ((Line)Entity).Color.Index, ((Line)Entity).Layer.Name, ((Line)Entity).Linetype.Name);
                                return true;
                            }
                        }
                        break;
                    }
                case EntityType.Arc:
                    {
                        Arc _arc = (Arc)Entity;
                        // A line from the centre through the click meets the arc's circle. When
                        // two points come back, the one nearer the click is kept in cp1, so the
                        // click is projected onto the arc along its radius.
                        int _intersections = MathHelper._FindLineArcIntersections(_arc, new Line(_arc.Center.ToVector2(), Position), out Vector2 cp1, out Vector2 cp2, true, false);
                        if (_intersections == 2) { if (Vector2.Distance(Position, cp1) < Vector2.Distance(Position, cp2)) { _intersections = 1; } else { cp1 = cp2; _intersections = 1; } }
                        // cp1 is added without a Contains test, so it can repeat a point already
                        // in the list.
                        CrossingPoints.Add(cp1);

                        // Sorting round the centre makes the list neighbours of cp1 the ends of
                        // the span under the click.
                        List<Vector2> _sortedcrossingpoints = MathHelper.SortPointsOnCircumference(CrossingPoints, _arc.Center.ToVector2());
                        // With two or fewer points nothing is removed, and the method returns
                        // false after the switch.
                        if (_sortedcrossingpoints.Count > 2)
                        {
                            // Clear entity drwing 2020/06/15
                            m_DXFdoc.RemoveEntity(Entity);

                            int _k1 = 0;
                            int _k2 = _sortedcrossingpoints.Count - 1;
                            int _kx = 0;
                            int _ks = 0;
                            int _ke = 0;

                            for (int _i = 0; _i < _sortedcrossingpoints.Count; _i++)
                            {
                                if (cp1 == _sortedcrossingpoints[_i])
                                    _kx = _i;

                                //Try to find a point on sorted points the same as start or end point when rounded at 6-5-4-3-2-1
                                for (int _h = 6; _h > 0; _h--)
                                {
                                    // Rounding from 6 down to 1 decimal places lets the arc's
                                    // stored start and end match sorted points that differ
                                    // slightly. A match at any precision sets the index, and a
                                    // later index in the list overwrites an earlier one. _ks and
                                    // _ke stay 0 if nothing matches.
                                    if (Vector2.Round(_arc.StartPoint.ToVector2(), _h) == Vector2.Round(_sortedcrossingpoints[_i], _h))
                                        _ks = _i;

                                    if (Vector2.Round(_arc.EndPoint.ToVector2(), _h) == Vector2.Round(_sortedcrossingpoints[_i], _h))
                                        _ke = _i;
                                }
                            }
                            if (_kx > 0 && _kx < _sortedcrossingpoints.Count - 1)
                            {
                                _k1 = _kx - 1;
                                _k2 = _kx + 1;
                            }

                            // _k1 is never negative, so this holds for any click with points on
                            // both sides. The arcs from _k2 to the end point and from the start
                            // point to _k1 are kept, dropping the span between the click's
                            // neighbours.
                            if (_k1 >= 0 && _kx != 0 && _kx != _sortedcrossingpoints.Count - 1)
                            {
                                _entityunder = AddArc(_arc.Center, _arc.Radius, _sortedcrossingpoints[_k2].ToVector3(), _sortedcrossingpoints[_ke].ToVector3(), _arc.Color.Index, _arc.Layer.Name, _arc.Linetype.Name);
                                _entityunder = AddArc(_arc.Center, _arc.Radius, _sortedcrossingpoints[_ks].ToVector3(), _sortedcrossingpoints[_k1].ToVector3(), _arc.Color.Index, _arc.Layer.Name, _arc.Linetype.Name);
                                return true;
                            }
                            else if (_kx == 0)
                            {
                                // Click sorted first: _k2 was left at the last index, so the
                                // pieces run from index 1 to the end point and from the start
                                // point to the last sorted point.
                                _entityunder = AddArc(_arc.Center, _arc.Radius, _sortedcrossingpoints[1].ToVector3(), _sortedcrossingpoints[_ke].ToVector3(), _arc.Color.Index, _arc.Layer.Name, _arc.Linetype.Name);
                                _entityunder = AddArc(_arc.Center, _arc.Radius, _sortedcrossingpoints[_ks].ToVector3(), _sortedcrossingpoints[_k2].ToVector3(), _arc.Color.Index, _arc.Layer.Name, _arc.Linetype.Name);
                                return true;
                            }
                            else if (_kx == _sortedcrossingpoints.Count - 1)
                            {
                                // Click sorted last: the pieces run from index 0 to the end point
                                // and from the start point to the second-to-last point, Count - 2.
                                _entityunder = AddArc(_arc.Center, _arc.Radius, _sortedcrossingpoints[0].ToVector3(), _sortedcrossingpoints[_ke].ToVector3(), _arc.Color.Index, _arc.Layer.Name, _arc.Linetype.Name);
                                _entityunder = AddArc(_arc.Center, _arc.Radius, _sortedcrossingpoints[_ks].ToVector3(), _sortedcrossingpoints[_sortedcrossingpoints.Count - 2].ToVector3(), _arc.Color.Index, _arc.Layer.Name, _arc.Linetype.Name);
                                return true;
                            }
                        }
                        break;
                    }
                case EntityType.Circle:
                    {
                        Circle _circle = (Circle)Entity;
                        // Same radial projection as for arcs, keeping the intersection nearer the
                        // click.
                        int _intersections = MathHelper._FindLineCircleIntersections(_circle, new Line(_circle.Center.ToVector2(), Position), out Vector2 cp1, out Vector2 cp2);
                        if (_intersections == 2) { if (Vector2.Distance(Position, cp1) < Vector2.Distance(Position, cp2)) { _intersections = 1; } else { cp1 = cp2; _intersections = 1; } }
                        CrossingPoints.Add(cp1);

                        List<Vector2> _sortedcrossingpoints = MathHelper.SortPointsOnCircumference(CrossingPoints, _circle.Center.ToVector2());
                        // Only the projected click is in the list, so the circle meets nothing and
                        // is deleted whole. Exactly two points, one crossing, skips both branches
                        // and returns false with the circle unchanged.
                        if (_sortedcrossingpoints.Count == 1)
                        {
                            m_DXFdoc.RemoveEntity(Entity);
                            return true;
                        }
                        else if (_sortedcrossingpoints.Count > 2)
                        {
                            // Clear entity drwing 2020/06/15
                            m_DXFdoc.RemoveEntity(Entity);

                            int _k1 = 0;
                            int _k2 = _sortedcrossingpoints.Count - 1;
                            int _kx = 0;
                            for (int _i = 0; _i < _sortedcrossingpoints.Count; _i++)
                            {
                                if (cp1 == _sortedcrossingpoints[_i])
                                    _kx = _i;
                            }
                            if (_kx > 0 && _kx < _sortedcrossingpoints.Count - 1)
                            {
                                _k1 = _kx - 1;
                                _k2 = _kx + 1;
                            }
                            // One arc from the click's next neighbour round to its previous one
                            // replaces the circle. For sorted points P0..P4 with the click at P1,
                            // the arc runs from P2 to P0.
                            if (_k1 >= 0 && _kx != 0 && _kx != _sortedcrossingpoints.Count - 1)
                            {
                                _entityunder = AddArc(_circle.Center, _circle.Radius, _sortedcrossingpoints[_k2].ToVector3(), _sortedcrossingpoints[_k1].ToVector3(), _circle.Color.Index, _circle.Layer.Name, _circle.Linetype.Name);
                                return true;
                            }
                            else if (_kx == 0)
                            {
                                // Click first: the dropped span lies between the last point and
                                // P1, so the arc runs from P1 to the last point.
                                _entityunder = AddArc(_circle.Center, _circle.Radius, _sortedcrossingpoints[1].ToVector3(), _sortedcrossingpoints[_k2].ToVector3(), _circle.Color.Index, _circle.Layer.Name, _circle.Linetype.Name);
                                return true;
                            }
                            else if (_kx == _sortedcrossingpoints.Count - 1)
                            {
                                // Click last: the dropped span lies between Count - 2 and P0, so
                                // the arc runs from P0 to Count - 2.
                                _entityunder = AddArc(_circle.Center, _circle.Radius, _sortedcrossingpoints[0].ToVector3(), _sortedcrossingpoints[_sortedcrossingpoints.Count - 2].ToVector3(), _circle.Color.Index, _circle.Layer.Name, _circle.Linetype.Name);
                                return true;
                            }
                        }
                        break;
                    }
                case EntityType.Ellipse:
                    {
                        Ellipse _ellipse = (Ellipse)Entity;
                        // Same radial projection as for arcs and circles, now against the ellipse.
                        int _intersections = MathHelper._FindLineEllipseIntersections(_ellipse, new Line(_ellipse.Center.ToVector2(), Position), out Vector2 cp1, out Vector2 cp2, true, true);
                        if (_intersections == 2) { if (Vector2.Distance(Position, cp1) < Vector2.Distance(Position, cp2)) { _intersections = 1; } else { cp1 = cp2; _intersections = 1; } }
                        CrossingPoints.Add(cp1);

                        #region Drawing debug
                        List<Vector2> _sortedcrossingpoints = MathHelper.SortPointsOnCircumference(CrossingPoints, _ellipse.Center.ToVector2());

                        // Clears all drawn overlays, then marks each sorted point with a green
                        // circle and its index, and the click with a red circle.
                        ClearDrawnElements(DrawElementsType.All);
                        for (int i = 0; i < _sortedcrossingpoints.Count; i++)
                        {
                            DrawCircle(new System.Drawing.Pen(System.Drawing.Color.Green, 0), _sortedcrossingpoints[i], 2, false, true);
                            DrawText(new System.Drawing.Pen(System.Drawing.Color.Yellow, 0), i.ToString(), _sortedcrossingpoints[i], 1, 0, System.Drawing.FontStyle.Regular, System.Drawing.StringAlignment.Near, true);
                        }
                        DrawCircle(new System.Drawing.Pen(System.Drawing.Color.Red, 0), cp1, 3, false, true);
                        #endregion

                        // With only the click in the list the ellipse meets nothing and is deleted
                        // whole.
                        if (_sortedcrossingpoints.Count == 1)
                        {
                            m_DXFdoc.RemoveEntity(Entity);
                            return true;
                        }
                        else if (_sortedcrossingpoints.Count > 2)
                        {
                            // Each point is measured by its parameter counter-clockwise from the
                            // click, so the nearest crossings on either side bound the span that
                            // is dropped. A partial ellipse has its own ends among the points; a
                            // click outside its sweep leaves it whole.
                            double _click = _ellipse.ParameterAt(cp1 - _ellipse.Center.ToVector2());
                            // _after starts at a full turn and _before at zero. The minimum and
                            // maximum offsets then give the nearest point ahead of the click and
                            // the nearest one behind it.
                            double _after = MathHelper.TwoPI, _before = 0;
                            foreach (Vector2 _point in _sortedcrossingpoints)
                            {
                                // A crossing equal to cp1 is skipped along with the click itself.
                                if (_point == cp1) continue;
                                double _v = EntityGeometry.NormalizeRad(_ellipse.ParameterAt(_point - _ellipse.Center.ToVector2()) - _click);
                                _after = Math.Min(_after, _v);
                                _before = Math.Max(_before, _v);
                            }
                            // Offsets of the ellipse's own start and end parameters, taken forward
                            // from the click.
                            double _tostart = EntityGeometry.NormalizeRad(_ellipse.StartAngle - _click), _toend = EntityGeometry.NormalizeRad(_ellipse.EndAngle - _click);
                            double _from = EntityGeometry.NormalizeRad(_click + _after), _to = EntityGeometry.NormalizeRad(_click + _before);
                            // Moving forward from a click inside the sweep, the end comes before
                            // the start. So _toend > _tostart means the click lies outside, and
                            // the method returns false with the ellipse untouched.
                            if (!_ellipse.IsFullEllipse && _toend > _tostart) break;

                            // Clear entity drwing 2020/06/15
                            m_DXFdoc.RemoveEntity(Entity);
                            // A full ellipse keeps the one piece round from the next crossing to
                            // the one before the click; a partial one keeps the pieces towards its
                            // ends that are not empty.
                            if (_ellipse.IsFullEllipse)
                                _entityunder = AddEllipse(_ellipse.Center, _ellipse.MajorAxis, _ellipse.MinorAxis, _ellipse.Rotation, _from, _to, _ellipse.Color.Index, _ellipse.Layer.Name, _ellipse.Linetype.Name);
                            else
                            {
                                // The 1e-9 margin skips a piece whose next point is the ellipse's
                                // own end, which would be empty. Example: start 0, end π, a
                                // crossing at π/2 and a click at π/4 give _after π/4, _before
                                // 7π/4, _toend 3π/4 and _tostart 7π/4. So only the piece from π/2
                                // to π is added.
                                if (_after < _toend - 1e-9)
                                    _entityunder = AddEllipse(_ellipse.Center, _ellipse.MajorAxis, _ellipse.MinorAxis, _ellipse.Rotation, _from, _ellipse.EndAngle, _ellipse.Color.Index, _ellipse.Layer.Name, _ellipse.Linetype.Name);
                                if (_before > _tostart + 1e-9)
                                    _entityunder = AddEllipse(_ellipse.Center, _ellipse.MajorAxis, _ellipse.MinorAxis, _ellipse.Rotation, _ellipse.StartAngle, _to, _ellipse.Color.Index, _ellipse.Layer.Name, _ellipse.Linetype.Name);
                            }
                            // Returns true even when both tests fail and the partial ellipse is
                            // only removed.
                            return true;
                        }
                        break;
                    }
                case EntityType.LightWeightPolyline:
                case EntityType.Polyline:
                    {
                        // Both polyline kinds are handled as an LwPolyline; the blank one is
                        // replaced in either branch.
                        LwPolyline _polyline = new LwPolyline();
                        if (Entity.Type == EntityType.LightWeightPolyline)
                        {
                            _polyline = (LwPolyline)Entity;
                        }
                        if (Entity.Type == EntityType.Polyline)
                        {
                            Polyline _plyline = (Polyline)Entity;
                            List<LwPolylineVertex> _newvertex = new List<LwPolylineVertex>();
                            for (int i = 0; i < _plyline.Vertexes.Count; i++)
                            {
                                // X, Y and bulge carry over and Z is dropped; IsClosed is copied
                                // after the loop.
                                _newvertex.Add(new LwPolylineVertex(_plyline.Vertexes[i].Position.X, _plyline.Vertexes[i].Position.Y, _plyline.Vertexes[i].Bulge));
                            }
                            _polyline = new LwPolyline(_newvertex);
                            _polyline.IsClosed = _plyline.IsClosed;
                        }

                        // The helper picks the segment under the click. It may return null, which
                        // the ?. tests allow, and the comparisons below then run against a blank
                        // Line and Arc.
                        EntityObject _selectedentity = MathHelper.SelectLineArcFromPolyline(_polyline, Position);
                        Line _line = new Line();
                        Arc _arc = new Arc();
                        if (_selectedentity?.Type == EntityType.Line)
                        {
                            _line = (Line)_selectedentity;
                        }
                        else if (_selectedentity?.Type == EntityType.Arc)
                        {
                            _arc = (Arc)_selectedentity;
                        }

                        EntityObject _entitytogoback = null;
                        int _entityindextoremove = -1;
                        // The exploded segment whose start and end equal the selected one's is
                        // found by exact comparison; a later match overwrites an earlier one.
                        var _separate = _polyline.Explode();
                        for (int i = 0; i < _separate.Count; i++)
                        {
                            if (_separate[i]?.Type == EntityType.Line)
                            {
                                if (_line.StartPoint == ((Line)_separate[i]).StartPoint && _line.EndPoint == ((Line)_separate[i]).EndPoint)
                                {
                                    _entitytogoback = _separate[i];
                                    _entityindextoremove = i;
                                }
                            }
                            else if (_separate[i]?.Type == EntityType.Arc)
                            {
                                if (_arc.StartPoint == ((Arc)_separate[i]).StartPoint && _arc.EndPoint == ((Arc)_separate[i]).EndPoint)
                                {
                                    _entitytogoback = _separate[i];
                                    _entityindextoremove = i;
                                }
                            }
                        }
                        // The recursive call runs while the polyline is still in the document, so
                        // the polyline is among the entities the piece is tested against. The piece
                        // is added first, so that its own ends bound the spans as for any entity.
                        // With no piece under the click the polyline is left as it is.
                        if (_entitytogoback != null)
                        {
                            m_DXFdoc.AddEntity(_entitytogoback);
                            // The returned flag is not used; the segments below are added back
                            // either way.
                            Trim(_entitytogoback, Position);
                        }
                        else
                            return false;
                        // The clicked piece is taken out of the list because it is already in the
                        // document, trimmed by the recursive call.
                        _separate.RemoveAt(_entityindextoremove);
                        // The original polyline is removed, so the rest of its shape survives only
                        // as separate lines and arcs.
                        m_DXFdoc.RemoveEntity(Entity);

                        foreach (var _ent in _separate)
                        {
                            // Each segment takes the polyline's colour, layer, linetype and
                            // lineweight, so the pieces look as they did before.
                            _ent.Color = Entity.Color;
                            _ent.Layer = Entity.Layer;
                            _ent.Linetype = Entity.Linetype;
                            _ent.Lineweight = Entity.Lineweight;
                            m_DXFdoc.AddEntity(_ent);
                        }
                        return true;
                    }
                default:
                    {
                        // Other entity types reach here. EntityUnder is set and the
                        // drawing-changed event fires only when _trimsucess is true.
                        if (_trimsucess)
                        {
                            if (_entityunder != null)
                            {
                                EntityUnder = _entityunder;
                            }
                            OnDrawingChanged();
                        }
                        // remove tiny segments
                        var _zerolenghtentities = MathHelper.ZeroLenghtEntities(m_DXFdoc.Entities, null);
                        if (_zerolenghtentities.Count > 0)
                        {
                            m_DXFdoc.RemoveEntities(_zerolenghtentities);
                        }
                        return _trimsucess;
                    }
            }
            // Reached by any branch that breaks out without returning, such as too few points or a
            // click outside an ellipse's sweep.
            return false;
        }

        /// <summary>
        /// Uses the boundary entity to trim another entity
        /// </summary>
        public bool Trim(EntityObject Boundary, EntityObject Entity, Vector2 Position)
        {
            // A null boundary is passed on as an empty list rather than a list holding null.
            List<EntityObject> _boundaryadd = new List<EntityObject>();
            if (Boundary != null)
            {
                _boundaryadd.Add(Boundary);
            }
            return Trim(_boundaryadd, Entity, Position);
        }
    }
}
