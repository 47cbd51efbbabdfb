/*
 * Builds drawing entities (closed polylines for polygons, slots and rectangles, plus points,
 * lines, multilines, text, multiline text, 3D faces, rays, construction lines and block inserts)
 * and table records (layers, text styles, blocks) in the document held in m_DXFdoc. The entity
 * methods resolve layer and linetype names by falling back to the document's current ones. They
 * build the entity with the document's current settings and reject empty results by returning
 * null. Before the document is changed they raise myDXF.OnBeforeDrawingChanged, unless
 * Global.StopBeforeDrawingChangedEvent is set. They then call m_DXFdoc.AddEntity and raise
 * OnDrawingChanged, so listeners are notified both before and after the change.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LorveLia.Blocks;
using LorveLia.Entities;
using LorveLia.Objects;
using LorveLia.Tables;

namespace LorveLia
{
    public partial class LorveLiaControl : UserControl
    {
        #region Draw Methods

        /// <summary>
        /// Builds a regular polygon on a circle of Radius around Center, with the first vertex at
        /// Rotation degrees. With AddToDrawing false the polyline is returned without being added
        /// to the document.
        /// </summary>
        public EntityObject AddPolygon(Vector2 Center, double Radius, short Sides, double Rotation = 0, bool Circumscribed = false, short ACIColor = 256, string LayerName = "", string LineTypeName = "", bool AddToDrawing = true)
        {
            // Fewer than three sides cannot enclose an area, so null is returned.
            if (Sides <= 2)
                return null;
            if (Radius <= 0.0)
                return null;
            EntityObject result = null;
            if (m_DXFdoc == null) return null;
            // An empty or null name means "use the document's current layer"; the linetype follows
            // the same rule on the next line.
            if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
            if (LineTypeName == "" || LineTypeName == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;
            // A name that is not in the layer table also falls back to the current layer, so the
            // entity never receives a null layer from this lookup.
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
                LwPolyline newEntity;
                List<LwPolylineVertex> vertexes = new List<LwPolylineVertex>();
                // Angular step between neighbouring vertices in radians, for example 6 sides gives
                // 60° (about 1.0472 rad).
                double t_deltaAngle = 360.0 / Sides * MathHelper.DegToRad;

                Rotation *= MathHelper.DegToRad;

                // In circumscribed mode Radius is the distance from the centre to the middle of
                // each side. For Sides=4 and Radius=10 the step is 90°, so the vertex radius
                // becomes 10/cos(45°) ≈ 14.142. The half-step rotation places the vertices at 45°,
                // 135° and so on, which keeps the side midpoints at distance 10 on the main axes.
                if (Circumscribed)
                {
                    Radius = Radius / Math.Cos(t_deltaAngle / 2);
                    Rotation += t_deltaAngle / 2;
                }

                // Vertex i lies at angle step*i + Rotation, so the vertices run counterclockwise
                // and closing the polyline joins the last vertex back to the first.
                for (double i = 0; i < Sides; i++)
                {
                    vertexes.Add(new LwPolylineVertex(new Vector2(Center.X + Radius * Math.Cos((t_deltaAngle * i) + Rotation),
                                                                   Center.Y + Radius * Math.Sin((t_deltaAngle * i) + Rotation))));
                }

                newEntity = new LwPolyline(vertexes)
                {
                    Elevation = m_DXFdoc.CurrentElevation,
                    Thickness = m_DXFdoc.CurrentThickness,
                    Color = AciColor.FromCadIndex(ACIColor),
                    StartWidth = 0.0,
                    EndWidth = 0.0,
                    LinetypeScale = m_DXFdoc.CurrentLineTypeScale,
                    Layer = m_DXFdoc.Layers[LayerName],
                    Linetype = m_DXFdoc.Linetypes[LineTypeName],
                    IsClosed = true
                };
                // A polyline whose total length is zero is not returned or added.
                if (newEntity.Lenght == 0)
                    return result;
                result = newEntity;
                if (AddToDrawing)
                {
                    // The before-change notification must precede AddEntity so listeners can
                    // capture the drawing's state before it is modified.
                    if (!Global.StopBeforeDrawingChangedEvent)
                        myDXF.OnBeforeDrawingChanged();
                    m_DXFdoc.AddEntity(newEntity);
                    OnDrawingChanged();
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a regular polygon from one of its sides. The side is given by two points, and the
        /// polygon lies to the left of the direction from SideStartPoint to SideEndPoint.
        /// </summary>
        public EntityObject AddPolygon(Vector2 SideStartPoint, Vector2 SideEndPoint, short Sides, short ACIColor = 256, string LayerName = "", string LineTypeName = "", bool AddToDrawing = true)
        {
            // The Sides guard also keeps the divisor Sides-2 used further down from being zero or
            // negative.
            if (Sides <= 2)
                return null;
            EntityObject result = null;
            if (m_DXFdoc == null) return null;
            if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
            if (LineTypeName == "" || LineTypeName == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;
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
                // We find the polygon lenght, the center and the radius
                double t_Lenght = Vector2.Distance(SideStartPoint, SideEndPoint);
                // The angle is used as the direction of the side, with cos and sin applied to it,
                // and is shifted by 90° to reach the centre.
                double t_Rotation = Vector2.Angle(SideStartPoint, SideEndPoint);
                Vector2 t_VtxMidPoint = Vector2.MidPoint(SideStartPoint, SideEndPoint);
                // Distance from the side's midpoint to the centre, which is the inradius. For a
                // 10-unit side of a square it is 10/(2*tan 45°) = 5.
                double t_DeltaMPtoCenter = t_Lenght / (2 * Math.Tan(Math.PI / Sides));
                Vector2 t_Center = t_VtxMidPoint + new Vector2(t_DeltaMPtoCenter * Math.Cos(t_Rotation + (Math.PI / 2.0)), t_DeltaMPtoCenter * Math.Sin(t_Rotation + (Math.PI / 2.0)));
                LwPolyline newEntity;
                List<LwPolylineVertex> vertexes = new List<LwPolylineVertex>();
                // Circumradius, taken as the distance from a known vertex (the side's start) to
                // the computed centre.
                double t_RadiusFinal = Vector2.Distance(SideStartPoint, t_Center);
                double t_deltaAngle = (360.0 / Sides) * MathHelper.DegToRad;
                // Subtracting step/L, which equals step*(Sides-2)/4, turns the first vertex onto
                // SideEndPoint. For side (0,0)→(10,0) with Sides=4: centre is (5,5), radius ≈
                // 7.071, rotation 0°-45°, giving vertices (10,0), (10,10), (0,10), (0,0). For
                // Sides=3 the shift is 30°, and the vertices at -30° and 210° land on (10,0) and
                // (0,0).
                double L = 4.0 / (Sides - 2);
                t_Rotation = t_Rotation - t_deltaAngle / L;

                for (double i = 0; i < Sides; i++)
                {
                    vertexes.Add(new LwPolylineVertex(new Vector2(t_Center.X + t_RadiusFinal * Math.Cos((t_deltaAngle * i) + t_Rotation),
                                                                   t_Center.Y + t_RadiusFinal * Math.Sin((t_deltaAngle * i) + t_Rotation))));
                }

                newEntity = new LwPolyline(vertexes)
                {
                    Elevation = m_DXFdoc.CurrentElevation,
                    Thickness = m_DXFdoc.CurrentThickness,
                    Color = AciColor.FromCadIndex(ACIColor),
                    StartWidth = 0.0,
                    EndWidth = 0.0,
                    LinetypeScale = m_DXFdoc.CurrentLineTypeScale,
                    Layer = m_DXFdoc.Layers[LayerName],
                    Linetype = m_DXFdoc.Linetypes[LineTypeName],
                    IsClosed = true
                };
                if (newEntity.Lenght == 0)
                    return result;
                result = newEntity;
                if (AddToDrawing)
                {
                    if (!Global.StopBeforeDrawingChangedEvent)
                        myDXF.OnBeforeDrawingChanged();
                    m_DXFdoc.AddEntity(newEntity);
                    OnDrawingChanged();
                }
            }
            return result;
        }

        /// <summary>
        /// Adds a text style to the document's table and returns it. It returns null when no
        /// document is loaded, or reports an error through OnError when the name is already taken.
        /// </summary>
        public TextStyle AddTextStyle(string TextStyleName, string FontFileName)
        {
            TextStyle result = null;
            if (m_DXFdoc != null)
            {
                // Duplicate names are rejected before the style object is created, so the existing
                // entry is left untouched.
                if (m_DXFdoc.TextStyles.Contains(TextStyleName))
                {
                    OnError(new ErrorEventArgs((int)DxfErrorEventCodes.TextStyleAlreadeExist, "Text style already exists."));
                    return result;
                }
                TextStyle newTextStyle = new TextStyle(TextStyleName, FontFileName);
                m_DXFdoc.TextStyles.Add(newTextStyle);
                result = newTextStyle;
            }
            return result;
        }

        /// <summary>
        /// Adds a layer coloured by the given ACI index (7 by default) and returns it. It returns
        /// null if there is no document or if the name already exists, in which case OnError is
        /// also raised.
        /// </summary>
        public Layer AddLayer(string LayerName, short AciColor = 7)
        {
            Layer result = null;
            if (m_DXFdoc != null)
            {
                if (m_DXFdoc.Layers.Contains(LayerName))
                {
                    OnError(new ErrorEventArgs((int)DxfErrorEventCodes.LayerAlreadeExist, "Layer already exists."));
                    return result;
                }
                // The type is qualified with its namespace because the parameter named AciColor
                // hides the AciColor type inside this method.
                Layer newLayer = new Layer(LayerName) { Color = LorveLia.AciColor.FromCadIndex(AciColor) };
                m_DXFdoc.Layers.Add(newLayer);
                result = newLayer;
            }
            return result;
        }

        /// <summary>
        /// Creates a block from clones of the given entities and registers it in the document's
        /// block table. The caller's entities stay unchanged and are not added to the block
        /// themselves.
        /// </summary>
        public Block AddBlock(string BlockName, Vector3 Origin, List<EntityObject> Entities, string LayerName = "")
        {
            Block result = null;
            if (Entities == null)
                return null;
            if (m_DXFdoc == null) return null;
            if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
            if (m_DXFdoc.Layers[LayerName] == null)
            {
                LayerName = m_DXFdoc.CurrentLayer;
            }
            if (m_DXFdoc != null)
            {
                Block newBlock = new Block(BlockName)
                {
                    Origin = Origin,
                    Layer = m_DXFdoc.Layers[LayerName]
                };
                // Links the block record to the layout named by ActiveLayout. If no layout
                // matches, the record's layout is left as the Block constructor set it.
                foreach (Layout item in m_DXFdoc.Layouts)
                {
                    if (item.Name == m_DXFdoc.ActiveLayout)
                    {
                        newBlock.Record.Layout = item;
                        break;
                    }
                }
                // Handles for the cloned objects start from a random value between 10000 and 99999
                // and count upward. For example a start of 20000 gives the first entity handle
                // 20001, written in hex as "4E21".
                long handleValue = new Random().Next(10000, 100000);
                newBlock.Entities.Clear();
                foreach (EntityObject item in Entities)
                {
                    // Each entity is cloned so the block owns its own copies, and each clone gets
                    // a fresh handle in place of the one copied from the source.
                    EntityObject entityClone = (EntityObject)item.Clone();
                    handleValue++;
                    entityClone.Handle = handleValue.ToString("X");
                    // Vertices of a Polyline get their own handles too, taken from the same
                    // counter right after their parent entity's handle.
                    if (entityClone.Type == EntityType.Polyline)
                    {
                        Polyline polyline = (Polyline)entityClone;
                        foreach (PolylineVertex vertex in polyline.Vertexes)
                        {
                            handleValue++;
                            vertex.Handle = handleValue.ToString("X");
                        }
                    }
                    newBlock.Entities.Add(entityClone);
                }
                // The flag suppresses before-change notifications while the block is being
                // registered. It is set back to false afterwards, and no OnDrawingChanged is
                // raised for a block.
                Global.StopBeforeDrawingChangedEvent = true;
                m_DXFdoc.Blocks.Add(newBlock);
                Global.StopBeforeDrawingChangedEvent = false;
                result = newBlock;
            }
            return result;
        }

        /// <summary>
        /// Adds a point at Position on the resolved layer and always adds it to the document; there
        /// is no AddToDrawing option here.
        /// </summary>
        public EntityObject AddPoint(Vector3 Position, short ACIColor = 256, string LayerName = "")
        {
            EntityObject result = null;
            if (m_DXFdoc == null) return null;
            if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
            if (m_DXFdoc.Layers[LayerName] == null)
            {
                LayerName = m_DXFdoc.CurrentLayer;
            }
            if (m_DXFdoc != null)
            {
                Point newEntity = new Point
                {
                    Position = Position,
                    Color = AciColor.FromCadIndex(ACIColor),
                    Layer = m_DXFdoc.Layers[LayerName],
                };
                if (!Global.StopBeforeDrawingChangedEvent)
                    myDXF.OnBeforeDrawingChanged();
                m_DXFdoc.AddEntity(newEntity);
                result = newEntity;
                OnDrawingChanged();
            }
            return result;
        }

        /// <summary>
        /// Builds a horizontal slot, a rectangle with semicircular ends, inside the box spanned by
        /// StartPoint and EndPoint. The arc radius is half the box height.
        /// </summary>
        public EntityObject AddSlot(Vector2 StartPoint, Vector2 EndPoint, short ACIColor = 256, string LayerName = "", string LineTypeName = "", bool AddToDrawing = true)
        {
            EntityObject result = null;
            if (m_DXFdoc == null) return null;
            if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
            if (LineTypeName == "" || LineTypeName == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;
            if (m_DXFdoc.Layers[LayerName] == null)
            {
                LayerName = m_DXFdoc.CurrentLayer;
            }
            if (m_DXFdoc.Linetypes[LineTypeName] == null)
            {
                LineTypeName = m_DXFdoc.CurrentLineTypeName;
            }
            Vector2 slotStart = StartPoint;
            Vector2 slotEnd = EndPoint;
            // Identical start and end points produce no slot, and null is returned.
            if (m_DXFdoc != null && slotStart != slotEnd)
            {
                //Radio he inverse (solo el signo)
                double bulge = Math.Sign((slotEnd.X - slotStart.X) * (slotEnd.Y - slotStart.Y));

                // Example: start (0,0), end (10,4) gives radius 2 and corners p1 (2,0), p2 (8,0),
                // p3 (2,4), p4 (8,4). The straight edges run between x=2 and x=8, and the arcs
                // close the ends at x=0 and x=10.
                double radius = Math.Abs((slotEnd.Y - slotStart.Y) / 2.0);
                Vector2 p1 = new Vector2(slotStart.X + radius, slotStart.Y);
                Vector2 p2 = new Vector2(slotEnd.X - radius, slotStart.Y);
                Vector2 p3 = new Vector2(slotStart.X + radius, slotEnd.Y);
                Vector2 p4 = new Vector2(slotEnd.X - radius, slotEnd.Y);

                if ((slotEnd.X - slotStart.X) > 0) //hacia la derecha
                {
                    // When the box is narrower than the height, the straight part would have
                    // negative length, so all four corners collapse to one point and the vertex
                    // list ends up with a single vertex.
                    if (Math.Abs(slotEnd.X - slotStart.X) < 2 * radius)
                    {
                        p1 = new Vector2(slotStart.X + radius, slotEnd.Y - radius);
                        p2 = p1;
                        p3 = p1;
                        p4 = p3;
                    }
                }
                else //hacia la izquierda
                {
                    // With a zero width the else branch is taken; the width is then below 2*radius
                    // for any non-zero height, so the corners collapse as above.
                    if (Math.Abs(slotEnd.X - slotStart.X) < 2 * radius)
                    {
                        p1 = new Vector2(slotStart.X - radius, slotEnd.Y - radius);
                        p2 = p1;
                        p3 = p1;
                        p4 = p3;
                    }
                    else
                    {
                        // Drawing leftward swaps the sign of the radius offsets, so p1 and p3 stay
                        // at the start side and p2 and p4 at the end side.
                        p1 = new Vector2(slotStart.X - radius, slotStart.Y);
                        p2 = new Vector2(slotEnd.X + radius, slotStart.Y);
                        p3 = new Vector2(slotStart.X - radius, slotEnd.Y);
                        p4 = new Vector2(slotEnd.X + radius, slotEnd.Y);
                    }
                }
                List<LwPolylineVertex> vertexes = new List<LwPolylineVertex>();
                vertexes.Add(new LwPolylineVertex(p1.X, p1.Y));
                // Corners that coincide with the previous vertex are skipped, so no zero-length
                // segments are produced.
                if (Vector2.Distance(p1, p2) != 0)
                    vertexes.Add(new LwPolylineVertex(p2.X, p2.Y));
                // The bulge sits on the vertex that ends the bottom edge, which turns the segment
                // from it to p4 into the end arc.
                vertexes[vertexes.Count - 1].Bulge = bulge;
                if (Vector2.Distance(p2, p4) != 0)
                    vertexes.Add(new LwPolylineVertex(p4.X, p4.Y));
                if (Vector2.Distance(p4, p3) != 0)
                    vertexes.Add(new LwPolylineVertex(p3.X, p3.Y));
                // The bulge on the last vertex turns the closing segment back to p1 into the arc
                // at the start side.
                vertexes[vertexes.Count - 1].Bulge = bulge;
                LwPolyline newEntity = new LwPolyline(vertexes)
                {
                    Elevation = m_DXFdoc.CurrentElevation,
                    Thickness = m_DXFdoc.CurrentThickness,
                    Color = AciColor.FromCadIndex(ACIColor),
                    StartWidth = 0.0,
                    EndWidth = 0.0,
                    LinetypeScale = m_DXFdoc.CurrentLineTypeScale,
                    Layer = m_DXFdoc.Layers[LayerName],
                    Linetype = m_DXFdoc.Linetypes[LineTypeName],
                    IsClosed = true
                };
                if (newEntity.Lenght == 0)
                    return result;
                result = newEntity;
                if (AddToDrawing)
                {
                    if (!Global.StopBeforeDrawingChangedEvent)
                        myDXF.OnBeforeDrawingChanged();
                    m_DXFdoc.AddEntity(newEntity);
                    OnDrawingChanged();
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a closed rectangle from two opposite corners, with optional rounded corners. A
        /// negative FilletRadius reverses the arc direction.
        /// </summary>
        public EntityObject AddRectangle(Vector2 StartPoint, Vector2 EndPoint, double FilletRadius = 0, short ACIColor = 256, string LayerName = "", string LineTypeName = "", bool AddToDrawing = true)
        {
            EntityObject result = null;
            if (m_DXFdoc == null) return null;
            if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
            if (LineTypeName == "" || LineTypeName == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;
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
                List<LwPolylineVertex> vertexes = new List<LwPolylineVertex>();

                var p1 = StartPoint;
                var p2 = EndPoint;

                // A zero radius, or a side no longer than twice the radius, falls back to four
                // sharp corners. This keeps every straight edge of the filleted shape at a
                // positive length.
                if (FilletRadius == 0 || Math.Abs(p2.X - p1.X) <= Math.Abs(FilletRadius * 2) ||
                    Math.Abs(p2.Y - p1.Y) <= Math.Abs(FilletRadius * 2))
                {
                    vertexes.Add(new LwPolylineVertex(p1.X, p1.Y));
                    vertexes.Add(new LwPolylineVertex(p1.X, p2.Y));
                    vertexes.Add(new LwPolylineVertex(p2.X, p2.Y));
                    vertexes.Add(new LwPolylineVertex(p2.X, p1.Y));
                }
                else
                {
                    // tan(π/8) ≈ 0.4142 is the bulge of a 90° arc, since bulge = tan(angle/4).
                    double bulge = Math.Tan(Math.PI / 8);
                    if (FilletRadius < 0)
                        bulge = -bulge;

                    double deltaX = Math.Abs(FilletRadius);
                    double deltaY = Math.Abs(FilletRadius);

                    // The offsets point from each corner toward the inside of the rectangle, so
                    // they are negative along an axis where p1 lies beyond p2.
                    if (p1.X > p2.X)
                        deltaX = -deltaX;
                    if (p1.Y > p2.Y)
                        deltaY = -deltaY;
                    // Offsets of opposite signs reverse the direction the vertices are walked, so
                    // the bulge sign is flipped to keep the arcs on the same side.
                    if (deltaX != deltaY)
                        bulge = -bulge;

                    // Example: p1 (0,0), p2 (10,6), radius 1 gives vertices (1,0), (9,0)b, (10,1),
                    // (10,5)b, (9,6), (1,6)b, (0,5), (0,1)b. Each vertex marked b carries the
                    // bulge for the arc to the next vertex.
                    vertexes.Add(new LwPolylineVertex(p1.X + deltaX, p1.Y, 0));
                    vertexes.Add(new LwPolylineVertex(p2.X - deltaX, p1.Y, bulge));

                    vertexes.Add(new LwPolylineVertex(p2.X, p1.Y + deltaY, 0));
                    vertexes.Add(new LwPolylineVertex(p2.X, p2.Y - deltaY, bulge));

                    vertexes.Add(new LwPolylineVertex(p2.X - deltaX, p2.Y, 0));
                    vertexes.Add(new LwPolylineVertex(p1.X + deltaX, p2.Y, bulge));

                    vertexes.Add(new LwPolylineVertex(p1.X, p2.Y - deltaY, 0));
                    vertexes.Add(new LwPolylineVertex(p1.X, p1.Y + deltaY, bulge));
                }

                LwPolyline newEntity = new LwPolyline(vertexes)
                {
                    Elevation = m_DXFdoc.CurrentElevation,
                    Thickness = m_DXFdoc.CurrentThickness,
                    Color = AciColor.FromCadIndex(ACIColor),
                    StartWidth = 0.0,
                    EndWidth = 0.0,
                    LinetypeScale = m_DXFdoc.CurrentLineTypeScale,
                    Layer = m_DXFdoc.Layers[LayerName],
                    Linetype = m_DXFdoc.Linetypes[LineTypeName],
                    IsClosed = true
                };
                //Si la distancia recorrida es 0.0 no se añade al documento
                if (newEntity.Lenght == 0)
                    return result;
                if (AddToDrawing)
                {
                    if (!Global.StopBeforeDrawingChangedEvent)
                        myDXF.OnBeforeDrawingChanged();
                    m_DXFdoc.AddEntity(newEntity);
                    OnDrawingChanged();
                }
                result = newEntity;
            }
            return result;
        }

        /// <summary>
        /// Places a reference to an existing block at Position. Returns null when the name is
        /// blank, and raises OnError when the block is missing. BlockName must not be null because
        /// Trim is called on it.
        /// </summary>
        public EntityObject AddInsert(string BlockName, Vector3 Position, double Rotation = 0, Vector3 Scale = default(Vector3), short ACIColor = 256, string LayerName = "", string LineTypeName = "", bool AddToDrawing = true)
        {
            EntityObject result = null;
            if (BlockName.Trim() == "") return result;
            if (m_DXFdoc != null)
            {
                // A zero scale is replaced by unit scale so the inserted block does not collapse
                // to a point.
                if (Scale == Vector3.Zero)
                    Scale = Vector3.Unit;
                Block tableBlock = m_DXFdoc.Blocks[BlockName];
                // The insert is built from a clone of the table's block, not from the table entry
                // itself.
                Block blockClone = tableBlock == null ? null : (Block)tableBlock.Clone();
                if (blockClone == null)
                {
                    OnError(new ErrorEventArgs((int)DxfErrorEventCodes.BlockNotFound, "Block not found"));
                    return null;
                }
                // Layer and linetype are resolved only after the block lookup succeeds.
                if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
                if (LineTypeName == "" || LineTypeName == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;
                if (m_DXFdoc.Layers[LayerName] == null)
                {
                    LayerName = m_DXFdoc.CurrentLayer;
                }
                if (m_DXFdoc.Linetypes[LineTypeName] == null)
                {
                    LineTypeName = m_DXFdoc.CurrentLineTypeName;
                }
                Insert newEntity = new Insert(blockClone)
                {
                    Position = Position,
                    Scale = Scale,
                    Rotation = Rotation,
                    Color = AciColor.FromCadIndex(ACIColor),
                    Layer = m_DXFdoc.Layers[LayerName],
                    Linetype = m_DXFdoc.Linetypes[LineTypeName],
                };
                if (AddToDrawing)
                {
                    if (!Global.StopBeforeDrawingChangedEvent)
                        myDXF.OnBeforeDrawingChanged();
                    m_DXFdoc.AddEntity(newEntity);
                    OnDrawingChanged();
                }
                result = newEntity;
            }
            return result;
        }

        /// <summary>
        /// Adds a 3D face from four corner points, with no validation of the corners; the face is
        /// always added to the document.
        /// </summary>
        public EntityObject AddFace3D(Vector3 FirstVertex,Vector3 SecondVertex,Vector3 ThirdVertex,Vector3 FourthVertex, short ACIColor = 256, string LayerName = "", string LineTypeName = "")
        {
            EntityObject result = null;
            if (m_DXFdoc != null)
            {
                if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
                if (LineTypeName == "" || LineTypeName == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;
                if (m_DXFdoc.Layers[LayerName] == null)
                {
                    LayerName = m_DXFdoc.CurrentLayer;
                }
                if (m_DXFdoc.Linetypes[LineTypeName] == null)
                {
                    LineTypeName = m_DXFdoc.CurrentLineTypeName;
                }
                Face3D newEntity = new Face3D
                {
                    FirstVertex = FirstVertex,
                    SecondVertex = SecondVertex,
                    ThirdVertex = ThirdVertex,
                    FourthVertex = FourthVertex,
                    Color = AciColor.FromCadIndex(ACIColor),
                    Layer = m_DXFdoc.Layers[LayerName],
                    Linetype = m_DXFdoc.Linetypes[LineTypeName],
                };
                if (!Global.StopBeforeDrawingChangedEvent)
                    myDXF.OnBeforeDrawingChanged();
                m_DXFdoc.AddEntity(newEntity);
                OnDrawingChanged();
                result = newEntity;
            }
            return result;
        }

        /// <summary>
        /// Adds single-line text. Text that is empty or only whitespace gives null.
        /// </summary>
        public EntityObject AddText(string Text, Vector3 Position, Vector3 AlignmentPoint, double Height = 2.5, double Rotation = 0, TextAlignment TextAlignment = TextAlignment.BaselineLeft, string StyleName = "", short ACIColor = 256, string LayerName = "", string LineTypeName = "")
        {
            EntityObject result = null;
            if (Text.Trim() == "") return result;
            if (m_DXFdoc != null)
            {
                if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
                if (LineTypeName == "" || LineTypeName == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;
                if (m_DXFdoc.Layers[LayerName] == null)
                {
                    LayerName = m_DXFdoc.CurrentLayer;
                }
                if (m_DXFdoc.Linetypes[LineTypeName] == null)
                {
                    LineTypeName = m_DXFdoc.CurrentLineTypeName;
                }
                if (StyleName == "" || StyleName == null) StyleName = m_DXFdoc.CurrentTextStyle;
                // A style name that is not in the table falls back to the document's current text
                // style.
                if (!m_DXFdoc.TextStyles.TryGetValue(StyleName, out TextStyle textStyle))
                {
                    textStyle = m_DXFdoc.TextStyles[m_DXFdoc.CurrentTextStyle];
                }
                Text newEntity = new Text
                {
                    Value = Text,
                    Position = Position,
                    AlignmentPoint = Position,
                    Height = Height,
                    Rotation = Rotation,
                    Color = AciColor.FromCadIndex(ACIColor),
                    Style = textStyle,
                    Alignment = TextAlignment,
                    Layer = m_DXFdoc.Layers[LayerName],
                    Linetype = m_DXFdoc.Linetypes[LineTypeName],
                };
                // Only Aligned and Fit use the separate AlignmentPoint argument; for every other
                // alignment that argument is ignored.
                if (TextAlignment == TextAlignment.Aligned || TextAlignment == TextAlignment.Fit)
                {
                    newEntity.AlignmentPoint = AlignmentPoint;
                }
                if (!Global.StopBeforeDrawingChangedEvent)
                    myDXF.OnBeforeDrawingChanged();
                m_DXFdoc.AddEntity(newEntity);
                OnDrawingChanged();
                result = newEntity;
            }
            return result;
        }

        /// <summary>
        /// Adds multiline text that wraps at RectangleWidth and is anchored by AttachmentPoint. The
        /// style is resolved the same way as in AddText, and no linetype is assigned.
        /// </summary>
        public EntityObject AddMText(string Text, Vector3 Position, double RectangleWidth, MTextAttachmentPoint AttachmentPoint = MTextAttachmentPoint.TopLeft, double Height = 2.5, double Rotation = 0, string StyleName = "", short ACIColor = 256, string LayerName = "")
        {
            EntityObject result = null;
            if (Text.Trim() == "") return result;
            if (m_DXFdoc != null)
            {
                if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
                if (m_DXFdoc.Layers[LayerName] == null)
                {
                    LayerName = m_DXFdoc.CurrentLayer;
                }
                if (StyleName == "" || StyleName == null) StyleName = m_DXFdoc.CurrentTextStyle;
                if (!m_DXFdoc.TextStyles.TryGetValue(StyleName, out TextStyle textStyle))
                {
                    textStyle = m_DXFdoc.TextStyles[m_DXFdoc.CurrentTextStyle];
                }
                MText newEntity = new MText
                {
                    Value = Text,
                    Position = Position,
                    RectangleWidth = RectangleWidth,
                    AttachmentPoint = AttachmentPoint,
                    Height = Height,
                    Rotation = Rotation,
                    Color = AciColor.FromCadIndex(ACIColor),
                    Style = textStyle,
                    Layer = m_DXFdoc.Layers[LayerName],
                };

                if (!Global.StopBeforeDrawingChangedEvent)
                    myDXF.OnBeforeDrawingChanged();
                m_DXFdoc.AddEntity(newEntity);
                OnDrawingChanged();
                result = newEntity;
            }
            return result;
        }

        /// <summary>
        /// Adds a ray from Origin along Direction, taking both as given without checking the
        /// direction vector.
        /// </summary>
        public EntityObject AddRay(Vector3 Origin, Vector3 Direction, short ACIColor = 256, string LayerName = "", string LineTypeName = "")
        {
            EntityObject result = null;
            if (m_DXFdoc != null)
            {
                if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
                if (LineTypeName == "" || LineTypeName == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;
                if (m_DXFdoc.Layers[LayerName] == null)
                {
                    LayerName = m_DXFdoc.CurrentLayer;
                }
                if (m_DXFdoc.Linetypes[LineTypeName] == null)
                {
                    LineTypeName = m_DXFdoc.CurrentLineTypeName;
                }
                Ray newEntity = new Ray
                {
                    Origin = Origin,
                    Direction = Direction,
                    Color = AciColor.FromCadIndex(ACIColor),
                    Layer = m_DXFdoc.Layers[LayerName],
                    Linetype = m_DXFdoc.Linetypes[LineTypeName],
                };
                if (!Global.StopBeforeDrawingChangedEvent)
                    myDXF.OnBeforeDrawingChanged();
                m_DXFdoc.AddEntity(newEntity);
                OnDrawingChanged();
                result = newEntity;
            }
            return result;
        }

        /// <summary>
        /// Adds a construction line through Origin along Direction, with the same name resolution
        /// and notifications as AddRay.
        /// </summary>
        public EntityObject AddXLine(Vector3 Origin, Vector3 Direction, short ACIColor = 256, string LayerName = "", string LineTypeName = "")
        {
            EntityObject result = null;
            if (m_DXFdoc != null)
            {
                if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
                if (LineTypeName == "" || LineTypeName == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;
                if (m_DXFdoc.Layers[LayerName] == null)
                {
                    LayerName = m_DXFdoc.CurrentLayer;
                }
                if (m_DXFdoc.Linetypes[LineTypeName] == null)
                {
                    LineTypeName = m_DXFdoc.CurrentLineTypeName;
                }
                XLine newEntity = new XLine
                {
                    Origin = Origin,
                    Direction = Direction,
                    Color = AciColor.FromCadIndex(ACIColor),
                    Layer = m_DXFdoc.Layers[LayerName],
                    Linetype = m_DXFdoc.Linetypes[LineTypeName],
                };
                if (!Global.StopBeforeDrawingChangedEvent)
                    myDXF.OnBeforeDrawingChanged();
                m_DXFdoc.AddEntity(newEntity);
                OnDrawingChanged();
                result = newEntity;
            }
            return result;
        }

        /// <summary>
        /// Adds a line segment. Coincident endpoints return null before the document is checked.
        /// </summary>
        public EntityObject AddLine(Vector3 StartPoint, Vector3 EndPoint, short ACIColor = 256, string LayerName = "", string LineTypeName = "")
        {
            EntityObject result = null;
            if (Vector3.Distance(StartPoint, EndPoint) == 0.0)
                return result;

            if (m_DXFdoc != null)
            {
                if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
                if (LineTypeName == "" || LineTypeName == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;
                if (m_DXFdoc.Layers[LayerName] == null)
                {
                    LayerName = m_DXFdoc.CurrentLayer;
                }
                if (m_DXFdoc.Linetypes[LineTypeName] == null)
                {
                    LineTypeName = m_DXFdoc.CurrentLineTypeName;
                }
                // The shared Global.handleValue counter is incremented for each line built here
                // and written in hex as the line's handle.
                Global.handleValue++;
                Line newEntity = new Line
                {
                    Handle = Global.handleValue.ToString("X"),
                    StartPoint = StartPoint,
                    EndPoint = EndPoint,
                    Color = AciColor.FromCadIndex(ACIColor),
                    Thickness = m_DXFdoc.CurrentThickness,
                    Layer = m_DXFdoc.Layers[LayerName],
                    LinetypeScale = m_DXFdoc.CurrentLineTypeScale,
                    Linetype = m_DXFdoc.Linetypes[LineTypeName],
                };

                if (!Global.StopBeforeDrawingChangedEvent)
                    myDXF.OnBeforeDrawingChanged();

                // Even a line rejected here has already used a handle value, because the counter
                // was increased before this check.
                if (newEntity.Lenght == 0)
                    return result;

                m_DXFdoc.AddEntity(newEntity);
                result = newEntity;

                OnDrawingChanged();
            }
            return result;
        }

        /// <summary>
        /// Adds a multiline through the given 2D vertices, closed by default. Scale and Closed are
        /// passed to the constructor and also set again as properties.
        /// </summary>
        public EntityObject AddMline(List<Vector2> Vertexes, bool Closed = true, double Scale = 20.0, short ACIColor = 256, string LayerName = "", string LineTypeName = "")
        {
            EntityObject result = null;
            if (m_DXFdoc == null) return null;
            if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
            if (LineTypeName == "" || LineTypeName == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;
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
                MLine newEntity = new MLine(Vertexes, Scale, Closed)
                {
                    Elevation = m_DXFdoc.CurrentElevation,
                    Color = AciColor.FromCadIndex(ACIColor),
                    Scale = Scale,
                    LinetypeScale = m_DXFdoc.CurrentLineTypeScale,
                    Layer = m_DXFdoc.Layers[LayerName],
                    Linetype = m_DXFdoc.Linetypes[LineTypeName],
                    IsClosed = Closed
                };
                //Si la distancia recorrida es 0.0 no se añade al documento
                if (newEntity.Lenght == 0)
                    return result;
                // The entity is always added on success; this method has no AddToDrawing option.
                if (!Global.StopBeforeDrawingChangedEvent)
                    myDXF.OnBeforeDrawingChanged();
                m_DXFdoc.AddEntity(newEntity);
                OnDrawingChanged();
                result = newEntity;
            }
            return result;
        }

        #endregion
    }
}
