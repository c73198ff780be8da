namespace cJkBasicObject
{
    public class cJkMark
    {
    }
}
