namespace cJkBasicObject
{
    /// <summary>The kind of a budget node as its pStype number: the root, a unit table, then parts and bill items above.</summary>
    public enum EnumDeptType
    {
        dtnRoot = 0,
        dtnTable = 1,
    }
}
