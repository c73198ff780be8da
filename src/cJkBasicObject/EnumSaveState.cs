/*
 * Ranks a unit's unsaved change as ordered levels with gaps.
 */
namespace cJkBasicObject
{
    /// <summary>保存状态：0 已存，其余按级别递增（6 以上需保存）</summary>
    public enum EnumSaveState
    {
        EmployStore = 0,
        OtherInfo = 3,
        SelfChange = 6,
        NoReckon = 9,
    }
}
