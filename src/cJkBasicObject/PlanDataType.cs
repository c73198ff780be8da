namespace cJkBasicObject
{
    public enum PlanDataType
    {
        Total,
    }
}
