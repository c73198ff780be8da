namespace cJkBasicObject
{
    /// <summary>A filing's save state.</summary>
    public enum EnmDataSaveState
    {
        Saved, NeedSaveInfor,
    }
}
