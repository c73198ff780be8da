namespace cJkBasicObject
{
    public class cFareSet
    {
    }
}
