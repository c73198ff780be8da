namespace cJkBasicObject
{
    /// <summary>How a division's fees are entered.</summary>
    public enum EInputType
    {
        I,
        E,
        M,
    }
}
