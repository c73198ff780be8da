namespace cJkBasicObject
{
    /// <summary>How a node's fees are calculated.</summary>
    public enum EnumFacType
    {
        facMarketValue,
    }
}
