/*
 * Holds the working state of one floor of a cost project and tracks what has changed and needs
 * saving across its departments, tasks, resources and process children. Both constructors reset
 * every field, clear the sixty state flags and, for the web variant, set the connection type.
 * SetNeedSave pushes one save level down to every child object or only up to the parent filing,
 * and GetNeedSave, GetBillChange and GetTaskChange read those levels back to decide whether a save
 * is due. The g-prefixed calculator properties create their helpers on first use and bind each one
 * back to this floor. BulidFiling wraps the floor in a new CostFiling, and the check methods
 * compare the floor against a connection type, web and file identifiers and a file path.
 */
using cJKBasicPart;
using cJkBasicObject;
using cJKTools;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace evroLio
{
    [Serializable]
    public partial class cValidFloor : cBasicFloor
    {
        /// <summary>
        /// Resets each field to null, zero or its starting value, then clears state flags 0 to 59
        /// through SetStateFlag before the NowProject check runs.
        /// </summary>
        public cValidFloor()
        {
            CopyRes = null;
            ShowTRes = null;
            EditRes = null;
            WaitPHBs = null;
            gFareOrigins = null;
            FakeDept = null;
            gdasedept = null;
            m_backbytes = null;
            gInfoPrice = null;
            cDept_0 = null;
            cTask_0 = null;
            cResource_0 = null;
            calculateDept_0 = null;
            calculateVariable_0 = null;
            calculateFareTab_0 = null;
            calculateResource_0 = null;
            dictionary_0 = null;
            // Starts at "B", the same value the g_BadgeID getter puts back when the field is
            // empty.
            g_badgeid = "B";
            isnew = false;
            m_height = 0.0;
            needformatter = 0;
            readstate = 0;
            costProject_0 = null;
            costFiling_0 = null;
            // Unlike the other flags, this one starts as true.
            surpluschange = true;
            wdatatype = "";
            m_CalculateState = false;
            g_adjust = 0;
            cDataPath_0 = null;
            cDataTable_0 = null;
            cDataTable_1 = null;
            cDataTable_2 = null;
            TabID = 0;
            ReadExtra = false;
            ReadSchedule = false;
            ReadPlan = false;
            // Fixed-size arrays filled with zeros, with nine and five slots; any index outside
            // those ranges throws.
            changeform = new int[9];
            PageSet = new int[5];
            m_BackNumber = 0;
            m_SeriNumber = 0;
            m_BackFare = 0.0;
            m_SeriFare = 0.0;
            g_procechild = null;
            openpay = null;
            openproces = null;
            m_repeatbillcode = false;
            m_FareDictionary = null;
            m_BackBills = null;
            for (int i = 0; i < 60; i++)
            {
                this.SetStateFlag(i, 0);
            }
            if (NowProject != null)
            {
                this.AreaState = NowProject.AreaState;
            }
        }

        /// <summary>
        /// Performs the same resets as the default constructor; when IsWeb is true it also sets
        /// ConnType to "WEB", which wDataType falls back to and which CheckDataMDB and
        /// CreateProjectKey match against "web" ignoring case.
        /// </summary>
        public cValidFloor(bool IsWeb)
        {
            CopyRes = null;
            ShowTRes = null;
            EditRes = null;
            WaitPHBs = null;
            gFareOrigins = null;
            FakeDept = null;
            gdasedept = null;
            m_backbytes = null;
            gInfoPrice = null;
            cDept_0 = null;
            cTask_0 = null;
            cResource_0 = null;
            calculateDept_0 = null;
            calculateVariable_0 = null;
            calculateFareTab_0 = null;
            calculateResource_0 = null;
            dictionary_0 = null;
            g_badgeid = "B";
            isnew = false;
            m_height = 0.0;
            needformatter = 0;
            readstate = 0;
            costProject_0 = null;
            costFiling_0 = null;
            surpluschange = true;
            wdatatype = "";
            m_CalculateState = false;
            g_adjust = 0;
            cDataPath_0 = null;
            cDataTable_0 = null;
            cDataTable_1 = null;
            cDataTable_2 = null;
            TabID = 0;
            ReadExtra = false;
            ReadSchedule = false;
            ReadPlan = false;
            changeform = new int[9];
            PageSet = new int[5];
            m_BackNumber = 0;
            m_SeriNumber = 0;
            m_BackFare = 0.0;
            m_SeriFare = 0.0;
            g_procechild = null;
            openpay = null;
            openproces = null;
            m_repeatbillcode = false;
            m_FareDictionary = null;
            m_BackBills = null;
            if (IsWeb)
            {
                this.ConnType = "WEB";
            }
            for (int i = 0; i < 60; i++)
            {
                this.SetStateFlag(i, 0);
            }
            if (NowProject != null)
            {
                this.AreaState = NowProject.AreaState;
            }
        }

        /// <summary>
        /// Runs on the finalizer thread and drops the references to the child collections and
        /// linked objects; the empty catch discards any exception raised by the property setters,
        /// so finalization never fails because of them.
        /// </summary>
        ~cValidFloor()
        {
            try
            {
                this.fDepts = null;
                this.fTasks = null;
                this.fResources = null;
                this.CopyRes = null;
                this.ShowTRes = null;
                this.fMarks = null;
                this.EditRes = null;
                this.WaitPHBs = null;
                this.g_DataPath = null;
                this.gFareOrigins = null;
                this.FakeDept = null;
                this.CurrentDept = null;
                this.FareTab = null;
                this.gDaseDept = null;
                this.ParentFiling = null;
                this.m_BackBytes = null;
                this.m_BackBills = null;
                this.dictionary_0 = null;
            }
            catch
            {
            }
        }

        public cDept gDaseDept
        {
            get
            {
                cDept result = this.gdasedept;
                return result;
            }
            set
            {
                this.gdasedept = value;
            }
        }

        public byte[] m_BackBytes
        {
            get
            {
                byte[] result = this.m_backbytes;
                return result;
            }
            set
            {
                this.m_backbytes = value;
            }
        }

        public cDept WorkDept
        {
            get
            {
                cDept result = this.cDept_0;
                return result;
            }
            set
            {
                this.cDept_0 = value;
            }
        }

        public cTask WorkTask
        {
            get
            {
                cTask result = this.cTask_0;
                return result;
            }
            set
            {
                this.cTask_0 = value;
            }
        }

        public cResource WorkResu
        {
            get
            {
                cResource result = this.cResource_0;
                return result;
            }
            set
            {
                this.cResource_0 = value;
            }
        }

        /// <summary>
        /// Creates the department calculator on first read and, on every read, points its NowFloor
        /// back at this floor, so a calculator passed in through the setter or shared with another
        /// floor is rebound to this one before it is used.
        /// </summary>
        public CalculateDept gCalculateDept
        {
            get
            {
                if (this.calculateDept_0 == null)
                {
                    this.calculateDept_0 = new CalculateDept();
                }
                if (this.calculateDept_0.NowFloor != this)
                {
                    this.calculateDept_0.NowFloor = this;
                }
                CalculateDept result = this.calculateDept_0;
                return result;
            }
            set
            {
                this.calculateDept_0 = value;
            }
        }

        /// <summary>
        /// Follows the same lazy pattern as gCalculateDept: the variable calculator is created when
        /// missing and rebound to this floor whenever its NowFloor differs.
        /// </summary>
        public CalculateVariable gCalculateVariable
        {
            get
            {
                if (this.calculateVariable_0 == null)
                {
                    this.calculateVariable_0 = new CalculateVariable();
                }
                if (this.calculateVariable_0.NowFloor != this)
                {
                    this.calculateVariable_0.NowFloor = this;
                }
                CalculateVariable result = this.calculateVariable_0;
                return result;
            }
            set
            {
                this.calculateVariable_0 = value;
            }
        }

        /// <summary>
        /// Follows the same lazy pattern for the fare calculator: it is created on first read and
        /// NowFloor is reassigned only when it points elsewhere.
        /// </summary>
        public CalculateFareTab gCalculateFare
        {
            get
            {
                if (this.calculateFareTab_0 == null)
                {
                    this.calculateFareTab_0 = new CalculateFareTab();
                }
                if (this.calculateFareTab_0.NowFloor != this)
                {
                    this.calculateFareTab_0.NowFloor = this;
                }
                CalculateFareTab result = this.calculateFareTab_0;
                return result;
            }
            set
            {
                this.calculateFareTab_0 = value;
            }
        }

        /// <summary>
        /// Unlike the other calculator properties, this one assigns NowFloor on every read without
        /// comparing first; the result is the same, a resource calculator bound to this floor.
        /// </summary>
        public CalculateResource gCalculateResource
        {
            get
            {
                if (this.calculateResource_0 == null)
                {
                    this.calculateResource_0 = new CalculateResource();
                }
                this.calculateResource_0.NowFloor = this;
                CalculateResource result = this.calculateResource_0;
                return result;
            }
            set
            {
                this.calculateResource_0 = value;
            }
        }

        /// <summary>
        /// Builds a new CostFiling from this floor's project, name, path, flow state and date, adds
        /// this floor to it, and returns null if any step throws.
        /// </summary>
        public CostFiling BulidFiling()
        {
            CostFiling result;
            try
            {
                CostFiling costFiling = new CostFiling();
                costFiling.NowProject = this.NowProject;
                costFiling.PjName = this.PjName;
                // ShortPathName starts as the full path, so the length test below measures the
                // whole path.
                costFiling.ShortPathName = this.FilePath;
                if (!string.IsNullOrEmpty(this.FilePath))
                {
                    costFiling.g_Directory = Path.GetDirectoryName(this.FilePath);
                    string[] array = costFiling.g_Directory.Split(new char[]
                    {
                        '\\'
                    });
                    // Shortens the path shown only when the directory has more than four segments
                    // and the full path exceeds 50 characters: a directory of C:\a\b\c\d (five
                    // segments) with a long file name becomes C:\a\b\...\ followed by the file
                    // name.
                    if (array.Length > 4 && costFiling.ShortPathName.Length > 50)
                    {
                        costFiling.ShortPathName = array[0] + "\\" + array[1] + "\\" + array[2] + "\\...\\" + Path.GetFileName(this.FilePath);
                    }
                }
                costFiling.gFlowState = this.gFState;
                costFiling.InDate = this.InDate;
                // The area taken from GetTotalArea is provisional; after AddCostFloor it is
                // replaced by the filing's own GetJZMJ result.
                costFiling.tolArea = this.GetTotalArea();
                costFiling.CostTotal = this.GetCostTotal();
                costFiling.AddCostFloor(this, true);
                costFiling.tolArea = costFiling.GetJZMJ();
                result = costFiling;
            }
            catch
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Counts the departments and tasks that are present, not deleted and not hidden; a task
        /// whose UpBudget is deleted is also left out. With OnlyChange set, only entries whose
        /// WillSave is non-zero count. Example: three departments, one of them deleted, plus two
        /// tasks, one with WillSave 0, give 2 + 2 = 4, or 2 + 1 = 3 with OnlyChange.
        /// </summary>
        public int GetSubstantialityNumber(bool OnlyChange)
        {
            int num = 0;
            if (this.fDepts != null)
            {
                foreach (cDept cDept in this.fDepts.Values)
                {
                    if (cDept != null && !cDept.IsDeleted && !this.IsHiddenDept(cDept))
                    {
                        if (!OnlyChange || cDept.WillSave != 0)
                        {
                            num++;
                        }
                    }
                }
            }
            if (this.fTasks != null)
            {
                foreach (cTask cTask in this.fTasks.Values)
                {
                    if (cTask != null && !cTask.IsDeleted && (cTask.UpBudget == null || !cTask.UpBudget.IsDeleted) && !this.IsHiddenTask(cTask))
                    {
                        if (!OnlyChange || cTask.WillSave != 0)
                        {
                            num++;
                        }
                    }
                }
            }
            int result = num;
            return result;
        }

        /// <summary>
        /// Reading never returns an empty badge: a null or empty value is replaced with "B" and
        /// stored, so after setting "" the property reads back as "B".
        /// </summary>
        public string g_BadgeID
        {
            get
            {
                if (string.IsNullOrEmpty(this.g_badgeid))
                {
                    this.g_badgeid = "B";
                }
                string result = this.g_badgeid;
                return result;
            }
            set
            {
                this.g_badgeid = value;
            }
        }

        /// <summary>
        /// Checks run in a fixed order and the first decisive one wins. A read-only floor never
        /// needs saving, and a positive ChangeSeq always does. When iState is 90 or above, only the
        /// process children decide. In every other case the bill change, the task change and then
        /// the resources are checked in turn.
        /// </summary>
        public bool GetNeedSave(string vTerm)
        {
            bool result;
            if (this.IsReadOnly)
            {
                result = false;
                return result;
            }
            if (this.ChangeSeq > 0)
            {
                result = true;
                return result;
            }
            // In this branch bills, tasks and resources are never looked at; with no process
            // children the answer is false.
            if (this.iState >= 90)
            {
                if (this.g_ProceChild == null)
                {
                    result = false;
                    return result;
                }
                using (Dictionary<string, cJkProces>.ValueCollection.Enumerator enumerator = this.g_ProceChild.Values.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        cJkProces cJkProces = enumerator.Current;
                        if (cJkProces != null)
                        {
                            // Processes for which GetProceLock returns true are skipped and cannot
                            // make the floor need a save.
                            if (!this.GetProceLock(cJkProces, false))
                            {
                                // For ordinary processes, SaveState is first overwritten with the
                                // matching department's iWillSave, so this check also changes the
                                // process. A process whose department cannot be found is skipped.
                                if (cJkProces.IsOrdinary())
                                {
                                    cDept cDept = this.GetDept(cJkProces.PartID);
                                    if (cDept == null)
                                    {
                                        continue;
                                    }
                                    cJkProces.SaveState = cDept.iWillSave;
                                }
                                // A save level of 6 or more counts as needing a save; levels 1 to
                                // 5 do not.
                                if (cJkProces.SaveState >= 6)
                                {
                                    result = true;
                                    return result;
                                }
                            }
                        }
                    }
                    result = false;
                    return result;
                }
            }
            if (this.GetBillChange(vTerm) > 0)
            {
                result = true;
                return result;
            }
            if (this.GetTaskChange(vTerm) > 0)
            {
                result = true;
                return result;
            }
            if (this.fResources != null)
            {
                // Only resources that pass ResourcePredicate are examined, and any one with a
                // positive WillSave is enough.
                foreach (cResource cResource in this.fResources.Values.Where(ResourcePredicate))
                {
                    if (cResource.WillSave > 0)
                    {
                        result = true;
                        return result;
                    }
                }
                result = false;
                return result;
            }
            result = false;
            return result;
        }

        /// <summary>
        /// Stores the save level on the floor and then either cascades it to every department, task
        /// and resource or, when IncChild is false, only passes it to ParentFiling.SaveState.
        /// Example: SetNeedSave(9, false) sets iWillSave and the filing to 9 and leaves the
        /// children alone, while SetNeedSave(9, true) marks every child 9 and flags the bill as
        /// changed.
        /// </summary>
        public void SetNeedSave(int value, bool IncChild)
        {
            // A value of 0 always cascades, so clearing the level also clears every child, and in
            // that case ParentFiling is not touched.
            if (value == 0)
            {
                IncChild = true;
            }
            this.iWillSave = value;
            // Any call moves OpenMode 4 to 3, whatever the value.
            if (this.OpenMode == 4)
            {
                this.OpenMode = 3;
            }
            if (IncChild)
            {
                if (this.UpBill != null)
                {
                    // UpBill.Changed is set only for levels above 6 and cleared only for 0; levels
                    // 1 to 6 leave it as it was.
                    if (value > 6)
                    {
                        this.UpBill.Changed = true;
                    }
                    else if (value == 0)
                    {
                        this.UpBill.Changed = false;
                    }
                }
                if (this.fDepts != null)
                {
                    foreach (cDept cDept in this.fDepts.Values)
                    {
                        cDept.WillSave = value;
                        if (value == 0)
                        {
                            cDept.DUSed = 0;
                        }
                        // FdChange is cleared for every department at any level.
                        cDept.FdChange = false;
                        // Above 6, HasSave records the level, and departments linked to a bill
                        // through UpBillId are flagged with BillChange.
                        if (value > 6)
                        {
                            cDept.HasSave = value;
                            if (!string.IsNullOrEmpty(cDept.UpBillId))
                            {
                                cDept.BillChange = true;
                            }
                        }
                        // Clearing to 0 also resets the bill flag and CopyState, and DUSed is
                        // reset just above.
                        if (value == 0)
                        {
                            cDept.BillChange = false;
                            cDept.CopyState = 0;
                        }
                    }
                }
                if (this.fTasks != null)
                {
                    foreach (cTask cTask in this.fTasks.Values)
                    {
                        cTask.FdChange = false;
                        cTask.WillSave = value;
                        // For tasks, a level above 6 sets FdWork and HasSave, and a level of 0
                        // clears FdWork and CopyState; levels in between only change WillSave and
                        // FdChange.
                        if (value > 6)
                        {
                            cTask.FdWork = true;
                            cTask.HasSave = value;
                        }
                        if (value == 0)
                        {
                            cTask.FdWork = false;
                            cTask.CopyState = 0;
                        }
                    }
                }
                if (this.fResources != null)
                {
                    foreach (cResource cResource in this.fResources.Values)
                    {
                        cResource.WillSave = value;
                    }
                }
            }
            else
            {
                if (this.ParentFiling != null)
                {
                    this.ParentFiling.SaveState = value;
                }
            }
        }

        /// <summary>
        /// Setting true puts the floor into new-document mode: OpenMode 1, ReadState 9 and all
        /// three pick-all flags on. Setting false only clears the flag and leaves those values as
        /// they were.
        /// </summary>
        public bool IsNew
        {
            get
            {
                return this.isnew;
            }
            set
            {
                this.isnew = value;
                if (this.isnew)
                {
                    this.OpenMode = 1;
                    // ReadState reads back as 0 until fDepts holds at least one department, even
                    // after this assignment.
                    this.ReadState = 9;
                    this.PickAllRes = true;
                    this.PickAllResults = true;
                    this.PickAllFormulas = true;
                }
            }
        }

        /// <summary>
        /// Caches the height. While the stored value is zero or below, each read looks up the
        /// project info value "t_ykgd" again, so a missing or non-positive value is retried on
        /// every read rather than cached.
        /// </summary>
        public double m_Height
        {
            get
            {
                if (this.m_height <= 0.0)
                {
                    string pjInfoValue = this.GetPjInfoValue("t_ykgd", false);
                    if (!string.IsNullOrEmpty(pjInfoValue))
                    {
                        this.m_height = CTools.GetDouble(pjInfoValue);
                    }
                }
                double result = this.m_height;
                return result;
            }
            set
            {
                this.m_height = value;
            }
        }

        /// <summary>
        /// Starts from the department for sWBSID, or from RootDept when none is found, and climbs
        /// the UpBudget chain. It returns the first ViewArea above zero among nodes with NodeType
        /// below 50, and nodes of type 50 or more are passed over. Example: a type 10 node with
        /// area 0, then a type 60 parent with 500, then a type 5 grandparent with 300, gives 300.
        /// If no node qualifies, the total area is returned.
        /// </summary>
        public double GetNodeArea(string sWBSID, bool NoParent)
        {
            cDept cDept = this.GetDept(sWBSID);
            if (cDept == null)
            {
                cDept = this.RootDept;
            }
            this.GetTotalArea();
            while (cDept != null)
            {
                if (cDept.NodeType < 50)
                {
                    if (cDept.ViewArea > 0.0)
                    {
                        return cDept.ViewArea;
                    }
                    cDept = cDept.UpBudget;
                }
                else
                {
                    cDept = cDept.UpBudget;
                }
            }
            double result = this.GetTotalArea();
            return result;
        }

        /// <summary>
        /// Returns the WillSave of the first department that passes BillPredicate, in dictionary
        /// enumeration order, or 0 when fDepts is null or nothing matches. Later matching
        /// departments are not examined, so the result reflects only that first match.
        /// </summary>
        public int GetBillChange(string vTerm)
        {
            int result;
            if (this.fDepts == null)
            {
                result = 0;
                return result;
            }
            using (var enumerator = this.fDepts.Values.Where(BillPredicate).GetEnumerator())
            {
                if (enumerator.MoveNext())
                {
                    var cDept = enumerator.Current;
                    result = cDept.WillSave;
                    return result;
                }
            }
            result = 0;
            return result;
        }

        /// <summary>
        /// Returns the highest WillSave among tasks that pass TaskPredicate, belong to vTerm
        /// through Mbody (or any task when vTerm is empty) and are not CopyChild. Returns 0 when
        /// fTasks is null.
        /// </summary>
        public int GetTaskChange(string vTerm)
        {
            int result;
            if (this.fTasks == null)
            {
                result = 0;
                return result;
            }
            int num = 0;
            foreach (cTask cTask in this.fTasks.Values.Where(TaskPredicate))
            {
                if (string.IsNullOrEmpty(vTerm) || cTask.Mbody == vTerm)
                {
                    if (!cTask.CopyChild)
                    {
                        // Reading has a side effect: each matching sub task is forced to WillSave
                        // 9, so one such task makes the result 9. Example: levels 0 and 7 plus one
                        // sub task give 9.
                        if (cTask.IsSub)
                        {
                            cTask.WillSave = 9;
                        }
                        if (num < cTask.WillSave)
                        {
                            num = cTask.WillSave;
                        }
                    }
                }
            }
            result = num;
            return result;
        }

        /// <summary>
        /// The setter accumulates instead of replacing: assigning 0 resets the counter, and any
        /// other value is added to it. Example: setting 2 and then 3 reads as 5, and setting -1
        /// then brings it to 4.
        /// </summary>
        public int NeedFormatter
        {
            get
            {
                int result = this.needformatter;
                return result;
            }
            set
            {
                if (value == 0)
                {
                    this.needformatter = 0;
                }
                this.needformatter += value;
            }
        }

        /// <summary>
        /// Reports 0 whenever fDepts is null or empty, whatever value was stored; the stored value
        /// shows only once departments exist.
        /// </summary>
        public int ReadState
        {
            get
            {
                int result;
                if (this.fDepts == null)
                {
                    result = 0;
                }
                else
                {
                    if (this.fDepts.Count == 0)
                    {
                        result = 0;
                    }
                    else
                    {
                        result = this.readstate;
                    }
                }
                return result;
            }
            set
            {
                this.readstate = value;
            }
        }

        /// <summary>
        /// Assigning a project also copies its g_WorkDataTable into g_DataPath; assigning null
        /// keeps the previous g_DataPath.
        /// </summary>
        public CostProject NowProject
        {
            get
            {
                CostProject result = this.costProject_0;
                return result;
            }
            set
            {
                this.costProject_0 = value;
                if (this.costProject_0 != null)
                {
                    this.g_DataPath = this.costProject_0.g_WorkDataTable;
                }
            }
        }

        public CostFiling ParentFiling
        {
            get
            {
                CostFiling result = this.costFiling_0;
                return result;
            }
            set
            {
                this.costFiling_0 = value;
            }
        }

        public bool SurplusChange
        {
            get
            {
                return this.surpluschange;
            }
            set
            {
                this.surpluschange = value;
            }
        }

        /// <summary>
        /// While no explicit type is set, this falls back to the base ConnType, so CheckRequirement
        /// compares against the connection type by default.
        /// </summary>
        public string wDataType
        {
            get
            {
                string result;
                if (string.IsNullOrEmpty(this.wdatatype))
                {
                    result = base.ConnType;
                }
                else
                {
                    result = this.wdatatype;
                }
                return result;
            }
            set
            {
                this.wdatatype = value;
            }
        }

        /// <summary>
        /// Takes the trailing number from sCode through GetLastNumber and raises m_ResultSeq when
        /// ObjID is 1, or m_FormulaSeq for any other ObjID. The sequences only ever rise: if the
        /// number is 12 and the sequence is 5, it becomes 12, and a later 3 leaves it at 12. Empty
        /// codes are ignored and exceptions are discarded.
        /// </summary>
        public void SetObjMaxID(string sCode, byte ObjID)
        {
            try
            {
                if (!string.IsNullOrEmpty(sCode))
                {
                    int num = 0;
                    CTools.GetLastNumber(ref sCode, ref num);
                    byte b = ObjID;
                    if (b != 1)
                    {
                        if (this.m_FormulaSeq < num)
                        {
                            this.m_FormulaSeq = num;
                        }
                    }
                    else
                    {
                        if (this.m_ResultSeq < num)
                        {
                            this.m_ResultSeq = num;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        public int GetVerNumber(string sVer)
        {
            int result;
            try
            {
                if (string.IsNullOrEmpty(sVer))
                {
                    result = 0;
                    return result;
                }
                string[] array = sVer.Split(new char[]
                {
                    '.'
                });
                if (array.Length == 1)
                {
                    result = CTools.GetFieldInt(sVer);
                    return result;
                }
                if (array.Length > 3)
                {
                    result = Convert.ToInt32(array[0]) * 100000 + Convert.ToInt32(array[1]) * 1000 + Convert.ToInt32(array[2]) * 100 + Convert.ToInt32(array[3]);
                    return result;
                }
                if (array.Length > 2)
                {
                    result = Convert.ToInt32(array[0]) * 100000 + Convert.ToInt32(array[1]) * 1000 + Convert.ToInt32(array[2]);
                    return result;
                }
                result = Convert.ToInt32(array[0]) * 100000 + Convert.ToInt32(array[1]) * 1000;
                return result;
            }
            catch
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Each test applies only when its input is present, and all that apply must pass: the
        /// connection type must match vDBConn ignoring case, a floor with a positive WebID must
        /// match both iWebID and iFielID, and a non-empty sName must equal a non-empty FilePath
        /// ignoring case. Example: empty vDBConn, WebID 0 and empty sName return true.
        /// </summary>
        public bool CheckRequirement(string vDBConn, string sName, int iWebID, int iFielID)
        {
            bool result;
            if (!string.IsNullOrEmpty(vDBConn))
            {
                if (string.Compare(this.wDataType, vDBConn, true) != 0)
                {
                    result = false;
                    return result;
                }
            }
            if (base.WebID > 0)
            {
                if (base.WebID != iWebID || this.FileID != iFielID)
                {
                    result = false;
                    return result;
                }
            }
            if (!string.IsNullOrEmpty(sName) && !string.IsNullOrEmpty(this.FilePath) && string.Compare(sName, this.FilePath, true) != 0)
            {
                result = false;
                return result;
            }
            result = true;
            return result;
        }

        /// <summary>
        /// Web connections pass regardless of path. Otherwise the floor fails when it has no path,
        /// when its extension is .csv, .xlsx, .xls or .xml, or when the extension matches any of
        /// the project setup's XML file types; every extension comparison ignores case.
        /// </summary>
        public bool CheckDataMDB()
        {
            bool result;
            if (string.Compare(base.ConnType, "web", true) == 0)
            {
                result = true;
                return result;
            }
            if (string.IsNullOrEmpty(this.FilePath))
            {
                result = false;
                return result;
            }
            string extension = Path.GetExtension(this.FilePath);
            string ext = extension.ToLower();
            if (ext == ".csv" || ext == ".xlsx" || ext == ".xls" || ext == ".xml")
            {
                result = false;
                return result;
            }
            if (this.NowProject != null && this.NowProject.mSetup != null)
            {
                List<cDataTable> xMLFiles = this.NowProject.mSetup.GetXMLFiles();
                if (xMLFiles != null)
                {
                    foreach (cDataTable cDataTable in xMLFiles)
                    {
                        if (extension.ToLower() == cDataTable.Ext.ToLower())
                        {
                            result = false;
                            return result;
                        }
                    }
                }
            }
            result = true;
            return result;
        }

        /// <summary>
        /// Creates a key only while ProjectKey is empty and both the project and its lock exist, so
        /// an existing key is never replaced. The time comes from g_Webs.GetSysData for web
        /// connections and from the local clock otherwise. The key is "U" when uLocal is 3 and "L"
        /// otherwise, then the lock ID, an underscore and the time formatted with the pattern
        /// shown.
        /// </summary>
        public void CreateProjectKey()
        {
            if (string.IsNullOrEmpty(this.ProjectKey) && this.NowProject != null && this.NowProject.NowLock != null)
            {
                DateTime dateTime = DateTime.Now;
                if (base.ConnType.ToLower() == "web")
                {
                    dateTime = this.NowProject.g_Webs.GetSysData();
                }
                if (this.NowProject.NowLock.uLocal == 3)
                {
                    this.ProjectKey = "U" + this.NowProject.NowLock.ID + "_" + dateTime.ToString("yyyyMMddHHssmm");
                    return;
                }
                this.ProjectKey = "L" + this.NowProject.NowLock.ID + "_" + dateTime.ToString("yyyyMMddHHssmm");
            }
        }
        /// <summary>
        /// Fields marked NonSerialized are left out when this Serializable class is
        /// binary-serialized and hold null after deserialization until they are assigned again;
        /// unmarked fields such as m_backbytes, the badge, the counters and the arrays are written
        /// with the object.
        /// </summary>
        [NonSerialized]
        public List<cResource> CopyRes;
        [NonSerialized]
        public List<cResource> ShowTRes;
        [NonSerialized]
        public List<cResource> EditRes;
        [NonSerialized]
        public List<cResource> WaitPHBs;
        [NonSerialized]
        public List<cReOrigin> gFareOrigins;
        [NonSerialized]
        public cDept FakeDept;
        /// <summary>
        /// This field is public and is also exposed through the gDaseDept property; both read and
        /// write the same storage.
        /// </summary>
        [NonSerialized]
        public cDept gdasedept;
        private byte[] m_backbytes;
        [NonSerialized]
        public mInfoPrice gInfoPrice;
        /// <summary>
        /// These three fields back WorkDept, WorkTask and WorkResu.
        /// </summary>
        [NonSerialized]
        private cDept cDept_0;
        [NonSerialized]
        private cTask cTask_0;
        [NonSerialized]
        private cResource cResource_0;
        /// <summary>
        /// These four calculators are created on demand by their g-prefixed properties, which also
        /// bind them to this floor.
        /// </summary>
        [NonSerialized]
        private CalculateDept calculateDept_0;
        [NonSerialized]
        private CalculateVariable calculateVariable_0;
        [NonSerialized]
        private CalculateFareTab calculateFareTab_0;
        [NonSerialized]
        private CalculateResource calculateResource_0;
        [NonSerialized]
        private Dictionary<string, cDept> dictionary_0;
        private string g_badgeid;
        private bool isnew;
        private double m_height;
        /// <summary>
        /// This holds the running total kept by the NeedFormatter setter.
        /// </summary>
        private int needformatter;
        /// <summary>
        /// This raw value is hidden by ReadState, which reports 0 while there are no departments.
        /// </summary>
        private int readstate;
        [NonSerialized]
        private CostProject costProject_0;
        [NonSerialized]
        private CostFiling costFiling_0;
        private bool surpluschange;
        /// <summary>
        /// An empty value here means wDataType falls back to the connection type.
        /// </summary>
        private string wdatatype;
        public bool m_CalculateState;
        private int g_adjust;
        [NonSerialized]
        private cDataPath cDataPath_0;
        [NonSerialized]
        private cDataTable cDataTable_0;
        [NonSerialized]
        private cDataTable cDataTable_1;
        [NonSerialized]
        private cDataTable cDataTable_2;
        public int TabID;
        public bool ReadExtra;
        public bool ReadSchedule;
        public bool ReadPlan;
        /// <summary>
        /// Nine slots, zero-filled by both constructors.
        /// </summary>
        private int[] changeform;
        /// <summary>
        /// Five slots, zero-filled by both constructors.
        /// </summary>
        public int[] PageSet;
        public int m_BackNumber;
        public int m_SeriNumber;
        public double m_BackFare;
        public double m_SeriFare;
        [NonSerialized]
        public Dictionary<string, cJkProces> g_procechild;
        private cJkProces openpay;
        private cJkProces openproces;
        private bool m_repeatbillcode;
        private cFDictionary m_FareDictionary;
        private Dictionary<string, cDept> m_BackBills;
    }
}
