namespace cJKBasicPart
{
    public enum TablesType
    {
        Null,
        All,
        CloudList,
        EquipQuery,
        FuncAdjustT,
        ItemTask,
    }
}
