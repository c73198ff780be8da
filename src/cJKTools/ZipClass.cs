namespace cJKTools
{
    public class ZipClass
    {
    }
}
