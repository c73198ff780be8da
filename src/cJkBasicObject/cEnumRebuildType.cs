/*
 * Members are 1 and 2 with no zero member, so the default value matches neither.
 */
namespace cJkBasicObject
{
    /// <summary>子目重算标志：重新分析人材机、重新计算取费</summary>
    public enum cEnumRebuildType
    {
        eReAnalyLab = 1,
        eTskGetFeiProject = 2,
    }
}
