namespace cJkBasicObject
{
    /// <summary>The state of fetching a node's fees; Getting must be fetched, GettedOk is done.</summary>
    public enum EnumFareOperater
    {
        fopGetting = 1, fopGettedOk = 2,
    }
}
