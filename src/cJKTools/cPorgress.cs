namespace cJKTools
{
    public class cPorgress
    {
    }
}
