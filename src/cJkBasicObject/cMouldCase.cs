namespace cJkBasicObject
{
    /// <summary>A user's lock state on a fee-table node (0 free, 2 and up write-protected, 1000 read-only).</summary>
    public enum cMouldCase
    {
        CASE0 = 0,
        Locked = 2,
        CASE1000 = 1000,
    }
}
