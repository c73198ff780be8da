/*
 * Holds a group node of priced records and derives the group's price statistics from them.
 * RenewTeamBound rebuilds ChildRecord from a supplied list by team number and then calls
 * CalculteTeamWarp. That method flags outliers against the bounds of a cJKTools.ClassWarp pass and
 * hands over to CalculteTeamResult for averages, extremes and the list of counted ServeIDs.
 * AutoMatching appends records instead, falling back to TidyBeWrite, which tests units and the
 * BwChild earmark keywords through CheckMathing. Earmarks also pass to and from text through
 * GetEarMarkConceivable and WriteBeWrite, and CopyServeBranch makes a deep copy by binary
 * serialization.
 */
using System;
using System.Collections.Generic;

using System.Text;
using cJkBasicObject;
using cJKBasicDB;
namespace evroLio
{
    [Serializable()]
    public class cServeBranch : cBranch, ICloneable
    {
        /// <summary>
        /// Not serialized, so the copy returned by CopyServeBranch carries a null ChildTeam;
        /// GetAppiontTem searches this list.
        /// </summary>
        [NonSerializedAttribute()] private List<cServeBranch> list_0 = null;
        /// <summary>
        /// 团队成员节点
        /// </summary>
        public List<cServeBranch> ChildTeam
        {
            get { return this.list_0; }
            set { this.list_0 = value; }
        }//团队成员节点
        /// <summary>
        /// Backing list for ChildRecord. RenewTeamBound replaces it, AutoMatching appends to it and
        /// creates it when null, and the two calculation methods read it; being not serialized, it
        /// is null in a CopyServeBranch copy.
        /// </summary>
        [NonSerializedAttribute()] private List<cServeRecord> list_1 = null;
        /// <summary>
        /// 成员报价单
        /// </summary>
        public List<cServeRecord> ChildRecord
        {
            get { return this.list_1; }
            set { this.list_1 = value; }
        }//成员报价单

        /// <summary>
        /// Earmark rules read by TidyBeWrite and the two text builders. TidyBeWrite may fill empty
        /// Description and Exclusion values of these items in place, so those defaults stay on the
        /// shared objects afterwards. Not serialized.
        /// </summary>
        [NonSerializedAttribute()]
        public  List<cEarmark> BwChild = null;
        /// <summary>
        /// Unlike the lists above this field is serialized, so CopyServeBranch also copies whatever
        /// project object it references; if that graph cannot be serialized the copy returns null.
        /// </summary>
        public  CostProject NowProject = null; //父工程

        #region 属性集
        private int origintype = 0;
        /// <summary>
        /// 违规类型标志：
        ///  0：正常，
        ///  1：只覆盖本工程，
        ///  2：覆盖所有方案
        /// </summary>
        public int OriginType
        {
            get { return this.origintype; }
            set { this.origintype = value; }
        }
        private DateTime startDate = new DateTime(1980, 1, 1);
        /// <summary>
        /// 信息期起日期
        /// </summary>
        public DateTime StartDate
        {
            get { return this.startDate; }
            // Only this setter in the class calls SetChanged(true); assigning FinishDate or the
            // other properties here does not mark the node changed.
            set { this.startDate = value; this.SetChanged(true); }
        }
        private DateTime finishDate = new DateTime(1980, 1, 1);
        /// <summary>
        /// 信息期止日期
        /// </summary>
        public DateTime FinishDate
        {
            get { return this.finishDate; }
            set { this.finishDate = value; }
        }
        private string sqlcondition = "";
        /// <summary>
        /// 查询条件记录字段串
        /// </summary>
        public string SqlCondition
        {
            get { return this.sqlcondition; }
            set { this.sqlcondition = value; }
        }//查询条件记录字段串

        /// <summary>
        /// CalculteTeamWarp sets this to false when its computed average is zero; no code in this
        /// class sets it back to true.
        /// </summary>
        private bool ismain=true;
        public bool IsMain
        {
            get { return this.ismain; }
            set { if (this.ismain != value) this.ismain = value; }
        }
        private bool issingle=true;
        public bool IsSingle
        {
            get { return this.issingle; }
            set { this.issingle = value; }
        }
        /// <summary>
        /// 标识符变动标志，判断当前编辑状态和数据是否一致
        /// </summary>
        public bool ChangeEarmark = false;


        /// <summary>
        /// Set by CalculteTeamResult to the number of counted records, but RenewTeamBound
        /// overwrites it afterwards with the size of the whole ChildRecord list.
        /// </summary>
        private int childnum = 0;
        /// <summary>
        /// 团队成员个数
        /// </summary>
        public int ChileNum
        {
            get { return this.childnum; }
            set { this.childnum = value; }
        }//团队成员个数
        private string searmark=null;
        /// <summary>
        /// 标识符
        /// </summary>
        public string sEarMark
        {
            get { return this.searmark; }
            // The value is replaced only when it differs ignoring case, so setting "AB" over "ab"
            // keeps "ab"; null and non-null values compare as different.
            set { if (string.Compare(this.searmark, value, true) != 0) this.searmark = value; }
        }//标识符

