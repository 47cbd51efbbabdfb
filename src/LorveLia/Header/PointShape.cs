namespace LorveLia.Header
{
    /// <summary>Point display mode ($PDMODE): a figure (0-4) plus 32 for a circle and/or 64 for a square.</summary>
    public enum PointShape
    {
        Dot = 0,
        Empty = 1,
        Plus = 2,
        Cross = 3,
        Line = 4,
        CircleDot = 32,
        CircleEmpty = 33,
        CirclePlus = 34,
        CircleCross = 35,
        CircleLine = 36,
        SquareDot = 64,
        SquareEmpty = 65,
        SquarePlus = 66,
        SquareCross = 67,
        SquareLine = 68,
        CircleSquareDot = 96,
        CircleSquareEmpty = 97,
        CircleSquarePlus = 98,
        CircleSquareCross = 99,
        CircleSquareLine = 100
    }
}
