namespace cJkBasicObject
{
    public class cFormula
    {
    }
}
