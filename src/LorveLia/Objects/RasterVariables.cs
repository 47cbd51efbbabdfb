using LorveLia.Units;

namespace LorveLia.Objects
{
    /// <summary>RASTERVARIABLES object: drawing-wide image display settings.</summary>
    public partial class RasterVariables : DxfObject
    {
        public RasterVariables() : base("RASTERVARIABLES")
        {
        }

        /// <summary>Show image frames (DXF 70).</summary>
        public bool DisplayFrame { get; set; } = true;

        /// <summary>DXF 71.</summary>
        public ImageDisplayQuality DisplayQuality { get; set; } = ImageDisplayQuality.High;

        /// <summary>Units for inserting images (DXF 72).</summary>
        public ImageUnits Units { get; set; } = ImageUnits.Unitless;
    }
}
