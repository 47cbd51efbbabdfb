using LorveLia.Blocks;
using LorveLia.Collections;
using LorveLia.Entities;
using LorveLia.Tables;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace LorveLia
{
  public partial class LorveLiaControl : UserControl
  {
    /// <summary>
    /// Finds the entity under the unsnapped cursor and tests every candidate snap point of the
    /// enabled kinds, keeping the one closest to the cursor. It returns that point, or Vector2.NaN
    /// when no entity is picked or no candidate is found. When highlighting is on, it also draws
    /// the marker and raises OnGrabPointFound.
    /// </summary>
    private Vector2 FindNearestOsnapPoint()
    {
      // Reset on every call so a true value from an earlier hover is not left standing when this
      // call finds nothing.
      this.flagOsnapPoint = false;
      LorveLiaControl.PointShapeEnum pointShapeEnum = LorveLiaControl.PointShapeEnum.None;
      // NaN here means no candidate yet. The result is later tested through its X component only.
      Vector2 vector1 = Vector2.NaN;
      // The entity is picked at the unsnapped position, so an earlier snap does not influence
      // which entity is examined.
      EntityObject entityObject = this.GetEntity(this.m_CurrentWCSpointNoSnap);
      if (entityObject != null)
      {
        // Best distance so far. It starts at 1E+20 so the first finite candidate always wins.
        // Every test below uses a strict "num4 > d", so on a tie the candidate tested earlier
        // keeps its point and marker shape, and a NaN distance never wins. Reordering the tests
        // therefore changes which marker shows where two kinds of snap point coincide.
        double num4 = 1E+20;
        // Half-length of the construction lines built through the last point further down. It is
        // five times the distance between m_LowerLeftCorner and m_UpperRightCorner, so it scales
        // with those two points rather than being fixed. Example: corners (0,0) and (30,40) give
        // 50 × 5 = 250 units in each direction.
        double val2 = Vector2.Distance(this.m_LowerLeftCorner, this.m_UpperRightCorner) * 5.0;
        // Intersections are tested before any per-type snap point. Where an intersection lies
        // exactly on an endpoint or vertex, the Cross marker and the Intersection flag win the
        // tie.
        if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Intersection))
        {
          foreach (Vector2 intersectionPoint in MathHelper.IntersectionPoints(this.m_DXFdoc.Entities, entityObject))
          {
            double b = Vector2.Distance(intersectionPoint, this.m_CurrentWCSpointNoSnap);
            if (num4 > b)
            {
              num4 = b;
              vector1 = intersectionPoint;
              pointShapeEnum = LorveLiaControl.PointShapeEnum.Cross;
            }
          }
        }
        // Entity types not listed here only get the Intersection candidates above and the Nearest
        // candidates after the switch.
        switch (entityObject.Type)
        {
          case EntityType.Dimension:
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Node))
            {
              // The dimension's block is looked up by name in the document. Only Point entities
              // inside it offer Node candidates.
              foreach (EntityObject entity in this.m_DXFdoc.Blocks[((Dimension) entityObject).Block.Name].Entities)
              {
                if (entity.Type == EntityType.Point)
                {
                  Vector2 vector2 = ((LorveLia.Entities.Point) entity).Position.ToVector2();
                  double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                  if (num4 > val1)
                  {
                    num4 = val1;
                    vector1 = vector2;
                    pointShapeEnum = LorveLiaControl.PointShapeEnum.Node;
                    vector1 = vector2;
                  }
                }
              }
              // Diameter and radius dimensions also offer their centre point, marked as Node.
              if (((Dimension) entityObject).DimensionType == DimensionType.Diameter)
              {
                Vector2 centerPoint = ((DiametricDimension) entityObject).CenterPoint;
                double val1 = Vector2.Distance(centerPoint, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = centerPoint;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Node;
                  vector1 = centerPoint;
                }
              }
              if (((Dimension) entityObject).DimensionType == DimensionType.Radius)
              {
                Vector2 centerPoint = ((RadialDimension) entityObject).CenterPoint;
                double val1 = Vector2.Distance(centerPoint, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = centerPoint;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Node;
                  vector1 = centerPoint;
                }
              }
            }
            break;
          case EntityType.Point:
            // && binds tighter than ||, so Node alone is enough to enter, while Nearest also needs
            // a last point.
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Node) || myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Nearest) && !double.IsNaN(this.m_LastWCSpoint.X))
            {
              Vector2 vector2 = ((LorveLia.Entities.Point) entityObject).Position.ToVector2();
              double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
              if (num4 > val1)
              {
                num4 = val1;
                vector1 = vector2;
                // The same point is marked Node when Node is enabled, and Nearest otherwise.
                if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Node))
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Node;
                else
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Nearest;
                vector1 = vector2;
              }
            }
            break;
          case EntityType.Insert:
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Insertion))
            {
              Vector2 vector2 = ((Insert) entityObject).Position.ToVector2();
              double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
              if (num4 > val1)
              {
                num4 = val1;
                vector1 = vector2;
                pointShapeEnum = LorveLiaControl.PointShapeEnum.Insertion;
                vector1 = vector2;
              }
            }
            break;
          case EntityType.Underlay:
            // && binds tighter than ||, so Endpoint or Midpoint alone is enough to enter, while
            // Perpendicular also needs a last point.
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint) || this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint) || this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
            {
              Underlay underlay = (Underlay) entityObject;
              // The underlay's size comes from a PNG in the temp folder, named "tmppdfpng" plus
              // the handle; this method only reads it. If the file is absent, the underlay offers
              // no Endpoint, Midpoint or Perpendicular candidate.
              string fileName = Path.GetTempPath() + "tmppdfpng" + underlay.Handle + ".png";
              if (File.Exists(fileName))
              {
                double width = 0.0;
                double height = 0.0;
                // The using block disposes the bitmap, releasing the file, before the corners are
                // computed.
                using (Bitmap bitmap = new Bitmap(fileName))
                {
                  // Size is pixels ÷ DPI × scale. Example: 1700 px at 200 DPI with Scale.X 2 gives
                  // 8.5 × 2 = 17 units. A zero resolution leaves that side at 0, so the corners
                  // collapse onto the position.
                  if (bitmap.HorizontalResolution != 0f)
                    width = (double) (bitmap.Width / bitmap.HorizontalResolution) * underlay.Scale.X;
                  if (bitmap.VerticalResolution != 0f)
                    height = (double) (bitmap.Height / bitmap.VerticalResolution) * underlay.Scale.Y;
                }
                // Corner layout before rotation: corner1 is the position, corner2 is the
                // diagonally opposite corner, corner3 shares corner1's X, and corner4 shares
                // corner1's Y. The edges tested below are 1–4, 4–2, 2–3 and 3–1.
                Vector3 corner1 = underlay.Position;
                Vector3 corner2 = new Vector3(underlay.Position.X + width, underlay.Position.Y + height, 0.0);
                Vector3 corner3 = new Vector3(underlay.Position.X, underlay.Position.Y + height, 0.0);
                Vector3 corner4 = new Vector3(underlay.Position.X + width, underlay.Position.Y, 0.0);
                // Each corner is rotated about the position: shifted to the origin, rotated by
                // Rotation (converted from degrees to radians), then shifted back. Skipping the
                // shift when the position is zero gives the same result. Corner1 is the position
                // itself, so it does not move. Example: with position (10,0) and width 5, corner4
                // (15,0) is shifted to (5,0), rotated, then moved back by (10,0).
                if (underlay.Rotation != 0.0)
                {
                  if (underlay.Position != Vector3.Zero)
                    corner1 -= underlay.Position;
                  corner1 = Matrix.RotationZ(underlay.Rotation * (System.Math.PI / 180.0)) * corner1;
                  if (underlay.Position != Vector3.Zero)
                    corner1 += underlay.Position;
                  if (underlay.Position != Vector3.Zero)
                    corner2 -= underlay.Position;
                  corner2 = Matrix.RotationZ(underlay.Rotation * (System.Math.PI / 180.0)) * corner2;
                  if (underlay.Position != Vector3.Zero)
                    corner2 += underlay.Position;
                  if (underlay.Position != Vector3.Zero)
                    corner3 -= underlay.Position;
                  corner3 = Matrix.RotationZ(underlay.Rotation * (System.Math.PI / 180.0)) * corner3;
                  if (underlay.Position != Vector3.Zero)
                    corner3 += underlay.Position;
                  if (underlay.Position != Vector3.Zero)
                    corner4 -= underlay.Position;
                  corner4 = Matrix.RotationZ(underlay.Rotation * (System.Math.PI / 180.0)) * corner4;
                  if (underlay.Position != Vector3.Zero)
                    corner4 += underlay.Position;
                }
                if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint))
                {
                  Vector2 vector2 = corner1.ToVector2();
                  double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                  if (num4 > val1)
                  {
                    num4 = val1;
                    vector1 = vector2;
                    pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                  }
                  vector2 = corner2.ToVector2();
                  val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                  if (num4 > val1)
                  {
                    num4 = val1;
                    vector1 = vector2;
                    pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                  }
                  vector2 = corner3.ToVector2();
                  val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                  if (num4 > val1)
                  {
                    num4 = val1;
                    vector1 = vector2;
                    pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                  }
                  vector2 = corner4.ToVector2();
                  val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                  if (num4 > val1)
                  {
                    num4 = val1;
                    vector1 = vector2;
                    pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                  }
                }
                if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint))
                {
                  // Midpoints of the four edges, in the same edge order as the layout above.
                  Vector2 vector2 = Vector2.MidPoint(corner1.ToVector2(), corner4.ToVector2());
                  double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                  if (num4 > val1)
                  {
                    num4 = val1;
                    vector1 = vector2;
                    pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
                  }
                  vector2 = Vector2.MidPoint(corner2.ToVector2(), corner4.ToVector2());
                  val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                  if (num4 > val1)
                  {
                    num4 = val1;
                    vector1 = vector2;
                    pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
                  }
                  vector2 = Vector2.MidPoint(corner2.ToVector2(), corner3.ToVector2());
                  val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                  if (num4 > val1)
                  {
                    num4 = val1;
                    vector1 = vector2;
                    pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
                  }
                  vector2 = Vector2.MidPoint(corner3.ToVector2(), corner1.ToVector2());
                  val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                  if (num4 > val1)
                  {
                    num4 = val1;
                    vector1 = vector2;
                    pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
                  }
                }
                if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
                {
                  // Feet of the perpendiculars from the last point onto the four edge lines, in
                  // the same edge order.
                  Vector2 vector2 = MathHelper.FootPerpendicular(corner1.ToVector2(), corner4.ToVector2(), this.m_LastWCSpoint);
                  double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                  if (num4 > val1)
                  {
                    num4 = val1;
                    vector1 = vector2;
                    pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
                  }
                  vector2 = MathHelper.FootPerpendicular(corner2.ToVector2(), corner4.ToVector2(), this.m_LastWCSpoint);
                  val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                  if (num4 > val1)
                  {
                    num4 = val1;
                    vector1 = vector2;
                    pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
                  }
                  vector2 = MathHelper.FootPerpendicular(corner2.ToVector2(), corner3.ToVector2(), this.m_LastWCSpoint);
                  val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                  if (num4 > val1)
                  {
                    num4 = val1;
                    vector1 = vector2;
                    pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
                  }
                  vector2 = MathHelper.FootPerpendicular(corner3.ToVector2(), corner1.ToVector2(), this.m_LastWCSpoint);
                  val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                  if (num4 > val1)
                  {
                    num4 = val1;
                    vector1 = vector2;
                    pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
                  }
                }
              }
            }
            break;
          case EntityType.Image:
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Insertion))
            {
              Vector2 vector2 = ((LorveLia.Entities.Image) entityObject).Position.ToVector2();
              double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
              if (num4 > val1)
              {
                num4 = val1;
                vector1 = vector2;
                pointShapeEnum = LorveLiaControl.PointShapeEnum.Insertion;
              }
            }
            // Same corner layout and rotation as the underlay, but the size comes directly from
            // Width and Height, with no file read and no scale. vector3_1 is the position corner,
            // vector2_1 the opposite corner, vector2_2 shares the position's X, and vector2_3
            // shares its Y.
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint) || this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint) || this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
            {
              LorveLia.Entities.Image image = (LorveLia.Entities.Image) entityObject;
              double width = image.Width;
              double height = image.Height;
              Vector3 position = image.Position;
              Vector3 vector3_1 = image.Position;
              Vector3 vector2_1 = new Vector3(position.X + width, position.Y + height, 0.0);
              Vector3 vector2_2 = new Vector3(position.X, position.Y + height, 0.0);
              Vector3 vector2_3 = new Vector3(position.X + width, position.Y, 0.0);
              if (image.Rotation != 0.0)
              {
                if (position != Vector3.Zero)
                  vector3_1 -= position;
                vector3_1 = Matrix.RotationZ(image.Rotation * (System.Math.PI / 180.0)) * vector3_1;
                if (position != Vector3.Zero)
                  vector3_1 += position;
                if (position != Vector3.Zero)
                  vector2_1 -= position;
                vector2_1 = Matrix.RotationZ(image.Rotation * (System.Math.PI / 180.0)) * vector2_1;
                if (position != Vector3.Zero)
                  vector2_1 += position;
                if (position != Vector3.Zero)
                  vector2_2 -= position;
                vector2_2 = Matrix.RotationZ(image.Rotation * (System.Math.PI / 180.0)) * vector2_2;
                if (position != Vector3.Zero)
                  vector2_2 += position;
                if (position != Vector3.Zero)
                  vector2_3 -= position;
                vector2_3 = Matrix.RotationZ(image.Rotation * (System.Math.PI / 180.0)) * vector2_3;
                if (position != Vector3.Zero)
                  vector2_3 += position;
              }
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint))
              {
                Vector2 vector4 = vector3_1.ToVector2();
                double val1 = Vector2.Distance(vector4, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector4;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                }
                vector4 = vector2_1.ToVector2();
                val1 = Vector2.Distance(vector4, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector4;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                }
                vector4 = vector2_2.ToVector2();
                val1 = Vector2.Distance(vector4, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector4;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                }
                vector4 = vector2_3.ToVector2();
                val1 = Vector2.Distance(vector4, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector4;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                }
              }
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint))
              {
                Vector2 vector4 = Vector2.MidPoint(vector3_1.ToVector2(), vector2_3.ToVector2());
                double val1 = Vector2.Distance(vector4, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector4;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
                }
                vector4 = Vector2.MidPoint(vector2_1.ToVector2(), vector2_3.ToVector2());
                val1 = Vector2.Distance(vector4, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector4;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
                }
                vector4 = Vector2.MidPoint(vector2_1.ToVector2(), vector2_2.ToVector2());
                val1 = Vector2.Distance(vector4, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector4;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
                }
                vector4 = Vector2.MidPoint(vector2_2.ToVector2(), vector3_1.ToVector2());
                val1 = Vector2.Distance(vector4, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector4;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
                }
              }
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
              {
                Vector2 vector4 = MathHelper.FootPerpendicular(vector3_1.ToVector2(), vector2_3.ToVector2(), this.m_LastWCSpoint);
                double val1 = Vector2.Distance(vector4, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector4;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
                vector4 = MathHelper.FootPerpendicular(vector2_1.ToVector2(), vector2_3.ToVector2(), this.m_LastWCSpoint);
                val1 = Vector2.Distance(vector4, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector4;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
                vector4 = MathHelper.FootPerpendicular(vector2_1.ToVector2(), vector2_2.ToVector2(), this.m_LastWCSpoint);
                val1 = Vector2.Distance(vector4, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector4;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
                vector4 = MathHelper.FootPerpendicular(vector2_2.ToVector2(), vector3_1.ToVector2(), this.m_LastWCSpoint);
                val1 = Vector2.Distance(vector4, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector4;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
              }
            }
            break;
          case EntityType.Face3D:
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint) || this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint) || this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
            {
              Face3D face3D = (Face3D) entityObject;
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint))
              {
                Vector2 vector2 = face3D.FirstVertex.ToVector2();
                double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                }
                vector2 = face3D.SecondVertex.ToVector2();
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                }
                vector2 = face3D.ThirdVertex.ToVector2();
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                }
                vector2 = face3D.FourthVertex.ToVector2();
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                }
              }
              // Face3D edges run 1→2→3→4→1.
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint))
              {
                Vector2 vector2 = Vector2.MidPoint(face3D.FirstVertex.ToVector2(), face3D.SecondVertex.ToVector2());
                double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
                }
                vector2 = Vector2.MidPoint(face3D.SecondVertex.ToVector2(), face3D.ThirdVertex.ToVector2());
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
                }
                vector2 = Vector2.MidPoint(face3D.ThirdVertex.ToVector2(), face3D.FourthVertex.ToVector2());
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
                }
                vector2 = Vector2.MidPoint(face3D.FourthVertex.ToVector2(), face3D.FirstVertex.ToVector2());
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
                }
              }
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
              {
                Vector2 vector2 = MathHelper.FootPerpendicular(face3D.FirstVertex.ToVector2(), face3D.SecondVertex.ToVector2(), this.m_LastWCSpoint);
                double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
                vector2 = MathHelper.FootPerpendicular(face3D.SecondVertex.ToVector2(), face3D.ThirdVertex.ToVector2(), this.m_LastWCSpoint);
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
                vector2 = MathHelper.FootPerpendicular(face3D.ThirdVertex.ToVector2(), face3D.FourthVertex.ToVector2(), this.m_LastWCSpoint);
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
                vector2 = MathHelper.FootPerpendicular(face3D.FourthVertex.ToVector2(), face3D.FirstVertex.ToVector2(), this.m_LastWCSpoint);
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
              }
            }
            break;
          case EntityType.Ole2Frame:
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Insertion))
            {
              // The Insertion point is the corner at (StartPoint.X, EndPoint.Y).
              Vector2 vector2 = new Vector2(((Ole2Frame) entityObject).StartPoint.X, ((Ole2Frame) entityObject).EndPoint.Y);
              double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
              if (num4 > val1)
              {
                num4 = val1;
                vector1 = vector2;
                pointShapeEnum = LorveLiaControl.PointShapeEnum.Insertion;
              }
            }
            // The four corners of the axis-aligned box spanned by StartPoint and EndPoint, with no
            // rotation applied. The third corner coincides with the Insertion point tested above,
            // so when both kinds are enabled the tie leaves the Insertion marker there.
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint))
            {
              Vector2 vector2 = ((Ole2Frame) entityObject).StartPoint.ToVector2();
              double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
              if (num4 > val1)
              {
                num4 = val1;
                vector1 = vector2;
                pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
              }
              vector2 = ((Ole2Frame) entityObject).EndPoint.ToVector2();
              val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
              if (num4 > val1)
              {
                num4 = val1;
                vector1 = vector2;
                pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
              }
              vector2 = new Vector2(((Ole2Frame) entityObject).StartPoint.X, ((Ole2Frame) entityObject).EndPoint.Y);
              val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
              if (num4 > val1)
              {
                num4 = val1;
                vector1 = vector2;
                pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
              }
              vector2 = new Vector2(((Ole2Frame) entityObject).EndPoint.X, ((Ole2Frame) entityObject).StartPoint.Y);
              val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
              if (num4 > val1)
              {
                num4 = val1;
                vector1 = vector2;
                pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
              }
            }
            break;
          case EntityType.Text:
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Insertion))
            {
              Vector2 vector2 = ((LorveLia.Entities.Text) entityObject).Position.ToVector2();
              double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
              if (num4 > val1)
              {
                num4 = val1;
                vector1 = vector2;
                pointShapeEnum = LorveLiaControl.PointShapeEnum.Insertion;
              }
            }
            break;
          case EntityType.MText:
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Insertion))
            {
              Vector2 vector2 = ((MText) entityObject).Position.ToVector2();
              double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
              if (num4 > val1)
              {
                num4 = val1;
                vector1 = vector2;
                pointShapeEnum = LorveLiaControl.PointShapeEnum.Insertion;
              }
            }
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Node))
            {
              // MText offers its MinExtension as a Node candidate.
              Vector2 vector2 = ((MText) entityObject).MinExtension;
              double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
              if (num4 > val1)
              {
                num4 = val1;
                vector1 = vector2;
                pointShapeEnum = LorveLiaControl.PointShapeEnum.Node;
              }
            }
            break;
          case EntityType.Line:
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint))
            {
              double val1 = Vector2.Distance(((Line) entityObject).StartPoint.ToVector2(), this.m_CurrentWCSpointNoSnap);
              if (num4 > val1)
              {
                num4 = val1;
                vector1 = ((Line) entityObject).StartPoint.ToVector2();
                pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
              }
              double val1_1 = Vector2.Distance(((Line) entityObject).EndPoint.ToVector2(), this.m_CurrentWCSpointNoSnap);
              if (num4 > val1_1)
              {
                num4 = val1_1;
                vector1 = ((Line) entityObject).EndPoint.ToVector2();
                pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
              }
            }
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint))
            {
              Vector2 v1 = ((Line) entityObject).StartPoint.ToVector2();
              Vector2 vector2 = Vector2.MidPoint(v1, ((Line) entityObject).EndPoint.ToVector2());
              double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
              if (num4 > val1)
              {
                num4 = val1;
                vector1 = vector2;
                pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
              }
            }
            // Foot of the perpendicular from the last point onto the line through StartPoint and
            // EndPoint.
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
            {
              Vector2 v1 = ((Line) entityObject).StartPoint.ToVector2();
              Vector2 vector2 = MathHelper.FootPerpendicular(v1, ((Line) entityObject).EndPoint.ToVector2(), this.m_LastWCSpoint);
              double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
              if (num4 > val1)
              {
                num4 = val1;
                vector1 = vector2;
                pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
              }
            }
            break;
          case EntityType.Trace:
            {
              Trace trace = (Trace) entityObject;
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint))
              {
                Vector2 vector2 = trace.FirstVertex.ToVector2();
                double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                }
                vector2 = trace.SecondVertex.ToVector2();
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                }
                vector2 = trace.ThirdVertex.ToVector2();
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                }
                vector2 = trace.FourthVertex.ToVector2();
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                }
              }
              // Edges run 1→2→4→3→1, with the third and fourth vertices swapped compared with
              // Face3D. This follows the order in which DXF lists the corners of a Trace or Solid.
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint))
              {
                Vector2 vector2 = Vector2.MidPoint(trace.FirstVertex.ToVector2(), trace.SecondVertex.ToVector2());
                double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
                }
                vector2 = Vector2.MidPoint(trace.SecondVertex.ToVector2(), trace.FourthVertex.ToVector2());
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
                }
                vector2 = Vector2.MidPoint(trace.FourthVertex.ToVector2(), trace.ThirdVertex.ToVector2());
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
                }
                vector2 = Vector2.MidPoint(trace.ThirdVertex.ToVector2(), trace.FirstVertex.ToVector2());
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
                }
              }
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
              {
                Vector2 vector2 = MathHelper.FootPerpendicular(trace.FirstVertex.ToVector2(), trace.SecondVertex.ToVector2(), this.m_LastWCSpoint);
                double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
                vector2 = MathHelper.FootPerpendicular(trace.SecondVertex.ToVector2(), trace.FourthVertex.ToVector2(), this.m_LastWCSpoint);
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
                vector2 = MathHelper.FootPerpendicular(trace.FourthVertex.ToVector2(), trace.ThirdVertex.ToVector2(), this.m_LastWCSpoint);
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
                vector2 = MathHelper.FootPerpendicular(trace.ThirdVertex.ToVector2(), trace.FirstVertex.ToVector2(), this.m_LastWCSpoint);
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
              }
              break;
            }
          case EntityType.Solid:
            {
              Solid solid = (Solid) entityObject;
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint))
              {
                Vector2 vector2 = solid.FirstVertex.ToVector2();
                double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                }
                vector2 = solid.SecondVertex.ToVector2();
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                }
                vector2 = solid.ThirdVertex.ToVector2();
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                }
                vector2 = solid.FourthVertex.ToVector2();
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                }
              }
              // Same 1→2→4→3→1 edge order as Trace.
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint))
              {
                Vector2 vector2 = Vector2.MidPoint(solid.FirstVertex.ToVector2(), solid.SecondVertex.ToVector2());
                double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
                }
                vector2 = Vector2.MidPoint(solid.SecondVertex.ToVector2(), solid.FourthVertex.ToVector2());
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
                }
                vector2 = Vector2.MidPoint(solid.FourthVertex.ToVector2(), solid.ThirdVertex.ToVector2());
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
                }
                vector2 = Vector2.MidPoint(solid.ThirdVertex.ToVector2(), solid.FirstVertex.ToVector2());
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
                }
              }
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
              {
                Vector2 vector2 = MathHelper.FootPerpendicular(solid.FirstVertex.ToVector2(), solid.SecondVertex.ToVector2(), this.m_LastWCSpoint);
                double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
                vector2 = MathHelper.FootPerpendicular(solid.SecondVertex.ToVector2(), solid.FourthVertex.ToVector2(), this.m_LastWCSpoint);
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
                vector2 = MathHelper.FootPerpendicular(solid.FourthVertex.ToVector2(), solid.ThirdVertex.ToVector2(), this.m_LastWCSpoint);
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
                vector2 = MathHelper.FootPerpendicular(solid.ThirdVertex.ToVector2(), solid.FirstVertex.ToVector2(), this.m_LastWCSpoint);
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
              }
              break;
            }
          case EntityType.MLine:
            {
              MLine mLine = (MLine) entityObject;
              if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint) || myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint) || myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
              {
                // Each segment joins two consecutive vertices. Every element of the MLine is
                // offset from the vertex location along the miter by the first value of its
                // Distances list. Example: location (0,0), miter (0,1) and distance 0.5 give
                // (0,0.5). Both ends read Distances[index1][0], so every vertex needs as many
                // element lists as the first end, each holding at least one value. With zero or
                // one vertex, no segment is tested.
                for (int index = 0; index < mLine.Vertexes.Count - 1; ++index)
                {
                  for (int index1 = 0; index1 < mLine.Vertexes[index].Distances.Count<List<double>>(); ++index1)
                  {
                    Vector2 vector2 = new Vector2(mLine.Vertexes[index].Location.X + mLine.Vertexes[index].Distances[index1][0] * mLine.Vertexes[index].Miter.X, mLine.Vertexes[index].Location.Y + mLine.Vertexes[index].Distances[index1][0] * mLine.Vertexes[index].Miter.Y);
                    Vector2 vector3 = new Vector2(mLine.Vertexes[index + 1].Location.X + mLine.Vertexes[index + 1].Distances[index1][0] * mLine.Vertexes[index + 1].Miter.X, mLine.Vertexes[index + 1].Location.Y + mLine.Vertexes[index + 1].Distances[index1][0] * mLine.Vertexes[index + 1].Miter.Y);
                    if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint))
                    {
                      Vector2 vector4 = vector2;
                      double val1 = Vector2.Distance(vector4, this.m_CurrentWCSpointNoSnap);
                      if (num4 > val1)
                      {
                        num4 = val1;
                        vector1 = vector4;
                        pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                      }
                      vector4 = vector3;
                      val1 = Vector2.Distance(vector4, this.m_CurrentWCSpointNoSnap);
                      if (num4 > val1)
                      {
                        num4 = val1;
                        vector1 = vector4;
                        pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                      }
                    }
                    if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint))
                    {
                      Vector2 vector4 = Vector2.MidPoint(vector2, vector3);
                      double val1 = Vector2.Distance(vector4, this.m_CurrentWCSpointNoSnap);
                      if (num4 > val1)
                      {
                        num4 = val1;
                        vector1 = vector4;
                        pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
                      }
                    }
                    if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular))
                    {
                      Vector2 vector4 = MathHelper.FootPerpendicular(vector2, vector3, this.m_LastWCSpoint);
                      double val1 = Vector2.Distance(vector4, this.m_CurrentWCSpointNoSnap);
                      if (num4 > val1)
                      {
                        num4 = val1;
                        vector1 = vector4;
                        pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
                      }
                    }
                  }
                }
              }
              // For a closed MLine, the closing segment from the last vertex to the first adds
              // only Midpoint and Perpendicular candidates. Its ends are already covered as
              // endpoints of the other segments.
              if ((myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint) || myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X)) && mLine.IsClosed)
              {
                for (int index = 0; index < mLine.Vertexes[mLine.Vertexes.Count - 1].Distances.Count<List<double>>(); ++index)
                {
                  Vector2 vector2 = new Vector2(mLine.Vertexes[mLine.Vertexes.Count - 1].Location.X + mLine.Vertexes[mLine.Vertexes.Count - 1].Distances[index][0] * mLine.Vertexes[mLine.Vertexes.Count - 1].Miter.X, mLine.Vertexes[mLine.Vertexes.Count - 1].Location.Y + mLine.Vertexes[mLine.Vertexes.Count - 1].Distances[index][0] * mLine.Vertexes[mLine.Vertexes.Count - 1].Miter.Y);
                  Vector2 vector3 = new Vector2(mLine.Vertexes[0].Location.X + mLine.Vertexes[0].Distances[index][0] * mLine.Vertexes[0].Miter.X, mLine.Vertexes[0].Location.Y + mLine.Vertexes[0].Distances[index][0] * mLine.Vertexes[0].Miter.Y);
                  if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint))
                  {
                    Vector2 vector4 = Vector2.MidPoint(vector2, vector3);
                    double val1 = Vector2.Distance(vector4, this.m_CurrentWCSpointNoSnap);
                    if (num4 > val1)
                    {
                      num4 = val1;
                      vector1 = vector4;
                      pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
                    }
                  }
                  if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular))
                  {
                    Vector2 vector4 = MathHelper.FootPerpendicular(vector2, vector3, this.m_LastWCSpoint);
                    double val1 = Vector2.Distance(vector4, this.m_CurrentWCSpointNoSnap);
                    if (num4 > val1)
                    {
                      num4 = val1;
                      vector1 = vector4;
                      pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
                    }
                  }
                }
              }
              break;
            }
          case EntityType.XLine:
            {
              LorveLia.Entities.Line secLine1 = new LorveLia.Entities.Line();
              if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
              {
                // Unlike val2, this construction segment has a fixed half-length of 10000 drawing
                // units. It is centred on the origin and runs both ways along the computed angle.
                double val5 = 10000.0;
                double num24 = Vector3.AngleBetween(((XLine) entityObject).Origin, ((XLine) entityObject).Origin + ((XLine) entityObject).Direction);
                secLine1.StartPoint = new Vector3(((XLine) entityObject).Origin.X + val5 * System.Math.Cos(num24), ((XLine) entityObject).Origin.Y + val5 * System.Math.Sin(num24), 0.0);
                secLine1.EndPoint = new Vector3(((XLine) entityObject).Origin.X + val5 * System.Math.Cos(num24 + System.Math.PI), ((XLine) entityObject).Origin.Y + val5 * System.Math.Sin(num24 + System.Math.PI), 0.0);
                Vector2 vector2 = MathHelper.FootPerpendicular(secLine1.StartPoint.ToVector2(), secLine1.EndPoint.ToVector2(), this.m_LastWCSpoint);
                double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
              }
              break;
            }
          case EntityType.Ray:
            if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
            {
              // The ray is modelled as a 10000-unit segment that starts at its origin and runs
              // forward only.
              double val5 = 10000.0;
              LorveLia.Entities.Line line = new LorveLia.Entities.Line();
              double num25 = Vector3.AngleBetween(((Ray) entityObject).Origin, ((Ray) entityObject).Origin + ((Ray) entityObject).Direction);
              line.StartPoint = ((Ray) entityObject).Origin;
              line.EndPoint = new Vector3(((Ray) entityObject).Origin.X + val5 * System.Math.Cos(num25), ((Ray) entityObject).Origin.Y + val5 * System.Math.Sin(num25), 0.0);
              Vector2 vector2 = MathHelper.FootPerpendicular(line.StartPoint.ToVector2(), line.EndPoint.ToVector2(), this.m_LastWCSpoint);
              double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
              if (num4 > val1)
              {
                num4 = val1;
                vector1 = vector2;
                pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
              }
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint))
              {
                double val5_1 = Vector2.Distance(((Ray) entityObject).Origin.ToVector2(), this.m_CurrentWCSpointNoSnap);
                if (num4 > val5_1)
                {
                  num4 = val5_1;
                  vector1 = ((Ray) entityObject).Origin.ToVector2();
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                }
              }
            }
            break;
          case EntityType.Arc:
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint))
            {
              Vector2 vector2 = ((Arc) entityObject).StartPoint.ToVector2();
              double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
              if (num4 > val1)
              {
                num4 = val1;
                vector1 = vector2;
                pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
              }
              vector2 = ((Arc) entityObject).EndPoint.ToVector2();
              val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
              if (num4 > val1)
              {
                num4 = val1;
                vector1 = vector2;
                pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
              }
            }
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Center))
            {
              Vector2 vector2 = ((Arc) entityObject).Center.ToVector2();
              double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
              if (num4 > val1)
              {
                num4 = val1;
                vector1 = vector2;
                pointShapeEnum = LorveLiaControl.PointShapeEnum.Center;
              }
            }
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint))
            {
              Vector2 vector2 = ((Arc) entityObject).MidPoint.ToVector2();
              double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
              if (num4 > val1)
              {
                num4 = val1;
                vector1 = vector2;
                pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
              }
            }
            {
              // Tangent points are offered only when FindTangents returns true. Both returned
              // points then compete on their distance from the cursor.
              Vector2 tangent1;
              Vector2 tangent2;
              if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Tangent) && !double.IsNaN(this.m_LastWCSpoint.X) && MathHelper.FindTangents((Arc) entityObject, this.m_LastWCSpoint, out tangent1, out tangent2))
              {
                double num10 = Vector2.Distance(tangent1, this.m_CurrentWCSpointNoSnap);
                if (num4 > num10)
                {
                  num4 = num10;
                  vector1 = tangent1;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Tangent;
                }
                double num11 = Vector2.Distance(tangent2, this.m_CurrentWCSpointNoSnap);
                if (num4 > num11)
                {
                  num4 = num11;
                  vector1 = tangent2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Tangent;
                }
              }
            }
            // Builds a line through the last point at the angle Vector2.Angle gives for the last
            // point and the arc centre, reaching val2 in each direction. Of its crossings with the
            // arc, the one nearest Global.LastClick is kept, and that point then competes on its
            // distance from the cursor.
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
            {
              double num12 = Vector2.Angle(this.m_LastWCSpoint, ((Arc) entityObject).Center.ToVector2());
              Vector2 vector2 = new Vector2()
              {
                X = this.m_LastWCSpoint.X + val2 * System.Math.Cos(num12),
                Y = this.m_LastWCSpoint.Y + val2 * System.Math.Sin(num12)
              };
              Vector2 vector3 = new Vector2()
              {
                X = this.m_LastWCSpoint.X + val2 * System.Math.Cos(num12 + System.Math.PI),
                Y = this.m_LastWCSpoint.Y + val2 * System.Math.Sin(num12 + System.Math.PI)
              };
              Line secLine = new Line(vector2, vector3);
              Vector2 vector4 = Vector2.NaN;
              double val1 = 1E+20;
              foreach (Vector2 intersection in MathHelper.FindIntersections(entityObject, secLine))
              {
                // The crossing kept is the one nearest Global.LastClick, not the one nearest the
                // cursor.
                double num13 = Vector2.Distance(intersection, Global.LastClick);
                if (val1 > num13)
                {
                  val1 = num13;
                  vector4 = intersection;
                }
              }
              // vector4 stays NaN when the line misses the arc, and then no Perpendicular
              // candidate is offered.
              if (!double.IsNaN(vector4.X))
              {
                Vector2 vector5 = vector4;
                double num14 = Vector2.Distance(vector5, this.m_CurrentWCSpointNoSnap);
                if (num4 > num14)
                {
                  num4 = num14;
                  vector1 = vector5;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
              }
            }
            break;
          case EntityType.Circle:
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Center))
            {
              Vector2 vector2 = ((Circle) entityObject).Center.ToVector2();
              double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
              if (num4 > val1)
              {
                num4 = val1;
                vector1 = vector2;
                pointShapeEnum = LorveLiaControl.PointShapeEnum.Center;
              }
            }
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Quadrant))
            {
              // Quadrant points lie left, right, below and above the centre. Example: centre (5,5)
              // with radius 2 gives (3,5), (7,5), (5,3) and (5,7).
              Vector2 vector2 = ((Circle) entityObject).Center.ToVector2() - new Vector2(((Circle) entityObject).Radius, 0.0);
              double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
              if (num4 > val1)
              {
                num4 = val1;
                vector1 = vector2;
                pointShapeEnum = LorveLiaControl.PointShapeEnum.Quadrant;
              }
              vector2 = ((Circle) entityObject).Center.ToVector2() + new Vector2(((Circle) entityObject).Radius, 0.0);
              val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
              if (num4 > val1)
              {
                num4 = val1;
                vector1 = vector2;
                pointShapeEnum = LorveLiaControl.PointShapeEnum.Quadrant;
              }
              vector2 = ((Circle) entityObject).Center.ToVector2() - new Vector2(0.0, ((Circle) entityObject).Radius);
              val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
              if (num4 > val1)
              {
                num4 = val1;
                vector1 = vector2;
                pointShapeEnum = LorveLiaControl.PointShapeEnum.Quadrant;
              }
              vector2 = ((Circle) entityObject).Center.ToVector2() + new Vector2(0.0, ((Circle) entityObject).Radius);
              val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
              if (num4 > val1)
              {
                num4 = val1;
                vector1 = vector2;
                pointShapeEnum = LorveLiaControl.PointShapeEnum.Quadrant;
              }
            }
            {
              Vector2 tangent1;
              Vector2 tangent2;
              if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Tangent) && !double.IsNaN(this.m_LastWCSpoint.X) && MathHelper.FindTangents((Circle) entityObject, this.m_LastWCSpoint, out tangent1, out tangent2))
              {
                double num15 = Vector2.Distance(tangent1, this.m_CurrentWCSpointNoSnap);
                if (num4 > num15)
                {
                  num4 = num15;
                  vector1 = tangent1;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Tangent;
                }
                double num16 = Vector2.Distance(tangent2, this.m_CurrentWCSpointNoSnap);
                if (num4 > num16)
                {
                  num4 = num16;
                  vector1 = tangent2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Tangent;
                }
              }
            }
            // Same construction as for the arc, intersected with the full circle.
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
            {
              double num17 = Vector2.Angle(this.m_LastWCSpoint, ((Circle) entityObject).Center.ToVector2());
              Vector2 vector2 = new Vector2()
              {
                X = this.m_LastWCSpoint.X + val2 * System.Math.Cos(num17),
                Y = this.m_LastWCSpoint.Y + val2 * System.Math.Sin(num17)
              };
              Vector2 vector3 = new Vector2()
              {
                X = this.m_LastWCSpoint.X + val2 * System.Math.Cos(num17 + System.Math.PI),
                Y = this.m_LastWCSpoint.Y + val2 * System.Math.Sin(num17 + System.Math.PI)
              };
              Line secLine = new Line(vector2, vector3);
              Vector2 vector4 = Vector2.NaN;
              double val1 = 1E+20;
              foreach (Vector2 intersection in MathHelper.FindIntersections(entityObject, secLine))
              {
                double num18 = Vector2.Distance(intersection, Global.LastClick);
                if (val1 > num18)
                {
                  val1 = num18;
                  vector4 = intersection;
                }
              }
              if (!double.IsNaN(vector4.X))
              {
                Vector2 vector5 = vector4;
                double num19 = Vector2.Distance(vector5, this.m_CurrentWCSpointNoSnap);
                if (num4 > num19)
                {
                  num4 = num19;
                  vector1 = vector5;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
              }
            }
            break;
          case EntityType.Ellipse:
            {
              LorveLia.Entities.Ellipse ellipse = (LorveLia.Entities.Ellipse) entityObject;
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Center))
              {
                Vector2 vector2 = ellipse.Center.ToVector2();
                double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Center;
                }
              }
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Quadrant) && ellipse.IsFullEllipse)
              {
                // Visits four parameter values a quarter turn apart, starting at 0. MajorAxis and
                // MinorAxis are halved to give the semi-axes, then the point is rotated by
                // Rotation (in degrees) and offset by the centre. Example: MajorAxis 10, MinorAxis
                // 4, Rotation 0 and centre (1,1) give (6,1), (1,3), (-4,1) and (1,-1).
                for (double num6 = 0.0; num6 < 2.0 * System.Math.PI; num6 += System.Math.PI / 2.0)
                {
                  Vector2 vector2 = (MathHelper.RotateAboutAxis(new Vector3(ellipse.MajorAxis / 2.0 * System.Math.Cos(num6), ellipse.MinorAxis / 2.0 * System.Math.Sin(num6), 0.0), Vector3.UnitZ, ellipse.Rotation * (System.Math.PI / 180.0)) + ellipse.Center).ToVector2();
                  double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                  if (num4 > val1)
                  {
                    num4 = val1;
                    vector1 = vector2;
                    pointShapeEnum = LorveLiaControl.PointShapeEnum.Quadrant;
                  }
                }
              }
              // Endpoints are offered only for a partial ellipse. StartAngle and EndAngle are used
              // directly as the parameter in radians, with the same semi-axes, rotation and offset
              // as the quadrant points.
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint) && !ellipse.IsFullEllipse)
              {
                Vector2 vector2 = (MathHelper.RotateAboutAxis(new Vector3(ellipse.MajorAxis / 2.0 * System.Math.Cos(ellipse.StartAngle), ellipse.MinorAxis / 2.0 * System.Math.Sin(ellipse.StartAngle), 0.0), Vector3.UnitZ, ellipse.Rotation * (System.Math.PI / 180.0)) + ellipse.Center).ToVector2();
                double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                }
                vector2 = (MathHelper.RotateAboutAxis(new Vector3(ellipse.MajorAxis / 2.0 * System.Math.Cos(ellipse.EndAngle), ellipse.MinorAxis / 2.0 * System.Math.Sin(ellipse.EndAngle), 0.0), Vector3.UnitZ, ellipse.Rotation * (System.Math.PI / 180.0)) + ellipse.Center).ToVector2();
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                }
              }
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint) && !ellipse.IsFullEllipse)
              {
                double startAngle2 = ellipse.StartAngle;
                double endAngle2 = ellipse.EndAngle;
                // Moves the end past the start when the range wraps through zero. Example: start
                // 5.5 and end 0.5 become 5.5 and 6.783, giving a mid parameter of 6.142.
                if (endAngle2 < startAngle2)
                  endAngle2 += 2.0 * System.Math.PI;
                double num7 = (endAngle2 - startAngle2) / 2.0 + startAngle2;
                Vector2 vector2 = (MathHelper.RotateAboutAxis(new Vector3(ellipse.MajorAxis / 2.0 * System.Math.Cos(num7), ellipse.MinorAxis / 2.0 * System.Math.Sin(num7), 0.0), Vector3.UnitZ, ellipse.Rotation * (System.Math.PI / 180.0)) + ellipse.Center).ToVector2();
                double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
                }
              }
              Vector2 tangent1;
              Vector2 tangent2;
              if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Tangent) && !double.IsNaN(this.m_LastWCSpoint.X) && MathHelper.FindTangents(ellipse, this.m_LastWCSpoint, out tangent1, out tangent2))
              {
                double num8 = Vector2.Distance(tangent1, this.m_CurrentWCSpointNoSnap);
                if (num4 > num8)
                {
                  num4 = num8;
                  vector1 = tangent1;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Tangent;
                }
                double num9 = Vector2.Distance(tangent2, this.m_CurrentWCSpointNoSnap);
                if (num4 > num9)
                {
                  num4 = num9;
                  vector1 = tangent2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Tangent;
                }
              }
              break;
            }
          case EntityType.LightWeightPolyline:
          case EntityType.Polyline:
            {
              Vector2 vector6 = Vector2.NaN;
              bool flag1 = false;
              // The two lists share an index. The bulge at index i describes the segment from
              // vertex i to vertex i+1, or from the last vertex back to vertex 0 on a closed
              // polyline.
              List<Vector2> vector2List1 = new List<Vector2>();
              List<double> doubleList1 = new List<double>();
              switch (entityObject.Type)
              {
                case EntityType.Polyline:
                  foreach (PolylineVertex vertex in ((LorveLia.Entities.Polyline) entityObject).Vertexes)
                  {
                    vector2List1.Add(vertex.Position.ToVector2());
                    doubleList1.Add(vertex.Bulge);
                  }
                  flag1 = ((LorveLia.Entities.Polyline) entityObject).IsClosed;
                  break;
                case EntityType.LightWeightPolyline:
                  foreach (LwPolylineVertex vertex in ((LorveLia.Entities.LwPolyline) entityObject).Vertexes)
                  {
                    vector2List1.Add(vertex.ToVector2());
                    doubleList1.Add(vertex.Bulge);
                  }
                  flag1 = ((LorveLia.Entities.LwPolyline) entityObject).IsClosed;
                  break;
              }
              // Only closed polylines offer a geometric centre. The entity is exploded, rebuilt as
              // an LwPolyline from those parts, and PolygonCenter is taken over the rebuilt
              // vertices.
              if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.GeometricCenter) & flag1)
              {
                List<EntityObject> entityObjectList = new List<EntityObject>();
                if (entityObject.Type == EntityType.LightWeightPolyline)
                  entityObjectList = ((LorveLia.Entities.LwPolyline) entityObject).Explode();
                else
                  entityObjectList = ((LorveLia.Entities.Polyline) entityObject).Explode();
                LorveLia.Entities.LwPolyline lwPolyline = new LorveLia.Entities.LwPolyline(entityObjectList, false, 20);
                Vector2[] vector = new Vector2[lwPolyline.Vertexes.Count];
                for (int index = 0; index < lwPolyline.Vertexes.Count; ++index)
                  vector[index] = lwPolyline.Vertexes[index].Position;
                Vector2 polygonCenter = MathHelper.PolygonCenter(vector);
                double val1 = Vector2.Distance(polygonCenter, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.GeometricCenter;
                  vector1 = polygonCenter;
                }
              }
              // For vertex i, Vertex and Endpoint test the vertex itself, while the other kinds
              // test the segment that starts there. The last vertex owns a segment only when the
              // polyline is closed, and that segment wraps to vertex 0. With zero or one vertex,
              // no segment is tested.
              for (int index1 = 0; index1 < vector2List1.Count; ++index1)
              {
                // Vertex is tested before Endpoint on the same point. With both enabled, the Cross
                // shape wins the tie, so the Square shape appears only when Vertex is off.
                if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Vertex))
                {
                  Vector2 vector2 = vector2List1[index1];
                  double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                  if (num4 > val1)
                  {
                    num4 = val1;
                    vector1 = vector2;
                    pointShapeEnum = LorveLiaControl.PointShapeEnum.Cross;
                  }
                }
                if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint))
                {
                  Vector2 vector2 = vector2List1[index1];
                  double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                  if (num4 > val1)
                  {
                    num4 = val1;
                    vector1 = vector2;
                    pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                  }
                }
                if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
                {
                  if (index1 < vector2List1.Count - 1)
                  {
                    if (MathHelper.IsZero(doubleList1[index1]))
                    {
                      // For a straight segment, the foot dropped from Global.LastClick must lie on
                      // the segment, as checked by IsInsideLine. The candidate stored in vector6
                      // is the foot dropped from m_LastWCSpoint. num4 here takes the distance from
                      // Global.LastClick to the foot, not the distance from the cursor.
                      Vector2 vector2 = MathHelper.FootPerpendicular(vector2List1[index1], vector2List1[index1 + 1], Global.LastClick);
                      if (MathHelper.IsInsideLine(new Line(vector2List1[index1], vector2List1[index1 + 1]), vector2.X, vector2.Y))
                      {
                        double val1 = Vector2.Distance(Global.LastClick, vector2);
                        if (num4 > val1)
                        {
                          num4 = val1;
                          vector6 = MathHelper.FootPerpendicular(vector2List1[index1], vector2List1[index1 + 1], this.m_LastWCSpoint);
                        }
                      }
                    }
                    else
                    {
                      Vector2 centralPoint;
                      double radius;
                      double startAngle4;
                      double endAngle4;
                      // BulgeParam turns the two vertices and the bulge into the arc's centre,
                      // radius and angles. The line through the last point is then intersected
                      // with that arc, and each crossing is measured from Global.LastClick.
                      MathHelper.BulgeParam(vector2List1[index1], vector2List1[index1 + 1], doubleList1[index1], out centralPoint, out radius, out startAngle4, out endAngle4);
                      double num20 = Vector2.Angle(this.m_LastWCSpoint, centralPoint);
                      Vector2 vector2 = new Vector2()
                      {
                        X = this.m_LastWCSpoint.X + val2 * System.Math.Cos(num20),
                        Y = this.m_LastWCSpoint.Y + val2 * System.Math.Sin(num20)
                      };
                      Vector2 vector3 = new Vector2()
                      {
                        X = this.m_LastWCSpoint.X + val2 * System.Math.Cos(num20 + System.Math.PI),
                        Y = this.m_LastWCSpoint.Y + val2 * System.Math.Sin(num20 + System.Math.PI)
                      };
                      Line secLine = new Line(vector2, vector3);
                      foreach (Vector2 intersection in MathHelper.FindIntersections(new Arc(centralPoint, radius, startAngle4, endAngle4), secLine))
                      {
                        double num21 = Vector2.Distance(intersection, Global.LastClick);
                        if (num4 > num21)
                        {
                          num4 = num21;
                          vector1 = intersection;
                          vector6 = intersection;
                        }
                      }
                    }
                  }
                  else if (flag1)
                  {
                    // Closing segment from the last vertex back to vertex 0, using the last
                    // vertex's bulge.
                    if (MathHelper.IsZero(doubleList1[index1]))
                    {
                      Vector2 vector2 = MathHelper.FootPerpendicular(vector2List1[index1], vector2List1[0], Global.LastClick);
                      if (MathHelper.IsInsideLine(new Line(vector2List1[index1], vector2List1[0]), vector2.X, vector2.Y))
                      {
                        double val1 = Vector2.Distance(Global.LastClick, vector2);
                        if (num4 > val1)
                        {
                          num4 = val1;
                          vector6 = MathHelper.FootPerpendicular(vector2List1[index1], vector2List1[0], this.m_LastWCSpoint);
                        }
                      }
                    }
                    else
                    {
                      Vector2 centralPoint;
                      double radius;
                      double startAngle5;
                      double endAngle5;
                      MathHelper.BulgeParam(vector2List1[index1], vector2List1[0], doubleList1[index1], out centralPoint, out radius, out startAngle5, out endAngle5);
                      double num22 = Vector2.Angle(this.m_LastWCSpoint, centralPoint);
                      Vector2 vector2 = new Vector2()
                      {
                        X = this.m_LastWCSpoint.X + val2 * System.Math.Cos(num22),
                        Y = this.m_LastWCSpoint.Y + val2 * System.Math.Sin(num22)
                      };
                      Vector2 vector3 = new Vector2()
                      {
                        X = this.m_LastWCSpoint.X + val2 * System.Math.Cos(num22 + System.Math.PI),
                        Y = this.m_LastWCSpoint.Y + val2 * System.Math.Sin(num22 + System.Math.PI)
                      };
                      Line secLine = new Line(vector2, vector3);
                      foreach (Vector2 intersection in MathHelper.FindIntersections(new Arc(centralPoint, radius, startAngle5, endAngle5), secLine))
                      {
                        double num23 = Vector2.Distance(intersection, Global.LastClick);
                        if (num4 > num23)
                        {
                          num4 = num23;
                          vector1 = intersection;
                          vector6 = intersection;
                        }
                      }
                    }
                  }
                }
                if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint))
                {
                  if (index1 < vector2List1.Count - 1)
                  {
                    if (MathHelper.IsZero(doubleList1[index1]))
                    {
                      Vector2 vector2 = Vector2.MidPoint(vector2List1[index1], vector2List1[index1 + 1]);
                      double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                      if (num4 > val1)
                      {
                        num4 = val1;
                        vector1 = vector2;
                        pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
                      }
                    }
                    else
                    {
                      Vector2 centralPoint;
                      double radius;
                      double startAngle6;
                      double endAngle6;
                      MathHelper.BulgeParam(vector2List1[index1], vector2List1[index1 + 1], doubleList1[index1], out centralPoint, out radius, out startAngle6, out endAngle6);
                      Vector2 vector2 = MathHelper.ArcMidPoint(centralPoint, radius, startAngle6, endAngle6);
                      double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                      if (num4 > val1)
                      {
                        num4 = val1;
                        vector1 = vector2;
                        pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
                      }
                    }
                  }
                  else if (flag1)
                  {
                    if (MathHelper.IsZero(doubleList1[index1]))
                    {
                      Vector2 vector2 = Vector2.MidPoint(vector2List1[index1], vector2List1[0]);
                      double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                      if (num4 > val1)
                      {
                        num4 = val1;
                        vector1 = vector2;
                        pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
                      }
                    }
                    else
                    {
                      Vector2 centralPoint;
                      double radius;
                      double startAngle7;
                      double endAngle7;
                      MathHelper.BulgeParam(vector2List1[index1], vector2List1[0], doubleList1[index1], out centralPoint, out radius, out startAngle7, out endAngle7);
                      Vector2 vector2 = MathHelper.ArcMidPoint(centralPoint, radius, startAngle7, endAngle7);
                      double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                      if (num4 > val1)
                      {
                        num4 = val1;
                        vector1 = vector2;
                        pointShapeEnum = LorveLiaControl.PointShapeEnum.Triangle;
                      }
                    }
                  }
                }
                if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Center))
                {
                  if (index1 < vector2List1.Count - 1)
                  {
                    // Only bulged segments offer a Center candidate. A straight segment has no
                    // centre.
                    if (!MathHelper.IsZero(doubleList1[index1]))
                    {
                      Vector2 centralPoint;
                      double radius;
                      double startAngle8;
                      double endAngle8;
                      MathHelper.BulgeParam(vector2List1[index1], vector2List1[index1 + 1], doubleList1[index1], out centralPoint, out radius, out startAngle8, out endAngle8);
                      Vector2 vector2 = centralPoint;
                      double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                      if (num4 > val1)
                      {
                        num4 = val1;
                        vector1 = vector2;
                        pointShapeEnum = LorveLiaControl.PointShapeEnum.Center;
                      }
                    }
                  }
                  else if (flag1)
                  {
                    Vector2 centralPoint;
                    double radius;
                    double startAngle9;
                    double endAngle9;
                    MathHelper.BulgeParam(vector2List1[index1], vector2List1[0], doubleList1[index1], out centralPoint, out radius, out startAngle9, out endAngle9);
                    Vector2 vector2 = centralPoint;
                    double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                    if (num4 > val1)
                    {
                      num4 = val1;
                      vector1 = vector2;
                      pointShapeEnum = LorveLiaControl.PointShapeEnum.Center;
                    }
                  }
                }
              }
              // vector6 holds the perpendicular candidate gathered over all segments. It is
              // offered against the cursor distance only here, after the loop.
              if (!double.IsNaN(vector6.X))
              {
                Vector2 vector2 = vector6;
                double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
              }
              if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.GeometricCenter) & flag1)
              {
                List<EntityObject> entityObjectList = new List<EntityObject>();
                if (entityObject.Type == EntityType.LightWeightPolyline)
                  entityObjectList = ((LorveLia.Entities.LwPolyline) entityObject).Explode();
                else
                  entityObjectList = ((LorveLia.Entities.Polyline) entityObject).Explode();
                LorveLia.Entities.LwPolyline lwPolyline = new LorveLia.Entities.LwPolyline(entityObjectList, false, 20);
                Vector2[] vector = new Vector2[lwPolyline.Vertexes.Count];
                for (int index = 0; index < lwPolyline.Vertexes.Count; ++index)
                  vector[index] = lwPolyline.Vertexes[index].Position;
                Vector2 polygonCenter = MathHelper.PolygonCenter(vector);
                double val1 = Vector2.Distance(polygonCenter, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.GeometricCenter;
                  vector1 = polygonCenter;
                }
              }
              break;
            }
          case EntityType.Spline:
            {
              LorveLia.Entities.Spline spline = (LorveLia.Entities.Spline) entityObject;
              // For an open spline, the first and last control points are taken as its ends; at
              // least one control point is needed. A closed spline offers no endpoints.
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint) && !spline.IsClosed)
              {
                Vector2 vector2 = spline.ControlPoints[0].Position.ToVector2();
                double val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                }
                vector2 = spline.ControlPoints[spline.ControlPoints.Count - 1].Position.ToVector2();
                val1 = Vector2.Distance(vector2, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  vector1 = vector2;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.Square;
                }
              }
              // The centre of a closed spline is taken over the vertices of
              // spline.ToPolyline(100).
              if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.GeometricCenter) && spline.IsClosed)
              {
                LorveLia.Entities.Polyline polyline = spline.ToPolyline(100);
                Vector2[] vector = new Vector2[polyline.Vertexes.Count];
                for (int index = 0; index < polyline.Vertexes.Count; ++index)
                  vector[index] = polyline.Vertexes[index].Position.ToVector2();
                Vector2 polygonCenter = MathHelper.PolygonCenter(vector);
                double val1 = Vector2.Distance(polygonCenter, this.m_CurrentWCSpointNoSnap);
                if (num4 > val1)
                {
                  num4 = val1;
                  pointShapeEnum = LorveLiaControl.PointShapeEnum.GeometricCenter;
                  vector1 = polygonCenter;
                }
              }
              break;
            }
        }
        // Nearest casts a segment of length val2 from the last point through the cursor and takes
        // its crossings with the entity. A crossing is taken only while the best distance so far
        // exceeds twice the cursor selection size in world units, so a specific snap already
        // inside that radius keeps priority. Example: if CursorSelectionSize converts to 0.5
        // units, the threshold is 1.0, and an endpoint 0.8 from the cursor is kept.
        if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Nearest) && !double.IsNaN(this.m_LastWCSpoint.X))
        {
          double num26 = Vector2.Angle(this.m_LastWCSpoint, this.m_CurrentWCSpointNoSnap);
          LorveLia.Entities.Line secLine = new LorveLia.Entities.Line(this.m_LastWCSpoint.ToVector3(), new Vector3(this.m_LastWCSpoint.X + val2 * System.Math.Cos(num26), this.m_LastWCSpoint.Y + val2 * System.Math.Sin(num26), 0.0));
          foreach (Vector2 intersection in MathHelper.FindIntersections(entityObject, secLine))
          {
            double num27 = Vector2.Distance(intersection, this.m_CurrentWCSpointNoSnap);
            if (num4 > num27 && num4 > 2.0 * (double) this.PixelToWorld(this.CursorSelectionSize))
            {
              num4 = num27;
              vector1 = intersection;
              pointShapeEnum = LorveLiaControl.PointShapeEnum.Nearest;
            }
          }
        }
        if (!double.IsNaN(vector1.X))
        {
          // With highlighting off, the point is still returned, but flagOsnapPoint stays false and
          // no marker is drawn and no event is raised.
          if (this.m_HighlightGrabPointsOnHover)
          {
            this.flagOsnapPoint = true;
            this.ShowRubberBandGrabPoint(vector1, this.m_GrabPointsSize, pointShapeEnum);
            ObjectOsnapTypeFlags flag2 = ObjectOsnapTypeFlags.None;
            // Maps the marker shape back to the flag reported to the host. Cross is used by both
            // Intersection and polyline Vertex snaps, so a Vertex snap is reported as
            // Intersection. Square is used for every endpoint and corner kind, so it is reported
            // as Endpoint. Any shape not listed here is reported as None.
            switch (pointShapeEnum)
            {
              case LorveLiaControl.PointShapeEnum.Circle:
              case LorveLiaControl.PointShapeEnum.Center:
                flag2 = ObjectOsnapTypeFlags.Center;
                break;
              case LorveLiaControl.PointShapeEnum.Cross:
                flag2 = ObjectOsnapTypeFlags.Intersection;
                break;
              case LorveLiaControl.PointShapeEnum.Square:
                flag2 = ObjectOsnapTypeFlags.Endpoint;
                break;
              case LorveLiaControl.PointShapeEnum.Triangle:
                flag2 = ObjectOsnapTypeFlags.Midpoint;
                break;
              case LorveLiaControl.PointShapeEnum.GeometricCenter:
                flag2 = ObjectOsnapTypeFlags.GeometricCenter;
                break;
              case LorveLiaControl.PointShapeEnum.Quadrant:
                flag2 = ObjectOsnapTypeFlags.Quadrant;
                break;
              case LorveLiaControl.PointShapeEnum.Tangent:
                flag2 = ObjectOsnapTypeFlags.Tangent;
                break;
              case LorveLiaControl.PointShapeEnum.Perpendicular:
                flag2 = ObjectOsnapTypeFlags.Perpendicular;
                break;
              case LorveLiaControl.PointShapeEnum.Nearest:
                flag2 = ObjectOsnapTypeFlags.Nearest;
                break;
              case LorveLiaControl.PointShapeEnum.Insertion:
                flag2 = ObjectOsnapTypeFlags.Insertion;
                break;
              case LorveLiaControl.PointShapeEnum.Node:
                flag2 = ObjectOsnapTypeFlags.Node;
                break;
            }
            this.OnGrabPointFound(new GrabPointFoundEventArgs(vector1.ToVector3(), flag2));
            // Repaints the control so the new marker is shown.
            this.Invalidate();
          }
          return vector1;
        }
      }
      // Reached when no entity is under the cursor or when no enabled kind produced a candidate.
      return Vector2.NaN;
    }
  }
}
