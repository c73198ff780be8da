namespace cJkBasicObject
{
    /// <summary>A stage's cost kind (SBDY to AJFC are the ordinary units). One number with the stage's cProceType (0-2, not
    /// ordinary: their XML carries term values), ProjKeyType (totalled from 单位工程 10 on, 11 left out) and the bill-list
    /// stages whose XML carries whole bill nodes (120 and up, cDataXML.ReadScheduleData), as the ordinary units' XML does.</summary>
    public enum EnumCostType
    {
        JkUnit_SBDY = 120, JkUnit_AJFC, JkUnit_GCZJ = 12, JkUnit_GCJS, JkUnit_GZZC, JkUnit_GZZJ, JkUnit_GZZS, JkUnit_JSLXZ, JkUnit_JSSPZ, JkUnit_SGBGZ, JkUnit_SGKKZ,
    }
}
