/*
 * Holds one unit project's state: its divisions, quota items and resources in dictionaries keyed
 * by ID, its marks and fee table, header values, counters and an 80-slot integer settings array.
 * Most members are further names for the same few fields, so a value set through one name is seen
 * through every other, and most collection getters hand out the stored objects themselves. Lookups
 * return null for a missing collection, a null key or an absent key instead of throwing. Division
 * codes are renumbered under a new parent by ᜀ(cDept, cDept), and a node's validity is judged by
 * walking its UpBudget chain for deleted nodes.
 */
using System;
using System.Collections.Generic;

namespace cJkBasicObject
{
    /// <summary>The base of a unit project: its header, settings, counters, node collections and their lookups.</summary>
    [Serializable]
    public class cBasicFloor
    {
        // Divisions and bill items, quota items and resources, each keyed by PartID (resources by their code).
        public Dictionary<string, cDept> fDepts;
        public Dictionary<string, cTask> fTasks;
        /// <summary>
        /// GetResource, GetResClone and every resource alias below read this one dictionary;
        /// SetResources swaps the reference, so a caller still holding the old dictionary keeps
        /// seeing the old set.
        /// </summary>
        public Dictionary<string, cResource> fResources;
        public List<cJkMark> AllMarks;
        /// <summary>
        /// A null fee table makes GetFloorKind report NoFare, and every fee-table alias below
        /// returns this field as it is, null included.
        /// </summary>
        public cFareTab FareTab;

        // Connection and file.
        public string ConnType = "MDB";
        /// <summary>
        /// Read through gPath, GetFilePath and the other path names, and written by DBSourCeFile
        /// and cGetBudgetFile.
        /// </summary>
        public string FilePath = "";
        /// <summary>
        /// ProjID is also read as gProjectID, WebID and GetWebFolder, and FileID as GetFileID and
        /// GetWebFile.
        /// </summary>
        public int ProjID, FileID, GFloorID, m_MouldID;
        // The ID of the server row that the header was read from (T_ZJ_GCXMPERIOD), the row SavePjInfo updates.
        public int PeriodID;

        // Header (table PJInfo).
        public string gName = "", gRemarks = "", gPCode = "", PriceAssert, PriceWeight, gUserID = "", Paragraph = "", PriceType;
        public string EnType = "", gAreaCode = "", gPJInfo = "", gWorkDuty = "", gRaState = "", gPRationPath = "", FloorInfo = "", BZExpress = "";
        public string Ver = "", AreaName = "", FPassWord = "", CurrentPartID = "", ProjectKey = "", AreaState = "", gPShapeFareType = "", m_InsulationCode = "";
        /// <summary>
        /// gPStype is shared by PjType, p_Type, DsType and the GetPjType names, and BuildVerID by
        /// every version name; the mPer fields are returned unchanged by their getters.
        /// </summary>
        public int gPStype, DataState, BuildVerID, gFState, mPerAdvance, mPerBail, mPerManpower, mPerMaterial, mPerMachine;
        public int QuotaMode, m_BillFact, g_CostVer, TemplateYear, mDifMode, ShareMode, gProjMarkup, gPrintFileState, ErrorLen, UnitMethod;
        public int EnumOpenType, OpenMode, iWillSave, PriceStyle;
        /// <summary>
        /// gHJF is the one total that all the fare and amount names read, and that SetHJF, set_zJ
        /// and the total setters write.
        /// </summary>
        public double ProjectArea, gHJF;
        public bool g_OnlyRead, PickAllRes, PickAllResults, PickAllFormulas, bSimpleCalculate, gIsRequest, IsAppCalculate;
        public double mDefaultRankResValuePer, mProfitLimit, mTemporaryResLimitPer;
        public int mFloorDType;
        public cEnumFactType mPriceSort;
        public cEnumValidType CalculateSort;
        public ProjKeyType OwnerValidProjKey;
        public DateTime CostDate, SaveDate, UpcollectDate, InDate;

