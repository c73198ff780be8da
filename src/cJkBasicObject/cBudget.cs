namespace cJkBasicObject
{
    public class cBudget
    {
    }
}
