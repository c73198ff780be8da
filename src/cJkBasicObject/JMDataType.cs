namespace cJkBasicObject
{
    public enum JMDataType
    {
    }
}
