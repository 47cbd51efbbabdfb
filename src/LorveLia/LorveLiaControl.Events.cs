/*
 * Raises the control's progress and change events, times read, write, drawing and plot work, and
 * holds helpers that stretch or trim curves so two entities meet. It also holds designer-visible
 * properties backed by fields or by Global. Each On* method takes the caller's event data, caps
 * Progress at 100 where the data has one, and invokes subscribers. The Start and End pairs share
 * StartTime and EndTime, so an End call measures from the most recent Start of any kind.
 * Global.IsFromString silences read and grab-point events, StopDrawingEvent silences one drawing
 * cycle, and Global.StopBeforeDrawingChangedEvent silences both change events.
 */
using LorveLia.Entities;
using LorveLia.Tables;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows.Forms;

namespace LorveLia
{
    public partial class LorveLiaControl : UserControl
    {

        #region store PDF of the underlays
        /// <summary>
        /// Converts one page of each underlay's PDF into a PNG in the temp folder. Each file is
        /// named from the underlay's Handle, so different underlays write different files and a
        /// repeated call for the same underlay targets the same name.
        /// </summary>
        private void SaveUnderlayPDFpics()
        {
            if (m_DXFdoc.Underlays.Count > 0)
            {
                foreach (Underlay underlay in m_DXFdoc.Underlays)
                {
                    // GetTempPath returns a path ending in a directory separator, so plain
                    // concatenation gives the temp folder, then tmppdfpng, the handle text and
                    // .png.
                    string TmpImageFile = Path.GetTempPath() + "tmppdfpng" + underlay.Handle +  ".png";
                    int pdfPreviewPage = 1;
                    // The source is the underlay definition's FileName, and only the page set just
                    // above is converted for each underlay.
                    Pdf2Image.Convert(underlay.Definition.FileName, TmpImageFile, pdfPreviewPage);
                }
            }
        }
        #endregion


        #region Events
        public event EventHandler<ErrorEventArgs> Error;
        /// <summary>
        /// Global.InErrore is set only when at least one handler is subscribed. With no subscriber
        /// the error is dropped here and the flag keeps its previous value.
        /// </summary>
        internal void OnError(ErrorEventArgs e)
        {
            if (this.Error != null)
            {
                Global.InErrore = true;
                Error(this, e);
            }
        }

        public event EventHandler<GrabPointFoundEventArgs> GrabPointFound;
        /// <summary>
        /// A grab point reaches subscribers only when its snap type is not None and
        /// Global.IsFromString is false; all other calls return silently.
        /// </summary>
        internal void OnGrabPointFound(GrabPointFoundEventArgs e)
        {
            if ((e.GrabPointType != ObjectOsnapTypeFlags.None) && (!Global.IsFromString))
            {
                if (this.GrabPointFound != null)
                {
                    GrabPointFound(this, e);
                }
            }
        }

        public event EventHandler<StartReadEventArgs> StartRead;
        /// <summary>
        /// StartTime is set even when the event is suppressed, so OnEndRead can still compute
        /// m_ReadTime while Global.IsFromString is true.
        /// </summary>
        internal void OnStartRead(StartReadEventArgs e)
        {
            StartTime = DateTime.Now;

            if (!Global.IsFromString)
            {
                if (this.StartRead != null)
                {
                    StartRead(this, e);
                }
            }
        }

        public event EventHandler<ReadStatusEventArgs> ReadStatus;
        internal void OnRead(ReadStatusEventArgs e)
        {
            if (!Global.IsFromString)
            {
                // Progress is capped but not floored: 150 becomes 100, and a negative value
                // reaches subscribers unchanged. The cap is written into the caller's own args
                // object.
                if (e.Progress > 100) e.Progress = 100;
                ReadStatus?.Invoke(this, e);
            }
        }

        public event EventHandler<EndReadEventArgs> EndRead;
        internal void OnEndRead(EndReadEventArgs e)
        {
            // m_ReadTime is the span since the latest StartTime, which the write, drawing and plot
            // start methods also set. A read overlapping another timed operation is therefore
            // measured from whichever start came last.
            EndTime = DateTime.Now;
            m_ReadTime = EndTime - StartTime;
            if (!Global.IsFromString)
            {
                EndRead?.Invoke(this, e);
            }
        }

        public event EventHandler<StartWriteEventArgs> StartWrite;
        /// <summary>
        /// Write events have no Global.IsFromString check, so they fire whenever someone is
        /// subscribed.
        /// </summary>
        internal void OnStartWrite(StartWriteEventArgs e)
        {
            StartTime = DateTime.Now;
            StartWrite?.Invoke(this, e);
        }

        public event EventHandler<WriteStatusEventArgs> WriteStatus;
        internal void OnWrite(WriteStatusEventArgs e)
        {
            // Same cap as in OnRead: 120 is sent as 100, while 40 and -5 pass unchanged.
            if (e.Progress > 100) e.Progress = 100;
            WriteStatus?.Invoke(this, e);
        }

