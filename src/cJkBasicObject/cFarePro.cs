namespace cJkBasicObject
{
    public class cFarePro
    {
    }
}
