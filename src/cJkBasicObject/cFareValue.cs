namespace cJkBasicObject
{
    public class cFareValue
    {
    }
}
