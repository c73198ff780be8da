namespace cJkBasicObject
{
    /// <summary>How a floor's data is opened (also called FloorOpenType, LoadMode, OpenMode, tagOpenType and cOpenOrAdd); from 3 up the floor's libraries are bound on reading.</summary>
    public enum OpenBudgetType
    {
        open_nomal = 0,
        odbNew = 1,
        cOnline = 2,
        Form = 3,
        CalFactor = 4,
        OpenMDB_System = 6,
    }
}