        public event EventHandler<EndWriteEventArgs> EndWrite;
        internal void OnEndWrite(EndWriteEventArgs e)
        {
            EndTime = DateTime.Now;
            m_WriteTime = EndTime - StartTime;
            EndWrite?.Invoke(this, e);
        }

        public event EventHandler<StartDrawingEventArgs> StartDrawing;
        /// <summary>
        /// While StopDrawingEvent is set, neither StartTime nor subscribers are touched, so a
        /// suppressed drawing pass leaves the timing of any other operation intact.
        /// </summary>
        internal void OnStartDrawing(StartDrawingEventArgs e)
        {
            if (StopDrawingEvent)
            {
                return;
            }
            StartTime = DateTime.Now;
            StartDrawing?.Invoke(this, e);
        }

        public event EventHandler<DrawingStatusEventArgs> DrawingStatus;
        /// <summary>
        /// The suppression test comes before the cap, so a suppressed call neither clamps nor
        /// forwards Progress.
        /// </summary>
        internal void OnDrawing(DrawingStatusEventArgs e)
        {
            if (StopDrawingEvent)
            {
                return;
            }
            if (e.Progress > 100) e.Progress = 100;
            DrawingStatus?.Invoke(this, e);
        }

        public event EventHandler<EndDrawingEventArgs> EndDrawing;
        internal void OnEndDrawing(EndDrawingEventArgs e)
        {
            // StopDrawingEvent lasts for one drawing cycle. The end call clears it and returns
            // without setting m_DrawTime or raising EndDrawing, so the next start, progress and
            // end calls are raised normally.
            if (StopDrawingEvent)
            {
                StopDrawingEvent = false;
                return;
            }

            EndTime = DateTime.Now;
            m_DrawTime = EndTime - StartTime;
            EndDrawing?.Invoke(this, e);
        }

        public event EventHandler<StartPlotEventArgs> StartPlot;
        internal void OnStartPlot(StartPlotEventArgs e)
        {
            // Same timing pattern as reads and writes; OnEndPlot turns this StartTime into
            // m_PlotTime.
            StartTime = DateTime.Now;

            if (StartPlot != null)
                StartPlot(this, e);
        }

        public event EventHandler<PlotStatusEventArgs> PlotStatus;
        internal void OnPlot(PlotStatusEventArgs e)
        {
            if (e.Progress > 100) e.Progress = 100;
            PlotStatus?.Invoke(this, e);
        }

        public event EventHandler<EndPlotEventArgs> EndPlot;
        internal void OnEndPlot(EndPlotEventArgs e)
        {
            EndTime = DateTime.Now;
            m_PlotTime = EndTime - StartTime;

            EndPlot?.Invoke(this, e);
        }

        public event EventHandler DrawingChanged;
        /// <summary>
        /// Clears a visible rubber band before notifying, so subscribers always see
        /// ShowRubberBandType as None. The cleanup runs even when
        /// Global.StopBeforeDrawingChangedEvent blocks the event, and that flag also silences
        /// BeforeDrawingChanged.
        /// </summary>
        internal void OnDrawingChanged()
        {
            if (ShowRubberBandType != ShowRubberBandTypeEnum.None)
            {
                // just a approach to remove rubber band lines from showing over the BackgroundImage's layer
                BackgroundImage = new Bitmap(myBitmap);
                // Resetting the type stops later calls from copying myBitmap again until a rubber
                // band is shown anew.
                ShowRubberBandType = ShowRubberBandTypeEnum.None;
            }
            if (!Global.StopBeforeDrawingChangedEvent && DrawingChanged != null)
                DrawingChanged(this, EventArgs.Empty);
        }

        public event EventHandler BeforeDrawingChanged;
        internal void OnBeforeDrawingChanged()
        {
            // Returns before any work when the flag is set, the same flag that blocks
            // DrawingChanged in OnDrawingChanged.
            if (Global.StopBeforeDrawingChangedEvent)
                return;
            if (BeforeDrawingChanged != null)
                BeforeDrawingChanged(this, EventArgs.Empty);
        }
        #endregion


        #region utility methods

        // one way to check for layers
        private bool IsLayerPresent(string layername)
        {
            // Each layer name is trimmed and upper-cased, but layername is compared as given, so
            // callers must pass it upper-case with no spaces around it. For example, "WALLS"
            // matches a layer named " walls ", but "walls" matches nothing. The loop visits every
            // layer, and an empty Layers collection gives false.
            bool found = false;
            foreach (Layer layer in m_DXFdoc.Layers)
            {
                if (layer.Name.Trim().ToUpper() == layername)
                    found = true;
            }
            return found;
        }

