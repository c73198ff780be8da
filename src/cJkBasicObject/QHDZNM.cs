namespace cJkBasicObject
{
    /// <summary>A library table's type, used through its numbers (0, 1, 2, 11, 15, 56, 70).</summary>
    public enum QHDZNM
    {
    }
}
