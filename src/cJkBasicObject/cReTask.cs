namespace cJkBasicObject
{
    public class cReTask
    {
    }
}
