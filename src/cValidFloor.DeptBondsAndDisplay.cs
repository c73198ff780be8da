/*
 * Turns task reference strings into display text, builds the code and name markers that show how a
 * task's resource rows differ from their base, attaches copied resource rows to tasks, and inserts
 * divisions into the fDepts tree with lock, level and numbering checks. ChangeDeptBond builds an
 * ID-keyed map from the filtered tasks and passes each task's two bond strings through
 * GetDisplayData with that map. GetReplaceValue reads a task's resource rows and writes the task's
 * sWbs and sMc through setters, then hands the adjustment text on. AddItemDept places the new
 * division under the parent found by sParentID, or adds it at the top level with the first free
 * three-digit Xuhao when no parent is found.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using cJkBasicObject;
using cJKBasicDB;
using cJKBasicPart;
using cJKTools;

namespace evroLio
{
    public partial class cValidFloor: cBasicFloor
    {
        /// <summary>
        /// Rebuilds the two reference strings on every task that passes the GetIhave() filter. Tasks
        /// excluded by that filter are neither looked up nor rewritten.
        /// </summary>
        public void ChangeDeptBond()
        {
            try
            {
                // With no task dictionary the method returns before any task is touched.
                if (this.fTasks == null) { return; }

                ICollection<cTask> qAll = this.fTasks.Values;
                // qFilter is lazy, so the Where clause runs again on each of the three loops
                // below. If GetIhave() changes between loops, the loops can see different sets of tasks.
                IEnumerable<cTask> qFilter = qAll.Where((cTask a) => !a.GetIhave());

                cTask wTask;
                // Maps GetID() to task so GetDisplayData can resolve the IDs found in bond
                // strings; it holds only tasks that pass the filter.
                Dictionary<string, cTask> nTasks = new Dictionary<string, cTask>();

                foreach (cTask fTask in qFilter)
                {
                    wTask = fTask;
                    // Only the first task seen for an ID is kept, so when two tasks share an ID,
                    // every reference to that ID resolves to the first one.
                    if (!nTasks.ContainsKey(wTask.GetID()))
                    {
                        nTasks.Add(wTask.GetID(), wTask);
                    }
                }
                // The map must be complete before any bond string is rewritten, so a reference to
                // a task that comes later in the enumeration still resolves.
                foreach (cTask fTask in qFilter)
                {
                    wTask = fTask;

                    // Both bond strings are rewritten from the same map, so a reference to a task
                    // excluded by the filter is dropped from the result.
                    wTask.ᜬ(GetDisplayData(wTask.GetBond(), nTasks));
                    wTask.ᜠ(GetDisplayData(wTask.GetBondParent(), nTasks));
                }
                // Runs only after every bond string has been rewritten, and clears dSerNumber on
                // each filtered task.
                foreach (cTask fTask in qFilter)
                {
                    wTask = fTask;
                    wTask.set_dSerNumber("");
                }
                return;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Rewrites a ';'-separated list of task references, replacing each ID with the text the
        /// matched task returns from GetPartID(). For "12*0.5;34", part "12*0.5" splits into ID "12" and
        /// suffix "*0.5" (the '*' is kept), so the output is that task's text followed by "*0.5".
        /// IDs with no match in nTasks are dropped without leaving an empty slot.
        /// </summary>
        private string GetDisplayData(string sValue, Dictionary<string, cTask> nTasks)
        {
            // A null or empty reference list yields an empty string without any lookup.
            if (string.IsNullOrEmpty(sValue)) { return ""; }

            string[] sParts = sValue.Split(';');

            int iDot;
            string sID = "", sRat = "";
            cTask wTask = null;
            StringBuilder nsb = new StringBuilder();

            for (int i = 0; i < sParts.Length; i++)
            {
                iDot = sParts[i].IndexOf('*');
                // The test is > 0, not >= 0, so a part that starts with '*', such as "*2", is used
                // whole as the ID "*2" with no suffix.
                if (iDot > 0)
                {
                    sID = sParts[i].Substring(0, iDot);
                    // Substring(iDot) keeps the '*' and everything after it, so "7*2*3" gives ID
                    // "7" and suffix "*2*3".
                    sRat = sParts[i].Substring(iDot);
                }
                else
                {
                    // An empty part, as from ";;" or a trailing ';', is looked up under the key
                    // "".
                    sID = sParts[i];
                    sRat = "";
                }
                if (nTasks.ContainsKey(sID))
                {
                    wTask = nTasks[sID];

                    // The separator is written only before a kept entry. For "12;99;34" with 99
                    // unmatched, the result is the text for 12, then ';', then the text for 34,
                    // with no doubled ';'.
                    if (nsb.Length > 0) { nsb.Append(";"); }

                    nsb.Append(wTask.GetPartID());
                    if (!string.IsNullOrEmpty(sRat)) { nsb.Append(sRat); }
                }
            }
            return nsb.ToString();
        }
        /// <summary>
        /// Recomputes eTask's code (sWbs) and name (sMc) from its resource rows. It appends markers
        /// for replaced rows, adjustment text, added or removed rows, or a modulus other than 1,
        /// then passes the adjustment text to __ndaa8f60f065c43639695d66b.
        /// </summary>
        public void GetReplaceValue(cTask eTask, string stext)
        {
            try
            {
                // A null task or a null row list returns with nothing changed and no final call.
                if (eTask == null) { return; }

                if (eTask.GetReTask() == null) { return; }

                StringBuilder sbAdd = new StringBuilder();
                StringBuilder sbDel = new StringBuilder();
                StringBuilder sbSB = new StringBuilder();
                cResource fRes;
                string sID = "";
                bool IsHas = false;

                string sString = "";
                // A non-empty stext takes precedence over the task's stored GetAdjustInfo().
                if (!string.IsNullOrEmpty(stext))
                {
                    sString = stext;
                }
                else
                {
                    sString = eTask.GetAdjustInfo();
                }

                string sAdd = "";
                IsHas = false;
                // This is the code that remains when no marker applies. Each marker below starts
                // again from GetNumber() instead of building on this value.
                eTask.set_sWbs(GetTaskRationCodify(eTask, false, ""));

                // The name becomes the text before the first '^', so "Wall^old" gives "Wall". When
                // '^' is absent or at index 0, sMc is left unchanged here.
                int iDiv = eTask.GetDescrip().IndexOf("^");
                if (iDiv > 0) { eTask.set_sMc(eTask.GetDescrip().Substring(0, iDiv)); }
                // When GetCount() is 0 or less, all marker logic is skipped, but the method still
                // reaches the final call with sString.
                if (eTask.GetCount() > 0)
                {
                    fRes = null;
                    // When GetNodeType() is above 200 and there is exactly one resource row, the task takes
                    // its code, name and digit count straight from that resource. None of the
                    // marker logic below is applied in this case.
                    if (eTask.GetNodeType() > 200 && eTask.GetReTask().Count == 1)
                    {
                        fRes = this.GetResouce(eTask.GetReTask()[0].GetReID());
                        // A missing resource returns at once, so the final call with sString is
                        // not made for this task.
                        if (fRes == null) { return; }
                        eTask.set_sWbs(fRes.GetID());
                        eTask.set_sMc(fRes.GetDescrip());
                        // The unit and digit count are taken from the resource only when its unit
                        // differs from the task's unit.
                        if (eTask.GetUnit() != fRes.GetUnit())
                        {
                            eTask.set_sMeoUnit(fRes.GetUnit());
                            eTask.ᜑ(NowProject.GetDigitalNumber(fRes.GetUnit()));
                        }
                    }
                    else
                    {
                        bool IsReplace = false;

                        foreach (cReTask rTask in eTask.GetReTask())
                        {
                            fRes = this.GetResouce(rTask.GetReID());
                            // Skips rows whose resource is missing, rows where ᜍ(false) is true,
                            // and rows whose GetResType() is 7.
                            if (fRes != null && !fRes.ᜍ(false) && rTask.GetResType() != 7)
                            {
                                sID = fRes.GetDescrip();
                                if (!string.IsNullOrEmpty(sID))
                                {
                                    IsReplace = false;
                                    // A row with an empty GetRNumber() is counted as added. A row with GetAttrib()
                                    // >= 5 is counted as removed. Otherwise the row is counted as
                                    // replaced when the resource's GetResBaseID() differs from GetRNumber(), compared
                                    // case-insensitively.
                                    if (string.IsNullOrEmpty(rTask.GetRNumber()))
                                    {
                                        if (sbAdd.Length > 0) { sbAdd.Append(";"); }
                                        sbAdd.Append(sID);
                                    }
                                    else if (rTask.GetAttrib() >= 5)
                                    {
                                        if (!string.IsNullOrEmpty(rTask.GetRNumber()))
                                        {
                                            if (sbDel.Length > 0) { sbDel.Append(";"); }
                                            sbDel.Append(sID);
                                        }
                                    }
                                    else
                                    {
                                        // Writes "" back onto the resource itself when its base ID
                                        // is null or empty, before the comparison.
                                        if (string.IsNullOrEmpty(fRes.GetResBaseID())) { fRes.SetResBaseID(""); }
                                        if (string.Compare(fRes.GetResBaseID(), rTask.GetRNumber(), true) != 0)
                                        {
                                            if (sbSB.Length > 0) { sbSB.Append(";"); }
                                            sbSB.Append(sID);
                                        }
                                    }
                                    // The row is left unflagged only when GetNum1() and GetDQuantity() are within
                                    // 0.0001 of each other, GetModulus() is 1, and the row is neither added
                                    // nor removed. Any flagged row puts the "edit" placeholder
                                    // into an empty sString.
                                    if (Math.Abs(rTask.GetNum1() - rTask.GetDQuantity()) <= 0.0001 && rTask.GetModulus() == 1)
                                    {
                                        if (rTask.GetAttrib() >= 5) { IsReplace = true; }
                                        if (string.IsNullOrEmpty(rTask.GetRNumber())) { IsReplace = true; }
                                    }
                                    else
                                    {
                                        IsReplace = true;
                                    }
                                    if (IsReplace && string.IsNullOrEmpty(sString)) { sString = "edit"; }
                                }
                            }
                        }
                        // A replaced row takes priority. sWbs becomes GetNumber() plus "换", and
                        // sAdd starts with " ^换:" followed by the names. For replaced names A and
                        // B, sAdd is " ^换:A;B".
                        if (sbSB.Length > 0)
                        {
                            eTask.set_sWbs(eTask.GetNumber() + "换");
                            sAdd = " ^换:" + sbSB;
                            IsHas = true;
                        }
                        if (!string.IsNullOrEmpty(sString))
                        {
                            // The placeholder "edit", from the loop or from the input in any
                            // letter case, is blanked here. It therefore adds no text to sAdd and
                            // reaches the final call as "".
                            if (string.Compare(sString, "edit", true) == 0) { sString = ""; }
                            if (!string.IsNullOrEmpty(sString))
                            {
                                // Real adjustment text sets the "调" suffix only when no replace
                                // marker was set. The text is joined to an existing sAdd with a
                                // full-width '；', or starts a new one with " ^".
                                if (!IsHas)
                                {
                                    eTask.set_sWbs(eTask.GetNumber() + "调");
                                    IsHas = true;
                                }

                                if (!string.IsNullOrEmpty(sAdd)) { sAdd += "；" + sString; }
                                else { sAdd = " ^" + sString; }
                            }
                        }
                        // Added and removed lists are shown only when neither the replace marker
                        // nor adjustment text applied, so sAdd is empty on entry here. With added
                        // A and removed B, sWbs gets only the "增" suffix and sAdd becomes " ^增:A；
                        // 删:B".
                        if (!IsHas)
                        {
                            if (sbAdd.Length > 0)
                            {
                                if (!string.IsNullOrEmpty(sAdd)) { sAdd += "；增:" + sbAdd; }
                                else
                                {
                                    eTask.set_sWbs(eTask.GetNumber() + "增");
                                    sAdd = " ^增:" + sbAdd;
                                }
                                IsHas = true;
                            }
                            if (sbDel.Length > 0)
                            {
                                if (!string.IsNullOrEmpty(sAdd)) { sAdd += "； 删:" + sbDel; }
                                else
                                {
                                    eTask.set_sWbs(eTask.GetNumber() + "删");
                                    sAdd = " ^删:" + sbDel;
                                }
                                IsHas = true;
                            }
                            if (!IsHas)
                            {
                                // When no other marker applies, any of GetRmodu(), GetCmodu() or GetJmodu() being other
                                // than 1 marks the code as adjusted.
                                if (eTask.GetRmodu() != 1 || eTask.GetCmodu() != 1 || eTask.GetJmodu() != 1)
                                {
                                    eTask.set_sWbs(eTask.GetNumber() + "调");
                                    IsHas = true;
                                }
                            }
                        }
                    }
                    // A modulus at least 0.001 away from 1 rebuilds sWbs from GetNumber() and
                    // overwrites any earlier marker, including the resource code set in the
                    // single-resource branch. For a modulus of 1.2, the code is the number
                    // followed by "×1.2".
                    if (Math.Abs(eTask.GetModulus() - 1) >= 0.001)
                    {
                        eTask.set_sWbs(eTask.GetNumber() + "×" + eTask.GetModulus().ToString());
                    }
                    // Replaces the pre-'^' name from above with the whole trimmed description, a
                    // space and sAdd. Because sAdd starts with a space, "Wall" and " ^换:A" give
                    // "Wall  ^换:A".
                    if (!string.IsNullOrEmpty(sAdd)) { eTask.set_sMc(eTask.GetDescrip().Trim() + " " + sAdd); }
                }
                // Receives stext or GetAdjustInfo(), blanked when it was the "edit" placeholder.
                eTask.__ndaa8f60f065c43639695d66b(sString);
                return;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Adds a copy of aRtsu made by ᜈ() to eTask, not aRtsu itself, and returns that copy. It
        /// returns null when eTask or aRtsu is null.
        /// </summary>
        public cReTask TaskAddRes(cTask eTask, cReTask aRtsu, cReTask pRtsu)
        {
            cReTask nRtsu;

            try
            {
                if (eTask == null) { return null; }
                if (aRtsu == null) { return null; }
                // A task with no row list gets an empty one before the row is added.
                if (eTask.GetReTask() == null) { eTask.SetReTask(new List<cReTask>()); }
                nRtsu = aRtsu.ᜈ();
                // The counter is raised before use, so with iResIndex at 4 the new row's ReID is
                // "5". Each added row therefore gets a fresh index.
                eTask.set_iResIndex(eTask.get_iResIndex() + 1);
                nRtsu.SetReID(eTask.get_iResIndex().ToString());
                // The source row's resource is registered with AddTolRes. Without a resource, the
                // copy's Ref_ID is cleared instead.
                if (aRtsu.GetResource() != null)
                {
                    this.AddTolRes(aRtsu.GetResource(), "");
                }
                else { nRtsu.SetRef_ID(""); }
                eTask.Add3QdResources(nRtsu, pRtsu, false);
                if (!eTask.GetHasRes()) { eTask.SetHasRes(true); }
                // WillSave is raised to 9 only when it is lower, so it is never lowered.
                if (eTask.GetWillSave() < 9) { eTask.__n7e6de8310002e8a3b1672ab1(9); }
                return nRtsu;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// AddItemDept reads this in its default case. When it is false, and PathBillDB is set, new
        /// items of type 50 or above get their code from GetRepeatHarm.
        /// </summary>
        public bool m_RepeatBillCode
        {
            get { return this.m_repeatbillcode; }
            set { this.m_repeatbillcode = value; }
        }

        /// <summary>
        /// Adds one root division only when fDepts is empty, and creates the dictionary when it is
        /// null. Repeated calls add at most one root.
        /// </summary>
        public void AutoAddRootNode(string sName, string sKey)
        {
            if (this.fDepts == null) { this.fDepts = new Dictionary<string, cDept>(); }

            if (this.fDepts.Count > 0) { return; }

            cDept aDept = new cDept();
            aDept.set_sWbs("a");
            // GetViewNamne can return null when no project, filing or subject name is found, so
            // the root name can be null.
            if (string.IsNullOrEmpty(sName)) { sName = GetViewNamne(); }
            aDept.set_sMc(sName);
            aDept.SetXuhao("001");
            // Without a key, a new part ID is requested from GetNewPartID. The division is stored
            // under whichever ID it ends up with.
            if (string.IsNullOrEmpty(sKey)) { aDept.SetPartID(GetNewPartID(true, "a")); }
            else { aDept.SetPartID(sKey); }
            this.fDepts.Add(aDept.GetPartID(), aDept);
        }

        /// <summary>
        /// Falls back from the project name, to the parent filing's PjName, to its parent subject's
        /// CommonName. It returns null when none of these is available.
        /// </summary>
        public string GetViewNamne()
        {
            string sName;

            if (!string.IsNullOrEmpty(this.GetProjectName())) { sName = this.GetProjectName(); }
            else if (this.ParentFiling != null)
            {
                if (!string.IsNullOrEmpty(this.ParentFiling.PjName)) { sName = this.ParentFiling.PjName; }
                else if (this.ParentFiling.ParentSubject != null) { sName = this.ParentFiling.ParentSubject.CommonName; }
                else { sName = null; }
            }
            else { sName = null; }

            return sName;
        }

        /// <summary>
        /// Counts the level-0 divisions in fDepts. The result is true only when exactly one exists
        /// and the given division, or GetWorkDept() when none is given, is itself at level 0.
        /// </summary>
        public bool IsOnlyRoot(cDept wDept)
        {
            int iCount = 0;

            if (wDept == null) { wDept = this.GetWorkDept(); }

            if (wDept == null) { return false; }
            if (wDept.GetNodeType() != 0) { return false; }
            ICollection<cDept> qAll = this.fDepts.Values;
            IEnumerable<cDept> qRoot = qAll.Where((cDept a) => a.GetNodeType() == 0).OrderBy((cDept a) => a.GetOrderNo());

            // Counts the level-0 divisions; any count other than one gives false.
            foreach (cDept fDept in qRoot)
            {
                iCount += 1;
            }
            return iCount == 1;
        }

        /// <summary>
        /// Maps floor setting 36 to a separator string: values 1 to 7 choose a symbol, 8 chooses an
        /// empty string, and any other value, including 0, gives ".".
        /// </summary>
        private string GetNumberSeparator()
        {
            int iChange = this.GetFloorSetting(36);
            string sString;
            switch (iChange)
            {
                case 1:
                    sString = "·";
                    break;
                case 2:
                    sString = "，";
                    break;
                case 3:
                    sString = "；";
                    break;
                case 4:
                    sString = "：";
                    break;
                case 5:
                    sString = "—";
                    break;
                case 6:
                    sString = ">";
                    break;
                case 7:
                    sString = "→";
                    break;
                case 8:
                    sString = "";
                    break;
                default:
                    sString = ".";
                    break;
            }
            return sString;
        }

        /// <summary>
        /// Returns nDept's fare as a percentage of a reference division's fare. A level-0 division
        /// is measured against itself, giving 100 unless its fare is 0. Otherwise IsRoot chooses
        /// between GetObjectDept(GetParentID()) and GetParentDept().
        /// </summary>
        public double GetPercent(cDept nDept, bool IsRoot)
        {
            try
            {
                cDept uDept = null;
                if (nDept.GetNodeType() == 0)
                {
                    uDept = nDept;
                }
                else if (IsRoot)
                {
                    uDept = this.GetObjectDept(nDept.GetParentID());
                }
                else { uDept = nDept.GetParentDept(); }
                if (uDept != null)
                {
                    double dZY = uDept.GetColligateFare();
                    if (dZY == 0) { return 0; }
                    // Divisions below type 50 use their total fare. Items use GetSbdj() times
                    // GetAmount(), rounded to 2 places away from zero: 12.345 × 2 gives 24.69,
                    // which against a parent fare of 100 yields 24.69.
                    double dFY = nDept.GetNodeType() < 50 ? nDept.GetColligateFare() : Math.Round((nDept.GetSbdj() * nDept.GetAmount()), 2, MidpointRounding.AwayFromZero);

                    return dFY / dZY * 100;
                }
                return 0;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the new division's part ID. It returns "LOCK" when the parent is
        /// write-protected, and "" when aDept is null or the level rules reject the placement.
        /// </summary>
        public string AddItemDept(cDept aDept, string sParentID, DataType cDataType, int iOrder)
        {
            try
            {
                if (aDept == null) { return ""; }
                cDept iDept;
                int iSameCount, iState, iLevel, iDigital;
                bool IsRepeat;
                string sName;
                double dValue;
                DataType cAddType;
                cDept oDept = null, zDept = null;
                oDept = this.GetObjectDept(sParentID);
                if (oDept != null)
                {
                    // When neither the parent nor the new division passes
                    // __ne22aa5195d3e052c35b9387e(false), the target moves up to the parent's own
                    // parent.
                    if (!oDept.__ne22aa5195d3e052c35b9387e(false) && !aDept.__ne22aa5195d3e052c35b9387e(false))
                    {
                        oDept = oDept.GetParentDept();
                    }
                    // The lock check is skipped for DataType.cʰd. A lock state of 2 or more shows
                    // a message and stops the insertion.
                    if (cDataType != DataType.cʰd)
                    {
                        if ((int)this.GetNodeLockState(oDept, true) >= 2)
                        {
                            MessageBox.Show("节点《" + oDept.GetDescrip() + "》已写保护,不能增加节点或清单！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return "LOCK";
                        }
                    }
                    // Skipped for cʰ2a. Otherwise an item (type 50 or above) is refused under a
                    // parent whose level is 1 to 49, and a non-item is refused under a parent at
                    // level 50 or above.
                    if (cDataType != DataType.cʰ2a)
                    {
                        iLevel = oDept.ᜋ(0, false);
                        if (aDept.GetNodeType() >= 50)
                        {
                            if (iLevel > 0 && iLevel < 50) { return ""; }
                        }
                        else if (iLevel >= 50)
                        {
                            return "";
                        }
                    }
                }
                cAddType = cDataType;
                // cʰ1 inserts aDept as it is. cʰ5 inserts it detached and with repeat coding on.
                // cʰ9, cʰb and cʰc insert a copy from ᜊ. Every other type is recorded as cʰ4, with
                // its part ID cleared and repeat coding following m_RepeatBillCode.
                switch (cDataType)
                {
                    case DataType.cʰ1:
                        iDept = aDept;
                        IsRepeat = false;
                        break;
                    case DataType.cʰ5:
                        iDept = aDept;
                        iDept.SetParentDept((cDept)null);
                        IsRepeat = true;
                        break;
                    case DataType.cʰ9:
                    case DataType.cʰb:
                    case DataType.cʰc:
                        iDept = aDept.ᜊ(false, true, false);
                        iDept.SetParentDept((cDept)null);
                        IsRepeat = false;
                        break;
                    default:
                        cAddType = DataType.cʰ4;
                        IsRepeat = !this.m_RepeatBillCode;
                        iDept = aDept;
                        iDept.SetPartID("");
                        iDept.SetParentDept((cDept)null);
                        break;
                }
                // Without a bill database path, repeat coding never applies.
                if (PathBillDB == null) { IsRepeat = false; }

                if (iDept == null) { return ""; }
                // Clears the apply quantity, price and fare and several text fields, so the
                // inserted division carries none of these from its source.
                iDept.SetApplyNum(0);
                iDept.SetApplyPrice(0);
                iDept.SetApplyFare(0);
                iDept.ᜩ("");
                iDept.ᜋ("delete");
                iDept.ᜟ("");
                iDept.ᜠ("");
                iDept.SetResultChanged(false);
                iDept.__ndd235c913ad50da834ff0bb6(this.GetCurrentPartID());
                if (oDept != null)
                {
                    // A child is added with order -1, while a top-level division uses the caller's
                    // iOrder.
                    this.AddDeptCollection(cDataType, iDept, oDept, -1);
                    if (cDataType != DataType.cʰ7)
                    {
                        iSameCount = 0;
                        // base.ᜀ is called only when the type is not cʰ7 and the parent has a ᜀ
                        // collection.
                        if (oDept.ᜀ != null)
                        {
                            foreach (cDept eDept in oDept.ᜀ)
                            {
                                if (eDept == null) { continue; }
                                if (eDept.GetIhave()) { continue; }
                                if (string.IsNullOrEmpty(eDept.GetXuhao())) { continue; }

                                iSameCount += 1;
                            }
                            base.ᜀ(iDept, oDept);
                        }
                    }
                    if (iDept.GetNodeType() >= 50)
                    {
                        //---- 定编号 ----
                        if (IsRepeat)
                        {
                            iDept.set_sWbs(this.GetRepeatHarm(iDept));
                        }
                        if (this.NowProject != null && iDept.GetFaraDigital() <= 0)
                        {
                            iDept.SetFaraDigital(NowProject.GetDigitalNumber(iDept.GetUnit()));
                        }

                        // A zero amount with no expression becomes work amount 1 and serial "1".
                        // With an expression and CalType 0, the serial becomes "0", because the
                        // amount is still 0.
                        if (iDept.GetAmount() == 0)
                        {
                            if (string.IsNullOrEmpty(iDept.GetExpressions()))
                            {
                                iDept.set_dWorkAmount(1);
                                iDept.set_dSerNumber("1");
                            }
                            else if (iDept.GetCalType() == 0)
                            {
                                iDept.set_dSerNumber(iDept.GetAmount().ToString());
                            }
                        }
                    }
                    else
                    {
                        // Non-items take their default code instead of a repeat code.
                        iDept.set_sWbs(iDept.GetDefaultCode());
                    }
                    iDept.SetResultChanged(true);
                    // Only cʰ1 insertions are left without the changed and fare-changed flags.
                    if (cDataType != DataType.cʰ1)
                    {
                        iDept.SetIsChanged(true);
                        iDept.SetFareSetChanged(true);

                        if (iDept.ᜌ((string)null, false) != null) { iDept.SetRowState(6); }
                    }

                    // An item with a non-zero GetSbdj() sets the parent's fare state to 6.
                    if (iDept.GetSbdj() != 0)
                    {
                        oDept.SetFareState(6);
                    }
                    if (iDept.GetWillSave() < 9)
                    {
                        // Compares the enum's underlying values. Types after cʰ2 raise WillSave to
                        // 8 and earlier types raise it to 7, but only when it is below 9.
                        iDept.__n7e6de8310002e8a3b1672ab1(cDataType > DataType.cʰ2 ? 8 : 7);
                    }
                }
                else
                {
                    // A top-level insertion refuses items, so only divisions can be added without
                    // a parent.
                    if (aDept.GetNodeType() >= 50) { return ""; }
                    iState = 0;
                    sName = "";
                    // Tries "001", "002" and so on until __n8e460346e8391531988bbcb9 returns null.
                    // If "001" and "002" are taken, the new division gets "003".
                    do
                    {
                        iState += 1;
                        sName = iState.ToString("000");
                        zDept = this.__n8e460346e8391531988bbcb9(sName);
                    } while (zDept != null);
                    this.AddDeptCollection(cAddType, iDept, oDept, iOrder);

                    // A top-level division is reset to level 0, is not a main measure, and has no
                    // parent.
                    iDept.SetSortLevel(0);
                    iDept.SetStype(0);
                    iDept.SetLevel(0);
                    iDept.SetIsMainMeasures(false);
                    iDept.__n353581f5e56762bc03effb33("");
                    iDept.SetParentDept((cDept)null);

                    iDept.SetXuhao(sName);
                }
                // Divisions call SetChangeForm(0, 9). Items call SetChangeForm(1, 6) and raise
                // FaraDigital to the digit count CTools.GetFactDigital reports for the amount, but
                // only when that count is larger, so FaraDigital is never lowered.
                if (iDept.GetNodeType() < 50) { SetChangeForm(0, 9, false); }
                else { SetChangeForm(1, 6, false); dValue = iDept.GetAmount(); iDigital = cJKTools.CTools.GetFactDigital(dValue.ToString()); if (iDigital > iDept.GetFaraDigital()) { iDept.SetFaraDigital(iDigital); } }
                return iDept.GetPartID();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
