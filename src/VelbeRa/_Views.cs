using LorveLia;

namespace VelbeRa
{
    /// <summary>
    /// Holds one view segment as two 3D points, unlike the screen-space holders.
    /// </summary>
    internal class _Views
    {
        public Vector3 StartPoint;
        public Vector3 EndPoint;
    }
}
