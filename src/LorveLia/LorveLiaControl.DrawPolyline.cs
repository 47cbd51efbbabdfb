/*
 * Draws a POLYLINE entity on ctlGraphics in one of three ways chosen from its flags. A plain
 * polygon mesh becomes quads, and a spline-fitted mesh becomes a wireframe grid of fitted rows and
 * columns. Anything else becomes a chain of segments with widths, bulges and thickness. Each
 * vertex goes through the same steps: the raw point goes to _FindDrawingExtensionHeader, is
 * transformed by _PointTransform with the entity normal, and the result goes to
 * _FindDrawingExtensionFromPoint. Output uses the shared myPen, either directly, through
 * DrawRenderedPolygon, or as figures gathered in one GraphicsPath and stroked at the end.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using LorveLia.Blocks;
using LorveLia.Entities;
using LorveLia.Objects;
using LorveLia.Tables;


#pragma warning disable CS8622
#pragma warning disable CS8603
#pragma warning disable CS8073
#pragma warning disable VSDiag2038
#pragma warning disable VSDiag3025


namespace LorveLia
{
    /// <summary>
    /// Displays and prints drawings based on DXF 2000 files.
    /// </summary>
    public partial class LorveLiaControl : UserControl
    {
        /// <summary>
        /// Draws a POLYLINE entity.
        /// </summary>
        /// <param name="polyline">POLYLINE entity to draw.</param>
        private void DrawPolyline(Polyline polyline)
        {
            int count = polyline.Vertexes.Count;
            bool firstPoint = false;
            // Default segment widths; nonzero per-vertex widths replace them in the segment loop,
            // and the replacement carries over to later segments because they are never reset.
            double w1 = polyline.StartWidth;
            double w2 = polyline.EndWidth;
            // meshDrawn keeps the segment branch from running once a mesh branch has handled the
            // entity; polygonDone suppresses the final path stroke when a rendered face was
            // already drawn.
            bool meshDrawn = false;
            bool polygonDone = false;

            // One path collects figures from both the spline-mesh branch and the segment branch
            // and is stroked once at the end of that branch.
            GraphicsPath path = new GraphicsPath();
            path.StartFigure();
            
            // Plain polygon mesh: vertices are stored row by row, M rows of N vertices, so vertex
            // (m, n) sits at index m * N + n.
            if (polyline.Flags.HasFlag(PolylineTypeFlags.PolygonMesh) && !polyline.Flags.HasFlag(PolylineTypeFlags.SplineFit))
            {
                meshDrawn = true;

                // Each pair of adjacent rows and columns gives one quad; M = 3 and N = 4 yield 2 *
                // 3 = 6 quads.
                for (int mIndex = 0; mIndex < polyline.MVertexCount - 1; mIndex++)
                {
                    for (int nIndex = 0; nIndex < polyline.NVertexCount - 1; nIndex++)
                    {
                        PointF[] ptsMeshM = new PointF[4];
                        Vector3[] plMeshM = new Vector3[4];
                        for (int ixd = 0; ixd < 4; ixd++)
                        {
                            int POS = 0;
                            // Corners are taken in ring order (m,n), (m,n+1), (m+1,n+1), (m+1,n),
                            // with the default arm supplying corner 2; with N = 4, m = 1 and n = 2
                            // the corners are indices 6, 7, 11, 10.
                            switch (ixd)
                            {
                                case 0:
                                    POS = (mIndex * polyline.NVertexCount) + nIndex;
                                     break;
                                case 1:
                                    POS = (mIndex * polyline.NVertexCount) + nIndex + 1;
                                    break;
                                case 3:
                                    POS = ((mIndex + 1) * polyline.NVertexCount) + nIndex;
                                    break;
                                default:
                                    POS = ((mIndex + 1) * polyline.NVertexCount) + nIndex + 1;
                                    break;
                            }
                         
                            Vector3 vertex = new Vector3(polyline.Vertexes[POS].Position.X, polyline.Vertexes[POS].Position.Y, polyline.Vertexes[POS].Position.Z);
                            // The untransformed vertex goes to _FindDrawingExtensionHeader and the
                            // transformed one to _FindDrawingExtensionFromPoint; every branch
                            // below repeats this order.
                            _FindDrawingExtensionHeader(vertex);
                            vertex = _PointTransform(vertex, polyline.Normal);
                            ptsMeshM[ixd] = vertex.ToPointF();
                            plMeshM[ixd] = vertex;
                            _FindDrawingExtensionFromPoint(vertex);
                        }
                      
                        // Each quad is drawn as a rendered face, and polygonDone is set.
                        DrawRenderedPolygon(plMeshM[0], plMeshM[1], plMeshM[2], plMeshM[3]);
                        polygonDone = true;
                     }
                }

                // close polygon surface in N
                if (polyline.Flags.HasFlag(PolylineTypeFlags.ClosedPolygonMeshInN))
                {
                    // One face per row pair joins the last column back to the first; with N = 4
                    // and m = 0 the corners are indices 0, 3, 7, 4.
                    for (int mIndex = 0; mIndex < polyline.MVertexCount - 1; mIndex++)
                    {
                        PointF[] ptsMeshN = new PointF[4];
                        Vector3[] plMeshN = new Vector3[4];
                        for (int ixd = 0; ixd < 4; ixd++)
                        {
                            int POS = 0;
                            switch (ixd)
                            {
                                case 0:
                                    POS = mIndex * polyline.NVertexCount;
                                    break;
                                case 1:
                                    POS = (mIndex * polyline.NVertexCount) + polyline.NVertexCount - 1;
                                    break;
                                case 2:
                                    POS = ((mIndex + 1) * polyline.NVertexCount) + polyline.NVertexCount - 1;
                                    break;
                                case 3:
                                    POS = (mIndex + 1) * polyline.NVertexCount;
                                    break;
                            }
                           
                            Vector3 Pl = new Vector3(polyline.Vertexes[POS].Position.X, polyline.Vertexes[POS].Position.Y, polyline.Vertexes[POS].Position.Z);
                            _FindDrawingExtensionHeader(Pl);
                            Pl = _PointTransform(Pl, polyline.Normal);
                            ptsMeshN[ixd] = Pl.ToPointF();
                            plMeshN[ixd] = Pl;
                            _FindDrawingExtensionFromPoint(Pl);
                        }

                        // The wrap-around faces are drawn only in these three rendering modes; in
                        // any other mode the closing strip in N produces no output.
                        switch (m_Rendering)
                        {
                            case RenderingType.RenderWithoutHiddenSurfaces:
                            case RenderingType.Shaded:
                            case RenderingType.ShadedAndEdges:
                                Vector3 Pl1 = plMeshN[0];
                                Vector3 Pl2 = plMeshN[1];
                                Vector3 Pl4 = plMeshN[2];
                                Vector3 Pl3;

                                if (plMeshN.Length == 4)
                                    Pl3 = plMeshN[3];
                                else
                                    Pl3 = plMeshN[2];
                                DrawRenderedPolygon(Pl1, Pl2, Pl4, Pl3);
                                break;
                        }
                    }
                }

                // close polygon surface in M
                if (polyline.Flags.HasFlag(PolylineTypeFlags.ClosedPolylineOrClosedPolygonMeshInM))
                {
                    // Each column pair joins the last row back to the first; with M = 3, N = 4 and
                    // n = 1 the corners are indices 1, 9, 10, 2.
                    for (int nIndex = 0; nIndex < polyline.NVertexCount - 1; nIndex++)
                    {
                        PointF[] ptsMeshM = new PointF[4];
                        for (int ixd = 0; ixd < 4; ixd++)
                        {
                            int POS = 0;
                            switch (ixd)
                            {
                                case 0:
                                    POS = nIndex;
                                    break;
                                case 1:
                                    POS = (polyline.NVertexCount * (polyline.MVertexCount - 1)) + nIndex;
                                    break;
                                case 2:
                                    POS = (polyline.NVertexCount * (polyline.MVertexCount - 1)) + nIndex + 1;
                                    break;
                                default:
                                    POS = nIndex + 1;
                                    break;
                            }
                            
                            Vector3 vertex = new Vector3(polyline.Vertexes[POS].Position.X, polyline.Vertexes[POS].Position.Y, polyline.Vertexes[POS].Position.Z);
                            _FindDrawingExtensionHeader(vertex);
                            vertex = _PointTransform(new Vector3(polyline.Vertexes[POS].Position.X, polyline.Vertexes[POS].Position.Y, polyline.Vertexes[POS].Position.Z), polyline.Normal);
                            ptsMeshM[ixd] = vertex.ToPointF();
                            _FindDrawingExtensionFromPoint(vertex);
                        }
                        // Unlike the other mesh faces, these closing faces are stroked as outlines
                        // with myPen rather than rendered.
                        ctlGraphics.DrawPolygon(myPen, ptsMeshM);
                    }
                }
            }

            // Spline-fitted mesh: only vertices flagged as produced by spline fitting are used,
            // filled row by row into an M-density by N-density grid of screen points.
            if (polyline.Flags.HasFlag(PolylineTypeFlags.PolygonMesh) && polyline.Flags.HasFlag(PolylineTypeFlags.SplineFit))
            {
                meshDrawn = true;
                int x_pos = 0;
                int y_pos = 0;
                // The densities are cast to int for the array sizes, so the grid holds exactly one
                // point per M-density by N-density cell.
                PointF[,] fitpts = new PointF[(int)polyline.SmoothSurfaceMDensity, (int)polyline.SmoothSurfaceNDensity];
                PointF[] tmp = new PointF[(int)polyline.SmoothSurfaceNDensity];

                for (int i = 0; i < polyline.Vertexes.Count; i++)
                {
                    if (polyline.Vertexes[i].Flags.HasFlag(VertexTypeFlags.SplineVertexFromSplineFitting))
                    {
                        Vector3 vertex = new Vector3(polyline.Vertexes[i].Position.X, polyline.Vertexes[i].Position.Y, polyline.Vertexes[i].Position.Z);
                        _FindDrawingExtensionHeader(vertex);
                        vertex = _PointTransform(vertex, polyline.Normal);
                        _FindDrawingExtensionFromPoint(vertex);
                        tmp[y_pos] = vertex.ToPointF();
                        fitpts[x_pos, y_pos] = vertex.ToPointF();
                        y_pos++;
                        // A full row of N-density points is emitted at once: as a closed polygon
                        // when the mesh is closed in N, otherwise as an open figure in the path.
                        // With N density 8, the ninth fitted vertex starts row 1 at column 0.
                        if (y_pos == polyline.SmoothSurfaceNDensity)
                        {
                            y_pos = 0;
                            x_pos++;
                            if (polyline.Flags.HasFlag(PolylineTypeFlags.ClosedPolygonMeshInN))
                                ctlGraphics.DrawPolygon(myPen, tmp);
                            else
                            {
                                path.StartFigure();
                                path.AddLines(tmp);
                            }
                        }
                    }
                }

                // Columns are then read back from the grid and emitted the same way, closed when
                // the mesh is closed in M; rows and columns together form the wireframe.
                for (int n = 0; n < polyline.SmoothSurfaceNDensity; n++)
                {
                    PointF[] tmp2 = new PointF[(int)polyline.SmoothSurfaceMDensity];
                    for (int m = 0; m < polyline.SmoothSurfaceMDensity; m++)
                    {
                        tmp2[m] = fitpts[m, n];
                    }
                    if (polyline.Flags.HasFlag(PolylineTypeFlags.ClosedPolylineOrClosedPolygonMeshInM))
                        ctlGraphics.DrawPolygon(myPen, tmp2);
                    else
                    {
                        path.StartFigure();
                        path.AddLines(tmp2);
                    }
                }
                // Open rows and columns were only collected in the path, so this stroke draws
                // them; closed ones were already drawn directly.
                ctlGraphics.DrawPath(myPen, path);
            }

            if (!meshDrawn)
            {
                double w_rid1 = 0.0;
                double w_rid2 = 0.0;

                // Segment count is the vertex count for a closed polyline and one less for an open
                // one; four vertices give 3 segments when open and 4 when closed.
                int count1 = polyline.Vertexes.Count;
                if (!polyline.IsClosed) count1 -= 1;
                for (int Ind = 0; Ind < count1; Ind++)
                {
                    int vIndStart = Ind;
                    int vIndEnd = Ind + 1;
                    // The last segment of a closed polyline wraps from the last vertex back to
                    // vertex 0.
                    if (Ind == polyline.Vertexes.Count - 1) 
                        vIndEnd = 0;

                    // Flags are compared for exact equality, so a vertex is skipped only when its
                    // flags equal one of these single values; a vertex carrying a combination of
                    // flags passes.
                    if (polyline.Vertexes[vIndStart].Flags != VertexTypeFlags.CurveFitTangent &&
                        polyline.Vertexes[vIndStart].Flags != VertexTypeFlags.NotUsed &&
                        polyline.Vertexes[vIndStart].Flags != VertexTypeFlags.SplineFrameControlPoint &&
                        polyline.Vertexes[vIndStart].Flags != VertexTypeFlags.Polygon3dMesh &&
                        polyline.Vertexes[vIndStart].Flags != VertexTypeFlags.PolyfaceMeshVertex)
                    {
                        if (firstPoint == false)
                            firstPoint = true;

                        Vector3 startPoint;
                        Vector3 endPoint;
                        // With a nonzero elevation, both ends are placed at Z = Elevation instead
                        // of their own Z before the normal transform.
                        if (polyline.Elevation != 0.0)
                        {
                            startPoint = new Vector3(polyline.Vertexes[vIndStart].Position.X, polyline.Vertexes[vIndStart].Position.Y, polyline.Elevation);
                            _FindDrawingExtensionHeader(startPoint);
                            startPoint = _PointTransform(startPoint, polyline.Normal);
                            endPoint = new Vector3(polyline.Vertexes[vIndEnd].Position.X, polyline.Vertexes[vIndEnd].Position.Y, polyline.Elevation);
                            _FindDrawingExtensionHeader(endPoint);
                            endPoint = _PointTransform(endPoint, polyline.Normal);
                        }
                        else
                        {
                            startPoint = new Vector3(polyline.Vertexes[vIndStart].Position.X, polyline.Vertexes[vIndStart].Position.Y, polyline.Vertexes[vIndStart].Position.Z);
                            _FindDrawingExtensionHeader(startPoint);
                            startPoint = _PointTransform(startPoint, polyline.Normal);
                            endPoint = new Vector3(polyline.Vertexes[vIndEnd].Position.X, polyline.Vertexes[vIndEnd].Position.Y, polyline.Vertexes[vIndEnd].Position.Z);
                            _FindDrawingExtensionHeader(endPoint);
                            endPoint = _PointTransform(endPoint, polyline.Normal);
                        }

                        _FindDrawingExtensionFromPoint(startPoint);
                        _FindDrawingExtensionFromPoint(endPoint);

                        // w1 and w2 feed the tapered-segment outline, and a zero vertex width
                        // keeps the previous value.
                        if (polyline.Vertexes[vIndStart].StartWidth != 0.0)
                            w1 = polyline.Vertexes[vIndStart].StartWidth;
                        if (polyline.Vertexes[vIndStart].EndWidth != 0.0)
                            w2 = polyline.Vertexes[vIndStart].EndWidth;

                        // The pen width uses the vertex's own widths scaled by BlockScale.X, so a
                        // zero vertex width gives a zero pen; StartWidth 0.5 with BlockScale.X 2
                        // gives a pen width of 1.
                        w_rid1 = polyline.Vertexes[vIndStart].StartWidth * BlockScale.X;
                        w_rid2 = polyline.Vertexes[vIndStart].EndWidth * BlockScale.X;

                        myPen.Width = (float)w_rid1;

                        // A segment whose transformed ends coincide adds nothing to the path.
                        if (startPoint != endPoint)
                        {
                            // A bulge within 0.01 of zero, as tested by MathHelper.IsZero, is
                            // treated as a straight segment.
                            if (MathHelper.IsZero(polyline.Vertexes[vIndStart].Bulge, 0.01))
                            {
                                // Equal scaled widths give a plain line drawn at the pen width;
                                // unequal ones use the outline from PuntiPolyStartEnd, built from
                                // the unscaled w1 and w2.
                                if (w_rid1 == w_rid2)
                                {
                                    path.AddLine(startPoint.ToPointF(), endPoint.ToPointF());
                                    // With nonzero thickness and a view not along Z, a side face
                                    // is rendered between the segment and its copy at Elevation +
                                    // Thickness, and polygonDone then suppresses the path stroke.
                                    if (polyline.Thickness != 0 && ViewDirection != Vector3.UnitZ)
                                    {
                                        Vector3 startPointThick = new Vector3(polyline.Vertexes[vIndStart].Position.X, polyline.Vertexes[vIndStart].Position.Y, polyline.Elevation + polyline.Thickness);
                                        _FindDrawingExtensionHeader(startPointThick);
                                        startPointThick = _PointTransform(startPointThick, polyline.Normal);
                                        Vector3 endPointThick = new Vector3(polyline.Vertexes[vIndEnd].Position.X, polyline.Vertexes[vIndEnd].Position.Y, polyline.Elevation + polyline.Thickness);
                                        _FindDrawingExtensionHeader(endPointThick);
                                        endPointThick = _PointTransform(endPointThick, polyline.Normal);
                                        _FindDrawingExtensionFromPoint(startPointThick);
                                        _FindDrawingExtensionFromPoint(endPointThick);
                                        DrawRenderedPolygon(startPoint, endPoint, endPointThick, startPointThick);
                                        polygonDone = true;
                                    }
                                }
                                else
                                {
                                     // AddPath with connect set to true joins the returned outline
                                     // to the current figure instead of starting a new one.
                                     path.AddPath(PuntiPolyStartEnd(startPoint.ToPointF(), endPoint.ToPointF(), w1, w2), true);
                                }
                            }
                            else
                            {
                                Vector3 p1 = new Vector3(polyline.Vertexes[vIndStart].Position.X, polyline.Vertexes[vIndStart].Position.Y, polyline.Vertexes[vIndStart].Position.Z);
                                Vector3 p2 = new Vector3(polyline.Vertexes[vIndEnd].Position.X, polyline.Vertexes[vIndEnd].Position.Y, polyline.Vertexes[vIndEnd].Position.Z);
                                // Arc segments pass the raw vertex positions, not the transformed
                                // ones, together with the normal, thickness, the shared path and
                                // the scaled widths.
                                AddBulge(polyline.Vertexes[vIndStart].Position, polyline.Vertexes[vIndEnd].Position, polyline.Vertexes[vIndStart].Bulge, 
                                    polyline.Normal, polyline.Thickness, path, w_rid1, w_rid2);
                            }
                        }
                    }
                }
                
                // The accumulated path is stroked only when no rendered side face was drawn for
                // this polyline.
                if (!polygonDone)
                {
                    try
                    {

                         // tmp refers to the same Pen object as myPen, so the width change below
                         // stays on myPen after this method returns.
                         Pen tmp = myPen;
                        // When printing with a positive plot pen width, the width is multiplied by
                        // it, or set to it if zero: width 0.5 with plot width 2 gives 1, and width
                        // 0 gives 2.
                        if (OnPrinting == true && m_PlotPenWidth > 0)
                        {
                            if (tmp.Width > 0)
                                tmp.Width *= m_PlotPenWidth;
                            else tmp.Width = m_PlotPenWidth;
                        }


                      
                        // For closed polylines, closing the last figure joins its end back to its
                        // start.
                        if (polyline.IsClosed)
                         path.CloseFigure();
                        
                    
                            // Any exception from closing or stroking the path is discarded by the
                            // empty catch, so this polyline is left undrawn and control returns
                            // normally.
                            ctlGraphics.DrawPath(tmp, path);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Draws a BODY entity.
        /// </summary>
        /// <param name="body">BODY entity to draw.</param>
        private void DrawBody(Body body) { }

        /// <summary>
        /// Draws a SURFACE entity.
        /// </summary>
        /// <param name="surface">SURFACE entity to draw.</param>
        private void DrawSurface(Surface surface) { }

    }
}
