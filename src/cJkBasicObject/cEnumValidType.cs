/*
 * Two members, 0 and 10, and the default value equals eBudget.
 */
namespace cJkBasicObject
{
    /// <summary>单位工程的计算类别：预算；网络连接及以上不重编资源号</summary>
    public enum cEnumValidType
    {
        eBudget = 0,
        eWEBConnect = 10,
    }
}
