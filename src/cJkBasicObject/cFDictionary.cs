namespace cJkBasicObject
{
    public class cFDictionary
    {
    }
}