        /// <summary>
        /// Finds the crossing of the two whole ellipses nearest Position and marks it with a small
        /// CadetBlue circle. It then picks, on each ellipse, the endpoint nearer that crossing. The
        /// given ellipses are not assigned to here, and every path returns true.
        /// </summary>
        private bool JoinEllipses(Ellipse elli1, Ellipse elli2, Vector2 Position)
        {
            // Copies with a full sweep from 0 to 2π let the intersection search cover the complete
            // curves. A crossing outside either ellipse's present arc is therefore still found.
            Ellipse elliTmp = new Ellipse();
            elliTmp.Center = elli1.Center;
            elliTmp.MajorAxis = elli1.MajorAxis;
            elliTmp.MinorAxis = elli1.MinorAxis;
            elliTmp.Rotation = elli1.Rotation;
            elliTmp.StartAngle = 0;
            elliTmp.EndAngle = Math.PI * 2;

            Ellipse elliTmp2 = new Ellipse();
            elliTmp2.Center = elli2.Center;
            elliTmp2.MajorAxis = elli2.MajorAxis;
            elliTmp2.MinorAxis = elli2.MinorAxis;
            elliTmp2.Rotation = elli2.Rotation;
            elliTmp2.StartAngle = 0;
            elliTmp2.EndAngle = Math.PI * 2;

            List<Vector2> vec = _FindEllipseEllipseIntersections(elliTmp, elliTmp2);

            Vector2 Intersection = new Vector2();
            // 1e20 serves as an infinite starting distance. If the search returns no points,
            // Intersection keeps the value it was constructed with just above.
            double distanza = 1e20;
            foreach (Vector2 vertex in vec)
            {
                if (Vector2.Distance(Position, vertex) < distanza)
                {
                    distanza = Vector2.Distance(Position, vertex);
                    Intersection = vertex;
                }
            }

            DrawCircle(new Pen(Color.CadetBlue, 0), Intersection, 1, false, true);

            // isFirst becomes true only when elli1's EndPoint is strictly closer to the crossing
            // than its StartPoint; on a tie the start point is kept. The same nearer-end rule
            // picks p2 on elli2, without a flag.
            bool isFirst = false;
            Vector2 p1 = elli1.StartPoint.ToVector2();
            distanza = Vector2.Distance(p1, Intersection);
            if (Vector2.Distance(elli1.EndPoint.ToVector2(), Intersection) < distanza)
            {
                p1 = elli1.EndPoint.ToVector2();
                isFirst = true;
            }

            Vector2 p2 = elli2.StartPoint.ToVector2();
            distanza = Vector2.Distance(p2, Intersection);
            if (Vector2.Distance(elli2.EndPoint.ToVector2(), Intersection) < distanza)
            {
                p2 = elli2.EndPoint.ToVector2();
            }

            double angleA1 =  Vector2.Angle(elli1.Center.ToVector2(), p1);
            double angleA2 = Vector2.Angle(elli2.Center.ToVector2(), p2);

            if (!isFirst)
            {
                double angle1 = (elli1.StartAngle + elli1.Rotation*Global.DEG2RAD - angleA1) / 2;
            }

            return true;
        }


