namespace cJkBasicObject
{
    public class cDept : cBudget
    {
    }
}
