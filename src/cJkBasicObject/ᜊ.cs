namespace cJkBasicObject
{
    public enum ᜊ
    {
        Const_0,
        Const_1,
        Const_2,
        FaDb,
        RaDb,
        无取费,
        工程量,
        施工技术项目,
        统一项目,
    }
}
