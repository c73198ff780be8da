namespace cJkBasicObject
{
    public class cProCondition
    {
    }
}
