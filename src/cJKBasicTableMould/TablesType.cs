namespace cJKBasicTableMould
{
    /// <summary>Kind of a library table (DefRationPath.FileType, catalog kind); the other names the code uses are aliases.</summary>
    public enum TablesType
    {
        All = Null,
        Null = 0,
        Rate = 1,
        Fare = 2,
        Valuate = 4,
        pExpert = 11,
        CloudList = 15,
        Resource = 56,
        FeeFlag = 80,
        FlowStep = 81,
        NULL = Null,
        不限类型 = Null,
        EquipQuery = Rate,
        ItemTask = Fare,
        TaskTable = Fare,
        MaterialTable = Resource,
    }
}
