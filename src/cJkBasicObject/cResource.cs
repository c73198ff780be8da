namespace cJkBasicObject
{
    public class cResource
    {
    }
}
