using VelbeRa;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using LorveLia.Entities;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using LorveLia.Blocks;
using LorveLia.Objects;
using LorveLia.Tables;
using LorveLia.Collections;

namespace LorveLia
{
    using Collections;
    using Entities;
    using Tables;
    using Blocks;
    using DXFLinetype = Tables.Linetype;

    /// <summary>
    /// This control provide fast and easy approach to display, read, write, capture, manipulate DXF and MDXF files in any custom application.
    /// </summary>
    public partial class LorveLiaControl : UserControl
    {
        #region Constants

        private   PointShapeEnum ShowRubberGrabType;
        /// <summary>
        /// Static, so a single flag is shared by every instance of the control.
        /// </summary>
        private   static bool StopDrawingEvent=false;
        private float VisibleClipBoundsWidth;  

        private   bool dontDisplayAfterRead = false;
        private   CustomCursorType m_CustomCursor;
        private   Color m_CustomCursorColor;
        double diagVideo = 0.0;
        DateTime StartTime;
        DateTime EndTime;
        private   ObjectOsnapTypeFlags m_ObjectOsnapMode;
        private   bool m_HighlightNotContinuous = false;

        private   double BlockRotationInit = 0;
        List<LorveLia.Entities.EntityObject> m_HighLightedEntities = new List<LorveLia.Entities.EntityObject>();

        internal   bool IsRegistered=false;  

        internal   bool IsDebugMode = false; 
        internal   bool DebuggerIsAttached = false;  
       
        private Matrix trans = Matrix.Identity;

        private Vector3 globalNormal = Vector3.UnitZ;

        /// <summary>
        /// Starts as NaN rather than zero, so it cannot be confused with a real point, including
        /// the origin.
        /// </summary>
        private   Vector2 m_LastWCSpoint = Vector2.NaN;
        private   Vector2 m_CurrentWCSpoint = new Vector2();
        private   Vector2 m_CurrentWCSpointNoSnap = new Vector2();

        internal   DxfDocument m_DXFdoc;

        /// <summary>
        /// Captured once when the control is created, so a later change of the current culture does
        /// not affect this separator.
        /// </summary>
        private readonly char decimalSeparetor = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.ToCharArray()[0];

        private   Vector2 m_LowerLeftCorner = Vector2.Zero;
        private   Vector2 m_UpperRightCorner = Vector2.Zero;
        /// <summary>
        /// Class that holds the information of the points, used to redraw the point faster.
        /// </summary>
        private readonly List<_Point> DrawPoints = new List<_Point>();
        /// <summary>
        /// Class that holds the information of the lines, used to redraw the lines faster.
        /// </summary>
        private readonly List<_Line> DrawLines = new List<_Line>();
        /// <summary>
        /// Class that holds the information of the circles, used to redraw the circles faster.
        /// </summary>
        private readonly List<_Circle> DrawCircles = new List<_Circle>();
        /// <summary>
        /// Class that holds the information of the arcs, used to redraw the arcs faster.
        /// </summary>
        private readonly List<_Arc> DrawArcs = new List<_Arc>();
        /// <summary>
        /// Class that holds the information of the polylines, used to redraw the filled polylines faster.
        /// </summary>
        private readonly List<_Polygon> DrawPolygons = new List<_Polygon>();
        /// <summary>
        /// Class that holds the information of the texts, used to redraw the texts faster.
        /// </summary>
        private readonly List<_Text> DrawTexts = new List<_Text>();
        private readonly List<_Image> DrawImages = new List<_Image>();

        private readonly List<_Face3D> Face3Ds = new List<_Face3D>();

        /// <summary>
        /// Identity, so an untouched block transform maps points onto themselves.
        /// </summary>
        private Matrix BlockTrans = Matrix.Identity;
        private Matrix BlockTransInit = Matrix.Identity;
        private Vector3 BlockPos = Vector3.Zero;
        private Vector3 DimensionPos = Vector3.Zero;
        private Vector3 BlockPosInit = Vector3.Zero;
        /// <summary>
        /// A unit scale on all three axes, so the initial block scale leaves coordinates unchanged.
        /// </summary>
        private Vector3 BlockScaleInit = new Vector3(1, 1, 1);
       
