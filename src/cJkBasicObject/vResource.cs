namespace cJkBasicObject
{
    public class vResource
    {
    }
}
