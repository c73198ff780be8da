namespace cJKBasicDB
{
    public class cOleDBTable
    {
    }
}
