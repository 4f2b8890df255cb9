namespace RALREVAN.WB
{
    /// <summary>
    /// The eight compass directions, clockwise from North; the values match the art spec's
    /// ProtoCompass8Way, which is cast to this type.
    /// </summary>
    public enum Direction_2D_Compass_8Way
    {
        North,
        NorthEast,
        East,
        SouthEast,
        South,
        SouthWest,
        West,
        NorthWest
    }
}
