/*
 * Single member fixed at 1, so a default of 0 names no member.
 */
namespace cJkBasicObject
{
    /// <summary>进度子过程的类型：分部（分期）</summary>
    public enum cEnumProcessType
    {
        ePart = 1,
    }
}