        private Matrix BlockNormal = Matrix.Identity;

        private Vector3 ViewDirection = Vector3.UnitZ;

        private   readonly string m_Version = "";
        private   Vector3 RotCenter = Vector3.Zero;

        private   double RotX = 0, RotY = 0, RotZ = 0;

        private   float m_ZoomInOutPercent = 25.0f;
        private   bool m_ShowAxes = true;
        private   bool m_ShowBasePoint = false;
        private   bool m_ShowLimits = false;
        private   bool m_ShowExtents = false;
        private   Vector2 m_Base = Vector2.Zero;


        private bool forceColor = false;


        /// <summary>
        /// Unit scale, the neutral value for the current block scale.
        /// </summary>
        private Vector3 BlockScale = new Vector3(1, 1, 1);

        private   bool m_HighlightGrabPointsOnHover;

        private   bool m_ObjectSnap;

        private   int m_CursorSelectionSize = 3;
        private   int m_GrabPointsSize = 8;
        private bool isBlockEntity = false;
        private bool isBlockDimensionEntity = false;
        private   double BlockRotation = 0;

        private   Color m_HighlightColor = Color.Red;
        private   Color m_UnconnectedPointsColor = Color.Red;
        private   Color m_HighlightMarkerColor = Color.Yellow;
        private   Color m_HighlightMarkerColor2 = Color.Magenta;
        private   Color m_HighlightGrabPointsOnHoverColor = Color.FromArgb(0, 163, 0);
        private   Color m_AxesColor = Color.Red;
        private   Color m_GridColor = Color.FromArgb(38, 45, 55);
        private   Color m_AxisXColor = Color.FromArgb(72, 38, 43);
        private   Color m_AxisYColor = Color.FromArgb(34, 102, 39);
        private   Color m_AxisZColor = Color.FromArgb(32, 35, 175);

        private   bool m_AntiAlias;
        private   RenderingType m_Rendering;
        private   GridDisplayType m_GridDisplay;
        private   bool m_ShowGridRuler = false;
        private   bool m_HighlightEntityOnHover;

        /// <summary>
        /// The pan and zoom methods uses this bitmap to draw the entities faster.
        /// </summary>
        private   Bitmap m_Image;

        private   float psize = 0.1f;

        private   PlotRenderingType m_PlotRendering = PlotRenderingType.Monochrome;
        private   PlotModeType m_PlotMode = PlotModeType.Extents;
        private   PlotOrientationType m_PlotOrientation = PlotOrientationType.Landscape;
        private   MouseWheelBehaviorType m_MouseWheelBehavior = MouseWheelBehaviorType.Zoom;
        private   PlotUnitsType m_PlotUnits;
        /// <summary>
        /// Defines the bottom margin.
        /// </summary>
        private   float m_PlotMarginBottom;
        /// <summary>
        /// Defines the left margin.
        /// </summary>
        private   float m_PlotMarginLeft;
        /// <summary>
        /// Defines the right margin.
        /// </summary>
        private   float m_PlotMarginRight;
        /// <summary>
        /// Defines the top margin.
        /// </summary>
        private   float m_PlotMarginTop;
        /// <summary>
        /// Defines the plot aspect ratio.
        /// </summary>
        private   float m_PlotAspectRatio = 1.0f;
        private   float m_PlotScale = 1.0f;
        private   Vector2 m_PlotOffset = Vector2.Zero;
        /// <summary>
        /// Defines the pen width to use while printing or saving as bitmap inside custom regions.
        /// </summary>
        private   float m_PlotPenWidth;

        /// <summary>
        /// In GDI+ a pen of width 0 always draws one device pixel wide, whatever the current
        /// transform.
        /// </summary>
        private Pen myPen = new Pen(Color.White, 0.0f);
        private double pointsize = 1.0;

