namespace cJkBasicObject
{
    public class cFileAttach
    {
    }
}
