/*
 * Values 0 to 5 run without gaps, then eDJ jumps to 10 and leaves 6 to 9 unnamed.
 */
namespace cJkBasicObject
{
    /// <summary>资源类别：人工、材料、机械、主材、设备、外加剂、其它（定价）</summary>
    public enum cEnumResType
    {
        eRG = 0,
        eCL = 1,
        eJX = 2,
        eZC = 3,
        eSB = 4,
        eWJJ = 5,
        eDJ = 10,
    }
}
