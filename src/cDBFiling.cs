/*
 * Builds cost-analysis indicators for a cost file across all of its child floors.
 * CalculateAnalysis first loads the fare definitions through GetAnalysis. It then works through
 * each floor that has a base resource set. It renews that floor's resources and prices every
 * resource that has a nonzero quantity. Resources are merged by ID into mFiling.AnanlyRes, with
 * quantities and fares summed across floors. Each fare item's value for the floor is also added
 * into mFiling.AnalyTab. GetAnalysis switches the connection type and marks the project busy for
 * the duration of its query, and restores both afterwards. SaveProCatalog runs the fare, resource
 * and report save methods in that order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using cJKTools;

using cJkBasicObject;
using cJKBasicDB;
using cJKBasicKey;
using cJKBasicTableMould;
using Newtonsoft.Json;
using System.Web.Script.Serialization;

namespace evroLio
{
    /// <summary>
    /// 文件数据操作类
    /// </summary>
    public class cDBFiling : cEngineDB
    {
        public cDBFiling()
        {
            // Defaults to the WEB connection, which is the type that GetAnalysis restores by
            // default.
            this.ConnType = "WEB";
        }

        /// <summary>
        /// 自动纠错并指标统计
        /// </summary>
        /// <param name="mFiling">造价文件</param>
        /// <returns>返回操作是否成功</returns>
        public bool CalculateAnalysis(CostFiling mFiling)
        {
            try
            {
                // A null file or a null floor list returns false without changing anything.
                if (mFiling == null) return false;
                if (mFiling.g_ChildFloors == null) return false;
                CalculateResource cr = new CalculateResource();
                // Resetting the dictionary on each call keeps totals from an earlier run from
                // carrying over.
                mFiling.AnanlyRes=new Dictionary<string, vResource>();
                // An empty string selects the WEB branch; if loading fails, AnalyTab is null and
                // the per-floor fare totals are skipped.
                mFiling.AnalyTab = GetAnalysis("");
                cDept nowDept = new cDept();
                CalculateResource cCR;
                vResource vr=null;
                bool jIsSTJ = false;
                double resultFee = 0;
                foreach (cValidFloor ch in mFiling.g_ChildFloors)
                {
                    // cr is shared across floors and only renews resources, while cCR is created
                    // fresh for each floor and does the pricing.
                    cr.NowFloor = ch;//每次必新的楼层
                    nowDept = ch.GetBaRes();
                    // Floors with no base resource set are skipped entirely, including their fare
                    // totals.
                    if (nowDept != null)
                    {
                        cCR = new CalculateResource();
                        cCR.NowFloor = ch;//每次必新的楼层
                        // If renewal fails, the resource merge is skipped for that floor, but its
                        // fare totals are still added.
                        if (cr.RenewalFloorRes(nowDept, false))
                        {
                            foreach (vResource r in nowDept.getResources().Values)
                            {
                                if (r.getCHE() != null)
                                {
                                    // Every resource that has a CHE gets type 1, even when its
                                    // quantity is zero and it is not priced.
                                    r.setRType(1);
                                    if (r.getRNum() != 0)
                                    {
                                        cCR.CalculateDiFare(r, 0, null);
                                        // A null or empty ID is set to empty, so the next check
                                        // skips that resource and it is never merged.
                                        if (string.IsNullOrEmpty(r.getCHE().GetID()))
                                        {
                                            r.getCHE().SetID("");
                                        }
                                        if (!string.IsNullOrEmpty(r.getCHE().GetID()))
                                        {
                                            jIsSTJ = r.getCHE().IsSTJ();
                                            // Looks up by CHE ID but adds under vr.Getkey(), so
                                            // merging across floors relies on the two being the
                                            // same.
                                            if (!mFiling.AnanlyRes.Keys.Contains(r.getCHE().GetID()))
                                            {
                                                vr = r.CloneRes();
                                                vr.setCHE(r.getCHE());
                                                vr.setRNum(r.getRNum());
                                                // The fare is rounded to cents, away from zero; for
                                                // example, quantity 0.5 at price 2.25 gives 1.125,
                                                // which becomes 1.13.
                                                vr.setRFare(Math.Round(r.getRNum() * r.getCHE().GetPrice(), 2, MidpointRounding.AwayFromZero));
                                                mFiling.AnanlyRes.Add(vr.Getkey(), vr);
                                            }
                                            else
                                            {
                                                vr = mFiling.AnanlyRes[r.getCHE().GetID()];
                                                vr.setRNum(vr.getRNum() + r.getRNum());
                                                // The total is a sum of per-floor rounded fares; two
                                                // floors each with 0.5 at 2.25 total 2.26, not the
                                                // 2.25 that rounding 1.0 × 2.25 once would give.
                                                vr.setRFare(vr.getRFare() + Math.Round(r.getRNum() * r.getCHE().GetPrice(), 2, MidpointRounding.AwayFromZero));
                                            }
                                            // The STJ flag of the latest floor's resource
                                            // overwrites the one on the merged entry.
                                            vr.getCHE().SetSTJ(jIsSTJ);
                                        }
                                    }
                                }
                            }
                        }
                        //汇总费用……
                        if (mFiling.AnalyTab != null)
                        {
                            if (ch.GetFloorDataTab() != null)
                            {
                                if (mFiling.AnalyTab.getAllFare() != null)
                                {
                                    foreach (cFareItem f in mFiling.AnalyTab.getAllFare().Values)
                                    {
                                        // Each fare item accumulates, floor by floor, the value
                                        // computed for its code from that floor's data table.
                                        resultFee = ch.GetAnanlyVarResulut(f.GetFareCode(), nowDept, ch.GetFloorDataTab());
                                        f.SetFareValue(f.GetFareValue() + resultFee);
                                    }
                                }
                            }
                        }
                    }
                }
                // Returns true even when some floors were skipped or failed renewal.
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        private cFareTab GetAnalysis(string connstring)
        {
            // Saved so the finally block can put the caller's connection type back.
            string tempType = this.ConnType;
            cFareTab FareTable = null;
            System.Data.DataSet ds = null;
            bool oldBusy = false;
            try
            {
                // Without a project there is no fare table, so CalculateAnalysis leaves AnalyTab
                // null.
                if (this.NowProject == null) return null;
                oldBusy = this.NowProject.IsBusy;
                this.NowProject.IsBusy = true;
                // A non-empty path switches to MDB and replaces MconnString, and the finally block
                // does not restore MconnString.
                if (connstring.Length > 0)
                {//指定数据库
                    this.ConnType = "MDB";
                    this.MconnString = connstring;
                    // Both branches run the same query, ordered by fCode.
                    ds = this.GetSQLDataSet("select sCode,fName,Expressions from t_sys_FareInfo order by fCode ASC", false, false);
                }
                else
                {//自身处理
                    this.ConnType = "WEB";
                    ds = this.GetSQLDataSet("select sCode,fName,Expressions from t_sys_FareInfo order by fCode ASC", false, false);
                }
                if (ds == null)
                    return null;
                //读取费用表
                FareTable = new cFareTab();
                FareTable.setAllFare(new Dictionary<string, cFareItem>());
                cFareItem fao = null;
                foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
                {
                    fao = new cFareItem();
                    fao.SetFareCode(cJKTools.CTools.GetFieldString(dr["sCode"]));
                    fao.SetFareName(cJKTools.CTools.GetFieldString(dr["fName"]));
                    fao.SetExpressions(cJKTools.CTools.GetFieldString(dr["Expressions"]));
                    fao.SetFareDynamicCaption(fao.GetFareCode());
                    if (FareTable.getAllFare() == null)
                    {
                        FareTable.setAllFare(new Dictionary<string, cFareItem>());
                    }
                    // When sCode values repeat, the first row is kept.
                    if (!FareTable.getAllFare().ContainsKey(fao.GetFareCode()))
                    {
                        FareTable.getAllFare().Add(fao.GetFareCode(), fao);
                    }
                }
                // Called once, after all rows have been loaded.
                FareTable.__calculateFaresOrder();
                return FareTable;
            }
            catch
            {
                // On an exception, returns whatever was built so far, which may be null or a
                // partly filled table.
                return FareTable;
            }
            finally
            {
                this.ConnType = tempType;
                if (this.NowProject != null)
                {
                    // Restores the earlier busy flag rather than clearing it, so nested busy
                    // states survive.
                    this.NowProject.IsBusy = oldBusy;
                }
            }
        }
        /// <summary>
        /// 保存工程指标
        /// </summary>
        /// <param name="mFiling">工程文件</param>
        public void SaveProCatalog(CostFiling mFiling)
        {
            try
            {
                if (mFiling == null) return;
                // Exceptions from any of the three saves are rethrown to the caller; each save
                // method catches its own errors and shows a message box.
                SaveZB_Fare(mFiling);
                SaveZB_Resource(mFiling);
                SaveZB_Report(mFiling);
            }
            catch (Exception err)
            {
                throw err;
            }

        }
        /// <summary>
        /// 保存工程指标中的分部造价指标(计算结果数据)信息。
        /// </summary>
        /// <param name="mFiling">工程文件</param>
        /// <returns>返回操作是否成功</returns>
        public bool SaveZB_Report(CostFiling mFiling)
        {
            try
            {
                return false;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("写入分部造价指标错误！\n" + ex.Message, "错误提示", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
        }
        /// <summary>
        /// 保存工程指标中的材料机械等人材机指标(计算结果数据)信息。
        /// </summary>
        /// <param name="mFiling">工程文件</param>
        /// <returns>返回操作是否成功</returns>
        public bool SaveZB_Resource(CostFiling mFiling)
        {
            try
            {
                if (mFiling == null) return false;
                if (mFiling.AnanlyRes == null) return false;
                return false;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("写入资源指标错误！\n" + ex.Message, "错误提示", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
        }

        /// <summary>
        /// 保存工程指标中的额外指标(计算结果数据)信息。
        /// </summary>
        /// <param name="mFiling">工程文件</param>
        /// <returns>返回操作是否成功</returns>
        public bool SaveZB_Fare(CostFiling mFiling)
        {
            try
            {
                if (mFiling == null) return false;
                if (mFiling.AnalyTab == null) return false;
                return false;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("写入费用指标错误！\n" + ex.Message, "错误提示", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
        }
    }
}
