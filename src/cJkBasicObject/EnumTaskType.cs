namespace cJkBasicObject
{
    /// <summary>Resource type numbers read as special materials.</summary>
    public enum EnumTaskType
    {
        ttnMSendload = 4, ttnMForming = 5, ttnMTime = 6, ttnMSummary = 7,
    }
}
