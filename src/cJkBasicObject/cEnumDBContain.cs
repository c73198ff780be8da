namespace cJkBasicObject
{
    public enum cEnumDBContain
    {
        eAllTable,
    }
}