        private float ZoomFactor = 1.0f;

        private bool OnPrinting = false;
        private bool OnEffectivePlot = false;
        private string m_FileName;

        /// <summary>
        /// Minimum starts at +1e20 and maximum at -1e20, so the first point compared replaces both;
        /// while min is still greater than max, no point has been taken in.
        /// </summary>
        private Vector3 MinExtPoint = new Vector3(1.0e+20, 1.0e+20, 1.0e+20);
        private Vector3 MaxExtPoint = new Vector3(-1.0e+20, -1.0e+20, -1.0e+20);

        /// <summary>
        /// Same empty-range start as the extents above.
        /// </summary>
        private Vector3 MinPoint = new Vector3(1.0e+20, 1.0e+20, 1.0e+20);
        private Vector3 MaxPoint = new Vector3(-1.0e+20, -1.0e+20, -1.0e+20);

        //
        // Summary:
        //     Gets or sets extent points for block insert
        private Vector3 MinPointIns = new Vector3(1.0e+20, 1.0e+20, 1.0e+20);
        private Vector3 MaxPointIns = new Vector3(-1.0e+20, -1.0e+20, -1.0e+20);
        readonly List<_Views> viste = new List<_Views>();

        readonly List<PointF> Squares = new List<PointF>();
        readonly List<PointF> SquaresHighLight = new List<PointF>();

        private float xz, yz, xt, yt;
        private   Graphics ctlGraphics;

        private   bool OnMemVista = false;

        /// <summary>
        /// Starts at -1, which comes before the first index of viste.
        /// </summary>
        int visteIndex = -1;

        private   bool OnZoomPan = false;
        float Pwidth;

        #endregion
        /// <summary>
        /// Static and hidden from the designer and from IntelliSense; it holds the instance chosen
        /// in the constructor.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal static LorveLiaControl myDXF = null;

        #region Global Externals

        private   bool EnanceEntity;
        private   bool OnHighLight = false;
        private   bool OnAddEntity = false;
        private   Lineweight DimLineWeight = Lineweight.Default;
        private   bool m_HighlightSquares = false;

        private   string EntityUnderHandle = "";
        private   LorveLia.Entities.EntityObject EntityUnder;

        private   bool flagOsnapPoint;
        private   Vector2 NearestOsnapPoint = Vector2.NaN;
        /// <summary>
        /// The explode mline in get entities.
        /// </summary>
        private bool explodeMlineInGetEntities;
        /// <summary>
        /// All timers start at zero until a draw, plot, read or write is measured.
        /// </summary>
        private   System.TimeSpan m_DrawTime = new TimeSpan(0, 0, 0);
        private   System.TimeSpan m_PlotTime = new TimeSpan(0, 0, 0);
        private   System.TimeSpan m_ReadTime = new TimeSpan(0, 0, 0);
        private   System.TimeSpan m_WriteTime = new TimeSpan(0, 0, 0);
        /// <summary>
        /// The distribution code.
        /// </summary>
        private string m_DistributionCode = "";
        /// <summary>
        /// List of allowed keys to read dxf file faster.
        /// </summary>
        private readonly List<string> nc1keys = new List<string>();

        private List<osnapSymbols> _osnapSymbols = new List<osnapSymbols>();

        private Pen RubberPen;
        private List<LorveLia.Entities.EntityObject> RubberEntities = new List<LorveLia.Entities.EntityObject>();

        private Vector2 RubberPosition;

        private ShowRubberBandTypeEnum ShowRubberBandType;
        private Color? RubberFillColor;
        private System.Drawing.Point[] pPol = new System.Drawing.Point[0];
        private bool RubberClosed;

        private   Bitmap myBitmap = new Bitmap(200, 100);

        private bool keepLine = false;
        private float myWidth = 0.0f;

        private   Color BlockColor;
        private Color BlockDimensionColor;

