namespace cJkBasicObject
{
    /// <summary>The kind of database a paste comes from.</summary>
    public enum ClipDBType
    {
    }
}
