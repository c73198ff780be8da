namespace cJkBasicObject
{
    /// <summary>Where a floor's data comes from.</summary>
    public enum EnmDataBaseType
    {
        File, Project,
    }
}
