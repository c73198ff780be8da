namespace cJKBasicDB
{
    public class cDBBase
    {
    }
}
