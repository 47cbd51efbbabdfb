/*
 * Draws four kinds of drawing entity onto the control's shared ctlGraphics: solids, traces,
 * tolerance frames and wipeouts. Every vertex follows the same path: the untransformed point goes
 * to _FindDrawingExtensionHeader, _PointTransform maps it with the entity's Normal, and the mapped
 * point goes to _FindDrawingExtensionFromPoint before it is used for drawing. Solids and traces
 * are filled flat in myPen's colour when ViewDirection lies exactly along positive or negative Z;
 * otherwise they are passed as quadrilaterals to DrawRenderedPolygon, extruded by Thickness when
 * it is non-zero. Tolerance frames are laid out as boxed text cells in rows, and their overall box
 * is written back to the entity. Wipeouts fill their clipping boundary in BackColor and then
 * outline it with myPen.
 */
using LorveLia.Entities;
using LorveLia.Tables;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Linq.Expressions;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace LorveLia
{
  public partial class LorveLiaControl : System.Windows.Forms.UserControl
  {
    #region DXF2D methods

    /// <summary>
    ///   @Description("Draws the specified solid object.")]
    /// </summary>
    /// <param name="solid">The object.</param>
    private void DrawSolid(Solid solid)
    {
      GraphicsPath Figure = new GraphicsPath();
      // WCSpoints keeps the untransformed vertices for the non-flat branches, which add Thickness
      // and transform again. points keeps the transformed 2D positions, and only the flat fill
      // uses it. The third vertex is stored at index 3 and the fourth at index 2, so both arrays
      // run round the outline as vertex 1, 2, 4, 3. That is the crossed order in which a DXF solid
      // lists its corners.
      Vector3[] WCSpoints = new Vector3[4];
      PointF[] points = new PointF[4];

      //f1
      Vector3 f1 = solid.FirstVertex;
      // The header call receives the raw vertex before _PointTransform overwrites f1.
      // _FindDrawingExtensionFromPoint and the fill receive the transformed value. The same
      // three-step order repeats for every vertex in this file.
      _FindDrawingExtensionHeader(f1);
      f1 = _PointTransform(f1, solid.Normal);
      _FindDrawingExtensionFromPoint(f1, false);
      points[0] = f1.ToPointF();
      // The original vertex is stored, not the transformed f1, because the non-flat branches
      // transform these points after offsetting them. Storing f1 here would put them through
      // _PointTransform twice.
      WCSpoints[0] = solid.FirstVertex;

      //f2
      Vector3 f2 = solid.SecondVertex;
      _FindDrawingExtensionHeader(f2);
      f2 = _PointTransform(f2, solid.Normal);
      _FindDrawingExtensionFromPoint(f2, false);
      points[1] = f2.ToPointF();
      WCSpoints[1] = solid.SecondVertex;

      //f3
      Vector3 f3 = solid.ThirdVertex;
      _FindDrawingExtensionHeader(f3);
      f3 = _PointTransform(f3, solid.Normal);
      _FindDrawingExtensionFromPoint(f3, false);
      points[3] = f3.ToPointF();
      WCSpoints[3] = solid.ThirdVertex;

      //f4
      Vector3 f4 = solid.FourthVertex;
      _FindDrawingExtensionHeader(f4);
      f4 = _PointTransform(f4, solid.Normal);
      _FindDrawingExtensionFromPoint(f4, false);
      points[2] = f4.ToPointF();
      WCSpoints[2] = solid.FourthVertex;

      // Detects a degenerate quadrilateral whose transformed points coincide, as when a triangle
      // is given by repeating a vertex. The comparison is exact PointF equality, so points that
      // differ only by rounding count as distinct. Index 0 is tested against 1 to 3, and index 1
      // against 2 and 3. Points 2 and 3 are not compared with each other, but swapping them when
      // they are equal would change nothing.
      bool areEqual = false;
      for (int i = 1; i <= 3; i++)
      {
        if (points[0] == points[i])
        {
          areEqual = true;
        }
      }

      if (!areEqual)
      {
        for (int i = 2; i <= 3; i++)
        {
          if (points[1] == points[i])
          {
            areEqual = true;
          }
        }
      }

      // Swapping indices 2 and 3 back keeps the triangle's outline. Example: if the first and
      // fourth vertices coincide at A, points is [A, B, A, C]. The match at i = 2 sets areEqual,
      // the swap gives [A, B, C, A], and the fill closes from A back to A, filling triangle A, B,
      // C. Only the flat ±Z fill reads points, so the other branches are unaffected.
      if (areEqual)
      {
        PointF tmp = new PointF();
        tmp = points[3];
        points[3] = points[2];
        points[2] = tmp;
      }

      // The brush takes myPen's colour so the flat fill matches the current stroke colour.
      SolidBrush solidbrush = new SolidBrush(myPen.Color);

      // Vector3 equality is exact, so a view direction that is only close to Z falls through to
      // the rendered branches. Looking straight along Z, the already transformed 2D points are
      // filled directly.
      if (ViewDirection == Vector3.UnitZ || ViewDirection == new Vector3(0, 0, -1))
      {
        ctlGraphics.FillPolygon(solidbrush, points);
      }
      else if (solid.Thickness != 0)
      {
        // Extruded case: each pass builds one side face from the edge between WCSpoints[i] and
        // WCSpoints[i + 1]. This covers edges 0–1, 1–2 and 2–3 in outline order; the closing edge
        // 3–0 follows the loop. The top corners are the bottom ones offset by Thickness along
        // untransformed Z, before all four are transformed. Example: Thickness 2 and an edge from
        // (0,0,0) to (1,0,0) give corners (0,0,0), (1,0,0), (0,0,2) and (1,0,2).
        for (int i = 0; i < 3; i++)
        {
          Vector3 f1WCS = WCSpoints[i];
          Vector3 f2WCS = WCSpoints[i + 1];
          Vector3 f3WCS = WCSpoints[i] + new Vector3(0d, 0d, solid.Thickness);
          Vector3 f4WCS = WCSpoints[i + 1] + new Vector3(0, 0, solid.Thickness);

          _FindDrawingExtensionHeader(f1WCS);
          f1WCS = _PointTransform(f1WCS, solid.Normal);
          _FindDrawingExtensionHeader(f2WCS);
          f2WCS = _PointTransform(f2WCS, solid.Normal);
          _FindDrawingExtensionHeader(f3WCS);
          f3WCS = _PointTransform(f3WCS, solid.Normal);
          _FindDrawingExtensionHeader(f4WCS);
          f4WCS = _PointTransform(f4WCS, solid.Normal);

          // Only the top corners go to _FindDrawingExtensionFromPoint here. The bottom corners are
          // the same transformed vertices already passed to it at the start of the method.
          _FindDrawingExtensionFromPoint(f3WCS, false);
          _FindDrawingExtensionFromPoint(f4WCS, false);

          // Corners are passed as bottom i, bottom i + 1, top i + 1, top i, so each argument
          // neighbours the next one on the face. In the example the order is (0,0,0), (1,0,0),
          // (1,0,2), (0,0,2) before transformation.
          DrawRenderedPolygon(f1WCS, f2WCS, f4WCS, f3WCS);
        }

        // The closing side face runs from the last outline point, index 3 (the entity's third
        // vertex), back to index 0. Corner handling is the same as inside the loop.
        Vector3 f1WCS1 = WCSpoints[3];
        Vector3 f2WCS1 = WCSpoints[0];
        Vector3 f3WCS1 = WCSpoints[3] + new Vector3(0, 0, solid.Thickness);
        Vector3 f4WCS1 = WCSpoints[0] + new Vector3(0, 0, solid.Thickness);

        _FindDrawingExtensionHeader(f1WCS1);
        f1WCS1 = _PointTransform(f1WCS1, solid.Normal);
        _FindDrawingExtensionHeader(f2WCS1);
        f2WCS1 = _PointTransform(f2WCS1, solid.Normal);
        _FindDrawingExtensionHeader(f3WCS1);
        f3WCS1 = _PointTransform(f3WCS1, solid.Normal);
        _FindDrawingExtensionHeader(f4WCS1);
        f4WCS1 = _PointTransform(f4WCS1, solid.Normal);

        _FindDrawingExtensionFromPoint(f3WCS1, false);
        _FindDrawingExtensionFromPoint(f4WCS1, false);

        DrawRenderedPolygon(f1WCS1, f2WCS1, f4WCS1, f3WCS1);

        // Top cap: all four outline points are raised by Thickness. Indices 3 and 2 go into f3WCS3
        // and f4WCS3, and the call passes f1, f2, f4, f3, so the cap receives indices 0, 1, 2, 3
        // in outline order. All four corners go to _FindDrawingExtensionFromPoint because none of
        // these raised points was passed to it before.
        Vector3 f1WCS3 = WCSpoints[0] + new Vector3(0, 0, solid.Thickness);
        Vector3 f2WCS3 = WCSpoints[1] + new Vector3(0, 0, solid.Thickness);
        Vector3 f3WCS3 = WCSpoints[3] + new Vector3(0, 0, solid.Thickness);
        Vector3 f4WCS3 = WCSpoints[2] + new Vector3(0, 0, solid.Thickness);

        _FindDrawingExtensionHeader(f1WCS3);
        f1WCS3 = _PointTransform(f1WCS3, solid.Normal);
        _FindDrawingExtensionHeader(f2WCS3);
        f2WCS3 = _PointTransform(f2WCS3, solid.Normal);
        _FindDrawingExtensionHeader(f3WCS3);
        f3WCS3 = _PointTransform(f3WCS3, solid.Normal);
        _FindDrawingExtensionHeader(f4WCS3);
        f4WCS3 = _PointTransform(f4WCS3, solid.Normal);

        _FindDrawingExtensionFromPoint(f1WCS3, false);
        _FindDrawingExtensionFromPoint(f2WCS3, false);
        _FindDrawingExtensionFromPoint(f3WCS3, false);
        _FindDrawingExtensionFromPoint(f4WCS3, false);

        DrawRenderedPolygon(f1WCS3, f2WCS3, f4WCS3, f3WCS3);
      }
      else
      {
        // Zero thickness seen from an angle: the outline itself is drawn as one quadrilateral.
        // Index 3 becomes f3 and index 2 becomes f4, and passing f1, f2, f4, f3 again yields
        // outline order 0, 1, 2, 3. The transformed corners are recomputed from WCSpoints rather
        // than reused from points, and each is passed to _FindDrawingExtensionFromPoint again.
        Vector3 f1WCS2 = WCSpoints[0];
        Vector3 f2WCS2 = WCSpoints[1];
        Vector3 f3WCS2 = WCSpoints[3];
        Vector3 f4WCS2 = WCSpoints[2];

        _FindDrawingExtensionHeader(f1WCS2);
        f1WCS2 = _PointTransform(f1WCS2, solid.Normal);
        _FindDrawingExtensionHeader(f2WCS2);
        f2WCS2 = _PointTransform(f2WCS2, solid.Normal);
        _FindDrawingExtensionHeader(f3WCS2);
        f3WCS2 = _PointTransform(f3WCS2, solid.Normal);
        _FindDrawingExtensionHeader(f4WCS2);
        f4WCS2 = _PointTransform(f4WCS2, solid.Normal);

        _FindDrawingExtensionFromPoint(f1WCS2, false);
        _FindDrawingExtensionFromPoint(f2WCS2, false);
        _FindDrawingExtensionFromPoint(f3WCS2, false);
        _FindDrawingExtensionFromPoint(f4WCS2, false);

        DrawRenderedPolygon(f1WCS2, f2WCS2, f4WCS2, f3WCS2);
      }
    }

    /// <summary>
    ///   @Description("Draws the specified trace object.")]
    /// </summary>
    /// <param name="trace">The object.</param>
    private void DrawTrace(Trace trace)
    {
      GraphicsPath figure = new GraphicsPath();
      Vector3[] wcsPoints = new Vector3[4];
      PointF[] points = new PointF[4];

      // The layout matches DrawSolid. The raw vertex is stored before transformation, and the
      // third and fourth vertices take indices 3 and 2, so wcsPoints and points run round the
      // outline as 1, 2, 4, 3. No check for coincident points is made here, so the flat fill uses
      // this order as it stands.
      wcsPoints[0] = trace.FirstVertex;
      //p1
      Vector3 p1 = wcsPoints[0];
      _FindDrawingExtensionHeader(p1);
      p1 = _PointTransform(p1, trace.Normal);
      _FindDrawingExtensionFromPoint(p1, false);
      points[0] = p1.ToPointF();

      wcsPoints[1] = trace.SecondVertex;
      //p2
      Vector3 p2 = wcsPoints[1];
      _FindDrawingExtensionHeader(p2);
      p2 = _PointTransform(p2, trace.Normal);
      _FindDrawingExtensionFromPoint(p2, false);
      points[1] = p2.ToPointF();

      wcsPoints[3] = trace.ThirdVertex;
      //p3
      Vector3 p3 = trace.ThirdVertex;
      _FindDrawingExtensionHeader(p3);
      p3 = _PointTransform(p3, trace.Normal);
      _FindDrawingExtensionFromPoint(p3, false);
      points[3] = p3.ToPointF();

      wcsPoints[2] = trace.FourthVertex;
      //p4
      Vector3 p4 = trace.FourthVertex;
      _FindDrawingExtensionHeader(p4);
      p4 = _PointTransform(p4, trace.Normal);
      _FindDrawingExtensionFromPoint(p4, false);
      points[2] = p4.ToPointF();

      SolidBrush solidbrush = new SolidBrush(myPen.Color);

      // The three branches mirror DrawSolid. An exact ±Z view fills points flat. Non-zero
      // Thickness draws three side faces, a closing face and a top cap through
      // DrawRenderedPolygon. Zero Thickness draws the outline once.
      if (ViewDirection == Vector3.UnitZ || ViewDirection == new Vector3(0, 0, -1))
      {
        ctlGraphics.FillPolygon(solidbrush, points);
      }
      else if (trace.Thickness != 0)
      {
        // Side faces cover edges 0–1, 1–2 and 2–3, with tops offset along untransformed Z by
        // trace.Thickness. Only the tops are passed to _FindDrawingExtensionFromPoint, because the
        // bottom corners were passed at the start.
        for (int i = 0; i < 3; i++)
        {
          Vector3 f1WCS = wcsPoints[i];
          Vector3 f2WCS = wcsPoints[i + 1];
          Vector3 f3WCS = wcsPoints[i] + new Vector3(0, 0, trace.Thickness);
          Vector3 f4WCS = wcsPoints[i + 1] + new Vector3(0, 0, trace.Thickness);

          _FindDrawingExtensionHeader(f1WCS);
          f1WCS = _PointTransform(f1WCS, trace.Normal);
          _FindDrawingExtensionHeader(f2WCS);
          f2WCS = _PointTransform(f2WCS, trace.Normal);
          _FindDrawingExtensionHeader(f3WCS);
          f3WCS = _PointTransform(f3WCS, trace.Normal);
          _FindDrawingExtensionHeader(f4WCS);
          f4WCS = _PointTransform(f4WCS, trace.Normal);

          _FindDrawingExtensionFromPoint(f3WCS, false);
          _FindDrawingExtensionFromPoint(f4WCS, false);

          DrawRenderedPolygon(f1WCS, f2WCS, f4WCS, f3WCS);
        }

        // The closing side face connects index 3 back to index 0 and completes the ring of sides.
        Vector3 f1WCS1 = wcsPoints[3];
        Vector3 f2WCS1 = wcsPoints[0];
        Vector3 f3WCS1 = wcsPoints[3] + new Vector3(0, 0, trace.Thickness);
        Vector3 f4WCS1 = wcsPoints[0] + new Vector3(0, 0, trace.Thickness);

        _FindDrawingExtensionHeader(f1WCS1);
        f1WCS1 = _PointTransform(f1WCS1, trace.Normal);
        _FindDrawingExtensionHeader(f2WCS1);
        f2WCS1 = _PointTransform(f2WCS1, trace.Normal);
        _FindDrawingExtensionHeader(f3WCS1);
        f3WCS1 = _PointTransform(f3WCS1, trace.Normal);
        _FindDrawingExtensionHeader(f4WCS1);
        f4WCS1 = _PointTransform(f4WCS1, trace.Normal);

        _FindDrawingExtensionFromPoint(f3WCS1, false);
        _FindDrawingExtensionFromPoint(f4WCS1, false);

        DrawRenderedPolygon(f1WCS1, f2WCS1, f4WCS1, f3WCS1);

        // Top cap: the argument order f1, f2, f4, f3 delivers the raised indices 0, 1, 2, 3 in
        // outline order.
        Vector3 f1WCS3 = wcsPoints[0] + new Vector3(0, 0, trace.Thickness);
        Vector3 f2WCS3 = wcsPoints[1] + new Vector3(0, 0, trace.Thickness);
        Vector3 f3WCS3 = wcsPoints[3] + new Vector3(0, 0, trace.Thickness);
        Vector3 f4WCS3 = wcsPoints[2] + new Vector3(0, 0, trace.Thickness);

        _FindDrawingExtensionHeader(f1WCS3);
        f1WCS3 = _PointTransform(f1WCS3, trace.Normal);
        _FindDrawingExtensionHeader(f2WCS3);
        f2WCS3 = _PointTransform(f2WCS3, trace.Normal);
        _FindDrawingExtensionHeader(f3WCS3);
        f3WCS3 = _PointTransform(f3WCS3, trace.Normal);
        _FindDrawingExtensionHeader(f4WCS3);
        f4WCS3 = _PointTransform(f4WCS3, trace.Normal);

        _FindDrawingExtensionFromPoint(f1WCS3, false);
        _FindDrawingExtensionFromPoint(f2WCS3, false);
        _FindDrawingExtensionFromPoint(f3WCS3, false);
        _FindDrawingExtensionFromPoint(f4WCS3, false);

        DrawRenderedPolygon(f1WCS3, f2WCS3, f4WCS3, f3WCS3);
      }
      else
      {
        // Zero thickness at an angle: the outline uses the same order, and all four corners are
        // re-transformed and passed to _FindDrawingExtensionFromPoint.
        Vector3 f1WCS2 = wcsPoints[0];
        Vector3 f2WCS2 = wcsPoints[1];
        Vector3 f3WCS2 = wcsPoints[3];
        Vector3 f4WCS2 = wcsPoints[2];

        _FindDrawingExtensionHeader(f1WCS2);
        f1WCS2 = _PointTransform(f1WCS2, trace.Normal);
        _FindDrawingExtensionHeader(f2WCS2);
        f2WCS2 = _PointTransform(f2WCS2, trace.Normal);
        _FindDrawingExtensionHeader(f3WCS2);
        f3WCS2 = _PointTransform(f3WCS2, trace.Normal);
        _FindDrawingExtensionHeader(f4WCS2);
        f4WCS2 = _PointTransform(f4WCS2, trace.Normal);

        _FindDrawingExtensionFromPoint(f1WCS2, false);
        _FindDrawingExtensionFromPoint(f2WCS2, false);
        _FindDrawingExtensionFromPoint(f3WCS2, false);
        _FindDrawingExtensionFromPoint(f4WCS2, false);

        DrawRenderedPolygon(f1WCS2, f2WCS2, f4WCS2, f3WCS2);
      }
    }

    /// <summary>
    ///   @Description("Draws the specified tolerance object.")]
    /// </summary>
    ///
    private void DrawTolerance(Tolerance tolerance)
    {
      // The text height h comes from the dimension style whose name is tolerance.Style.ToString().
      // It drives every offset below: cells are 2h tall, text starts h/2 in from a cell edge, and
      // each row sits 2h below the one above.
      var fontsizeForOpenSerifLatin = m_DXFdoc.DimensionStyles[tolerance.Style.ToString()].TextHeight;
      // For every string, 1.2 times the text height is passed to _TextPath as its height argument.
      var maxTextHeightOpenSerifLatin = fontsizeForOpenSerifLatin * 1.2;

      // A GDI+ pen of width 0 always strokes one device pixel wide, whatever the Graphics
      // transform, so glyph outlines stay thin at any zoom.
      Pen myPen2 = new Pen(myPen.Color, 0);
      //inner line
      myPen2.Width = 0;

      // Each string's path is stroked with myPen2 and then filled with this brush, both in myPen's
      // colour.
      SolidBrush myBrush = new SolidBrush(myPen.Color);

      // tolMovingX is the x offset from Position.X at which the next cell's box ends and the next
      // text begins. tolMovingY is how far the current row lies below the first one.
      // NotNuUtolString holds the text of the cell being drawn.
      double tolMovingY = 0, tolMovingX = 0;
      string NotNuUtolString = "";

      // lefttopPoint and rightBottomPoint accumulate the union of the cell boxes, and the tmp pair
      // holds the current cell's box. The first symbol cell assigns the union directly; later
      // cells only widen it.
      var lefttopPoint = Vector2.Zero;
      var rightBottomPoint = Vector2.Zero;
      var tmpLefttopPoint = Vector2.Zero;
      var tmpRightBottomPoint = Vector2.Zero;

      // First row. A cell is drawn only when its converted text is non-empty. Each drawn cell
      // advances tolMovingX, while a skipped field takes no space and leaves the offset unchanged.
      if (tolerance.Entry1 != null)
      {
        NotNuUtolString = Global.ToleranceSymbolToString(tolerance.Entry1);
        if (NotNuUtolString != "")
        {
          // The text origin is Position + (tolMovingX + h/2, −h/2). Example: h = 2.5 and Position
          // (10, 20) place the symbol's baseline-left point at (11.25, 18.75). Rotation, Normal
          // and Position are passed to _TextPath with it.
          var Figure = _TextPath(NotNuUtolString, tolerance.Position + new Vector3(0, -fontsizeForOpenSerifLatin, 0) + new Vector3(fontsizeForOpenSerifLatin / 2, fontsizeForOpenSerifLatin / 2, 0), TextStyle.Default, TextAlignment.BaselineLeft, maxTextHeightOpenSerifLatin, tolerance.Rotation, tolerance.Normal, tolerance.Position, 1, true);
          ctlGraphics.DrawPath(myPen2, Figure);
          ctlGraphics.FillPath(myBrush, Figure);

          // The box's top-left is (Position.X, Position.Y − h), and its size is (text right edge −
          // Position.X + h/2, 2h), so its right side lies h/2 past the text. In the example, with
          // text bounds ending at x = 14, the box runs from (10, 17.5) to (15.25, 22.5). Every
          // cell's box starts at Position.X, so the boxes overlap and each later one only reaches
          // further right.
          tmpLefttopPoint = tolerance.Position.ToVector2() + new Vector2(0, -fontsizeForOpenSerifLatin);
          tmpRightBottomPoint = tmpLefttopPoint + new Vector2(Figure.GetBounds().X - tolerance.Position.X + Figure.GetBounds().Width + fontsizeForOpenSerifLatin / 2, (fontsizeForOpenSerifLatin * 2));
          _DrawBox(tmpLefttopPoint, tmpRightBottomPoint, myPen.Color);
          // The next cell's offset equals this box's width. In the example tolMovingX = 14 − 10 +
          // 1.25 = 5.25, so the next text starts at 10 + 5.25 + 1.25 = 16.5, a full h clear of the
          // previous text.
          tolMovingX = Figure.GetBounds().X - tolerance.Position.X + Figure.GetBounds().Width + fontsizeForOpenSerifLatin / 2;

          lefttopPoint = tmpLefttopPoint;
          rightBottomPoint = tmpRightBottomPoint;
        }

        // The Tolerance1 cell is placed at the current tolMovingX. If no symbol was drawn, the
        // offset is still 0 and the value starts at the frame's left edge.
        NotNuUtolString = Global.ToleranceValueToString(tolerance.Entry1.Tolerance1);
        if (NotNuUtolString != "")
        {
          var Figure = _TextPath(NotNuUtolString, tolerance.Position + new Vector3(tolMovingX, -fontsizeForOpenSerifLatin, 0) + new Vector3(fontsizeForOpenSerifLatin / 2, fontsizeForOpenSerifLatin / 2, 0), TextStyle.Default, TextAlignment.BaselineLeft, maxTextHeightOpenSerifLatin, tolerance.Rotation, tolerance.Normal, tolerance.Position, 1, true);
          ctlGraphics.DrawPath(myPen2, Figure);
          ctlGraphics.FillPath(myBrush, Figure);
          tmpLefttopPoint = tolerance.Position.ToVector2() + new Vector2(0, -fontsizeForOpenSerifLatin);
          tmpRightBottomPoint = tmpLefttopPoint + new Vector2(Figure.GetBounds().X - tolerance.Position.X + Figure.GetBounds().Width + fontsizeForOpenSerifLatin / 2, (fontsizeForOpenSerifLatin * 2));
          _DrawBox(tmpLefttopPoint, tmpRightBottomPoint, myPen.Color);
          tolMovingX = Figure.GetBounds().X - tolerance.Position.X + Figure.GetBounds().Width + fontsizeForOpenSerifLatin / 2;

          // Grows the union box to include this cell, comparing each coordinate separately.
          if (tmpLefttopPoint.X < lefttopPoint.X)
            lefttopPoint.X = tmpLefttopPoint.X;
          if (tmpLefttopPoint.Y < lefttopPoint.Y)
            lefttopPoint.Y = tmpLefttopPoint.Y;
          if (tmpRightBottomPoint.X > rightBottomPoint.X)
            rightBottomPoint.X = tmpRightBottomPoint.X;
          if (tmpRightBottomPoint.Y > rightBottomPoint.Y)
            rightBottomPoint.Y = tmpRightBottomPoint.Y;
        }

        // Tolerance2 and then Datum1 to Datum3 repeat the same cell pattern. Each starts where the
        // previous drawn cell's box ended.
        NotNuUtolString = Global.ToleranceValueToString(tolerance.Entry1.Tolerance2);
        if (NotNuUtolString != "")
        {
          var Figure = _TextPath(NotNuUtolString, tolerance.Position + new Vector3(tolMovingX, -fontsizeForOpenSerifLatin, 0) + new Vector3(fontsizeForOpenSerifLatin / 2, fontsizeForOpenSerifLatin / 2, 0), TextStyle.Default, TextAlignment.BaselineLeft, maxTextHeightOpenSerifLatin, tolerance.Rotation, tolerance.Normal, tolerance.Position, 1, true);
          ctlGraphics.DrawPath(myPen2, Figure);
          ctlGraphics.FillPath(myBrush, Figure);
          tmpLefttopPoint = tolerance.Position.ToVector2() + new Vector2(0, -fontsizeForOpenSerifLatin);
          tmpRightBottomPoint = tmpLefttopPoint + new Vector2(Figure.GetBounds().X - tolerance.Position.X + Figure.GetBounds().Width + fontsizeForOpenSerifLatin / 2, (fontsizeForOpenSerifLatin * 2));
          _DrawBox(tmpLefttopPoint, tmpRightBottomPoint, myPen.Color);
          tolMovingX = Figure.GetBounds().X - tolerance.Position.X + Figure.GetBounds().Width + fontsizeForOpenSerifLatin / 2;

          if (tmpLefttopPoint.X < lefttopPoint.X)
            lefttopPoint.X = tmpLefttopPoint.X;
          if (tmpLefttopPoint.Y < lefttopPoint.Y)
            lefttopPoint.Y = tmpLefttopPoint.Y;
          if (tmpRightBottomPoint.X > rightBottomPoint.X)
            rightBottomPoint.X = tmpRightBottomPoint.X;
          if (tmpRightBottomPoint.Y > rightBottomPoint.Y)
            rightBottomPoint.Y = tmpRightBottomPoint.Y;
        }

        NotNuUtolString = Global.DatumValueToString(tolerance.Entry1.Datum1);
        if (NotNuUtolString != "")
        {
          var Figure = _TextPath(NotNuUtolString, tolerance.Position + new Vector3(tolMovingX, -fontsizeForOpenSerifLatin, 0) + new Vector3(fontsizeForOpenSerifLatin / 2, fontsizeForOpenSerifLatin / 2, 0), TextStyle.Default, TextAlignment.BaselineLeft, maxTextHeightOpenSerifLatin, tolerance.Rotation, tolerance.Normal, tolerance.Position, 1, true);
          ctlGraphics.DrawPath(myPen2, Figure);
          ctlGraphics.FillPath(myBrush, Figure);
          tmpLefttopPoint = tolerance.Position.ToVector2() + new Vector2(0, -fontsizeForOpenSerifLatin);
          tmpRightBottomPoint = tmpLefttopPoint + new Vector2(Figure.GetBounds().X - tolerance.Position.X + Figure.GetBounds().Width + fontsizeForOpenSerifLatin / 2, (fontsizeForOpenSerifLatin * 2));
          _DrawBox(tmpLefttopPoint, tmpRightBottomPoint, myPen.Color);
          tolMovingX = Figure.GetBounds().X - tolerance.Position.X + Figure.GetBounds().Width + fontsizeForOpenSerifLatin / 2;

          if (tmpLefttopPoint.X < lefttopPoint.X)
            lefttopPoint.X = tmpLefttopPoint.X;
          if (tmpLefttopPoint.Y < lefttopPoint.Y)
            lefttopPoint.Y = tmpLefttopPoint.Y;
          if (tmpRightBottomPoint.X > rightBottomPoint.X)
            rightBottomPoint.X = tmpRightBottomPoint.X;
          if (tmpRightBottomPoint.Y > rightBottomPoint.Y)
            rightBottomPoint.Y = tmpRightBottomPoint.Y;
        }

        NotNuUtolString = Global.DatumValueToString(tolerance.Entry1.Datum2);
        if (NotNuUtolString != "")
        {
          var Figure = _TextPath(NotNuUtolString, tolerance.Position + new Vector3(tolMovingX, -fontsizeForOpenSerifLatin, 0) + new Vector3(fontsizeForOpenSerifLatin / 2, fontsizeForOpenSerifLatin / 2, 0), TextStyle.Default, TextAlignment.BaselineLeft, maxTextHeightOpenSerifLatin, tolerance.Rotation, tolerance.Normal, tolerance.Position, 1, true);
          ctlGraphics.DrawPath(myPen2, Figure);
          ctlGraphics.FillPath(myBrush, Figure);
          tmpLefttopPoint = tolerance.Position.ToVector2() + new Vector2(0, -fontsizeForOpenSerifLatin);
          tmpRightBottomPoint = tmpLefttopPoint + new Vector2(Figure.GetBounds().X - tolerance.Position.X + Figure.GetBounds().Width + fontsizeForOpenSerifLatin / 2, (fontsizeForOpenSerifLatin * 2));
          _DrawBox(tmpLefttopPoint, tmpRightBottomPoint, myPen.Color);
          tolMovingX = Figure.GetBounds().X - tolerance.Position.X + Figure.GetBounds().Width + fontsizeForOpenSerifLatin / 2;

          if (tmpLefttopPoint.X < lefttopPoint.X)
            lefttopPoint.X = tmpLefttopPoint.X;
          if (tmpLefttopPoint.Y < lefttopPoint.Y)
            lefttopPoint.Y = tmpLefttopPoint.Y;
          if (tmpRightBottomPoint.X > rightBottomPoint.X)
            rightBottomPoint.X = tmpRightBottomPoint.X;
          if (tmpRightBottomPoint.Y > rightBottomPoint.Y)
            rightBottomPoint.Y = tmpRightBottomPoint.Y;
        }

        NotNuUtolString = Global.DatumValueToString(tolerance.Entry1.Datum3);
        if (NotNuUtolString != "")
        {
          var Figure = _TextPath(NotNuUtolString, tolerance.Position + new Vector3(tolMovingX, -fontsizeForOpenSerifLatin, 0) + new Vector3(fontsizeForOpenSerifLatin / 2, fontsizeForOpenSerifLatin / 2, 0), TextStyle.Default, TextAlignment.BaselineLeft, maxTextHeightOpenSerifLatin, tolerance.Rotation, tolerance.Normal, tolerance.Position, 1, true);
          ctlGraphics.DrawPath(myPen2, Figure);
          ctlGraphics.FillPath(myBrush, Figure);
          tmpLefttopPoint = tolerance.Position.ToVector2() + new Vector2(0, -fontsizeForOpenSerifLatin);
          tmpRightBottomPoint = tmpLefttopPoint + new Vector2(Figure.GetBounds().X - tolerance.Position.X + Figure.GetBounds().Width + fontsizeForOpenSerifLatin / 2, (fontsizeForOpenSerifLatin * 2));
          _DrawBox(tmpLefttopPoint, tmpRightBottomPoint, myPen.Color);
          tolMovingX = Figure.GetBounds().X - tolerance.Position.X + Figure.GetBounds().Width + fontsizeForOpenSerifLatin / 2;

          if (tmpLefttopPoint.X < lefttopPoint.X)
            lefttopPoint.X = tmpLefttopPoint.X;
          if (tmpLefttopPoint.Y < lefttopPoint.Y)
            lefttopPoint.Y = tmpLefttopPoint.Y;
          if (tmpRightBottomPoint.X > rightBottomPoint.X)
            rightBottomPoint.X = tmpRightBottomPoint.X;
          if (tmpRightBottomPoint.Y > rightBottomPoint.Y)
            rightBottomPoint.Y = tmpRightBottomPoint.Y;
        }

        // The datum identifier gets its own row 2h below the first one. It sits inside the Entry1
        // block, so it is drawn only when Entry1 is present. Its cell starts at x offset 0 and its
        // box has the same 2h height.
        if (tolerance.DatumIdentifier != "")
        {
          tolMovingY += fontsizeForOpenSerifLatin * 2;
          NotNuUtolString = tolerance.DatumIdentifier.Trim();
          var Figure = _TextPath(NotNuUtolString, tolerance.Position + new Vector3(0, -fontsizeForOpenSerifLatin - tolMovingY, 0) + new Vector3(fontsizeForOpenSerifLatin / 2, fontsizeForOpenSerifLatin / 2, 0), TextStyle.Default, TextAlignment.BaselineLeft, maxTextHeightOpenSerifLatin, tolerance.Rotation, tolerance.Normal, tolerance.Position, 1, true);
          ctlGraphics.DrawPath(myPen2, Figure);
          ctlGraphics.FillPath(myBrush, Figure);
          tmpLefttopPoint = tolerance.Position.ToVector2() + new Vector2(0, -fontsizeForOpenSerifLatin - tolMovingY);
          tmpRightBottomPoint = tmpLefttopPoint + new Vector2(Figure.GetBounds().X - tolerance.Position.X + Figure.GetBounds().Width + fontsizeForOpenSerifLatin / 2, (fontsizeForOpenSerifLatin * 2));
          _DrawBox(tmpLefttopPoint, tmpRightBottomPoint, myPen.Color);
          tolMovingX = Figure.GetBounds().X - tolerance.Position.X + Figure.GetBounds().Width + fontsizeForOpenSerifLatin / 2;

          if (tmpLefttopPoint.X < lefttopPoint.X)
            lefttopPoint.X = tmpLefttopPoint.X;
          if (tmpLefttopPoint.Y < lefttopPoint.Y)
            lefttopPoint.Y = tmpLefttopPoint.Y;
          if (tmpRightBottomPoint.X > rightBottomPoint.X)
            rightBottomPoint.X = tmpRightBottomPoint.X;
          if (tmpRightBottomPoint.Y > rightBottomPoint.Y)
            rightBottomPoint.Y = tmpRightBottomPoint.Y;
        }
      }

      // tolMovingY grows by another 2h whether or not Entry1 exists. Entry2's row therefore lies
      // 2h below the first row without an identifier, and 4h below it with one. Example: h = 2.5
      // with an identifier puts Entry2's boxes at Position.Y − 2.5 − 10 = Position.Y − 12.5.
      tolMovingY += fontsizeForOpenSerifLatin * 2;

      // Second row: the same cell sequence as Entry1 (symbol, two tolerance values, three datums),
      // shifted down by tolMovingY. The symbol cell uses x offset 0; the following cells use
      // tolMovingX as the last drawn cell left it.
      if (tolerance.Entry2 != null)
      {
        NotNuUtolString = Global.ToleranceSymbolToString(tolerance.Entry2);
        if (NotNuUtolString != "")
        {
          var Figure = _TextPath(NotNuUtolString, tolerance.Position + new Vector3(0, -fontsizeForOpenSerifLatin - tolMovingY, 0) + new Vector3(fontsizeForOpenSerifLatin / 2, fontsizeForOpenSerifLatin / 2, 0), TextStyle.Default, TextAlignment.BaselineLeft, maxTextHeightOpenSerifLatin, tolerance.Rotation, tolerance.Normal, tolerance.Position, 1, true);
          ctlGraphics.DrawPath(myPen2, Figure);
          ctlGraphics.FillPath(myBrush, Figure);
          tmpLefttopPoint = tolerance.Position.ToVector2() + new Vector2(0, -fontsizeForOpenSerifLatin - tolMovingY);
          tmpRightBottomPoint = tmpLefttopPoint + new Vector2(Figure.GetBounds().X - tolerance.Position.X + Figure.GetBounds().Width + fontsizeForOpenSerifLatin / 2, (fontsizeForOpenSerifLatin * 2));
          _DrawBox(tmpLefttopPoint, tmpRightBottomPoint, myPen.Color);
          tolMovingX = Figure.GetBounds().X - tolerance.Position.X + Figure.GetBounds().Width + fontsizeForOpenSerifLatin / 2;

          if (tmpLefttopPoint.X < lefttopPoint.X)
            lefttopPoint.X = tmpLefttopPoint.X;
          if (tmpLefttopPoint.Y < lefttopPoint.Y)
            lefttopPoint.Y = tmpLefttopPoint.Y;
          if (tmpRightBottomPoint.X > rightBottomPoint.X)
            rightBottomPoint.X = tmpRightBottomPoint.X;
          if (tmpRightBottomPoint.Y > rightBottomPoint.Y)
            rightBottomPoint.Y = tmpRightBottomPoint.Y;
        }

        NotNuUtolString = Global.ToleranceValueToString(tolerance.Entry2.Tolerance1);
        if (NotNuUtolString != "")
        {
          var Figure = _TextPath(NotNuUtolString, tolerance.Position + new Vector3(tolMovingX, -fontsizeForOpenSerifLatin - tolMovingY, 0) + new Vector3(fontsizeForOpenSerifLatin / 2, fontsizeForOpenSerifLatin / 2, 0), TextStyle.Default, TextAlignment.BaselineLeft, maxTextHeightOpenSerifLatin, tolerance.Rotation, tolerance.Normal, tolerance.Position, 1, true);
          ctlGraphics.DrawPath(myPen2, Figure);
          ctlGraphics.FillPath(myBrush, Figure);
          tmpLefttopPoint = tolerance.Position.ToVector2() + new Vector2(0, -fontsizeForOpenSerifLatin - tolMovingY);
          tmpRightBottomPoint = tmpLefttopPoint + new Vector2(Figure.GetBounds().X - tolerance.Position.X + Figure.GetBounds().Width + fontsizeForOpenSerifLatin / 2, (fontsizeForOpenSerifLatin * 2));
          _DrawBox(tmpLefttopPoint, tmpRightBottomPoint, myPen.Color);
          tolMovingX = Figure.GetBounds().X - tolerance.Position.X + Figure.GetBounds().Width + fontsizeForOpenSerifLatin / 2;

          if (tmpLefttopPoint.X < lefttopPoint.X)
            lefttopPoint.X = tmpLefttopPoint.X;
          if (tmpLefttopPoint.Y < lefttopPoint.Y)
            lefttopPoint.Y = tmpLefttopPoint.Y;
          if (tmpRightBottomPoint.X > rightBottomPoint.X)
            rightBottomPoint.X = tmpRightBottomPoint.X;
          if (tmpRightBottomPoint.Y > rightBottomPoint.Y)
            rightBottomPoint.Y = tmpRightBottomPoint.Y;
        }

        NotNuUtolString = Global.ToleranceValueToString(tolerance.Entry2.Tolerance2);
        if (NotNuUtolString != "")
        {
          var Figure = _TextPath(NotNuUtolString, tolerance.Position + new Vector3(tolMovingX, -fontsizeForOpenSerifLatin - tolMovingY, 0) + new Vector3(fontsizeForOpenSerifLatin / 2, fontsizeForOpenSerifLatin / 2, 0), TextStyle.Default, TextAlignment.BaselineLeft, maxTextHeightOpenSerifLatin, tolerance.Rotation, tolerance.Normal, tolerance.Position, 1, true);
          ctlGraphics.DrawPath(myPen2, Figure);
          ctlGraphics.FillPath(myBrush, Figure);
          tmpLefttopPoint = tolerance.Position.ToVector2() + new Vector2(0, -fontsizeForOpenSerifLatin - tolMovingY);
          tmpRightBottomPoint = tmpLefttopPoint + new Vector2(Figure.GetBounds().X - tolerance.Position.X + Figure.GetBounds().Width + fontsizeForOpenSerifLatin / 2, (fontsizeForOpenSerifLatin * 2));
          _DrawBox(tmpLefttopPoint, tmpRightBottomPoint, myPen.Color);
          tolMovingX = Figure.GetBounds().X - tolerance.Position.X + Figure.GetBounds().Width + fontsizeForOpenSerifLatin / 2;

          if (tmpLefttopPoint.X < lefttopPoint.X)
            lefttopPoint.X = tmpLefttopPoint.X;
          if (tmpLefttopPoint.Y < lefttopPoint.Y)
            lefttopPoint.Y = tmpLefttopPoint.Y;
          if (tmpRightBottomPoint.X > rightBottomPoint.X)
            rightBottomPoint.X = tmpRightBottomPoint.X;
          if (tmpRightBottomPoint.Y > rightBottomPoint.Y)
            rightBottomPoint.Y = tmpRightBottomPoint.Y;
        }

        NotNuUtolString = Global.DatumValueToString(tolerance.Entry2.Datum1);
        if (NotNuUtolString != "")
        {
          var Figure = _TextPath(NotNuUtolString, tolerance.Position + new Vector3(tolMovingX, -fontsizeForOpenSerifLatin - tolMovingY, 0) + new Vector3(fontsizeForOpenSerifLatin / 2, fontsizeForOpenSerifLatin / 2, 0), TextStyle.Default, TextAlignment.BaselineLeft, maxTextHeightOpenSerifLatin, tolerance.Rotation, tolerance.Normal, tolerance.Position, 1, true);
          ctlGraphics.DrawPath(myPen2, Figure);
          ctlGraphics.FillPath(myBrush, Figure);
          tmpLefttopPoint = tolerance.Position.ToVector2() + new Vector2(0, -fontsizeForOpenSerifLatin - tolMovingY);
          tmpRightBottomPoint = tmpLefttopPoint + new Vector2(Figure.GetBounds().X - tolerance.Position.X + Figure.GetBounds().Width + fontsizeForOpenSerifLatin / 2, (fontsizeForOpenSerifLatin * 2));
          _DrawBox(tmpLefttopPoint, tmpRightBottomPoint, myPen.Color);
          tolMovingX = Figure.GetBounds().X - tolerance.Position.X + Figure.GetBounds().Width + fontsizeForOpenSerifLatin / 2;

          if (tmpLefttopPoint.X < lefttopPoint.X)
            lefttopPoint.X = tmpLefttopPoint.X;
          if (tmpLefttopPoint.Y < lefttopPoint.Y)
            lefttopPoint.Y = tmpLefttopPoint.Y;
          if (tmpRightBottomPoint.X > rightBottomPoint.X)
            rightBottomPoint.X = tmpRightBottomPoint.X;
          if (tmpRightBottomPoint.Y > rightBottomPoint.Y)
            rightBottomPoint.Y = tmpRightBottomPoint.Y;
        }

        NotNuUtolString = Global.DatumValueToString(tolerance.Entry2.Datum2);
        if (NotNuUtolString != "")
        {
          var Figure = _TextPath(NotNuUtolString, tolerance.Position + new Vector3(tolMovingX, -fontsizeForOpenSerifLatin - tolMovingY, 0) + new Vector3(fontsizeForOpenSerifLatin / 2, fontsizeForOpenSerifLatin / 2, 0), TextStyle.Default, TextAlignment.BaselineLeft, maxTextHeightOpenSerifLatin, tolerance.Rotation, tolerance.Normal, tolerance.Position, 1, true);
          ctlGraphics.DrawPath(myPen2, Figure);
          ctlGraphics.FillPath(myBrush, Figure);
          tmpLefttopPoint = tolerance.Position.ToVector2() + new Vector2(0, -fontsizeForOpenSerifLatin - tolMovingY);
          tmpRightBottomPoint = tmpLefttopPoint + new Vector2(Figure.GetBounds().X - tolerance.Position.X + Figure.GetBounds().Width + fontsizeForOpenSerifLatin / 2, (fontsizeForOpenSerifLatin * 2));
          _DrawBox(tmpLefttopPoint, tmpRightBottomPoint, myPen.Color);
          tolMovingX = Figure.GetBounds().X - tolerance.Position.X + Figure.GetBounds().Width + fontsizeForOpenSerifLatin / 2;

          if (tmpLefttopPoint.X < lefttopPoint.X)
            lefttopPoint.X = tmpLefttopPoint.X;
          if (tmpLefttopPoint.Y < lefttopPoint.Y)
            lefttopPoint.Y = tmpLefttopPoint.Y;
          if (tmpRightBottomPoint.X > rightBottomPoint.X)
            rightBottomPoint.X = tmpRightBottomPoint.X;
          if (tmpRightBottomPoint.Y > rightBottomPoint.Y)
            rightBottomPoint.Y = tmpRightBottomPoint.Y;
        }

        NotNuUtolString = Global.DatumValueToString(tolerance.Entry2.Datum3);
        if (NotNuUtolString != "")
        {
          var Figure = _TextPath(NotNuUtolString, tolerance.Position + new Vector3(tolMovingX, -fontsizeForOpenSerifLatin - tolMovingY, 0) + new Vector3(fontsizeForOpenSerifLatin / 2, fontsizeForOpenSerifLatin / 2, 0), TextStyle.Default, TextAlignment.BaselineLeft, maxTextHeightOpenSerifLatin, tolerance.Rotation, tolerance.Normal, tolerance.Position, 1, true);
          ctlGraphics.DrawPath(myPen2, Figure);
          ctlGraphics.FillPath(myBrush, Figure);
          tmpLefttopPoint = tolerance.Position.ToVector2() + new Vector2(0, -fontsizeForOpenSerifLatin - tolMovingY);
          tmpRightBottomPoint = tmpLefttopPoint + new Vector2(Figure.GetBounds().X - tolerance.Position.X + Figure.GetBounds().Width + fontsizeForOpenSerifLatin / 2, (fontsizeForOpenSerifLatin * 2));
          _DrawBox(tmpLefttopPoint, tmpRightBottomPoint, myPen.Color);
          tolMovingX = Figure.GetBounds().X - tolerance.Position.X + Figure.GetBounds().Width + fontsizeForOpenSerifLatin / 2;

          if (tmpLefttopPoint.X < lefttopPoint.X)
            lefttopPoint.X = tmpLefttopPoint.X;
          if (tmpLefttopPoint.Y < lefttopPoint.Y)
            lefttopPoint.Y = tmpLefttopPoint.Y;
          if (tmpRightBottomPoint.X > rightBottomPoint.X)
            rightBottomPoint.X = tmpRightBottomPoint.X;
          if (tmpRightBottomPoint.Y > rightBottomPoint.Y)
            rightBottomPoint.Y = tmpRightBottomPoint.Y;
        }
      }

      // The union of the drawn boxes, built from Position and the cell offsets, is stored on the
      // entity as its extent with Z = 0.
      tolerance.MinExtension = new Vector3(lefttopPoint.X, lefttopPoint.Y, 0);
      tolerance.MaxExtension = new Vector3(rightBottomPoint.X, rightBottomPoint.Y, 0);
    }

    private void DrawWipeout(Wipeout wipeout)
    {
      GraphicsPath figure = new GraphicsPath();
      // The array holds one point per boundary vertex. Only each vertex's X and Y are used, taken
      // with Z = 0.
      PointF[] points = new PointF[wipeout.ClippingBoundary.Vertexes.Count];
      // A two-vertex boundary is read as opposite corners of an axis-aligned rectangle and
      // expanded to four points. Example: (0,0) and (4,3) give (0,0), (4,0), (4,3), (0,3), which
      // traces the rectangle's outline in order.
      if (wipeout.ClippingBoundary.Vertexes.Count == 2)
      {
        points = new PointF[4];
        Vector3 wcspoint1 = new Vector3(wipeout.ClippingBoundary.Vertexes[0].X, wipeout.ClippingBoundary.Vertexes[0].Y, 0);
        _FindDrawingExtensionHeader(wcspoint1);
        wcspoint1 = _PointTransform(wcspoint1, wipeout.Normal);
        // Unlike the solid and trace code, _FindDrawingExtensionFromPoint receives the transformed
        // point with its Z reset to 0.
        _FindDrawingExtensionFromPoint(new Vector3(wcspoint1.X, wcspoint1.Y, 0), false);
        points[0] = wcspoint1.ToPointF();

        wcspoint1 = new Vector3(wipeout.ClippingBoundary.Vertexes[1].X, wipeout.ClippingBoundary.Vertexes[0].Y, 0);
        _FindDrawingExtensionHeader(wcspoint1);
        wcspoint1 = _PointTransform(wcspoint1, wipeout.Normal);
        _FindDrawingExtensionFromPoint(new Vector3(wcspoint1.X, wcspoint1.Y, 0), false);
        points[1] = wcspoint1.ToPointF();

        wcspoint1 = new Vector3(wipeout.ClippingBoundary.Vertexes[1].X, wipeout.ClippingBoundary.Vertexes[1].Y, 0);
        _FindDrawingExtensionHeader(wcspoint1);
        wcspoint1 = _PointTransform(wcspoint1, wipeout.Normal);
        _FindDrawingExtensionFromPoint(new Vector3(wcspoint1.X, wcspoint1.Y, 0), false);
        points[2] = wcspoint1.ToPointF();

        wcspoint1 = new Vector3(wipeout.ClippingBoundary.Vertexes[0].X, wipeout.ClippingBoundary.Vertexes[1].Y, 0);
        _FindDrawingExtensionHeader(wcspoint1);
        wcspoint1 = _PointTransform(wcspoint1, wipeout.Normal);
        _FindDrawingExtensionFromPoint(new Vector3(wcspoint1.X, wcspoint1.Y, 0), false);
        points[3] = wcspoint1.ToPointF();
      }
      else
      {
        // Any other vertex count uses the vertices as given, in boundary order, with the same
        // three steps per vertex.
        for (int i = 0; i < wipeout.ClippingBoundary.Vertexes.Count; i++)
        {
          Vector3 wcspoint = new Vector3(wipeout.ClippingBoundary.Vertexes[i].X, wipeout.ClippingBoundary.Vertexes[i].Y, 0);
          _FindDrawingExtensionHeader(wcspoint);
          wcspoint = _PointTransform(wcspoint, wipeout.Normal);
          _FindDrawingExtensionFromPoint(new Vector3(wcspoint.X, wcspoint.Y, 0), false);

          points[i] = wcspoint.ToPointF();
        }
      }

      // Filling with the control's BackColor paints over whatever was drawn beneath inside the
      // boundary. The outline drawn afterwards with myPen stays visible on top of that fill.
      figure.AddPolygon(points);
      SolidBrush solidbrush = new SolidBrush(BackColor);
      ctlGraphics.FillPath(solidbrush, figure);
      ctlGraphics.DrawPolygon(myPen, points);
    }

    #endregion
  }
}
