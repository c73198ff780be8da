namespace cJkBasicObject
{
    public class FormatExpre
    {
    }
}
