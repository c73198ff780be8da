namespace cJkBasicObject
{
    public enum OpenBudgetType
    {
        open_nomal,
    }
}
