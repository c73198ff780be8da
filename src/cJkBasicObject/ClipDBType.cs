namespace cJkBasicObject
{
    public enum ClipDBType
    {
    }
}
