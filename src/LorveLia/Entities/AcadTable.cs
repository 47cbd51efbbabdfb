/*
 * Represents a table entity whose content is a block of entities, placed at a position with a
 * scale and a rotation about its normal. Explode turns that content into standalone entities. It
 * builds one matrix from the normal, the rotation, the scale and a unit conversion factor. It then
 * passes each block entity, with that matrix and the offset of position minus block origin, to a
 * per-type Process method that clones and moves it. Entity types without a handler are left out of
 * the result. An end sequence object is created with every instance and receives its handle before
 * the table's own in AsignHandle.
 */
using LorveLia.Units;
using System;
using System.Collections.Generic;

namespace LorveLia.Entities
{
    public class AcadTable : EntityObject
    {
        #region public fields

        /// <summary>
        /// Plain public fields with no validation attached; Clone copies both by value into the new
        /// table.
        /// </summary>
        public Vector3 MinExtension;
        public Vector3 MaxExtension;

        #endregion

        #region private fields

        /// <summary>
        /// Created in each constructor and never replaced, so a table and its end sequence stay
        /// paired for the table's lifetime. Clone gets a new one through the internal constructor
        /// rather than sharing this one.
        /// </summary>
        private readonly EndSequence endSequence;
        private Blocks.Block block;
        private Vector3 position;
        private Vector3 scale;
        private double rotation;
        /// <summary>
        /// Both counts start at 1 and are kept exactly as given, since the setters accept any
        /// value; Clone copies them to the new table.
        /// </summary>
        private int columncount = 1;
        private int rowcount = 1;

        #endregion

        #region constructors

        /// <summary>
        /// Internal constructor.
        /// </summary>
        internal AcadTable()
        : base(EntityType.AcadTable, "ACAD_TABLE")
        {
            this.endSequence = new EndSequence(this);
        }

        /// <summary>
        /// Initializes a new instance of <c>AcadTable</c> with all it's parameters.
        /// </summary>
        /// <param name="block"><see cref="Block">Block</see> of the table.</param>
        public AcadTable(Blocks.Block block)
        : this(block, Vector3.Zero)
        { }

        /// <summary>
        /// Initializes a new instance of <c>AcadTable</c> with all it's parameters.
        /// </summary>
        /// <param name="block"><see cref="Block">Block</see> of the table.</param>
        /// <param name="position">Table <see cref="Vector2">position</see> to be used.</param>
        public AcadTable(Blocks.Block block, Vector2 position)
        : this(block, new Vector3(position.X, position.Y, 0.0))
        { }

        /// <summary>
        /// Initializes a new instance of <c>AcadTable</c> with all it's parameters.
        /// </summary>
        /// <param name="block"><see cref="Block">Block</see> of the table.</param>
        /// <param name="position">Table <see cref="Vector3">position</see> to be used.</param>
        public AcadTable(Blocks.Block block, Vector3 position)
            : base(EntityType.AcadTable, "ACAD_TABLE")
        {
            // A null block is reported through the OnError handler of LorveLiaControl.myDXF, and
            // construction then carries on with the null stored in the field.
            if (block == null)
                LorveLiaControl.myDXF.OnError(new ErrorEventArgs(998, $"Null exception - Parameter: block"));
            this.block = block;
            this.position = position;
            // The scale from new Vector3(1) and a rotation of 0 are written straight to the
            // fields, so the Rotation setter's normalization is not involved here.
            this.scale = new Vector3(1);
            this.rotation = 0.0;
            this.endSequence = new EndSequence(this);
        }

        #endregion

        #region public properties

        public int ColumnCount
        {
            get { return this.columncount; }
            set { this.columncount = value; }
        }

        public int RowCount
        {
            get { return this.rowcount; }
            set { this.rowcount = value; }
        }

        /// <summary>
        /// Gets the <see cref="Blocks.Block">Block</see> of the table.
        /// </summary>
        public Blocks.Block Block
        {
            get { return this.block; }
            // The internal setter lets Clone assign the cloned block to the copy.
            internal set { this.block = value; }
        }

