namespace cJkBasicObject
{
    public class cTask : cBudget
    {
    }
}
