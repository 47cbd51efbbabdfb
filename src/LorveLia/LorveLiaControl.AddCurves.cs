/*
 * Builds drawing entities from plain geometric input (points, lengths, angles, bitmaps, vertex
 * lists) and adds them to the control's DXF document held in m_DXFdoc. Most methods follow the
 * same path: return null when there is no document or the input is degenerate, resolve layer and
 * linetype names against the document and fall back to the current ones, fill the new entity with
 * document defaults such as thickness and linetype scale, and reject a result whose length is
 * zero. Each entity that is kept is added in a fixed order: myDXF.OnBeforeDrawingChanged (skipped
 * while Global.StopBeforeDrawingChangedEvent is set), then m_DXFdoc.AddEntity, then
 * OnDrawingChanged. The arc methods share the counter Global.handleValue and turn it into a
 * hexadecimal handle. AddLine and AddHatch only prepare their arguments and pass them to other
 * overloads.
 */
#region Using directives

using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Diagnostics;
using System.Collections.Generic;

using LorveLia.Entities;
using LorveLia.Blocks;
using LorveLia.Objects;
using LorveLia.Tables;
using System.Xml.Linq;
using System.ComponentModel.Design;

#endregion Using directives
namespace LorveLia
{
    #region LorveLia

    public partial class LorveLiaControl : System.Windows.Forms.UserControl
    {
        #region Methods

        #region Adding entities

        /// <summary>
        /// Polar form of AddLine: it computes the end point from a start point, a length and an
        /// angle in degrees, then passes both points to the two-point overload, which does the
        /// checks and the adding.
        /// </summary>
        public EntityObject AddLine(Vector3 Position, double Lenght, double Angle = 0.0, short ACIColor = AciColor.ByLayerColor, string LayerName = "", string LineTypeName = "")
        {
            // Degrees become radians through 2π/360, and Z stays the same as the start point's Z.
            // For example, Position (1,1,0), Lenght 10 and Angle 90 give an end point of about
            // (1,11,0). Cos 90° is not exactly 0 in floating point, so X carries a tiny error.
            Vector3 en = new Vector3(Position.X + (Lenght * Math.Cos(Angle * (Math.PI * 2 / 360))), Position.Y + (Lenght * Math.Sin(Angle * (Math.PI * 2 / 360))), Position.Z);
            return AddLine(Position, en, ACIColor, LayerName, LineTypeName);
        }

