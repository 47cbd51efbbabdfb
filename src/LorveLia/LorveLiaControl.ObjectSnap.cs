/*
 * Finds the object snap point nearest the unsnapped cursor on the entity under it, and reports
 * that point to the control's display and its listeners. FindNearestOsnapPoint picks one entity
 * under the pointer. For every snap kind whose flag is set, it gathers candidate points according
 * to the entity type, then keeps the candidate closest to the cursor along with a marker shape.
 * Shared state flows in from m_CurrentWCSpointNoSnap, m_LastWCSpoint, Global.LastClick, the view
 * corners and the snap flag sets. It flows out through flagOsnapPoint, the rubber-band marker and
 * the grab-point event. Snap kinds that measure from a previous point are tried only once
 * m_LastWCSpoint.X holds a number rather than NaN.
 */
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
    /// Returns the chosen snap point in world coordinates, or Vector2.NaN when no entity lies under
    /// the cursor or no enabled snap kind produces a winning candidate. Callers tell the two cases
    /// apart by testing the X component for NaN. When a point is found and hover highlighting is
    /// on, the method also draws the marker, raises the grab-point event and requests a repaint, so
    /// calling it has visible side effects beyond its return value.
    /// </summary>
    private Vector2 FindNearestOsnapPoint()
    {
      // Cleared on every call so that a true left over from an earlier cursor position does not
      // survive when this call finds nothing or highlighting is off. Only the success branch near
      // the end sets it back to true.
      this.flagOsnapPoint = false;
      // Each winning test sets markerShape and snapPoint together, so the shape left here when the
      // search ends describes the returned point. None remains only if no candidate ever wins, and
      // then snapPoint is still NaN.
      LorveLiaControl.PointShapeEnum markerShape = LorveLiaControl.PointShapeEnum.None;
      // NaN means nothing has been found yet. The final check reads snapPoint.X, so a winning
      // candidate must have a finite X to be reported.
      Vector2 snapPoint = Vector2.NaN;
      // The entity is picked at the raw cursor position, not at a previously snapped one, so the
      // search always starts from where the pointer really is. A null result skips the whole
      // search, and the method returns NaN.
      EntityObject pickedEntity = this.GetEntity(this.m_CurrentWCSpointNoSnap);
      if (pickedEntity != null)
      {
        // Best distance so far. It starts at 1E+20 so the first finite candidate always wins.
        // Every test below uses a strict "bestDistance > d", so on a tie the candidate tested
        // earlier keeps its point and marker shape, and a NaN distance never wins. Reordering the
        // tests therefore changes which marker shows where two kinds of snap point coincide.
        double bestDistance = 1E+20;
        // This length is used for the temporary lines built in the Arc, Circle, bulged-polyline
        // and Nearest tests. Five times the diagonal of the visible area makes those lines reach
        // past anything on screen. Example: corners (0,0) and (30,40) give a diagonal of 50 and a
        // length of 250. Zooming out lengthens these lines, and zooming in shortens them.
        double constructionLength = Vector2.Distance(this.m_LowerLeftCorner, this.m_UpperRightCorner) * 5.0;
        // Intersections are collected before the type switch. So when an intersection and a
        // type-specific point lie at exactly the same distance, the intersection keeps its Cross
        // marker.
        if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Intersection))
        {
          // Every point that MathHelper.IntersectionPoints yields, for all of the document's
          // entities against the picked entity, competes on its distance from the cursor. An empty
          // sequence leaves the best distance untouched, and the type-specific tests then start
          // from 1E+20.
          foreach (Vector2 intersectionPoint in MathHelper.IntersectionPoints(this.m_DXFdoc.Entities, pickedEntity))
          {
            double distance = Vector2.Distance(intersectionPoint, this.m_CurrentWCSpointNoSnap);
            if (bestDistance > distance)
            {
              bestDistance = distance;
              snapPoint = intersectionPoint;
              markerShape = LorveLiaControl.PointShapeEnum.Cross;
            }
          }
        }
        // Each case below checks the picked entity's Type tag and casts to the matching class, so
        // it reads only properties of that class. A type with no case adds nothing here, and only
        // the intersection test above and the Nearest test after the switch can still yield a
        // point for it.
        switch (pickedEntity.Type)
        {
          case EntityType.Dimension:
            // Node is the only flag that gives a dimension its own candidates. Other flags reach
            // dimensions only through the intersection and Nearest tests outside this switch.
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Node))
            {
              // A dimension's points come from the block it references, looked up by name in the
              // document's block table. Only Point entities inside that block are offered, each as
              // a Node candidate.
              foreach (EntityObject entity in this.m_DXFdoc.Blocks[((Dimension) pickedEntity).Block.Name].Entities)
              {
                if (entity.Type == EntityType.Point)
                {
                  // The position is reduced to X and Y by ToVector2 before measuring, as
                  // everywhere in this method, so a point's Z never affects which candidate wins.
                  Vector2 candidate = ((LorveLia.Entities.Point) entity).Position.ToVector2();
                  double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                  if (bestDistance > distance)
                  {
                    bestDistance = distance;
                    snapPoint = candidate;
                    markerShape = LorveLiaControl.PointShapeEnum.Node;
                    snapPoint = candidate;
                  }
                }
              }
              // Diameter and radius dimensions add their centre point as one more Node candidate.
              // The DimensionType check makes sure each cast goes only to the subclass it matches.
              if (((Dimension) pickedEntity).DimensionType == DimensionType.Diameter)
              {
                // The centre is already a 2D value here, so it is measured directly, without
                // ToVector2.
                Vector2 centerPoint = ((DiametricDimension) pickedEntity).CenterPoint;
                double distance = Vector2.Distance(centerPoint, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = centerPoint;
                  markerShape = LorveLiaControl.PointShapeEnum.Node;
                  snapPoint = centerPoint;
                }
              }
              if (((Dimension) pickedEntity).DimensionType == DimensionType.Radius)
              {
                Vector2 centerPoint = ((RadialDimension) pickedEntity).CenterPoint;
                double distance = Vector2.Distance(centerPoint, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = centerPoint;
                  markerShape = LorveLiaControl.PointShapeEnum.Node;
                  snapPoint = centerPoint;
                }
              }
            }
            break;
          case EntityType.Point:
            // Operator precedence matters here: && binds tighter than ||, so the test reads Node
            // OR (Nearest AND a previous point exists). With Node set, the point is offered even
            // with no previous point. With only Nearest set, it needs m_LastWCSpoint. The Nearest
            // flag is read from myDXF.ObjectOsnapMode.
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Node) || myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Nearest) && !double.IsNaN(this.m_LastWCSpoint.X))
            {
              Vector2 candidate = ((LorveLia.Entities.Point) pickedEntity).Position.ToVector2();
              double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
              if (bestDistance > distance)
              {
                bestDistance = distance;
                snapPoint = candidate;
                // The marker depends on which flag let the point in. Whenever Node is set, the
                // Node marker is shown. The Nearest marker is shown only when Node is off.
                if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Node))
                  markerShape = LorveLiaControl.PointShapeEnum.Node;
                else
                  markerShape = LorveLiaControl.PointShapeEnum.Nearest;
                snapPoint = candidate;
              }
            }
            break;
          case EntityType.Insert:
            // For block inserts only the insertion position is offered. No geometry inside the
            // referenced block is searched here.
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Insertion))
            {
              Vector2 candidate = ((Insert) pickedEntity).Position.ToVector2();
              double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
              if (bestDistance > distance)
              {
                bestDistance = distance;
                snapPoint = candidate;
                markerShape = LorveLiaControl.PointShapeEnum.Insertion;
                snapPoint = candidate;
              }
            }
            break;
          case EntityType.Underlay:
            // As elsewhere, && binds tighter than ||, so the previous-point check guards only
            // Perpendicular. Endpoint or Midpoint on its own is enough to enter. The inner
            // Perpendicular test below repeats the check for itself.
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint) || this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint) || this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
            {
              Underlay underlay = (Underlay) pickedEntity;
              // The underlay's size is read from a PNG in the temp folder, whose name is built
              // from the entity's Handle. If that file does not exist, the underlay offers no
              // candidates at all, even when the flags are set.
              string fileName = Path.GetTempPath() + "tmppdfpng" + underlay.Handle + ".png";
              if (File.Exists(fileName))
              {
                double width = 0.0;
                double height = 0.0;
                // The bitmap is opened only to read its pixel size and resolution. The using block
                // disposes of it before any geometry is built, so the file is not held open
                // afterwards.
                using (Bitmap bitmap = new Bitmap(fileName))
                {
                  // Width in drawing units is the pixel count divided by the horizontal
                  // resolution, times the X scale. Example: 1200 pixels at a resolution of 300
                  // with scale 2 give 1200 / 300 * 2 = 8. A zero resolution skips the division and
                  // leaves the width at 0, which collapses the rectangle along that axis.
                  if (bitmap.HorizontalResolution != 0f)
                    width = (double) (bitmap.Width / bitmap.HorizontalResolution) * underlay.Scale.X;
                  // Height follows the same rule, using the vertical resolution and the Y scale.
                  // The two axes are handled separately, so unequal horizontal and vertical
                  // resolutions still give each side its own length.
                  if (bitmap.VerticalResolution != 0f)
                    height = (double) (bitmap.Height / bitmap.VerticalResolution) * underlay.Scale.Y;
                }
                // These are the four corners of the unrotated rectangle: corner1 at the position,
                // corner2 diagonally opposite, corner3 directly above corner1 and corner4 to its
                // right. The midpoint and perpendicular tests below depend on this layout to pick
                // out the four edges.
                Vector3 corner1 = underlay.Position;
                // corner1 keeps the position's Z while the others use 0. Only X and Y are read
                // later, so the difference does not affect the result.
                Vector3 corner2 = new Vector3(underlay.Position.X + width, underlay.Position.Y + height, 0.0);
                Vector3 corner3 = new Vector3(underlay.Position.X, underlay.Position.Y + height, 0.0);
                Vector3 corner4 = new Vector3(underlay.Position.X + width, underlay.Position.Y, 0.0);
                // Rotation is stored in degrees and converted to radians for Matrix.RotationZ.
                // Each corner is moved so that the position becomes the origin, rotated, then
                // moved back, so the rectangle turns about its own position. Example: position
                // (10,0), corner4 at (14,0) and 180 degrees give offset (4,0), rotated to (-4,0),
                // and moved back to (6,0).
                if (underlay.Rotation != 0.0)
                {
                  // Skipping the shift when the position is zero gives the same result as shifting
                  // by zero. The rotation itself is applied in either case.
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
                // The corners are tested in the order 1, 2, 3, 4. The order matters only for ties,
                // because with equal distances the earlier corner keeps the win.
                if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint))
                {
                  Vector2 candidate = corner1.ToVector2();
                  double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                  if (bestDistance > distance)
                  {
                    bestDistance = distance;
                    snapPoint = candidate;
                    markerShape = LorveLiaControl.PointShapeEnum.Square;
                  }
                  candidate = corner2.ToVector2();
                  distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                  if (bestDistance > distance)
                  {
                    bestDistance = distance;
                    snapPoint = candidate;
                    markerShape = LorveLiaControl.PointShapeEnum.Square;
                  }
                  candidate = corner3.ToVector2();
                  distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                  if (bestDistance > distance)
                  {
                    bestDistance = distance;
                    snapPoint = candidate;
                    markerShape = LorveLiaControl.PointShapeEnum.Square;
                  }
                  candidate = corner4.ToVector2();
                  distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                  if (bestDistance > distance)
                  {
                    bestDistance = distance;
                    snapPoint = candidate;
                    markerShape = LorveLiaControl.PointShapeEnum.Square;
                  }
                }
                if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint))
                {
                  // Edges by corner pair: corner1–corner4 is the side through the position along
                  // X, corner2–corner4 is the side opposite corner1 along Y, corner2–corner3 is
                  // the far side, and corner3–corner1 is the side through the position along Y.
                  // Example: position (0,0), width 8, height 4 and no rotation give midpoints
                  // (4,0), (8,2), (4,4) and (0,2).
                  Vector2 candidate = Vector2.MidPoint(corner1.ToVector2(), corner4.ToVector2());
                  double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                  if (bestDistance > distance)
                  {
                    bestDistance = distance;
                    snapPoint = candidate;
                    markerShape = LorveLiaControl.PointShapeEnum.Triangle;
                  }
                  candidate = Vector2.MidPoint(corner2.ToVector2(), corner4.ToVector2());
                  distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                  if (bestDistance > distance)
                  {
                    bestDistance = distance;
                    snapPoint = candidate;
                    markerShape = LorveLiaControl.PointShapeEnum.Triangle;
                  }
                  candidate = Vector2.MidPoint(corner2.ToVector2(), corner3.ToVector2());
                  distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                  if (bestDistance > distance)
                  {
                    bestDistance = distance;
                    snapPoint = candidate;
                    markerShape = LorveLiaControl.PointShapeEnum.Triangle;
                  }
                  candidate = Vector2.MidPoint(corner3.ToVector2(), corner1.ToVector2());
                  distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                  if (bestDistance > distance)
                  {
                    bestDistance = distance;
                    snapPoint = candidate;
                    markerShape = LorveLiaControl.PointShapeEnum.Triangle;
                  }
                }
                if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
                {
                  // The perpendicular candidates use the same four edges as the midpoints. Each
                  // one is the point MathHelper.FootPerpendicular returns for m_LastWCSpoint on
                  // that edge, so up to four Perpendicular candidates compete.
                  Vector2 candidate = MathHelper.FootPerpendicular(corner1.ToVector2(), corner4.ToVector2(), this.m_LastWCSpoint);
                  double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                  if (bestDistance > distance)
                  {
                    bestDistance = distance;
                    snapPoint = candidate;
                    markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
                  }
                  candidate = MathHelper.FootPerpendicular(corner2.ToVector2(), corner4.ToVector2(), this.m_LastWCSpoint);
                  distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                  if (bestDistance > distance)
                  {
                    bestDistance = distance;
                    snapPoint = candidate;
                    markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
                  }
                  candidate = MathHelper.FootPerpendicular(corner2.ToVector2(), corner3.ToVector2(), this.m_LastWCSpoint);
                  distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                  if (bestDistance > distance)
                  {
                    bestDistance = distance;
                    snapPoint = candidate;
                    markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
                  }
                  candidate = MathHelper.FootPerpendicular(corner3.ToVector2(), corner1.ToVector2(), this.m_LastWCSpoint);
                  distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                  if (bestDistance > distance)
                  {
                    bestDistance = distance;
                    snapPoint = candidate;
                    markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
                  }
                }
              }
            }
            break;
          case EntityType.Image:
            // The image's position is offered as an Insertion point before its corners are tested.
            // corner1 is the same point, so on a tie with corner1 the Insertion marker stays.
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Insertion))
            {
              Vector2 candidate = ((LorveLia.Entities.Image) pickedEntity).Position.ToVector2();
              double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
              if (bestDistance > distance)
              {
                bestDistance = distance;
                snapPoint = candidate;
                markerShape = LorveLiaControl.PointShapeEnum.Insertion;
              }
            }
            // Same corner layout and rotation as the underlay, but the size comes directly from
            // Width and Height, with no file read and no scale. corner1 is the position corner,
            // corner2 the opposite corner, corner3 shares the position's X, and corner4
            // shares its Y.
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint) || this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint) || this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
            {
              // The position is copied into a local so that every shift-and-rotate step below
              // reads the same value.
              LorveLia.Entities.Image image = (LorveLia.Entities.Image) pickedEntity;
              double width = image.Width;
              double height = image.Height;
              Vector3 position = image.Position;
              Vector3 corner1 = image.Position;
              Vector3 corner2 = new Vector3(position.X + width, position.Y + height, 0.0);
              Vector3 corner3 = new Vector3(position.X, position.Y + height, 0.0);
              Vector3 corner4 = new Vector3(position.X + width, position.Y, 0.0);
              // The corners are shifted, rotated by Rotation converted from degrees to radians,
              // and shifted back, exactly as for the underlay, so the image turns about its own
              // position.
              if (image.Rotation != 0.0)
              {
                if (position != Vector3.Zero)
                  corner1 -= position;
                corner1 = Matrix.RotationZ(image.Rotation * (System.Math.PI / 180.0)) * corner1;
                if (position != Vector3.Zero)
                  corner1 += position;
                if (position != Vector3.Zero)
                  corner2 -= position;
                corner2 = Matrix.RotationZ(image.Rotation * (System.Math.PI / 180.0)) * corner2;
                if (position != Vector3.Zero)
                  corner2 += position;
                if (position != Vector3.Zero)
                  corner3 -= position;
                corner3 = Matrix.RotationZ(image.Rotation * (System.Math.PI / 180.0)) * corner3;
                if (position != Vector3.Zero)
                  corner3 += position;
                if (position != Vector3.Zero)
                  corner4 -= position;
                corner4 = Matrix.RotationZ(image.Rotation * (System.Math.PI / 180.0)) * corner4;
                if (position != Vector3.Zero)
                  corner4 += position;
              }
              // The Endpoint, Midpoint and Perpendicular tests below use the same order and corner
              // pairs as in the underlay case, so both kinds of entity snap to the same points of
              // an equal rectangle.
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint))
              {
                Vector2 candidate = corner1.ToVector2();
                double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Square;
                }
                candidate = corner2.ToVector2();
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Square;
                }
                candidate = corner3.ToVector2();
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Square;
                }
                candidate = corner4.ToVector2();
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Square;
                }
              }
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint))
              {
                Vector2 candidate = Vector2.MidPoint(corner1.ToVector2(), corner4.ToVector2());
                double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Triangle;
                }
                candidate = Vector2.MidPoint(corner2.ToVector2(), corner4.ToVector2());
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Triangle;
                }
                candidate = Vector2.MidPoint(corner2.ToVector2(), corner3.ToVector2());
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Triangle;
                }
                candidate = Vector2.MidPoint(corner3.ToVector2(), corner1.ToVector2());
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Triangle;
                }
              }
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
              {
                Vector2 candidate = MathHelper.FootPerpendicular(corner1.ToVector2(), corner4.ToVector2(), this.m_LastWCSpoint);
                double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
                candidate = MathHelper.FootPerpendicular(corner2.ToVector2(), corner4.ToVector2(), this.m_LastWCSpoint);
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
                candidate = MathHelper.FootPerpendicular(corner2.ToVector2(), corner3.ToVector2(), this.m_LastWCSpoint);
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
                candidate = MathHelper.FootPerpendicular(corner3.ToVector2(), corner1.ToVector2(), this.m_LastWCSpoint);
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
              }
            }
            break;
          case EntityType.Face3D:
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint) || this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint) || this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
            {
              // A 3D face's vertices are used in stored order, and its edges run
              // First–Second–Third–Fourth and back to First. Only X and Y of each vertex are used,
              // so a tilted face snaps to its footprint in the XY plane.
              Face3D face3D = (Face3D) pickedEntity;
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint))
              {
                Vector2 candidate = face3D.FirstVertex.ToVector2();
                double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Square;
                }
                candidate = face3D.SecondVertex.ToVector2();
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Square;
                }
                candidate = face3D.ThirdVertex.ToVector2();
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Square;
                }
                candidate = face3D.FourthVertex.ToVector2();
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Square;
                }
              }
              // Example: vertices (0,0), (4,0), (4,2) and (0,2) give edge midpoints (2,0), (4,1),
              // (2,2) and (0,1).
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint))
              {
                Vector2 candidate = Vector2.MidPoint(face3D.FirstVertex.ToVector2(), face3D.SecondVertex.ToVector2());
                double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Triangle;
                }
                candidate = Vector2.MidPoint(face3D.SecondVertex.ToVector2(), face3D.ThirdVertex.ToVector2());
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Triangle;
                }
                candidate = Vector2.MidPoint(face3D.ThirdVertex.ToVector2(), face3D.FourthVertex.ToVector2());
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Triangle;
                }
                candidate = Vector2.MidPoint(face3D.FourthVertex.ToVector2(), face3D.FirstVertex.ToVector2());
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Triangle;
                }
              }
              // Each of the four edges gives one foot from m_LastWCSpoint, so up to four
              // Perpendicular candidates compete on their distance from the cursor.
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
              {
                Vector2 candidate = MathHelper.FootPerpendicular(face3D.FirstVertex.ToVector2(), face3D.SecondVertex.ToVector2(), this.m_LastWCSpoint);
                double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
                candidate = MathHelper.FootPerpendicular(face3D.SecondVertex.ToVector2(), face3D.ThirdVertex.ToVector2(), this.m_LastWCSpoint);
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
                candidate = MathHelper.FootPerpendicular(face3D.ThirdVertex.ToVector2(), face3D.FourthVertex.ToVector2(), this.m_LastWCSpoint);
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
                candidate = MathHelper.FootPerpendicular(face3D.FourthVertex.ToVector2(), face3D.FirstVertex.ToVector2(), this.m_LastWCSpoint);
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
              }
            }
            break;
          case EntityType.Ole2Frame:
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Insertion))
            {
              // The frame's insertion candidate is the corner formed from StartPoint's X and
              // EndPoint's Y.
              Vector2 candidate = new Vector2(((Ole2Frame) pickedEntity).StartPoint.X, ((Ole2Frame) pickedEntity).EndPoint.Y);
              double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
              if (bestDistance > distance)
              {
                bestDistance = distance;
                snapPoint = candidate;
                markerShape = LorveLiaControl.PointShapeEnum.Insertion;
              }
            }
            // The four frame corners are the two stored points plus the two mixed ones. The mixed
            // corner (StartPoint.X, EndPoint.Y) is the same point as the insertion candidate, so
            // when both flags are set, a tie there never replaces an Insertion marker that already
            // won.
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint))
            {
              Vector2 candidate = ((Ole2Frame) pickedEntity).StartPoint.ToVector2();
              double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
              if (bestDistance > distance)
              {
                bestDistance = distance;
                snapPoint = candidate;
                markerShape = LorveLiaControl.PointShapeEnum.Square;
              }
              candidate = ((Ole2Frame) pickedEntity).EndPoint.ToVector2();
              distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
              if (bestDistance > distance)
              {
                bestDistance = distance;
                snapPoint = candidate;
                markerShape = LorveLiaControl.PointShapeEnum.Square;
              }
              // This mixed corner and the next one complete the axis-aligned rectangle spanned by
              // the two stored points. Example: StartPoint (0,5) and EndPoint (4,1) give (0,1) and
              // (4,5).
              candidate = new Vector2(((Ole2Frame) pickedEntity).StartPoint.X, ((Ole2Frame) pickedEntity).EndPoint.Y);
              distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
              if (bestDistance > distance)
              {
                bestDistance = distance;
                snapPoint = candidate;
                markerShape = LorveLiaControl.PointShapeEnum.Square;
              }
              candidate = new Vector2(((Ole2Frame) pickedEntity).EndPoint.X, ((Ole2Frame) pickedEntity).StartPoint.Y);
              distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
              if (bestDistance > distance)
              {
                bestDistance = distance;
                snapPoint = candidate;
                markerShape = LorveLiaControl.PointShapeEnum.Square;
              }
            }
            break;
          // Single-line text offers only its position, as an Insertion point.
          case EntityType.Text:
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Insertion))
            {
              Vector2 candidate = ((LorveLia.Entities.Text) pickedEntity).Position.ToVector2();
              double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
              if (bestDistance > distance)
              {
                bestDistance = distance;
                snapPoint = candidate;
                markerShape = LorveLiaControl.PointShapeEnum.Insertion;
              }
            }
            break;
          case EntityType.MText:
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Insertion))
            {
              Vector2 candidate = ((MText) pickedEntity).Position.ToVector2();
              double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
              if (bestDistance > distance)
              {
                bestDistance = distance;
                snapPoint = candidate;
                markerShape = LorveLiaControl.PointShapeEnum.Insertion;
              }
            }
            // For multiline text the Node candidate is MinExtension, a point separate from the
            // insertion position, so one MText can offer two distinct points.
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Node))
            {
              Vector2 candidate = ((MText) pickedEntity).MinExtension;
              double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
              if (bestDistance > distance)
              {
                bestDistance = distance;
                snapPoint = candidate;
                markerShape = LorveLiaControl.PointShapeEnum.Node;
              }
            }
            break;
          case EntityType.Line:
            // The start point is tested before the end point. For a zero-length line, the end
            // point's equal distance therefore does not replace the start point's win.
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint))
            {
              double startDistance = Vector2.Distance(((Line) pickedEntity).StartPoint.ToVector2(), this.m_CurrentWCSpointNoSnap);
              if (bestDistance > startDistance)
              {
                bestDistance = startDistance;
                snapPoint = ((Line) pickedEntity).StartPoint.ToVector2();
                markerShape = LorveLiaControl.PointShapeEnum.Square;
              }
              double endDistance = Vector2.Distance(((Line) pickedEntity).EndPoint.ToVector2(), this.m_CurrentWCSpointNoSnap);
              if (bestDistance > endDistance)
              {
                bestDistance = endDistance;
                snapPoint = ((Line) pickedEntity).EndPoint.ToVector2();
                markerShape = LorveLiaControl.PointShapeEnum.Square;
              }
            }
            // The candidate is the midpoint of the two stored ends, reduced to X and Y.
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint))
            {
              Vector2 startPoint = ((Line) pickedEntity).StartPoint.ToVector2();
              Vector2 candidate = Vector2.MidPoint(startPoint, ((Line) pickedEntity).EndPoint.ToVector2());
              double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
              if (bestDistance > distance)
              {
                bestDistance = distance;
                snapPoint = candidate;
                markerShape = LorveLiaControl.PointShapeEnum.Triangle;
              }
            }
            // A line offers one perpendicular candidate: the foot that
            // MathHelper.FootPerpendicular returns for m_LastWCSpoint on the line through
            // StartPoint and EndPoint.
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
            {
              Vector2 startPoint = ((Line) pickedEntity).StartPoint.ToVector2();
              Vector2 candidate = MathHelper.FootPerpendicular(startPoint, ((Line) pickedEntity).EndPoint.ToVector2(), this.m_LastWCSpoint);
              double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
              if (bestDistance > distance)
              {
                bestDistance = distance;
                snapPoint = candidate;
                markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
              }
            }
            break;
          case EntityType.Trace:
            {
              // Trace vertices form the outline in the order First, Second, Fourth, Third, and the
              // midpoint and perpendicular edges below follow that order, unlike the 3D face
              // above. Example: First (0,0), Second (4,0), Third (0,2) and Fourth (4,2) give edge
              // midpoints (2,0), (4,1), (2,2) and (0,1).
              Trace trace = (Trace) pickedEntity;
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint))
              {
                Vector2 candidate = trace.FirstVertex.ToVector2();
                double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Square;
                }
                candidate = trace.SecondVertex.ToVector2();
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Square;
                }
                candidate = trace.ThirdVertex.ToVector2();
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Square;
                }
                candidate = trace.FourthVertex.ToVector2();
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Square;
                }
              }
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint))
              {
                Vector2 candidate = Vector2.MidPoint(trace.FirstVertex.ToVector2(), trace.SecondVertex.ToVector2());
                double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Triangle;
                }
                candidate = Vector2.MidPoint(trace.SecondVertex.ToVector2(), trace.FourthVertex.ToVector2());
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Triangle;
                }
                candidate = Vector2.MidPoint(trace.FourthVertex.ToVector2(), trace.ThirdVertex.ToVector2());
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Triangle;
                }
                candidate = Vector2.MidPoint(trace.ThirdVertex.ToVector2(), trace.FirstVertex.ToVector2());
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Triangle;
                }
              }
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
              {
                // The perpendicular feet use the same four edges as the midpoints above, in the
                // same order, each dropped from m_LastWCSpoint.
                Vector2 candidate = MathHelper.FootPerpendicular(trace.FirstVertex.ToVector2(), trace.SecondVertex.ToVector2(), this.m_LastWCSpoint);
                double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
                candidate = MathHelper.FootPerpendicular(trace.SecondVertex.ToVector2(), trace.FourthVertex.ToVector2(), this.m_LastWCSpoint);
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
                candidate = MathHelper.FootPerpendicular(trace.FourthVertex.ToVector2(), trace.ThirdVertex.ToVector2(), this.m_LastWCSpoint);
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
                candidate = MathHelper.FootPerpendicular(trace.ThirdVertex.ToVector2(), trace.FirstVertex.ToVector2(), this.m_LastWCSpoint);
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
              }
              break;
            }
          case EntityType.Solid:
            {
              // A solid uses the same vertex order as the trace, so its edges are First–Second,
              // Second–Fourth, Fourth–Third and Third–First.
              Solid solid = (Solid) pickedEntity;
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint))
              {
                Vector2 candidate = solid.FirstVertex.ToVector2();
                double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Square;
                }
                candidate = solid.SecondVertex.ToVector2();
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Square;
                }
                candidate = solid.ThirdVertex.ToVector2();
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Square;
                }
                candidate = solid.FourthVertex.ToVector2();
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Square;
                }
              }
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint))
              {
                // Example: First (0,0), Second (6,0), Third (0,2) and Fourth (6,2) give midpoints
                // (3,0), (6,1), (3,2) and (0,1).
                Vector2 candidate = Vector2.MidPoint(solid.FirstVertex.ToVector2(), solid.SecondVertex.ToVector2());
                double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Triangle;
                }
                candidate = Vector2.MidPoint(solid.SecondVertex.ToVector2(), solid.FourthVertex.ToVector2());
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Triangle;
                }
                candidate = Vector2.MidPoint(solid.FourthVertex.ToVector2(), solid.ThirdVertex.ToVector2());
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Triangle;
                }
                candidate = Vector2.MidPoint(solid.ThirdVertex.ToVector2(), solid.FirstVertex.ToVector2());
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Triangle;
                }
              }
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
              {
                Vector2 candidate = MathHelper.FootPerpendicular(solid.FirstVertex.ToVector2(), solid.SecondVertex.ToVector2(), this.m_LastWCSpoint);
                double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
                candidate = MathHelper.FootPerpendicular(solid.SecondVertex.ToVector2(), solid.FourthVertex.ToVector2(), this.m_LastWCSpoint);
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
                candidate = MathHelper.FootPerpendicular(solid.FourthVertex.ToVector2(), solid.ThirdVertex.ToVector2(), this.m_LastWCSpoint);
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
                candidate = MathHelper.FootPerpendicular(solid.ThirdVertex.ToVector2(), solid.FirstVertex.ToVector2(), this.m_LastWCSpoint);
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
              }
              break;
            }
          case EntityType.MLine:
            {
              MLine mLine = (MLine) pickedEntity;
              // For an MLine the flags are read from myDXF.ObjectOsnapMode. As in the other
              // combined tests, && binds tighter than ||, so the previous-point check guards only
              // the Perpendicular part of the entry test.
              if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint) || myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint) || myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
              {
                // Each segment joins two consecutive vertices. Every element of the MLine is
                // offset from the vertex location along the miter by the first value of its
                // Distances list. Example: location (0,0), miter (0,1) and distance 0.5 give
                // (0,0.5). Both ends read Distances[elementIndex][0], so every vertex needs as many
                // element lists as the first end, each holding at least one value. With zero or
                // one vertex, no segment is tested.
                for (int vertexIndex = 0; vertexIndex < mLine.Vertexes.Count - 1; ++vertexIndex)
                {
                  for (int elementIndex = 0; elementIndex < mLine.Vertexes[vertexIndex].Distances.Count<List<double>>(); ++elementIndex)
                  {
                    // Another example for a segment start: location (2,1), miter (0,1) and a first
                    // distance of -0.5 give (2,0.5), so a negative distance moves the element the
                    // other way along the miter.
                    Vector2 segmentStart = new Vector2(mLine.Vertexes[vertexIndex].Location.X + mLine.Vertexes[vertexIndex].Distances[elementIndex][0] * mLine.Vertexes[vertexIndex].Miter.X, mLine.Vertexes[vertexIndex].Location.Y + mLine.Vertexes[vertexIndex].Distances[elementIndex][0] * mLine.Vertexes[vertexIndex].Miter.Y);
                    // The end uses the next vertex's own location, miter and distance for the same
                    // element index. So each element's segment links matching elements of the two
                    // vertices, even when their offsets differ.
                    Vector2 segmentEnd = new Vector2(mLine.Vertexes[vertexIndex + 1].Location.X + mLine.Vertexes[vertexIndex + 1].Distances[elementIndex][0] * mLine.Vertexes[vertexIndex + 1].Miter.X, mLine.Vertexes[vertexIndex + 1].Location.Y + mLine.Vertexes[vertexIndex + 1].Distances[elementIndex][0] * mLine.Vertexes[vertexIndex + 1].Miter.Y);
                    // Every element of every segment offers both of its ends. An interior vertex
                    // is therefore offered twice per element, once as the end of one segment and
                    // once as the start of the next. The second offer ties and does not change the
                    // result.
                    if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint))
                    {
                      Vector2 candidate = segmentStart;
                      double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                      if (bestDistance > distance)
                      {
                        bestDistance = distance;
                        snapPoint = candidate;
                        markerShape = LorveLiaControl.PointShapeEnum.Square;
                      }
                      candidate = segmentEnd;
                      distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                      if (bestDistance > distance)
                      {
                        bestDistance = distance;
                        snapPoint = candidate;
                        markerShape = LorveLiaControl.PointShapeEnum.Square;
                      }
                    }
                    if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint))
                    {
                      Vector2 candidate = Vector2.MidPoint(segmentStart, segmentEnd);
                      double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                      if (bestDistance > distance)
                      {
                        bestDistance = distance;
                        snapPoint = candidate;
                        markerShape = LorveLiaControl.PointShapeEnum.Triangle;
                      }
                    }
                    if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular))
                    {
                      // Each element of each segment gets its own foot from m_LastWCSpoint, so an
                      // MLine with several elements offers several parallel perpendicular
                      // candidates per segment.
                      Vector2 candidate = MathHelper.FootPerpendicular(segmentStart, segmentEnd, this.m_LastWCSpoint);
                      double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                      if (bestDistance > distance)
                      {
                        bestDistance = distance;
                        snapPoint = candidate;
                        markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
                      }
                    }
                  }
                }
              }
              // The closing segment from the last vertex back to the first is added only for
              // closed MLines, and only for Midpoint and Perpendicular. Its ends are already ends
              // of other segments, so Endpoint is not tested again. The same precedence applies:
              // the previous-point check guards only the Perpendicular part.
              if ((myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint) || myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X)) && mLine.IsClosed)
              {
                // The element count is read from the last vertex, and the first vertex is indexed
                // with the same element numbers. Both vertices need that many element lists, each
                // with at least one distance.
                for (int elementIndex = 0; elementIndex < mLine.Vertexes[mLine.Vertexes.Count - 1].Distances.Count<List<double>>(); ++elementIndex)
                {
                  Vector2 segmentStart = new Vector2(mLine.Vertexes[mLine.Vertexes.Count - 1].Location.X + mLine.Vertexes[mLine.Vertexes.Count - 1].Distances[elementIndex][0] * mLine.Vertexes[mLine.Vertexes.Count - 1].Miter.X, mLine.Vertexes[mLine.Vertexes.Count - 1].Location.Y + mLine.Vertexes[mLine.Vertexes.Count - 1].Distances[elementIndex][0] * mLine.Vertexes[mLine.Vertexes.Count - 1].Miter.Y);
                  // The end of the closing segment is the first vertex, offset along its own miter
                  // by the same element's first distance.
                  Vector2 segmentEnd = new Vector2(mLine.Vertexes[0].Location.X + mLine.Vertexes[0].Distances[elementIndex][0] * mLine.Vertexes[0].Miter.X, mLine.Vertexes[0].Location.Y + mLine.Vertexes[0].Distances[elementIndex][0] * mLine.Vertexes[0].Miter.Y);
                  if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint))
                  {
                    Vector2 candidate = Vector2.MidPoint(segmentStart, segmentEnd);
                    double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                    if (bestDistance > distance)
                    {
                      bestDistance = distance;
                      snapPoint = candidate;
                      markerShape = LorveLiaControl.PointShapeEnum.Triangle;
                    }
                  }
                  if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular))
                  {
                    Vector2 candidate = MathHelper.FootPerpendicular(segmentStart, segmentEnd, this.m_LastWCSpoint);
                    double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                    if (bestDistance > distance)
                    {
                      bestDistance = distance;
                      snapPoint = candidate;
                      markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
                    }
                  }
                }
              }
              break;
            }
          case EntityType.XLine:
            {
              // The helper line only carries two endpoints to FootPerpendicular and is not added
              // to the document. Its default endpoints are replaced before use, and it is used
              // only when Perpendicular is set.
              LorveLia.Entities.Line secLine = new LorveLia.Entities.Line();
              // An XLine offers only a Perpendicular candidate. It has no endpoint or midpoint, so
              // the other flags add nothing for it here.
              if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
              {
                // Unlike constructionLength, this construction segment has a fixed half-length of
                // 10000 drawing units. It is centred on the origin and runs both ways along the
                // computed angle.
                double halfLength = 10000.0;
                // The direction angle is whatever Vector3.AngleBetween returns for the origin and
                // the origin plus the direction. That angle then sets the line's heading through
                // cos and sin.
                double directionAngle = Vector3.AngleBetween(((XLine) pickedEntity).Origin, ((XLine) pickedEntity).Origin + ((XLine) pickedEntity).Direction);
                // Example: origin (1,1) and angle 0 give a start at (10001,1).
                secLine.StartPoint = new Vector3(((XLine) pickedEntity).Origin.X + halfLength * System.Math.Cos(directionAngle), ((XLine) pickedEntity).Origin.Y + halfLength * System.Math.Sin(directionAngle), 0.0);
                // Adding π reverses the heading, so in the same example the end lies at (-9999,1),
                // and the segment is centred on the origin.
                secLine.EndPoint = new Vector3(((XLine) pickedEntity).Origin.X + halfLength * System.Math.Cos(directionAngle + System.Math.PI), ((XLine) pickedEntity).Origin.Y + halfLength * System.Math.Sin(directionAngle + System.Math.PI), 0.0);
                Vector2 candidate = MathHelper.FootPerpendicular(secLine.StartPoint.ToVector2(), secLine.EndPoint.ToVector2(), this.m_LastWCSpoint);
                double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
              }
              break;
            }
          case EntityType.Ray:
            if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
            {
              // A segment of 10000 drawing units from the ray's origin, along the angle from
              // Vector3.AngleBetween, is used to find the perpendicular foot. Its length does not
              // depend on constructionLength or the size of the view.
              double rayLength = 10000.0;
              LorveLia.Entities.Line line = new LorveLia.Entities.Line();
              double directionAngle = Vector3.AngleBetween(((Ray) pickedEntity).Origin, ((Ray) pickedEntity).Origin + ((Ray) pickedEntity).Direction);
              // The segment starts exactly at the ray's origin, so it covers only the side the ray
              // points to, not the opposite side.
              line.StartPoint = ((Ray) pickedEntity).Origin;
              line.EndPoint = new Vector3(((Ray) pickedEntity).Origin.X + rayLength * System.Math.Cos(directionAngle), ((Ray) pickedEntity).Origin.Y + rayLength * System.Math.Sin(directionAngle), 0.0);
              Vector2 candidate = MathHelper.FootPerpendicular(line.StartPoint.ToVector2(), line.EndPoint.ToVector2(), this.m_LastWCSpoint);
              double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
              if (bestDistance > distance)
              {
                bestDistance = distance;
                snapPoint = candidate;
                markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
              }
              // This Endpoint test sits inside the Perpendicular block. The origin is therefore
              // offered only when Perpendicular is set and a previous point exists. Endpoint on
              // its own gives a ray no candidates.
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint))
              {
                double originDistance = Vector2.Distance(((Ray) pickedEntity).Origin.ToVector2(), this.m_CurrentWCSpointNoSnap);
                if (bestDistance > originDistance)
                {
                  bestDistance = originDistance;
                  snapPoint = ((Ray) pickedEntity).Origin.ToVector2();
                  markerShape = LorveLiaControl.PointShapeEnum.Square;
                }
              }
            }
            break;
          case EntityType.Arc:
            // Arc endpoints come from the entity's StartPoint and EndPoint properties. The start
            // is tested first, so a tie between the two keeps the start.
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint))
            {
              Vector2 candidate = ((Arc) pickedEntity).StartPoint.ToVector2();
              double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
              if (bestDistance > distance)
              {
                bestDistance = distance;
                snapPoint = candidate;
                markerShape = LorveLiaControl.PointShapeEnum.Square;
              }
              candidate = ((Arc) pickedEntity).EndPoint.ToVector2();
              distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
              if (bestDistance > distance)
              {
                bestDistance = distance;
                snapPoint = candidate;
                markerShape = LorveLiaControl.PointShapeEnum.Square;
              }
            }
            // The centre is tested after the ends, so on a tie between the centre and an end the
            // Square marker stays.
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Center))
            {
              Vector2 candidate = ((Arc) pickedEntity).Center.ToVector2();
              double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
              if (bestDistance > distance)
              {
                bestDistance = distance;
                snapPoint = candidate;
                markerShape = LorveLiaControl.PointShapeEnum.Center;
              }
            }
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint))
            {
              // The point from the arc's MidPoint property competes as a Midpoint candidate with
              // the Triangle marker.
              Vector2 candidate = ((Arc) pickedEntity).MidPoint.ToVector2();
              double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
              if (bestDistance > distance)
              {
                bestDistance = distance;
                snapPoint = candidate;
                markerShape = LorveLiaControl.PointShapeEnum.Triangle;
              }
            }
            {
              Vector2 tangent1;
              Vector2 tangent2;
              // Both outputs of MathHelper.FindTangents are used only when it returns true.
              // Because && stops at the first false operand, FindTangents is never called unless
              // the Tangent flag, read from myDXF.ObjectOsnapMode, is set and a previous point
              // exists.
              if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Tangent) && !double.IsNaN(this.m_LastWCSpoint.X) && MathHelper.FindTangents((Arc) pickedEntity, this.m_LastWCSpoint, out tangent1, out tangent2))
              {
                double tangent1Distance = Vector2.Distance(tangent1, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > tangent1Distance)
                {
                  bestDistance = tangent1Distance;
                  snapPoint = tangent1;
                  markerShape = LorveLiaControl.PointShapeEnum.Tangent;
                }
                // The second tangent competes only after the first, so on equal distances the
                // first tangent point is kept.
                double tangent2Distance = Vector2.Distance(tangent2, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > tangent2Distance)
                {
                  bestDistance = tangent2Distance;
                  snapPoint = tangent2;
                  markerShape = LorveLiaControl.PointShapeEnum.Tangent;
                }
              }
            }
            // Builds a line through the last point at the angle Vector2.Angle gives for the last
            // point and the arc centre, reaching constructionLength in each direction. Of its
            // crossings with the arc, the one nearest Global.LastClick is kept, and that point then
            // competes on its distance from the cursor.
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
            {
              double angleToCenter = Vector2.Angle(this.m_LastWCSpoint, ((Arc) pickedEntity).Center.ToVector2());
              Vector2 lineStart = new Vector2()
              {
                X = this.m_LastWCSpoint.X + constructionLength * System.Math.Cos(angleToCenter),
                Y = this.m_LastWCSpoint.Y + constructionLength * System.Math.Sin(angleToCenter)
              };
              Vector2 lineEnd = new Vector2()
              {
                X = this.m_LastWCSpoint.X + constructionLength * System.Math.Cos(angleToCenter + System.Math.PI),
                Y = this.m_LastWCSpoint.Y + constructionLength * System.Math.Sin(angleToCenter + System.Math.PI)
              };
              Line secLine = new Line(lineStart, lineEnd);
              Vector2 nearestCrossing = Vector2.NaN;
              double nearestClickDistance = 1E+20;
              foreach (Vector2 intersection in MathHelper.FindIntersections(pickedEntity, secLine))
              {
                // Crossings are ranked by their distance from Global.LastClick, not from the
                // cursor. With two crossings, the one nearer the last click is kept, even if the
                // other is nearer the pointer.
                double clickDistance = Vector2.Distance(intersection, Global.LastClick);
                if (nearestClickDistance > clickDistance)
                {
                  nearestClickDistance = clickDistance;
                  nearestCrossing = intersection;
                }
              }
              // nearestCrossing stays NaN when the line misses the arc, and then no Perpendicular
              // candidate is offered.
              if (!double.IsNaN(nearestCrossing.X))
              {
                // The chosen crossing is then measured from the cursor like every other candidate,
                // so it wins only if it is nearer than all earlier points.
                Vector2 candidate = nearestCrossing;
                double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
              }
            }
            break;
          case EntityType.Circle:
            // A circle's centre is tested first, then quadrants, tangents and perpendicular, so on
            // a tie the Center marker holds against the later kinds.
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Center))
            {
              Vector2 candidate = ((Circle) pickedEntity).Center.ToVector2();
              double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
              if (bestDistance > distance)
              {
                bestDistance = distance;
                snapPoint = candidate;
                markerShape = LorveLiaControl.PointShapeEnum.Center;
              }
            }
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Quadrant))
            {
              // Quadrant points are the centre shifted by the radius to the left, right, down and
              // up, in that order. Example: centre (2,3) and radius 1 give (1,3), (3,3), (2,2) and
              // (2,4). They follow the drawing axes, not any rotation of the circle.
              Vector2 candidate = ((Circle) pickedEntity).Center.ToVector2() - new Vector2(((Circle) pickedEntity).Radius, 0.0);
              double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
              if (bestDistance > distance)
              {
                bestDistance = distance;
                snapPoint = candidate;
                markerShape = LorveLiaControl.PointShapeEnum.Quadrant;
              }
              candidate = ((Circle) pickedEntity).Center.ToVector2() + new Vector2(((Circle) pickedEntity).Radius, 0.0);
              distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
              if (bestDistance > distance)
              {
                bestDistance = distance;
                snapPoint = candidate;
                markerShape = LorveLiaControl.PointShapeEnum.Quadrant;
              }
              candidate = ((Circle) pickedEntity).Center.ToVector2() - new Vector2(0.0, ((Circle) pickedEntity).Radius);
              distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
              if (bestDistance > distance)
              {
                bestDistance = distance;
                snapPoint = candidate;
                markerShape = LorveLiaControl.PointShapeEnum.Quadrant;
              }
              candidate = ((Circle) pickedEntity).Center.ToVector2() + new Vector2(0.0, ((Circle) pickedEntity).Radius);
              distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
              if (bestDistance > distance)
              {
                bestDistance = distance;
                snapPoint = candidate;
                markerShape = LorveLiaControl.PointShapeEnum.Quadrant;
              }
            }
            {
              Vector2 tangent1;
              Vector2 tangent2;
              // The same rule as for the arc applies: the two tangent points count only when
              // FindTangents reports success, and tangent1 is tested first.
              if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Tangent) && !double.IsNaN(this.m_LastWCSpoint.X) && MathHelper.FindTangents((Circle) pickedEntity, this.m_LastWCSpoint, out tangent1, out tangent2))
              {
                double tangent1Distance = Vector2.Distance(tangent1, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > tangent1Distance)
                {
                  bestDistance = tangent1Distance;
                  snapPoint = tangent1;
                  markerShape = LorveLiaControl.PointShapeEnum.Tangent;
                }
                double tangent2Distance = Vector2.Distance(tangent2, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > tangent2Distance)
                {
                  bestDistance = tangent2Distance;
                  snapPoint = tangent2;
                  markerShape = LorveLiaControl.PointShapeEnum.Tangent;
                }
              }
            }
            // The same construction as the arc's perpendicular: a line through the last point at
            // the angle toward the centre, reaching constructionLength both ways. The crossing
            // nearest Global.LastClick then competes on its distance from the cursor.
            if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
            {
              double angleToCenter = Vector2.Angle(this.m_LastWCSpoint, ((Circle) pickedEntity).Center.ToVector2());
              Vector2 lineStart = new Vector2()
              {
                X = this.m_LastWCSpoint.X + constructionLength * System.Math.Cos(angleToCenter),
                Y = this.m_LastWCSpoint.Y + constructionLength * System.Math.Sin(angleToCenter)
              };
              Vector2 lineEnd = new Vector2()
              {
                X = this.m_LastWCSpoint.X + constructionLength * System.Math.Cos(angleToCenter + System.Math.PI),
                Y = this.m_LastWCSpoint.Y + constructionLength * System.Math.Sin(angleToCenter + System.Math.PI)
              };
              Line secLine = new Line(lineStart, lineEnd);
              Vector2 nearestCrossing = Vector2.NaN;
              double nearestClickDistance = 1E+20;
              foreach (Vector2 intersection in MathHelper.FindIntersections(pickedEntity, secLine))
              {
                double clickDistance = Vector2.Distance(intersection, Global.LastClick);
                if (nearestClickDistance > clickDistance)
                {
                  nearestClickDistance = clickDistance;
                  nearestCrossing = intersection;
                }
              }
              if (!double.IsNaN(nearestCrossing.X))
              {
                Vector2 candidate = nearestCrossing;
                double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
              }
            }
            break;
          case EntityType.Ellipse:
            {
              LorveLia.Entities.Ellipse ellipse = (LorveLia.Entities.Ellipse) pickedEntity;
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Center))
              {
                Vector2 candidate = ellipse.Center.ToVector2();
                double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Center;
                }
              }
              // Quadrants are offered only for a full ellipse, and endpoints and the midpoint only
              // for a partial one, so the two groups never apply to the same ellipse.
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Quadrant) && ellipse.IsFullEllipse)
              {
                // The parameter steps by π/2 from 0 while it stays below 2π. Each point is the
                // half-axes times the cos and sin of the parameter, turned by Rotation degrees
                // about Z and moved to the centre, so MajorAxis and MinorAxis are full lengths.
                // Example: MajorAxis 4, MinorAxis 2, rotation 0 and centre (0,0) give (2,0),
                // (0,1), (-2,0) and (0,-1).
                for (double parameter = 0.0; parameter < 2.0 * System.Math.PI; parameter += System.Math.PI / 2.0)
                {
                  Vector2 candidate = (MathHelper.RotateAboutAxis(new Vector3(ellipse.MajorAxis / 2.0 * System.Math.Cos(parameter), ellipse.MinorAxis / 2.0 * System.Math.Sin(parameter), 0.0), Vector3.UnitZ, ellipse.Rotation * (System.Math.PI / 180.0)) + ellipse.Center).ToVector2();
                  double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                  if (bestDistance > distance)
                  {
                    bestDistance = distance;
                    snapPoint = candidate;
                    markerShape = LorveLiaControl.PointShapeEnum.Quadrant;
                  }
                }
              }
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint) && !ellipse.IsFullEllipse)
              {
                // StartAngle and EndAngle go straight into cos and sin as radians, while Rotation
                // is converted from degrees. The ends use the same parametric form as the
                // quadrants, with the start tested first.
                Vector2 candidate = (MathHelper.RotateAboutAxis(new Vector3(ellipse.MajorAxis / 2.0 * System.Math.Cos(ellipse.StartAngle), ellipse.MinorAxis / 2.0 * System.Math.Sin(ellipse.StartAngle), 0.0), Vector3.UnitZ, ellipse.Rotation * (System.Math.PI / 180.0)) + ellipse.Center).ToVector2();
                double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Square;
                }
                candidate = (MathHelper.RotateAboutAxis(new Vector3(ellipse.MajorAxis / 2.0 * System.Math.Cos(ellipse.EndAngle), ellipse.MinorAxis / 2.0 * System.Math.Sin(ellipse.EndAngle), 0.0), Vector3.UnitZ, ellipse.Rotation * (System.Math.PI / 180.0)) + ellipse.Center).ToVector2();
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Square;
                }
              }
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint) && !ellipse.IsFullEllipse)
              {
                double startAngle = ellipse.StartAngle;
                double endAngle = ellipse.EndAngle;
                // When the end parameter is below the start, the span passes 2π, so 2π is added
                // before halving. Example: start 5 and end 1 become 5 and about 7.283, which gives
                // a middle parameter of about 6.142. Without the wrap the result would be 3, which
                // lies on the part of the ellipse that is not drawn.
                if (endAngle < startAngle)
                  endAngle += 2.0 * System.Math.PI;
                double midParameter = (endAngle - startAngle) / 2.0 + startAngle;
                Vector2 candidate = (MathHelper.RotateAboutAxis(new Vector3(ellipse.MajorAxis / 2.0 * System.Math.Cos(midParameter), ellipse.MinorAxis / 2.0 * System.Math.Sin(midParameter), 0.0), Vector3.UnitZ, ellipse.Rotation * (System.Math.PI / 180.0)) + ellipse.Center).ToVector2();
                double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Triangle;
                }
              }
              Vector2 tangent1;
              Vector2 tangent2;
              // The same guarded tangent test as for arcs and circles, here with the ellipse
              // overload of FindTangents. Both points count only when it returns true.
              if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Tangent) && !double.IsNaN(this.m_LastWCSpoint.X) && MathHelper.FindTangents(ellipse, this.m_LastWCSpoint, out tangent1, out tangent2))
              {
                double tangent1Distance = Vector2.Distance(tangent1, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > tangent1Distance)
                {
                  bestDistance = tangent1Distance;
                  snapPoint = tangent1;
                  markerShape = LorveLiaControl.PointShapeEnum.Tangent;
                }
                double tangent2Distance = Vector2.Distance(tangent2, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > tangent2Distance)
                {
                  bestDistance = tangent2Distance;
                  snapPoint = tangent2;
                  markerShape = LorveLiaControl.PointShapeEnum.Tangent;
                }
              }
              break;
            }
          case EntityType.LightWeightPolyline:
          case EntityType.Polyline:
            {
              // Stays NaN until a perpendicular foot or crossing is recorded. The loop below fills
              // it, and a single test after the loop offers it against the cursor.
              Vector2 perpendicularPoint = Vector2.NaN;
              bool isClosed = false;
              // Both polyline kinds are copied into one list of 2D vertices and a matching list of
              // bulges, so the rest of this case treats them alike. bulges[i] belongs to the
              // segment that starts at vertices[i].
              List<Vector2> vertices = new List<Vector2>();
              List<double> bulges = new List<double>();
              switch (pickedEntity.Type)
              {
                case EntityType.Polyline:
                  foreach (PolylineVertex vertex in ((LorveLia.Entities.Polyline) pickedEntity).Vertexes)
                  {
                    vertices.Add(vertex.Position.ToVector2());
                    bulges.Add(vertex.Bulge);
                  }
                  // IsClosed decides whether a closing segment from the last vertex back to the
                  // first exists in the tests below.
                  isClosed = ((LorveLia.Entities.Polyline) pickedEntity).IsClosed;
                  break;
                case EntityType.LightWeightPolyline:
                  foreach (LwPolylineVertex vertex in ((LorveLia.Entities.LwPolyline) pickedEntity).Vertexes)
                  {
                    vertices.Add(vertex.ToVector2());
                    bulges.Add(vertex.Bulge);
                  }
                  isClosed = ((LorveLia.Entities.LwPolyline) pickedEntity).IsClosed;
                  break;
              }
              // The non-short-circuit & evaluates both sides, and with two booleans it gives the
              // same result as &&. A closed polyline is exploded into pieces, rebuilt as a single
              // LwPolyline, and its vertex positions are passed to MathHelper.PolygonCenter to get
              // the candidate.
              if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.GeometricCenter) & isClosed)
              {
                List<EntityObject> explodedEntities = new List<EntityObject>();
                if (pickedEntity.Type == EntityType.LightWeightPolyline)
                  explodedEntities = ((LorveLia.Entities.LwPolyline) pickedEntity).Explode();
                else
                  explodedEntities = ((LorveLia.Entities.Polyline) pickedEntity).Explode();
                // The exploded pieces are joined back into one LwPolyline, with the false and 20
                // arguments passed through as given.
                LorveLia.Entities.LwPolyline lwPolyline = new LorveLia.Entities.LwPolyline(explodedEntities, false, 20);
                // The array is sized to the rebuilt polyline's vertex count, and positions are
                // copied in order, so PolygonCenter sees the outline in sequence.
                Vector2[] polygonPoints = new Vector2[lwPolyline.Vertexes.Count];
                for (int index = 0; index < lwPolyline.Vertexes.Count; ++index)
                  polygonPoints[index] = lwPolyline.Vertexes[index].Position;
                Vector2 polygonCenter = MathHelper.PolygonCenter(polygonPoints);
                double distance = Vector2.Distance(polygonCenter, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  markerShape = LorveLiaControl.PointShapeEnum.GeometricCenter;
                  snapPoint = polygonCenter;
                }
              }
              // Each vertex index stands for the vertex itself and for the segment leaving it. The
              // last index has a segment only when the polyline is closed, and that segment runs
              // back to vertices[0].
              for (int vertexIndex = 0; vertexIndex < vertices.Count; ++vertexIndex)
              {
                // Vertex is tested before Endpoint on the same point. With both flags set, the
                // equal distance keeps the Cross marker, and the Square marker can win there only
                // when Vertex is off.
                if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Vertex))
                {
                  Vector2 candidate = vertices[vertexIndex];
                  double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                  if (bestDistance > distance)
                  {
                    bestDistance = distance;
                    snapPoint = candidate;
                    markerShape = LorveLiaControl.PointShapeEnum.Cross;
                  }
                }
                if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint))
                {
                  Vector2 candidate = vertices[vertexIndex];
                  double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                  if (bestDistance > distance)
                  {
                    bestDistance = distance;
                    snapPoint = candidate;
                    markerShape = LorveLiaControl.PointShapeEnum.Square;
                  }
                }
                if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Perpendicular) && !double.IsNaN(this.m_LastWCSpoint.X))
                {
                  // Every segment except the closing one runs to the next vertex. The closing
                  // segment is handled in the branch below, and only for closed polylines.
                  if (vertexIndex < vertices.Count - 1)
                  {
                    // MathHelper.IsZero decides between a straight segment and an arc segment, so
                    // a bulge within its tolerance is treated as straight.
                    if (MathHelper.IsZero(bulges[vertexIndex]))
                    {
                      // For a straight segment, the foot dropped from Global.LastClick must lie on
                      // the segment, as checked by IsInsideLine. The candidate stored in
                      // perpendicularPoint is the foot dropped from m_LastWCSpoint. bestDistance here
                      // takes the distance from Global.LastClick to the foot, not the distance from
                      // the cursor.
                      Vector2 clickFoot = MathHelper.FootPerpendicular(vertices[vertexIndex], vertices[vertexIndex + 1], Global.LastClick);
                      if (MathHelper.IsInsideLine(new Line(vertices[vertexIndex], vertices[vertexIndex + 1]), clickFoot.X, clickFoot.Y))
                      {
                        double clickDistance = Vector2.Distance(Global.LastClick, clickFoot);
                        if (bestDistance > clickDistance)
                        {
                          bestDistance = clickDistance;
                          // The stored foot is dropped from m_LastWCSpoint onto the same segment.
                          // snapPoint and markerShape stay unchanged here until the test after the
                          // loop.
                          perpendicularPoint = MathHelper.FootPerpendicular(vertices[vertexIndex], vertices[vertexIndex + 1], this.m_LastWCSpoint);
                        }
                      }
                    }
                    else
                    {
                      Vector2 centralPoint;
                      double radius;
                      double startAngle;
                      double endAngle;
                      // MathHelper.BulgeParam turns the segment's two ends and its bulge into the
                      // arc's centre, radius and angles. Those values build the temporary Arc used
                      // in the crossing search.
                      MathHelper.BulgeParam(vertices[vertexIndex], vertices[vertexIndex + 1], bulges[vertexIndex], out centralPoint, out radius, out startAngle, out endAngle);
                      // As for whole arcs, a line through the last point along the angle to the
                      // segment's centre, reaching constructionLength both ways, is crossed with
                      // the arc segment.
                      double angleToCenter = Vector2.Angle(this.m_LastWCSpoint, centralPoint);
                      Vector2 lineStart = new Vector2()
                      {
                        X = this.m_LastWCSpoint.X + constructionLength * System.Math.Cos(angleToCenter),
                        Y = this.m_LastWCSpoint.Y + constructionLength * System.Math.Sin(angleToCenter)
                      };
                      Vector2 lineEnd = new Vector2()
                      {
                        X = this.m_LastWCSpoint.X + constructionLength * System.Math.Cos(angleToCenter + System.Math.PI),
                        Y = this.m_LastWCSpoint.Y + constructionLength * System.Math.Sin(angleToCenter + System.Math.PI)
                      };
                      Line secLine = new Line(lineStart, lineEnd);
                      foreach (Vector2 intersection in MathHelper.FindIntersections(new Arc(centralPoint, radius, startAngle, endAngle), secLine))
                      {
                        // Crossings are compared against bestDistance by their distance from
                        // Global.LastClick, using the same shared best value that the cursor-based
                        // tests use.
                        double clickDistance = Vector2.Distance(intersection, Global.LastClick);
                        if (bestDistance > clickDistance)
                        {
                          bestDistance = clickDistance;
                          // An arc crossing that wins becomes snapPoint at once and is also stored
                          // in perpendicularPoint for the test after the loop.
                          snapPoint = intersection;
                          perpendicularPoint = intersection;
                        }
                      }
                    }
                  }
                  else if (isClosed)
                  {
                    // This is the closing segment from the last vertex back to the first. It gets
                    // the same straight and arc handling as the segments above, with vertices[0]
                    // as its end.
                    if (MathHelper.IsZero(bulges[vertexIndex]))
                    {
                      Vector2 clickFoot = MathHelper.FootPerpendicular(vertices[vertexIndex], vertices[0], Global.LastClick);
                      if (MathHelper.IsInsideLine(new Line(vertices[vertexIndex], vertices[0]), clickFoot.X, clickFoot.Y))
                      {
                        double clickDistance = Vector2.Distance(Global.LastClick, clickFoot);
                        if (bestDistance > clickDistance)
                        {
                          bestDistance = clickDistance;
                          perpendicularPoint = MathHelper.FootPerpendicular(vertices[vertexIndex], vertices[0], this.m_LastWCSpoint);
                        }
                      }
                    }
                    else
                    {
                      Vector2 centralPoint;
                      double radius;
                      double startAngle;
                      double endAngle;
                      MathHelper.BulgeParam(vertices[vertexIndex], vertices[0], bulges[vertexIndex], out centralPoint, out radius, out startAngle, out endAngle);
                      double angleToCenter = Vector2.Angle(this.m_LastWCSpoint, centralPoint);
                      Vector2 lineStart = new Vector2()
                      {
                        X = this.m_LastWCSpoint.X + constructionLength * System.Math.Cos(angleToCenter),
                        Y = this.m_LastWCSpoint.Y + constructionLength * System.Math.Sin(angleToCenter)
                      };
                      Vector2 lineEnd = new Vector2()
                      {
                        X = this.m_LastWCSpoint.X + constructionLength * System.Math.Cos(angleToCenter + System.Math.PI),
                        Y = this.m_LastWCSpoint.Y + constructionLength * System.Math.Sin(angleToCenter + System.Math.PI)
                      };
                      Line secLine = new Line(lineStart, lineEnd);
                      foreach (Vector2 intersection in MathHelper.FindIntersections(new Arc(centralPoint, radius, startAngle, endAngle), secLine))
                      {
                        double clickDistance = Vector2.Distance(intersection, Global.LastClick);
                        if (bestDistance > clickDistance)
                        {
                          bestDistance = clickDistance;
                          snapPoint = intersection;
                          perpendicularPoint = intersection;
                        }
                      }
                    }
                  }
                }
                // For a straight segment the midpoint candidate is the midpoint of its ends. For
                // an arc segment it is MathHelper.ArcMidPoint of the parameters from BulgeParam.
                if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Midpoint))
                {
                  if (vertexIndex < vertices.Count - 1)
                  {
                    if (MathHelper.IsZero(bulges[vertexIndex]))
                    {
                      // Example: ends (0,0) and (4,2) give (2,1).
                      Vector2 candidate = Vector2.MidPoint(vertices[vertexIndex], vertices[vertexIndex + 1]);
                      double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                      if (bestDistance > distance)
                      {
                        bestDistance = distance;
                        snapPoint = candidate;
                        markerShape = LorveLiaControl.PointShapeEnum.Triangle;
                      }
                    }
                    else
                    {
                      Vector2 centralPoint;
                      double radius;
                      double startAngle;
                      double endAngle;
                      MathHelper.BulgeParam(vertices[vertexIndex], vertices[vertexIndex + 1], bulges[vertexIndex], out centralPoint, out radius, out startAngle, out endAngle);
                      Vector2 candidate = MathHelper.ArcMidPoint(centralPoint, radius, startAngle, endAngle);
                      double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                      if (bestDistance > distance)
                      {
                        bestDistance = distance;
                        snapPoint = candidate;
                        markerShape = LorveLiaControl.PointShapeEnum.Triangle;
                      }
                    }
                  }
                  else if (isClosed)
                  {
                    if (MathHelper.IsZero(bulges[vertexIndex]))
                    {
                      Vector2 candidate = Vector2.MidPoint(vertices[vertexIndex], vertices[0]);
                      double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                      if (bestDistance > distance)
                      {
                        bestDistance = distance;
                        snapPoint = candidate;
                        markerShape = LorveLiaControl.PointShapeEnum.Triangle;
                      }
                    }
                    else
                    {
                      Vector2 centralPoint;
                      double radius;
                      double startAngle;
                      double endAngle;
                      MathHelper.BulgeParam(vertices[vertexIndex], vertices[0], bulges[vertexIndex], out centralPoint, out radius, out startAngle, out endAngle);
                      Vector2 candidate = MathHelper.ArcMidPoint(centralPoint, radius, startAngle, endAngle);
                      double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                      if (bestDistance > distance)
                      {
                        bestDistance = distance;
                        snapPoint = candidate;
                        markerShape = LorveLiaControl.PointShapeEnum.Triangle;
                      }
                    }
                  }
                }
                // Centre candidates come only from arc segments, each being the centre returned by
                // BulgeParam for that segment.
                if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Center))
                {
                  // For segments other than the closing one, only segments with a non-zero bulge
                  // offer a centre.
                  if (vertexIndex < vertices.Count - 1)
                  {
                    if (!MathHelper.IsZero(bulges[vertexIndex]))
                    {
                      Vector2 centralPoint;
                      double radius;
                      double startAngle;
                      double endAngle;
                      MathHelper.BulgeParam(vertices[vertexIndex], vertices[vertexIndex + 1], bulges[vertexIndex], out centralPoint, out radius, out startAngle, out endAngle);
                      Vector2 candidate = centralPoint;
                      double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                      if (bestDistance > distance)
                      {
                        bestDistance = distance;
                        snapPoint = candidate;
                        markerShape = LorveLiaControl.PointShapeEnum.Center;
                      }
                    }
                  }
                  else if (isClosed)
                  {
                    // For the last index of a closed polyline, the centre that BulgeParam gives
                    // for the segment back to vertices[0] is offered.
                    Vector2 centralPoint;
                    double radius;
                    double startAngle;
                    double endAngle;
                    MathHelper.BulgeParam(vertices[vertexIndex], vertices[0], bulges[vertexIndex], out centralPoint, out radius, out startAngle, out endAngle);
                    Vector2 candidate = centralPoint;
                    double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                    if (bestDistance > distance)
                    {
                      bestDistance = distance;
                      snapPoint = candidate;
                      markerShape = LorveLiaControl.PointShapeEnum.Center;
                    }
                  }
                }
              }
              // perpendicularPoint holds the perpendicular candidate gathered over all segments. It
              // is offered against the cursor distance only here, after the loop.
              if (!double.IsNaN(perpendicularPoint.X))
              {
                // The candidate is measured from the cursor. bestDistance may already hold a click
                // distance set in the loop, so this point wins only when its cursor distance is
                // smaller.
                Vector2 candidate = perpendicularPoint;
                double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Perpendicular;
                }
              }
              if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.GeometricCenter) & isClosed)
              {
                List<EntityObject> explodedEntities = new List<EntityObject>();
                if (pickedEntity.Type == EntityType.LightWeightPolyline)
                  explodedEntities = ((LorveLia.Entities.LwPolyline) pickedEntity).Explode();
                else
                  explodedEntities = ((LorveLia.Entities.Polyline) pickedEntity).Explode();
                LorveLia.Entities.LwPolyline lwPolyline = new LorveLia.Entities.LwPolyline(explodedEntities, false, 20);
                Vector2[] polygonPoints = new Vector2[lwPolyline.Vertexes.Count];
                for (int index = 0; index < lwPolyline.Vertexes.Count; ++index)
                  polygonPoints[index] = lwPolyline.Vertexes[index].Position;
                Vector2 polygonCenter = MathHelper.PolygonCenter(polygonPoints);
                double distance = Vector2.Distance(polygonCenter, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  markerShape = LorveLiaControl.PointShapeEnum.GeometricCenter;
                  snapPoint = polygonCenter;
                }
              }
              break;
            }
          case EntityType.Spline:
            {
              LorveLia.Entities.Spline spline = (LorveLia.Entities.Spline) pickedEntity;
              // An open spline offers its first and last control points as endpoints. A closed
              // spline offers none.
              if (this.m_ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Endpoint) && !spline.IsClosed)
              {
                Vector2 candidate = spline.ControlPoints[0].Position.ToVector2();
                double distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Square;
                }
                candidate = spline.ControlPoints[spline.ControlPoints.Count - 1].Position.ToVector2();
                distance = Vector2.Distance(candidate, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  snapPoint = candidate;
                  markerShape = LorveLiaControl.PointShapeEnum.Square;
                }
              }
              // A closed spline is sampled into a polyline with ToPolyline, with 100 passed as
              // given. The polygon formed by the positions of its vertices goes to
              // MathHelper.PolygonCenter.
              if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.GeometricCenter) && spline.IsClosed)
              {
                LorveLia.Entities.Polyline polyline = spline.ToPolyline(100);
                Vector2[] polygonPoints = new Vector2[polyline.Vertexes.Count];
                for (int index = 0; index < polyline.Vertexes.Count; ++index)
                  polygonPoints[index] = polyline.Vertexes[index].Position.ToVector2();
                Vector2 polygonCenter = MathHelper.PolygonCenter(polygonPoints);
                double distance = Vector2.Distance(polygonCenter, this.m_CurrentWCSpointNoSnap);
                if (bestDistance > distance)
                {
                  bestDistance = distance;
                  markerShape = LorveLiaControl.PointShapeEnum.GeometricCenter;
                  snapPoint = polygonCenter;
                }
              }
              break;
            }
        }
        // Nearest casts a segment of length constructionLength from the last point through the
        // cursor and takes its crossings with the entity. A crossing is taken only while the best
        // distance so far exceeds twice the cursor selection size in world units, so a specific
        // snap already inside that radius keeps priority. Example: if CursorSelectionSize converts
        // to 0.5 units, the threshold is 1.0, and an endpoint 0.8 from the cursor is kept.
        if (myDXF.ObjectOsnapMode.HasFlag((Enum) ObjectOsnapTypeFlags.Nearest) && !double.IsNaN(this.m_LastWCSpoint.X))
        {
          double angleToCursor = Vector2.Angle(this.m_LastWCSpoint, this.m_CurrentWCSpointNoSnap);
          // The segment starts at the last point and heads toward the cursor, so only crossings on
          // the cursor's side of the last point are found.
          LorveLia.Entities.Line secLine = new LorveLia.Entities.Line(this.m_LastWCSpoint.ToVector3(), new Vector3(this.m_LastWCSpoint.X + constructionLength * System.Math.Cos(angleToCursor), this.m_LastWCSpoint.Y + constructionLength * System.Math.Sin(angleToCursor), 0.0));
          foreach (Vector2 intersection in MathHelper.FindIntersections(pickedEntity, secLine))
          {
            double distance = Vector2.Distance(intersection, this.m_CurrentWCSpointNoSnap);
            // PixelToWorld converts the selection size from screen pixels to drawing units. Both
            // conditions use strict >. Once a crossing wins, bestDistance drops and may fall below
            // the threshold, which stops later crossings from replacing it.
            if (bestDistance > distance && bestDistance > 2.0 * (double) this.PixelToWorld(this.CursorSelectionSize))
            {
              bestDistance = distance;
              snapPoint = intersection;
              markerShape = LorveLiaControl.PointShapeEnum.Nearest;
            }
          }
        }
        // The NaN check on snapPoint.X is the single test for success, because every winning
        // assignment above also set snapPoint.
        if (!double.IsNaN(snapPoint.X))
        {
          // With highlighting off, the point is still returned, but nothing is drawn, no event is
          // raised and flagOsnapPoint stays false.
          if (this.m_HighlightGrabPointsOnHover)
          {
            // flagOsnapPoint is set only here, together with drawing the marker, so it is true
            // exactly when a highlighted snap point is shown.
            this.flagOsnapPoint = true;
            // The marker is drawn at the snap point with m_GrabPointsSize before the event is
            // raised.
            this.ShowRubberBandGrabPoint(snapPoint, this.m_GrabPointsSize, markerShape);
            ObjectOsnapTypeFlags grabPointType = ObjectOsnapTypeFlags.None;
            // Maps the marker back to the snap kind reported with the event. Circle and Center
            // both report Center. A shape not listed, such as None, leaves the kind as None. The
            // Cross marker used for polyline vertices reports Intersection.
            switch (markerShape)
            {
              case LorveLiaControl.PointShapeEnum.Circle:
              case LorveLiaControl.PointShapeEnum.Center:
                grabPointType = ObjectOsnapTypeFlags.Center;
                break;
              case LorveLiaControl.PointShapeEnum.Cross:
                grabPointType = ObjectOsnapTypeFlags.Intersection;
                break;
              case LorveLiaControl.PointShapeEnum.Square:
                grabPointType = ObjectOsnapTypeFlags.Endpoint;
                break;
              case LorveLiaControl.PointShapeEnum.Triangle:
                grabPointType = ObjectOsnapTypeFlags.Midpoint;
                break;
              case LorveLiaControl.PointShapeEnum.GeometricCenter:
                grabPointType = ObjectOsnapTypeFlags.GeometricCenter;
                break;
              case LorveLiaControl.PointShapeEnum.Quadrant:
                grabPointType = ObjectOsnapTypeFlags.Quadrant;
                break;
              case LorveLiaControl.PointShapeEnum.Tangent:
                grabPointType = ObjectOsnapTypeFlags.Tangent;
                break;
              case LorveLiaControl.PointShapeEnum.Perpendicular:
                grabPointType = ObjectOsnapTypeFlags.Perpendicular;
                break;
              case LorveLiaControl.PointShapeEnum.Nearest:
                grabPointType = ObjectOsnapTypeFlags.Nearest;
                break;
              case LorveLiaControl.PointShapeEnum.Insertion:
                grabPointType = ObjectOsnapTypeFlags.Insertion;
                break;
              case LorveLiaControl.PointShapeEnum.Node:
                grabPointType = ObjectOsnapTypeFlags.Node;
                break;
            }
            // Listeners receive the point lifted to 3D by ToVector3, together with the snap kind
            // derived above.
            this.OnGrabPointFound(new GrabPointFoundEventArgs(snapPoint.ToVector3(), grabPointType));
            // Invalidate requests a repaint so the new marker appears on screen.
            this.Invalidate();
          }
          // The point is returned the same way whether or not highlighting is on.
          return snapPoint;
        }
      }
      // Reached when nothing was picked under the cursor, or when no enabled snap kind produced a
      // winning candidate.
      return Vector2.NaN;
    }
  }
}
