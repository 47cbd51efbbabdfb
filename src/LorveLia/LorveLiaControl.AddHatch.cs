/*
 * Adds hatch entities to the drawing held in m_DXFdoc, either filled with a named or given hatch
 * pattern or with a two-colour gradient. The public overloads check their arguments and fall back
 * to the current layer and linetype, then all of them end in AddHatchP. The overloads that take a
 * point find the smallest closed loop around it, select the entities inside its slightly enlarged
 * bounding box, and split them with FindBoundaries into an outer contour and holes. AddHatchP
 * builds the Hatch, turns the boundary entities into boundary paths through DefineBoundary, and
 * adds the result between the before-change and after-change notifications.
 */
using LorveLia.Entities;
using LorveLia.Objects;
using LorveLia.Tables;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

namespace LorveLia
{
    public partial class LorveLiaControl : UserControl
    {
        //=============================================
        //  Entities
        //=============================================

        /// <summary>
        /// To Add a Hatch with Predefined Pattern, using the Boundaries of a given Polyline
        /// </summary>
        /// <param name="PatternName">Pattern Name</param>
        /// <param name="Position">A Point given as Start Point for Finding matching Boundaries (Closed-Figure).</param>
        /// <param name="Rotation">Rotation angle</param>
        /// <param name="Scale">Pattern Scale</param>
        /// <param name="ACIColor">Hatch Color</param>
        /// <param name="LayerName">Hatch Layer</param>
        /// <param name="LineTypeName">Hatch Linetype</param>
        public EntityObject AddHatch(string PatternName, Vector2 Position, double Rotation = 0.0, double Scale = 1, short ACIColor = 256, string LayerName = "", string LineTypeName = "")
        {
            // An empty pattern name ends the call with a null result, and the drawing is left
            // unchanged.
            if (PatternName == "")
            {
                return null;
            }
            HatchPattern Pattern = new HatchPattern("");
            // The name is upper-cased before the lookup, so a mixed-case or lower-case name
            // resolves exactly like its upper-case form.
            Pattern = HatchPattern.HatchPatternFromName(PatternName.ToUpper());
            // A name the lookup does not recognise yields null, so nothing is added and the caller
            // gets null.
            if (Pattern == null)
            {
                return null;
            }
            // Hands the resolved pattern to the point-based overload, which searches for the
            // enclosing loop.
            return AddHatch(Pattern, Position, Rotation, Scale, ACIColor, LayerName, LineTypeName);
        }

        /// <summary>
        /// To Add a Hatch with Predefined Pattern
        /// </summary>
        /// <param name="Pattern">Pattern</param>
        /// <param name="Boundary">Boundary</param>
        /// <param name="HollowBoundary">HollowBoundary</param>
        /// <param name="Rotation">Rotation angle</param>
        /// <param name="Scale">Pattern Scale</param>
        /// <param name="ACIColor">Hatch Color</param>
        /// <param name="LayerName">Hatch Layer</param>
        /// <param name="LineTypeName">Hatch Linetype</param>
        public EntityObject AddHatch(HatchPattern Pattern, List<EntityObject> Boundary, List<EntityObject> HollowBoundary = null, double Rotation = 0.0, double Scale = 1, short ACIColor = 256, string LayerName = "", string LineTypeName = "")
        {
            // Null is the only "nothing added" signal, and every early return below leaves the
            // document untouched.
            EntityObject AddHatchRet = null;
            // Pattern.Name is read directly, so a null Pattern is not accepted by this overload.
            if (Pattern.Name == "")
            {
                return AddHatchRet;
            }
            if (Boundary == null)
            {
                return AddHatchRet;
            }
            // Scale must be strictly positive: 0.5 or 2 passes, while 0 or -1 returns null.
            if (Scale <= 0.0)
            {
                return AddHatchRet;
            }

            // An empty or null layer name becomes the current layer; the check just below also
            // sends a name that matches no layer to the current layer.
            if (LayerName == "" || LayerName == null)
            {
                LayerName = m_DXFdoc.CurrentLayer;
            }

            if (LineTypeName == "" || LineTypeName == null)
            {
                LineTypeName = m_DXFdoc.CurrentLineTypeName;
            }
            // The existence checks run after the defaulting, so both a missing name and an unknown
            // name end on the current layer and linetype.
            if (m_DXFdoc.Layers[LayerName] == null)
            {
                LayerName = m_DXFdoc.CurrentLayer;
            }
            if (m_DXFdoc.Linetypes[LineTypeName] == null)
            {
                LineTypeName = m_DXFdoc.CurrentLineTypeName;
            }
            // The trailing gradient arguments (Linear, 5, true) are only read by AddHatchP when
            // Pattern is null; with a pattern given here they have no effect.
            return AddHatchP(Pattern, Boundary, HollowBoundary, Rotation, Scale, ACIColor, LayerName, LineTypeName, HatchGradientPatternType.Linear, 5, true);
        }

