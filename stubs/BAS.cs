namespace cJKBasicDB.WPks
{
    public class BAS
    {
    }
}
