namespace LorveLia
{
    /// <summary>World (WCS) or object (OCS, defined by a normal) coordinates.</summary>
    public enum CoordinateSystem
    {
        World = 0,
        Object = 1
    }
}
