namespace cJkBasicObject
{
    /// <summary>A stage's cost kind (SBDY to AJFC are the ordinary units).</summary>
    public enum EnumCostType
    {
        JkUnit_SBDY, JkUnit_AJFC, JkUnit_GCZJ, JkUnit_GCJS, JkUnit_GZZC, JkUnit_GZZJ, JkUnit_GZZS, JkUnit_JSLXZ, JkUnit_JSSPZ, JkUnit_SGBGZ, JkUnit_SGKKZ,
    }
}
