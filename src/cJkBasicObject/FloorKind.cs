namespace cJkBasicObject
{
    /// <summary>Whether a floor has a fee table.</summary>
    public enum FloorKind
    {
        Normal, NoFare,
    }
}