        /// <summary>
        /// To Add a Hatch with Predefined Pattern, using the Boundaries of a given Polyline
        /// </summary>
        /// <param name="Pattern">Pattern</param>
        /// <param name="Position">A Point given as Start Point for Finding matching Boundaries (Closed-Figure).</param>
        /// <param name="Rotation">Rotation angle</param>
        /// <param name="Scale">Pattern Scale</param>
        /// <param name="ACIColor">Hatch Color</param>
        /// <param name="LayerName">Hatch Layer</param>
        /// <param name="LineTypeName">Hatch Linetype</param>
        public EntityObject AddHatch(HatchPattern Pattern, Vector2 Position, double Rotation = 0.0, double Scale = 1, short ACIColor = 256, string LayerName = "", string LineTypeName = "")
        {
            EntityObject AddHatchRet = null;
            if (Pattern.Name == "")
            {
                return AddHatchRet;
            }
            if (Scale <= 0.0)
            {
                return AddHatchRet;
            }

            if (LayerName == "" || LayerName == null)
            {
                LayerName = m_DXFdoc.CurrentLayer;
            }

            if (LineTypeName == "" || LineTypeName == null)
            {
                LineTypeName = m_DXFdoc.CurrentLineTypeName;
            }
            if (m_DXFdoc.Layers[LayerName] == null)
            {
                LayerName = m_DXFdoc.CurrentLayer;
            }
            if (m_DXFdoc.Linetypes[LineTypeName] == null)
            {
                LineTypeName = m_DXFdoc.CurrentLineTypeName;
            }
            // Candidate loops come from every entity in the document, not only from those near
            // Position.
            var loops = MathHelper.FindLoops(m_DXFdoc.Entities.ToList());
            int i = 0;
            // The starting area of 1E+20 lets the first containing loop win, and idx stays at -1
            // when no loop contains the point.
            double Area = 1E+20;
            int idx = -1;;
            foreach (var loop in loops)
            {
                // Each loop is wrapped in a closed LwPolyline only so that its area and a
                // point-in-polygon test can be measured.
                var poly = new LwPolyline(loop, true, 18);
                // The smallest-area containing loop is kept. For a point inside a 10×10 square
                // nested in a 100×100 square, both contain it, but area 100 beats 10000, so the
                // inner square is hatched. Because the comparison is strict, the first of several
                // equal-area loops wins.
                if (poly.Area < Area && MathHelper.PointInPolygon(poly, Position))
                {
                    Area = poly.Area;
                    idx = i;
                }
                i += 1;
            }
            // When no loop encloses Position, the code skips to the final null return.
            if (idx >= 0)
            {
                Vector3 bottomLeftCorner;
                Vector3 topRightCorner;
                // Measures the bounding box of the chosen loop only; the later entity selection is
                // based on this box.
                MathHelper.EntitiesExtensions(loops[idx], out bottomLeftCorner, out topRightCorner, 100);
                var width = topRightCorner.X - bottomLeftCorner.X;
                var height = topRightCorner.Y - bottomLeftCorner.Y;
                // Add a safety margin (1%) around the boundary.
                bottomLeftCorner.X -= width * 1E-02;
                // Example: a loop spanning X 0 to 200 has a width of 200, so each side moves out
                // by 2 and the window becomes -2 to 202.
                bottomLeftCorner.Y -= height * 1E-02;
                topRightCorner.X += width * 1E-02;
                topRightCorner.Y += height * 1E-02;
                // The shared flag is switched on just for this one GetEntities call and reset
                // straight after, so later GetEntities calls see it off again.
                explodeMlineInGetEntities = true;
                var selPts = GetEntities(bottomLeftCorner.ToVector2(), topRightCorner.ToVector2());
                explodeMlineInGetEntities = false;

                List<EntityObject> extIdx = new List<EntityObject>();
                List<EntityObject> intIdx = new List<EntityObject>();
                // Entities in the outer contour become the hatch's outer boundary, and all other
                // selected entities come back as polylines that act as holes.
                FindBoundaries(selPts, out extIdx, out intIdx);

                // Hands the contour and holes to AddHatchP, where the holes become
                // Outermost-flagged paths.
                return AddHatchP(Pattern, extIdx, intIdx, Rotation, Scale, ACIColor, LayerName, LineTypeName, HatchGradientPatternType.Linear, 5, true);
            }
            return null;
        }