        private readonly List<string> ACISlines = new List<string>();
        // It's show the edges of the hatch, use for debugging.
        private readonly List<_Line> HatchEdges = new List<_Line>();

        bool RootLayerLocked = false;
        private   AciColor RootBlockColor = AciColor.ByLayer;

        /// <summary>
        /// Float bounds use the same inverted start, here ±10000000, so the first compared value
        /// replaces each one.
        /// </summary>
        float minX2 = 10000000.0f;
        float minY2 = 10000000.0f;
        float maxX2 = -10000000.0f;
        float maxY2 = -10000000.0f;

        private System.ComponentModel.IContainer components;
        #endregion

        #region Globalization

        /// <summary>
        /// Gets or sets the list of layers that need to show different linetype
        /// </summary>
        public List<Layer> HighlightNotContinuousLayersList = new List<Layer>();
        /// <summary>
        /// Gets or sets the color palette dialog's title.
        /// </summary>
        public string ColorPaletteDialogText = "Select Color";
        /// <summary>
        /// Gets or sets the color palette dialog's first button text.
        /// </summary>
        public string ColorPaletteDialogButtoOkText = "Ok";
        /// <summary>
        /// Gets or sets the color palette dialog's second button text.
        /// </summary>
        public string ColorPaletteDialogButtonCancelText = "Cancel";
        /// <summary>
        /// Gets or sets the color palette dialog's 'Index Color' label text.
        /// </summary>
        public string ColorPaletteDialogLabelIndexColor = "Index color";
        /// <summary>
        /// Gets or sets the color palette dialog's 'RGB color' label text.
        /// </summary>
        public string ColorPaletteDialogLabelRGB = "Red, Green, Blue";
        /// <summary>
        /// Gets or sets the color palette dialog's 'True color' label text.
        /// </summary>
        public string ColorPaletteDialogLabelColor = "Color";
        /// <summary>
        /// Gets or sets the object properties form title.
        /// </summary>
        public string PropertiesDialogText = "Object Properties";
        /// <summary>
        /// Gets or sets the drawing information dialog title.
        /// </summary>
        public string DrawingInfoDialogText = "Drawing Information";
        /// <summary>
        /// Gets or sets the layer properties dialog title.
        /// </summary>
        public string LayersDialogText = "Layers";
        /// <summary>
        /// Gets or sets the layer properties dialog's first button text.
        /// </summary>
        public string LayersDialogButtoOkText = "Ok";
        /// <summary>
        /// Gets or sets the layer properties dialog's second button text.
        /// </summary>
        public string LayersDialogButtonCancelText = "Cancel";
        /// <summary>
        /// Gets or sets the layer properties dialog's button headers text.
        /// </summary>
        public string[] LayersDialogButtonHeaderTexts = new string[10] { "Status", "Name", "On", "Freeze", "Lock", "Plot", "Color", "Linetype", "Lineweight", "Transparency" };
        /// <summary>
        /// Gets or sets the layer properties dialog's New Button Textr.
        /// </summary>
        public string LayersDialogButtonNewText = "New";
        /// <summary>
        /// Gets or sets the drawing units dialog title.
        /// </summary>
        public string DrawingUnitsDialogText = "Drawing Units";
        /// <summary>
        /// Gets or sets the drawing units dialog's first button text.
        /// </summary>
        public string DrawingUnitsDialogButtoOkText = "Ok";
        /// <summary>
        /// Gets or sets the drawing units dialog's second button text.
        /// </summary>
        public string DrawingUnitsDialogButtonCancelText = "Cancel";
        /// <summary>
        /// Gets or sets the drawing units dialog's 'Length' label text.
        /// </summary>
        public string DrawingUnitsDialogLengthText = "Length";
        /// <summary>
        /// Gets or sets the drawing units dialog's 'Angle' label text.
        /// </summary>
        public string DrawingUnitsDialogAngleText = "Angle";
        /// <summary>
        /// Gets or sets the drawing units dialog's 'Type' label text.
        /// </summary>
        public string DrawingUnitsDialogTypeText = "Type";
        /// <summary>
        /// Gets or sets the drawing units dialog's 'Precision' label text.
        /// </summary>
        public string DrawingUnitsDialogPrecisionText = "Precision";
        /// <summary>
        /// Gets or sets the drawing units dialog's unit types text.
        /// </summary>
        public string[] DrawingUnitsDialogLengthTypes = new string[6] { "Architectural", "Decimal", "Engineering", "Fractional", "Scientific", "Windows desktop" };
        /// <summary>
        /// Gets or sets the drawing units dialog's angle unit types text.
        /// </summary>
        public string[] DrawingUnitsDialogAngleTypes = new string[5] { "Decimal degrees", "Degrees/Minutes/Seconds", "Gradians", "Radians", "Surveyor's units" };

