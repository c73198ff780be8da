namespace cJkBasicObject
{
    public enum DataType
    {
        cBrief,
        cDept,
        cDeptProject,
        cPrice,
        cRbond,
        cReTask,
        cTask,
        cTaskWork,
    }
}