        /// <summary>
        /// To Add a gradient Hatch, using the Boundaries of a given Closed Figure
        /// </summary>
        /// <param name="GradientType">Gradient Pattern Type</param>
        /// <param name="Boundary">Boundary</param>
        /// <param name="HollowBoundary">HollowBoundary</param>
        /// <param name="AciColor1">The first color index defining the gradient</param>
        /// <param name="AciColor2">The second color index defining the gradient</param>
        /// <param name="Rotation">Rotation angle</param>
        /// <param name="Centered">Center the gradient pattern</param>
        /// <param name="LayerName">Hatch Layer</param>
        public EntityObject AddGradientHatch(HatchGradientPatternType GradientType, List<EntityObject> Boundary, List<EntityObject> HollowBoundary = null, short AciColor1 = 1, short AciColor2 = 5, double Rotation = 0.0, bool Centered = true, string LayerName = "")
        {
            // Unlike the pattern overloads, this one takes no scale or linetype; AddHatchP
            // receives Scale 1 and an empty linetype, so the current linetype is used.
            if (Boundary == null)
            {
                return null;
            }

            if (LayerName == "" || LayerName == null)
            {
                LayerName = m_DXFdoc.CurrentLayer;
            }
            if (m_DXFdoc.Layers[LayerName] == null)
            {
                LayerName = m_DXFdoc.CurrentLayer;
            }

            // A null Pattern is what selects the gradient branch in AddHatchP; AciColor1 travels
            // in the ACIColor slot and becomes the first gradient colour.
            return AddHatchP(null, Boundary, HollowBoundary, Rotation, 1, AciColor1, LayerName, "", GradientType, AciColor2, Centered);

        }

        /// <summary>
        /// Performs the same checks and the same AddHatchP call as the list-based AddGradientHatch,
        /// so it produces the same gradient hatch.
        /// </summary>
        public EntityObject AddImageHatch(HatchGradientPatternType GradientType, List<EntityObject> Boundary, List<EntityObject> HollowBoundary = null, short AciColor1 = 1, short AciColor2 = 5, double Rotation = 0.0, bool Centered = true, string LayerName = "")
        {
            EntityObject AddImageHatchRet = null;
            if (Boundary == null)
            {
                return AddImageHatchRet;
            }

            if (LayerName == "" || LayerName == null)
            {
                LayerName = m_DXFdoc.CurrentLayer;
            }
            if (m_DXFdoc.Layers[LayerName] == null)
            {
                LayerName = m_DXFdoc.CurrentLayer;
            }
            return AddHatchP(null, Boundary, HollowBoundary, Rotation, 1, AciColor1, LayerName, "", GradientType, AciColor2, Centered);

        }