        /// <summary>
        /// Moves the nearer end of each arc onto whichever of the two arcs' intersections lies
        /// nearest Position. Each changed arc is replaced in m_DXFdoc by a new one built with
        /// AddArc, and the method returns true if at least one arc was replaced.
        /// </summary>
        private bool JoinArcs(Arc arc1, Arc arc2, Vector2 Position)
        {
            bool join = false;

            Vector2 Int1 = Vector2.NaN;
            Vector2 Int2 = Vector2.NaN;
            _FindArcArcIntersections(arc1, arc2, out Int1, out Int2, true);

            // The nearest-to-Position test makes int1 and int2 exclusive. With Int1 5 units away
            // and Int2 2 units away, the second test wins and clears int1. A NaN point fails every
            // < comparison, so if both are NaN neither flag is set and no arc changes.
            double distanza = 1e20;
            bool int1 = false;

            if (Vector2.Distance(Position, Int1) < distanza)
            {
                distanza = Vector2.Distance(Position, Int1);
                int1 = true;
            }
            bool int2 = false;
            if (Vector2.Distance(Position, Int2) < distanza)
            {
                distanza = Vector2.Distance(Position, Int2);
                int2 = true;
                int1 = false;
            }

            // For each arc the endpoint nearer the chosen intersection is moved onto it. If
            // StartPoint is nearer, the new arc runs from the intersection to the old EndPoint;
            // otherwise it runs from the old StartPoint to the intersection. For example, a start
            // 1 unit away and an end 8 units away moves the start, and a tie also moves the start
            // because the end test uses <.
            Vector2 a = arc1.StartPoint.ToVector2();
            Vector2 b = arc1.EndPoint.ToVector2();

            Vector2 Start = new Vector2();
            Vector2 End = new Vector2();
            distanza = 1e20;
            bool unite = false;

            // distanza is not reset between the int1 and int2 blocks, which has no effect because
            // at most one of the two flags is true.
            if (int1)
            {
                if (Vector2.Distance(a, Int1) < distanza)
                {
                    distanza = Vector2.Distance(a, Int1);
                    Start = Int1;
                    End = b;
                    unite = true;
                }
                if (Vector2.Distance(b, Int1) < distanza)
                {
                    distanza = Vector2.Distance(b, Int1);
                    Start = a;
                    End = Int1;
                    unite = true;
                }
            }

            if (int2)
            {
                if (Vector2.Distance(a, Int2) < distanza)
                {
                    distanza = Vector2.Distance(a, Int2);
                    Start = Int2;
                    End = b;
                    unite = true;
                }
                if (Vector2.Distance(b, Int2) < distanza)
                {
                    distanza = Vector2.Distance(b, Int2);
                    Start = a;
                    End = Int2;
                    unite = true;
                }
            }

            if (unite)
            {
                // The arc is removed before its replacement is added, and Center, Radius, Color,
                // Layer and Linetype are then read from the removed object. The new arc therefore
                // keeps the old arc's circle, color index, layer name and linetype name.
                m_DXFdoc.RemoveEntity(arc1);
                AddArc(arc1.Center, arc1.Radius, Start.ToVector3(),End.ToVector3(),arc1.Color.Index,arc1.Layer.Name,arc1.Linetype.Name);
                join = true;
            }
            
            // The second arc repeats the same selection. distanza, unite, Start and End are reset
            // first so nothing from arc1 carries over.
            a = arc2.StartPoint.ToVector2();
            b = arc2.EndPoint.ToVector2();

            distanza = 1e20;
            unite = false;
            Start = new Vector2();
            End = new Vector2();
            if (int1)
            {
                if (Vector2.Distance(a, Int1) < distanza)
                {
                    distanza = Vector2.Distance(a, Int1);
                    Start = Int1;
                    End = b;
                    unite = true;
                }
                if (Vector2.Distance(b, Int1) < distanza)
                {
                    distanza = Vector2.Distance(b, Int1);
                    Start = a;
                    End = Int1;
                    unite = true;
                }
            }

            if (int2)
            {
                if (Vector2.Distance(a, Int2) < distanza)
                {
                    distanza = Vector2.Distance(a, Int2);
                    Start = Int2;
                    End = b;
                    unite = true;
                }
                if (Vector2.Distance(b, Int2) < distanza)
                {
                    distanza = Vector2.Distance(b, Int2);
                    Start = a;
                    End = Int2;
                    unite = true;
                }
            }

            if (unite)
            {
                m_DXFdoc.RemoveEntity(arc2);
                AddArc(arc2.Center, arc2.Radius, Start.ToVector3(), End.ToVector3(), arc2.Color.Index, arc2.Layer.Name, arc2.Linetype.Name);
                join = true;
            }

            return join;
        }

