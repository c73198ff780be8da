namespace cJkBasicObject
{
    /// <summary>The data type of a filing.</summary>
    public enum JMDataType
    {
    }
}