        /// <summary>
        /// To Add a gradient Hatch, using the Boundaries of a given Closed Figure
        /// </summary>
        /// <param name="GradientType">Gradient Pattern Type</param>
        /// <param name="Position">A Point given as Start Point for Finding matching Boundaries (Closed-Figure).</param>
        /// <param name="AciColor1">The first color index defining the gradient</param>
        /// <param name="AciColor2">The second color index defining the gradient</param>
        /// <param name="Rotation">Rotation angle</param>
        /// <param name="Centered">Center the gradient pattern</param>
        /// <param name="LayerName">Hatch Layer</param>
        public EntityObject AddGradientHatch(HatchGradientPatternType GradientType, Vector2 Position, short AciColor1 = 1, short AciColor2 = 5, double Rotation = 0.0, bool Centered = true, string LayerName = "")
        {
            // No scale or pattern-name checks apply here; only the layer falls back to the current
            // one.
            if (LayerName == "" || LayerName == null)
            {
                LayerName = m_DXFdoc.CurrentLayer;
            }
            if (m_DXFdoc.Layers[LayerName] == null)
            {
                LayerName = m_DXFdoc.CurrentLayer;
            }
            // The same smallest-enclosing-loop search as the point-based pattern overload: a
            // sentinel area, a strict comparison, and -1 when no loop is found.
            var loops = MathHelper.FindLoops(m_DXFdoc.Entities.ToList());
            int i = 0;
            double Area = 1E+20;
            int idx = -1;
            foreach (var loop in loops)
            {
                var poly = new LwPolyline(loop, true, 18);
                if (poly.Area < Area && MathHelper.PointInPolygon(poly, Position))
                {
                    Area = poly.Area;
                    idx = i;
                }
                i += 1;
            }
            if (idx >= 0)
            {
                Vector3 bottomLeftCorner;
                Vector3 topRightCorner;
                MathHelper.EntitiesExtensions(loops[idx], out bottomLeftCorner, out topRightCorner, 100);
                var width = topRightCorner.X - bottomLeftCorner.X;
                var height = topRightCorner.Y - bottomLeftCorner.Y;
                // Add a safety margin (1%) around the boundary.
                bottomLeftCorner.X -= width * 1E-02;
                bottomLeftCorner.Y -= height * 1E-02;
                topRightCorner.X += width * 1E-02;
                topRightCorner.Y += height * 1E-02;
                // The flag is enabled only for this selection call, as in the pattern overload.
                explodeMlineInGetEntities = true;
                var selPts = GetEntities(bottomLeftCorner.ToVector2(), topRightCorner.ToVector2());
                explodeMlineInGetEntities = false;

                List<EntityObject> extIdx = new List<EntityObject>();
                List<EntityObject> intIdx = new List<EntityObject>();
                FindBoundaries(selPts, out extIdx, out intIdx);
                // A null pattern routes this to a gradient fill that uses the found contour and
                // holes.
                return AddHatchP(null, extIdx, intIdx, Rotation, 1, AciColor1, LayerName, "", GradientType, AciColor2, Centered);
            }
            return null;
        }
        /// <summary>
        /// Splits a selection into the outer contour, chosen by MathHelper.ExternalContour, and
        /// everything else.
        /// </summary>
        private void FindBoundaries(List<EntityObject> selectedEntities, out List<EntityObject> externalContour, out List<EntityObject> innerEntities)
        {
            externalContour = MathHelper.ExternalContour(selectedEntities);
            innerEntities = new List<EntityObject>();
            foreach (var ent in selectedEntities)
            {
                // Any selected entity that is not in the contour list is treated as inner, so
                // several separate islands all become holes.
                if (!externalContour.Contains(ent))
                {
                    innerEntities.Add(ent);
                }
            }
            // The inner list ends up holding only the LwPolylines converted from the inner
            // entities, not the original entities.
            var list = EntitiesToLwPolylines(innerEntities, 9);
            innerEntities.Clear();
            innerEntities.AddRange(list);
        }
        /// <summary>
        /// This is the shared end point for every overload. It repeats the validation because the
        /// gradient callers pass an empty linetype and may reach it with unchecked values.
        /// </summary>
        private EntityObject AddHatchP(HatchPattern Pattern, List<EntityObject> Boundary, List<EntityObject> HollowBoundary = null, double Rotation = 0.0, double Scale = 1, short ACIColor = 256, string LayerName = "", string LineTypeName = "", HatchGradientPatternType GradientType = HatchGradientPatternType.Linear, short AciColor2 = 5, bool Centered = true)
        {
            EntityObject AddHatchRet = null;
            if (Boundary == null)
            {
                return AddHatchRet;
            }
            // Gradient callers always pass Scale 1, so only the pattern paths can be stopped here.
            if (Scale <= 0.0)
            {
                return AddHatchRet;
            }
            if (m_DXFdoc == null)
            {
                return AddHatchRet;
            }
            if (LayerName == "" || LayerName == null)
            {
                LayerName = m_DXFdoc.CurrentLayer;
            }
            // For gradient calls the empty linetype argument resolves to the current linetype.
            if (LineTypeName == "" || LineTypeName == null)
            {
                LineTypeName = m_DXFdoc.CurrentLineTypeName;
            }
            if (m_DXFdoc.Layers[LayerName] == null)
            {
                LayerName = m_DXFdoc.CurrentLayer;
            }
            if (m_DXFdoc.Linetypes[LineTypeName] == null)
            {
                LineTypeName = m_DXFdoc.CurrentLineTypeName;
            }
            if (m_DXFdoc != null)
            {
                Hatch hatch;
                // The pattern's Angle and Scale are written onto the HatchPattern object the
                // caller passed in, so a caller that reuses the instance will see the new rotation
                // and scale.
                if (Pattern != null)
                {
                    hatch = new Hatch(Pattern, false);
                    Pattern.Angle = Rotation;
                    Pattern.Scale = Scale;
                    // Layer, linetype scale, elevation and pattern name come from the document,
                    // and the initial CurrentColor is later replaced by ACIColor.
                    hatch = new Hatch(Pattern, false) { Color = m_DXFdoc.CurrentColor, Layer = m_DXFdoc.Layers[LayerName], LinetypeScale = m_DXFdoc.CurrentLineTypeScale, Elevation = m_DXFdoc.CurrentElevation, PatternName = Pattern.Name };
                }
                else
                {//[SOLID]    
                    // The gradient takes ACIColor as Color1 and AciColor2 as Color2, with its
                    // scale fixed at 1 and Centered deciding the placement.
                    var GradPattern = new HatchGradientPattern() { Angle = Rotation, Scale = 1, Centered = Centered, GradientType = GradientType, Color1 = AciColor.FromCadIndex(ACIColor), Color2 = AciColor.FromCadIndex(AciColor2) };
                    // The gradient hatch carries the pattern name "SOLID" and the document's
                    // current elevation.
                    hatch = new Hatch(GradPattern, false) { Color = m_DXFdoc.CurrentColor, Elevation = m_DXFdoc.CurrentElevation, Layer = m_DXFdoc.Layers[LayerName], PatternName = "SOLID" };
                }
                // The outer boundary is defined first, and an empty Boundary list produces no
                // paths, so no hatch is added.
                DefineBoundary(hatch, Boundary);
                if (hatch.BoundaryPaths.Count() == 0)
                {
                    return null;
                }
                // Holes are added afterwards with outermost set, which swaps the External flag for
                // Outermost on each of their paths.
                if (HollowBoundary != null && HollowBoundary.Count > 0)
                {
                    DefineBoundary(hatch, HollowBoundary, true);
                }
                if (LayerName == "" || LayerName == null)
                {
                    LayerName = m_DXFdoc.CurrentLayer;
                }
                if (LineTypeName == "" || LineTypeName == null)
                {
                    LineTypeName = m_DXFdoc.CurrentLineTypeName;
                }
                // Layer and linetype are set from the checked names. The colour is set from
                // ACIColor, replacing the document colour from the initializer; the default of 256
                // is the ACI ByLayer value.
                hatch.Layer = m_DXFdoc.Layers[LayerName];
                hatch.Linetype = m_DXFdoc.Linetypes[LineTypeName];
                hatch.Color = AciColor.FromCadIndex(ACIColor);

                // The before-change notification is skipped while the global suppression flag is
                // set, but the after-change notification below always fires once the entity is
                // added.
                if (!Global.StopBeforeDrawingChangedEvent)
                    myDXF.OnBeforeDrawingChanged();
                m_DXFdoc.AddEntity(hatch);
                OnDrawingChanged();
                // The returned object is the same Hatch instance that now lives in the document.
                AddHatchRet = hatch;
            }
            return AddHatchRet;
        }