        /// <summary>
        /// Moves one end of an open polyline onto the entity's endpoint that is nearest Position,
        /// as JoinLwPolylineEntity does. A closed polyline is left unchanged and returns false. The
        /// other entity's ends are taken only for the types listed, and only when that entity is open.
        /// </summary>
        private bool JoinPolylineEntity(Polyline pl, EntityObject entity, Vector2 Position)
        {
            Vector3 start = new Vector3();
            Vector3 end = new Vector3();

            Vector3 endLINE = new Vector3();
            Vector3 startLINE = new Vector3();

            bool connectionOK = false;

            double distanza = 1e20;

            Vector3 v3Point = Position.ToVector3();
            if (!pl.IsClosed)
            {
                start = pl.Vertexes[0].Position;
                end = pl.Vertexes[pl.Vertexes.Count - 1].Position;
                // A NaN point means no usable entity ends: entity types outside the switch, and
                // closed polylines or splines, keep it. The NaN test before the write then returns
                // false.
                startLINE = new Vector3(double.NaN, double.NaN, double.NaN);
                endLINE = startLINE;

                switch (entity.Type)
                {
                    case EntityType.Line:
                        Line line = (Line)entity;
                        startLINE = line.StartPoint;
                        endLINE = line.EndPoint;
                        break;
                    case EntityType.Arc:
                        Arc arc = (Arc)entity;
                        startLINE = arc.StartPoint;
                        endLINE = arc.EndPoint;
                        break;
                    case EntityType.Polyline:
                        Polyline plT = (Polyline)entity;
                        if (!plT.IsClosed)
                        {
                            startLINE = plT.Vertexes[0].Position;
                            endLINE = plT.Vertexes[plT.Vertexes.Count - 1].Position;
                        }
                        break;
                    case EntityType.LightWeightPolyline:
                        LwPolyline lw = (LwPolyline)entity;
                        if (!lw.IsClosed)
                        {
                            startLINE = lw.Vertexes[0].Position.ToVector3();
                            endLINE = lw.Vertexes[lw.Vertexes.Count - 1].Position.ToVector3();
                        }
                        break;
                    case EntityType.Spline:
                        Spline spline = (Spline)entity;
                        if (!spline.IsClosed)
                        {
                            // For a spline the first and last control points stand in as its ends.
                            startLINE = spline.ControlPoints[0].Position;
                            endLINE = spline.ControlPoints[spline.ControlPoints.Count - 1].Position;
                        }
                        break;
                }

                distanza = 1e20;
                Vector3 pto = new Vector3();

                // Picks the entity end nearest Position. For example, with Position (0,0) and a
                // line from (3,0) to (10,0), pto becomes (3,0). With NaN ends both tests fail and
                // pto keeps its default.
                if (Vector3.Distance(startLINE, v3Point) < distanza) { distanza = Vector3.Distance(startLINE, v3Point); pto = startLINE; }
                if (Vector3.Distance(endLINE, v3Point) < distanza) { distanza = Vector3.Distance(endLINE, v3Point); pto = endLINE; }

                // Picks which polyline end moves: vertex 0, unless the last vertex is strictly
                // closer to pto. With vertices from (0,5) to (9,5) and pto at (3,0), the start is
                // 5 away and the end about 7.8, so vertex 0 moves to (3,0).
                distanza = 1e20;
                int vtxNearestIndex = 0;
                if (Vector3.Distance(start, pto) < distanza)
                {
                    distanza = Vector3.Distance(start, pto);
                }
                if (Vector3.Distance(end, pto) < distanza)
                {
                    vtxNearestIndex = pl.Vertexes.Count - 1;
                }
                // The NaN test sits after the distance steps because NaN comparisons simply fall
                // through there. Only here does it stop the vertex write.
                if (double.IsNaN(startLINE.X)) return false;
                pl.Vertexes[vtxNearestIndex].Position = pto;
                connectionOK = true;
            }
            return connectionOK;
        }
        /// <summary>
        /// Counterpart of JoinPolylineEntity for LwPolyline, whose vertices are 2D. The ends are
        /// lifted to Vector3 for the distance tests, and the chosen point is written back through
        /// ToVector2.
        /// </summary>
        private bool JoinLwPolylineEntity(LwPolyline pl, EntityObject entity, Vector2 Position)
        {
            Vector3 start = new Vector3();
            Vector3 end = new Vector3();

            Vector3 endLINE = new Vector3();
            Vector3 startLINE = new Vector3();

            bool connectionOK = false;

            double distanza = 1e20;

            Vector3 v3Point = Position.ToVector3();
            if (!pl.IsClosed)
            {
                start = pl.Vertexes[0].Position.ToVector3();
                end = pl.Vertexes[pl.Vertexes.Count - 1].Position.ToVector3();
                startLINE = new Vector3(double.NaN, double.NaN, double.NaN);
                endLINE = startLINE;

                // Entity types not listed here, and closed entities, leave startLINE and endLINE
                // at NaN, and the polyline is left unchanged.
                switch (entity.Type)
                {
                    case EntityType.Line:
                        Line line = (Line)entity;
                        startLINE = line.StartPoint;
                        endLINE = line.EndPoint;
                        break;
                    case EntityType.Arc:
                        Arc arc = (Arc)entity;
                        startLINE = arc.StartPoint;
                        endLINE = arc.EndPoint;
                        break;
                    case EntityType.Polyline:
                        Polyline plT = (Polyline)entity;
                        if (!plT.IsClosed)
                        {
                            startLINE = plT.Vertexes[0].Position;
                            endLINE = plT.Vertexes[plT.Vertexes.Count - 1].Position;
                        }
                        break;
                    case EntityType.LightWeightPolyline:
                        LwPolyline lw = (LwPolyline)entity;
                        if (!lw.IsClosed)
                        {
                            startLINE = lw.Vertexes[0].Position.ToVector3();
                            endLINE = lw.Vertexes[lw.Vertexes.Count - 1].Position.ToVector3();
                        }
                        break;
                    case EntityType.Spline:
                        Spline spline = (Spline)entity;
                        if (!spline.IsClosed)
                        {
                            startLINE = spline.ControlPoints[0].Position;
                            endLINE = spline.ControlPoints[spline.ControlPoints.Count - 1].Position;
                        }
                        break;
                }
                distanza = 1e20;
                Vector3 pto = new Vector3();

                // determine nearest vertex
                if (Vector3.Distance(startLINE, v3Point) < distanza)
                {
                    distanza = Vector3.Distance(startLINE, v3Point);
                    pto = startLINE;
                }
                if (Vector3.Distance(endLINE, v3Point) < distanza)
                {
                    pto = endLINE;
                }

                // check if nearest vertex is closer to teh polyline's ends
                // find closest vertex index
                distanza = 1e20;
                int vtxNearestIndex = 0;
                // Both branches below set ptoMod to pto, so the written point is always the chosen
                // entity end and only the index depends on the comparison. With NaN ends both
                // branches fail, but the NaN return prevents writing the default ptoMod.
                Vector3 ptoMod = new Vector3();

                if (Vector3.Distance(start, pto) < distanza)
                {
                    distanza = Vector3.Distance(start, pto);
                    vtxNearestIndex= 0;
                    ptoMod = pto;
                }
                if (Vector3.Distance(end, pto) < distanza)
                {
                    vtxNearestIndex = pl.Vertexes.Count - 1;
                    ptoMod = pto;
                }
                // modify polyline to intersect the entity
                if (double.IsNaN(startLINE.X)) return false;

                pl.Vertexes[vtxNearestIndex].Position = ptoMod.ToVector2();
                connectionOK = true;
            }
            return connectionOK;
        }