        /// <summary>
        /// Gets and sets the position of the table.
        /// </summary>
        public Vector3 Position
        {
            get { return this.position; }
            set { this.position = value; }
        }

        /// <summary>
        /// Gets and sets the <see cref="Vector3">scale</see> for the table.
        /// </summary>
        public Vector3 Scale
        {
            get { return this.scale; }
            set { this.scale = value; }
        }

        /// <summary>
        /// Gets and sets the table rotation angle in degrees.
        /// </summary>
        public double Rotation
        {
            get { return this.rotation; }
            // Every value set through the property passes through MathHelper.NormalizeAngle. Clone
            // assigns Rotation, so the copy stores the normalized angle, while the constructors
            // write the field without it.
            set { this.rotation = MathHelper.NormalizeAngle(value); }
        }

        /// <summary>
        /// Gets and sets the vertexes end sequence.
        /// </summary>
        internal EndSequence EndSequence
        {
            // Read-only and internal; it returns the same object created by the constructor, which
            // AsignHandle numbers before the table.
            get { return this.endSequence; }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Builds the matrix that maps block coordinates into the table's space. With trans *
        /// point, the scale acts first: the table scale times the factor from the block record's
        /// units to insertionUnits. Next comes the rotation about Z, converted from degrees to
        /// radians, and last the arbitrary axis built from Normal. The offset is not part of the
        /// matrix; callers add it afterward.
        /// </summary>
        private Matrix GetTransformation(DrawingUnits insertionUnits)
        {
            double conversionFactor = UnitHelper.ConversionFactor(this.Block.Record.Units, insertionUnits);
            return MathHelper.ArbitraryAxis(this.Normal)*Matrix.RotationZ(this.rotation*MathHelper.DegToRad)*Matrix.Scale(this.scale*conversionFactor);
        }

        #endregion

        #region overrides

        /// <summary>
        /// The end sequence takes its handle from entityNumber first. The number it returns is what
        /// the table's own base call starts from, and the base result goes back to the caller.
        /// </summary>
        internal override long AsignHandle(long entityNumber)
        {
            entityNumber = this.endSequence.AsignHandle(entityNumber);
            return base.AsignHandle(entityNumber);
        }

        /// <summary>
        /// Creates a new table that is a copy of the current instance.
        /// </summary>
        /// <returns>A new table that is a copy of this instance.</returns>
        public override object Clone()
        {
            // Layer, linetype, color, transparency and the block are cloned, so the copy does not
            // share them with this table. Position, scale, rotation, the row and column counts and
            // the extensions are copied by value.
            AcadTable entity = new AcadTable
            {
                //EntityObject properties
                Layer = (Tables.Layer)this.Layer.Clone(),
                Linetype = (Tables.Linetype)this.Linetype.Clone(),
                Color = (AciColor)this.Color.Clone(),
                Lineweight = this.Lineweight,
                Transparency = (Transparency)this.Transparency.Clone(),
                LinetypeScale = this.LinetypeScale,
                Normal = this.Normal,
                IsVisible = this.IsVisible,
                Position = position,

                //AcadTable properties
                Block = (Blocks.Block)this.block.Clone(),
                Scale = this.scale,
                Rotation = this.rotation,
                ColumnCount = this.columncount,
                RowCount = this.rowcount,
                MinExtension = this.MinExtension,
                MaxExtension = this.MaxExtension,
            };

            // Each extended data entry is cloned into the copy rather than shared between the two
            // tables.
            foreach (XData data in this.XData.Values)
                entity.XData.Add((XData)data.Clone());

            return entity;
        }

        /// <summary>
        /// Explodes the current table into its entities list.
        /// </summary>
        /// <returns>A list of <see cref="EntityObject">entities</see> because an exploded table creates new entities at its very same level discarding the table.</returns>
        public List<EntityObject> Explode()
        {
            // Block entities are only read, never changed; each handler returns either a clone or
            // a newly built entity.
            List<EntityObject> entities = new List<EntityObject>();
            // Explode always converts to DrawingUnits.Unitless, so the matrix scale is the table
            // scale times the factor from the block record's units to Unitless.
            Matrix trans = GetTransformation(DrawingUnits.Unitless);
            // pos is the offset added after the matrix. For position (10,5,0) and block origin
            // (2,1,0) it is (8,4,0), so a block point that the matrix maps to (0,2,0) ends up at
            // (8,6,0).
            Vector3 pos = this.position - this.block.Origin;

            // The result keeps the order of the block's entities, with one item for each handled
            // entity.
            foreach (EntityObject entity in this.block.Entities)
            {
                switch (entity.Type)
                {
                    case EntityType.Arc:
                        entities.Add(ProcessArc((Arc)entity, trans, pos, this.scale, this.rotation));
                        break;
                    // These types, and every other case below whose body is only break, add
                    // nothing to the result.
                    case EntityType.Attribute:
                    case EntityType.AttributeDefinition:
                    case EntityType.Body:
                    case EntityType.Surface:
                        break;
                    case EntityType.Circle:
                        entities.Add(ProcessCircle((Circle)entity, trans, pos, this.scale, this.rotation));
                        break;
                    // Dimensions are moved only by the X and Y of pos. Scale, rotation and the Z
                    // offset are not applied to them.
                    case EntityType.Dimension:
                        Dimension dimension = (Dimension)entity;
                        // Each case clones the source dimension and shifts the points it lists by
                        // pos; a dimension type with no case here adds nothing.
                        switch (dimension.DimensionType)
                        {
                            case DimensionType.Aligned:
                                AlignedDimension aDim = new AlignedDimension();
                                aDim = (AlignedDimension)dimension.Clone();
                                aDim.FirstReferencePoint += pos.ToVector2();
                                aDim.SecondReferencePoint += pos.ToVector2();
                                entities.Add(aDim);
                                break;
                            case DimensionType.Linear:
                                LinearDimension lDim = new LinearDimension();
                                lDim = (LinearDimension)entity.Clone();
                                lDim.FirstReferencePoint += pos.ToVector2();
                                lDim.SecondReferencePoint += pos.ToVector2();
                                entities.Add(lDim);
                                break;
                            case DimensionType.Radius:
                                RadialDimension rDim = new RadialDimension();
                                rDim = (RadialDimension)dimension.Clone();
                                rDim.CenterPoint += pos.ToVector2();
                                rDim.ReferencePoint += pos.ToVector2();
                                entities.Add(rDim);
                                break;
                            case DimensionType.Diameter:
                                DiametricDimension dDim = new DiametricDimension();
                                dDim = (DiametricDimension)dimension.Clone();
                                dDim.CenterPoint += pos.ToVector2();
                                dDim.ReferencePoint += pos.ToVector2();
                                entities.Add(dDim);
                                break;
                            case DimensionType.Angular3Point:
                                Angular3PointDimension a3Dim = new Angular3PointDimension();
                                a3Dim = (Angular3PointDimension)entity.Clone();
                                a3Dim.CenterPoint += pos.ToVector2();
                                a3Dim.StartPoint += pos.ToVector2();
                                a3Dim.EndPoint += pos.ToVector2();
                                entities.Add(a3Dim);
                                break;
                            case DimensionType.Angular:
                                Angular2LineDimension aTDim = new Angular2LineDimension();
                                aTDim = (Angular2LineDimension)dimension.Clone();
                                aTDim.StartFirstLine += pos.ToVector2();
                                aTDim.EndFirstLine += pos.ToVector2();
                                aTDim.StartSecondLine += pos.ToVector2();
                                aTDim.EndSecondLine += pos.ToVector2();
                                entities.Add(aTDim);
                                break;
                            case DimensionType.Ordinate:
                                OrdinateDimension oDim = new OrdinateDimension();
                                oDim = (OrdinateDimension)dimension.Clone();
                                oDim.Origin += pos.ToVector2();
                                oDim.FeaturePoint += pos.ToVector2();
                                oDim.LeaderEndPoint += pos.ToVector2();
                                entities.Add(oDim);
                                break;
                        }
                        break;
                    case EntityType.Ellipse:
                        entities.Add(ProcessEllipse((Ellipse)entity, trans, pos, this.scale, this.rotation));
                        break;
                    case EntityType.Face3D:
                        entities.Add(ProcessFace3D((Face3D)entity, trans, pos));
                        break;
                    case EntityType.Hatch:
                        // The hatch also receives the table Normal, which it uses to place its
                        // line and polyline edges.
                        entities.Add(ProcessHatch((Hatch)entity, trans, pos, this.Normal, this.scale, this.rotation));
                        break;
                    case EntityType.Helix:
                        break;
                    case EntityType.Image:
                        break;
                    case EntityType.Insert:
                        break;
                    case EntityType.Leader:
                        break;
                    case EntityType.LightWeightPolyline:
                        entities.Add(ProcessLightWeightPolyline((LwPolyline)entity, trans, pos));
                        break;
                    case EntityType.Line:
                        entities.Add(ProcessLine((Line)entity, trans, pos));
                        break;
                    case EntityType.Mesh:
                        break;
                    case EntityType.MLine:
                        break;
                    case EntityType.MText:
                        entities.Add(ProcessMText((MText)entity, trans, pos, this.scale, this.rotation));
                        break;
                    case EntityType.Polyline:
                        entities.Add(ProcessPolyline((Polyline)entity, trans, pos));
                        break;
                    case EntityType.Solid:
                        break;
                    case EntityType.Spline:
                        entities.Add((EntityObject)ProcessSpline((Spline)entity, trans, pos));
                        break;
                    case EntityType.Text:
                        entities.Add(ProcessText((Text)entity, trans, pos, this.scale, this.rotation));
                        break;
                    case EntityType.Ray:
                        break;
                    case EntityType.Table:
                        break;
                    case EntityType.Tolerance:
                        break;
                    case EntityType.Wipeout:
                        break;
                    case EntityType.XLine:
                        break;
                }
            }

            return entities;
        }

        #endregion

        #region private Explode methods

        /// <summary>
        /// Uniform scale, meaning X equal to Y as judged by MathHelper.IsEqual, keeps an arc. Its
        /// centre goes through trans plus pos, its radius is multiplied by scale.X and both angles
        /// stay in degrees shifted by the table rotation. Non-uniform scale cannot stay circular,
        /// so the arc becomes an ellipse. scale.Z plays no part in the branch choice.
        /// </summary>
        private static EntityObject ProcessArc(Arc arc, Matrix trans, Vector3 pos, Vector3 scale, double rotation)
        {
            if (MathHelper.IsEqual(scale.X, scale.Y))
            {
                Arc entity = (Arc)arc.Clone();
                entity.Center = (trans * arc.Center) + pos;
                entity.Radius = arc.Radius*scale.X;
                entity.StartAngle = arc.StartAngle + rotation;
                entity.EndAngle = arc.EndAngle + rotation;
                entity.Normal = trans * arc.Normal;
                return entity;
            }
            else
            {
                // The non-uniform branch turns the arc into an ellipse whose axes are full
                // lengths, not radii. For example, radius 5 with scale (2,1) gives major 20 and
                // minor 10. Here the angles are passed on in radians as the ellipse parameters,
                // while the uniform branch keeps degrees and adds the rotation.
                double major = 2 * arc.Radius * scale.X;
                double minor = 2 * arc.Radius * scale.Y;
                // The source angles are degrees. An arc from 0 to 90 gives ellipse parameters 0
                // and π/2, and the table rotation goes into the ellipse's Rotation instead of the
                // angles.
                double starAngle = arc.StartAngle * MathHelper.DegToRad;
                double endAngle = arc.EndAngle * MathHelper.DegToRad;

                // Swaps the axes so the value stored as the major axis is never smaller than the
                // minor one. The major axis then lies along Y, so the ellipse turns 90 degrees and
                // its parameters are measured a quarter turn later.
                if (minor > major)
                {
                    // Example: radius 5 with scale (1,3) first gives major 10 and minor 30. After
                    // the swap, major is 30 and minor is 10, both parameters drop by π/2 and the
                    // rotation rises by 90.
                    major = 2 * arc.Radius * scale.Y;
                    minor = 2 * arc.Radius * scale.X;
                    starAngle -= Math.PI / 2;
                    endAngle -= Math.PI / 2;
                    rotation += 90;
                }

                // The new ellipse takes only the listed style properties from the arc; any other
                // property keeps the value a new Ellipse starts with.
                return new Ellipse
                {
                    Center = (trans * arc.Center) + pos,
                    MajorAxis = major,
                    MinorAxis = minor,
                    StartAngle = starAngle,
                    EndAngle = endAngle,
                    Rotation = rotation,
                    Thickness = arc.Thickness,
                    Color = arc.Color,
                    Layer = arc.Layer,
                    Linetype = arc.Linetype,
                    LinetypeScale = arc.LinetypeScale,
                    Lineweight = arc.Lineweight,
                    Normal = (trans * arc.Normal),
                };
            }
        }

        /// <summary>
        /// Follows the same branch rule as ProcessArc. Uniform scale gives a cloned circle with its
        /// radius multiplied by scale.X. Otherwise the result is a new ellipse whose axes are full
        /// lengths, twice the radius times each scale component, with no start or end angles set.
        /// </summary>
        private static EntityObject ProcessCircle(Circle circle, Matrix trans, Vector3 pos, Vector3 scale, double rotation)
        {
            if (MathHelper.IsEqual(scale.X, scale.Y))
            {
                Circle entity = (Circle)circle.Clone();
                entity.Center = (trans * circle.Center) + pos;
                entity.Radius = circle.Radius*scale.X;
                entity.Normal = (trans * circle.Normal);
                return entity;
            }
            else
            {
                double major = 2 * circle.Radius * scale.X;
                double minor = 2 * circle.Radius * scale.Y;

                // Example: radius 3 with scale (1,2) gives major 6 and minor 12. The axes swap to
                // 12 and 6, and the rotation rises by 90.
                if (minor > major)
                {
                    major = 2 * circle.Radius * scale.Y;
                    minor = 2 * circle.Radius * scale.X;
                    rotation += 90;
                }
                // A negative minor can come from a negative scale.Y. With radius 1 and scale
                // (2,-1), major is 4 and minor is -2; there is no swap because -2 is below 4, and
                // minor then becomes 2.
                if (minor < 0)
                    minor = Math.Abs(minor);
                return new Ellipse
                {
                    Center = (trans * circle.Center) + pos,
                    MajorAxis = major,
                    MinorAxis = minor,
                    Rotation = rotation,
                    Thickness = circle.Thickness,
                    Color = circle.Color,
                    Layer = circle.Layer,
                    Linetype = circle.Linetype,
                    LinetypeScale = circle.LinetypeScale,
                    Lineweight = circle.Lineweight,
                    Normal = trans * circle.Normal
                };
            }
        }

        /// <summary>
        /// Ellipses have no uniform-scale branch. Their axes are already full lengths, so they are
        /// only multiplied by scale.X and scale.Y, and the table rotation is added to the ellipse's
        /// own rotation. Example: major 10 and minor 4 with scale (1,3) give 10 and 12, which swap
        /// to major 12 and minor 10 with 90 added to the rotation.
        /// </summary>
        private static Ellipse ProcessEllipse(Ellipse ellipse, Matrix trans, Vector3 pos, Vector3 scale, double rotation)
        {
            Ellipse entity = (Ellipse)ellipse.Clone();
            double major = ellipse.MajorAxis*scale.X;
            double minor = ellipse.MinorAxis*scale.Y;

            if (minor > major)
            {
                major = ellipse.MinorAxis*scale.Y;
                minor = ellipse.MajorAxis*scale.X;
                rotation += 90;
            }
            entity.Center = (trans * ellipse.Center) + pos;
            entity.MajorAxis = major;
            entity.MinorAxis = minor;
            entity.Rotation = ellipse.Rotation + rotation;
            entity.Normal = trans * ellipse.Normal;
            return entity;
        }

        /// <summary>
        /// Each of the four vertices goes through trans and then gets the pos offset; everything
        /// else in the clone stays as copied.
        /// </summary>
        private static Face3D ProcessFace3D(Face3D face3d, Matrix trans, Vector3 pos)
        {
            Face3D entity = (Face3D)face3d.Clone();
            entity.FirstVertex = (trans * face3d.FirstVertex) + pos;
            entity.SecondVertex = (trans * face3d.SecondVertex) + pos;
            entity.ThirdVertex = (trans * face3d.ThirdVertex) + pos;
            entity.FourthVertex = (trans * face3d.FourthVertex) + pos;
            return entity;
        }

        /// <summary>
        /// Rebuilds each boundary path from its edges converted to entities. It returns a cloned
        /// hatch that holds the rebuilt paths in place of the originals.
        /// </summary>
        private static Hatch ProcessHatch(Hatch hatch, Matrix trans, Vector3 pos, Vector3 normal, Vector3 scale, double rotation)
        {
            List<HatchBoundaryPath> trueBoundaries = new List<HatchBoundaryPath>();
            // trans2 carries only the table rotation and scale. It has neither the arbitrary axis
            // from the normal nor the unit factor that trans has, and only line and polyline edges
            // use it.
            Matrix trans2 = Matrix.RotationZ(rotation*MathHelper.DegToRad)*Matrix.Scale(scale);
            // The insertion offset pos (position less block origin) is expressed in the object
            // system of the table normal, so that 2D edges are offset within that plane rather
            // than in world coordinates.
            Vector3 fvector = MathHelper.Transform(pos, normal, CoordinateSystem.World, CoordinateSystem.Object);

            // Edge types not matched below add nothing, so a rebuilt path keeps only its arc,
            // ellipse, line and polyline edges, in their original order.
            foreach (HatchBoundaryPath path in hatch.BoundaryPaths)
            {
                List<EntityObject> newEntities = new List<EntityObject>();

                foreach (HatchBoundaryPath.Edge edge in path.Edges)
                {
                    switch (edge.Type)
                    {
                        case HatchBoundaryPath.EdgeType.Arc:
                            // Arc and ellipse edges go through the full transform, and their angles
                            // and the ellipse rotation turn with the table.
                            newEntities.Add(ProcessArc((Arc)edge.ConvertTo(), trans, pos, scale, rotation));
                            break;
                        case HatchBoundaryPath.EdgeType.Ellipse:
                            newEntities.Add(ProcessEllipse((Ellipse)edge.ConvertTo(), trans, pos, scale, rotation));
                            break;
                        case HatchBoundaryPath.EdgeType.Line:
                            newEntities.Add(ProcessLine((Line)edge.ConvertTo(), trans2, fvector));
                            break;
                        case HatchBoundaryPath.EdgeType.Polyline:
                            newEntities.Add(ProcessLightWeightPolyline((LwPolyline)edge.ConvertTo(), trans2, fvector));
                            break;
                    }
                }

                trueBoundaries.Add(new HatchBoundaryPath(newEntities));
            }

            // The source hatch is cloned and its paths are cleared first, so only the rebuilt
            // paths remain. Each rebuilt path is cloned again as it is added.
            Hatch entity = (Hatch)hatch.Clone();
            entity.BoundaryPaths.Clear();

            foreach (HatchBoundaryPath path in trueBoundaries)
                entity.BoundaryPaths.Add((HatchBoundaryPath)path.Clone());

            // The pattern angle turns by the table rotation, in degrees.
            entity.Pattern.Angle = hatch.Pattern.Angle + rotation;
            // The object-system Z of the insertion offset raises the hatch elevation by the table's
            // offset out of its plane.
            entity.Elevation = fvector.Z + hatch.Elevation;
            // The normal goes through the full trans, unlike the line and polyline edges, which
            // use trans2.
            entity.Normal = trans * hatch.Normal;
            return entity;
        }

        /// <summary>
        /// Both end points go through the matrix and then get the offset, while the normal goes
        /// through the matrix alone. Called from ProcessHatch, the matrix and offset are trans2 and
        /// fvector instead of trans and pos.
        /// </summary>
        private static Line ProcessLine(Line line, Matrix trans, Vector3 pos)
        {
            Line entity = (Line)line.Clone();
            entity.StartPoint = (trans * line.StartPoint) + pos;
            entity.EndPoint = (trans * line.EndPoint) + pos;
            entity.Normal = trans * line.Normal;
            return entity;
        }

        /// <summary>
        /// Vertexes are 2D, so each is lifted to Z = 0, transformed and offset, and only the X and
        /// Y of the result are kept. Any Z that the transform produces is dropped. The clone has
        /// the same vertex count, so index i refers to the same vertex in the source and the copy.
        /// </summary>
        private static LwPolyline ProcessLightWeightPolyline(LwPolyline lwpolyline, Matrix trans, Vector3 pos)
        {
            LwPolyline entity = (LwPolyline)lwpolyline.Clone();
            // The widths are reassigned from the source after cloning and are not scaled.
            entity.StartWidth = lwpolyline.StartWidth;
            entity.EndWidth = lwpolyline.EndWidth;
            entity.Normal = trans * lwpolyline.Normal;

            for (int i = 0; i < lwpolyline.Vertexes.Count; i++)
            {
                Vector3 point = Vector3.Zero;
                point.X = lwpolyline.Vertexes[i].Position.X;
                point.Y = lwpolyline.Vertexes[i].Position.Y;
                Vector2 vertex = Vector2.Zero;

                Vector3 newPoint = (trans * point) + pos;
                vertex = new Vector2(newPoint.X, newPoint.Y);
                entity.Vertexes[i].Position = vertex;

                // The bulge keeps its size. Its sign flips only when Vector2.AngleBetween, taken
                // between the transformed vertex without pos and the original vertex, exceeds π.
                double sign = 1.0;
                if (Vector2.AngleBetween((trans * point).ToVector2(), point.ToVector2()) > Math.PI)
                    sign *= -1.0;
                entity.Vertexes[i].Bulge = lwpolyline.Vertexes[i].Bulge * sign;
            }
            return entity;
        }

        /// <summary>
        /// Works like ProcessLightWeightPolyline but keeps each vertex's Z through the transform
        /// and stores the full 3D result.
        /// </summary>
        private static Polyline ProcessPolyline(Polyline polyline, Matrix trans, Vector3 pos)
        {
            Polyline entity = (Polyline)polyline.Clone();
            entity.StartWidth = polyline.StartWidth;
            entity.EndWidth = polyline.EndWidth;
            entity.Normal = trans * polyline.Normal;

            for (int i = 0; i < polyline.Vertexes.Count; i++)
            {
                Vector3 point = Vector3.Zero;
                point.X = polyline.Vertexes[i].Position.X;
                point.Y = polyline.Vertexes[i].Position.Y;
                point.Z = polyline.Vertexes[i].Position.Z;

                Vector3 vertex = Vector3.Zero;
                Vector3 newPoint = (trans * point) + pos;
                vertex = new Vector3(newPoint.X, newPoint.Y, newPoint.Z);
                entity.Vertexes[i].Position = vertex;

                // Uses the same bulge sign rule as the lightweight polyline, tested on X and Y
                // only.
                double sign = 1.0;
                if (Vector2.AngleBetween((trans * point).ToVector2(), point.ToVector2()) > Math.PI)
                    sign *= -1.0;
                entity.Vertexes[i].Bulge = polyline.Vertexes[i].Bulge * sign;
            }
            return entity;
        }

        /// <summary>
        /// Uniform scale clones the text and moves it. The position goes through trans plus pos,
        /// the height is multiplied by scale.X and the rotation gets the table rotation added; for
        /// example, height 2.5 with scale (2,2,1) becomes 5.
        /// </summary>
        private static EntityObject ProcessMText(MText text, Matrix trans, Vector3 pos, Vector3 scale, double rotation)
        {
            if (MathHelper.IsEqual(scale.X, scale.Y))
            {
                MText entity = (MText)text.Clone();
                entity.Position = (trans * text.Position) + pos;
                entity.Height = text.Height*scale.X;
                entity.Rotation = text.Rotation + rotation;
                entity.Normal = trans * text.Normal;
                return entity;
            }
            else
            {
                // For non-uniform scale a fresh MText is built. Its height follows scale.X only,
                // and only the value, position, rotation and the listed style properties are
                // carried over from the source.
                return new MText
                {
                    Value = text.Value,
                    Position = (trans * text.Position) + pos,
                    Height = text.Height*scale.X,
                    Rotation = text.Rotation + rotation,
                    Color = text.Color,
                    Layer = text.Layer,
                    Linetype = text.Linetype,
                    LinetypeScale = text.LinetypeScale,
                    Lineweight = text.Lineweight,
                    Normal = trans * text.Normal
                };
            }
        }

        /// <summary>
        /// Handles text like ProcessMText, and also moves the alignment point the same way as the
        /// position. For non-uniform scale a new Text is built whose height follows scale.X only,
        /// and only the listed properties come from the source.
        /// </summary>
        private static EntityObject ProcessText(Text text, Matrix trans, Vector3 pos, Vector3 scale, double rotation)
        {
            if (MathHelper.IsEqual(scale.X, scale.Y))
            {
                Text entity = (Text)text.Clone();
                entity.Position = (trans * text.Position) + pos;
                entity.AlignmentPoint = (trans * text.AlignmentPoint) + pos;
                entity.Height = text.Height*scale.X;
                entity.Rotation = text.Rotation + rotation;
                entity.Normal = trans * text.Normal;
                return entity;
            }
            return new Text
            {
                Value = text.Value,
                Position = (trans * text.Position) + pos,
                Height = text.Height*scale.X,
                Rotation = text.Rotation + rotation,
                AlignmentPoint = (trans * text.AlignmentPoint) + pos,
                Color = text.Color,
                Layer = text.Layer,
                Linetype = text.Linetype,
                LinetypeScale = text.LinetypeScale,
                Lineweight = text.Lineweight,
                Normal = trans * text.Normal
            };
        }

        /// <summary>
        /// Control points and fit points both go through trans and then get the pos offset, while
        /// the other control-point data stays as cloned.
        /// </summary>
        private static Spline ProcessSpline(Spline spline, Matrix trans, Vector3 pos)
        {
            Spline entity = (Spline)spline.Clone();
            entity.Normal = trans * spline.Normal;

            for (int i = 0; i < spline.ControlPoints.Count; i++)
            {
                Vector3 point = Vector3.Zero;
                point.X = spline.ControlPoints[i].Position.X;
                point.Y = spline.ControlPoints[i].Position.Y;
                point.Z = spline.ControlPoints[i].Position.Z;

                Vector3 vertex = Vector3.Zero;
                Vector3 newPoint = (trans * point) + pos;
                vertex = new Vector3(newPoint.X, newPoint.Y, newPoint.Z);
                entity.ControlPoints[i].Position = vertex;
            }

            // Fit points are plain vectors, so each transformed value is written back by index
            // into the clone's list.
            for (int i = 0; i < spline.FitPoints.Count; i++)
            {
                Vector3 point = Vector3.Zero;
                point.X = spline.FitPoints[i].X;
                point.Y = spline.FitPoints[i].Y;
                point.Z = spline.FitPoints[i].Z;

                Vector3 vertex = Vector3.Zero;
                Vector3 newPoint = (trans * point) + pos;
                vertex = new Vector3(newPoint.X, newPoint.Y, newPoint.Z);
                entity.FitPoints[i] = vertex;
            }
            return entity;
        }
        #endregion

    }
}
