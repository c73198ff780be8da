namespace cJkBasicObject
{
    public enum cDataType
    {
        cDataMine,
        cLock,
    }
}
