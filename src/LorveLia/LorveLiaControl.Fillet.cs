using LorveLia.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
namespace LorveLia
{
    public partial class LorveLiaControl : UserControl
    {
        /*
         * 相交线倒角
         * 线与相切圆弧倒角
         * 相切圆弧倒角
         */
        public bool Fillet(EntityObject Entity1, EntityObject Entity2, double Radius)
        {
            // A null first entity returns before any event is raised and leaves the flag
            // untouched.
            if (Entity1 == null)
            {
                return false;
            }
            if (!Global.StopBeforeDrawingChangedEvent)
            {
                this.OnBeforeDrawingChanged();
            }
            // The flag is set before any work so that the nested Fillet calls made for each
            // polyline corner do not raise OnBeforeDrawingChanged again. Within that recursion
            // only the outermost call raises it.
            Global.StopBeforeDrawingChangedEvent = true;
            //判断是否是polyline之类的
            if ((Entity1.Type == EntityType.LightWeightPolyline||Entity1.Type == EntityType.Polyline)&&Entity2==null)
            {
                AciColor polycolor = Entity1.Color;
                string polylayer = Entity1.Layer.Name;
                //添加线条前的索引
                int modelcountbefore = m_DXFdoc.Entities.Count - 1;
                List<EntityObject> entities = new List<EntityObject>();
                bool polyisclosed = false;
                if (Entity1.Type == EntityType.LightWeightPolyline)
                {
                    entities = ((LwPolyline)Entity1).Explode();
                    polyisclosed = ((LwPolyline)Entity1).IsClosed;
                }
                else
                {
                    entities = ((Polyline)Entity1).Explode();
                    polyisclosed = ((Polyline)Entity1).IsClosed;
                }
                int linecount = 0;
                int arccount = 0;
                // 1e20 is a start value that any real segment length undercuts.
                double linelength = 1e20;
                foreach (EntityObject otherentity in entities)
                {
                    EntityType type = otherentity.Type;
                    if (type != EntityType.Line)
                    {
                        
                        if(type == EntityType.Arc)
                        {
                            arccount++;
                        }
                    }
                    else
                    {
                        Line line = (Line)otherentity;
                        if(line.Lenght < linelength)
                        {
                            linelength = line.Lenght;
                        }
                        
                        linecount++;
                    }
                }
                // Any segment shorter than Radius rejects the whole polyline before anything is
                // added. With no line segments, linelength stays at 1e20 and this test passes.
                if (linelength < Radius)
                {
                    Global.StopBeforeDrawingChangedEvent = false;
                    return false;
                }
                // A polyline containing any arc segment is not filleted.
                if (arccount != 0)
                {
                    Global.StopBeforeDrawingChangedEvent = false;
                    return false;
                }
                
                // The segments must be in the document before filleting, because the nested calls
                // trim or extend them and the index range below relies on them being appended.
                m_DXFdoc.AddEntities(entities);
                // Each consecutive pair of segments shares a corner. A closed polyline also gets
                // the corner between its last and first segment.
                for (int i = 0; i < entities.Count - 1; i++)
                {
                    Global.StopBeforeDrawingChangedEvent = true;
                    Fillet(entities[i], entities[i + 1], Radius);
                }
                if (polyisclosed)
                {
                    Global.StopBeforeDrawingChangedEvent = true;
                    Fillet(entities[entities.Count - 1], entities[0], Radius);
                }
                //获取生成完成线条后的索引
                int modelcountafter = m_DXFdoc.Entities.Count - 1;
                List<LorveLia.Entities.EntityObject> used = new List<LorveLia.Entities.EntityObject>();
                for (int i = modelcountbefore + 1; i <= modelcountafter; i++)
                {
                    used.Add(this.DXF.Entities[i]);
                }
                LwPolyline Poly = new LwPolyline(used, true, 36);
                m_DXFdoc.AddEntity(Poly);
                // The collected pieces and the original polyline are removed, so only the rebuilt
                // polyline remains.
                m_DXFdoc.RemoveEntities(used);
                m_DXFdoc.RemoveEntity(Entity1);
                m_DXFdoc.Modified = true;
                Global.StopBeforeDrawingChangedEvent = false;
                return true;
            }

            //线与圆弧之间倒角
            if (Entity1.Type == EntityType.Line && Entity2.Type ==EntityType.Arc||
                Entity1.Type == EntityType.Arc && Entity2.Type ==EntityType.Line)
            {
                Line x;
                Arc x_s;
                // The pair is normalised so x is always the line and x_s the arc, whatever order
                // they were passed in.
                if (Entity1.Type == EntityType.Line && Entity2.Type ==EntityType.Arc)
                {
                    x = (Line)Entity1;
                    x_s = (Arc)Entity2;
                }
                else
                {
                    x = (Line)Entity2;
                    x_s = (Arc)Entity1;
                }

                // Colour and layer come from Entity1, which may be the arc.
                AciColor XColor = Entity1.Color;
                string XLayer = Entity1.Layer.Name;


                double angle1 = Vector2.Angle(x.StartPoint.ToVector2(), x.EndPoint.ToVector2());
                double Xoffsetx = 0;
                double XoffSety = 0;
                Line line1 = new Line(x_s.StartPoint, x_s.EndPoint);


                // The arc's chord is intersected with the line to get a reference point e. Of the
                // two line-arc intersections, the one nearer e is taken as the corner v.
                Vector2 e = MathHelper._FindLineLineIntersection(x, line1);

                Vector2 t_p;
                Vector2 t1_p;
                MathHelper._FindLineArcIntersections(x_s, x, out t_p, out t1_p, true, true);

                Vector2 v;
                if (Vector2.Distance(t_p, e) < Vector2.Distance(t1_p, e))
                {
                    v = t_p;
                }
                else
                {
                    v = t1_p;
                }
                Vector2 ver = v;

                Vector2 tem = x_s.StartPoint.ToVector2();
                if (tem == ver)
                {
                    tem = x_s.EndPoint.ToVector2();
                }

                Vector2 tem2 = x.StartPoint.ToVector2();
                if (tem2 == ver)
                {
                    tem2 = x.EndPoint.ToVector2();
                }
                ver = Vector2.MidPoint(tem, tem2);
                ver = x_s.MidPoint.ToVector2();
                // If the arc midpoint is NaN the offset stays zero and the shifted line coincides
                // with the original.
                if (double.IsNaN(ver.X) == false)
                {
                    // The line is shifted by Radius perpendicular to its direction, toward the
                    // side holding the arc midpoint, and the fillet centre lies on the shifted
                    // line. Example: a line along +X with the arc above it and Radius 2 gives the
                    // offset (0, 2).
                    if (this.IsLeft(x.StartPoint.ToVector2(), x.EndPoint.ToVector2(), ver))
                    {
                        Xoffsetx = Radius * Math.Cos(angle1 + 0.5 * Math.PI);
                        XoffSety = Radius * Math.Sin(angle1 + 0.5 * Math.PI);
                    }
                    else
                    {
                        Xoffsetx = Radius * Math.Cos(angle1 - 0.5 * Math.PI);
                        XoffSety = Radius * Math.Sin(angle1 - 0.5 * Math.PI);
                    }
                }
                Vector3 Xoffset = new Vector3(Xoffsetx, XoffSety, 0);
                Line nLine1 = new Line(x.StartPoint + Xoffset, x.EndPoint + Xoffset);

                ver = Vector2.MidPoint(x.StartPoint.ToVector2(), x.EndPoint.ToVector2());

                double nRadius = 0;
                // The fillet centre also lies on a circle concentric with the arc. Its radius
                // shrinks by Radius when the line midpoint is inside the arc's circle or left of
                // its chord, and grows otherwise. Example: arc radius 10 with Radius 2 gives 8 or
                // 12.
                if (Vector3.Distance(x_s.Center, ver.ToVector3()) <= x_s.Radius)
                {
                    nRadius = x_s.Radius - Radius;
                }
                else
                {
                    if (this.IsLeft(x_s.StartPoint.ToVector2(), x_s.EndPoint.ToVector2(), ver))
                    {
                        nRadius = x_s.Radius - Radius;
                    }
                    else
                    {
                        nRadius = x_s.Radius + Radius;
                    }
                }

                Vector2 ve;
                Vector2 ve1;
                // The centre is where the shifted line meets the offset arc. With two distinct
                // hits the one nearer v is kept, and a NaN first hit falls back to the second.
                var num3 = MathHelper._FindLineArcIntersections(new Arc(x_s.Center, nRadius, x_s.StartAngle, x_s.EndAngle), nLine1, out ve, out ve1, true, true);

                Vector2 ver2 = ve;
                if (num3 == 2 && ve != ve1)
                {
                    if (Vector2.Distance(ve, v) < Vector2.Distance(ve1, v))
                    {
                        ver2 = ve;
                    }
                    else
                    {
                        ver2 = ve1;
                    }
                }
                if (double.IsNaN(ver2.X))
                {
                    ver2 = ve1;
                }
                // If no centre was found the branch ends and the method returns false.
                if (double.IsNaN(ver2.X) == false)
                {
                    Circle cir = new Circle(ver2.ToVector3(), Radius);
                    Vector2 p, p1;
                    // The tangent point on the line is the circle hit nearest the corner. With no
                    // hit, tem keeps its earlier value.
                    var num  = MathHelper._FindLineCircleIntersections(cir, x, out p, out p1);
                    if (num == 1)
                    {
                        tem = p;
                    }
                    if (num == 2)
                    {
                        if (p == p1)
                        {
                            tem = p;
                        }
                        else if (Vector2.Distance(p, v) < Vector2.Distance(p1, v))
                        {
                            tem = p;
                        }
                        else
                        {
                            tem = p1;
                        }
                    }
                    MathHelper._FindArcCircleIntersections(cir, x_s, out p, out p1);
                    if (p == p1)
                    {
                        tem2 = p;
                    }
                    else if (Vector2.Distance(p, v) < Vector2.Distance(p1, v))
                    {
                        tem2 = p;
                    }
                    else
                    {
                        tem2 = p1;
                    }
                    Vector2 vert;
                    // The line endpoint nearest the corner is the one moved to the tangent point.
                    if (Vector2.Distance(x.StartPoint.ToVector2(), v) < Vector2.Distance(x.EndPoint.ToVector2(), v))
                    {
                        vert = x.StartPoint.ToVector2();
                    }
                    else
                    {
                        vert = x.EndPoint.ToVector2();
                    }
                    // A tangent point already on the segment (within 0.01) means the line runs
                    // past it and is trimmed. Otherwise the line stops short and is extended to
                    // the fillet circle.
                    if (MathHelper.IsZero(MathHelper.PointOnLine2D(tem.ToVector3(), x.StartPoint, x.EndPoint), 0.01))
                    {
                        this.Trim(cir, x, vert);
                    }
                    else
                    {
                        this.Extend(cir, x, vert, false);
                    }

                    if (Vector2.Distance(x_s.StartPoint.ToVector2(), v) < Vector2.Distance(x_s.EndPoint.ToVector2(), v))
                    {
                        vert = x_s.StartPoint.ToVector2();
                    }
                    else
                    {
                        vert = x_s.EndPoint.ToVector2();
                    }
                    if (MathHelper.IsZero(MathHelper.PointOnArc2D(tem2, x_s.Center.ToVector2(), x_s.Radius, x_s.StartPoint.ToVector2(), x_s.EndPoint.ToVector2(), 0), 0.01))
                    {
                        this.Trim(cir, x_s, vert);
                    }
                    else
                    {
                        this.Extend(cir, x_s, vert, false);
                    }
                    Vector2 af = ver2;
                    Vector2 ag = tem;
                    Vector2 ah = tem2;
                    // 57.29577951308232 is 180/π, which converts radians to degrees for AddArc.
                    double num9 = Vector2.Angle(af, ag) * 57.29577951308232;
                    double num10 = Vector2.Angle(af, ah) * 57.29577951308232;
                    //获取线段夹角
                    double angle = Vector2.Angle(af, v) * 57.29577951308232;
                    if (num10 > 360.0)
                    {
                        num10 -= 360.0;
                    }
                    if (num9 > 360.0)
                    {
                        num9 -= 360.0;
                    }
                    //计算夹角是不是在图形内部
                    if (!MathHelper.IsAngleInsideArc(angle, num9, num10))
                    {
                        double num11 = num10;
                        num10 = num9;
                        num9 = num11;
                    }
                    //添加生成的圆弧
                    this.AddArc(af.ToVector3(), Radius, num9, num10, XColor.Index, XLayer, string.Empty);
                    Global.StopBeforeDrawingChangedEvent = false;
                    return true;
                }
            }
            //两圆相切倒角
            else if (Entity1.Type == EntityType.Circle && Entity2.Type == EntityType.Circle)
            {
                Circle c1 = (Circle)Entity1;
                Circle c2 = (Circle)Entity2;
                AciColor PolyColor = Entity1.Color;
                string PolyLayer = Entity1.Layer.Name;
                // l joins the two centres. p2 and p3 are where it meets c1 and c2, taking
                // whichever intersection the helper returns first.
                Line l = new Line(c1.Center, c2.Center);
                Vector2 e, e1;
                MathHelper.FindLineCircleIntersections(l, c1, out e, out e1);



                Vector2 p2 = e;
                MathHelper.FindLineCircleIntersections(l, c2, out e, out e1);
                Vector2 p3 = e;
                Circle CirThis = new Circle(p2.ToVector3(), Radius);
                Circle CirOther = new Circle(p3.ToVector3(), Radius);
                MathHelper.FindLineCircleIntersections(l, CirThis, out e, out e1);
                Vector2 Tp1 = e;
                Vector2 Tp2 = e1;
                MathHelper.FindLineCircleIntersections(l, CirOther, out e, out e1);
                Vector2 Tp3 = e;
                Vector2 Tp4 = e1;

                // Of the two points Radius away from p2 along l, Tp is the one nearer c2, so
                // THISCIR holds the centres lying Radius from c1 on that side. Example: c1 radius
                // 5 with Tp outside it gives THISCIR radius 7.
                double num3 = Vector2.Distance(p3, Tp1);
                Vector2 Tp = Tp1;
                if (Vector2.Distance(p3, Tp2) < num3)
                {
                    Tp = Tp2;
                }

                Circle THISCIR = new Circle(c1.Center, Vector2.Distance(c1.Center.ToVector2(), Tp));

                num3 = Vector2.Distance(p2, Tp3);
                Vector2 Tp_O = Tp3;
                if (Vector2.Distance(p2, Tp4) < num3)
                {
                    Tp_O = Tp4;
                }

                Circle OTHERCIR = new Circle(c2.Center, Vector2.Distance(c2.Center.ToVector2(), Tp_O));
                // The fillet centre lies on both offset circles, and their two crossings are the
                // two candidate fillets.
                MathHelper.FindCircleCircleIntersections(THISCIR, OTHERCIR, out e, out e1);
                Vector2 Vp1 = e;
                Vector2 Vp2 = e1;


                // Of the two candidates, the one nearer the current unsnapped cursor position is
                // used, so where the user points decides which fillet is drawn.
                Vector2 TernimalPoint = m_CurrentWCSpointNoSnap;
                Vector2 p;
                num3 = Vector2.Distance(TernimalPoint, Vp1);
                p = Vp1;
                if (Vector2.Distance(TernimalPoint, Vp2) < num3)
                {
                    p = Vp2;
                }
                Line THISNLINE = new Line(c1.Center.ToVector2(), p);
                Line OTHERLine = new Line(c2.Center.ToVector2(), p);
                // The tangent points are where the lines from each centre toward p meet the
                // original circles.
                MathHelper.FindLineCircleIntersections(THISNLINE, c1, out e, out e1);
                Vector2 Vpth = e;
                MathHelper.FindLineCircleIntersections(OTHERLine, c2, out e, out e1);
                Vector2 Vpth1 = e;
                // If either tangent point is missing, the branch falls through and the method
                // returns false.
                if (!double.IsNaN(Vpth.X) && !double.IsNaN(Vpth1.X))
                {
                    double Start = Vector2.Angle(p, Vpth);
                    double End = Vector2.Angle(p, Vpth1);

                    // Start and End are the angles from p to the two tangent points. The order of
                    // points handed to AddArc decides which of the two sweeps is drawn.
                    if (Start < End && End > 1.5 * Math.PI && Start > 0)
                    {
                        Start = Vector2.Angle(p, Vpth1);
                        End = Vector2.Angle(p, Vpth);
                    }
                    if (Start > End)
                    {
                        this.AddArc(p.ToVector3(), Radius, Vpth.ToVector3(), Vpth1.ToVector3(), c1.Color.Index, c1.Layer.Name, c1.Linetype.Name);
                    }
                    else
                    {
                        this.AddArc(p.ToVector3(), Radius, Vpth1.ToVector3(), Vpth.ToVector3(), c1.Color.Index, c1.Layer.Name, c1.Linetype.Name);
                    }
                    Global.StopBeforeDrawingChangedEvent = false;
                    return true;
                }
            }
            else if (Entity1.Type == EntityType.Arc && Entity2.Type == EntityType.Arc)
            {
                Arc ar = (Arc)Entity1;
                Arc ar2 = (Arc)Entity2;
                AciColor PolyColor = Entity1.Color;
                string PolyLayer = Entity1.Layer.Name;
                double angle1 = Vector2.Angle(ar.StartPoint.ToVector2(), ar.EndPoint.ToVector2());
                Line line1 = new Line(ar.StartPoint, ar.EndPoint);
                Line line2 = new Line(ar2.StartPoint, ar2.EndPoint);

                // The chords of both arcs are intersected to get a reference i, and the arc-arc
                // intersection nearer i becomes the corner v.
                Vector2 i = MathHelper._FindLineLineIntersection(line1, line2);
                Vector2 t_p;
                Vector2 t1_p;
                MathHelper._FindArcArcIntersections(ar, ar2, out t_p, out t1_p);

                Vector2 v;
                if (Vector2.Distance(t_p, i) < Vector2.Distance(t1_p, i))
                {
                    v = t_p;
                }
                else
                {
                    v = t1_p;
                }
                // The side to offset ar is decided by ar2's chord midpoint, and the side for ar2
                // by ar's chord midpoint. Each offset arc keeps its original centre and angles.
                Vector2 ver = Vector2.MidPoint(ar2.StartPoint.ToVector2(), ar2.EndPoint.ToVector2());

                double offset = 0;
                if (Vector3.Distance(ar.Center, ver.ToVector3()) <= ar.Radius)
                {
                    offset = ar.Radius - Radius;
                }
                else
                {
                    if (this.IsLeft(ar.StartPoint.ToVector2(), ar.EndPoint.ToVector2(), ver))
                    {
                        offset = ar.Radius - Radius;
                    }
                    else
                    {
                        offset = ar.Radius + Radius;
                    }
                }

                Arc arc = new Arc(ar.Center, offset, ar.StartAngle, ar.EndAngle);
                ver = Vector2.MidPoint(ar.StartPoint.ToVector2(), ar.EndPoint.ToVector2());

                double offset2 = 0;
                if (Vector3.Distance(ar2.Center, ver.ToVector3()) <= ar2.Radius)
                {
                    offset2 = ar2.Radius - Radius;
                }
                else
                {
                    if (this.IsLeft(ar2.StartPoint.ToVector2(), ar2.EndPoint.ToVector2(), ver))
                    {
                        offset2 = ar2.Radius - Radius;
                    }
                    else
                    {
                        offset2 = ar2.Radius + Radius;
                    }
                }

                Arc arc2 = new Arc(ar2.Center, offset2, ar2.StartAngle, ar2.EndAngle);


                Vector2 tem = ar.StartPoint.ToVector2();
                if (tem == ver)
                {
                    tem = ar.EndPoint.ToVector2();
                }

                Vector2 tem2 = ar2.StartPoint.ToVector2();
                if (tem2 == ver)
                {
                    tem2 = ar2.EndPoint.ToVector2();
                }
                Vector2 ve;
                Vector2 ve1;
                // The centre is where the two offset arcs cross, taking the crossing nearer v. A
                // NaN first result falls back to the second.
                int num = MathHelper._FindArcArcIntersections(arc, arc2, out ve, out ve1);
                Vector2 ver2 = ve;
                if (num == 2 && ve != ve1)
                {
                    if (Vector2.Distance(ve, v) < Vector2.Distance(ve1, v))
                    {
                        ver2 = ve;
                    }
                    else
                    {
                        ver2 = ve1;
                    }
                }
                if (double.IsNaN(ver2.X))
                {
                    ver2 = ve1;
                }
                Vector2 e;
                Vector2 e1;
                if (double.IsNaN(ver2.X) == false)
                {
                    Circle cir = new Circle(ver2.ToVector3(), Radius);

                    num = MathHelper._FindArcCircleIntersections(cir, ar, out e, out e1);
                    if (num == 1)
                    {
                        tem = e;
                    }
                    if (num == 2)
                    {
                        if (e == e1)
                        {
                            tem = e;
                        }
                        else if (Vector2.Distance(e, v) < Vector2.Distance(e1, v))
                        {
                            tem = e;
                        }
                        else
                        {
                            tem = e1;
                        }
                    }
                    MathHelper._FindArcCircleIntersections(cir, ar2, out e, out e1);
                    if (e == e1)
                    {
                        tem2 = e;
                    }
                    else if (Vector2.Distance(e, v) < Vector2.Distance(e1, v))
                    {
                        tem2 = e;
                    }
                    else
                    {
                        tem2 = e1;
                    }
                    Vector2 vert;
                    if (Vector2.Distance(ar.StartPoint.ToVector2(), v) < Vector2.Distance(ar.EndPoint.ToVector2(), v))
                    {
                        vert = ar.StartPoint.ToVector2();
                    }
                    else
                    {
                        vert = ar.EndPoint.ToVector2();
                    }
                    // The same trim-or-extend rule as for lines applies, using the on-arc test
                    // within 0.01.
                    if (MathHelper.IsZero(MathHelper.PointOnArc2D(tem, ar.Center.ToVector2(), ar.Radius, ar.StartPoint.ToVector2(), ar.EndPoint.ToVector2(), 0), 0.01))
                    {
                        this.Trim(cir, ar, vert);
                    }
                    else
                    {
                        this.Extend(cir, ar, vert, false);
                    }

                    if (Vector2.Distance(ar2.StartPoint.ToVector2(), v) < Vector2.Distance(ar2.EndPoint.ToVector2(), v))
                    {
                        vert = ar2.StartPoint.ToVector2();
                    }
                    else
                    {
                        vert = ar2.EndPoint.ToVector2();
                    }
                    if (MathHelper.IsZero(MathHelper.PointOnArc2D(tem2, ar2.Center.ToVector2(), ar2.Radius, ar2.StartPoint.ToVector2(), ar2.EndPoint.ToVector2(), 0), 0.01))
                    {
                        this.Trim(cir, ar2, vert);
                    }
                    else
                    {
                        this.Extend(cir, ar2, vert, false);
                    }
                    Vector2 af = ver2;
                    Vector2 ag = tem;
                    Vector2 ah = tem2;
                    double num9 = Vector2.Angle(af, ag) * 57.29577951308232;
                    double num10 = Vector2.Angle(af, ah) * 57.29577951308232;
                    //获取线段夹角
                    double angle = Vector2.Angle(af, v) * 57.29577951308232;
                    if (num10 > 360.0)
                    {
                        num10 -= 360.0;
                    }
                    if (num9 > 360.0)
                    {
                        num9 -= 360.0;
                    }
                    //计算夹角是不是在图形内部
                    if (!MathHelper.IsAngleInsideArc(angle, num9, num10))
                    {
                        double num11 = num10;
                        num10 = num9;
                        num9 = num11;
                    }
                    //添加生成的圆弧
                    this.AddArc(af.ToVector3(), Radius, num9, num10, PolyColor.Index, PolyLayer, string.Empty);
                    Global.StopBeforeDrawingChangedEvent = false;
                    return true;
                }
            }
            //线段之间的倒角
            else if (Entity1.Type == EntityType.Line && Entity2.Type == EntityType.Line)
            {
                Line x = (Line)Entity1;
                Line x_s = (Line)Entity2;
                AciColor XColor = Entity1.Color;
                string XLayer = Entity1.Layer.Name;


                double angle1 = Vector2.Angle(x.StartPoint.ToVector2(), x.EndPoint.ToVector2());


                double Xoffsetx = 0;
                double XoffSety = 0;
                double Yoffsetx = 0;
                double YoffSety = 0;


                // e is the corner where the two lines meet. Tangent points and the ends to move
                // are picked by their distance to it.
                Vector2 e = MathHelper._FindLineLineIntersection(x, x_s);

                Vector2 tem = default(Vector2);
                Vector2 tem2 = default(Vector2);
                // ver2, the midpoint of the two segment midpoints, serves as a point inside the
                // corner, and each line is shifted by Radius toward it. Example: for (0,0)-(10,0)
                // and (0,0)-(0,10) with Radius 2, ver2 is (2.5,2.5), the shifted lines are y=2 and
                // x=2, the centre is (2,2) and the tangent points are (2,0) and (0,2).
                Vector2 ver = Vector2.MidPoint(x.StartPoint.ToVector2(), x.EndPoint.ToVector2());
                Vector2 ver1 = Vector2.MidPoint(x_s.StartPoint.ToVector2(), x_s.EndPoint.ToVector2());

                Vector2 ver2 = Vector2.MidPoint(ver, ver1);

                if (double.IsNaN(ver2.X) == false)
                {
                    if (this.IsLeft(x.StartPoint.ToVector2(), x.EndPoint.ToVector2(), ver2))
                    {
                        Xoffsetx = Radius * Math.Cos(angle1 + 0.5 * Math.PI);
                        XoffSety = Radius * Math.Sin(angle1 + 0.5 * Math.PI);
                    }
                    else
                    {
                        Xoffsetx = Radius * Math.Cos(angle1 - 0.5 * Math.PI);
                        XoffSety = Radius * Math.Sin(angle1 - 0.5 * Math.PI);
                    }
                }
                Vector3 Xoffset = new Vector3(Xoffsetx, XoffSety, 0);




                angle1 = Vector2.Angle(x_s.StartPoint.ToVector2(), x_s.EndPoint.ToVector2());

                if (double.IsNaN(ver2.X) == false)
                {
                    if (this.IsLeft(x_s.StartPoint.ToVector2(), x_s.EndPoint.ToVector2(), ver2))
                    {
                        Yoffsetx = Radius * Math.Cos(angle1 + 0.5 * Math.PI);
                        YoffSety = Radius * Math.Sin(angle1 + 0.5 * Math.PI);
                    }
                    else
                    {
                        Yoffsetx = Radius * Math.Cos(angle1 - 0.5 * Math.PI);
                        YoffSety = Radius * Math.Sin(angle1 - 0.5 * Math.PI);
                    }
                }
                Vector3 Yoffset = new Vector3(Yoffsetx, YoffSety, 0);


                Line nLine1 = new Line(x.StartPoint + Xoffset, x.EndPoint + Xoffset);
                Line nLine2 = new Line(x_s.StartPoint + Yoffset, x_s.EndPoint + Yoffset);
                Vector2 ver3;
                Vector2 ce;
                Vector2 ce1;
                

                // The fillet centre is where the shifted lines cross. If that is NaN nothing
                // changes and false is returned.
                ver3 = MathHelper._FindLineLineIntersection(nLine1, nLine2);


                if (double.IsNaN(ver3.X) == false)
                {
                    Circle cir = new Circle(ver3.ToVector3(), Radius);

                    int num = MathHelper._FindLineCircleIntersections(cir, x, out ce, out ce1);
                    if (num == 1)
                    {
                        tem = ce;
                    }
                    if (num == 2)
                    {
                        if (ce == ce1)
                        {
                            tem = ce;
                        }
                        else if (Vector2.Distance(ce, e) < Vector2.Distance(ce1, e))
                        {
                            tem = ce;
                        }
                        else
                        {
                            tem = ce1;
                        }
                    }

                    num = MathHelper._FindLineCircleIntersections(cir, x_s, out ce, out ce1);
                    if (num == 1)
                    {
                        tem2 = ce;
                    }
                    if (num == 2)
                    {
                        if (ce == ce1)
                        {
                            tem2 = ce;
                        }
                        else if (Vector2.Distance(ce, e) < Vector2.Distance(ce1, e))
                        {
                            tem2 = ce;
                        }
                        else
                        {
                            tem2 = ce1;
                        }
                    }
                    Vector2 vert;
                    // The endpoint of each line nearest e is the end trimmed or extended to its
                    // tangent point.
                    if (Vector2.Distance(x.StartPoint.ToVector2(), e) < Vector2.Distance(x.EndPoint.ToVector2(), e))
                    {
                        vert = x.StartPoint.ToVector2();
                    }
                    else
                    {
                        vert = x.EndPoint.ToVector2();
                    }
                    if (MathHelper.IsZero(MathHelper.PointOnLine2D(tem.ToVector3(), x.StartPoint, x.EndPoint), 0.01))
                    {
                        this.Trim(cir, x, vert);
                    }
                    else
                    {
                        this.Extend(cir, x, vert, false);
                    }
                    if (Vector2.Distance(x_s.StartPoint.ToVector2(), e) < Vector2.Distance(x_s.EndPoint.ToVector2(), e))
                    {
                        vert = x_s.StartPoint.ToVector2();
                    }
                    else
                    {
                        vert = x_s.EndPoint.ToVector2();
                    }
                    if (MathHelper.IsZero(MathHelper.PointOnLine2D(tem2.ToVector3(), x_s.StartPoint, x_s.EndPoint), 0.01))
                    {
                        this.Trim(cir, x_s, vert);
                    }
                    else
                    {
                        this.Extend(cir, x_s, vert, false);
                    }
                    Vector2 af = ver3;
                    Vector2 ag = tem;
                    Vector2 ah = tem2;
                    double num9 = Vector2.Angle(af, ag) * 57.29577951308232;
                    double num10 = Vector2.Angle(af, ah) * 57.29577951308232;
                    //获取线段夹角
                    double angle = Vector2.Angle(af, e) * 57.29577951308232;

                    if (num10 > 360.0)
                    {
                        num10 -= 360.0;
                    }
                    if (num9 > 360.0)
                    {
                        num9 -= 360.0;
                    }
                    //计算夹角是不是在图形内部
                    if (!MathHelper.IsAngleInsideArc(angle, num9, num10))
                    {
                        double num11 = num10;
                        num10 = num9;
                        num9 = num11;
                    }
                    //添加生成的圆弧
                    this.AddArc(af.ToVector3(), Radius, num9, num10, XColor.Index, XLayer, string.Empty);
                    Global.StopBeforeDrawingChangedEvent = false;
                    return true;
                }
            }
            // This is reached for unsupported entity pairs or when no fillet centre was found.
            Global.StopBeforeDrawingChangedEvent = false;
            return false;
        }

    }
}
