namespace cJkBasicObject
{
    /// <summary>The state of a node's fee expressions.</summary>
    public enum EnumFacExpress
    {
        faeNone,
    }
}
