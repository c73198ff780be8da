namespace cJkBasicObject
{
    /// <summary>How a budget node is added to a floor (also called cDataType, EditUseType and AddNodeType).</summary>
    public enum DataType
    {
        cʰ1 = 1, cʰ2 = 2, cʰ4 = 4, cʰ5 = 5, cʰ7 = 7, cʰ9 = 9, cʰb = 11, cʰc = 12, cʰd = 13, cʰ2a = 42,
        cDept = 20, cDeptProject, cTask, cRbond, cReTask, cBrief, cPrice, cTaskWork, p_copy, o_EditUse_EditHeavyShow, o_EditUse_Edit_EP,
        cDataMine = cʰ1, 费用项 = cʰ1, cLock = cʰ5, DeptChild = cʰ4, 定额 = cTaskWork, TaskChild = cDept, o_EditUse_AddTask = cDept,
        o_EditUse_移動工程 = cDeptProject, o_EditUse_拷貝複製 = cTask,
    }
}
