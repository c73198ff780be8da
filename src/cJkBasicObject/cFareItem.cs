namespace cJkBasicObject
{
    public class cFareItem
    {
    }
}
