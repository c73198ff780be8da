namespace cJkBasicObject
{
    public class cFareTab
    {
    }
}
