namespace cJkBasicObject
{
    public class cRecord
    {
    }
}
