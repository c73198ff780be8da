namespace cJkBasicObject
{
    /// <summary>单位工程读入的深度（ReadFloorDB 的级别），3 为全部表</summary>
    public enum cEnumDBContain
    {
        eAllTable = 3,
    }
}
