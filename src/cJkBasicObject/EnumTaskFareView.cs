namespace cJkBasicObject
{
    /// <summary>Which fee view a calculation is for; views before WORK_CLOSE are open work.</summary>
    public enum EnumTaskFareView
    {
        TFV_HISTORY, TFV_TASK_ACCOUNT, TFV_ACCEPT, TFV_PROJECT_WEIGHT, TFV_WORK_CLOSE,
    }
}
