namespace cJkBasicObject
{
    /// <summary>A unit project's own settings that a library reads (cValidFloor.UserConfigte).</summary>
    public enum FloorVariable
    {
        混凝土强度等级,
        预拌混凝土及砂浆强度等级,
        清单专业,
    }
}
