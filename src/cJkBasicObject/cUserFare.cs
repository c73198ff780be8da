namespace cJkBasicObject
{
    public class cUserFare
    {
    }
}