        /// <summary>
        /// Spline counterpart of the join helpers. Whichever of the spline's first or last control
        /// points is nearer the chosen entity end is moved onto that end; a closed spline is left
        /// unchanged and returns false.
        /// </summary>
        private bool JoinSplineEntity(Spline spl, EntityObject entity, Vector2 Position)
        {
            Vector3 start = new Vector3();
            Vector3 end = new Vector3();

            Vector3 endLINE = new Vector3();
            Vector3 startLINE = new Vector3();

            bool connectionOK = false;

            double distanza = 1e20;

            Vector3 v3Point = Position.ToVector3();
            if (!spl.IsClosed)
            {
                // The spline's first and last control points serve as its ends, and they are also
                // the points that get moved.
                start = spl.ControlPoints[0].Position;
                end = spl.ControlPoints[spl.ControlPoints.Count - 1].Position;
                startLINE = new Vector3(double.NaN, double.NaN, double.NaN);
                endLINE = startLINE;

                switch (entity.Type)
                {
                    case EntityType.Line:
                        Line line = (Line)entity;
                        startLINE = line.StartPoint;
                        endLINE = line.EndPoint;
                        break;
                    case EntityType.Arc:
                        Arc arc = (Arc)entity;
                        startLINE = arc.StartPoint;
                        endLINE = arc.EndPoint;
                        break;
                    case EntityType.Polyline:
                        Polyline plT = (Polyline)entity;
                        if (!plT.IsClosed)
                        {
                            startLINE = plT.Vertexes[0].Position;
                            endLINE = plT.Vertexes[plT.Vertexes.Count - 1].Position;
                        }
                        break;
                    case EntityType.LightWeightPolyline:
                        LwPolyline lw = (LwPolyline)entity;
                        if (!lw.IsClosed)
                        {
                            startLINE = lw.Vertexes[0].Position.ToVector3();
                            endLINE = lw.Vertexes[lw.Vertexes.Count - 1].Position.ToVector3();
                        }
                        break;
                    case EntityType.Spline:
                        Spline spNew = (Spline)entity;
                        if (!spl.IsClosed)
                        {
                            startLINE = spNew.ControlPoints[0].Position;
                            endLINE = spNew.ControlPoints[spNew.ControlPoints.Count - 1].Position;
                        }
                        break;
                }
                distanza = 1e20;
                Vector3 pto = new Vector3();

                // determine nearest vertex
                if (Vector3.Distance(startLINE, v3Point) < distanza)
                {
                    distanza = Vector3.Distance(startLINE, v3Point);
                    pto = startLINE;
                }
                if (Vector3.Distance(endLINE, v3Point) < distanza)
                {
                    pto = endLINE;
                }

                // check if nearest vertex is closer to teh polyline's ends
                // find closest vertex index
                distanza = 1e20;
                int vtxNearestIndex = 0;
                Vector3 ptoMod = new Vector3();

                // Same index rule as the polyline versions: index 0, unless the last control point
                // is strictly closer. On a tie the first control point moves.
                if (Vector3.Distance(start, pto) < distanza)
                {
                    distanza = Vector3.Distance(start, pto);
                    vtxNearestIndex = 0;
                    ptoMod = pto;
                }
                if (Vector3.Distance(end, pto) < distanza)
                {
                    vtxNearestIndex = spl.ControlPoints.Count - 1;
                    ptoMod = pto;
                }
                // modify polyline to intersect the entity
                if (double.IsNaN(startLINE.X)) return false;

                spl.ControlPoints[vtxNearestIndex].Position = ptoMod;
                connectionOK = true;
            }
            return connectionOK;
        }

        /// <summary>
        /// Takes the sign of the 2D cross product of a→b and a→c; a positive value means c is
        /// counterclockwise of a→b, on its left when Y points up. For example, a=(0,0), b=(1,0) and
        /// c=(0,1) give 1·1−0·0=1, so true; c=(0,−1) gives −1, so false. Collinear points give 0,
        /// also false.
        /// </summary>
        private bool IsLeft(Vector2 a, Vector2 b, Vector2 c)
        {
            return ((b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X)) > 0;
        }
        #endregion

        #region Public properties

        #region Appearance properties


