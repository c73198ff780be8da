namespace cJkBasicObject
{
    /// <summary>The kind of a user variable table.</summary>
    public enum EnumDataVariableType
    {
        vtnPublicResource = 1,
    }
}
