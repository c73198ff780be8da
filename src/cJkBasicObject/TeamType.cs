namespace cJkBasicObject
{
    public enum TeamType
    {
        Null,
    }
}
