using System;

namespace LorveLia
{
    /// <summary>Pen style and colour of rubber band lines.</summary>
    public enum RubberBandType { Solid, Dashed, Dot, EntityColor, CurrentColor }

    /// <summary>Object snap modes; combine them with |.</summary>
    [Flags]
    public enum ObjectOsnapTypeFlags
    {
        None = 0,
        Endpoint = 1,
        Midpoint = 2,
        Center = 4,
        Node = 8,
        Quadrant = 16,
        Intersection = 32,
        Insertion = 64,
        Perpendicular = 128,
        Tangent = 256,
        Nearest = 512,
        GeometricCenter = 1024,
        Vertex = 2048
    }

    public enum PlotRenderingType { Color, GrayScale, Monochrome }

    public enum PlotUnitsType { Millimeters, Inchs }

    public enum PlotOrientationType { Portrait, Landscape }

    public enum PlotModeType { Display, Extents, Limits, Window, Centered }

    public enum RenderingType { WireFrame, Normal, Hidden, Shaded, ShadedEdges, ShadedAndEdges, RenderWithoutHiddenSurfaces }

    public enum MouseWheelBehaviorType { Zoom, None }

    public enum GridDisplayType { Normal, InsideDrawingLimits }

    public enum CustomCursorType
    {
        None,
        CrossHair,
        CrossHairQuestionMark,
        CrossHairCircle,
        CrossHairCircleQuestionMark,
        CrossHairSquare,
        CrossHairSquareQuestionMark,
        CrossHairObjectSnap,
        CrossHairObjectSnapQuestionMark
    }

    /// <summary>Kinds of elements drawn on top of the drawing (DrawLine, DrawText...).</summary>
    [Flags]
    public enum DrawElementsType
    {
        Points = 1,
        Lines = 2,
        Circles = 4,
        Arcs = 8,
        Polygons = 16,
        Texts = 32,
        Images = 64,
        All = Points | Lines | Circles | Arcs | Polygons | Texts | Images
    }

    /// <summary>Units of the width/height written in an SVG file.</summary>
    public enum SVGUnits { Pixel, Millimeter, Centimeter, Inch, Point }

    public enum PredefinedViewType { Top, Bottom, Left, Right, Front, Back, SW_Isometric, SE_Isometric, NE_Isometric, NW_Isometric }

    /// <summary>Error numbers passed to ErrorEventArgs by the file readers.</summary>
    public enum ErrorType { OpenError = 1, WrongFormat = 2, ReadError = 3 }

    /// <summary>Error numbers passed to ErrorEventArgs by the drawing methods (names as the code spells them).</summary>
    public enum DxfErrorEventCodes { TextStyleAlreadeExist = 101, LayerAlreadeExist = 102, BlockNotFound = 103 }
}
