namespace cJkBasicObject
{
    /// <summary>Fee item parameters a task view can show (item kinds; 0 is an ordinary item).</summary>
    public enum EnumFacItemParm
    {
        TRF_SJ_RYCJF = 1, TRF_SJ_RYCJHJ, TRF_SJ_RYCJFJR, TRF_SJ_JSYJSR, TRF_SJ_RYCJSJF, TRF_SJ_RYCJSJF_DIF, TRF_BJHJJKCLF, TRF_SNHJJKCLJCLD, TRF_JGCLHJDJFZHJJ, TRF_QTCLDJF, TRF_SN_SPJLHJF, TRF_BJCLDJF, TRF_ALLZCLSKZKJE, TRF_QWGFRGZFY, TRF_QWRGFSG, TRF_ZBKPHSRGFSG,
    }
}
