/*
 * Three members numbered 0 to 2, and the default value 0 is eFTNormalPrice.
 */
namespace cJkBasicObject
{
    /// <summary>工程计价方式：正常、加载价、进度（分期）加价</summary>
    public enum cEnumFactType
    {
        eFTNormalPrice = 0,
        eFTLoadPrice = 1,
        eFTSpeedAddPrice = 2,
    }
}