        /// <summary>
        /// Places a raster image file as an image entity of Width by Height drawing units at
        /// Position. The file is opened only to read its pixel size. When AddToDrawing is false the
        /// entity is still built and returned, but it is not added and no change events are raised.
        /// </summary>
        public EntityObject AddImage(string Filename, Vector3 Position, double Width, double Height, double Rotation = 0.0, short Transparency = 50, short ACIColor =  AciColor.ByLayerColor, string LayerName = "", string LineTypeName = "", bool AddToDrawing = true)
        {
            // Both an empty string and null count as "no file", so the method returns null before
            // touching the document.
            if (Filename == "" || Filename == null) return null;
            EntityObject entity = null;

            // A product of zero means either side is zero, and then no entity is built.
            if (Width * Height == 0) return entity;

            if (m_DXFdoc != null)
            {
                // If the name is empty, the current layer is used. If the name is not found in
                // Layers, the current layer is used too, so img.Layer below is never set from an
                // unknown name.
                if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
                // Here only an empty linetype name is replaced; the name is not looked up in
                // Linetypes as the later methods do.
                if (LineTypeName == "" || LineTypeName == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;
                if (m_DXFdoc.Layers[LayerName] == null) LayerName = m_DXFdoc.CurrentLayer;

                LorveLia.Entities.Image img = new LorveLia.Entities.Image();
                // These are starting values. Fade is set again to 0 further down, and Rotation is
                // overwritten by the caller's value, so the finished image has Brightness 50,
                // Contrast 50 and Fade 0.
                img.Fade = 50;
                img.Brightness = 50;
                img.Contrast = 50;

                img.Position = Position;
                img.Height = Height;
                img.Width = Width;
                // The short ACI index becomes a colour object; the default AciColor.ByLayerColor
                // lets the layer decide the colour.
                img.Color = AciColor.FromCadIndex(ACIColor);
                img.Rotation = 0;
                img.Layer = m_DXFdoc.Layers[LayerName];
                img.Linetype = m_DXFdoc.Linetypes[LineTypeName];

                // The definition refers to the image by its file path, and the pixel size is
                // filled in right after it.
                img.Definition = new ImageDefinition(Filename);
                // Turning off by-layer transparency makes the Transparency argument, set below,
                // apply to this image itself.
                img.Transparency.IsByLayer = false;

                // The Bitmap is loaded only to read its pixel Width and Height into the
                // definition. If the file cannot be opened as an image, the constructor throws
                // before anything is added to the document.
                Bitmap btm = new Bitmap(Filename);
                img.Definition.Width = btm.Width;
                img.Definition.Height = btm.Height;


                // These later assignments replace the provisional Fade and Rotation values set
                // above.
                img.Fade = 0;
                // The clip rectangle runs from (0,0) to (Width,Height), so the whole placed image
                // stays visible. It only takes effect because UseClippingBoundary is part of
                // DisplayOptions below.
                img.ClippingBoundary = new ClippingBoundary(0, 0, Width, Height);
                img.Rotation = Rotation;
                img.ClippingBoundary.Type = ClippingBoundaryType.Rectangular;
                img.Transparency.Value = Transparency;

                img.DisplayOptions = ImageDisplayFlags.ShowImage | ImageDisplayFlags.ShowImageWhenNotAlignedWithScreen | ImageDisplayFlags.UseClippingBoundary;
                // The bitmap was needed only for its size, so it is released here and the file is
                // no longer held open.
                btm.Dispose();

                if (AddToDrawing)
                {
                    // The before-change event is raised before AddEntity so that listeners see the
                    // drawing as it was. The flag suppresses only this event; OnDrawingChanged
                    // still runs after the add.
                    if (Global.StopBeforeDrawingChangedEvent == false) myDXF.OnBeforeDrawingChanged();

                    m_DXFdoc.AddEntity(img);
                    OnDrawingChanged();

                }

                // The entity is returned whether or not it was added, so a caller using
                // AddToDrawing false can add it later.
                entity = img;
            }
            return entity;
        }

        /// <summary>
        /// Same as the file overload, but it takes an in-memory bitmap and always adds the result
        /// to the drawing. The bitmap passed in is disposed before the method returns, so the
        /// caller must not use it afterwards.
        /// </summary>
        public EntityObject AddImage(System.Drawing.Bitmap Image, Vector3 Position, double Width, double Height, double Rotation = 0.0, short Transparency = 50, short ACIColor = AciColor.ByLayerColor, string LayerName = "", string LineTypeName = "")
        {
            EntityObject entity = null;

            if (Width * Height == 0) return entity;

            if (m_DXFdoc != null)
            {
                if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
                if (LineTypeName == "" || LineTypeName == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;
                if (m_DXFdoc.Layers[LayerName] == null) LayerName = m_DXFdoc.CurrentLayer;

                LorveLia.Entities.Image img = new LorveLia.Entities.Image();
                img.Fade = 50;
                img.Brightness = 50;
                img.Contrast = 50;


                img.Position = Position;
                img.Height = Height;
                img.Width = Width;
                img.Color = AciColor.FromCadIndex(ACIColor);
                img.Rotation = 0;
                img.Layer = m_DXFdoc.Layers[LayerName];
                img.Linetype = m_DXFdoc.Linetypes[LineTypeName];

                // ImageDefinition takes a file path, so the bitmap is first written to the temp
                // folder under a name of its own, for example "image3f2a….bmp". The file is not
                // deleted here, because the definition points to it.
                string Filename = Path.GetTempPath() + "image" + Guid.NewGuid().ToString("N") + ".bmp";
                // The BMP written here is the file that the ImageDefinition below refers to.
                Image.Save(Filename, System.Drawing.Imaging.ImageFormat.Bmp);

                img.Definition = new ImageDefinition(Filename);
                img.Transparency.IsByLayer = false;

                // btm is the caller's object itself, not a copy, so its pixel size is read
                // directly.
                Bitmap btm = Image;
                img.Definition.Width = btm.Width;
                img.Definition.Height = btm.Height;


                img.Fade = 0;
                img.ClippingBoundary = new ClippingBoundary(0, 0, Width, Height);
                img.Rotation = Rotation;
                img.ClippingBoundary.Type = ClippingBoundaryType.Rectangular;
                img.Transparency.Value = Transparency;

                img.DisplayOptions = ImageDisplayFlags.ShowImage | ImageDisplayFlags.ShowImageWhenNotAlignedWithScreen | ImageDisplayFlags.UseClippingBoundary;
                // This disposes the caller's bitmap. The temp file saved above stays on disk.
                btm.Dispose();

                if (Global.StopBeforeDrawingChangedEvent == false) myDXF.OnBeforeDrawingChanged();
                m_DXFdoc.AddEntity(img);
                OnDrawingChanged();

                entity = img;
            }
            return entity;
        }

        /// <summary>
        /// Embeds a System.Drawing image as an OLE frame between two corner points. A null image
        /// returns null before the document is checked.
        /// </summary>
        public EntityObject AddOle2Frame(System.Drawing.Image Image, Vector3 StartPoint, Vector3 EndPoint, short ACIColor = AciColor.ByLayerColor, string LayerName = "", string LineTypeName = "")
        {
            if (Image == null) return null;
            EntityObject entity = null;

            if (m_DXFdoc != null)
            {
                if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
                if (LineTypeName == "" || LineTypeName == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;
                if (m_DXFdoc.Layers[LayerName] == null) LayerName = m_DXFdoc.CurrentLayer;
                // Unlike the image methods, this one also looks up the linetype name and falls
                // back to the current linetype when it is not found.
                if (m_DXFdoc.Linetypes[LineTypeName] == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;
                

                Ole2Frame obj = new Ole2Frame();
                // The Y values of the two corners are swapped and Z is dropped to 0. For example,
                // StartPoint (0,0) and EndPoint (10,5) are stored as (0,5,0) and (10,0,0).
                obj.StartPoint = new Vector3(StartPoint.X, EndPoint.Y, 0);
                obj.EndPoint = new Vector3(EndPoint.X, StartPoint.Y, 0);
                obj.BinaryDataLenght = 0;

                // The image is encoded as BMP into memory only to count its bytes. For example, a
                // 3,000-byte encoding sets BinaryDataLenght to 3000. The Image object itself is
                // kept on the frame below.
                MemoryStream s = new System.IO.MemoryStream();
                Image.Save(s, ImageFormat.Bmp);
                obj.BinaryDataLenght = s.ToArray().Length;

                // The OLE type, the version number and the object label are fixed values; every
                // frame made here gets the same three.
                obj.OLEObjectType = 2;
                obj.OLEVersionNumber = 2;
                obj.OLEObject = "Paintbrush Picture";
                obj.Image = Image;
        
                obj.Color = AciColor.FromCadIndex(ACIColor);
                obj.Layer = m_DXFdoc.Layers[LayerName];
                obj.Linetype = m_DXFdoc.Linetypes[LineTypeName];

                if (Global.StopBeforeDrawingChangedEvent == false) myDXF.OnBeforeDrawingChanged();
                m_DXFdoc.AddEntity(obj);
                OnDrawingChanged();

                entity = obj;
            }
            return entity;
        }

        /// <summary>
        /// Builds a four-vertex solid from the points exactly as given, with the document's current
        /// thickness.
        /// </summary>
        public EntityObject AddSolid(Vector3 FirstVertex, Vector3 SecondVertex, Vector3 ThirdVertex, Vector3 FourthVertex, short ACIColor = AciColor.ByLayerColor, string LayerName = "", string LineTypeName = "")
        {
            EntityObject entity = null;
            if (m_DXFdoc != null)
            {
                if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
                if (LineTypeName == "" || LineTypeName == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;
                if (m_DXFdoc.Layers[LayerName] == null) LayerName = m_DXFdoc.CurrentLayer;
                if (m_DXFdoc.Linetypes[LineTypeName] == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;

                Solid obj = new Solid();
                obj.FirstVertex = FirstVertex;
                obj.SecondVertex = SecondVertex;
                obj.ThirdVertex = ThirdVertex;
                obj.FourthVertex = FourthVertex;
                obj.Color = AciColor.FromCadIndex(ACIColor);
                obj.Thickness = m_DXFdoc.CurrentThickness;
                obj.Layer = m_DXFdoc.Layers[LayerName];
                obj.Linetype = m_DXFdoc.Linetypes[LineTypeName];

                // The length test runs after the entity is filled in, so the Solid's own Lenght
                // decides whether the shape is degenerate. When it is, null is returned and
                // nothing is added.
                if (obj.Lenght == 0) return entity;

                if (Global.StopBeforeDrawingChangedEvent == false) myDXF.OnBeforeDrawingChanged();
                m_DXFdoc.AddEntity(obj);
                OnDrawingChanged();

                entity = obj;
            }
            return entity;
        }

        /// <summary>
        /// Builds a trace as a strip along StartPoint to EndPoint, with a total width equal to the
        /// document's Tracewidth variable. Half of that width lies on each side of the segment.
        /// </summary>
        public EntityObject AddTrace(Vector3 StartPoint, Vector3 EndPoint, short ACIColor = AciColor.ByLayerColor, string LayerName = "", string LineTypeName = "")
        {
            EntityObject entity = null;
            if (m_DXFdoc != null)
            {
                if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
                if (LineTypeName == "" || LineTypeName == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;
                if (m_DXFdoc.Layers[LayerName] == null) LayerName = m_DXFdoc.CurrentLayer;
                if (m_DXFdoc.Linetypes[LineTypeName] == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;

                // get the four vertices
                double angle = Math.PI * 0.5 - Vector2.Angle(StartPoint.ToVector2(), EndPoint.ToVector2());
                double width = m_DXFdoc.DrawingVariables.Tracewidth * 0.5;

                // Worked example: for θ = 0, start (0,0), end (10,0) and Tracewidth 2, the half
                // width is 1 and the corners are (0,1), (0,-1), (10,-1) and (10,1).
                Vector3 vertex1 = new Vector3(StartPoint.X - Math.Cos(angle) * width, StartPoint.Y + Math.Sin(angle) * width, StartPoint.Z);
                Vector3 vertex2 = new Vector3(StartPoint.X + Math.Cos(angle) * width, StartPoint.Y - Math.Sin(angle) * width, StartPoint.Z);
                Vector3 vertex3 = new Vector3(EndPoint.X + Math.Cos(angle) * width, EndPoint.Y - Math.Sin(angle) * width, EndPoint.Z);
                Vector3 vertex4 = new Vector3(EndPoint.X - Math.Cos(angle) * width, EndPoint.Y + Math.Sin(angle) * width, EndPoint.Z);

                Entities.Trace tr = new Entities.Trace();
                tr.FirstVertex = vertex1;
                tr.SecondVertex = vertex2;
                // The corners are stored as start-left, start-right, end-left, end-right, so the
                // third and fourth entries follow the crossed DXF solid and trace order rather
                // than going round the outline.
                tr.ThirdVertex = vertex4;
                tr.FourthVertex = vertex3;
                tr.LinetypeScale = m_DXFdoc.CurrentLineTypeScale;
                tr.Color = AciColor.FromCadIndex(ACIColor);
                tr.Thickness = m_DXFdoc.CurrentThickness;
                tr.Layer = m_DXFdoc.Layers[LayerName];
                tr.Linetype = m_DXFdoc.Linetypes[LineTypeName];

                // Zero length, for example when the two end points coincide, returns null without
                // adding anything.
                if (tr.Lenght == 0) return entity;

                if (Global.StopBeforeDrawingChangedEvent == false) myDXF.OnBeforeDrawingChanged();
                m_DXFdoc.AddEntity(tr);
                OnDrawingChanged();

                entity = tr;
            }
            return entity;
        }


        /// <summary>
        /// Adds an ellipse from its full axis lengths. Rotation is in degrees, because it is
        /// converted with DegToRad below. StartAngle and EndAngle are stored as given, and their
        /// defaults of 0 and 2π describe a whole ellipse.
        /// </summary>
        public EntityObject AddEllipse(Vector3 Center, double MajorAxis, double MinorAxis, double Rotation = 0.0, double StartAngle = 0.0, double EndAngle = Math.PI * 2, short ACIColor =  AciColor.ByLayerColor, string LayerName = "", string LineTypeName = "")
        {
            EntityObject entity = null;
            if (m_DXFdoc != null)
            {
                // A zero or negative axis on either side rejects the ellipse before any layer
                // lookup.
                if (MajorAxis <= 0 || MinorAxis <= 0) return entity;

                // The larger value always becomes MajorAxis. For example, Major 4 and Minor 6
                // become Major 6 and Minor 4, which makes the ratio 4/6 ≈ 0.667.
                if (MinorAxis > MajorAxis)
                {
                    double btemp = MajorAxis;
                    MajorAxis = MinorAxis;
                    MinorAxis = btemp;
                }

                if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
                if (LineTypeName == "" || LineTypeName == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;
                if (m_DXFdoc.Layers[LayerName] == null) LayerName = m_DXFdoc.CurrentLayer;
                if (m_DXFdoc.Linetypes[LineTypeName] == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;

                double ratio = 1;
                if (MajorAxis > 0) ratio = MinorAxis / MajorAxis;

                LorveLia.Entities.Ellipse obj = new LorveLia.Entities.Ellipse();
                obj.Center = Center;
                obj.MajorAxis = MajorAxis;
                obj.MinorAxis = MinorAxis;
                obj.Rotation = Rotation;
                obj.StartAngle = StartAngle;
                obj.EndAngle = EndAngle;
                obj.Ratio = ratio;
                obj.Color = AciColor.FromCadIndex(ACIColor);
                obj.Thickness = m_DXFdoc.CurrentThickness;
                // The end point is half the major axis along the rotation direction. X and Y are
                // not offset by Center, but Z is taken from Center.Z. For example, MajorAxis 10
                // and Rotation 90 give about (0, 5, Center.Z).
                obj.MajorAxisEndPoint = new Vector3(MajorAxis * 0.5 * Math.Cos(Rotation * MathHelper.DegToRad), MajorAxis * 0.5 * Math.Sin(Rotation * MathHelper.DegToRad), Center.Z);
                obj.Layer = m_DXFdoc.Layers[LayerName];
                obj.LinetypeScale = m_DXFdoc.CurrentLineTypeScale;
                obj.Linetype = m_DXFdoc.Linetypes[LineTypeName];


                // NaN is tested as well as zero, so a length that cannot be computed also stops
                // the ellipse from being added.
                if (obj.Lenght == 0 || double.IsNaN(obj.Lenght)) return entity;


                if (Global.StopBeforeDrawingChangedEvent == false) myDXF.OnBeforeDrawingChanged();
                m_DXFdoc.AddEntity(obj);
                OnDrawingChanged();

                entity = obj;
            }
            return entity;
        }

        /// <summary>
        /// Adds a circle from a center and a radius. A zero or negative radius returns null even
        /// before the document is checked.
        /// </summary>
        public EntityObject AddCircle(Vector3 Center, double Radius, short ACIColor = AciColor.ByLayerColor, string LayerName = "", string LineTypeName = "")
        {
            EntityObject entity = null;
            if (Radius <= 0) return null;
            if (m_DXFdoc == null) return null;
            if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
            if (LineTypeName == "" || LineTypeName == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;
            if (m_DXFdoc.Layers[LayerName] == null) LayerName = m_DXFdoc.CurrentLayer;
            if (m_DXFdoc.Linetypes[LineTypeName] == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;

            if (m_DXFdoc != null)
            {
                LorveLia.Entities.Circle obj = new LorveLia.Entities.Circle();
                obj.Center = Center;
                obj.Radius = Radius;
                obj.Color = AciColor.FromCadIndex(ACIColor);
                obj.Thickness = m_DXFdoc.CurrentThickness;
                obj.Layer = m_DXFdoc.Layers[LayerName];
                obj.LinetypeScale = m_DXFdoc.CurrentLineTypeScale;
                obj.Linetype = m_DXFdoc.Linetypes[LineTypeName];

                if (Global.StopBeforeDrawingChangedEvent == false) myDXF.OnBeforeDrawingChanged();
                m_DXFdoc.AddEntity(obj);
                OnDrawingChanged();

                entity = obj;
            }
            return entity;
        }

        /// <summary>
        /// Adds the circle that passes through three points. The center is computed from their X
        /// and Y only.
        /// </summary>
        public EntityObject AddCircle(Vector3 FirstPoint, Vector3 SecondPoint, Vector3 ThirdPoint, short ACIColor = AciColor.ByLayerColor, string LayerName = "", string LineTypeName = "")
        {
            EntityObject entity = null;
            if (m_DXFdoc != null)
            {
                if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
                if (LineTypeName == "" || LineTypeName == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;
                if (m_DXFdoc.Layers[LayerName] == null) LayerName = m_DXFdoc.CurrentLayer;
                if (m_DXFdoc.Linetypes[LineTypeName] == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;

                LorveLia.Entities.Circle obj = new LorveLia.Entities.Circle();
                obj.Center = MathHelper.CircleCenterFrom3Points(FirstPoint.ToVector2(), SecondPoint.ToVector2(), ThirdPoint.ToVector2()).ToVector3();
                obj.Layer = m_DXFdoc.Layers[LayerName];
                obj.LinetypeScale = m_DXFdoc.CurrentLineTypeScale;
                obj.Linetype = m_DXFdoc.Linetypes[LineTypeName];
                // The radius is the 3D distance from the computed center to FirstPoint, so
                // FirstPoint's Z takes part in it.
                obj.Radius = Vector3.Distance(obj.Center, FirstPoint);
                obj.Color = AciColor.FromCadIndex(ACIColor);
                obj.Thickness = m_DXFdoc.CurrentThickness;

                // A radius of zero or less is rejected after the entity is built, and null is
                // returned without adding it.
                if (obj.Radius <= 0) return null;

                if (Global.StopBeforeDrawingChangedEvent == false) myDXF.OnBeforeDrawingChanged();
                m_DXFdoc.AddEntity(obj);
                OnDrawingChanged();

                entity = obj;
            }
            return entity;
        }

        /// <summary>
        /// Adds an arc around Center from the direction of StartPoint to the direction of EndPoint.
        /// Radius is used as given and is not measured from the points.
        /// </summary>
        public EntityObject AddArc(Vector3 Center, double Radius, Vector3 StartPoint, Vector3 EndPoint, short ACIColor = AciColor.ByLayerColor,  string LayerName = "", string LineTypeName = "")
        {
            EntityObject entity = null;
            
            if (m_DXFdoc == null) return null;
            if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
            if (LineTypeName == "" || LineTypeName == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;
            if (m_DXFdoc.Layers[LayerName] == null) LayerName = m_DXFdoc.CurrentLayer;
            if (m_DXFdoc.Linetypes[LineTypeName] == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;

            // The shared counter is incremented before any rejection, so an arc that is turned
            // away below still uses up one handle number.
            Global.handleValue++;
            if (m_DXFdoc != null)
            {
                // Both angles are measured from Center in the XY plane and converted to degrees,
                // because Arc stores its angles in degrees.
                double startangle = Vector2.Angle(Center.ToVector2(), StartPoint.ToVector2()) * MathHelper.RadToDeg;
                double endangle = Vector2.Angle(Center.ToVector2(), EndPoint.ToVector2()) * MathHelper.RadToDeg;
                // Angles that agree to two decimal places would make an empty arc, so null is
                // returned.
                if (Math.Round(startangle - endangle, 2) == 0) return null;

                LorveLia.Entities.Arc arc = new LorveLia.Entities.Arc();
                // The handle is the counter written in upper-case hexadecimal; for example, a
                // counter of 255 gives the handle "FF".
                arc.Handle = Global.handleValue.ToString("X");
                arc.Center = Center;
                arc.Radius = Radius;
                arc.StartAngle = startangle;
                arc.EndAngle = endangle;
                arc.Color = AciColor.FromCadIndex(ACIColor);
                arc.Thickness = m_DXFdoc.CurrentThickness;
                arc.Layer = m_DXFdoc.Layers[LayerName];
                arc.LinetypeScale = m_DXFdoc.CurrentLineTypeScale;
                arc.Linetype = m_DXFdoc.Linetypes[LineTypeName];

                if (arc.Lenght == 0) return entity;


                if (Global.StopBeforeDrawingChangedEvent == false) myDXF.OnBeforeDrawingChanged();
                m_DXFdoc.AddEntity(arc);
                OnDrawingChanged();

                entity = arc;
            }
            return entity;
        }

        /// <summary>
        /// Adds an arc from explicit start and end angles in degrees. If the angles span exactly
        /// one full turn, a Circle is added instead.
        /// </summary>
        public EntityObject AddArc(Vector3 Center, double Radius, double StartAngle, double EndAngle, short ACIColor = AciColor.ByLayerColor, string LayerName = "", string LineTypeName = "")
        {
            // Angles equal to eight decimal places would give an empty arc, so null is returned
            // before anything else is done.
            if (Math.Round(StartAngle - EndAngle, 8) == 0) return null;

            EntityObject entity = null;
            if (m_DXFdoc == null) return null;
            if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
            if (LineTypeName == "" || LineTypeName == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;
            if (m_DXFdoc.Layers[LayerName] == null) LayerName = m_DXFdoc.CurrentLayer;
            if (m_DXFdoc.Linetypes[LineTypeName] == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;

            // This increment happens on every path past the checks above, including the Circle
            // branch, which never uses the value.
            Global.handleValue++;
            if (m_DXFdoc != null)
            {

                // Only a difference of exactly 360 in size, for example 0 and 360 or 90 and -270,
                // takes the Circle branch. A difference of 720 is still built as an Arc.
                if (Math.Abs(StartAngle - EndAngle) != 360)
                {
                    LorveLia.Entities.Arc obj = new LorveLia.Entities.Arc();
                    obj.Handle = Global.handleValue.ToString("X");
                    obj.Center = Center;
                    obj.Radius = Radius;
                    obj.StartAngle = StartAngle;
                    obj.EndAngle = EndAngle;
                    obj.Color = AciColor.FromCadIndex(ACIColor);
                    obj.Thickness = m_DXFdoc.CurrentThickness;
                    obj.Layer = m_DXFdoc.Layers[LayerName];
                    obj.LinetypeScale = m_DXFdoc.CurrentLineTypeScale;
                    obj.Linetype = m_DXFdoc.Linetypes[LineTypeName];

                    if (obj.Lenght == 0) return entity;


                    if (Global.StopBeforeDrawingChangedEvent == false) myDXF.OnBeforeDrawingChanged();
                    m_DXFdoc.AddEntity(obj);
                    OnDrawingChanged();

                    entity = obj;
                }
                else
                {
                    // The full-turn case becomes a plain Circle with the same center, radius and
                    // styling. It carries no handle from the counter.
                    LorveLia.Entities.Circle circle = new LorveLia.Entities.Circle();
                    circle.Center = Center;
                    circle.Radius = Radius;
                    circle.Color = AciColor.FromCadIndex(ACIColor);
                    circle.Thickness = m_DXFdoc.CurrentThickness;
                    circle.Layer = m_DXFdoc.Layers[LayerName];
                    circle.LinetypeScale = m_DXFdoc.CurrentLineTypeScale;
                    circle.Linetype = m_DXFdoc.Linetypes[LineTypeName];

                    if (Global.StopBeforeDrawingChangedEvent == false) myDXF.OnBeforeDrawingChanged();
                    m_DXFdoc.AddEntity(circle);
                    OnDrawingChanged();

                    entity = circle;
                }
            }
            return entity;
        }

        /// <summary>
        /// Adds the arc that passes through three points. The center and both angles are computed
        /// from the XY coordinates.
        /// </summary>
        public EntityObject AddArc(Vector3 StartPoint, Vector3 MiddlePoint, Vector3 EndPoint, short ACIColor = AciColor.ByLayerColor, string LayerName = "", string LineTypeName = "")
        {
            EntityObject entity = null;
            if (m_DXFdoc == null) return null;
            if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
            if (LineTypeName == "" || LineTypeName == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;
            if (m_DXFdoc.Layers[LayerName] == null) LayerName = m_DXFdoc.CurrentLayer;
            if (m_DXFdoc.Linetypes[LineTypeName] == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;

            Global.handleValue++;

            if (m_DXFdoc != null)
            {
                Vector3 center = MathHelper.CircleCenterFrom3Points(StartPoint.ToVector2(), MiddlePoint.ToVector2(), EndPoint.ToVector2()).ToVector3();
                // As in the three-point circle, the radius is the 3D distance from the center to
                // StartPoint.
                double radius = Vector3.Distance(center, StartPoint);
                double startAngle, endAngle;
                // The helper receives all three points, so MiddlePoint takes part in computing the
                // start and end angles.
                MathHelper.ArcAnglesFrom3Points(StartPoint.ToVector2(), MiddlePoint.ToVector2(), EndPoint.ToVector2(), out startAngle, out endAngle);

                LorveLia.Entities.Arc arc = new LorveLia.Entities.Arc();
                arc.Handle = Global.handleValue.ToString("X");
                arc.Center = center;
                arc.Radius = radius;
                arc.StartAngle = startAngle;
                arc.EndAngle = endAngle;
                arc.Color = AciColor.FromCadIndex(ACIColor);
                arc.Thickness = m_DXFdoc.CurrentThickness;
                arc.Layer = m_DXFdoc.Layers[LayerName];
                arc.LinetypeScale = m_DXFdoc.CurrentLineTypeScale;
                arc.Linetype = m_DXFdoc.Linetypes[LineTypeName];

                // A zero-length result, for example from coincident points, returns null; the
                // handle number has already been used up.
                if (arc.Lenght == 0) return entity;

                if (Global.StopBeforeDrawingChangedEvent == false) myDXF.OnBeforeDrawingChanged();
                m_DXFdoc.AddEntity(arc);
                OnDrawingChanged();

                entity = arc;
            }
            return entity;
        }

        /// <summary>
        /// Adds a lightweight polyline built from the given vertex list. It uses the current
        /// elevation and thickness and one width for both the start and the end.
        /// </summary>
        public EntityObject AddLightWeightPolyline(List<LwPolylineVertex> Vertexes, bool Closed = true, double Width = 0, short ACIColor = AciColor.ByLayerColor, string LayerName = "", string LineTypeName = "")
        {
            EntityObject entity = null;
            // An empty list or a single vertex cannot form a segment, so null is returned before
            // the document is even checked.
            if (Vertexes.Count <= 1) return entity;

            if (m_DXFdoc == null) return null;
            if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
            if (LineTypeName == "" || LineTypeName == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;
            if (m_DXFdoc.Layers[LayerName] == null) LayerName = m_DXFdoc.CurrentLayer;
            if (m_DXFdoc.Linetypes[LineTypeName] == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;

            if (m_DXFdoc != null)
            {
                LorveLia.Entities.LwPolyline obj = new LorveLia.Entities.LwPolyline(Vertexes);
                obj.Elevation = m_DXFdoc.CurrentElevation;
                obj.Thickness = m_DXFdoc.CurrentThickness;
                obj.Color = AciColor.FromCadIndex(ACIColor);
                obj.StartWidth = Width;
                obj.EndWidth = Width;
                obj.LinetypeScale = m_DXFdoc.CurrentLineTypeScale;
                obj.Layer = m_DXFdoc.Layers[LayerName];
                obj.Linetype = m_DXFdoc.Linetypes[LineTypeName];
                // Closed is applied only when the polyline is not already closed, so passing false
                // never opens a polyline that is closed already. Note that the default for Closed
                // is true.
                if (obj.IsClosed == false) obj.IsClosed = Closed;
                // A zero total length, for example when all vertices are the same point, returns
                // null.
                if (obj.Lenght == 0) return entity;

                if (Global.StopBeforeDrawingChangedEvent == false) myDXF.OnBeforeDrawingChanged();
                m_DXFdoc.AddEntity(obj);
                OnDrawingChanged();

                entity = obj;
            }
            return entity;
        }

        /// <summary>
        /// Adds a spline through its control points. Closed is written both to IsClosed and to
        /// Flags.
        /// </summary>
        public EntityObject AddSpline(List<SplineVertex> ControlPoints, bool Closed = true, short ACIColor = AciColor.ByLayerColor, string LayerName = "", string LineTypeName = "")
        {

            EntityObject entity = null;

            if (m_DXFdoc == null) return null;
            if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
            if (LineTypeName == "" || LineTypeName == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;
            if (m_DXFdoc.Layers[LayerName] == null) LayerName = m_DXFdoc.CurrentLayer;
            if (m_DXFdoc.Linetypes[LineTypeName] == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;

            if (m_DXFdoc != null)
            {
                LorveLia.Entities.Spline obj = new LorveLia.Entities.Spline(ControlPoints);
                obj.Color = AciColor.FromCadIndex(ACIColor);
                obj.LinetypeScale = m_DXFdoc.CurrentLineTypeScale;
                obj.Layer = m_DXFdoc.Layers[LayerName];
                obj.Linetype = m_DXFdoc.Linetypes[LineTypeName];
                obj.IsClosed = Closed;
                // When Closed is true, Flags is set to exactly SplinetypeFlags.Closed, which
                // replaces any other flag bits already on the spline. When Closed is false, Flags
                // is left unchanged.
                if (Closed) obj.Flags = SplinetypeFlags.Closed;
                // The spline's length is judged by turning it into a polyline with the argument
                // 100 and measuring that polyline. A zero result rejects the spline.
                if (obj.ToPolyline(100).Lenght == 0) return entity;

                if (Global.StopBeforeDrawingChangedEvent == false) myDXF.OnBeforeDrawingChanged();
                m_DXFdoc.AddEntity(obj);
                OnDrawingChanged();

                entity = obj;
            }
            return entity;
        }


        /// <summary>
        /// Adds a polyline whose type flags are chosen from Closed before the width, elevation,
        /// thickness and styling are set.
        /// </summary>
        public EntityObject AddPolyline(List<PolylineVertex> Vertexes, bool Closed = true, double Width = 0, short ACIColor = AciColor.ByLayerColor, string LayerName = "", string LineTypeName = "")
        {
            EntityObject entity = null;

            if (m_DXFdoc == null) return null;
            if (LayerName == "" || LayerName == null) LayerName = m_DXFdoc.CurrentLayer;
            if (LineTypeName == "" || LineTypeName == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;
            if (m_DXFdoc.Layers[LayerName] == null) LayerName = m_DXFdoc.CurrentLayer;
            if (m_DXFdoc.Linetypes[LineTypeName] == null) LineTypeName = m_DXFdoc.CurrentLineTypeName;

            if (m_DXFdoc != null)
            {
                PolylineTypeFlags flags = PolylineTypeFlags.OpenPolyline;
                // The flag value is the one whose name covers closed polylines and polygon meshes;
                // for a plain polyline it marks the polyline as closed.
                if (Closed) flags = PolylineTypeFlags.ClosedPolylineOrClosedPolygonMeshInM;

                LorveLia.Entities.Polyline obj = new LorveLia.Entities.Polyline(Vertexes);
                obj.Flags = flags;
                obj.Elevation = m_DXFdoc.CurrentElevation;
                obj.Thickness = m_DXFdoc.CurrentThickness;
                obj.Color = AciColor.FromCadIndex(ACIColor);
                obj.StartWidth = Width;
                obj.EndWidth = Width;
                obj.Layer = m_DXFdoc.Layers[LayerName];
                obj.Linetype = m_DXFdoc.Linetypes[LineTypeName];
                obj.LinetypeScale = m_DXFdoc.CurrentLineTypeScale;

                // As in the lightweight version, IsClosed is only switched on here and never
                // switched off.
                if (obj.IsClosed == false) obj.IsClosed = Closed;
                if (obj.Lenght == 0) return entity;

                if (Global.StopBeforeDrawingChangedEvent == false) myDXF.OnBeforeDrawingChanged();
                m_DXFdoc.AddEntity(obj);
                OnDrawingChanged();

                entity = obj;
            }
            return entity;
        }

        /// <summary>
        /// Looks up a hatch pattern by name and passes it to the overload that takes a HatchPattern
        /// object.
        /// </summary>
        public EntityObject AddHatch(string PatternName, List<EntityObject> Boundary, List<EntityObject> HollowBoundary = null, double Rotation = 0.0, double Scale = 1.0, short ACIColor = AciColor.ByLayerColor, string LayerName = "", string LineTypeName = "")
        {
            // An empty name returns null at once.
            if (PatternName == "") return null;

            HatchPattern objPattern = new HatchPattern("");
            // The name is upper-cased before the lookup, so "net" and "NET" find the same pattern.
            objPattern = HatchPattern.HatchPatternFromName(PatternName.ToUpper());
            // An unknown pattern name returns null, and no hatch is built.
            if (objPattern == null) return null;

            return AddHatch(objPattern, Boundary, HollowBoundary, Rotation, Scale, ACIColor, LayerName, LineTypeName);
        }
        #endregion Adding entities

        #endregion Methods
    }
    #endregion LorveLia
}
