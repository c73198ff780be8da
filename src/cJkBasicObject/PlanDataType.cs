namespace cJkBasicObject
{
    /// <summary>The kind of quantity a plan month holds.</summary>
    public enum PlanDataType
    {
        Total,
    }
}
