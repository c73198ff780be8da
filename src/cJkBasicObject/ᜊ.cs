namespace cJkBasicObject
{
    /// <summary>Task type: ordinary quota items below 无取费, and the kinds that fee ranges SP, QZ and BG select.</summary>
    public enum ᜊ
    {
        无取费 = 1,
        工程量,
        施工技术项目,
        统一项目,
    }
}
