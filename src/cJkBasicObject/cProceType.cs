namespace cJkBasicObject
{
    /// <summary>The kind of a stage: work done, a period, or a department project.</summary>
    public enum cProceType
    {
        Workload, Period, Dept,
    }
}
