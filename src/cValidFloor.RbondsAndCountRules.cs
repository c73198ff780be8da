/*
 * Keeps task link lists and department fare states in step when a bond changes, and looks up
 * work-matter text, count-rule text and canonical fare codes for departments and tasks.
 * UpdateRbondTasks climbs from a department through its parents. For each parent whose node type
 * is below 50, it appends a task code to every task whose ꆙ() node type is above 50 and that ᛖ()
 * does not flag, then resets and resubmits each such task through UpdateDeptFareChange.
 * UpdateCsParents fills in missing bond parents from GetCsParent and sets fare state 1 on
 * departments bonded to a given code. The work-matter and count-rule lookups prefer text already
 * stored on the object and otherwise read a rate table; the task overloads switch the shared
 * CurrentDB to do so and restore it afterwards. GetNormativeFareCode folds many spellings of a
 * fare code into a single canonical code.
 */
using cJkBasicObject;
using System;
using System.Linq;

namespace evroLio
{
    public partial class cValidFloor : cBasicFloor
    {
        /// <summary>
        /// Adds the code of nTask to the dependency list of every open task on the far side of the
        /// 50 level, once for each ancestor of pDept below that level. Returns without change when
        /// the task table or nTask is null, or when IsBDNovalid(nTask) holds.
        /// </summary>
        public void UpdateRbondTasks(cDept pDept, cTask nTask)
        {
            // Any exception in the walk reaches the caller. Nothing already done is undone, so
            // tasks handled before the failure keep their appended codes and their new state.
            try
            {
                if (fTasks == null) return;
                if (nTask == null) return;
                if (IsBDNovalid(nTask)) return;
                cDept dGroup = pDept;
                // Walks from pDept up through GetParentDept() until it yields null.
                // A null pDept means the loop never runs.
                while (dGroup != null)
                {
                    // Only levels strictly below 50 start a pass. A node type of exactly 50 fails
                    // both this test and the task filter's > 50 test, so such nodes never take
                    // part on either side.
                    if (dGroup.GetNodeType() < 50)
                    {
                        // The Where filter is evaluated afresh on each qualifying level and does
                        // not use dGroup, so every qualifying level revisits the same set of
                        // tasks. It also sees any state changes made by earlier passes.
                        foreach (cTask rT in fTasks.Values.Where(t => t.ꆙ().GetNodeType() > 50 && !t.ᛖ()))
                        {
                            // The list in GetLinkList() takes precedence. GetBondParent() is
                            // only the seed when that list is empty. For example, GetBondParent() = "A1" and
                            // code "B2" give "A1;B2".
                            if (!string.IsNullOrEmpty(rT.GetLinkList()))
                            {
                                // The code is appended after a ';' separator with no check for an
                                // existing entry. If the code is already in the list, it is added
                                // again.
                                rT.ᜨ(rT.GetLinkList() + ";" + nTask.GetPartID());
                            }
                            else if (!string.IsNullOrEmpty(rT.GetBondParent()))
                            {
                                // This fallback runs only when GetLinkList() is empty. When
                                // GetBondParent() is empty as well, no list is written for this
                                // task.
                                rT.ᜨ(rT.GetBondParent() + ";" + nTask.GetPartID());
                            }
                            // These three calls run for every filtered task, including a task
                            // whose list and bond parent were both empty and that therefore
                            // received no code.
                            rT.ᜠ("");
                            rT.__n8e460346e8391531988bbcb9(9);
                            // The arguments 2 and false are passed for every task. The call is
                            // made inside the loop, so each task is resubmitted before the next
                            // one is handled.
                            UpdateDeptFareChange(rT, 2, false);
                        }
                    }
                    // Stepping to the parent only after the test means pDept itself is the first
                    // level checked. The walk ends at the first null parent.
                    dGroup = dGroup.GetParentDept();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Marks every department whose parent code equals the code of csDept with state 1. A
        /// missing parent code is first filled from GetCsParent. Departments under the prefix of
        /// GetWorkDept() are left untouched.
        /// </summary>
        private void UpdateCsParents(cDept csDept)
        {
            // With no department table, nothing changes. csDept is read only at the final
            // comparison, so a null csDept causes no error as long as no processed department
            // reaches that comparison with a non-empty bond parent.
            if (fDepts != null)
            {
                string text = "";
                // When GetWorkDept() is null or its code is empty, no department is excluded by prefix.
                if (GetWorkDept() != null)
                {
                    // The work department's code becomes a prefix. Every department whose own code
                    // starts with it is skipped, including the work department itself.
                    text = GetWorkDept().GetXuhao();
                }
                // Null and IsInvalid departments are filtered here and again with the class-level
                // IsBDNovalid(rDept) check below. Both conditions must be false for a department to be
                // processed.
                foreach (cDept rDept in (from d in fDepts.Values
                         where d != null && !d.IsInvalid
                         select d))
                {
                    if (rDept != null && !IsBDNovalid(rDept))
                    {
                        // IndexOf(text) != 0 means the code does not begin with text. For example,
                        // with text "01.02", department "01.02.03" is skipped, while "01.03" is
                        // processed, and so is "02.01.02", because its match is not at index 0.
                        if (string.IsNullOrEmpty(text) || rDept.GetXuhao().IndexOf(text) != 0)
                        {
                            if (string.IsNullOrEmpty(rDept.GetBondParent()))
                            {
                                // The parent is derived from the department's code and link level
                                // and written back before the comparison. This pass therefore also
                                // fills missing parents on departments that will not match csDept.
                                string csParent = GetCsParent(rDept.GetPartID(), rDept.GetLinkLevel());
                                rDept.ᜠ(csParent);
                            }
                            // The match is an exact, case-sensitive string comparison. A parent
                            // that is still empty after GetCsParent leaves the department alone.
                            // Departments that do not match keep their current fare state, because
                            // this method only ever sets 1.
                            if (!string.IsNullOrEmpty(rDept.GetBondParent()) && rDept.GetBondParent() == csDept.GetPartID())
                            {
                                rDept.SetFareState(1);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 获取施工工程量
        /// </summary>
        /// <param name="wDept">项目</param>
        /// <returns>施工工程量</returns>
        public string GetWorkMatter(cDept wDept)
        {
            // Every failure, including one thrown while reading the bill table, comes back as an
            // empty string. That is the same value returned when nothing is found, so callers
            // cannot tell the two cases apart.
            try
            {
                if (wDept == null) return "";
                // Text already stored on the department takes precedence, and the table is never
                // consulted, even if it would give a different value.
                if (!string.IsNullOrEmpty(wDept.GetStrGCNR())) return wDept.GetStrGCNR();
                // The show code is the only key used for the table lookup. An empty code means
                // there is nothing to look up.
                if (string.IsNullOrEmpty(wDept.GetShowID())) return "";
                //标准费率
                if (this.PathBillDB == null) return "";
                // The read goes through PathBillDB with both flags false. Unlike the task
                // overload, no shared CurrentDB is switched here, so nothing needs restoring.
                return PathBillDB.ReadBillWMatter(wDept.GetShowID(), false, false);
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// 获取施工工程量
        /// </summary>
        /// <param name="wTask">工料机</param>
        /// <returns>施工工程量</returns>
        public string GetWorkMatter(cTask wTask)
        {
            // CurrentDB is shared class state that the lookup below changes. The caller's
            // reference is captured first so that the finally block can put it back.
            cDataTable oldDB = CurrentDB;
            try
            {
                if (wTask == null) return "";
                // As with departments, stored text wins, and a task with its own text never
                // touches any table.
                if (!string.IsNullOrEmpty(wTask.GetStrGCNR())) return wTask.GetStrGCNR();
                if (string.IsNullOrEmpty(wTask.GetShowID())) return "";
                //工料机
                GetPathRationDB(wTask.GetShowID());
                if (CurrentDB == null) return "";
                // null is passed as the second argument of GetTaskMatter. The show code is the
                // only key supplied.
                return CurrentDB.GetTaskMatter(wTask.GetShowID(), null);
            }
            catch
            {
                return "";
            }
            finally
            {
                // This runs on every exit: the early returns, the successful read and the
                // swallowed exception. Callers therefore always see their CurrentDB unchanged
                // afterwards.
                CurrentDB = oldDB;
            }
        }
        /// <summary>
        /// 项目计算规则
        /// </summary>
        /// <param name="wDept">项目</param>
        /// <returns>计算规则</returns>
        public string GetBillCountRule(cDept wDept)
        {
            // The precedence matches GetWorkMatter: stored text first, then the bill table, with
            // any exception turned into an empty string.
            try
            {
                if (wDept == null) return "";
                // A department with its own rule text returns that text, and neither table read
                // happens.
                if (!string.IsNullOrEmpty(wDept.GetStrJSGZ())) return wDept.GetStrJSGZ();
                if (string.IsNullOrEmpty(wDept.GetShowID())) return "";
                //标准费率
                if (this.PathBillDB == null) return "";
                // The lookup has two steps. The bill's "countrule" field holds a key, and
                // GetCountRuleValue turns that key into the rule text. An empty key stops before
                // the second read.
                string countrule = PathBillDB.GetBillInfo(wDept.GetShowID(),"countrule");
                if (string.IsNullOrEmpty(countrule)) return "";
                return PathBillDB.GetCountRuleValue(countrule);
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// 工料机计算规则
        /// </summary>
        /// <param name="wTask">工料机</param>
        /// <returns>计算规则</returns>
        public string GetTaskCountRule(cTask wTask)
        {
            // CurrentDB is saved and restored in the same way as in the task overload of
            // GetWorkMatter, because GetPathRationDB is called before the reads.
            cDataTable oldDB = CurrentDB;
            try
            {
                if (wTask == null) return "";
                if (!string.IsNullOrEmpty(wTask.GetStrJSGZ())) return wTask.GetStrJSGZ();
                if (string.IsNullOrEmpty(wTask.GetShowID())) return "";
                //工料机
                GetPathRationDB(wTask.GetShowID());
                if (CurrentDB == null) return "";
                // The key and its value are both read from the same CurrentDB, so they come from
                // the table in place after GetPathRationDB for this task's show code.
                string countrule = CurrentDB.GetTaskInfo(wTask.GetShowID(), "countrule");
                if(string.IsNullOrEmpty(countrule)) return "";
                return CurrentDB.GetCountRuleValue(countrule);
            }
            catch
            {
                return "";
            }
            finally
            {
                CurrentDB = oldDB;
            }
        }
        /// <summary>
        /// Maps a fare or column code, given in any letter case, to its canonical code. The input
        /// is uppercased and matched against fixed synonym groups; if no group matches, it is
        /// rewritten by a known prefix or returned uppercased. A null argument throws
        /// NullReferenceException at ToUpper, and no try block catches it here.
        /// </summary>
        public string GetNormativeFareCode(string Old_VauleCode)
        {
            // Uppercasing first lets lowercase Latin codes hit the uppercase labels: "fbfxf"
            // becomes "FBFXF" and returns "FB_HJ". ToUpper leaves the Chinese labels as they are,
            // so those must match exactly, including their ASCII parentheses.
            Old_VauleCode = Old_VauleCode.ToUpper();
            switch (Old_VauleCode)
            {
                // Each run of labels that ends in a single return shares one target. C# rejects
                // duplicate case labels, so every listed input has exactly one mapping.
                case "FBFXF":
                case "FBFXHJ":
                case "分部分项费":
                case "分部分项合计":
                case "分部分项清单费":
                    return "FB_HJ";
                case "实体项目费":
                case "实体项目合计":
                    return "ST_HJ";
                case "CSXMF":
                case "措施费":
                case "措施合计":
                case "措施费合计":
                case "措施项目费":
                case "措施项目合计":
                case "措施项目清单费":
                    return "CS_HJ";
                case "SQXMF":
                case "税前项目费":
                case "税前项目合计":
                    return "SQ_HJ";
                case "SHXMF":
                case "税后项目费":
                case "税后项目合计":
                    return "SH_HJ";
                case "QDCSF":
                    return "STCS_HJ";
                case "QDJSF":
                    return "STJS_HJ";
                case "JXCSF":
                case "DJCSF":
                case "KJLCSF":
                case "JSCSF":
                case "CSF1":
                case "技术措施费":
                case "单价措施费":
                case "可计量措施费":
                case "技术措施合计":
                case "可计量措施合计":
                    return "JS_HJ";
                case "BKJLCSF":
                case "ZJCSF":
                case "ZZCSF":
                case "CSF2":
                case "组织措施费":
                case "总价措施费":
                case "不可计量措施费":
                case "组织措施合计":
                case "不可计量措施合计":
                    return "ZZ_HJ";
                case "QTXMF":
                    return "QT_HJ";
                case "JRGHJ":
                case "BQJRG":
                case "LXXMF":
                case "零星项目费":
                case "零星项目合计":
                case "计日工费":
                case "计日工合计":
                    return "LX_HJ";
                case "YLJ":
                case "ZLJ":
                case "ZLHJ":
                    return "YLJ_HJ";
                case "CLGZF":
                    return "CLGZ_HJ";
                case "CBFWF":
                    return "CBFW_HJ";
                case "ZYZGF":
                case "ZYGCF":
                    return "ZY_HJ";
                case "BQBG":
                case "QZHJ":
                    return "QZ_HJ";
                case "BKJZF":
                    return "BK_HJ";
                case "SPHJ":
                    return "SP_HJ";
                case "BGHJ":
                    return "BG_HJ";
                case "AWXMF":
                case "AWHJ":
                case "AQWMSGF":
                    return "AQ_HJ";
                // Totals and unit amounts part here: "GLFHJ" and "SQGLFHJ" return "GLFHJ", while
                // "GLF" and "SQGLF" below return "GLFDJ".
                case "管理费合计":
                case "GLFHJ":
                case "SQGLFHJ":
                    return "GLFHJ";
                case "GLF":
                case "SQGLF":
                case "企业管理费":
                case "管理费":
                    return "GLFDJ";
                // Both the underscored and the plain forms are listed, so "ly_dj" uppercases to
                // "LY_DJ" and returns "LYDJ", just as "LYDJ" does.
                case "LR":
                case "LY":
                case "SQLY":
                case "LYDJ":
                case "LY_DJ":
                case "利润":
                    return "LYDJ";
                case "LRHJ":
                case "LY_HJ":
                case "LYHJ":
                case "利润合计":
                    return "LYHJ";
                case "GFHJ":
                case "GF":
                case "规费":
                case "不可竞争费":
                    return "GF";
                case "SJHJ":
                case "SJ":
                    return "SJ";
                case "QCLFDJ":
                case "QCLDJ":
                    return "QCLF";
                case "QCLFHJ":
                case "QCLHJ":
                    return "QCLFHJ";
                case "AWCSF":
                case "AQF":
                    return "AWCSF";
                case "AW_HJ":
                case "AQ_HJ":
                    return "AW_HJ";
                // Many spellings collapse into one short code. For example, "zh_dj", "SCJJ" and
                // "QDJJ" all return "DJ".
                case "ZHDJ":
                case "ZH_DJ":
                case "SCDJ":
                case "SCJJ":
                case "JJ":
                case "QDJJ":
                case "综合单价":
                case "单价":
                    return "DJ";
                case "DXHJ":
                case "ZH_HJ":
                case "ZHHJ":
                case "QDHJ":
                case "金额(元)":
                case "综合合价":
                case "合价":
                    return "HJ";
                // Input and output may be the same string: "ZJFDJ" is listed here and also
                // returned, so a code that is already canonical maps to itself.
                case "ZJF":
                case "GLJDJ":
                case "GLJ_D":
                case "ZJF_D":
                case "RCJDJ":
                case "GLJ":
                case "ZJFDJ":
                case "直接费单价":
                case "工料机单价":
                case "直接费":
                    return "ZJFDJ";
                case "GLJHJ":
                case "GLJ_H":
                case "ZJF_H":
                case "SCHJ":
                case "RCJHJ":
                case "ZJFHJ":
                case "直接费合价":
                case "直接费合计":
                case "工料机合价":
                    return "ZJFHJ";
                case "RGF":
                case "RGDJ":
                case "RG_DJ":
                case "RGF_DJ":
                case "RGF_D":
                case "QDRGDJ":
                case "人工单价":
                case "人工费单价":
                    return "RGDJ";
                case "GRHJ":
                case "RG_HJ":
                case "RGHJ":
                case "RGFHJ":
                case "RGF_HJ":
                case "RGF_H":
                case "人工合价":
                case "人工费合价":
                case "人工费合计":
                    return "RGHJ";
                case "CLF":
                case "CLDJ":
                case "CL_DJ":
                case "CLF_DJ":
                case "CLF_D":
                case "QDCLDJ":
                case "材料费单价":
                case "材料单价":
                    return "CLDJ";
                case "CLFHJ":
                case "CLF_HJ":
                case "CLF_H":
                case "CL_HJ":
                case "CLHJ":
                case "QDCLHJ":
                case "材料费合价":
                case "材料合价":
                    return "CLHJ";
                case "JXF":
                case "JXDJ":
                case "JX_D":
                case "JXF_D":
                case "JX_DJ":
                case "JXF_DJ":
                case "QDJXDJ":
                case "机械单价":
                case "机械费单价":
                    return "JXDJ";
                case "JXHJ":
                case "JXF_H":
                case "JX_H":
                case "JXFHJ":
                case "JXF_HJ":
                case "QDJXHJ":
                case "机械合价":
                case "机械费合价":
                    return "JXHJ";
                case "QT_DJ":
                case "QTDJ":
                case "QTF":
                case "其它费(单)":
                case "其它费单价":
                case "其它单价":
                case "其它费":
                    return "QTDJ";
                case "QTHJ":
                case "QT_HJ":
                case "QTFHJ":
                case "其它费(合)":
                case "其它费合价":
                case "其它合价":
                    return "QTHJ";
                case "FX_DJ":
                case "FXDJ":
                case "FXF":
                case "SQFXF":
                case "FXFDJ":
                case "风险费":
                    return "FXDJ";
                case "FX_HJ":
                case "FXHJ":
                case "FXFHJ":
                case "风险费合计":
                case "风险合计":
                    return "FXHJ";
                // The DE-prefixed groups mirror the unit and total split of the groups above, for
                // example "DEF_H" returns "DEHJ".
                case "DEF":
                case "DEDJ":
                case "DEJJ1":
                case "DEJJ":
                case "DEGLJ":
                case "定额单价":
                    return "DEDJ";
                case "DEHJ":
                case "DEF_HJ":
                case "DEF_H":
                case "DEGLJHJ":
                case "定额合价":
                    return "DEHJ";
                case "DERCJ_DJ":
                case "DERCJDJ":
                case "DERCJ":
                case "定额工料机单价":
                case "定额工料机":
                case "定额直接费":
                case "定额直接费单价":
                    return "DEZJDJ";
                case "DEZJFHJ":
                case "DERCJ_HJ":
                case "DERCJHJ":
                case "定额工料机合价":
                case "定额直接费合计":
                    return "DEZJHJ";
                case "DEGRF":
                case "DEGR_D":
                case "DERGJJ":
                case "DERGDJ":
                case "DERG_D":
                case "定额人工单价":
                case "定额人工费":
                    return "DERGDJ";
                case "DEGRFHJ":
                case "DEGR_H":
                case "DERGHJ":
                case "DERG_H":
                case "定额人工费合价":
                case "定额人工合价":
                    return "DERGHJ";
                case "DECLDJ":
                case "DECL_DJ":
                case "DECL_D":
                case "DECLF":
                case "DECLJJ":
                case "定额材料费":
                case "定额材料单价":
                    return "DECLDJ";
                case "DECLHJ":
                case "DECL_H":
                case "DECLFHJ":
                case "定额材料费合价":
                case "定额材料合价":
                case "定额材料合计":
                    return "DECLHJ";
                case "DEJXDJ":
                case "DEJXF":
                case "DEJX_D":
                case "DEJX_DJ":
                case "DEJXJJ":
                case "定额机械费":
                case "定额机械单价":
                    return "DEJXDJ";
                case "DEJXHJ":
                case "DEJX_H":
                case "DEJXFHJ":
                case "定额机械费合价":
                case "定额机械合价":
                case "定额机械合计":
                    return "DEJXHJ";
                case "DERJFHDJ":
                    return "DERJDJ";
                case "DERJFHJ":
                    return "DERJHJ";
                case "DECJFDJ":
                    return "DECJDJ";
                case "DECJHHJ":
                    return "DECJHJ";
                // Several prefixes feed one target. For example, "DSJJ", "KSDJ" and "EXJJ" all
                // return "SQDJ".
                case "DSJJ":
                case "KSDJ":
                case "EXJJ":
                case "EXDJ":
                case "DSDJ":
                case "DSZJDJ":
                case "DSZJF":
                case "地市基价":
                case "税前基价":
                    return "SQDJ";
                case "KSHJ":
                case "EXHJ":
                case "EXZJF":
                case "DSHJ":
                case "DSZJHJ":
                    return "SQHJ";
                case "EXRGDJ":
                case "KSRGDJ":
                case "DSRGDJ":
                case "税前人工单价":
                    return "SQRGDJ";
                case "EXCLDJ":
                case "KSCLDJ":
                case "DSCLDJ":
                case "税前材料单价":
                    return "SQCLDJ";
                case "EXJXDJ":
                case "DSJXDJ":
                case "税前机械单价":
                    return "SQJXDJ";
                case "DSRGF":
                case "KSRGHJ":
                case "EXRGHJ":
                case "DSRGHJ":
                case "税前人工合计":
                case "税前人工合价":
                    return "SQRGHJ";
                case "EXCLHJ":
                case "KSCLHJ":
                case "DSCLHJ":
                case "DSCLF":
                    return "SQCLHJ";
                case "EXJXHJ":
                case "DSJXF":
                case "KSJXHJ":
                case "DSJXHJ":
                    return "SQJXHJ";
                // Worked case: "wjj_d" is uppercased to "WJJ_D" and returns "ZCDJ".
                case "ZC_DJ":
                case "ZCF":
                case "ZCDJ":
                case "WJJDJ":
                case "WJJ_D":
                case "ZCF_D":
                case "主材单价":
                case "主材费(单)":
                    return "ZCDJ";
                case "KSWJJDJ":
                case "KSZCDJ":
                case "SQWJJDJ":
                case "SQZCDJ":
                case "扣税主材单价":
                case "税前主材单价":
                    return "SQZCDJ";
                case "WJJHJ":
                case "WJJ_H":
                case "ZC_HJ":
                case "ZCHJ":
                case "ZCFHJ":
                case "ZCF_H":
                case "主材合价":
                case "主材费(合)":
                    return "ZCHJ";
                case "KSWJJHJ":
                case "KSZCHJ":
                case "SQWJJHJ":
                case "SQZCHJ":
                case "扣税主材合价":
                case "税前主材合价":
                    return "SQZCHJ";
                case "SB_DJ":
                case "SBDJ":
                case "SBF_DJ":
                case "SBF":
                case "设备单价":
                    return "SBDJ";
                case "SQSB_DJ":
                case "SQSBDJ":
                case "SQSBF_DJ":
                case "SQSBF":
                case "扣税设备单价":
                case "税前设备单价":
                    return "SQSBDJ";
                case "SB_HJ":
                case "SBHJ":
                case "SBF_HJ":
                case "SBFHJ":
                case "设备合价":
                case "设备费(合)":
                    return "SBHJ";
                case "SQSB_HJ":
                case "SQSBHJ":
                case "SQSBF_HJ":
                case "扣税设备合价":
                case "税前设备合价":
                    return "SQSBHJ";
                case "SBZCF":
                case "ZCSB_DJ":
                case "ZCSBF":
                case "ZCSBDJ":
                case "SBZC_DJ":
                case "SBZC":
                case "SBZCDJ":
                case "设备主材单价":
                    return "ZCSBDJ";
                case "ZCSB_HJ":
                case "ZCSBHJ":
                case "SBZC_HJ":
                case "SBZCFHJ":
                case "SBZCHJ":
                case "设备主材合价":
                case "主材设备合价":
                case "QDZCSBHJ":
                case "主材设备费合价":
                    return "ZCSBHJ";
                case "FCDJ":
                case "FC_DJ":
                    return "FCF";
                case "FCHJ":
                case "FC_HJ":
                    return "FCHJ";
                // Quantity codes end in _SL. For example, "GRXL" and "ZHGR" both return "GR_SL".
                case "GRSL":
                case "GR":
                case "ZHGRSL":
                case "ZHRGSL":
                case "ZHGR":
                case "DEGR":
                case "GRXL":
                case "综合工日":
                case "综合人工":
                    return "GR_SL";
                case "QDGRDJ":
                case "GR_DJ":
                case "GRDJ":
                    return "GR_DJ";
                case "JSGRSL1":
                    return "JX1_GR";
                case "JSGRSL2":
                    return "JX2_GR";
                case "JSGR":
                case "JSGR_XL":
                case "JSGRXL":
                case "JSGR_SL":
                case "JSGRSL":
                case "机上人日":
                case "机上工日":
                    return "JSGR_SL";
                case "JSGRHJ":
                case "JSGR_HJ":
                case "机上人工合价":
                    return "JSGR_HJ";
                case "JSGRDJ":
                case "机上人工单价":
                    return "JSGR_DJ";
                case "JGDJ":
                case "JGZRJC":
                case "甲供资源单价":
                    return "JG_DJ";
                case "JGHJ":
                case "JGZRHJ":
                case "JGZRF":
                case "甲供资源合价":
                    return "JG_HJ";
                // The unit form and the total form of this code resolve to the same result,
                // "QZJF".
                case "QZJFDJ":
                    return "QZJF";
                case "QZJFHJ":
                    return "QZJF";
                case "ZG_HJ":
                case "ZGJ":
                case "ZGF":
                case "ZG":
                case "暂估费(单)":
                case "ZG_DJ":
                    return "ZG_DJ";
                case "ZGHJ":
                case "ZGZR_HJ":
                case "ZGCLHJ":
                case "暂估费(合)":
                case "ZGFHJ":
                    return "ZG_HJ";
                // Material quantity codes normalise to an underscore form, for example "GCLSL"
                // returns "GC_SL" and "MCRL" returns "MC_SL".
                case "GCRL":
                case "GC_XL":
                case "GCL_XL":
                case "GCLSL":
                case "GCL_SL":
                    return "GC_SL";
                case "GJL":
                case "GJ_XL":
                case "GJL_SL":
                case "GJL_XL":
                case "GJLSL":
                case "GJRL":
                    return "GJ_SL";
                case "MCRL":
                case "MCL_XL":
                case "MC_XL":
                case "MCLSL":
                case "MCL_SL":
                case "MCSL":
                    return "MC_SL";
                case "SNRL":
                case "SNL_XL":
                case "SNL_SL":
                case "SN_XL":
                case "SNLSL":
                case "SNSL":
                case "SNXL":
                    return "SN_SL";
                case "HNTRL":
                case "HNT_XL":
                case "HNTXL":
                case "HNT_SL":
                case "HNTSL":
                    return "HNT_SL";
                case "SPT_SL":
                case "SPTSL":
                case "SPHNTSL":
                case "SPHNT":
                case "SPHNTL":
                case "SPTL":
                case "SPTRL":
                case "SPHNTXL":
                case "SPT_XL":
                case "SPTXL":
                    return "SPT_SL";
                case "XJT_XL":
                case "GCL_HJ":
                case "GC_HJ":
                case "GCHJ":
                    return "GC_HJ";
                case "MCL_HJ":
                case "MC_HJ":
                case "MCHJ":
                    return "MC_HJ";
                case "SNL_HJ":
                case "SN_HJ":
                case "SNHJ":
                    return "SN_HJ";
                case "HNT_HJ":
                case "HNTHJ":
                    return "HNT_HJ";
                case "SPT_HJ":
                case "SPTHJ":
                    return "SPT_HJ";
                case "XJT_HJ":
                    return "XJT_HJ";
                // Each of these groups gathers unit, total and EX-prefixed spellings into one _JC
                // code, for example "EXRGJC" returns "RG_JC".
                case "RG_JC":
                case "RGJC":
                case "RGJCHJ":
                case "RGJCDJ":
                case "EXRGJC":
                    return "RG_JC";
                case "CL_JC":
                case "CLJC":
                case "CLJCHJ":
                case "CLJCDJ":
                case "EXCLJC":
                    return "CL_JC";
                case "JX_JC":
                case "JXJC":
                case "JXJCHJ":
                case "JXJCDJ":
                case "EXJXJC":
                    return "JX_JC";
                case "RCJJC":
                case "RCJJCHJ":
                    return "ZR_JC";
                case "JSGRJC":
                case "JSGR_JC":
                    return "JSGR_JC";
                case "SPTJC":
                case "SPHNTJC":
                    return "SPT_JC";
                case "SPTJJ":
                    return "SPHNTJJ";
                // The numeric suffix is kept and only the leading letters change: "ZRDLF2" returns
                // "DLF2".
                case "ZRDLF":
                    return "DLF";
                case "ZRDLF1":
                    return "DLF1";
                case "ZRDLF2":
                    return "DLF2";
                case "ZRDLF3":
                    return "DLF3";
                // Each CS code gains an underscore after CS: "CSRGF" returns "CS_RGF".
                case "CSRGF":
                    return "CS_RGF";
                case "CSCLF":
                    return "CS_CLF";
                case "CSJXF":
                    return "CS_JXF";
                case "CSDERGF":
                    return "CS_DERGF";
                case "CSDECLF":
                    return "CS_DECLF";
                case "CSDEJXF":
                    return "CS_DEJXF";
                case "CSQTF":
                    return "CS_QTF";
                // The bare four-letter group codes are caught here, before the default branch.
                // "STXM" therefore returns "ST_HJ" rather than the "ST_" its prefix rewrite would
                // give.
                case "STXM":
                case "FBFX":
                    return "ST_HJ";
                case "JXCS":
                    return "JS_HJ";
                case "ZZCS":
                    return "ZZ_HJ";
                case "CSXM":
                    return "CS_HJ";
                case "QTXM":
                    return "QT_HJ";
                case "LXXM":
                    return "LX_HJ";
                default:
                    // Unlisted codes starting with a known group prefix have that prefix
                    // rewritten: "STXMRGF" becomes "ST_RGF". Replace changes every occurrence of
                    // the four letters in the string, not only the leading one.
                    if (Old_VauleCode.StartsWith("STXM"))
                    {
                        return Old_VauleCode.Replace("STXM", "ST_");
                    }
                    // FBFX and STXM are both rewritten to the ST_ prefix, for example "FBFX01"
                    // becomes "ST_01".
                    if (Old_VauleCode.StartsWith("FBFX"))
                    {
                        return Old_VauleCode.Replace("FBFX", "ST_");
                    }
                    // "JXCS1" becomes "JS_1". The prefixes do not overlap, so the order of these
                    // tests does not affect the result.
                    if (Old_VauleCode.StartsWith("JXCS"))
                    {
                        return Old_VauleCode.Replace("JXCS", "JS_");
                    }
                    if (Old_VauleCode.StartsWith("ZZCS"))
                    {
                        return Old_VauleCode.Replace("ZZCS", "ZZ_");
                    }
                    if (Old_VauleCode.StartsWith("CSXM"))
                    {
                        return Old_VauleCode.Replace("CSXM", "CS_");
                    }
                    if (Old_VauleCode.StartsWith("QTXM"))
                    {
                        return Old_VauleCode.Replace("QTXM", "QT_");
                    }
                    if (Old_VauleCode.StartsWith("LXXM"))
                    {
                        return Old_VauleCode.Replace("LXXM", "LX_");
                    }
                    // Codes that match nothing come back uppercased, for example "abc" returns
                    // "ABC". Unlisted Chinese text comes back unchanged.
                    return Old_VauleCode.ToUpper();
            }
        }
    }
}
