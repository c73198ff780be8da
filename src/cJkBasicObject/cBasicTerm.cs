namespace cJkBasicObject
{
    public class cBasicTerm
    {
    }
}
