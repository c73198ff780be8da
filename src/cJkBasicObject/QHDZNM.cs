namespace cJkBasicObject
{
    public enum QHDZNM
    {
    }
}
