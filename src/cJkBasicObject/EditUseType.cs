namespace cJkBasicObject
{
    public enum EditUseType
    {
        o_EditUse_AddTask,
        o_EditUse_EditHeavyShow,
        o_EditUse_Edit_EP,
        o_EditUse_拷貝複製,
        o_EditUse_移動工程,
        p_copy,
    }
}
