namespace cJKTools
{
    public class cNetConnect
    {
    }
}
