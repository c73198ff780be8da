/*
 * Declares a single member with explicit value 1, and other cast integers stay unnamed.
 */
namespace cJkBasicObject
{
    /// <summary>资源节点的数据范围：采集全部子目</summary>
    public enum cEnumDataContain
    {
        eCollectDB = 1,
    }
}
