/*
 * Lists sub-item operation modes; CHANGE_RC, value 1, is its one member.
 */
namespace cJkBasicObject
{
    /// <summary>子目操作方式：调整了人材机（换算）</summary>
    public enum cOpMode
    {
        CHANGE_RC = 1,
    }
}
