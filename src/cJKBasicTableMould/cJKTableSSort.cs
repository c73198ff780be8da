namespace cJKBasicTableMould
{
    public enum cJKTableSSort
    {
        Null,
        FeeFlag,
        FlowStep,
    }
}
