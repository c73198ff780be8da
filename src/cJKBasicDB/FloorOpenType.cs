namespace cJKBasicDB
{
    public enum FloorOpenType
    {
        CalFactor,
    }
}
