namespace cJkBasicObject
{
    public class cFareExpre
    {
    }
}