        #endregion

        #region Constructors

        /// <summary>
        /// Initialize class constructor.
        /// </summary>
        public LorveLiaControl()
        {
            InitializeComponent();

            base.BackColor = Color.FromArgb(33, 40, 48);
            base.ForeColor = Color.White;
            // This must follow the ForeColor assignment; placed earlier it would copy the
            // inherited fore colour instead of white.
            CustomCursorColor = ForeColor;

            // Only the first control constructed is stored; later instances leave myDXF pointing
            // at that first one.
            if (myDXF == null)
                myDXF = this;

            this.m_Version = Assembly.GetExecutingAssembly().GetName().Version.Major.ToString() + "." + Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString() + "." + Assembly.GetExecutingAssembly().GetName().Version.Build.ToString() + "." + Assembly.GetExecutingAssembly().GetName().Version.Revision.ToString();

            DebuggerIsAttached = false;
            // Both flags are set from a single Debugger.IsAttached check, so they always agree
            // after construction; the licence block below runs only when a debugger is attached.
            if (System.Diagnostics.Debugger.IsAttached) { IsDebugMode = true; DebuggerIsAttached = true; } else { IsDebugMode = false; DebuggerIsAttached = false; }

            if (IsDebugMode == true)
            {
                // The product key is trimmed and has its dashes removed before hashing, so keys
                // that differ only in those characters give the same Global.WPK.
                Global.WPK = Global.EncryptMD5CSP((KeyDecoder.GetWindowsProductKeyFromRegistry()).Trim().Replace("-", ""));
                // A failure while reading the disk identifier is swallowed, leaving Global.HDS
                // unchanged; the null and empty checks below then supply a value.
                try
                { Global.HDS = Global.EncryptMD5CSP((Global.HDidentifier()).Trim()); }  // HD Serial
                catch { }
                // Null is folded into empty first so the single empty check on the next line
                // covers both cases.
                if (Global.WPK == null) Global.WPK = "";
                // An empty key is replaced with a fixed constant, so Global.IsRegistered always
                // receives a non-empty Global.WPK.
                if (Global.WPK == "") Global.WPK = "62615C5991E7143630F15E6F832AA6A2";

                if (Global.HDS == null) Global.HDS = "";
                // Same fallback as for Global.WPK, so Global.HDS is never null or empty when
                // Global.IsRegistered runs.
                if (Global.HDS == "") Global.HDS = "62615C5991E7143630F15E6F832AA6A2";

                // This is the only assignment of IsRegistered shown, so without an attached
                // debugger it keeps its false default.
                IsRegistered = Global.IsRegistered(); 
            }
        }
        #endregion


        #region Global Variables

        /// <summary>
        /// Color of the edge of the highlited shape.
        /// </summary>
        private Color m_RubberBandColor = Color.FromArgb(150, 150, 150);
        #endregion


        #region on Size Event


        /// <summary>
        /// With a document loaded a resize only queues a repaint; without one it only updates the
        /// cursor.
        /// </summary>
        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            if (this.m_DXFdoc != null)
            {
                Invalidate();
            }
            else
                SetCursor();
        }

        #endregion
    }
}
