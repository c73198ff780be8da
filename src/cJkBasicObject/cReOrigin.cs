namespace cJkBasicObject
{
    public class cReOrigin
    {
    }
}
