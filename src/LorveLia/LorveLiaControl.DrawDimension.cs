/*
 * Draws dimensions, tables, helices and ellipses onto ctlGraphics, records their extents and adds
 * small handle squares when highlighting is on. Dimensions and tables are drawn by looking up
 * their block by name in m_DXFdoc.Blocks and passing each block entity to _DrawEntity. Shared
 * fields (BlockTrans, BlockPos, BlockNormal, BlockScale, BlockRotation, trans, isBlockEntity)
 * carry the placement into that call and are reset to their Init values afterwards. MinPointIns
 * and MaxPointIns are seeded before the block walk and copied into the entity's MinExtension and
 * MaxExtension after it. Helices and ellipses are sampled into point arrays that feed the extent
 * trackers and are then drawn as lines or curves.
 */
using LorveLia.Units;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LorveLia
{
	public partial class LorveLiaControl : UserControl
	{
		#region private methods

		/// <summary>
		/// Set the Transformation
		/// </summary>
		private Matrix GetTransformation(Blocks.Block block, Entities.Insert insert)
		{
			// The factor stays 1.0 if the unit conversion below throws, because the empty catch
			// swallows the failure.
			double blkunits = 1.0;
			Matrix blkTrans = Matrix.Identity;

			if (block == null)
				return blkTrans;

			try
			{
				blkunits = UnitHelper.ConversionFactor(block.Record.Units, DrawingUnits.Unitless);
			}
			catch { }

			// Only a normal exactly equal to (0,0,-1) gets the arbitrary-axis matrix, applied both
			// before and after the Z rotation. Any other normal, including one that is nearly -Z,
			// skips both steps.
			if (insert.Normal == new Vector3(0, 0, -1))
				blkTrans *= MathHelper.ArbitraryAxis(insert.Normal);
			blkTrans *= Matrix.RotationZ(insert.Rotation * MathHelper.DegToRad);

			if (insert.Normal == new Vector3(0, 0, -1))
				blkTrans *= MathHelper.ArbitraryAxis(insert.Normal);

			// Scale is multiplied by the unit factor: an insert scale of (2,2,2) with a factor of
			// 1.0 gives a uniform scale of 2.
			blkTrans *= Matrix.Scale(insert.Scale * blkunits);

			return blkTrans;
		}

		/// <summary>
		/// Set the Transformation
		/// </summary>
		private Matrix GetTransformationTable(Blocks.Block block, Entities.AcadTable table)
		{
			// Builds the same matrix as GetTransformation but without the scale step.
			// DrawAcadTable applies the table's scale separately through BlockScale.
			double blkunits = 1.0;
			Matrix blkTrans = Matrix.Identity;

			if (block == null)
				return blkTrans;

			try
			{
				blkunits = UnitHelper.ConversionFactor(block.Record.Units, DrawingUnits.Unitless);
			}
			catch { }

			if (table.Normal == new Vector3(0, 0, -1))
				blkTrans *= MathHelper.ArbitraryAxis(table.Normal);
			blkTrans *= Matrix.RotationZ(table.Rotation * MathHelper.DegToRad);

			if (table.Normal == new Vector3(0, 0, -1))
				blkTrans *= MathHelper.ArbitraryAxis(table.Normal);

			return blkTrans;
		}

		private void DrawDimension(Entities.Dimension dimension)
		{
			// Highlight flags are saved and cleared while the block contents are drawn, then
			// restored after the loop so only the handles chosen below are added.
			bool tempOnHighLight = OnHighLight;
			OnHighLight = false;
			bool tempHighLightSquares = m_HighlightSquares;
			m_HighlightSquares = false;

			if (dimension.Block == null)
				return;

			Blocks.Block block = m_DXFdoc.Blocks[dimension.Block.Name];

			DimLineWeight = dimension.Lineweight;
			DimensionPos = dimension.InsertionPoint;
			// The Z of the placement comes from the dimension's elevation, not from the insertion
			// point.
			DimensionPos.Z = dimension.Elevation;

			// These sentinels are replaced by the first tracked point. If no point is tracked, the
			// dimension keeps them as its extension.
			MinPointIns = new Vector3(1e20, 1e20, 1e20);
			MaxPointIns = new Vector3(-1e20, -1e20, -1e20);

			foreach (Entities.EntityObject entity in block.Entities)
			{
				// Outside a block, placement starts from identity at the origin. Inside a block,
				// the inherited Init placement is used.
				if (!isBlockEntity)
				{
					BlockTransInit = Matrix.Identity;
					BlockPosInit = Vector3.Zero;
				}

				BlockPos = BlockPosInit;
				BlockTrans = BlockTransInit;

				isBlockDimensionEntity = true;
				// BlockNormal is reset to identity after each entity, so this multiplication does
				// not build up across the loop.
				BlockNormal *= MathHelper.ArbitraryAxis(dimension.Normal);
				BlockTrans *= BlockNormal;

				// trans is saved so that the extra rotation given only to Text and MText is undone
				// once that entity is drawn.
				var oldMatrix = trans;

				if (entity.Type == Entities.EntityType.Text || entity.Type == Entities.EntityType.MText)
					trans *= MathHelper.ArbitraryAxis(dimension.Normal);

				// ByLayer entities are drawn with the dimension's layer passed in; all others get
				// null.
				if (entity.Color.IsByLayer)
					_DrawEntity(entity, dimension.Layer);
				else
					_DrawEntity(entity, null);

				trans = oldMatrix;
				isBlockDimensionEntity = false;
				BlockNormal = Matrix.Identity;
				BlockScale = new Vector3(1, 1, 1);
				BlockRotation = 0.0;
				BlockTrans = BlockTransInit;
				BlockPos = BlockPosInit;

			}
			OnHighLight = tempOnHighLight;
			m_HighlightSquares = tempHighLightSquares;
			// Handles are added only after the flags are restored, using the dimension's own
			// definition points rather than the block geometry.
			if (OnHighLight || m_HighlightSquares)
			{
				Vector3 p;

				switch (dimension.DimensionType)
				{
					// Ordinate dimensions add no handles.
					case Entities.DimensionType.Ordinate:
					break;
				case Entities.DimensionType.Angular:

					// Each cast relies on DimensionType matching the runtime class; the four line
					// endpoints become handles.
					p = _PointTransform(((Entities.Angular2LineDimension)dimension).StartFirstLine.ToVector3(), Vector3.UnitZ);
					_AddSmallSquare((float)p.X, (float)p.Y, true);

					p = _PointTransform(((Entities.Angular2LineDimension)dimension).EndFirstLine.ToVector3(), Vector3.UnitZ);
					_AddSmallSquare((float)p.X, (float)p.Y, true);

					p = _PointTransform(((Entities.Angular2LineDimension)dimension).StartSecondLine.ToVector3(), Vector3.UnitZ);
					_AddSmallSquare((float)p.X, (float)p.Y, true);

					p = _PointTransform(((Entities.Angular2LineDimension)dimension).EndSecondLine.ToVector3(), Vector3.UnitZ);
					_AddSmallSquare((float)p.X, (float)p.Y, true);

					break;
				case Entities.DimensionType.Diameter:
					p = _PointTransform(((Entities.DiametricDimension)dimension).CenterPoint.ToVector3(), Vector3.UnitZ);
					_AddSmallSquare((float)p.X, (float)p.Y, true);

					// DefinitionPoint is already a Vector3, so it needs no ToVector3 call.
					p = _PointTransform(((Entities.DiametricDimension)dimension).DefinitionPoint, Vector3.UnitZ);
					_AddSmallSquare((float)p.X, (float)p.Y, true);

					p = _PointTransform(((Entities.DiametricDimension)dimension).ReferencePoint.ToVector3(), Vector3.UnitZ);
					_AddSmallSquare((float)p.X, (float)p.Y, true);

					break;
				case Entities.DimensionType.Radius:
					p = _PointTransform(((Entities.RadialDimension)dimension).ReferencePoint.ToVector3(), Vector3.UnitZ);
					_AddSmallSquare((float)p.X, (float)p.Y, true);
					p = _PointTransform(((Entities.RadialDimension)dimension).CenterPoint.ToVector3(), Vector3.UnitZ);
					_AddSmallSquare((float)p.X, (float)p.Y, true);

					break;
				case Entities.DimensionType.Angular3Point:
					p = _PointTransform(((Entities.Angular3PointDimension)dimension).StartPoint.ToVector3(), Vector3.UnitZ);
					_AddSmallSquare((float)p.X, (float)p.Y, true);
					p = _PointTransform(((Entities.Angular3PointDimension)dimension).EndPoint.ToVector3(), Vector3.UnitZ);
					_AddSmallSquare((float)p.X, (float)p.Y, true);
					p = _PointTransform(((Entities.Angular3PointDimension)dimension).CenterPoint.ToVector3(), Vector3.UnitZ);
					_AddSmallSquare((float)p.X, (float)p.Y, true);
					break;
				case Entities.DimensionType.Linear:
					p = _PointTransform(((Entities.LinearDimension)dimension).FirstReferencePoint.ToVector3(), Vector3.UnitZ);
					_AddSmallSquare((float)p.X, (float)p.Y, true);
					p = _PointTransform(((Entities.LinearDimension)dimension).SecondReferencePoint.ToVector3(), Vector3.UnitZ);
					_AddSmallSquare((float)p.X, (float)p.Y, true);
					break;
				case Entities.DimensionType.Aligned:
					p = _PointTransform(((Entities.AlignedDimension)dimension).FirstReferencePoint.ToVector3(), Vector3.UnitZ);
					_AddSmallSquare((float)p.X, (float)p.Y, true);
					p = _PointTransform(((Entities.AlignedDimension)dimension).SecondReferencePoint.ToVector3(), Vector3.UnitZ);
					_AddSmallSquare((float)p.X, (float)p.Y, true);
					break;
				}
			}

			// The extents gathered during the block walk become the dimension's extension.
			dimension.MinExtension = MinPointIns;
			dimension.MaxExtension = MaxPointIns;

		}

		private void DrawAcadTable(Entities.AcadTable table)
		{
			if (table.Block == null)
				return;

			Blocks.Block blockAcadTable = m_DXFdoc.Blocks[table.Block.Name];

			if (blockAcadTable == null)
				return;
			if (blockAcadTable.Entities.Count == 0)
				return;
			// A table with zero X scale is skipped entirely.
			if (table.Scale.X == 0)
				return;

			MinPointIns = new Vector3(1e20, 1e20, 1e20);
			MaxPointIns = new Vector3(-1e20, -1e20, -1e20);

			// corr shifts the block so its origin lands on table.Position. For example, origin
			// (1,0,0), an identity transform and position (5,5,0) give corr (4,5,0).
			Vector3 corr = table.Position - GetTransformationTable(blockAcadTable, table) * blockAcadTable.Origin;

			// The offset is taken through the outer BlockTrans before the table's own transform is
			// added.
			BlockPos += BlockTrans * corr;
			BlockTrans *= GetTransformationTable(blockAcadTable, table);
			BlockNormal *= MathHelper.ArbitraryAxis(table.Normal);
			// Rotation is accumulated only for a table drawn at the top level.
			if (!isBlockEntity)
				BlockRotation += table.Rotation;
			BlockScale.X *= table.Scale.X;
			BlockScale.Y *= table.Scale.Y;
			BlockScale.Z *= table.Scale.Z;

			BlockTrans *= BlockNormal;

			// A single handle marks the table's placed position.
			if (OnHighLight || m_HighlightSquares)
				_AddSmallSquare((float)(BlockPos.X), (float)(BlockPos.Y), true);

			foreach (Entities.EntityObject entity in blockAcadTable.Entities)
			{
				// isBlockEntity is set so nested drawing keeps the inherited Init placement.
				isBlockEntity = true;

				var oldMatrix = trans;


				if (entity.Type == Entities.EntityType.Text || entity.Type == Entities.EntityType.MText)
					trans *= MathHelper.ArbitraryAxis(table.Normal);


				// This writes entity.Color on the block's entities for drawing, and the original
				// colour is put back afterwards. ByLayer entities take the root block colour, or their own
				// layer colour when their layer differs from the block's.
				var oldColor = entity.Color;
				if (entity.Color.IsByLayer)
				{
					entity.Color = RootBlockColor;
					if (entity.Layer.Name != blockAcadTable.Layer.Name)
						entity.Color = entity.Layer.Color;
					_DrawEntity(entity, null);
				}
				else
				{
					entity.Color = table.Color;
					_DrawEntity(entity, null);
				}
				// The entity's own colour is put back after drawing, so the colour written above
				// is never left on the shared block entity.
				entity.Color = oldColor;

				trans = oldMatrix;
				isBlockEntity = false;
			}

			table.MinExtension = MinPointIns;
			table.MaxExtension = MaxPointIns;

			// Restore Block Properties
			BlockNormal = Matrix.Identity;
			// Placement returns to the Init values, except BlockNormal, which goes back to
			// identity.
			BlockScale = BlockScaleInit;
			BlockRotation = BlockRotationInit;
			BlockTrans = BlockTransInit;
			BlockPos = BlockPosInit;

			RootLayerLocked = false;
		}

		/// <summary>
		/// Draw a Helix
		/// </summary>
		private void DrawHelix(LorveLia.Entities.Helix helix)
		{
			// The sample count grows with both turns and radius: 2 turns at radius 5 give 80
			// points. A count below 2 draws nothing.
			int N = (int)(helix.Turns * 8 * helix.Radius);
			PointF[] pts = new PointF[N];
			Vector3 point;
			float angle;
			float r;

			for (int i = 0; i < N; i++)
			{
				// Each turn uses N / Turns samples; with 80 points over 2 turns, each step is
				// 2π/40.
				angle = (float)(i * 2 * Math.PI / (N / helix.Turns));
				// When HandedNess is false the angle is negated, so the spiral runs the other way.
				if (!helix.HandedNess)
					angle = -angle;

				// The radius factor falls linearly from 1 towards 1 - 1/N, giving an inward spiral
				// in a plane at the base point's Z.
				r = 1.0f - (float)i / N;
				point = new Vector3(helix.AxixBasePoint.X + helix.Radius * (r * Math.Cos(angle)),
									helix.AxixBasePoint.Y + helix.Radius * (r * Math.Sin(angle)),
									helix.AxixBasePoint.Z);

				// Header extents use the untransformed point, while the extents below use the
				// point after both transforms.
				_FindDrawingExtensionHeader(point);

				point = _PointTransform(point, helix.Normal);
				point = MathHelper.Transform(point, helix.AxixVector, CoordinateSystem.Object, CoordinateSystem.World);
				pts[i] = point.ToPointF();
				_FindDrawingExtensionFromPoint(point, true);
			}

			// DrawLines needs at least two points.
			if (pts.Length >= 2)
				ctlGraphics.DrawLines(myPen, pts);
		}

		/// <summary>
		/// Draw an ellipse from the passed entity data
		/// </summary>
		private void DrawEllipse(LorveLia.Entities.Ellipse ellipse)
		{
			// The ellipse is always sampled at 36 vertices.
			int polyDetail = 36;
			double startAngle = ellipse.StartAngle;
			double endAngle = ellipse.EndAngle;

			if (startAngle == endAngle)
			{
				startAngle = 0.0;
				endAngle = MathHelper.TwoPI;
			}

			if (endAngle < startAngle)
				endAngle += MathHelper.TwoPI;

			PointF[] pts = new PointF[polyDetail];
			// The vertices are in object coordinates relative to the centre, so the centre is
			// added after the transform to world coordinates.
			var vertexes = ellipse.PolygonalVertexes(polyDetail);

			for (int i = 0; i < pts.Length; i++)
			{
				var point = new Vector3();
				point = new Vector3(vertexes[i].X, vertexes[i].Y, 0);
				point = MathHelper.Transform(point, ellipse.Normal, CoordinateSystem.Object, CoordinateSystem.World) + ellipse.Center;
				_FindDrawingExtensionHeader(point);
				point = _PointTransform(point, Vector3.UnitZ);
				pts[i].X = (float)point.X;
				pts[i].Y = (float)point.Y;
				_FindDrawingExtensionFromPoint(point, true);
			}

			// A full ellipse is drawn as a closed curve; an arc is drawn as an open one.
			if (ellipse.IsFullEllipse)
				DrawClosedCurve(ctlGraphics, myPen, pts);
			else
				DrawCurve(ctlGraphics, myPen, pts);

			if (OnHighLight || m_HighlightSquares)
			{
				Vector3 p;
				if (ellipse.IsFullEllipse)
				{
					// Theta takes the values 0, π/2, π and 3π/2, giving the four axis endpoints,
					// each rotated by ellipse.Rotation.
					for (double theta = 0.0; theta < MathHelper.TwoPI; theta = theta + (MathHelper.HalfPI))
					{
						p = MathHelper.Transform(MathHelper.RotateAboutAxis(new Vector3(ellipse.MajorAxis / 2.0 * (Math.Cos(theta)),
																						ellipse.MinorAxis / 2.0 * (Math.Sin(theta)),
																						0.0), Vector3.UnitZ, ellipse.Rotation * MathHelper.DegToRad),
							ellipse.Normal, CoordinateSystem.Object, CoordinateSystem.World) + ellipse.Center;
						p = _PointTransform(p, Vector3.UnitZ);
						_AddSmallSquare((float)p.X, (float)p.Y, false);
					}
				}
				else
				{
					_AddSmallSquare((float)ellipse.StartPoint.X, (float)ellipse.StartPoint.Y, false);
					_AddSmallSquare((float)ellipse.EndPoint.X, (float)ellipse.EndPoint.Y, false);
				}
				// The centre handle is drawn in both cases, filled where the other handles are
				// not.
				p = MathHelper.Transform(ellipse.Center, ellipse.Normal, CoordinateSystem.Object, CoordinateSystem.World);
				p = _PointTransform(p, Vector3.UnitZ);
				_AddSmallSquare((float)p.X, (float)p.Y, true);
			}
		}

		#endregion
	}
}