        /// <summary>
        /// A flag backed by a plain field; the setter does not call Invalidate, so a change appears
        /// on the next paint.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(false)]
        [Description("Returns/sets whether the control will display the drawing limits.")]
        public bool ShowLimits
        {
            get
            {
                return m_ShowLimits;
            }
            set
            {
                m_ShowLimits = value;
            }
        }

        [Category("Appearance")]
        [DefaultValue(false)]
        [Description("Returns/sets whether the control will display the drawing extents.")]
        public bool ShowExtents
        {
            get
            {
                return m_ShowExtents;
            }
            set
            {
                m_ShowExtents = value;
            }
        }

        /// <summary>
        /// Browsable(false) hides Base from the property grid, though code can still read and set
        /// it.
        /// </summary>
        [Category("Info")]
        [Description("Returns/sets the base point of the drawing.")]
        [DefaultValue(typeof(Vector2), "0.0, 0.0"), Browsable(false)]
        public Vector2 Base
        {
            get
            {
                return m_Base;
            }
            set
            {
                m_Base = value;
            }
        }

        /// <summary>
        /// The DefaultValue attributes on these colors only tell the designer which value counts as
        /// default. They do not assign the backing fields.
        /// </summary>
        [Category("Display")]
        [Description("Returns/sets the color used to X axis.")]
        [DefaultValue(typeof(Color), "0x48262B")]
        public Color AxisXColor
        {
            get
            {
                return this.m_AxisXColor;
            }
            set
            {
                this.m_AxisXColor = value;
            }
        }

        [Category("Display")]
        [Description("Returns/sets the color used to Y axis.")]
        [DefaultValue(typeof(Color), "0x226627")]
        public Color AxisYColor
        {
            get
            {
                return this.m_AxisYColor;
            }
            set
            {
                this.m_AxisYColor = value;
            }
        }

        [Category("Display")]
        [Description("Returns/sets the color used to Z axis.")]
        [DefaultValue(typeof(Color), "0x2023AF")]
        public Color AxisZColor
        {
            get
            {
                return this.m_AxisZColor;
            }
            set
            {
                this.m_AxisZColor = value;
            }
        }

        [Category("Display")]
        [Description("Returns/sets the color used to display the limits box.")]
        [DefaultValue(typeof(Color), "0xFF0000")]
        public Color AxesColor
        {
            get
            {
                return this.m_AxesColor;
            }
            set
            {
                this.m_AxesColor = value;
            }
        }

        /// <summary>
        /// Shares HighlightColor's description text but has its own backing field, so the two
        /// colors are set independently.
        /// </summary>
        [Category("Display")]
        [Description("Returns/sets the color used to display highlited entities.")]
        [DefaultValue(typeof(Color), "0xFF0000")]
        public Color UnconnectedPointsColor
        {
            get
            {
                return this.m_UnconnectedPointsColor;
            }
            set
            {
                this.m_UnconnectedPointsColor = value;
            }
        }

        [Category("Display")]
        [Description("Returns/sets the color used to display highlited entities.")]
        [DefaultValue(typeof(Color), "0xFF0000")]
        public Color HighlightColor
        {
            get
            {
                return this.m_HighlightColor;
            }
            set
            {
                this.m_HighlightColor = value;
            }
        }

        [Category("Display")]
        [Description("Returns/sets the color used to display the marks of highlighted entities.")]
        [DefaultValue(typeof(Color), "0xFFFF00")]
        public Color HighlightMarkerColor
        {
            get
            {
                return this.m_HighlightMarkerColor;
            }
            set
            {
                this.m_HighlightMarkerColor = value;
            }
        }

        [Category("Display")]
        [Description("Returns/sets the color used to display the secondary marks of highlighted entities.")]
        [DefaultValue(typeof(Color), "")]
        public Color HighlightMarkerColor2
        {
            get
            {
                return this.m_HighlightMarkerColor2;
            }
            set
            {
                this.m_HighlightMarkerColor2 = value;
            }
        }

        [Category("Display")]
        [Description("Returns/sets the color used to display the the highlighted grab points.")]
        [DefaultValue(typeof(Color), "")]
        public Color HighlightGrabPointsOnHoverColor
        {
            get
            {
                return this.m_HighlightGrabPointsOnHoverColor;
            }
            set
            {
                this.m_HighlightGrabPointsOnHoverColor = value;
            }
        }

        [Category("Display")]
        [Description("Returns/sets the color used to display the grid's lines in the control.")]
        [DefaultValue(typeof(Color), "0x262D37")]
        public Color GridColor
        {
            get
            {
                return this.m_GridColor;
            }
            set
            {
                this.m_GridColor = value;
            }
        }

        [Category("Appearance")]
        [Description("Returns/sets whether the control will display with antialias rendering.")]
        [DefaultValue(false)]
        public bool AntiAlias
        {
            get
            {
                return this.m_AntiAlias;
            }
            set
            {
                this.m_AntiAlias = value;
            }
        }

