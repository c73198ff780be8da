namespace cJkBasicObject
{
    public class cBasicFloor
    {
    }
}
