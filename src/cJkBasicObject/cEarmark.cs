namespace cJkBasicObject
{
    public class cEarmark
    {
    }
}