        /// <summary>
        /// Negative widths are raised to 0. The value lives in Global rather than in a field of
        /// this control.
        /// </summary>
        [Category("Behavior")]
        [Description("Returns/sets the width in pixel of the pen used to draw rubber band lines.")]
        [DefaultValue(0), Browsable(false)]
        public int RubberBandPenWidth
        {
            get
            {
                return Global.m_RubberBandPenWidth;
            }
            set
            {
                if (value < 0) value = 0;
                Global.m_RubberBandPenWidth = value;
            }
        }


        /// <summary>
        /// Same rule as RubberBandPenWidth: values below 0 become 0 and are stored in Global.
        /// </summary>
        [Category("Behavior")]
        [Description("Returns/sets the width in pixel of the pen used to draw grab points on hover.")]
        [DefaultValue(0), Browsable(false)]
        public int GrabPointsPenWidth
        {
            get
            {
                return Global.m_GrabPointsPenWidth;
            }
            set
            {
                if (value < 0) value = 0;
                Global.m_GrabPointsPenWidth = value;
            }
        }

        /// <summary>
        /// Clamped to the range 2 to 25: 30 is stored as 25 and 1 as 2. The default of 3 lies
        /// inside that range.
        /// </summary>
        [Category("Behavior")]
        [Description("Returns/sets the pickbox size in pixel of the selection cursor.")]
        [DefaultValue(3), Browsable(true)]
        public int CursorSelectionSize
        {
            get
            {
                return this.m_CursorSelectionSize;
            }
            set
            {
                if (value > 25) value = 25;
                if (value < 2) value = 2;

                this.m_CursorSelectionSize = value;
            }
        }


        /// <summary>
        /// Stored in Global as given, with no check on the string.
        /// </summary>
        [Category("Data")]
        [Description("Returns/sets the additional true type fonts directory.")]
        [DefaultValue("fonts")]
        public string TrueTypeFontDir
        {
            get
            {
                return Global.m_TrueTypeFontDir;
            }
            set
            {
                Global.m_TrueTypeFontDir = value;
            }
        }

        #endregion

        #region Display properties
        /// <summary>
        /// Unlike most setters here, this one also sets OnMemVista to true and calls Invalidate, so
        /// a new rendering mode causes a repaint.
        /// </summary>
        [Category("Appearance")]
        [Description("Returns/sets the rendering modes.")]
        [DefaultValue(RenderingType.WireFrame)]
        public RenderingType Rendering
        {
            get
            {
                return this.m_Rendering;
            }
            set
            {
                this.m_Rendering = value;
                OnMemVista = true;
                this.Invalidate();
            }
        }

        #endregion

        #region Plot properties
        /// <summary>
        /// The plot settings only store their values; none of these setters redraws or validates.
        /// </summary>
        [Category("Plot")]
        [Description("Returns/sets the rendering modes on color/bw printers.")]
        [DefaultValue(PlotRenderingType.Monochrome)]
        public PlotRenderingType PlotRendering
        {
            get
            {
                return this.m_PlotRendering;
            }
            set
            {
                this.m_PlotRendering = value;
            }
        }

        /// <summary>
        /// Gets or sets the mode of the current plot.
        /// </summary>
        [Category("Plot")]
        [Description("Returns/sets the current plotting mode.")]
        [DefaultValue(PlotModeType.Extents)]
        public PlotModeType PlotMode
        {
            get
            {
                return this.m_PlotMode;
            }
            set
            {
                this.m_PlotMode = value;
            }
        }

        [Category("Plot")]
        [Description("Returns/sets the current plotting units.")]
        [DefaultValue(PlotUnitsType.Millimeters)]
        public PlotUnitsType PlotUnits
        {
            get
            {
                return this.m_PlotUnits;
            }
            set
            {
                this.m_PlotUnits = value;
            }
        }

        /// <summary>
        /// Gets and sets the orientation of the plotted drawing.
        /// </summary>
        [Category("Plot")]
        [Description("Returns/sets the orientation of the plotted drawing.")]
        [DefaultValue(PlotOrientationType.Landscape)]
        public PlotOrientationType PlotOrientation
        {
            get
            {
                return this.m_PlotOrientation;
            }
            set
            {
                this.m_PlotOrientation = value;
            }
        }

        #endregion

        #region Behavior properties
        /// <summary>
        /// Field-backed, with no side effect when set.
        /// </summary>
        [Category("Behavior")]
        [Description("Returns/sets the scroll behavior of the mouse wheel for the control.")]
        [DefaultValue(MouseWheelBehaviorType.Zoom)]
        public MouseWheelBehaviorType MouseWheelBehavior
        {
            get
            {
                return this.m_MouseWheelBehavior;
            }
            set
            {
                this.m_MouseWheelBehavior = value;
            }

        }

        #endregion

        #endregion

    }
}
