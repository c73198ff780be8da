namespace cJkBasicObject
{
    /// <summary>Node kinds (pStype) that code compares by name.</summary>
    public static class BudgetType
    {
        public const int Material = 50;
    }
}
