/*
 * One member pinned to 60, and a cast keeps exactly that number.
 */
namespace cJkBasicObject
{
    /// <summary>单位工程设置参数的序号：是否分析（汇总资源时置1）</summary>
    public enum cEnumValid
    {
        eIsAnaly = 60,
    }
}