        // Counters: division IDs, quota-item IDs, stages, marks.
        public int m_FormulaSeq, m_ResultSeq, ProceIndex, gMarkID;
        // Raised by the codes and stage IDs read (cDBCost), so that new stage IDs do not clash with those read.
        public int GMaxCode { get { return ProceIndex; } set { ProceIndex = value; } }

        // Numeric settings read from the setup file ("P0".."P69"), by index.
        public int[] m_Parameter = new int[80];
        /// <summary>
        /// Hands out the settings array itself, so writes through it change m_Parameter directly,
        /// without cSetParameter's index check.
        /// </summary>
        public int[] Pnt0504 { get { return m_Parameter; } }

        /// <summary>
        /// Reads a setting by index; an index outside 0 to 79 gives 0 instead of throwing, so
        /// GetUnitType(80) and GetUnitType(-1) are both 0. Every setting getter below goes through
        /// here.
        /// </summary>
        public int GetUnitType(int i) { return i >= 0 && i < m_Parameter.Length ? m_Parameter[i] : 0; }
        /// <summary>
        /// A write to an index outside the array is dropped without error, and the settings keep
        /// their old values.
        /// </summary>
        public void cSetParameter(int i, int v) { if (i >= 0 && i < m_Parameter.Length) m_Parameter[i] = v; }
        public int GetFloorSetting(int i) { return GetUnitType(i); }
        public int GetDataContain(int i) { return GetUnitType(i); }
        /// <summary>
        /// The enum value is used as the index, so a value of 80 or more, or below 0, reads as 0.
        /// </summary>
        public int GetDataContain(cEnumValid i) { return GetUnitType((int)i); }
        public void SetDataContain(cEnumValid i, int v) { cSetParameter((int)i, v); }
        public void SetStateFlag(int i, int v) { cSetParameter(i, v); }
        public int GetiNsFlag(int i) { return GetUnitType(i); }
        public int GMaxDigital(int i) { return GetUnitType(i); }
        public int GetBillPriceExpressBuildWork(int i) { return GetUnitType(i); }
        public int fCodeWidth(int i) { return GetUnitType(i); }
        public int fCostCode(int i) { return GetUnitType(i); }
        // The floor's own settings that a library reads, kept after the 70 setup parameters.
        public int UserConfigte(FloorVariable v) { return GetUnitType(70 + (int)v); }

        // Other names of the connection type.
        public string DBType { get { return ConnType; } }
        public string CalculateType { get { return ConnType; } }
        public string GetDBConnType() { return ConnType; }
        public void SetDBConnType(string s) { ConnType = s; }
        public string getConnType() { return ConnType; }
        public string GetFileSource() { return ConnType; }
        public string GetFloorTypeChar() { return ConnType; }
        /// <summary>
        /// Only "WEB" in any case gives Project, which is 1; the default "MDB" or any other text
        /// gives File, which is 0.
        /// </summary>
        public int GetDataBaseType() { return string.Compare(ConnType, "WEB", true) == 0 ? (int)EnmDataBaseType.Project : (int)EnmDataBaseType.File; }

        // Other names of the file path.
        public string gPath { get { return FilePath; } }
        /// <summary>
        /// Setting this changes the path that every other path name returns.
        /// </summary>
        public string DBSourCeFile { get { return FilePath; } set { FilePath = value; } }
        public string GetFilePath() { return FilePath; }
        public string GetFullFileName() { return FilePath; }
        public string GetFloorPathName() { return FilePath; }
        public string getConnstring() { return FilePath; }
        /// <summary>
        /// Stores its argument as the file path.
        /// </summary>
        public void cGetBudgetFile(string s) { FilePath = s; }

        // Other names of the IDs.
        public int gProjectID { get { return ProjID; } }
        public int WebID { get { return ProjID; } }
        public int GetWebFolder() { return ProjID; }
        public int GetFileID() { return FileID; }
        public int GetWebFile() { return FileID; }
        public int GetPeriodID() { return PeriodID; }
        public int GetMouldID() { return m_MouldID; }
        public void SetMouldID(int i) { m_MouldID = i; }

