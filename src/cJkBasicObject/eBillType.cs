namespace cJkBasicObject
{
    /// <summary>Kind of a bill item (cDept.BillType).</summary>
    public enum eBillType
    {
        Concept = 1,
    }
}
