/*
 * Holds cValidFloor helpers that work on the floor's shared tables: the node table fDepts, and the
 * lookups FindDeptByKey, FindTaskByKey and FindResByKey. GetNodeType classifies a node from its
 * parent and sort code, and calls GetNodeJobState, which recurses through ᜀ to find one sort code
 * shared by a whole subtree. GetLeafNode, GetTemDepts and GetNodeLockState choose node lists and
 * lock states. DisplaceSonWorder rewrites number prefixes from a node down through its subtree.
 * CompareDeptInfo and CompareTaskInfo test two nodes or tasks for equality within tolerances.
 * AddTolRes, RenewTolRes and RenewResouce insert or refresh entries in the resource dictionary,
 * and RenewResouce can load a record from PathResourceDB and pass it to RenewTolRes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using cJkBasicObject;

namespace evroLio
{
    public partial class cValidFloor : cBasicFloor
    {
        #region 工料机重算部分的通用函数________________
        /// <summary>
        /// 获得费用表节点类型 节点类型 -1不可用于计算部分，0<=唯一节点类型<50，50<=节点是子节点汇总小计<60
        /// </summary>
        /// <param name="uDept">费用表节点</param>
        /// <returns>0<=唯一节点<50，50<=节点是子节点汇总小计<60</returns>
        public int GetNodeType(cDept uDept)
        {

            //检查重要的错误1：节点及上下节点出错
            if (uDept == null)
                return -1;
            // A false result from __ne22aa5195d3e052c35b9387e(false) gives -1, the same result as
            // a null node.
            if (!uDept.__ne22aa5195d3e052c35b9387e(false))
                return -1;

            //1  如果已设置为特殊专业专业不为空，则强制为特殊专业 例如钢材调差 ，不以Number判断从而避免一些重算的问题
            //editor fix here   2012-02-17
            if (uDept.GetParentDept() == null)
            {
                // For a node with no parent, ᜋ(0, true) decides the result: at 50 or above it is 1
                // whatever the sort code is, and below 50 only an empty sort code gives 0.
                if (uDept.ᜋ(0, true) < 50)
                {
                    //2  如果不是子节点，则如果不在P例如（节点的单位为空,则有可能是非法节点） 则为封面之类的
                    // adminP如果是节点 则 为
                    if (string.IsNullOrEmpty(uDept.GetSortCode()))
                        return 0;
                    else
                        return 1;
                }
                else//3  子节点
                {
                    return 1;
                }
            }
            else if (!string.IsNullOrEmpty(((cBudget)uDept.GetParentDept()).GetSortCode()))//强制为指定专业
            {
                //1  如果已设置为特殊专业专业不为空，则强制为特殊专业 例如钢材调差 ，不以Number判断从而避免一些重算的问题
                //editor fix here   2012-02-17
                return 2;
            }
            else
            {
                // When the parent's sort code is empty, the node's own sort code only acts as a
                // gate. If it is non-empty it is replaced by the common code of the subtree from
                // GetNodeJobState, so a subtree whose codes disagree also ends with 0, because
                // GetNodeJobState returns "" in that case.
                string GeSpeic = uDept.GetSortCode();
                if (!string.IsNullOrEmpty(GeSpeic))
                {
                    //getlevel大于等于60为自动判断GeSpeic无所谓
                    //editor fixer here 2012-7-4
                    GeSpeic = GetNodeJobState(uDept.GetPartID(), false);
                }
                if (string.IsNullOrEmpty(GeSpeic))
                {
                    //封面之类的不能公式计算
                    return 0;
                }
                else
                    return 1;
            }

        }
        /// <summary>
        /// 获取专业节点定额专业类型代码      
        /// 如果节点不是专业节点 则判断子节点，如果下级节点相同则返回下级节点专业类型，否则返回子节点
        /// </summary>
        /// <param name="IsDW"></param>
        /// <returns></returns>
        public string GetNodeJobState(string sKey, bool IsDW)
        {
            cDept pNode;
            try
            {
                // The node is looked up by key rather than passed in, so the recursion below
                // passes each entry's GetPartID. An unknown key, or a node whose ᜀ is null, gives
                // the empty string.
                pNode = FindDeptByKey(sKey);
                if (pNode == null)
                    return "";
                if (pNode.ᜀ == null)
                    return "";
                int Lvl=0;

                string fGeSpeic = "";
                string GeSpeic = "";
                string FindKey;
                // At a ᜋ level of 50 or above the node's own sort code is the answer. An empty one
                // is first filled through RepairSpecialty, so later calls read the stored value
                // directly.
                Lvl = pNode.ᜋ(0, true);
                if (Lvl >= 50)
                {
                    if (string.IsNullOrEmpty(pNode.GetSortCode()))
                    {
                        pNode.__n72e339a6c48df2d7f70e5ceb(RepairSpecialty(pNode, false));
                    }
                    return pNode.GetSortCode();
                }

                //不是子节点按下级节点是否有定义，没有定义则返回节点对应的定额类型，有定义则判断下级节点是否一致，不一致则定额类型为空。
                //editor 2012-06-18

                foreach (cDept vNode in pNode.ᜀ)
                {
                    if (vNode == null)
                        continue;
                    // Entries whose GetNodeType() is 50 or above take no part in choosing the
                    // common code.
                    if (vNode.GetNodeType() >= 50)
                        continue;

                    Lvl = vNode.ᜋ(0, true);
                    // An entry at level 0 or below, or at 50 or above, contributes its own sort
                    // code. An entry between those levels contributes the common code of its own
                    // subtree, found by recursion.
                    if (Lvl<=0||Lvl>=50)
                    {
                        GeSpeic = vNode.GetSortCode();
                    }
                    else
                    {
                        FindKey=vNode.GetPartID();
                        GeSpeic = GetNodeJobState(FindKey, IsDW);
                    }

                    // The first non-empty code seeds fGeSpeic, and any later code that differs
                    // from it ignoring case, an empty one included, ends the search with "".
                    // Example: "A","a" gives "A"; "A","B" gives ""; "","A" gives "A"; "A","" gives
                    // "".
                    if (fGeSpeic == "")
                    {
                        fGeSpeic = GeSpeic;
                    }
                    else if (string.Compare(fGeSpeic, GeSpeic, true) != 0)
                    {
                        return "";
                    }

                }
                // A node with no counted entries returns "".
                return fGeSpeic;

            }
            catch
            {
                // Any exception, whether from the lookup, RepairSpecialty or the recursion, is
                // also turned into "".
                return "";
            }
        }
        #endregion



        #region 费用表函数_
        /// <summary>
        /// 查找叶节点。限定叶节点的性质为：直接参与计算的节点。
        /// 条件：不是匹配节点，不是数据表格，合同节点的没有意义
        /// </summary>
        public List<cDept> GetLeafNode(cDept pNode)
        {
            // Returns null, not an empty list, when the node or the node table fDepts is missing.
            if (pNode == null)
                return null;

            if (fDepts == null)
                return null;
            
            //子节点号必须在List中
            List<cDept> gLeaf = new List<cDept>();
            // Descendants are found by number prefix. For a node numbered "03", only numbers that
            // start with "03." match: "030.1" is excluded, while "03.00001.00002" is included at
            // any depth.
            string szStartCode = pNode.GetXuhao() + ".";

            // This scans the whole node table rather than the child lists, keeps only nodes whose
            // value from GetCrade() is non-zero, and orders them by StateID, so the order of the result
            // follows StateID and not the tree.
            foreach (cDept vNode in from c in fDepts.Values where c != null && c.GetCrade() != 0 && c.GetXuhao().StartsWith(szStartCode) orderby c.StateID select c)
            {
                // A node is a leaf here only when IsBDNovalid is false for it and its level is 50 or above.
                // A node with nothing matching gives an empty list, not null.
                if (vNode != null && vNode.GetCrade() != 0 && !IsBDNovalid(vNode) && vNode.ᜋ(0, false) >= 50)
                {
                    if (gLeaf == null)
                        gLeaf = new List<cDept>();
                    gLeaf.Add(vNode);
                }
            }
            return gLeaf;
        }
        /// <summary>
        /// 判断用户对费用表节点的锁定控制情况
        /// </summary>
        /// <param name="vBudget">所操作的费用表节点</param>
        /// <param name="OnlyAdd">如果是增值工程的特殊状态</param>
        /// <returns>用户对节点的控制情况</returns>
        public cMouldCase GetNodeLockState(cBudget vBudget, bool OnlyAdd)
        {
            // The checks run in order of precedence. A missing node allows editing (CASE0), a
            // read-only floor forces CASE1000, and process locks are consulted only after both.
            try
            {
                //费用表节点不存在，能够修改。
                if (vBudget == null)
                    return cMouldCase.CASE0;

                //只读状态，不能修改。
                if (GetG_OnlyRead())
                    return cMouldCase.CASE1000;

                // When ទ() is below EngineWorkState.Gantt, or g_ProceChild is null, the node's
                // stored lock value is cast straight to cMouldCase and no process is looked up.
                if (vBudget.ទ() < cJKBasicKey.seldaNiaClassAlly.EngineWorkState.Gantt || g_ProceChild == null)
                    return (cMouldCase)vBudget.GetLockState();

                // Otherwise the process for the node's part ID is fetched. If GetProceLock, given
                // OnlyAdd, returns true, CASE1000 overrides the stored state.
                cJkProces aProj = GetAppProces(vBudget.GetPartID(), false);
                if (aProj != null)
                {
                    if (GetProceLock(aProj, OnlyAdd))
                        return cMouldCase.CASE1000;
                }
                //j前是什么就是什么，以前为int，以后为cMouldCase
                int zc = vBudget.GetLockState();
                return (cMouldCase)zc;
            }
            catch
            {
                // An exception yields CASE0, the same result as a missing node.
                return cMouldCase.CASE0;
            }
        }
        /// <summary>
        /// 返回数据细表对上级节点的批示
        /// </summary>
        public List<cDept> GetTemDepts(cDept mDept)
        {
            //根据cDept comment数据的设定决定grid中的信息
            try
            {
                // The checks are ordered and the first match wins. A ShowID of "DaseDept" or
                // "JxDept" (a case-sensitive compare) returns ᜀ as it is, and so does a node whose
                // ទ() equals Gantt.
                if (string.Compare(mDept.GetShowID(),"DaseDept")==0||
                    string.Compare(mDept.GetShowID(),"JxDept")==0)
                {
                    return mDept.ᜀ;
                }
                if (mDept.ទ() == cJKBasicKey.seldaNiaClassAlly.EngineWorkState.Gantt)
                {
                    return mDept.ᜀ;
                }
                // A node whose GetNodeType() is 50 or above returns a new one-element list that
                // holds only itself.
                if (mDept.GetNodeType() >= 50)//数据子节点
                {
                    List<cDept> mDdmx = new List<cDept>();
                    mDdmx.Add(mDept);
                    return mDdmx;
                }

                // When ᜋ(0, false) is 50 or above, ᜇ is preferred and ᜀ is the fallback. The
                // node's own list reference is returned, not a new list.
                if (mDept.ᜋ(0, false) >= 50)//子节点统计
                {
                    if (mDept.ᜇ != null)
                    {
                        return mDept.ᜇ;
                    }
                    return mDept.ᜀ;
                }

                //名称，编码，单位
                return GetLeafNode(mDept);
            }
            catch
            {
                // A null mDept, or any other exception, gives null.
                return null;
            }
        }
        /// <summary>
        /// 按新的前缀规则统一调整节点（前缀变化，祖先节点变化，但号不变）前缀统一用ឧ
        /// </summary>
        public void DisplaceSonWorder(string StrID,string OldWor, string NewWor,int SonNum)
        {
            // num counts the entries of ᜀ as they are visited, so each child receives its 1-based
            // position as SonNum.
            int num = 0;

            // Identical prefixes leave nothing to do. The comparison is exact and case-sensitive.
            if (OldWor == NewWor)
                return;

            //得到节点
            cDept aCur = FindDeptByKey(StrID);

            if (aCur == null)
                return;
            cDept aDad = null;
            // Any exception is caught and ignored. The rest of this node's work stops, including
            // children not yet visited, but every recursive call has its own handler, so a failure
            // inside one child does not stop its siblings.
            try
            {
                string endWor = "";
                // CurLvl keeps the depth before any change, so the fare-state check further down
                // can tell whether the depth moved.
                int CurLvl = aCur.GetCrade();
                // A node without a parent keeps its number and links unchanged, but the recursion
                // below still walks its subtree, so a whole tree can be renumbered starting from
                // the root.
                aDad = aCur.GetParentDept();
                //支持同时处理根节点
                if (aDad != null)
                {
                    // Nodes whose GetNodeType() is below 50 keep their own suffix. An empty number
                    // becomes NewWor, and a number starting with OldWor has that prefix swapped:
                    // with OldWor "01" and NewWor "03", "01.00002" becomes "03.00002". An empty
                    // OldWor matches every number, so NewWor is placed in front of the whole
                    // number.
                    if (aCur.GetNodeType() < 50)
                    {
                        if (string.IsNullOrEmpty(aCur.GetXuhao()))
                        {
                            aCur.SetXuhao(NewWor);
                        }
                        else if (aCur.GetXuhao().StartsWith(OldWor))
                        {
                            //后缀部分
                            endWor = aCur.GetXuhao().Substring(OldWor.Length);
                            aCur.SetXuhao(NewWor + endWor);
                        }
                        // A node with an empty StateID gets its sWbs filled from GetDefaultCode.
                        if (aCur.StateID == "")
                        {
                            aCur.set_sWbs(aCur.GetDefaultCode());
                        }
                    }
                    else
                    {
                        // For GetNodeType() of 50 or above with an empty OldWor, the number is
                        // rebuilt from the parent's number plus SonNum padded to five digits. The
                        // top-down recursion has already rewritten the parent's number. Example:
                        // parent "03" and SonNum 7 give "03.00007".
                        if (string.IsNullOrEmpty(OldWor))
                        {
                            aCur.SetXuhao(aDad.GetXuhao() + "." + SonNum.ToString("00000"));
                        }
                        else if (!string.IsNullOrEmpty(aCur.GetXuhao()) && aCur.GetXuhao().StartsWith(OldWor))
                        {
                            //后缀部分
                            endWor = aCur.GetXuhao().Substring(OldWor.Length);
                            aCur.SetXuhao(NewWor + endWor);
                        }
                    }


                    if (aDad != null)
                    {
                        // The parent's part ID and the parent reference are both written back to
                        // the node, keeping them in step with the tree walk.
                        aCur.__n353581f5e56762bc03effb33(aDad.GetPartID());
                        aCur.SetParentDept(aDad);
                        // When the depth is not the parent's depth plus one, SetRelatingFareChange
                        // is called on the node before SetLevel changes the depth.
                        if (aCur.GetCrade() != aDad.GetCrade() + 1)//层次未维护
                        {
                            SetRelatingFareChange(aCur);
                            aCur.SetLevel(aDad.GetCrade() + 1);
                        }
                        // A GetNodeType() below 20 is replaced by the parent's type plus one; for
                        // example, a parent type of 3 gives 4.
                        if (aCur.GetNodeType() < 20)//经济细分未维护
                        {
                            aCur.SetStype(aDad.GetNodeType() + 1);
                        }

                    }
                    else//根节点
                    {
                        aCur.SetLevel(0);
                        if (aCur.GetNodeType() < 20)//经济细分未维护
                        {
                            aCur.SetStype(0);
                        }
                    }

                    // The save flag is raised to at least 6 and never lowered; values of 6 or more
                    // stay as they are.
                    if (aCur.GetWillSave() < 6)
                    {
                        aCur.__n7e6de8310002e8a3b1672ab1(6);
                    }
                    // Only a node whose depth actually changed gets its fare state reset, and only
                    // when GetNodeType() is 60 or above and the flag is currently 0.
                    if (aCur.GetCrade() != CurLvl)
                    {
                        if (aCur.GetNodeType() >= 60 && aCur.GetFareState() == 0)
                        {
                            aCur.SetFareState(6); 
                        }
                    }

                }

                //递归
                if (aCur.ᜀ != null)
                {
                    // Each recursive call passes the same OldWor and NewWor, so every descendant
                    // gets the same prefix swap.
                    foreach (cDept vStrID in aCur.ᜀ)
                    {
                        num += 1;
                        DisplaceSonWorder(vStrID.GetPartID(), OldWor, NewWor, num);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                aCur = null;
                aDad = null;
            }

        }
        /// <summary>
        /// 比较费用表节点信息是否相同 相同返回true
        /// </summary>        
        public bool CompareDeptInfo(cDept aDept, cDept vDept, bool NoNumber)
        {
            // Amounts must differ by less than 0.001, and GetSbdj values by less than 0.01, to
            // count as equal. For example, amounts 10.0004 and 10.0 match, but 10.002 and 10.0 do
            // not.
            double zcDec = 0.001;//比较的精细阀值 单价1厘只能说 2012-03-29

            // The same reference, including both being null, counts as equal; exactly one null
            // counts as unequal.
            if (aDept == vDept)
                return true;
            if (aDept == null)
                return false;
            if (vDept == null)
                return false;
            // Text fields are compared ignoring case, so "m3" and "M3" count as the same unit.
            if (string.Compare(aDept.GetShowID(), vDept.GetShowID(), true) != 0)
                return false;
            if (string.Compare(aDept.GetNumber(), vDept.GetNumber(), true) != 0)
                return false;
            if (string.Compare(aDept.GetDescrip(), vDept.GetDescrip(), true) != 0)
                return false;
            if (string.Compare(aDept.GetUnit(), vDept.GetUnit(), true) != 0)
                return false;
            if (string.Compare(aDept.GetParentID(), vDept.GetParentID(), true) != 0)
                return false;

            if (string.Compare(aDept.GetDeMark(), vDept.GetDeMark(), true) != 0)
                return false;
            if (aDept.GetNodeType() != vDept.GetNodeType())
                return false;


            // When NoNumber is true, the code-dependent fields and the quantity tolerance check
            // are skipped, but the value from GetSbdj is always compared.
            if (!NoNumber)
            {
                // Expressions are compared only when __nf49f21b85715087a7275ff65(true) on aDept is
                // true; the same flag on vDept is not checked.
                if (aDept.__nf49f21b85715087a7275ff65(true))
                {
                    if (string.Compare(aDept.GetExpressions(), vDept.GetExpressions(), true) != 0)
                        return false;
                }

                if (Math.Abs(aDept.GetAmount() - vDept.GetAmount()) >= zcDec)
                {
                    return false;
                }

            }

            if (Math.Abs(aDept.GetSbdj() - vDept.GetSbdj()) >= 0.01)
            {
                return false;
            }


            // Null ᜁ lists are counted as zero, so a null list and an empty list compare as equal.
            int aTaskCount = 0;
            int vTaskCount = 0;
            if (aDept.ᜁ != null)
                aTaskCount = aDept.ᜁ.Count;
            if (vDept.ᜁ != null)
                vTaskCount = vDept.ᜁ.Count;
            if (aTaskCount != vTaskCount)
            {
                return false;
            }

            cTask aldTask = null;
            if (aDept.ᜁ != null)
            {
                foreach (cTask aTask in aDept.ᜁ)
                {
                    // Each task of aDept is paired with whatever FindTaskByKey returns for that
                    // task's own part ID and compared through CompareTaskInfo with the same
                    // NoNumber. A key that is not found makes the nodes unequal.
                    aldTask = FindTaskByKey(aTask.GetPartID());
                    if (aldTask == null)
                        return false;
                    if (CompareTaskInfo(aTask, aldTask, NoNumber) == false)
                        return false;
                }
                return true;
            }
            else
            {
                return true;
            }

        }

        //工程量细表任务的比较
        public bool CompareTaskInfo(cTask aTask, cTask vTask, bool NoNumber)
        {
            // Uses the same 0.001 tolerance as CompareDeptInfo, with 0.01 for GetSbdj and 0.0001
            // for sub-item quantities and coefficients.
            double zcDec = 0.001;//比较的精细阀值 单价1厘只能说 2012-03-29

            if (aTask == vTask)
                return true;
            if (aTask == null)
                return false;
            if (vTask == null)
                return false;
            // ShowID, number, unit and base price are always compared. Every other field is
            // compared only when NoNumber is false: text ignoring case, numbers within tolerance.
            if (string.Compare(aTask.GetShowID(), vTask.GetShowID(), true) != 0)
                return false;
            if (string.Compare(aTask.GetNumber(), vTask.GetNumber(), true) != 0)
                return false;
            if (string.Compare(aTask.GetUnit(), vTask.GetUnit(), true) != 0)
                return false;
            if (Math.Abs(aTask.GetBasePrice() - vTask.GetBasePrice()) >= zcDec)
                return false;

            if(!NoNumber)
            {
                if (string.Compare(aTask.GetDescrip(), vTask.GetDescrip(), true) != 0)
                    return false;
                if (string.Compare(aTask.GetParentID(), vTask.GetParentID(), true) != 0)
                    return false;
                
                if (string.Compare(aTask.GetDeMark(), vTask.GetDeMark(), true) != 0)
                    return false;
                if( aTask.GetNodeType() != vTask.GetNodeType())
                    return false;

                if (aTask.__nf49f21b85715087a7275ff65(true))
                {
                    if (string.Compare(aTask.GetExpressions(), vTask.GetExpressions(), true) != 0)
                        return false;
                }
                
                if (Math.Abs(aTask.GetAmount() - vTask.GetAmount()) >= zcDec)
                    return false;

                if (Math.Abs(aTask.GetSbdj() - vTask.GetSbdj()) >= 0.01)
                    return false;

                if (Math.Abs(aTask.GetLabourBase() - vTask.GetLabourBase()) >= zcDec)
                    return false;
                if (Math.Abs(aTask.GetMaterialBase() - vTask.GetMaterialBase()) >= zcDec)
                    return false;
                if (Math.Abs(aTask.GetMachineBase() - vTask.GetMachineBase()) >= zcDec)
                    return false;
                // When NoNumber is false, both tasks must be cBudget instances, because GetQt2Fare
                // is read through a cast and this method has no handler.
                if (Math.Abs(((cBudget)aTask).GetQt2Fare() - ((cBudget)vTask).GetQt2Fare()) >= zcDec)
                    return false;
                if (Math.Abs(aTask.GetExtraFee1() - vTask.GetExtraFee1()) >= zcDec)
                    return false;
                if (Math.Abs(aTask.GetExtraFee2() - vTask.GetExtraFee2()) >= zcDec)
                    return false;
                if (Math.Abs(aTask.GetModulus() - vTask.GetModulus()) >= zcDec)
                    return false;
                if(Math.Abs(aTask.GetRmodu() - vTask.GetRmodu()) >= zcDec)
                    return false;
                if(Math.Abs(aTask.GetCmodu() - vTask.GetCmodu()) >= zcDec)
                    return false;
                if(Math.Abs(aTask.GetJmodu() - vTask.GetJmodu()) >= zcDec)
                    return false;
                if (string.Compare(aTask.GetAdjustInfo(), vTask.GetAdjustInfo(), true) != 0)
                    return false;
                if (string.Compare(aTask.GetRationCode(), vTask.GetRationCode(), true) != 0)
                    return false;
                if (string.Compare(aTask.GetM3(), vTask.GetM3(), true) != 0)
                    return false;
                if (string.Compare(aTask.GetM4(), vTask.GetM4(), true) != 0)
                    return false;
                if (string.Compare(aTask.GetPjFareSet(), vTask.GetPjFareSet(), true) != 0)
                    return false;
                if (string.Compare(aTask.GetM6(), vTask.GetM6(), true) != 0)
                    return false;
                if (string.Compare(aTask.GetInfoType(), vTask.GetInfoType(), true) != 0)
                    return false;
            }


            //比较节目项的数量
            //总工程量 乘积
            
            int aTaskCount = 0;
            // Null sub-item lists from GetReTask count as zero before their sizes are compared.
            int vTaskCount = 0;
            if (aTask.GetReTask() != null)
                aTaskCount = aTask.GetReTask().Count;
            if (vTask.GetReTask() != null)
                vTaskCount = vTask.GetReTask().Count;
            if (aTaskCount != vTaskCount)
            {
                return false;
            }
            else
            {
                cReTask aldTask = null;
                // Sub-items are paired by GetResType(), not by position. The counts are already equal, so
                // when vTask's list is non-null aTask's list is also non-null, unless both are
                // empty.
                if (vTask.GetReTask() != null)
                {
                    foreach (cReTask zTask in vTask.GetReTask())
                    {
                        // Find returns the first sub-item of aTask with a matching GetResType(),
                        // so if vTask has two items of one type, both are checked against that
                        // same first item. ReID is compared ignoring case; DQuantity and Modulus
                        // must agree within 0.0001.
                        aldTask = aTask.GetReTask().Find(m => m.GetResType() == zTask.GetResType());
                        if (aldTask == null)
                            return false;
                        if (string.Compare(aldTask.GetReID(), zTask.GetReID(), true) != 0)
                            return false;
                        if (Math.Abs(aldTask.GetDQuantity() - zTask.GetDQuantity()) >= 0.0001)
                            return false;
                        if (Math.Abs(aldTask.GetModulus() - zTask.GetModulus()) >= 0.0001)
                            return false;


                    }
                    return true;
                }
                else
                {
                    return true;
                }
            }
        }
        #endregion
        #region 资源函数_
        
          public bool AddTolRes(cResource aResu, string NewKey)
        {
            // Returns false for a null resource, an empty ID or any exception, and true otherwise.
            // An empty NewKey defaults to the resource's own ID, so a resource can also be stored
            // under a different key.
            try
            {
                if (aResu == null)
                    return false;
                if (string.IsNullOrEmpty(aResu.GetID()))
                    return false;

                if (string.IsNullOrEmpty(NewKey))
                    NewKey = aResu.GetID();
                if (string.IsNullOrEmpty(NewKey))
                    return false;

                // An existing entry under NewKey is updated in place; otherwise a new entry is
                // built with copy_cResource and added.
                cResource aNewResource = FindResByKey(NewKey);

                //如果不在资源表里则加入
                if (aNewResource == null)
                {
                    //添加资源
                    //复制一份
                    aNewResource = aResu.copy_cResource();
                    aNewResource.SetID(NewKey);
                    aNewResource.SetShowID(aResu.GetStandardindex());
                    aNewResource.SetParent(aResu.GetParent());
                    aNewResource.SetIsDelete(false);
                    if (string.IsNullOrEmpty(aResu.GetResBaseID()))
                    {
                        aResu.SetResBaseID("");
                    }
                    if (string.IsNullOrEmpty(aResu.RaUnit))
                        aResu.RaUnit = aResu.GetUnit().Trim();

                    //主要新加材料类型分配
                    aNewResource.SetWillSave(9);
                    if (aNewResource.GetTaxD() > 0 && aNewResource.GetCityTaxRate() == 0)
                    {
                        cUserFare uFare = FindTaxVariableInfo(4, "STYPE", aNewResource.GetTaxD().ToString());
                        if (uFare != null)
                        {
                            aNewResource.SetPerTax(uFare.KSisMUL);
                            aNewResource.SetPerTax(uFare.KsModulus);
                        }
                    }
                    // ProduceResourceTaxType is applied to every new entry, whatever the outcome
                    // of the tax check above.
                    ProduceResourceTaxType(aNewResource);

                    // For a new entry, ᜊ(true, GetFloorSetting(26)) is skipped on a read-only
                    // floor and when GetIsNew() is true. In the update branch below it is called
                    // with no such condition.
                    if (!GetG_OnlyRead() && !aNewResource.GetIsNew())
                    {
                        aNewResource.ᜊ(true, GetFloorSetting(26));
                    }

                    // The dictionary is created on first use, so adding to a floor that has no
                    // resource table yet still works.
                    if (GetOriACeResource() == null)
                    {
                        SetResources(new Dictionary<string, cResource>());
                    }

                    // Dictionary.Add throws if the key is already present, and the handler turns
                    // that into false.
                    GetOriACeResource().Add(NewKey, aNewResource);
                }
                else
                {

                    //填充目标资源的部分数据
                    aNewResource.SetOriginalPrice(aResu.GetOriginalPrice());

                    // For an existing entry, only the prices, the ration price from GetCost, the
                    // five code and the tax type are taken from aResu; no other field is set here.
                    aNewResource.ᜊ(aResu.GetPrice());
                    aNewResource.SetRationPrice(aResu.GetCost());

                    aNewResource.SetFiveCode(aResu.GetFiveCode());
                    // The tax type is copied, and taxes recomputed, only when the types differ; if
                    // the type is unchanged, no tax recomputation runs.
                    if (aNewResource.GetTaxD() != aResu.GetTaxD())//如果类别不同 用材料的类别
                    {
                        aNewResource.SetTaxD(aResu.GetTaxD());
                        ProduceResourceTaxType(aNewResource);
                    }

                    aNewResource.ᜊ(true, GetFloorSetting(26));
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 同步费用表资源的信息
        /// </summary>
        public void RenewTolRes(cResource aResu)
        {
            if (aResu == null)
                return;

            if (string.IsNullOrEmpty(aResu.GetID()))
                return;

            // The resource dictionary is created if it is missing, as in AddTolRes.
            if (GetOriACeResource() == null)
            {
                SetResources(new Dictionary<string, cResource>());
            }

            // If a different object is stored under aResu's ID, it is removed, so AddTolRes below
            // builds a fresh entry from aResu. If the stored object is aResu itself, it stays, and
            // AddTolRes takes its update branch.
            if (GetOriACeResource().ContainsKey(aResu.GetID()))
            {
                cResource aNewResource = GetOriACeResource()[aResu.GetID()];

                //编码变更用新的资源
                if (!Object.ReferenceEquals(aNewResource, aResu))
                {
                    GetOriACeResource().Remove(aResu.GetID());
                }
            }
            // The empty key makes AddTolRes use aResu's own ID. Its boolean result is not checked.
            AddTolRes(aResu, "");

            //重设关联状态
            aResu.SetWillSave(9);

            // CalculatePHB runs only when GetPellets() is non-null and gCalculateResource is set,
            // and it is given aResu as passed in.
            if (aResu.GetPellets() != null && gCalculateResource != null)
            {
                gCalculateResource.CalculatePHB(aResu);
            }
        }
        /// <summary>
        /// 税金类别处理，缺省类别处理一下
        /// </summary>
        private void ProduceResourceTaxType(cResource cResource_1)
        {
            // Does nothing for a tax type of 0 or below, or when no tax entry is found. The lookup
            // key is the type as text, so 3 becomes "3". SetPerTax is given KSisMUL, and then also
            // KsModulus when GetCityTaxRate() is 0.
            if (cResource_1.GetTaxD() > 0)
            {
                cUserFare uFare = FindTaxVariableInfo(4, "STYPE", cResource_1.GetTaxD().ToString());
                if (uFare != null)
                {
                    cResource_1.SetPerTax(uFare.KSisMUL);
                    if (cResource_1.GetCityTaxRate() == 0)
                    {
                        cResource_1.SetPerTax(uFare.KsModulus);
                    }
                }
            }
        }


        /// <summary>
        /// 更新指定的资源到资源表，同时返回资源表对应的实例
        /// </summary>
        /// <param name="NewID">新的ID</param>
        /// <param name="ReadDB">是否执行数据库读取</param>
        /// <returns>返回资源表对应的实例</returns>
        public cResource RenewResouce(string NewID, bool ReadDB)
        {
            try
            {
                // Returns null for an empty ID and for any exception.
                if (string.IsNullOrEmpty(NewID))
                    return null;

                cResource aResource = FindResByKey(NewID);
                if (aResource == null)
                {
                    // A resource that is missing is always loaded. A resource that is present is
                    // loaded only when forced or when GetDescrip() is empty.
                    ReadDB = true;
                }
                else if (!ReadDB)//补充条件，数据库没有的不读
                {
                    ReadDB = string.IsNullOrEmpty(aResource.GetDescrip());
                }

                if (ReadDB)//从数据库中读取，然后添加
                {
                    // IDs beginning with "!" are never read from the database and give null
                    // whenever a read would be needed.
                    if (NewID.StartsWith("!"))
                        return null;
                    // A scratch cResource carries NewID and a base ID. When the two differ, an
                    // entry already in the table under the base ID that has a description is
                    // returned without any read.
                    cResource aNewResource = new cResource();
                    aNewResource.SetID(NewID);
                    aNewResource.SetResBaseID("");

                    if (string.Compare(aNewResource.GetResBaseID(),NewID,true)!=0)
                    {
                        aResource = FindResByKey(aNewResource.GetResBaseID());
                        if (aResource != null && !string.IsNullOrEmpty(aResource.GetDescrip()))
                            return aResource;
                    }

                    // With PathResourceDB present, the record is read by base ID and merged into
                    // the table through RenewTolRes. The table's instance for the read ID is
                    // returned, falling back to the read object itself; a null read gives null.
                    if (PathResourceDB != null)
                    {
                        //刷新数据徚
                        aResource = PathResourceDB.ReadResourceDB(aNewResource.GetResBaseID());

                        RenewTolRes(aResource);
                        return aResource == null ? null : (FindResByKey(aResource.GetID()) ?? aResource);
                    }
                }

                // Without PathResourceDB, or when no read was needed, the table entry is returned,
                // with a null or empty ResBaseID set to the empty string.
                if (string.IsNullOrEmpty(aResource.GetResBaseID()))
                {
                    aResource.SetResBaseID("");
                }
                return aResource;
            }
            catch
            {
                return null;
            }
        }
        
        #endregion

    }
}
