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
        /// Rebuilds the two reference strings on every task that passes the ឞ() filter. Tasks
        /// excluded by that filter are neither looked up nor rewritten.
        /// </summary>
        public void ChangeDeptBond()
        {
            try
            {
                if (this.fTasks == null) { return; }

                ICollection<cTask> qAll = this.fTasks.Values;
                // qFilter is lazy, so the Where clause runs again on each of the three loops
                // below. If ឞ() changes between loops, the loops can see different sets of tasks.
                IEnumerable<cTask> qFilter = qAll.Where((cTask a) => !a.ឞ());

                cTask wTask;
                Dictionary<string, cTask> nTasks = new Dictionary<string, cTask>();

                // The lookup must be complete before any rewrite, because a reference may point to
                // a task that comes later in the collection. When keys are duplicated, the first
                // task seen wins.
                foreach (cTask fTask in qFilter)
                {
                    wTask = fTask;
                    if (!nTasks.ContainsKey(wTask.__nba79393106d677285481c08a()))
                    {
                        nTasks.Add(wTask.__nba79393106d677285481c08a(), wTask);
                    }
                }
                foreach (cTask fTask in qFilter)
                {
                    wTask = fTask;

                    wTask.ᜬ(GetDisplayData(wTask.__ne2b4ca2484e9486a5fed8934(), nTasks));
                    wTask.ᜠ(GetDisplayData(wTask.ថ(), nTasks));
                }
                // Runs only after every reference has been rewritten. Clearing this field earlier
                // would change what later tasks see.
                foreach (cTask fTask in qFilter)
                {
                    wTask = fTask;
                    wTask.__n7d47d6f177ecfcc035affa0d("");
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
        /// matched task returns from ផ(). For "12*0.5;34", part "12*0.5" splits into ID "12" and
        /// suffix "*0.5" (the '*' is kept), so the output is that task's text followed by "*0.5".
        /// IDs with no match in nTasks are dropped without leaving an empty slot.
        /// </summary>
        private string GetDisplayData(string sValue, Dictionary<string, cTask> nTasks)
        {
            if (string.IsNullOrEmpty(sValue)) { return ""; }

            string[] sParts = sValue.Split(';');

            int iDot;
            string sID = "", sRat = "";
            cTask wTask = null;
            StringBuilder nsb = new StringBuilder();

            for (int i = 0; i < sParts.Length; i++)
            {
                iDot = sParts[i].IndexOf('*');
                // Requires iDot > 0, so a part that starts with '*' is taken whole as the ID, with
                // no suffix.
                if (iDot > 0)
                {
                    sID = sParts[i].Substring(0, iDot);
                    sRat = sParts[i].Substring(iDot);
                }
                else
                {
                    sID = sParts[i];
                    sRat = "";
                }
                if (nTasks.ContainsKey(sID))
                {
                    wTask = nTasks[sID];

                    if (nsb.Length > 0) { nsb.Append(";"); }

                    nsb.Append(wTask.ផ());
                    if (!string.IsNullOrEmpty(sRat)) { nsb.Append(sRat); }
                }
            }
            return nsb.ToString();
        }
        /// <summary>
        /// Rebuilds the task's display code and display name from its resource rows. Markers are
        /// added to the code and a "^..." note is added to the name. A non-empty stext takes
        /// precedence over the task's stored text. Whatever sString ends up as is written back to
        /// the task at the end, even if the method returns early.
        /// </summary>
        public void GetReplaceValue(cTask eTask, string stext)
        {
            try
            {
                if (eTask == null) { return; }

                if (eTask.ᜦ() == null) { return; }

                StringBuilder sbAdd = new StringBuilder();
                StringBuilder sbDel = new StringBuilder();
                StringBuilder sbSB = new StringBuilder();
                cResource fRes;
                string sID = "";
                bool IsHas = false;

                string sString = "";
                if (!string.IsNullOrEmpty(stext))
                {
                    sString = stext;
                }
                else
                {
                    sString = eTask.__nf1d07b80994e46a0992108fb();
                }

                string sAdd = "";
                IsHas = false;
                eTask.ᝃ(GetTaskRationCodify(eTask, false, ""));

                // Cuts off any "^" note from an earlier run so the notes do not pile up. The check
                // is iDiv > 0, so a "^" at position 0 is left in place.
                int iDiv = eTask.ល().IndexOf("^");
                if (iDiv > 0) { eTask.ᝀ(eTask.ល().Substring(0, iDiv)); }
                if (eTask.ᜋ() > 0)
                {
                    fRes = null;
                    // When ឭ() is above 200 and there is exactly one resource row, the task takes
                    // its code, name and digit count straight from that resource. None of the
                    // marker logic below is applied in this case.
                    if (eTask.ឭ() > 200 && eTask.ᜦ().Count == 1)
                    {
                        fRes = this.ᜁ(eTask.ᜦ()[0].ᜂ());
                        if (fRes == null) { return; }
                        eTask.ᝃ(fRes.ឧ());
                        eTask.ᝀ(fRes.ល());
                        if (eTask.ប() != fRes.ប())
                        {
                            eTask.__n19d038114b8b41930381dd60(fRes.ប());
                            eTask.ᜑ(NowProject.GetDigitalNumber(fRes.ប()));
                        }
                    }
                    else
                    {
                        bool IsReplace = false;

                        foreach (cReTask rTask in eTask.ᜦ())
                        {
                            fRes = this.ᜁ(rTask.ᜂ());
                            // Skips rows whose resource is missing, rows where ᜍ(false) is true,
                            // and rows whose ᜅ() is 7.
                            if (fRes != null && !fRes.ᜍ(false) && rTask.ᜅ() != 7)
                            {
                                sID = fRes.ល();
                                if (!string.IsNullOrEmpty(sID))
                                {
                                    IsReplace = false;
                                    // A row with an empty ᜃ() is counted as added. A row with ᜌ()
                                    // >= 5 is counted as removed. Otherwise the row is counted as
                                    // replaced when the resource's ឡ() differs from ᜃ(), compared
                                    // case-insensitively.
                                    if (string.IsNullOrEmpty(rTask.ᜃ()))
                                    {
                                        if (sbAdd.Length > 0) { sbAdd.Append(";"); }
                                        sbAdd.Append(sID);
                                    }
                                    else if (rTask.ᜌ() >= 5)
                                    {
                                        if (!string.IsNullOrEmpty(rTask.ᜃ()))
                                        {
                                            if (sbDel.Length > 0) { sbDel.Append(";"); }
                                            sbDel.Append(sID);
                                        }
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(fRes.ឡ())) { fRes.__ne73de782351f36465f8d7c26(""); }
                                        if (string.Compare(fRes.ឡ(), rTask.ᜃ(), true) != 0)
                                        {
                                            if (sbSB.Length > 0) { sbSB.Append(";"); }
                                            sbSB.Append(sID);
                                        }
                                    }
                                    // The row is left unflagged only when ᜎ() and ᜀ() are within
                                    // 0.0001 of each other, ᜏ() is 1, and the row is neither added
                                    // nor removed. Any flagged row puts the "edit" placeholder
                                    // into an empty sString.
                                    if (Math.Abs(rTask.ᜎ() - rTask.ᜀ()) <= 0.0001 && rTask.ᜏ() == 1)
                                    {
                                        if (rTask.ᜌ() >= 5) { IsReplace = true; }
                                        if (string.IsNullOrEmpty(rTask.ᜃ())) { IsReplace = true; }
                                    }
                                    else
                                    {
                                        IsReplace = true;
                                    }
                                    if (IsReplace && string.IsNullOrEmpty(sString)) { sString = "edit"; }
                                }
                            }
                        }
                        if (sbSB.Length > 0)
                        {
                            eTask.ᝃ(eTask.ឧ() + "换");
                            sAdd = " ^换:" + sbSB;
                            IsHas = true;
                        }
                        // The "edit" placeholder only stops the added/removed branch from running.
                        // It is then cleared, so no literal "edit" ends up in the name or in the
                        // stored text.
                        if (!string.IsNullOrEmpty(sString))
                        {
                            if (string.Compare(sString, "edit", true) == 0) { sString = ""; }
                            if (!string.IsNullOrEmpty(sString))
                            {
                                if (!IsHas)
                                {
                                    eTask.ᝃ(eTask.ឧ() + "调");
                                    IsHas = true;
                                }

                                if (!string.IsNullOrEmpty(sAdd)) { sAdd += "；" + sString; }
                                else { sAdd = " ^" + sString; }
                            }
                        }
                        // The added and removed lists are shown only when nothing has been marked
                        // replaced or adjusted yet. Once one marker is set, the others are not
                        // appended to the code.
                        if (!IsHas)
                        {
                            if (sbAdd.Length > 0)
                            {
                                if (!string.IsNullOrEmpty(sAdd)) { sAdd += "；增:" + sbAdd; }
                                else
                                {
                                    eTask.ᝃ(eTask.ឧ() + "增");
                                    sAdd = " ^增:" + sbAdd;
                                }
                                IsHas = true;
                            }
                            if (sbDel.Length > 0)
                            {
                                if (!string.IsNullOrEmpty(sAdd)) { sAdd += "； 删:" + sbDel; }
                                else
                                {
                                    eTask.ᝃ(eTask.ឧ() + "删");
                                    sAdd = " ^删:" + sbDel;
                                }
                                IsHas = true;
                            }
                            if (!IsHas)
                            {
                                // When no other marker applies, any of ᜊ(), ᜢ() or ᜣ() being other
                                // than 1 marks the code as adjusted.
                                if (eTask.ᜊ() != 1 || eTask.ᜢ() != 1 || eTask.ᜣ() != 1)
                                {
                                    eTask.ᝃ(eTask.ឧ() + "调");
                                    IsHas = true;
                                }
                            }
                        }
                    }
                    // A multiplier is appended only when the value differs from 1 by 0.001 or
                    // more. For example, 1.5 adds "×1.5", while 1.0004 adds nothing.
                    if (Math.Abs(eTask.__n595c7b38217c1132528da2a7() - 1) >= 0.001)
                    {
                        eTask.ᝃ(eTask.ឧ() + "×" + eTask.__n595c7b38217c1132528da2a7().ToString());
                    }
                    if (!string.IsNullOrEmpty(sAdd)) { eTask.ᝀ(eTask.ល().Trim() + " " + sAdd); }
                }
                eTask.__ndaa8f60f065c43639695d66b(sString);
                return;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Appends a copy of aRtsu, numbered with the task's next counter value, which is
        /// incremented before use. The original aRtsu is never attached to the task. Returns null
        /// when eTask or aRtsu is null.
        /// </summary>
        public cReTask TaskAddRes(cTask eTask, cReTask aRtsu, cReTask pRtsu)
        {
            cReTask nRtsu;

            try
            {
                if (eTask == null) { return null; }
                if (aRtsu == null) { return null; }
                if (eTask.ᜦ() == null) { eTask.ᜊ(new List<cReTask>()); }
                nRtsu = aRtsu.ᜈ();
                eTask.ᜊ(eTask.ᜩ() + 1);
                nRtsu.ᜄ(eTask.ᜩ().ToString());
                if (aRtsu.ᜆ() != null)
                {
                    this.AddTolRes(aRtsu.ᜆ(), "");
                }
                else { nRtsu.ᜂ(""); }
                eTask.ᜊ(nRtsu, pRtsu, false);
                if (!eTask.ᝪ()) { eTask.ᜐ(true); }
                // Raises the state to 9 only when it is below 9. A higher state is never lowered.
                if (eTask.វ() < 9) { eTask.__n7e6de8310002e8a3b1672ab1(9); }
                return nRtsu;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public bool m_RepeatBillCode
        {
            get { return this.m_repeatbillcode; }
            set { this.m_repeatbillcode = value; }
        }

        /// <summary>
        /// Does nothing if any division already exists, so calling it repeatedly creates at most
        /// one root. The root takes a fresh ID when sKey is empty. Its name falls back to
        /// GetViewNamne(), which may return null.
        /// </summary>
        public void AutoAddRootNode(string sName, string sKey)
        {
            if (this.fDepts == null) { this.fDepts = new Dictionary<string, cDept>(); }

            if (this.fDepts.Count > 0) { return; }

            cDept aDept = new cDept();
            aDept.ᝃ("a");
            if (string.IsNullOrEmpty(sName)) { sName = GetViewNamne(); }
            aDept.ᝀ(sName);
            aDept.ᜤ("001");
            if (string.IsNullOrEmpty(sKey)) { aDept.__n69c78427b02d2df401a01d7b(GetNewPartID(true, "a")); }
            else { aDept.__n69c78427b02d2df401a01d7b(sKey); }
            this.fDepts.Add(aDept.ផ(), aDept);
        }

        public string GetViewNamne()
        {
            string sName;

            if (!string.IsNullOrEmpty(this.__ndaa8f60f065c43639695d66b())) { sName = this.__ndaa8f60f065c43639695d66b(); }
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
        /// and the given division, or ᜟ() when none is given, is itself at level 0.
        /// </summary>
        public bool IsOnlyRoot(cDept wDept)
        {
            int iCount = 0;

            if (wDept == null) { wDept = this.ᜟ(); }

            if (wDept == null) { return false; }
            if (wDept.ឭ() != 0) { return false; }
            ICollection<cDept> qAll = this.fDepts.Values;
            IEnumerable<cDept> qRoot = qAll.Where((cDept a) => a.ឭ() == 0).OrderBy((cDept a) => a.ا());

            foreach (cDept fDept in qRoot)
            {
                iCount += 1;
            }
            return iCount == 1;
        }

        /// <summary>
        /// Maps option 36 to the separator placed between number parts. Values 1–8 select the
        /// listed characters; 8 selects no separator at all. Any other value falls back to ".".
        /// </summary>
        private string GetNumberSeparator()
        {
            int iChange = this.__n01485efd6a05ab365aec7ee8(36);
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
        /// Returns the division's share of its reference total as a percentage. With 250 against a
        /// total of 1000, the result is 25. A total of 0 returns 0 rather than dividing by zero,
        /// and any exception also returns 0.
        /// </summary>
        public double GetPercent(cDept nDept, bool IsRoot)
        {
            try
            {
                cDept uDept = null;
                if (nDept.ឭ() == 0)
                {
                    uDept = nDept;
                }
                else if (IsRoot)
                {
                    uDept = this.ᜃ(nDept.ឬ());
                }
                else { uDept = nDept.__n19d038114b8b41930381dd60(); }
                if (uDept != null)
                {
                    double dZY = uDept.__n65fca5c24c56332dea9bb77d();
                    if (dZY == 0) { return 0; }
                    // At level 50 and above, the amount is the product of the two values, rounded
                    // half away from zero to 2 places. For example, 3 × 1.235 = 3.705 rounds to
                    // 3.71.
                    double dFY = nDept.ឭ() < 50 ? nDept.__n65fca5c24c56332dea9bb77d() : Math.Round((nDept.__ned1d03ea4ab6bd859f3eb143() * nDept.ᝦ()), 2, MidpointRounding.AwayFromZero);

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
        /// Returns the new division's ID. Returns "LOCK" when the parent is write-protected.
        /// Returns "" when the input is null or the level rules reject it.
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
                oDept = this.ᜀ(sParentID);
                if (oDept != null)
                {
                    // When neither the parent nor the new item passes the check, the item is
                    // attached one level up instead.
                    if (!oDept.__ne22aa5195d3e052c35b9387e(false) && !aDept.__ne22aa5195d3e052c35b9387e(false))
                    {
                        oDept = oDept.__n19d038114b8b41930381dd60();
                    }
                    if (cDataType != DataType.cʰd)
                    {
                        if ((int)this.GetNodeLockState(oDept, true) >= 2)
                        {
                            MessageBox.Show("节点《" + oDept.ល() + "》已写保护,不能增加节点或清单！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return "LOCK";
                        }
                    }
                    if (cDataType != DataType.cʰ2a)
                    {
                        iLevel = oDept.ᜋ(0, false);
                        // Items at level 50 or above may not go under a parent whose level is
                        // between 1 and 49. Items below level 50 may not go under a parent at
                        // level 50 or above.
                        if (aDept.ឭ() >= 50)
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
                switch (cDataType)
                {
                    case DataType.cʰ1:
                        iDept = aDept;
                        IsRepeat = false;
                        break;
                    case DataType.cʰ5:
                        iDept = aDept;
                        iDept.ᜊ((cDept)null);
                        IsRepeat = true;
                        break;
                    case DataType.cʰ9:
                    case DataType.cʰb:
                    case DataType.cʰc:
                        // These types attach a copy, so aDept itself is not changed. The other
                        // types reuse and modify aDept directly.
                        iDept = aDept.ᜊ(false, true, false);
                        iDept.ᜊ((cDept)null);
                        IsRepeat = false;
                        break;
                    default:
                        cAddType = DataType.cʰ4;
                        // Default adds clear the key and are handled as type cʰ4. Their code is
                        // renumbered unless repeated codes are allowed.
                        IsRepeat = !this.m_RepeatBillCode;
                        iDept = aDept;
                        iDept.__n69c78427b02d2df401a01d7b("");
                        iDept.ᜊ((cDept)null);
                        break;
                }
                // Renumbering needs the bill database, so it is turned off when that database is
                // missing.
                if (PathBillDB == null) { IsRepeat = false; }

                if (iDept == null) { return ""; }
                iDept.ᜩ(0);
                iDept.__n8b3ded6986c981496ff2e029(0);
                iDept.ᜬ(0);
                iDept.ᜩ("");
                iDept.ᜋ("delete");
                iDept.ᜟ("");
                iDept.ᜠ("");
                iDept.__n956e6de7a9f35b6174829277(false);
                iDept.__ndd235c913ad50da834ff0bb6(this.ᜬ());
                if (oDept != null)
                {
                    this.AddDeptCollection(cDataType, iDept, oDept, -1);
                    if (cDataType != DataType.cʰ7)
                    {
                        iSameCount = 0;
                        if (oDept.ᜀ != null)
                        {
                            foreach (cDept eDept in oDept.ᜀ)
                            {
                                if (eDept == null) { continue; }
                                if (eDept.ឞ()) { continue; }
                                if (string.IsNullOrEmpty(eDept.ក())) { continue; }

                                iSameCount += 1;
                            }
                            base.ᜀ(iDept, oDept);
                        }
                    }
                    if (iDept.ឭ() >= 50)
                    {
                        //---- 定编号 ----
                        if (IsRepeat)
                        {
                            iDept.ᝃ(this.GetRepeatHarm(iDept));
                        }
                        if (this.NowProject != null && iDept.__nd1d331877692f8f41256dc49() <= 0)
                        {
                            iDept.ᜑ(NowProject.GetDigitalNumber(iDept.ប()));
                        }

                        // A zero quantity with empty quantity text is set to 1 and "1", so the new
                        // item never starts with a blank quantity.
                        if (iDept.ᝦ() == 0)
                        {
                            if (string.IsNullOrEmpty(iDept.__n7d47d6f177ecfcc035affa0d()))
                            {
                                iDept.__n7d47d6f177ecfcc035affa0d(1);
                                iDept.__n31947bfb9e0da96472aaac41("1");
                            }
                            else if (iDept.__n823a0ecbb35443c3338bbfbd() == 0)
                            {
                                iDept.__n31947bfb9e0da96472aaac41(iDept.ᝦ().ToString());
                            }
                        }
                    }
                    else
                    {
                        iDept.ᝃ(iDept.__nbc3f30c93993fced8834cbf4());
                    }
                    iDept.ᜡ(true);
                    if (cDataType != DataType.cʰ1)
                    {
                        iDept.ᜐ(true);
                        iDept.__n01485efd6a05ab365aec7ee8(true);

                        if (iDept.ᜌ((string)null, false) != null) { iDept.ᜍ(6); }
                    }

                    if (iDept.__ned1d03ea4ab6bd859f3eb143() != 0)
                    {
                        oDept.__n8e460346e8391531988bbcb9(6);
                    }
                    if (iDept.វ() < 9)
                    {
                        // Raises the state only when it is below 9. Types after cʰ2 get 8, and the
                        // others get 7.
                        iDept.__n7e6de8310002e8a3b1672ab1(cDataType > DataType.cʰ2 ? 8 : 7);
                    }
                }
                else
                {
                    // Without a parent, only items below level 50 can be added, and they become
                    // new roots.
                    if (aDept.ឭ() >= 50) { return ""; }
                    iState = 0;
                    sName = "";
                    // Picks the first unused three-digit code ("001", "002", ...). This step
                    // assumes fewer than 1000 codes are in use.
                    do
                    {
                        iState += 1;
                        sName = iState.ToString("000");
                        zDept = this.__n8e460346e8391531988bbcb9(sName);
                    } while (zDept != null);
                    this.AddDeptCollection(cAddType, iDept, oDept, iOrder);

                    iDept.__n72e339a6c48df2d7f70e5ceb(0);
                    iDept.ᜤ(0);
                    iDept.__n844e20388dd97f9e974f1348(0);
                    iDept.ᜋ(false);
                    iDept.__n353581f5e56762bc03effb33("");
                    iDept.ᜊ((cDept)null);

                    iDept.ᜤ(sName);
                }
                if (iDept.ឭ() < 50) { SetChangeForm(0, 9, false); }
                else { SetChangeForm(1, 6, false); dValue = iDept.ᝦ(); iDigital = cJKTools.CTools.GetFactDigital(dValue.ToString()); if (iDigital > iDept.__nd1d331877692f8f41256dc49()) { iDept.ᜑ(iDigital); } }
                return iDept.ផ();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
