/*
 * Maps alias names for cost ranges and expression variables, whether Chinese labels or short
 * codes, onto the canonical field codes used elsewhere, and returns the input unchanged when it
 * knows no mapping. It also moves the date ranges of a cDept tree. ChageChildDate snapshots each
 * node through AddBackDept before changing it, so m_BackBills keeps the first values seen per
 * Pnt00001_ID, and UpdateBackBills later writes those snapshots into the matching entries of
 * fDepts. ChangeParentDate widens ancestors instead, without taking snapshots. The copy helpers
 * clone a floor three ways: property by property via reflection and GetPropertyValue, as a deep
 * copy through binary serialization, or as a shallow memberwise copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using cJkBasicObject;
using System.Data;

namespace evroLio
{
    public partial class cValidFloor : cBasicFloor
    {
        /// <summary>
        /// wType selects between the "DE"-prefixed code and the plain code, but the two families
        /// test it differently. For plain labels such as "人工费", only 0 gives the prefixed code. For
        /// "定额" labels, only 1 gives the plain code. So wType 2 turns "人工费" into "RGF" and "定额人工费"
        /// into "DERGF". Combined codes are joined with "+", and the operand order is not the same
        /// in every branch: "材料+机械" with 0 gives "DEJXF+DECLF".
        /// </summary>
        public string GetNormativeRangeCode(string InputRange, int wType)
        {
            // Matching is exact and case-sensitive. Anything not listed, including a null string,
            // falls to default and is returned as given.
            switch (InputRange)
            {
                case "实体":
                case "STXM":
                case "FBFX":
                case "FBFXF":
                case "分部分项": return "ST_HJ";
                case "税前":
                case "SQXMF": return "SQ_HJ";
                case "税后":
                case "SHXMF": return "SH_HJ";
                case "措施":
                case "CSXMF":
                    return "CS_HJ";
                case "CSXM": return "CS_HJ";
                case "技术措施":
                case "JSCSF":
                case "JSCS":
                case "JXCS":
                case "JX":
                case "CSF1": return "JS_HJ";
                case "组织措施":
                case "ZZCS":
                case "ZZCSF":
                case "CSF2": return "ZZ_HJ";
                case "QDCSF": return "STCS_HJ";
                case "QDJSF": return "STJS_HJ";
                case "独立费": return "DLF_HJ";
                case "市场人工费":
                // Market-price and plain labels share a branch, so "市场人工费" and "人工费" give the same
                // code for the same wType.
                case "人工费": switch (wType)
                    { 
                        case 0: return "DERGF";
                        default: return "RGF";
                    }
                case "市场材料费":
                case "材料费": 
                    switch (wType)
                    {
                        case 0: return "DECLF";
                        default: return "CLF";
                    }
                case "市场机械费":
                case "机械费": 
                    switch(wType)
                    {
                        case 0: return "DEJXF";
                        default: return "JXF";
                    }
                case "市场(人工+机械)":
                case "人工+机械": 
                    switch(wType)
                    {
                        case 0: return "DERGF+DEJXF";
                        default: return "RGF+JXF";
                    }
                case "市场(人工+材料)":
                case "人工+材料": 
                    switch(wType)
                    {
                        case 0: return "DERGF+DECLF";
                        default : return "RGF+CLF";
                    }
                case "市场(材料+机械)":
                case "材料+机械": 
                    switch(wType)
                    {
                        case 0: return "DEJXF+DECLF";
                        default: return "CLF+JXF";
                    }
                case "市场人材机":
                case "人材机": 
                    switch(wType)
                    {
                        case 0: return "DERCJ";
                        default: return "RCJ";
                    }
                case "定额人工费": 
                    switch(wType){
                        case 1: return "RGF";
                        default: return "DERGF";
                    }
                case "定额材料费": 
                    switch(wType)
                    {
                     case 1: return "CLF";
                     default: return "DECLF";
                    }
                case "定额机械费": 
                    switch (wType)
                    {
                        case 1: return "JXF";
                        default: return "DEJXF";
                    }
                case "定额(人工+机械)":
                    switch (wType)
                    {
                        case 1: return "RGF+JXF";
                        default: return "DERGF+DEJXF";
                    }
                case "定额(人工+材料)":
                    switch (wType)
                    {
                        case 1: return "RGF+CLF";
                        default: return "DERGF+DECLF";
                    }
                case "定额(材料+机械)":
                    switch (wType)
                    {
                        case 1: return "CLF+JXF";
                        default: return "DECLF+DEJXF";
                    }
                case "定额人材机":
                    switch (wType)
                    {
                        case 1: return "RCJ";
                        default: return "DERCJ";
                    }
                // Both main-material aliases, the abbreviations and the Chinese names, map to
                // main-material totals, but to two different codes.
                case "ZCF":
                case "WJJF":
                case "WJJCLF": return "ZC_HJ";
                case "未计价主材":
                case "未计价主材(苗木)":
                    return "ZC_KSHJ";
                case "直接费":
                    return "JL_ZJF";
                default: return InputRange;
            }
        }
        /// <summary>
        /// Matching here is exact and case-sensitive, unlike FormatResVar and FormatFareVar. A name
        /// with no case of its own is passed to GetNormativeFareCode before the original is
        /// returned.
        /// </summary>
        public string FormatPntVar(string sPntVar)
        {
            switch (sPntVar)
            {
                case "清单编码":
                case "项目编码":
                case "项目编号":
                case "编号":
                case "编码":
                case "DEBH":
                case "DRBH":
                case "DRPH":
                case "PH":
                case "BH":
                case "BM":
                case "DEYSBH":
                    return "BM";
                case "QDJSGZ":
                    return "JSGZ";
                // "MC1" is mapped to itself so that it is returned here and never reaches the
                // GetNormativeFareCode fallback.
                case "MC1":
                    return "MC1";
                case "DEMC":
                case "MCGG":
                case "QDMC":
                case "QDXMMC":
                case "名称":
                case "项目名称":
                case "单项工程名称":
                case "单位工程名称":
                    return "MC";
                case "XMTZ":
                case "QDXMTZ":
                    return "XMTZ";
                case "GS":
                case "GCLJSS":
                    return "GCLGS";
                case "FY_GS":
                case "QDGS":
                case "QFGS":
                case "计算式":
                case "公式":
                case "计算公式":
                    return "FYGS";
                case "FY_JS":
                // "JX" here means a base variable. In GetNormativeRangeCode the same text maps to
                // "JS_HJ", so the result depends on which mapper is called.
                case "JX":
                case "QFJS":
                case "基数":
                    return "FYJS";
                case "FY_GSXS":
                case "FY_XS":
                case "FY_HJ":
                case "QDGS_HJ":
                case "GSFL":
                case "XS":
                case "系数":
                    return "FYXS";
                case "单位":
                case "标准单位":
                case "BZDW":
                case "DEDW":
                case "QDDW":
                case "计量单位":
                    return "DW";
                case "指标单位":
                    return "ZBDW";
                case "GCL":
                case "SL":
                case "QDSL":
                case "XL":
                case "QDXL":
                case "XL_H":
                case "工程量":
                case "数量":
                case "SHSL":
                case "SHXL":
                    return "GCL";
                case "JS":
                case "QDJS":
                case "BJ":
                    return "BZ";
                case "QDGCLR":
                case "GZLR":
                    return "GCLR";
                case "DEGCLR":
                    return "DEGZLR";
                case "DESL":
                case "DEXL":
                    return "DEGCL";
                case "ZJBL1":
                    return "ZJBL";
                case "MJ":
                    return "JZMJ";
                case "子目含量":
                    return "ZMHL";
                case "单位数量":
                case "DEHL":
                case "BZDEHL":
                case "DW_SL":
                    return "DWSL";
                // An empty or null result from the fare-code lookup counts as no match. The break
                // then falls through to return sPntVar unchanged.
                default: string sRet = GetNormativeFareCode(sPntVar); // 表达式变量替换，增加代码兼容性
                         if (!string.IsNullOrEmpty(sRet)) return sRet;
                    break;
            }
            return sPntVar;
        }
        /// <summary>
        /// The input is upper-cased before matching, so "rbh" matches like "RBH", while Chinese
        /// labels are unaffected. When nothing matches, the original string is returned, not the
        /// upper-cased one. sPntVar must not be null, because ToUpper is called on it.
        /// </summary>
        public string FormatResVar(string sPntVar)
        {
            switch (sPntVar.ToUpper())
            {
                case "编号":
                case "资源号":
                case "PH":
                case "RBH":
                    return "BH";
                case "名称":
                case "资源名称":
                    return "MC";
                case "规格":
                    return "GG";
                case "子目含量":
                    return "ZMHL";
                case "DEZRHL":
                case "定额资源含量":
                    return "DEHL";
                case "子日用量":
                    return "ZMXL";
                case "用量":
                case "量":
                case "数量":
                case "XL":
                    return "SL";
                case "单价":
                case "市场价":
                case "SCDJ":
                case "JSDJ":
                case "XXDJ":
                case "XJDJ":
                    return "DJ";
                case "材料单价":
                    return "CLDJ";
                case "机械单价":
                    return "JXDJ";
                case "暂估单价":
                case "暂估价":
                case "ZGJ":
                    return "ZGDJ";
                case "暂估合价":
                    return "ZGHJ";
                case "JG_XL":
                case "甲供数量":
                case "甲供量":
                case "甲供数":
                    return "JGXL";
                case "JG_HJ":
                case "甲供合价":
                    return "JGHJ";
                case "合价":
                case "合计":
                case "SCHJ":
                    return "HJ";
                case "EXDJ":
                case "地市单价":
                    return "DSDJ";
                case "EXHJ":
                case "地市合价":
                    return "DSHJ";
                case "价差(单)":
                case "JCD":
                    return "JCDJ";
                case "价差(合)":
                case "价差合计":
                case "JCH":
                    return "JCHJ";
                case "TZXL":
                    return "TZSL";
                case "定额单价":
                    return "DEDJ";
                case "定额合价":
                case "XXHJ":
                    return "DEHJ";
                case "JGGS":
                case "组价公式":
                    return "GS";
                case "质量等级":
                    return "ZLDJ";
                case "产地":
                case "GYSJ":
                    return "CD";
                case "供应商":
                case "SDDD":
                    return "GYS";
                case "备注":
                // "BJ" and "JS" map to "BZ" here as in FormatPntVar, so both mappers agree on
                // these names.
                case "BJ":
                case "JS":
                case "说明":
                    return "BZ";
            }
            return sPntVar;
        }
        /// <summary>
        /// Upper-cases before matching, like FormatResVar, and returns the input unchanged on no
        /// match. The label "基数:" only matches with its trailing colon.
        /// </summary>
        public string FormatFareVar(string sPntVar)
        {
            switch (sPntVar.ToUpper())
            {
                case "QJX":
                case "QJS":
                case "基数:":
                    return "QFJS";
                case "FY_GS":
                case "QFGS":
                case "计算式":
                case "公式":
                case "计算公式":
                    return "GS";
                case "FL":
                case "FY_XS":
                case "QFXS":
                case "系数":
                case "费率":
                    return "XS";
                case "HTGS":
                    return "SQGS";
                // Contract-rate aliases "HTXS" and "HTFL" and the rate alias "SQFL" all collapse
                // to "SQXS". "SQXS" is listed so that it maps to itself explicitly.
                case "HTXS":
                case "HTFL":
                    return "SQXS";
                case "SQXS":
                case "SQFL":
                    return "SQXS";
                case "ZJHJ":
                    return "SHZJ";
            }
            return sPntVar;
        }

        /// <summary>
        /// Walks up from vDept's parent and widens each ancestor's range to include vDept's range.
        /// It stops at the first ancestor that needs no change, leaving higher ancestors untouched.
        /// Example: a child at day 1 to day 20 under a parent at day 5 to day 15 moves the parent
        /// to day 1 to day 20. If the grandparent already spans day 0 to day 30, the loop stops
        /// there.
        /// </summary>
        public void ChangeParentDate(cDept vDept)
        {
            cDept dept = vDept.m_ParentDept;
            bool IBool = false;
            while (dept != null)
            {
                // The flag is reset for every ancestor, so the loop goes on only while each level
                // actually changed.
                IBool = false;
                if (dept.m_StartDate > vDept.m_StartDate)
                {
                    dept.m_StartDate = vDept.m_StartDate;
                    IBool = true;
                }
                if (dept.m_EndDate < vDept.m_EndDate)
                {
                    dept.m_EndDate = vDept.m_EndDate;
                    IBool = true;
                }
                if (IBool == false)
                    break;
                dept = dept.m_ParentDept;
            }
        }
        /// <summary>
        /// 变更子节点的起止时间
        /// </summary>
        /// <param name="vDept"></param>
        /// <param name="VsDate"></param>
        /// <param name="VeDate"></param>
        public void ChageChildDate(cDept vDept, DateTime VsDate, DateTime VeDate)
        {
            // Returns early when both the start and the end move by less than half a day.
            // Otherwise the start shift, rounded to whole days, is applied to each child, keeping
            // the child's length and clamping it into the new range. The recursive call then sets
            // the child's own dates and moves its children in turn. Children marked IsOuter or
            // with dDataTpye of 100 or more are left alone.
            try
            {
                if (vDept == null) return;
                DateTime iS, iE;
                TimeSpan ts_s = VsDate - vDept.m_StartDate;
                TimeSpan ts_s1 = VeDate - vDept.m_EndDate;
                if (Math.Abs(ts_s.TotalDays) < 0.5 && Math.Abs(ts_s1.TotalDays) < 0.5) return;
                // Math.Round with the default midpoint rule rounds to even, so a start shift of
                // 2.5 days gives 2 and one of 3.5 days gives 4.
                int iSpan = (int)Math.Round(ts_s.TotalDays, 0);
                // The snapshot is taken before the new dates are written, so m_BackBills holds the
                // pre-change values. A repeat call for the same ID does nothing.
                AddBackDept(vDept);

                vDept.m_StartDate = VsDate;
                vDept.m_EndDate = VeDate;

                if (vDept.m_SubDeptCollection != null)
                {
                    for (int i = 0; i < vDept.m_SubDeptCollection.Count; i++)
                    {
                        cDept subDept = vDept.m_SubDeptCollection[i];
                        if (subDept.IsOuter) continue;
                        if (subDept.dDataTpye >= 100)
                            continue;
                        iS = iE = DateTime.MinValue;
                        // A child whose start and end both fall before the year 2000 is treated as
                        // having no dates and simply takes the parent's whole new range.
                        if (subDept.m_StartDate.Year < 2000 && subDept.m_EndDate.Year < 2000)
                        {
                            iS = VsDate;
                            iE = VeDate;
                        }
                        else
                        {
                            TimeSpan ics = subDept.m_EndDate - subDept.m_StartDate;
                            // Qty is the child's length in whole days, rounded up, with a minimum
                            // of 1. Example: day 2 at 00:00 to day 5 at 23:59:59 is 3.99 days, so
                            // Qty is 4.
                            subDept.Qty = (int)Math.Ceiling(ics.TotalDays);
                            if (subDept.Qty <= 0)
                            {
                                subDept.Qty = 1;
                            }

                            // With a shift of 3, that child starts on day 5. A shifted start
                            // outside the parent's new range is reset to the parent's start.
                            iS = subDept.m_StartDate.AddDays(iSpan);
                            if (iS < VsDate || iS > VeDate) iS = VsDate;
                            iE = iS.AddDays(subDept.Qty - 1);
                            // The end is placed on the last day of the span at 23:59:59, so day 5
                            // with Qty 4 ends on day 8 at 23:59:59.
                            iE = new DateTime(iE.Year, iE.Month, iE.Day, 23, 59, 59);
                            // If the end overruns the parent, the child is pinned to the parent's
                            // end and its start is pulled back by Qty days. If that start would
                            // come before the parent's start, the child is cut to the parent's
                            // range and Qty is recomputed from what is left.
                            if (iE > VeDate)
                            {
                                iE = VeDate;
                                iS = iE.AddDays(subDept.Qty * -1);
                                if (iS < VsDate)
                                {
                                    iS = VsDate;
                                    // ts_s is reused here, but iSpan was already taken from it, so
                                    // the shift applied to later siblings does not change.
                                    ts_s = iE - iS;
                                    subDept.Qty = (int)Math.Ceiling(ts_s.TotalDays);
                                }
                            }
                        }
                        // Children whose computed range equals their current one are skipped
                        // without a backup or recursion. Their Qty may already have been rewritten
                        // above.
                        if (iS == subDept.m_StartDate && iE == subDept.m_EndDate)
                            continue;
                        AddBackDept(subDept);
                        ChageChildDate(subDept, iS, iE);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes the backed-up dates, Pnt0003, nxmpx and Qty into the dept in fDepts with the same
        /// Pnt00001_ID. Entries with an empty ID, or with an ID not found in fDepts, are skipped.
        /// m_BackBills is not cleared.
        /// </summary>
        public void UpdateBackBills()
        {
            if (m_BackBills != null)
            {
                foreach (var item in m_BackBills.Values)
                {
                    if (!string.IsNullOrEmpty(item.Pnt00001_ID) && fDepts.ContainsKey(item.Pnt00001_ID))
                    {
                        var dept = fDepts[item.Pnt00001_ID];
                        dept.m_StartDate = item.m_StartDate;
                        dept.m_EndDate = item.m_EndDate;
                        dept.Pnt0003 = item.Pnt0003;
                        dept.nxmpx = item.nxmpx;
                        dept.Qty = item.Qty;
                    }
                }
            }
        }
        /// <summary>
        /// 备份数据
        /// </summary>
        /// <param name="nDept"></param>
        public void AddBackDept(cDept nDept)
        {
            // The dictionary is created on first use. Pnt00001_ID serves as the key, so it must
            // not be null.
            if (m_BackBills == null)
                m_BackBills = new Dictionary<string, cDept>();
            // Only the first snapshot per ID is kept. Later calls during the same run cannot
            // overwrite the values as they were before the first change.
            if (!m_BackBills.ContainsKey(nDept.Pnt00001_ID))
            {
                // The snapshot is a new cDept holding only these six fields, so later edits to
                // nDept do not reach it.
                cDept item = new cDept();
                item.Pnt00001_ID = nDept.Pnt00001_ID;
                item.m_StartDate = nDept.m_StartDate;
                item.m_EndDate = nDept.m_EndDate;
                item.Pnt0003 = nDept.Pnt0003;
                item.nxmpx = nDept.nxmpx;
                item.Qty = nDept.Qty;
                m_BackBills.Add(nDept.Pnt00001_ID, item);
            }
        }

        /// <summary>
        /// A null source is replaced by a new cValidFloor, so the call resets this floor's
        /// properties to a fresh instance's values.
        /// </summary>
        public void CopyFromBasciFloor(cValidFloor safloor, bool OnlyBasic)
        {
            if (safloor == null)
                safloor = new cValidFloor();
            // Only public instance properties with a setter are copied. Each is read from the
            // source by name and written onto this object.
            System.Reflection.PropertyInfo[] props = safloor.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            if (props != null)
            {
                Type iptype;
                foreach (var item in props)
                {
                    iptype = item.PropertyType;
                    // 可读写的属性
                    if (!item.CanWrite) continue;
                    // The type name is lowercased, so "Double", "Int32", "DateTime", "Boolean",
                    // "String" and the like match here and are always copied. Any other property
                    // type, such as arrays, enums or classes, goes to default.
                    switch (iptype.Name.ToLower())
                    {
                        case "double":
                        case "byte":
                        case "int32":
                        case "int16":
                        case "int":
                        case "int64":
                        case "datetime":
                        case "boolean":
                        case "bool":
                        case "string":
                            // GetPropertyValue matches names case-insensitively and returns null
                            // if the getter throws. A failing getter therefore sets the target
                            // property to null, which throws in SetValue when the property is a
                            // value type.
                            object o1 = safloor.GetPropertyValue(item.Name);
                            item.SetValue(this, o1, null);
                            break;
                        default:
                            // With OnlyBasic set, non-primitive properties keep the values this
                            // object already has.
                            if (!OnlyBasic)
                            {
                                object o = safloor.GetPropertyValue(item.Name);
                                item.SetValue(this, o, null);
                            }
                            break;
                    }
                }

            }
            // The first 80 elements of Pnt0504 are copied one by one into this object's existing
            // array. Both arrays must have at least 80 elements.
            for (int i = 0; i < 80; i++)
            {
                this.Pnt0504[i] = safloor.Pnt0504[i];
            }
        }

        /// <summary>
        /// Produces a deep copy by serializing this floor into a memory stream and deserializing it
        /// back. The Clone streaming context tells serialization callbacks that the purpose is
        /// copying. Any failure, such as a member that cannot be serialized, returns null instead
        /// of throwing.
        /// </summary>
        public cValidFloor CopyFloor()
        {
            MemoryStream memoryStream = null;
            cValidFloor result;
            try
            {
                // 10000 is only the starting capacity, and the stream grows as needed.
                memoryStream = new MemoryStream(10000);
                BinaryFormatter binaryFormatter = new BinaryFormatter(null, new System.Runtime.Serialization.StreamingContext(System.Runtime.Serialization.StreamingContextStates.Clone));
                binaryFormatter.Serialize(memoryStream, this);
                // The stream must be rewound to its start before deserializing, or Deserialize
                // would read from the end of the written data.
                memoryStream.Seek(0L, SeekOrigin.Begin);
                object obj = binaryFormatter.Deserialize(memoryStream);
                memoryStream.Close();
                result = (cValidFloor)obj;
            }
            catch
            {
                result = null;
            }
            return result;
        }
        /// <summary>
        /// A shallow copy: reference-type fields are shared with the original, unlike CopyFloor.
        /// Because it hides the base Clone with new, a call through a cBasicFloor reference runs
        /// the base method instead.
        /// </summary>
        public new object Clone()
        {
            object obj = base.MemberwiseClone();
            return obj;
        }
        /// <summary>
        /// Scans public instance properties and returns the first one whose name matches vName,
        /// ignoring case. The result is null when nothing matches or the getter throws, so null
        /// cannot be told apart from a property whose value is null.
        /// </summary>
        public object GetPropertyValue(string vName)
        {
            try
            {
                System.Reflection.PropertyInfo[] props = this.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                if (props != null)
                {
                    foreach (var item in props)
                    {
                        if (string.Compare(item.Name, vName, true) == 0)
                        {
                            return item.GetValue(this, null);
                        }
                    }

                }

                return null;
            }
            catch
            {
                return null;
            }
        }
    }
}
