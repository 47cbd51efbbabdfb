namespace LorveLia
{
    /// <summary>Ortho drawing mode ($ORTHOMODE): None = off, On = cursor locked to horizontal/vertical.</summary>
    public enum eOrthoMode
    {
        None = 0,
        On = 1
    }
}