        /// <summary>
        /// Comma-separated ServeIDs of the records counted by the last CalculteTeamResult run;
        /// RenewTeamBound empties it first.
        /// </summary>
        private string origins = "";
        /// <summary>
        /// 团队原料
        /// </summary>
        public string Origins
        {
            get { return this.origins; }
            set { this.origins = value; }
        }//团队原料

        /// <summary>
        /// ChangeObjct sets this from the type of the source object; it stays stUnknow unless
        /// assigned.
        /// </summary>
        private tsIndexType teamtype = tsIndexType.stUnknow;
        /// <summary>
        ///团队类型，工料机类型
        /// </summary>
        public tsIndexType TeamType
        {
            get { return this.teamtype; }
            set { this.teamtype = value; }
        }//团队类型，工料机类型

        //是否编辑中
        private bool beditor = false;
        /// <summary>
        /// When true, AutoMatching ignores team numbers and attaches records only through the
        /// TidyBeWrite keyword test.
        /// </summary>
        public bool bEditor{get {return this.beditor;}set{beditor=value;}}
        #endregion
        #region 信息价均值转移Service
        /// <summary>
        /// 基期价
        /// </summary>
        private double favgprice = 0;
        #endregion

        /// <summary>
        /// Copies name, earmark and unit from a source object and sets TeamType. The branch is
        /// chosen by exact runtime type, so an instance of a subclass of the listed types changes
        /// nothing, and a null argument throws at GetType. A cBranch source maps Title to Name,
        /// EarMark to sEarMark and Description to Unit and yields stGroup, as cDept does; cResource
        /// and cTask give stResource and stTask, while cRecord and cServeBranch pass their own type
        /// through.
        /// </summary>
        public void ChangeObjct(object nObject)
        {
            Type nType = nObject.GetType();
            if (nType == typeof(cResource))
            {
                cResource Nobj = nObject as cResource;
                base.Name = Nobj.Name;
                // Writes both the inherited sEarMark and this class's own sEarMark property, which
                // hides it; the own setter skips case-only changes, so the two can end up
                // differing in letter case.
                this.sEarMark = base.sEarMark = Nobj.ProcessIndex;
                base.Unit = Nobj.Unit;
                this.TeamType = tsIndexType.stResource;
            }
            else if (nType == typeof(cTask))
            {
                cTask Nobj = nObject as cTask;
                base.Name = Nobj.Name;
                this.sEarMark = base.sEarMark = Nobj.ProcessIndex;
                base.Unit = Nobj.Unit;
                this.TeamType = tsIndexType.stTask;
            }
            else if (nType == typeof(cDept))
            {
                cDept Nobj = nObject as cDept;
                base.Name = Nobj.Name;
                this.sEarMark = base.sEarMark = Nobj.ProcessIndex;
                base.Unit = Nobj.Unit;
                this.TeamType = tsIndexType.stGroup;
            }
            else if (nType == typeof(cRecord))
            {
                cRecord Nobj = nObject as cRecord;
                base.Name = Nobj.Name;
                this.sEarMark = base.sEarMark = Nobj.ProcessIndex;
                base.Unit = Nobj.Unit;
                this.TeamType = Nobj.NodeType;
            }
            else if (nType == typeof(cBranch))
            {
                cBranch Nobj = nObject as cBranch;
                base.Name = Nobj.Title;
                this.sEarMark = base.sEarMark = Nobj.EarMark;
                base.Unit = Nobj.Description;
                this.TeamType = tsIndexType.stGroup;
            }
            else if (nType == typeof(cServeBranch))
            {
                cServeBranch Nobj = nObject as cServeBranch;
                base.Name = Nobj.Name;
                this.sEarMark = base.sEarMark = Nobj.sEarMark;
                base.Unit = Nobj.Unit;
                this.TeamType = Nobj.TeamType;
            }
        }
        /// <summary>
        /// 获取团队成员节点
        /// </summary>
        /// <param name="iBranchID"></param>
        /// <returns></returns>
        public cServeBranch GetAppiontTem(int iBranchID)
        {
            // Returns the first non-null child whose BranchID equals the argument, or null when
            // ChildTeam is null or nothing matches.
            return ChildTeam == null ? null : ChildTeam.Find(delegate(cServeBranch aa) { return aa != null && aa.BranchID == iBranchID; });
        }//获取工队成员
        /// <summary>
        /// 获取已经绑定的报价单
        /// </summary>
        /// <returns></returns>
        public string GetBoundProject()
        {
            // Joins the ServeIDs of records whose Debar is not positive, so those flagged 1 by the
            // rate test or 2 as outliers are left out. Example: records 5 (Debar 0), 7 (Debar 1)
            // and 9 (Debar 0) give "5,9". Deleted and negative-priced records are not filtered
            // here, unlike in Origins.
            if (ChildRecord == null)
                return "";
            System.Text.StringBuilder SB = new System.Text.StringBuilder();

            foreach (cServeRecord CS in ChildRecord)
            {
                if (CS.Debar > 0) continue;
                if (SB.Length > 0)
                    SB.Append(",");
                SB.Append(CS.ServeID);
            }
            return SB.ToString();
        }
        /// <summary>
        ///  计算 并且重建绑定材料用的方法
        /// </summary>
        public void RenewTeamBound(List<cServeRecord> BoundChild)
        {
            try
            {
                // Counters, Origins and the list are reset before the null check, so a null
                // BoundChild leaves an empty list and a zero count while the price statistics keep
                // their previous values, because CalculteTeamWarp is not reached.
                this.ChileNum = 0;
                this.Origins = "";
                this.ChildRecord = new List<cServeRecord>(); ;
                if (BoundChild == null)
                    return;
                
                string[] aaArray = null;
                // TeamId holds further team numbers separated by commas. Entries are compared as
                // raw text, so with "12, 15" the second entry is " 15" and does not equal "15".
                if (!string.IsNullOrEmpty(this.TeamId))
                    aaArray = this.TeamId.Split(',');
                bool Nb = false;
                foreach (cServeRecord Sb in BoundChild)
                {
                    // Records flagged 2 as outliers by an earlier CalculteTeamWarp pass are not
                    // taken over; Debar 0 and 1 are.
                    if (Sb.Debar > 1) continue;
                    Nb = false;
                    // A record belongs here when its TeamID equals this node's BranchID or its
                    // number appears in TeamId. Example: TeamID 12 with TeamId "12,15" takes
                    // records of teams 12 and 15 and skips team 7.
                    if (Sb.TeamID == this.TeamID)
                        Nb = true;
                    else if (aaArray != null)
                    {
                        for (int mm = 0; mm < aaArray.Length; mm++)
                        {
                            if (aaArray[mm] == Sb.TeamID.ToString())
                            {
                                Nb = true;
                                break;
                            }
                        }
                    }
                    
                    if (Nb)
                        ChildRecord.Add(Sb);
                }
                // Recomputes outlier flags and statistics over the new list before the count is
                // set.
                this.CalculteTeamWarp();
                // ChildRecord was created above, so the count becomes the full list size,
                // including records CalculteTeamResult did not count.
                if (ChildRecord == null)
                    this.ChileNum = 0;
                else this.ChileNum = ChildRecord.Count;
            }
            catch (Exception eer)
            {
                throw eer;
            }
        }
        /// <summary>
        /// 复制团队节点，作为对象
        /// </summary>
        /// <returns></returns>
        public cServeBranch CopyServeBranch()
        {
            try
            {
                // Deep copy through binary serialization with a Clone streaming context. Fields
                // marked not serialized (ChildTeam, ChildRecord, BwChild, billsWithTask) come back
                // null in the copy. Any exception, such as a non-serializable object in the graph,
                // makes the method return null, so callers must check the result. The 1000 is only
                // the stream's starting capacity.
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream(1000))
                {
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter b = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter(null, new System.Runtime.Serialization.StreamingContext(System.Runtime.Serialization.StreamingContextStates.Clone));
                    b.Serialize(ms, this);
                    // The stream is rewound because Deserialize reads from the current position,
                    // which after Serialize is the end.
                    ms.Seek(0, System.IO.SeekOrigin.Begin);
                    object result = b.Deserialize(ms);
                    ms.Close();
                    return (cServeBranch)result;
                }
            }
            catch
            {
                return null;
            }
        }//复制团队节点，作为对象
        /// <summary>
        /// 根据材料名称和价格类型匹配复制材料
        /// </summary>
        /// <param name="BoundChild"></param>
        public void AutoMatching(List<cServeRecord> BoundChild)
        {
            // Adds matching records from BoundChild to ChildRecord without clearing it first and
            // without recomputing statistics, so a second call with the same list adds the records
            // again. A record with Debar above 1 is skipped; others join by team number or,
            // failing that, by the earmark test.
            try
            {
                if (BoundChild == null)
                    return;
                bool Nb = false;
                string[] mps = null;
                if (!string.IsNullOrEmpty(this.TeamId))
                    mps = this.TeamId.Split(',');
                foreach (cServeRecord Sb in BoundChild)
                {
                    if (Sb.Debar > 1) continue;
                    Nb = false;
                    // Team numbers count only for records with a positive TeamID and only while
                    // bEditor is false; otherwise the record has to pass TidyBeWrite.
                    if (Sb.TeamID > 0 && !bEditor)
                    {
                        if (Sb.TeamID == this.TeamID)
                            Nb = true;
                        else if (mps != null)
                        {
                            for (int i = 0; i < mps.Length; i++)
                            {
                                if (mps[i] == Sb.TeamID.ToString())
                                {
                                    Nb = true;
                                    break;
                                }
                            }
                        }
                    }
                    //自动匹配材料
                    if (!Nb)
                    {
                        // Only a result of 1 attaches the record; 0 and -1 both leave it out.
                        if (this.TidyBeWrite(Sb) > 0)
                        {
                            // The record is stamped with this team's number only when TeamId is
                            // exactly that number as text. Example: TeamID 12 with TeamId "12"
                            // sets the record's TeamID to 12, while "12,15" or an empty TeamId
                            // leaves it unchanged even though the record is still added.
                            if (this.TeamID.ToString() == this.TeamId)
                            {
                                Sb.TeamID = this.TeamID;
                            }
                            Nb = true;
                        }
                    }
                    if (Nb)
                    {
                        if (ChildRecord == null)
                            ChildRecord = new List<cServeRecord>();
                        ChildRecord.Add(Sb);
                    }
                }
            }
            catch (Exception eer)
            {
                throw eer;
            }
        }
        /// <summary>
        /// 根据当前项记录的标识符来检查是否与报价器对应
        /// </summary>
        /// <param name="nDept"></param>
        /// <returns></returns>
        public int TidyBeWrite(cServeRecord nDept)
        {
            // Returns 1 when the record passes the unit test and every earmark in BwChild, and -1
            // on a unit mismatch, an empty name or a hit on an exclusion keyword. It returns 0 for
            // a null record, a null or empty BwChild, an earmark whose keywords are not found, or
            // any exception. AutoMatching treats only values above zero as a match.
            if (nDept == null) return 0;
            try
            {
                // The unit test runs only when both units are set. This node's Unit may list
                // several units split on the listed separators, and the record's unit must equal
                // one entry ignoring case; entries are not trimmed. Example: "m3;t" accepts "M3"
                // and "T" but rejects "kg".
                if (!string.IsNullOrEmpty(this.Unit) && !string.IsNullOrEmpty(nDept.Unit))
                {
                    string[] arr = this.Unit.Split(new char[] { ';', ',', '；', '，', '|', '\n', '\r' });
                    bool bIsUnit = false;
                    for (int i = 0; i < arr.Length; i++)
                    {
                        if (string.Compare(nDept.Unit, arr[i], true) == 0)
                        {
                            bIsUnit = true;
                            break;
                        }
                    }
                    if (!bIsUnit)
                        return -1;
                }
                if (this.BwChild == null)
                    return 0;
                if (this.BwChild.Count == 0)
                    return 0;
                // CheckMathing does not uppercase the name itself, so it is uppercased here to
                // line up with the uppercased keywords; a null record name throws and the catch
                // returns 0.
                string Name = nDept.Name.ToUpper().Trim();
                if(string.IsNullOrEmpty(Name))
                    return -1;
                string sEarMark = "";
                foreach (cEarmark em in this.BwChild)
                {
                    // Empty Description or Exclusion values are filled with fixed synonyms or
                    // exclusions for a few keywords found in sEarMark. The assignment changes the
                    // earmark object itself, so GetEarMarkConceivable later shows these values;
                    // when several keywords apply, the later assignment wins. A null sEarMark with
                    // an empty Description throws, which ends in 0.
                    if (string.IsNullOrEmpty(em.Description))
                    {
                        if (em.sEarMark.IndexOf("商品混凝土") >= 0)
                        {
                            em.Description = "商品砼;泵送商品砼;泵送商品;商品";
                        }
                        if (em.sEarMark.IndexOf("混合砂浆") >= 0)
                        {
                            em.Description = "水泥石灰砂浆";
                        }
                        if (em.sEarMark.IndexOf("水泥石灰砂浆") >= 0)
                        {
                            em.Description = "混合砂浆";
                        }

                    }
                    if (string.IsNullOrEmpty(em.Exclusion))
                    {
                        if (em.sEarMark.IndexOf("商品混凝土") >= 0)
                        {
                            em.Exclusion = "现场;现拌";
                        }
                        if (em.sEarMark.IndexOf("现场") >= 0 || em.sEarMark.IndexOf("现拌") >= 0)
                        {
                            em.Exclusion = "商品";
                        }
                    }
                    // Any exclusion keyword found in the name rejects the record at once, before
                    // the keywords of this and later earmarks are checked.
                    if (!string.IsNullOrEmpty(em.Exclusion))
                    {
                        if (CheckMathing(Name, em.Exclusion))
                        {
                            return -1;
                        }
                        
                    }
                    // The earmark's keyword and its Description synonyms form one list of
                    // alternatives; at least one must be found in the name, or the whole test
                    // returns 0. An earmark with nothing to compare is passed over.
                    sEarMark = "";
                    if (!string.IsNullOrEmpty(em.Description))
                    {
                        sEarMark = em.sEarMark + ";" + em.Description;
                    }
                    else
                        sEarMark = em.sEarMark;
                    if(!string.IsNullOrEmpty(sEarMark))
                        if (!CheckMathing(Name, sEarMark))
                            return 0;
                    
                }
                // Reached only when every earmark matched; an empty list returned 0 earlier.
                return 1;
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// Tests whether any alternative in SourceName occurs in DestName. SourceName is uppercased
        /// and split into alternatives on semicolons, commas, their full-width forms and line
        /// breaks; DestName is split into lines on CRLF and used as given. Each alternative is cut
        /// at '*' into fragments that must appear on one line in order. Returns true at the first
        /// alternative and line that match, and false when none does, when the digit-dot rule
        /// rejects, or on any exception.
        /// </summary>
        private bool CheckMathing(string DestName,string SourceName)
        {
            try
            {
                if (string.IsNullOrEmpty(DestName))
                    return false;
                if (string.IsNullOrEmpty(SourceName))
                    return false;
                string[] SourceArr = SourceName.ToUpper().Split(new char[] { ';', ',', '；', '，', '\r', '\n' });
                string[] DestArr = DestName.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                string ssChar = "";
                string ddChar = "";
                int oldindex = 0;
                int newindex = 0;
                int i, k;
                int j;
                string[] Marry;
                for (k = 0; k < SourceArr.Length; k++)

                {
                    if (!string.IsNullOrEmpty(SourceArr[k]))
                    {
                        for (i = 0; i < DestArr.Length; i++)
                        {
                            if (!string.IsNullOrEmpty(DestArr[i].Trim()))
                            {
                                oldindex = 0;
                                // Example: alternative "C*30" matches line "C25-30" because "C" is
                                // found at 0 and "30" is then searched from position 1 and found
                                // at 4. oldindex is left just past the last fragment found.
                                Marry = SourceArr[k].Split(new char[] { '*' });
                                for (j = 0; j < Marry.Length; j++)
                                {
                                    if (!string.IsNullOrEmpty(Marry[j]))
                                    {
                                        newindex = DestArr[i].IndexOf(Marry[j], oldindex);
                                        if (newindex < 0)
                                        {
                                            oldindex = 0;
                                            break;
                                        }
                                        else
                                        {
                                            oldindex = newindex + Marry[j].Length;
                                            // When the alternative starts with a digit and the
                                            // fragment is found just after another digit, the
                                            // match on this line fails and the next line is tried.
                                            if (newindex > 0)
                                            {
                                                // Example: alternative "30" against line "C130"
                                                // finds "30" at 2 after the digit "1" and fails that
                                                // line, but against "C30" it matches.
                                                ssChar = SourceArr[k].Substring(0, 1);

                                                if (System.Text.RegularExpressions.Regex.IsMatch(ssChar, @"^\d+$"))
                                                {
                                                    ddChar = DestArr[i].Substring(newindex - 1, 1);
                                                    if (System.Text.RegularExpressions.Regex.IsMatch(ddChar, @"^\d+$"))
                                                    { oldindex = 0; break; }
                                                }
                                            }
                                            // When the alternative ends in a digit and a '.'
                                            // follows the fragment just found, the whole call
                                            // returns false, not just this line. Example: "C30"
                                            // against "C30.5" returns false, while against "C30
                                            // CONCRETE" it returns true.
                                            ssChar = SourceArr[k].Substring(SourceArr[k].Length - 1, 1);
                                            if (System.Text.RegularExpressions.Regex.IsMatch(ssChar, @"^\d+$") && oldindex < DestArr[i].Length)
                                            {
                                                ddChar = DestArr[i].Substring(oldindex, 1);
                                                if (ddChar == ".")
                                                    return false;
                                            }

                                        }

                                    }

                                }
                                // oldindex is 0 when a fragment was missing, a digit rule failed,
                                // or the alternative had no non-empty fragment (for example just
                                // "*"); in those cases the next line is tried.
                                if (oldindex == 0)
                                    continue;
                                if (oldindex > 0)
                                    return true;

                            }
                        }
                    }
                }

                return false;
            }
            catch
            {
                return false;
            }

        }
        /// <summary>
        /// 获取材料标识符文本
        /// </summary>
        /// <returns></returns>
        public string GetEarMarkText()
        {
            // Builds display text from the chosen earmarks that have both a MarkName and an
            // sEarMark, as MarkName：sEarMark pairs joined by a full-width semicolon; Description
            // is left out. Returns an empty string when BwChild is null or on any exception.
            try
            {
                if (this.BwChild == null)
                    return "";
                else
                {
                    StringBuilder Sb = new StringBuilder();
                    foreach (cEarmark em in this.BwChild)
                    {
                        if (em.IsChoose && !string.IsNullOrEmpty(em.sEarMark) && !string.IsNullOrEmpty(em.MarkName))
                        {
                            if (Sb.Length > 0)
                                Sb.Append("；");
                            Sb.Append(em.MarkName + "：" + em.sEarMark);
                        }
                    }
                    return Sb.ToString();
                }
            }
            catch { return ""; }
        }
        /// <summary>
        /// 获取材料标识符文本
        /// </summary>
        /// <returns></returns>
        public string GetEarMarkConceivable()
        {
            // Builds one line per chosen earmark with a MarkName and an sEarMark, as
            // MarkName=sEarMark followed by ;Description when one is set, with lines joined by
            // "\n". This is the layout WriteBeWrite parses. Example: two earmarks give
            // "Grade=C30;C-30\nSize=20".
            try
            {
                if (this.BwChild == null)
                    return "";
                else
                {
                    StringBuilder Sb = new StringBuilder();
                    foreach (cEarmark em in this.BwChild)
                    {
                        if (em.IsChoose && !string.IsNullOrEmpty(em.MarkName) && !string.IsNullOrEmpty(em.sEarMark))
                        {
                            if (Sb.Length > 0)
                                Sb.Append("\n");
                            Sb.Append(em.MarkName + "=" + em.sEarMark);
                            if (!string.IsNullOrEmpty(em.Description))
                                Sb.Append(";" + em.Description);
                        }
                    }
                    return Sb.ToString();
                }
            }
            catch { return ""; }
        }
        /// <summary>
        /// 从标识符文本解析出当前对象的标识符编号
        /// </summary>
        /// <param name="nDept"></param>
        public void WriteBeWrite(cRecord nDept)
        {
            // Fills the earmarks of the given record from this node's EarMark text, line by line
            // in the MarkName=value;description layout. Any exception is swallowed, so earmarks
            // processed before the failure keep their new values.
            try
            {
                if ((object)nDept == null)
                    return;
                if (nDept.BwChild == null)
                    return;
                // Every earmark of the record is cleared first, so earmarks not named in the text,
                // or all of them when EarMark is empty, end with empty values.
                foreach (cEarmark ea in nDept.BwChild)
                {                    
                    ea.sEarMark = "";
                    ea.Description = "";
                }
                if (string.IsNullOrEmpty(this.EarMark))
                    return;
                // Lines are split on '\n' only, so text with CRLF line ends keeps a trailing '\r'
                // in the last value or description of each line.
                string[] TextArr=this.EarMark.Split(new char[]{'\n'});
                string Name="";
                string Texts = "";
                string Texts1 = "";
                int i;
                int j=0;
                int l=0;
                for (i = 0; i < TextArr.Length; i++)
                {
                    // A line counts only when '=' appears after at least one character; lines
                    // without '=' or starting with it are ignored.
                    j = TextArr[i].IndexOf("=");
                    if (j>0)
                    {
                        Name = TextArr[i].Substring(0, j);
                        Texts = TextArr[i].Substring(j + 1);
                        // The first ';' separates value from description, and later semicolons
                        // stay in the description. Example: "Grade=C30;C-30;C 30" gives value
                        // "C30" and description "C-30;C 30". A ';' at the very start of the value
                        // is not treated as a separator.
                        l=Texts.IndexOf(";");
                        if(l>0)
                        {
                            Texts1=Texts.Substring(l+1);
                            Texts = Texts.Substring(0, l);
                        }
                        else 
                            Texts1="";
                        foreach (cEarmark ea in nDept.BwChild)
                        {
                            // Names match ignoring case; only the first earmark with that name is
                            // set, and names with no earmark are dropped.
                            if (string.Compare(Name, ea.MarkName, true) == 0)
                            {
                                ea.sEarMark = Texts;
                                ea.Description = Texts1;
                                break;
                            }
                        }
                    }
                }
                return;
            }
            catch
            {
            }
            
        }
        /// <summary>
        /// 上个价格收集
        /// </summary>
        public double fAvgPrice
        {
            // CalculteTeamWarp stores its warp average here, and CalculteTeamResult reads the
            // backing field as the reference price for the WarpRate test; a value of 0 or less
            // disables that test.
            get { return this.favgprice; }
            set { this.favgprice = value; }
        }
        private double warprate = 0;
        /// <summary>
        /// 偏差率
        /// </summary>
        public double WarpRate
        {
            // Allowed deviation from fAvgPrice in percent; at 0 or below, the rate test in
            // CalculteTeamResult clears the flag of each record it examines instead of setting it.
            get { return this.warprate; }
            set { if (this.warprate != value) this.warprate = value; }
        }
        #region 团队均值
        /// <summary>
        /// 团队当前均值
        /// </summary>
        private double tavgprice = 0;
        /// <summary>
        /// 团队均价
        /// </summary>
        public double tAvgPrice
        {
            // Team statistics over UnitPrice of the records counted by CalculteTeamResult;
            // CalculteTeamWarp briefly sets the average to the warp value before that method
            // replaces it.
            get { return this.tavgprice; }
            set { if (this.tavgprice != value) this.tavgprice = value; }

        }
        /// <summary>
        /// 团队最高价
        /// </summary>
        private double tmaxprice = 0;
        /// <summary>
        /// 团队最高价
        /// </summary>
        public double tMaxPrice
        {
            get { return this.tmaxprice; }
            set { if (this.tmaxprice != value) this.tmaxprice = value; }

        }
        /// <summary>
        /// 团队最低价
        /// </summary>
        private double tminprice = 0;
        /// <summary>
        /// 团队最低价
        /// </summary>
        public double tMinPrice
        {
            get { return this.tminprice; }
            set { if (this.tminprice != value) this.tminprice = value; }

        }
        #endregion
        #region 基期均值
        /// <summary>
        /// 基期均值
        /// </summary>
        private double zavgprice = 0;

        /// <summary>
        /// 基期均值
        /// </summary>
        public double zAvgPrice
        {
            // Statistics of the same counted records, taken over UnitPrice minus ZCSBFare.
            get { return this.zavgprice; }
            set { if (this.zavgprice != value) this.zavgprice = value; }

        }
        /// <summary>
        /// 基期最高价
        /// </summary>
        private double zmaxprice = 0;
        /// <summary>
        /// 基期最高价
        /// </summary>
        public double zMaxPrice
        {
            get { return this.zmaxprice; }
            set { if (this.zmaxprice != value) this.zmaxprice = value; }

        }
        /// <summary>
        /// 基期最低价
        /// </summary>
        private double zminprice = 0;
        /// <summary>
        /// 基期最低价
        /// </summary>
        public double zMinPrice
        {
            get { return this.zminprice; }
            set { if (this.zminprice != value) this.zminprice = value; }
        }
        #endregion
        #region 材料分析的效果
        /// <summary>
        /// 材料分析价
        /// </summary>
        private double analyprice = 0;
        /// <summary>
        /// 分析价
        /// </summary>
        public double AnalyPrice
        {
            get { return this.analyprice; }
            set { this.analyprice = value; }
        }
        /// <summary>
        /// 材料分析运费
        /// </summary>
        private double analyfare = 0;
        /// <summary>
        /// 材料分析运费
        /// </summary>
        public double AnalyFare
        {
            get { return this.analyfare; }
            set { this.analyfare = value; }
        }
        /// <summary>
        /// 材料分析百分比
        /// </summary>
        private double analypercent = 0;
        /// <summary>
        /// 材料分析百分比
        /// </summary>
        public double AnalyPercent
        {
            get { return this.analypercent; }
            set { this.analypercent = value; }
        }
        #endregion
        #region 材料比价的效果
        /// <summary>
        /// 比价是市场价格
        /// </summary>
        private double compareprice = 0;
        /// <summary>
        /// 比价市场价
        /// </summary>
        public double ComparePrice
        {
            get { return this.compareprice; }
            set { this.compareprice = value; }
        }
        /// <summary>
        /// 比价市场价运费
        /// </summary>
        private double comparefare = 0;
        /// <summary>
        /// 比价市场价运费
        /// </summary>
        public double CompareFare
        {
            get { return this.comparefare; }
            set { this.comparefare = value; }
        }
        /// <summary>
        /// 根据类型清空数据
        /// </summary>
        /// <param name="ClearObj">清除类型
        /// 0.所有
        /// 1.分析数据
        /// 2.比价数据
        /// 3.工队数据</param>
        public void ClearAnalyValue(int ClearObj)
        {
            // Resets groups of result values: 0 clears all, 1 the analysis values, 2 the
            // comparison values, 3 the team and fare-deducted statistics; any other code changes
            // nothing. fAvgPrice, WarpRate, Origins and ChileNum are not touched here.
            switch (ClearObj)
            {
                case 0:
                    CompareFare = 0;
                    ComparePrice = 0;
                    AnalyFare = 0;
                    AnalyPercent = 0;
                    AnalyPrice = 0;

                    this.zAvgPrice = 0;
                    this.zMaxPrice = 0;
                    this.zMinPrice = 0;

                    this.tMaxPrice = 0;
                    this.tMinPrice = 0;
                    this.tAvgPrice = 0;
                    break;
                case 1:
                    AnalyFare = 0;
                    AnalyPercent = 0;
                    AnalyPrice = 0;
                    break;
                case 2:
                    CompareFare = 0;
                    ComparePrice = 0;
                    break;
                case 3:
                    this.zAvgPrice = 0;
                    this.zMaxPrice = 0;
                    this.zMinPrice = 0;

                    this.tMaxPrice = 0;
                    this.tMinPrice = 0;
                    this.tAvgPrice = 0;
                    break;
            }
        }
        #endregion
        /// <summary>
        /// 计算团队偏差值
        /// </summary>
        public void CalculteTeamWarp()
        {
            
           
            // Computes a warp average over the usable records, stores it in fAvgPrice, marks
            // records outside the ClassWarp bounds as outliers, and then runs CalculteTeamResult
            // with the rate test on. A null ChildRecord leaves everything unchanged.
            try
            {
                if (this.ChildRecord == null)
                    return;
                cServeRecord rds;
                //重新计算团队的均价
                cJKTools.ClassWarp NWarp = new cJKTools.ClassWarp();
                foreach (cServeRecord rd in this.ChildRecord)
                {
                    rds = rd;
                    // Negative prices, deleted records and earlier outliers (Debar 2 or more) do
                    // not feed the average, so outlier flags from a previous run keep those
                    // records out.
                    if (rds.UnitPrice < 0 || rds.IsDele || rds.Debar >= 2)
                        continue;
                    NWarp.AddWarpitem(rds.UnitPrice, false);
                }
                // The ClassWarp result becomes the team average; when it is 0 the node stops being
                // main, and the same value becomes the reference price for the rate test.
                this.tAvgPrice = NWarp.CalculteWarp();
                if (this.tAvgPrice == 0)
                    IsMain = false;
                this.fAvgPrice = this.tAvgPrice;


                //删除掉偏差过大的数据
                foreach (cServeRecord rd in this.ChildRecord)
                {
                    // Second pass over every non-deleted record, including ones with negative
                    // prices. Flag 1 from the previous rate test is cleared so CalculteTeamResult
                    // can set it anew, while flag 2 is kept. A bound of 0 counts as unset.
                    // Example: with bounds 80 and 120, prices 80 and 130 become 2 and 100 keeps 0.
                    rds = rd;
                    if (rds.IsDele)
                        continue;
                    if (rds.Debar == 1)
                        rds.Debar = 0;
                    if (NWarp.LowerWarp != 0 && rds.UnitPrice <= NWarp.LowerWarp)
                        rds.Debar = 2;
                    else if (NWarp.UpperWarp != 0 && rds.UnitPrice >= NWarp.UpperWarp)
                        rds.Debar = 2;

                }
                // The rate test and aggregation follow; they overwrite tAvgPrice with the plain
                // mean of counted records, while fAvgPrice keeps the warp value.
                CalculteTeamResult(true);
            }
            catch (Exception eer)
            {
                throw eer;
            }
            
        }
        /// <summary>
        /// 计算团队结果
        /// </summary>
        /// <param name="bWarp">是否按偏差率计算偏差，否则直接按原来标记计算</param>
        public void CalculteTeamResult(bool bWarp)
        {
            // Aggregates the records with Debar 0 into the team statistics. With bWarp true the
            // rate flags are recomputed first; with false the existing Debar values decide which
            // records count.
            try
            {
                double Zji = 0.0;
                double ZMax = 0.0;
                double ZMin = 0.0;
                double jMax = 0.0;
                double jMin = 0.0;
                double Zt = 0;
                double Zjt = 0;
                int ZNum = 0;
                double fWarp = 0;
                // Statistics are cleared before the null check, so a null ChildRecord leaves them
                // at 0 while Origins and ChileNum keep their old values.
                ClearAnalyValue(3);
                if (this.ChildRecord == null)
                    return;
                StringBuilder sBuilder = new StringBuilder();
                bool bIsFrist=false;
                foreach (cServeRecord rd in this.ChildRecord)
                {
                    // Negative prices, deleted records and outliers flagged above 1 are neither
                    // re-flagged nor counted.
                    if (rd.UnitPrice < 0 || rd.IsDele)
                        continue;
                    else if (rd.Debar>1) continue;
                    if (bWarp)
                    {
                        if (this.favgprice > 0)
                        {
                            if (this.WarpRate > 0)
                            {
                                // Deviation in percent from the reference price. Example:
                                // reference 100 and WarpRate 10 flag a price of 112 (12%) with 1
                                // and clear 95 (5%) to 0. With a reference of 0 or less the flags
                                // stay as they were.
                                fWarp = (rd.UnitPrice - this.favgprice) / this.favgprice * 100;
                                if (Math.Abs(fWarp) >= this.WarpRate)
                                    rd.Debar = 1;
                                else rd.Debar = 0;
                            }
                            else rd.Debar = 0;
                        }
                    }
                    // Only records left at 0 are counted; records marked 1 or carrying any other
                    // value stay out of the totals and of Origins.
                    if (rd.Debar == 0)
                    {
                        // Each counted record contributes its full price and its price minus
                        // ZCSBFare, giving the two parallel sets of statistics.
                        Zjt = rd.UnitPrice - rd.ZCSBFare;
                        ZNum++;
                        Zji += rd.UnitPrice;
                        Zt += Zjt;
                        // Maxima start at 0 and minima from the first counted record. Example:
                        // counted prices 100, 101 and 103 with ZCSBFare 5 give maximum 103 and
                        // minimum 100, and fare-deducted 98 and 95.
                        if (ZMax == 0 || ZMax < rd.UnitPrice)
                            ZMax = rd.UnitPrice;

                        if (jMax == 0 || jMax < Zjt)
                            jMax = Zjt;

                        if (!bIsFrist)
                        {
                            ZMin = rd.UnitPrice;
                            jMin = Zjt;
                            bIsFrist = true;
                        }
                        else
                        {
                            if (ZMin > rd.UnitPrice)
                                ZMin = rd.UnitPrice;
                            if (jMin > Zjt)
                                jMin = Zjt;
                        }
                        if (sBuilder.Length > 0)
                            sBuilder.Append(",");
                        sBuilder.Append(rd.ServeID);
                    }

                }
                // Both means are rounded to two decimals, halves away from zero; with no counted
                // record they stay 0. Example: 100, 101 and 103 average 101.333… and store 101.33,
                // and 96.33 after fares of 5.
                if (ZNum > 0)
                {
                    Zji = Math.Round(Zji / ZNum, 2, MidpointRounding.AwayFromZero);
                    Zt = Math.Round(Zt / ZNum, 2, MidpointRounding.AwayFromZero);
                }
                // Results replace the previous ones, including Origins and the count;
                // RenewTeamBound later overrides ChileNum.
                this.Origins = sBuilder.ToString();
                this.ChileNum = ZNum;
                this.tAvgPrice = Zji;
                this.tMaxPrice = ZMax;
                this.tMinPrice = ZMin;
                this.zAvgPrice = Zt;
                this.zMaxPrice = jMax;
                this.zMinPrice = jMin;
            }
            catch (Exception eer)
            {
                throw eer;
            }
        }

        /// <summary>团队号即班组号（BranchID），TeamId 为逗号分隔的多个班组号</summary>
        public int TeamID { get { return BranchID; } set { BranchID = value; } }
        /// <summary>
        /// Comma-separated team numbers that RenewTeamBound and AutoMatching compare as text with
        /// each record's TeamID, in addition to TeamID itself.
        /// </summary>
        public string TeamId = "";
        /// <summary>云查询用的编码、名称、单位</summary>
        public string NewID { get { return BillID; } set { BillID = value; } }
        public string NewName { get { return Name; } set { Name = value; } }
        public string NewUnit { get { return Unit; } set { Unit = value; } }
        /// <summary>
        /// Not serialized, so a CopyServeBranch copy has null here; reached only through the get
        /// and set methods below.
        /// </summary>
        [NonSerializedAttribute()] private List<cDept> billsWithTask = null;
        public List<cDept> GetBillsWithTask() { return billsWithTask; }
        public void SetBillsWithTask(List<cDept> value) { billsWithTask = value; }
    }
}