        // Other names of the header values: getters as SavePjInfo writes them, setters as the XML reader sets them.
        public string Name { get { return gName; } set { gName = value; } }
        public string PjName { get { return gName; } }
        public void SetName(string s) { gName = s; }
        public string get_sMc() { return gName; }
        public void set_sMc(string s) { gName = s; }
        public string GetProjectName() { return gName; }
        public string GetFloorProjectName() { return gName; }
        public string Projectname() { return gName; }
        public void SetRemarks(string s) { gRemarks = s; }
        public string GetExplainMark() { return gRemarks; }
        public string GetPCode() { return gPCode; }
        public void SetPriceAssert(string s) { PriceAssert = s; }
        public int GetPerAdvance() { return mPerAdvance; }
        public int GetPerBail() { return mPerBail; }
        public int GetPerManpower() { return mPerManpower; }
        public int GetPerMaterial() { return mPerMaterial; }
        public int GetPerMachine() { return mPerMachine; }
        public string GetPriceWeight() { return PriceWeight; }
        public void SetPStype(int i) { gPStype = i; }
        public int PjType { get { return gPStype; } }
        public int p_Type { get { return gPStype; } }
        /// <summary>
        /// Besides SetPStype, this is the only way here to write gPStype.
        /// </summary>
        public int DsType { get { return gPStype; } set { gPStype = value; } }
        public int GetPjType() { return gPStype; }
        public int GetProjectType() { return gPStype; }
        public void SetUserID(string s) { gUserID = s; }
        public string GetUserName() { return gUserID; }
        public string GetParagraph() { return Paragraph; }
        public string GetPriceType() { return PriceType; }
        public string GetEnType() { return EnType; }
        public string GetAreaCode() { return gAreaCode; }
        public void SetAreaCode(string s) { gAreaCode = s; }
        public double GetProjectArea() { return ProjectArea; }
        public void SetProjectArea(double d) { ProjectArea = d; }
        public double pjArea { get { return ProjectArea; } }
        /// <summary>
        /// Writes ProjectArea, so setting Modulus changes GetProjectArea and pjArea too.
        /// </summary>
        public double Modulus { get { return ProjectArea; } set { ProjectArea = value; } }
        public string pjPropertys { get { return gPJInfo; } set { gPJInfo = value; } }
        public string ProjectInfo { get { return gPJInfo; } }
        public string GetPJInfo() { return gPJInfo; }
        public void SetPJInfo(string s) { gPJInfo = s; }
        public string GetWorkDuty() { return gWorkDuty; }
        public int GetDataState() { return DataState; }
        public void SetBuildVerID(int i) { BuildVerID = i; }
        public int GetVersion() { return BuildVerID; }
        public int g_nVersion { get { return BuildVerID; } }
        public int Version { get { return BuildVerID; } }
        public int DataVersion { get { return BuildVerID; } }
        public int GetFState() { return gFState; }
        public void SetHJF(double d) { gHJF = d; }
        public double TotalProjectFare { get { return gHJF; } set { gHJF = value; } }
        public double SumCollectFare { get { return gHJF; } set { gHJF = value; } }
        public double CollectTotalFare { get { return gHJF; } }
        public double SubstantialityFare { get { return gHJF; } }
        public double GetTolFare() { return gHJF; }
        public double GetCostTotal() { return gHJF; }
        public double GetTotleAmount() { return gHJF; }
        public double CountValue() { return gHJF; }
        public void set_zJ(double d) { gHJF = d; }
        public string GetPRationPath() { return gPRationPath; }
        public void SetPRationPath(string s) { gPRationPath = s; }
        public string GetRaState() { return gRaState; }
        /// <summary>
        /// Writes gRaState, the value GetRaState returns.
        /// </summary>
        public void SetDBName(string s) { gRaState = s; }
        public string GetBZExpress() { return BZExpress; }
        public string GetFloorInfo() { return FloorInfo; }
        public string InsulationCode() { return m_InsulationCode; }
        public int GetQuotaMode() { return QuotaMode; }
        public void SetQuotaMode(int i) { QuotaMode = i; }
        public int GetBillFact() { return m_BillFact; }
        public int GetOpenMode() { return OpenMode; }
        public void SetOpenMode(int i) { OpenMode = i; }

