/*
 * Plain serializable holder for a plan's number, key and data type.
 */
using System;

namespace cJkBasicObject
{
    /// <summary>
    /// 计划（月度计划）：编号、键（"CommonID#ID"）与数据类型
    /// </summary>
    [Serializable]
    public class cBasicPlan
    {
        public int ID = 0;
        public string PlanKey = "";
        public PlanDataType g_DataType = PlanDataType.Total;
    }
}
