/*
 * Keeps the floor's index of cDept nodes (fDepts, keyed by part ID) in step with the parent/child
 * tree those nodes form, and derives IDs, bill codes and names from that tree. Adding a node
 * settles its ID first, then indexes it, then detaches it from any old parent and links it under
 * the new one. Removing and deleting run the other way, unlinking from the parent's list, then
 * dropping or marking. New IDs come from a shared counter (m_FormulaSeq, or a separate result
 * sequence for tasks) and are retried until no indexed entry uses them. Nodes with node type 50 or
 * above form the set that the bill-code helpers scan for duplicates and serial numbers, and most
 * structural changes report through UpdateDeptFareChange and SetChangeForm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

using cJKBasicDB;
using cJkBasicObject;
using cJKBasicPart;
using cJKBasicTableMould;

namespace evroLio
{
    /// <summary>
    /// 清单编制楼层
    /// </summary>
    public partial class cValidFloor : cBasicFloor
    {
        #region 清单明细相关操作

        /// <summary>
        /// 提交清单
        /// </summary>
        public void AddDeptCollection(DataType cDataType, cDept AcDept, cDept NowParent, int iOrder)
        {
            
            // A null node returns at once, so nothing is indexed or linked.
            if (AcDept == null) return;
            try
            {
                cDept Exit = null;
                if (fDepts == null) fDepts = new Dictionary<string, cDept>();
                bool NewChange;
                // In every mode except cLock the ID is settled here. An empty ID gets a new one,
                // and an existing ID is kept and passed to SetObjMaxID. In cLock mode the node's
                // ID is used exactly as it arrives.
                if (cDataType != DataType.cLock)
                {
                    NewChange = false;
                    if (string.IsNullOrEmpty(AcDept.GetPartID()))
                    {
                        NewChange = true;
                    }
                    else 
                    {
                        Exit = GetObjectDept(AcDept.GetPartID());
                        if (Exit == null)
                        {
                            NewChange = false;
                        }
                        else
                        {
                            // A fresh ID is generated only when the ID is empty. This very object
                            // already indexed under it, or a different object holding the same ID,
                            // keeps its ID and replaces the indexed one further down.
                            NewChange = false;
                        }
                    }
                    if (NewChange)
                    {
                        // Passing false with no default code takes the counter path of
                        // GetNewPartID, which raises m_FormulaSeq until the built key is not in
                        // fDepts.
                        AcDept.SetPartID(GetNewPartID(false, null));
                    }
                    else
                    {
                        SetObjMaxID(AcDept.GetPartID(), 0);
                        NewChange = false;
                    }
                }
                // This can only be reached with an empty ID in cLock mode, and then the node is
                // neither indexed nor linked.
                if (string.IsNullOrEmpty(AcDept.GetPartID()))
                {
                    return;
                }

                cDept XParent;
                // In cLock mode the index is touched only when a different object holds the ID.
                // RemoveDept detaches that object from its parent's list and drops its index
                // entry, so the following Add cannot hit a duplicate key.
                if (cDataType == DataType.cLock)
                {
                    Exit = GetObjectDept(AcDept.GetPartID());
                    if (Exit != AcDept)
                    {
                        if (Exit != null)
                        {
                            RemoveDept(Exit,false);
                        }
                        fDepts.Add(AcDept.GetPartID(), AcDept);
                    }
                    int N1 = AcDept.ᝅ();
                    // Raises m_FormulaSeq to at least the node's ᝅ value, so counter-built IDs
                    // from GetNewPartID continue above it.
                    if (m_FormulaSeq < N1) m_FormulaSeq = N1;
                    string sKey = "";
                    if (NowParent != null)
                    {
                        sKey = NowParent.GetPartID();
                    }
                    // The stored parent ID is compared case-insensitively with the new parent's
                    // ID, which is empty when NowParent is null. Only when they differ is the node
                    // taken out of its old parent's ᜀ list.
                    if (string.Compare(AcDept.GetParentID(), sKey, true) != 0)
                    {
                        XParent = AcDept.GetParent();
                        if (XParent != null)
                        {
                            Exit = XParent.Del_P(AcDept.GetPartID());
                            if (Exit != null)
                            {
                                XParent.ᜀ.Remove(Exit);
                                // The UpdateDeptFareChange mode is 1 or 3, depending on whether
                                // ᜋ(0, false) is below 50. SetChangeForm(0, 9) runs only when the
                                // removed entry's node type is below 50.
                                if (AcDept.ᜋ(0, false) < 50)
                                {
                                    UpdateDeptFareChange(AcDept, 1, false);
                                }
                                else
                                {
                                    UpdateDeptFareChange(AcDept, 3, false);
                                }
                                if (Exit.GetNodeType() < 50) SetChangeForm(0, 9, false);
                            }
                        }
                    }
                }
                else
                {
                    // Outside cLock mode any entry under this ID is replaced unconditionally. Only
                    // the index entry of a displaced object changes here; its parent's list is
                    // left as it is.
                    AcDept._SetAddBG("");
                    if (fDepts.Keys.Contains<string>(AcDept.GetPartID()))
                    {
                        fDepts.Remove(AcDept.GetPartID());
                    }
                    fDepts.Add(AcDept.GetPartID(),AcDept);
                }
                AcDept.ᝌ(false);

                // From here on NowParent decides the tree position. The ᜀ list is created on
                // demand so Find and Insert always have a list.
                if (NowParent != null)
                {
                    if (NowParent.ᜀ == null) NowParent.ᜀ = new List<cDept>();
                    // Exit is the parent's entry with the same ID. When that entry is AcDept
                    // itself, the re-insertion block below is skipped.
                    Exit = NowParent.ᜀ.Find((cDept obj) => obj.GetPartID() == AcDept.GetPartID());
                    XParent = NowParent;
                    // Walks from NowParent up to the root and stops at the first ancestor whose
                    // description contains "税前" (Stype 91) or "税后" (Stype 92). Only nodes of type
                    // 50 or above get the Stype. "税前" is tested first, so a description holding
                    // both gives 91.
                    while (XParent != null)
                    {
                        if (!string.IsNullOrEmpty(XParent.GetDescrip()))
                        {
                            if (XParent.GetDescrip().IndexOf("税前") >= 0)
                            {
                                if (AcDept.GetNodeType() >= 50)
                                {
                                    AcDept.SetStype(91);
                                }
                                break;
                            }
                            if (XParent.GetDescrip().IndexOf("税后") >= 0)
                            {
                                if (AcDept.GetNodeType() >= 50)
                                {
                                    AcDept.SetStype(92);
                                }
                                break;
                            }
                        }
                        XParent = XParent.GetParent();
                    }
                    // A same-ID entry is swapped out for AcDept. A non-negative iOrder must lie
                    // within 0..Count, or List.Insert throws. A negative iOrder appends through
                    // AddChildDeptOrTask.
                    if (Exit != AcDept)
                    {
                        if (Exit != null)
                        {
                            NowParent.ᜀ.Remove(Exit);
                        }
                        if (iOrder >= 0)
                        {
                            NowParent.ᜀ.Insert(iOrder, AcDept);
                        }
                        else
                        {
                            NowParent.AddChildDeptOrTask(AcDept, false);
                        }
                        // In cDataMine mode the mode-3 change update is skipped.
                        if (cDataType != DataType.cDataMine) UpdateDeptFareChange(AcDept, 3, false);
                        ᜀ(AcDept, NowParent);//修改词典路径
                        AcDept.SetParentDept(NowParent);
                        AcDept.ឰ(NowParent.GetPartID());
                        // A node with type below 50 inherits a sort code and gets Stype equal to
                        // the parent's node type plus one (parent type 1 gives 2). A type-50+ node
                        // fills the parent's analyse item ID only while that ID is 0.
                        if (AcDept.GetNodeType() < 50)
                        {
                            RepairDeptSpecialty(AcDept);
                            SetChangeForm(0, 9, false);
                            AcDept.SetStype(NowParent.GetNodeType()+1);
                        }
                        else if (NowParent.GetAnalyseItemID()==0)
                        {
                            NowParent.SetAnalyseItemID(AcDept.GetAnalyseItemID());
                        }
                        AcDept.SetLevel(NowParent.GetCrade()+1);
                    }
                    // Sets the parent link even when the node was already in the parent's list and
                    // the block above was skipped.
                    if (AcDept.GetParent() != NowParent) AcDept.SetParentDept(NowParent);
                }
                else
                {
                    // With no parent, the parent link is cleared and ឰ gets an empty string.
                    AcDept.SetParentDept((cDept)null);
                    AcDept.ឰ("");
                }


            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Needs a non-null parent, because the first line dereferences GetParent();
        /// AddDeptCollection sets it just before calling. The parent's sort code wins. Otherwise
        /// the first sibling with a different ID and a non-empty sort code is used, and with
        /// neither the node keeps its own.
        /// </summary>
        private void RepairDeptSpecialty(cDept cDept)
        {
            if (!string.IsNullOrEmpty(cDept.GetParent().GetSortCode()))
            {
                cDept.ᜦ(cDept.GetParent().GetSortCode());
                return;
            }
            if (cDept.GetParent() != null)
            {
                foreach (cDept cDept2 in cDept.GetParent().ᜀ)
                {
                    if (cDept2.GetPartID() != cDept.GetPartID() && !string.IsNullOrEmpty(cDept2.GetSortCode()))
                    {
                        cDept.ᜦ(cDept2.GetSortCode());
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 计算专业/计算
        /// </summary>
        /// <param name="nDept"></param>
        /// <param name="uRepair"></param>
        /// <returns></returns>
        public string RepairSpecialty(cDept nDept, bool uRepair)
        {
            // Walks from nDept to the root. At each level a non-empty bond parent is looked up
            // through GetPathBillDB().ᜇ, and a non-empty result is returned. With uRepair false,
            // the node's own sort code is also returned when GetPathBillDB().ᜀ finds it. A missing
            // DB, a null node, reaching the root or any exception all give "".
            try
            {
                if (GetPathBillDB() == null) return "";
                if (nDept == null) return "";
                while (nDept != null)
                {
                    string Specialty;
                    if (!string.IsNullOrEmpty(nDept.GetBondParent()))
                    {
                        Specialty = GetPathBillDB().ᜇ(nDept.GetBondParent());
                        if (!string.IsNullOrEmpty(Specialty)) return Specialty;
                    }
                    if (!uRepair)
                    {
                        if (GetPathBillDB().ᜀ(nDept.GetSortCode(), false) != null) return nDept.GetSortCode();
                    }
                    nDept = nDept.GetParent();
                }
            }
            catch { }
            return "";


        }

        /// <summary>
        /// 取得一个默认的TaskcID
        /// </summary>
        /// <param name="AddTask"></param>
        /// <param name="DefCode"></param>
        /// <returns></returns>
        public string GetNewPartID(bool AddTask, string DefCode)
        {

            // XL stays empty unless the connection type is "web", compared case-insensitively. It
            // is then the web folder, plus "." and the current part ID when present, plus "." and
            // the lock ID when a lock exists; folder 12, part "P3" and lock "L" give "12.P3.L".
            string XL = "";
            string NextID = "";
            if (string.Compare(GetDBConnType(), "web",true) == 0)
            {
                XL = GetWebFolder().ToString();
                if (!string.IsNullOrEmpty(GetCurrentPartID()))
                {
                    XL += "."+GetCurrentPartID();
                }
                if (NowProject.NowLock != null)
                {
                    XL = XL + "." + NowProject.NowLock.ID;
                }

            }

            // A default code is tried once as g_BadgeID + DefCode, with "#" + XL appended when XL
            // is set. If that key is taken, the counter loop below runs instead.
            if (!string.IsNullOrEmpty(DefCode))
            {
                if (string.IsNullOrEmpty(XL))
                {
                    NextID = g_BadgeID + DefCode;
                }
                else
                {
                    NextID =  g_BadgeID + DefCode + "#" + XL;
                }
                if (fDepts == null) fDepts = new Dictionary<string, cDept>();
                if (!fDepts.ContainsKey(NextID)) return NextID;
            }
            // Loops until a free key turns up, and the counter advances on every try, collisions
            // included. With g_BadgeID "B", empty XL and m_FormulaSeq 41, the first try is "B42".
            // Department IDs are checked against fDepts, task IDs against fTasks.
            while (true)
            {
                if (AddTask == false)
                {
                    m_FormulaSeq++;
                    if (string.IsNullOrEmpty(XL))
                    {
                        NextID = g_BadgeID + m_FormulaSeq.ToString();
                    }
                    else
                    {
                        NextID = g_BadgeID + XL + "#" + m_FormulaSeq.ToString();
                    }
                    if (fDepts == null) fDepts = new Dictionary<string, cDept>();
                    if (!fDepts.ContainsKey(NextID)) return NextID;
                }
                else
                {
                    // Task IDs are "T" plus the sequence, which is advanced through
                    // SetResultSeq(ᜋ53() + 1) and read back with ᜋ53().
                    SetResultSeq(ᜋ53() + 1);
                    if (string.IsNullOrEmpty(XL))
                    {
                        NextID = "T" + ᜋ53().ToString();
                    }
                    else
                    {
                        NextID = "T" + XL + "#" + ᜋ53().ToString();
                    }
                    if (fTasks == null) fTasks = new Dictionary<string, cTask>();
                    if (!fTasks.ContainsKey(NextID)) return NextID;
                }
            }
        }

        /// <summary>
        /// 从字典中移除
        /// </summary>
        public void RemoveDept(cDept dDept, bool NoChange)
        {
            // The parent is found through the index by the stored parent ID, not through the
            // node's parent link. The node's own children are left untouched.
            if (dDept != null)
            {
                cDept MyParent = GetObjectDept(dDept.GetParentID());


                if (MyParent != null && MyParent.ᜀ != null)
                {
                    MyParent.ᜀ.Remove(dDept);//清除父内容关系
                    // NoChange suppresses all notifications. Otherwise they fire only when the
                    // node has a non-zero amount or ᝧ(false) is true, and the mode depends on the
                    // parent's ᜋ(0, false) being 50 or above.
                    if (!NoChange)
                    {
                        if (dDept.GetAmount() != 0 || dDept.ᝧ(false))
                        {

                            if (MyParent.ᜋ(0, false) >= 50)
                            {
                                UpdateDeptFareChange(MyParent, 3, false);
                                SetChangeForm(1, 6, false);
                            }
                            else
                            {
                                UpdateDeptFareChange(MyParent, 2, false);
                                SetChangeForm(0, 9, false);
                            }
                        }
                    }
                }
                // The index entry is dropped even when no parent was found, which requires fDepts
                // to exist.
                if (fDepts.ContainsKey(dDept.GetPartID()))
                {
                    fDepts.Remove(dDept.GetPartID());//清除索引
                }
            }
        }

        /// <summary>
        /// 重复编码计算最后流水号
        /// </summary>
        private string GetRepeatHarm(cDept cDept)
        {
            // Builds a bill code as a prefix cut from the node's number plus a serial, unique
            // among type-50+ numbers. The number comes back unchanged when there is no index, or
            // when it is set and m_RepeatBillCode is on.
            try
            {

                if (fDepts == null) return cDept.GetNumber();
                if (!string.IsNullOrEmpty(cDept.GetNumber()))
                {
                    if (m_RepeatBillCode) return cDept.GetNumber();
                }

                string BillID1 = cDept.GetShowID();
                int LenW = 0;
                int XH = GetBillFact();
                if (!string.IsNullOrEmpty(cDept.GetNumber())) LenW = cDept.GetNumber().Length;
                // The prefix length XH defaults to GetBillFact(). With a non-empty show ID it is 9
                // when the show ID is longer than 9; otherwise it is 9 for numbers of length 9 or
                // more, 7 for length 8, and the full number length below that.
                if (!string.IsNullOrEmpty(cDept.GetShowID()))
                {
                    XH = cDept.GetShowID().Length;
                    if (XH > 9)
                    {
                        XH = 9;
                    }
                    else
                    {
                        if (LenW >= 9)
                        {
                            XH = 9;
                        }
                        else if (LenW > 7)
                        {
                            XH = 7;
                        }
                        else
                        {
                            XH = LenW;
                        }
                    }
                }
                // Example: number "01010100" (length 8) gives XH 7 and prefix "0101010".
                if (cDept.GetNumber().Length > XH)
                {
                    BillID1 = cDept.GetNumber().Substring(0, XH);
                }
                else
                {
                    BillID1 = cDept.GetNumber();
                }
                // An empty prefix gives "" with no serial.
                if (string.IsNullOrEmpty(BillID1)) return "";

                int RID;
                string ReturnID = "";
                cDept HisDept = null;
                ReturnID = "";
                RID = 0;
                // dictionary_0 holds one placeholder cDept per prefix, whose order number stores
                // the highest serial handed out. Later calls with the same prefix start above it.
                if (dictionary_0 == null) dictionary_0 = new Dictionary<string, cDept>();
                if (dictionary_0.ContainsKey(BillID1))
                {
                    HisDept = dictionary_0[BillID1];
                    RID = HisDept.GetOrderNo();
                }
                // The query is lazy and runs again for each candidate, so every candidate scans
                // all indexed nodes.
                IEnumerable<cDept> eDepts = fDepts.Values.Where<cDept>(obj => obj.GetNodeType() >= 50);
                bool IsRepeat;
                do
                {
                    IsRepeat = false;
                    RID++;
                    // Serials are three digits ("0101010" with serial 1 gives "0101010001"). They
                    // are two digits only when XH is 10, which can come only from GetBillFact() on
                    // the default path.
                    if (XH != 10)
                    {
                        ReturnID = BillID1 + RID.ToString("000");
                    }
                    else
                    {
                        ReturnID = BillID1 + RID.ToString("00");
                    }
                    foreach (cDept eDept in eDepts)
                    {
                        // Numbers are trimmed and compared case-insensitively, so "0101010001 "
                        // counts as a repeat.
                        if (string.Compare(eDept.GetNumber().Trim(), ReturnID, true) == 0)
                        {
                            IsRepeat = true;
                            break;
                        }
                    }
                } while (IsRepeat);
                if (HisDept == null) 
                {
                    HisDept = new cDept();
                    HisDept.SetPartID(BillID1);
                    dictionary_0.Add(BillID1, HisDept);
                }
                // The stored serial only ever rises.
                if (RID > HisDept.GetOrderNo()) HisDept.SetOrderNo(RID);//回填数据
                return ReturnID;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 计算最大重复编码
        /// </summary>
        public int GetRepeatNumber(cDept sDept)
        {
            // Returns 0 for a null node, a type below 50, an empty number or no index.
            if (sDept == null) return 0;
            if (sDept.GetNodeType() < 50) return 0;
            if (string.IsNullOrEmpty(sDept.GetNumber())) return 0;
            if (fDepts == null) return 0;
            // Matches by suffix of the trimmed number, so "001" matches every number ending in
            // "001". sDept itself counts when it is indexed and passes IsBDNovalid.
            IEnumerable<cDept> enumerable = from v in this.fDepts.Values
                                            where v.GetNodeType() >= 50
                                            where v.GetNumber().Trim().EndsWith(sDept.GetNumber().Trim())
                                            select v;
            int n1 = 0;
            foreach (cDept sDept2 in enumerable)
            {
                if (!IsBDNovalid(sDept2)) n1++;
            }
            return n1;
        }



        /// <summary>
        /// 截取数字清单编码(用于合并等情况)
        /// </summary>
        public string GetBillFactID(string sBOQID, bool OnlyNumber)
        {
            if (string.IsNullOrEmpty(sBOQID)) return "";
            // Below 9 the code is returned unchanged.
            if (this.GetBillFact() < 9) return sBOQID;
            string ReturnStr = "";
            bool IsG = false;
            int Nak = 0;
            char[] chrArray = sBOQID.ToCharArray();
            // ASCII digits are counted, since ':' follows '9', and the scan stops right after the
            // GetBillFact()-th digit. With fact 9, "01-0101-001-2" gives "010101001" when
            // OnlyNumber is true and "01-0101-001" when it is false. Fewer digits return the whole
            // kept string.
            for (int num = 0; num < chrArray.Length; num++)
            {
                IsG = false;
                if (chrArray[num] >= '0' && chrArray[num] < ':')
                {
                    Nak++;
                    IsG = true;
                }
                if (!OnlyNumber)
                {
                    ReturnStr = ReturnStr + chrArray[num].ToString();
                }
                else if (IsG)
                {
                    ReturnStr = ReturnStr + chrArray[num].ToString();
                }
                if (Nak >= this.GetBillFact()) break;
            }
            return (ReturnStr);
        }


        /// <summary>
        /// 判断清单是否存在重复的编码
        /// </summary>
        public bool CheckRepeatBillCode(cDept uParentNode)
        {
            // Scans only type-50+ nodes not flagged by GetIhave. With a parent given, only those
            // whose Xuhao starts with the parent's Xuhao plus "." count, so parent "2.3" covers
            // "2.3.1" but not "2.31".
            if (fDepts == null) return false;
            string StartP = "";
            Dictionary<string, cDept> nDepts;
            if (uParentNode != null) StartP = uParentNode.GetXuhao() + ".";
            nDepts = new Dictionary<string, cDept>();
            foreach (cDept cDept3 in fDepts.Values)
            {
                if (cDept3.GetNodeType() < 50) continue;
                if (cDept3.GetIhave()) continue;
                if (!string.IsNullOrEmpty(StartP))
                {
                    if (!cDept3.GetXuhao().StartsWith(StartP)) continue;
                }
                // Numbers are compared exactly as dictionary keys, untrimmed and case-sensitive,
                // unlike the trimmed comparison in GetRepeatHarm. The first repeat returns true.
                if (nDepts.ContainsKey(cDept3.GetNumber()))
                {
                    return true;
                }
                nDepts.Add(cDept3.GetNumber(), cDept3);
            }
            return false;

        }





        #endregion

        #region 清单明细操作2013

        /// <summary>
        /// 删除一个组 从容器里面完全删除（修改的2013方式）
        /// </summary>
        /// <param name="DelModu">0=彻底删除，1=临时删除 2=显示和恢复恢复</param>
        /// <param name="DelSon">0=删除父，直属子提升至父位置，子的子删除 1=子节点删除状态，子的子也删除状态 2=子节点的删除状态提升为上层父节点的删除状态 修改为父节点是1级，且子结点删除时，看一下这个1级父节点下子数目，数目大于0，则一级父节点不删除，否则同子节点状态。DelMOdu为 2，0 和1，无论子父级都是一起删除</param>
        /// <param name="sPartID">清单序号</param>
        public bool DeleFloorDept(string sPartID, int DelModu, int DelSon)
        {
            // Returns false when there is no index or the ID is unknown. The node itself stays in
            // fDepts and in its parent's list, and only its ᝌ state changes.
            try
            {
                if (fDepts == null)
                {
                    return false;
                }
                cDept DelDept = GetObjectDept(sPartID);
                if (DelDept == null)
                {
                    return false;
                }
                if (DelDept.GetNodeType() < 50)
                {
                    SetChangeForm(0, 9, false);
                }
                else
                {
                    SetChangeForm(1, 6, false);
                }
                // In DelModu 2 this call with false is the only effect besides SetChangeForm.
                DelDept.ᝌ(DelModu != 2);
                if (DelModu != 2)
                {
                    List<cDept> Dels = new List<cDept>();
                    //策略1
                    if (DelSon == 3)
                    {
                        if (DelDept.ᜀ != null)
                        {
                            foreach (cDept TDept in DelDept.ᜀ)
                            {
                                cDept iDept;
                                iDept = TDept;
                                Dels.Add(iDept);
                            }
                        }
                        foreach (cDept cDept11 in Dels)
                        {
                            cDept cDept0;
                            cDept0 = cDept11;
                            cDept0.SetParentDept((cDept)null);
                            cDept0.ឰ("");
                            DelDept.ᜀ.Remove(cDept0);
                        }
                        if (DelDept.ᜁ != null)
                        {
                            foreach (cTask cTask2 in DelDept.ᜁ)
                            {
                                cTask cTask;
                                cTask = cTask2;
                                cTask.SetParentDept((cDept)null);
                                cTask.ឰ("");
                            }
                            // The task list is set to null after the tasks' parent links are
                            // cleared.
                            DelDept.ᜁ = null;
                        }
                    }
                    else
                    {
                        //策略2
                        bool TF = false;
                        if (DelDept.ᜀ != null)
                        {
                            foreach (cDept TDept in DelDept.ᜀ)
                            {
                                cDept iDept;
                                iDept = TDept;
                                // For other DelSon values, DelSon 1 picks only children with node
                                // type below 50 and any other value picks all children. The picked
                                // children are deleted recursively with the same modes and stay in
                                // the parent's list.
                                if (DelSon == 1)
                                {
                                    TF = iDept.GetNodeType() < 50;
                                }
                                else
                                {
                                    TF = true;
                                }
                                if (TF)
                                {
                                    NeedFormatter = 1;
                                    Dels.Add(iDept);
                                }
                            }
                            foreach (cDept iDept in Dels)
                            {
                                // A failed child deletion stops the loop and returns false.
                                // Deletions already done on earlier children remain.
                                if (!DeleFloorDept(iDept.GetPartID(), DelModu, DelSon)) return false;
                            }
                        }
                    }
                    if (DelModu==0)DelDept.ᝌ(true);
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 从容器里面修改，应该是撤销和更新一个信息
        /// </summary>
        /// <param name="DelState">0=修改全部数据 1=还原的数据 2=保存的数据 (还原或保存都当成修改方式)</param>
        public cDept UpdateDeptBackData(cDept OriDate, int DelState)
        {
            try
            {
                // Returns the indexed instance with OriDate's data copied in, not OriDate itself,
                // and null when either is missing.
                if (OriDate == null) return null;
                cDept thisDept = GetObjectDept(OriDate.GetPartID());
                if (thisDept == null) return null;
                string XP = thisDept.GetParentID();
                thisDept.ᜊ(OriDate, true);//复制所有数据-最新的数据

                // DelState 0 reports mode 2, any other value mode 3. Only states 1 and 2 then set
                // ᝌ.
                UpdateDeptFareChange(thisDept, DelState > 0 ? 3 : 2, false);
                if (DelState == 1) thisDept.ᝌ(true);
                if (DelState == 2) thisDept.ᝌ(false);
                return thisDept;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 从工程里在线取
        /// </summary>
        /// <param name="sPartID"></param>
        public void GetBudgetFormula(string sPartID)
        {
            try
            {
                // Skipped when there is no project or PickAllFormulas is set. It is also skipped
                // when the connection type is exactly "XML", a case-sensitive test unlike the
                // "web" check in GetNewPartID.
                if (NowProject == null) return;
                if (PickAllFormulas) return;
                if (GetDBConnType() == "XML") return;
                cDBCost aDBCost = new cDBCost();
                aDBCost.NowProject = NowProject;
                aDBCost.OpenType = OpenBudgetType.cOnline;
                aDBCost.NowFloor = this;
                // Any exception from the online load is swallowed, so failures leave the floor
                // unchanged without notice.
                aDBCost.DatasetFormulas(sPartID);
            }
            catch(Exception )
            {
            }
        }

        /// <summary>
        /// 取出根节点
        /// </summary>
        public cDept GetRootDept()
        {
            try
            {
                // Takes the first node with ទ() below 90 and an empty parent ID. With several such
                // nodes the result follows Dictionary enumeration order.
                if (fDepts == null) return null;
                foreach (cDept cDept2 in fDepts.Values)
                {
                    if ((int)cDept2.ទ() < 90 && string.IsNullOrEmpty(cDept2.GetParentID()))
                    {
                        cDept cDept = cDept2;
                        return cDept;
                    }
                }
                // When no such node exists, it falls back to the node indexed under "Ba", which
                // may be null.
                return GetObjectDept("Ba");
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 建筑面积
        /// </summary>
        /// <returns></returns>
        public double GetFloorArea()
        {
            try
            {
                // A positive project area wins. Otherwise the first non-empty of JZMJ, T_JZMJ and
                // S_MJ is parsed with the current culture, and a parse failure returns 0 through
                // the catch.
                if (GetProjectArea() > 0) return GetProjectArea();
                string pValue = GetPjInfoValue("JZMJ", false);
                if (string.IsNullOrEmpty(pValue)) pValue = GetPjInfoValue("T_JZMJ", false);
                if (string.IsNullOrEmpty(pValue)) pValue = GetPjInfoValue("S_MJ", false);
                if (string.IsNullOrEmpty(pValue)) return 0;
                return Convert.ToDouble(pValue);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// 获得节点名称
        /// </summary>
        /// <param name="nDept">节点</param>
        /// <param name="sKey">关键字</param>
        /// <returns></returns>
        public string GetFullName(cDept nDept, string sKey, bool IsBudget)
        {
            // A null node, or a key whose target ancestor is missing, falls back to the floor's
            // Del_P().
            if (nDept == null) return Del_P();
            cDept ybDept = nDept;
            string ReturnStr = "";
            string Adds;
            Adds = GetNumberSeparator();
            List<cDept> List_1;
            List_1 = new List<cDept>();
            switch (sKey)
            {
                // <JDMC1> returns the nearest node at or above nDept with type below 50. <GCMC2>
                // looks for type 1 and <GCMC1> for type 0.
                case "<JDMC1>":
                    {
                        while (ybDept != null && ybDept.GetNodeType() >= 50)
                        {
                            ybDept = ybDept.GetParent();
                        }
                        if (ybDept == null)
                        {
                            return Del_P();
                        }
                        else
                        {
                            return ybDept.GetDescrip();
                        }
                    }
                case "<GCMC2>":
                    {
                        while (ybDept != null && ybDept.GetNodeType() != 1)
                        {
                            ybDept = ybDept.GetParent();
                        }
                        if (ybDept == null)
                        {
                            return Del_P();
                        }
                        else
                        {
                            return ybDept.GetDescrip();
                        }
                    }
                case "<GCMC1>":
                    {
                        while (ybDept != null && ybDept.GetNodeType() != 0)
                        {
                            ybDept = ybDept.GetParent();
                        }
                        if (ybDept == null)
                        {
                            return Del_P();
                        }
                        else
                        {
                            return ybDept.GetDescrip();
                        }
                    }
                default:
                    {
                        // Joins the descriptions of all type-below-50 nodes from the root down,
                        // using GetNumberSeparator(). With root "A" (type 0), then "B" (type 1),
                        // then a type-60 item and separator "-", the result is "A-B".
                        while (ybDept != null)
                        {
                            // For <JDMC> the walk stops at the work node, so the work node and
                            // everything above it are left out; with work node "A" the example
                            // gives "B". GetWorkDept() must then be non-null.
                            if (sKey == "<JDMC>" && ybDept.GetPartID() == GetWorkDept().GetPartID()) break;
                            if (ybDept.GetNodeType() < 50)
                            {
                                if (string.IsNullOrEmpty(ReturnStr))
                                {
                                    ReturnStr = ybDept.GetDescrip();
                                }
                                else
                                {
                                    ReturnStr = ybDept.GetDescrip() + Adds + ReturnStr;
                                }
                            }
                            ybDept = ybDept.GetParent();
                        }
                    }
                    break;
            }
            return ReturnStr;
        }
        #endregion
    }


}