        // Read-only flag, current stage and current division.
        public bool IsReadOnly { get { return g_OnlyRead; } }
        public bool GetG_OnlyRead() { return g_OnlyRead; }
        public string GetCurrentPartID() { return CurrentPartID; }
        /// <summary>
        /// CurrentPartID backs TermID, ProjTermID, sTableChildDir, TempletID and p_NowProces, so
        /// this and the p_NowProces setter change what all of them return.
        /// </summary>
        public void SetCurrentPartID(string s) { CurrentPartID = s; }
        public string TermID { get { return CurrentPartID; } }
        public string ProjTermID { get { return CurrentPartID; } }
        public string sTableChildDir { get { return CurrentPartID; } }
        public string p_NowProces { get { return CurrentPartID; } set { CurrentPartID = value; } }
        public string TempletID { get { return CurrentPartID; } }
        /// <summary>
        /// Returns iWillSave as it is.
        /// </summary>
        public int ChangeSeq { get { return iWillSave; } }
        /// <summary>
        /// True only once PickAllRes has been set.
        /// </summary>
        public bool IsResourceLoaded { get { return PickAllRes; } }

        // Counters.
        public int FixNumber { get { return m_ResultSeq; } set { m_ResultSeq = value; } }
        public int ᜋ53() { return m_ResultSeq; }
        public void SetResultSeq(int i) { m_ResultSeq = i; }
        public int GetProceIndex() { return ProceIndex; }
        /// <summary>
        /// Changes GMaxCode as well, since both are ProceIndex.
        /// </summary>
        public void SetProceIndex(int i) { ProceIndex = i; }
        public int GetMarkID() { return gMarkID; }
        public void SetMarkID(int i) { gMarkID = i; }

        // Other names of the collections.
        public Dictionary<string, cResource> m_Resources { get { return fResources; } }
        /// <summary>
        /// Gives a new dictionary holding the same cResource objects. Adding or removing keys in
        /// the copy leaves fResources alone, but edits to a resource show in both. Returns null
        /// when there are no resources.
        /// </summary>
        public Dictionary<string, cResource> GetResClone() { return fResources == null ? null : new Dictionary<string, cResource>(fResources); }
        public Dictionary<string, cResource> fResource { get { return fResources; } }
        public Dictionary<string, cResource> Resources { get { return fResources; } }
        public Dictionary<string, cResource> GetOriACeResource() { return fResources; }
        /// <summary>
        /// Replaces the dictionary reference; the entries are not copied.
        /// </summary>
        public void SetResources(Dictionary<string, cResource> d) { fResources = d; }
        public List<cJkMark> fMarks { get { return AllMarks; } set { AllMarks = value; } }
        public List<cJkMark> pjaNote { get { return AllMarks; } set { AllMarks = value; } }
        public List<cJkMark> GetAllMarks() { return AllMarks; }
        /// <summary>
        /// Stores the given list itself, as the fMarks and pjaNote setters do.
        /// </summary>
        public void SetAllMarks(List<cJkMark> l) { AllMarks = l; }

        // Other names of the fee table.
        public cFareTab FareItems { get { return FareTab; } }
        public cFareTab fareTab { get { return FareTab; } }
        public cFareTab BasicFare { get { return FareTab; } }
        public cFareTab pTemplet { get { return FareTab; } }
        public cFareTab gFareTab { get { return FareTab; } }
        public cFareTab p_Fare { get { return FareTab; } }
        public cFareTab FareTable { get { return FareTab; } }
        public cFareTab CheckTerm() { return FareTab; }
        public cFareTab GetFareTab() { return FareTab; }
        public cFareTab GetFareTable() { return FareTab; }
        public cFareTab GetPjoFareMould() { return FareTab; }
        public cFareTab GetFloorDataTab() { return FareTab; }
        public cFareTab Projectsys() { return FareTab; }
        public cFareTab SystemServer() { return FareTab; }
        public void AcceptFareTab(cFareTab t) { FareTab = t; }
        /// <summary>
        /// A floor is NoFare exactly when its fee table is null.
        /// </summary>
        public FloorKind GetFloorKind() { return FareTab == null ? FloorKind.NoFare : FloorKind.Normal; }

