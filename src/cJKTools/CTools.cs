namespace cJKTools
{
    public class CTools
    {
    }
}
