namespace cJkBasicObject
{
    public enum cMouldCase
    {
        CASE0,
        CASE1000,
    }
}
