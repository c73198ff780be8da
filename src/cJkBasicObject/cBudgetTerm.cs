namespace cJkBasicObject
{
    public class cBudgetTerm
    {
    }
}
