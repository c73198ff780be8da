namespace cJKBasicDB
{
    public class CreateMDB
    {
    }
}
