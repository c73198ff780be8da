namespace cJkBasicObject
{
    public enum cEnumContain
    {
        eAllTable,
    }
}