        // Lookups by PartID (resources by code); each returns null when the key is not there.
        public cDept GetDept(string id) { cDept d = null; if (fDepts != null && id != null) fDepts.TryGetValue(id, out d); return d; }
        public cTask GetTask(string id) { cTask t = null; if (fTasks != null && id != null) fTasks.TryGetValue(id, out t); return t; }
        public cResource GetResource(string id) { cResource r = null; if (fResources != null && id != null) fResources.TryGetValue(id, out r); return r; }
        /// <summary>
        /// Divisions are tried first, so when a division and a task share a PartID the division is
        /// returned; the cast gives ?? a common type.
        /// </summary>
        public cBudget GetBudgetmould(string id) { return (cBudget)GetDept(id) ?? GetTask(id); }
        public cDept FindDeptByKey(string id) { return GetDept(id); }
        public cDept GetObjectDept(string id) { return GetDept(id); }
        public cDept GetEntityDept(string id) { return GetDept(id); }
        public cDept GetPDept(string id) { return GetDept(id); }
        public cDept GetPaDeptp(string id, int i = 0) { return GetDept(id); }
        public cDept GetBillCodeObjWFID(string id) { return GetDept(id); }
        public cDept GetDeptByCode(string id) { return GetDept(id); }
        public cDept GetDeptUnitCode(string id) { return GetDept(id); }
        public cDept GetPjoRootDept(string id) { return GetDept(id); }
        public cDept Depts(string id) { return GetDept(id); }
        public cDept GetDepts(string id) { return GetDept(id); }
        /// <summary>
        /// This, RootDept and GetBaRes return the division stored under the key "Ba", or null if
        /// there is none.
        /// </summary>
        public cDept ResourceDept { get { return GetDept("Ba"); } }
        public cDept RootDept { get { return GetDept("Ba"); } }
        public cDept GetBaRes() { return GetDept("Ba"); }
        public cTask FindTaskByKey(string id) { return GetTask(id); }
        public cTask GetObjectTask(string id) { return GetTask(id); }
        public cTask GetEntityTask(string id) { return GetTask(id); }
        public cTask GetChildTk(string id) { return GetTask(id); }
        public cTask GetBillCodeTObjWFID(string id) { return GetTask(id); }
        public cTask GetTaskByCode(string id) { return GetTask(id); }
        public cBudget ᜉ(string id) { return GetBudgetmould(id); }
        public cResource GetResouce(string id) { return GetResource(id); }
        public cResource Resource(string id) { return GetResource(id); }
        public cResource FindResource(string id) { return GetResource(id); }
        public cResource FindResByKey(string id) { return GetResource(id); }
        public cResource GetPResource(string id) { return GetResource(id); }
        public cResource GetResourceByID(string id) { return GetResource(id); }
        public cResource GetReSourceObjWithEp(string id) { return GetResource(id); }
        public cResource FindResCatrgoryByWbs(string id, int i) { return GetResource(id); }
        public cDept __n8e460346e8391531988bbcb9(string sOrder) { return GetDeptWithWOrder(sOrder); }
        /// <summary>
        /// Scans every division in dictionary order and returns the first whose vOrder equals
        /// sOrder; a null sOrder matches a division whose vOrder is null.
        /// </summary>
        public cDept GetDeptWithWOrder(string sOrder)
        {
            // No divisions loaded means no match.
            if (fDepts == null) return null;
            foreach (cDept d in fDepts.Values) if (d != null && d.vOrder == sOrder) return d;
            return null;
        }

