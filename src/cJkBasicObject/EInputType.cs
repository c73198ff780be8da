namespace cJkBasicObject
{
    public enum EInputType
    {
        I,
        E,
        M,
    }
}