        private void DefineBoundary(Hatch hatch, List<EntityObject> Boundary, bool outermost = false)
        {
            // Sets the shared MathHelper tolerance from the drawing's unit precision; with LUprec
            // 4 it becomes 1E-4. The value stays set after this method returns.
            MathHelper.Epsilon = Math.Pow(10, -DXF.DrawingVariables.LUprec);
            var unsupported = new List<EntityObject>();
            // A closed entity becomes a boundary path of its own, while open pieces are collected
            // in the unsupported list and later joined into one path.
            foreach (var entity in Boundary)
            {
                var boundary = new List<EntityObject>();
                switch (entity.Type)
                {
                    case EntityType.LightWeightPolyline:
                        var lwPolyline = (LwPolyline)entity;
                        if (lwPolyline.IsClosed)
                        {
                            // A closed LwPolyline goes into the path as the same object, not a
                            // copy; circles and ellipses are cloned.
                            boundary = new List<EntityObject> { entity };
                            // External|Polyline|Derived marks an outer polyline path, and
                            // outermost replaces External with Outermost for holes.
                            var path = new HatchBoundaryPath(boundary) { PathType = HatchBoundaryPathTypeFlags.External | HatchBoundaryPathTypeFlags.Polyline | HatchBoundaryPathTypeFlags.Derived };
                            if (outermost)
                            {
                                path.PathType = HatchBoundaryPathTypeFlags.Polyline | HatchBoundaryPathTypeFlags.Derived | HatchBoundaryPathTypeFlags.Outermost;
                            }
                            hatch.BoundaryPaths.Add(path);
                        }
                        else
                        {
                            // An open LwPolyline is broken into segments so that it can join the
                            // combined loop at the end.
                            unsupported.AddRange(lwPolyline.Explode());
                        }
                        break;
                    case EntityType.Polyline:
                        var polyline = (Polyline)entity;
                        if (polyline.IsClosed)
                        {
                            // The closed Polyline is rebuilt as an LwPolyline from each vertex's
                            // X, Y and bulge, so Z values are dropped.
                            var vertexes = new List<LwPolylineVertex>();
                            foreach (var ver in polyline.Vertexes)
                            {
                                vertexes.Add(new LwPolylineVertex(ver.Position.X, ver.Position.Y));
                                vertexes[vertexes.Count - 1].Bulge = ver.Bulge;
                            }
                            var lw = new LwPolyline();
                            lw.Vertexes = vertexes;
                            lw.IsClosed = true;
                            boundary = new List<EntityObject>();
                            boundary.Add(lw);
                            var path = new HatchBoundaryPath(boundary) { PathType = HatchBoundaryPathTypeFlags.External | HatchBoundaryPathTypeFlags.Polyline | HatchBoundaryPathTypeFlags.Derived };
                            if (outermost)
                            {
                                path.PathType = HatchBoundaryPathTypeFlags.Polyline | HatchBoundaryPathTypeFlags.Derived | HatchBoundaryPathTypeFlags.Outermost;
                            }
                            hatch.BoundaryPaths.Add(path);
                        }
                        else// Not Supported Entities 
                        {
                            unsupported.AddRange(polyline.Explode());
                        }
                        break;
                    case EntityType.Spline:
                        var spline = (Spline)entity;
                        if (spline.IsClosed)
                        {
                            boundary = new List<EntityObject>();
                            boundary.Add(entity);
                            // A closed spline stays a spline path without the Polyline flag.
                            var path = new HatchBoundaryPath(boundary) { PathType = HatchBoundaryPathTypeFlags.External | HatchBoundaryPathTypeFlags.Derived };
                            if (outermost)
                            {
                                path.PathType = HatchBoundaryPathTypeFlags.Derived | HatchBoundaryPathTypeFlags.Outermost;
                            }
                            hatch.BoundaryPaths.Add(path);
                        }
                        else// Not Supported Entities 
                        {
                            // The precision comes from the ratio of the tolerances:
                            // CtrlPointTolerance 0.01 and FitTolerance 0.0001 give 100/10 = 10. A
                            // ratio below 10 truncates to 0, and 100 is used instead.
                            int prec = (int)(spline.CtrlPointTolerance / spline.FitTolerance / 10.0);
                            if (prec == 0) prec = 100;
                            unsupported.AddRange(spline.ToPolyline(prec).Explode());
                        }
                        break;
                    // A circle is always closed, so it always becomes its own path, built from a
                    // clone.
                    case EntityType.Circle:
                        boundary = new List<EntityObject>();
                        boundary.Add((EntityObject)(entity.Clone()));
                        var path1 = new HatchBoundaryPath(boundary) { PathType = HatchBoundaryPathTypeFlags.External | HatchBoundaryPathTypeFlags.Derived };
                        if (outermost)
                        {
                            path1.PathType = HatchBoundaryPathTypeFlags.Derived | HatchBoundaryPathTypeFlags.Outermost;
                        }
                        hatch.BoundaryPaths.Add(path1);
                        break;
                    case EntityType.Ellipse:
                        boundary = new List<EntityObject>();
                        // Only a full ellipse becomes its own path; a partial ellipse is turned
                        // into line and arc pieces that join the combined loop.
                        if (((Ellipse)entity).IsFullEllipse)
                        {
                            boundary.Add((EntityObject)(entity.Clone()));
                            var path = new HatchBoundaryPath(boundary) { PathType = HatchBoundaryPathTypeFlags.External | HatchBoundaryPathTypeFlags.Derived };
                            if (outermost)
                            {
                                path.PathType = HatchBoundaryPathTypeFlags.Derived | HatchBoundaryPathTypeFlags.Outermost;
                            }
                            hatch.BoundaryPaths.Add(path);
                        }
                        else// Not Supported Entities 
                        {
                            unsupported.AddRange(MathHelper.ToLineArcEntities((EntityObject)(entity.Clone()), 20, true)); // Convert to Line and Arcs
                        }
                        break;
                    // Lines, arcs and any other entity type are cloned into the combined loop,
                    // since none of them is closed by itself.
                    case EntityType.Line:
                        unsupported.Add((EntityObject)(entity.Clone()));
                        break;
                    case EntityType.Arc:
                        unsupported.Add((EntityObject)(entity.Clone()));
                        break;
                    default:
                        unsupported.Add((EntityObject)(entity.Clone()));
                        break;
                }
            }
            // The converted and the not supported boundary entities are processed together since are an incomplete boundary
            if (unsupported.Count>0)
            {
                // All open pieces go into a single LwPolyline, so four Line entities forming a
                // rectangle give one path rather than four.
                var pol = new LwPolyline(unsupported, true, 100);
                // Closing is forced, so the first and last points are joined even when the pieces
                // did not meet there.
                pol.IsClosed = true;
                var list = new List<EntityObject>();
                list.Add(pol);
                var path = new HatchBoundaryPath(list) { PathType = HatchBoundaryPathTypeFlags.External | HatchBoundaryPathTypeFlags.Polyline | HatchBoundaryPathTypeFlags.Derived };
                if (outermost)
                {
                    path.PathType = HatchBoundaryPathTypeFlags.Polyline | HatchBoundaryPathTypeFlags.Derived | HatchBoundaryPathTypeFlags.Outermost;
                }
                hatch.BoundaryPaths.Add(path);
            }
            return;
        }
    }
}