        // Puts a division's hierarchical code (WOrder) under its new parent's code, numbering it after the coded children there
        // in three digits, as AddItemDept numbers the roots ("001.002"). A code that fits and no sibling holds is kept.
        public void ᜀ(cDept d, cDept parent)
        {
            if (d == null || parent == null) return;
            // A parent with no code adds no prefix, so its children are numbered "001", "002" and
            // so on.
            string sHead = string.IsNullOrEmpty(parent.vOrder) ? "" : parent.vOrder + ".";
            // The current code is kept when it starts with the parent's prefix, has no further dot
            // after it, and no other child holds it. Under "001", the code "001.003" stays, while
            // "002.001" or "001.003.001" is renumbered.
            if (!string.IsNullOrEmpty(d.vOrder) && d.vOrder.StartsWith(sHead) && d.vOrder.IndexOf('.', sHead.Length) < 0
                && (parent.ChildDepts == null || !parent.ChildDepts.Exists(c => c != null && c != d && c.vOrder == d.vOrder))) return;
            int n = 1;
            // n is one more than the number of coded siblings other than d: with children
            // "001.001" and "001.002" besides d, n is 3 and d becomes "001.003".
            if (parent.ChildDepts != null) foreach (cDept c in parent.ChildDepts) if (c != null && c != d && !string.IsNullOrEmpty(c.vOrder)) n++;
            // The number is padded to three digits, so 7 gives "007"; a count of 1000 or more
            // prints in full.
            d.vOrder = sHead + n.ToString("000");
        }

        // A node is invalid when it is missing, deleted, or under a deleted node.
        public bool IsIllBudget(cBudget b)
        {
            if (b == null) return true;
            // Starts at the node itself and climbs UpBudget to the top; any deleted node on the
            // way marks it invalid.
            for (; b != null; b = b.UpBudget) if (b.IsDeleted) return true;
            return false;
        }
        /// <summary>
        /// Takes either a node or a PartID, and a string is looked up through GetBudgetmould. An
        /// unknown ID, or any other object type, ends as null and counts as invalid.
        /// </summary>
        public bool ᜀ(object o) { return IsIllBudget(o as cBudget ?? GetBudgetmould(o as string)); }
        public bool IsBDNovalid(cBudget b) { return IsIllBudget(b); }
        public bool IsBTNovalid(cBudget b) { return IsIllBudget(b); }
        public bool IsIllDept(cBudget b) { return IsIllBudget(b); }
        public bool IsIllTask(cBudget b) { return IsIllBudget(b); }
        public bool IllegeDeptNode(cBudget b) { return IsIllBudget(b); }
        public bool IllegeNode(cBudget b) { return IsIllBudget(b); }
        public bool IsExcluded(cBudget b) { return IsIllBudget(b); }
        /// <summary>
        /// Checks only the ancestors. A node with no parent is never hidden, and a deleted node
        /// under valid parents is not hidden either.
        /// </summary>
        public bool IsHiddenDept(cBudget b) { return b != null && b.UpBudget != null && IsIllBudget(b.UpBudget); }
        public bool IsHiddenTask(cBudget b) { return IsHiddenDept(b); }
        /// <summary>
        /// Tasks whose NodeType is 90 or more count as projects, and null gives false.
        /// </summary>
        public bool TaskIsProject(cTask t) { return t != null && t.NodeType >= 90; }
        /// <summary>
        /// Looks the PartID up among divisions only, so a task is reported only when a division
        /// holds the same PartID.
        /// </summary>
        public bool ExistsEntity(cBudget b) { return b != null && GetDept(b.PartID) != null; }
        // Each file of a filing takes part in its totals; one whose items are not loaded gives its stored total (CostFiling).
        public bool IsCollected() { return true; }
        /// <summary>
        /// Only divisions are checked, so a floor with tasks or resources but no divisions still
        /// counts as empty.
        /// </summary>
        public bool BookIsEmptyData() { return fDepts == null || fDepts.Count == 0; }
    }
}
