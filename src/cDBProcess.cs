/*
 * Reads and writes the client's organisation data: per-project user grants, dictionary entries,
 * companies, positions, roles, departments and branch catalogs, plus user lookups and edits that
 * go through the web-service proxy mWebs. Read methods turn DataSet rows into entity objects and
 * often link them into parent/child trees in memory. Most save methods load an editable DataSet,
 * key it on ID, match each changed object to its row, add rows for new objects with IDs counted up
 * from the table's current maximum, delete rows for removed objects, and then pass the set to
 * UpdateDataSetChange. The grant methods share NowProject.g_ChildEUsers as a cache:
 * GetProjectUsers fills it, GetRoleUser and both GetEmpowerUsers overloads query it, and
 * SaveProjectUsers writes it back. ReadUserInfo calls CheckLoginActivity to decide whether another
 * machine's session blocks a login.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Windows.Forms;
using Newtonsoft.Json;
using cJKTools;
using cJKBasicPart;
using System.Linq;
namespace evroLio
{
    /// <summary>
    /// Every database and web helper called here without a qualifier (GetSQLDataSet,
    /// GetWriteDataSet, GetExecuteObj, UpdateDataSetChange, DoCloseDbConnection, mWebs, NowProject)
    /// is a member this class does not declare, so it comes from cEngineDB.
    /// </summary>
    public class cDBProcess:cEngineDB
    {
        #region 用户和授权管理

        /// <summary>
        /// Merges one CommonID's grant rows into the shared user cache. Each T_Proc_Empower row is
        /// left-joined to T_SYS_USER, the matching cErpUser is found or created, and the row is
        /// turned into a cErpDictionary that is handed to that user's EditErpDictionary. The field
        /// mapping chosen here (grant ID to mKeyCode, ProjID to LeadID, RoleCode to PactQuarter) is
        /// the same one SaveProjectUsers reads back, so the two must change together.
        /// </summary>
        public void GetProjectUsers(int iCommon, int pUserID)
        {
            int tFlag = 9;
            try
            {
                // The cache is created before the CommonID check, so callers can enumerate
                // g_ChildEUsers even when this method returns early.
                if (NowProject.g_ChildEUsers == null)
                    NowProject.g_ChildEUsers = new Dictionary<int, cErpUser>();
                // A CommonID of zero or below loads nothing and leaves the cache as it was.
                if (iCommon <= 0)
                    return;
                int iUserID = 0;
                cErpUser cUser = null;
                cErpDictionary eType = null;
                int ikey = 0;
                List<cErpUser> mUserss = new List<cErpUser>();
                StringBuilder sBuilder = new StringBuilder(" select T_Proc_Empower.ID,T_Proc_Empower.ProjID,T_Proc_Empower.RoleCode," +
                    " T_SYS_USER.id as UserID,  T_SYS_USER.USERNAME   from T_Proc_Empower  " +
                    "left Join dbo.T_SYS_USER ON T_SYS_USER.id = T_Proc_Empower.UserID   where T_Proc_Empower.CommonID = " + iCommon);
                // With pUserID above zero only that user's grants are loaded; zero loads the
                // grants of every user for this CommonID.
                if (pUserID > 0)
                    sBuilder.Append(" and T_SYS_USER.id =" + pUserID);
                DataSet dSet = GetSQLDataSet(sBuilder.ToString(), false, true);
                // A null DataSet ends the method quietly, with no exception and no change to the
                // cache.
                if (dSet == null)
                    return;
                foreach (DataRow dRow in dSet.Tables[0].Rows)
                {
                    iUserID = CTools.GetFieldInt(dRow["UserID"]);
                    // Grant rows whose user ID does not read as a positive number are skipped, so
                    // no user object with ID zero or below is created from this query.
                    if (iUserID <= 0)
                        continue;
                    cUser = NowProject.GetAppUser(iUserID, true);
                    if (cUser == null)
                    {
                        // A user that GetAppUser does not return is built from the joined row and
                        // registered under its ID; Dictionary.Add throws if that ID is already a
                        // key.
                        cUser = new cErpUser();
                        cUser.ID = iUserID;
                        cUser.uName = CTools.GetFieldString(dRow["USERNAME"]);
                        NowProject.g_ChildEUsers.Add(cUser.ID, cUser);
                    }
                    // A new grant object is built for every row, carrying this call's iCommon as
                    // its CommonID, so SaveProjectUsers can later filter grants by that value.
                    eType = new cErpDictionary();
                    eType.mKeyCode = CTools.GetFieldString(dRow["ID"]);
                    eType.LeadID = CTools.GetFieldInt(dRow["ProjID"]);
                    eType.CommonID = iCommon;
                    eType.PactQuarter = CTools.GetFieldString(dRow["RoleCode"]);
                    // ikey is never changed, so every grant is passed to EditErpDictionary with a
                    // key of 0.
                    cUser.EditErpDictionary(eType, iCommon, ikey, false);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Returns the cached users whose grants satisfy GetEmpower for the given CommonID, filing
        /// value and role. The result is null, not an empty list, when no user matches, when there
        /// is no current project, or when any exception occurs, so callers must null-check it.
        /// </summary>
        public List<cErpUser> GetRoleUser(int iCommon, int iFiling, int iProcess,string sRole)
        {
            try
            {
                if (NowProject == null)
                    return null;
                if (NowProject.g_ChildEUsers == null)
                    NowProject.g_ChildEUsers = new Dictionary<int, cErpUser>();
                // The database is read only when no cached user yet holds a grant for this
                // CommonID; once any cached user has one, grants added in the database are not
                // reloaded by this method.
                List<cErpUser> users = GetEmpowerUsers(iCommon);
                // Passing 0 as the user ID loads the grants of all users for this CommonID into
                // the cache before the filter below runs.
                if (users == null)
                    GetProjectUsers(iCommon, 0);
                List<cErpUser> selecUser = null;
                // The filter runs over the whole cache, including users put there by other calls,
                // not only the users just loaded.
                foreach (cErpUser cu in NowProject.g_ChildEUsers.Values)
                {
                    if (cu == null)
                        continue;
                    if (cu.GetEmpower(iCommon, iFiling, sRole))
                    {
                        if (selecUser == null)
                            selecUser = new List<cErpUser>();
                        selecUser.Add(cu);
                    }
                }
                return selecUser;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 查询授权用户
        /// </summary>
        /// <param name="CommonID"></param>
        private List<cErpUser> GetEmpowerUsers(int CommonID)
        {
            if (NowProject == null)
                return null;
            if (NowProject.g_ChildEUsers == null)
                return null;
            List<cErpUser> users = null;
            foreach (cErpUser cu in NowProject.g_ChildEUsers.Values)
            {
                if (cu == null)
                    continue;
                if (cu.ID == 0)
                    continue;
                if (cu.mProcEmpowers == null)
                    continue;
                if (cu.GetEmpower(CommonID, 0, ""))
                {
                    if (users == null)
                        users = new List<cErpUser>();
                    users.Add(cu);
                }
            }
            return users;
        }
        /// <summary>
        /// 查询授权人员数量
        /// </summary>
       public int GetEmpowerUsers(int CommonID, int iFiling, string sQuarter)
        {
            if (NowProject == null)
                return 0;
            if (NowProject.g_ChildEUsers == null)
                return 0;
          int ecount = 0;
            foreach (cErpUser cu in NowProject.g_ChildEUsers.Values)
            {
                if (cu == null)
                    continue;
                if (cu.ID == 0)
                    continue;
                if (cu.mProcEmpowers == null)
                    continue;
                if (cu.GetEmpower(CommonID,iFiling,sQuarter))
                   ecount++;   
            }
            return ecount;
        }

        /// <summary>
        /// 保存用户授权信息
        /// </summary>
        /// <param name="iProjID"></param>
        /// <param name="CommonID"></param>
        public bool SaveProjectUsers(int iProjID, int CommonID)
        {
            int tFlag = 18;
            try
            {
                // Returns false without touching the database when there is no project or user
                // cache.
                if (NowProject == null)
                    return false;
                if (NowProject.g_ChildEUsers == null)
                    return false;

                StringBuilder SbSql = new StringBuilder("select ID,ProjID,UserID,CommonID,RoleCode,PactList,bDel " +
                    " from T_Proc_Empower");
                // An iProjID of 0 loads the grant rows of every project for this CommonID;
                // otherwise only that project's rows are loaded and can be flagged for removal.
                if (iProjID == 0)
                    SbSql.Append(" where   CommonID = "+CommonID);
                else
                    SbSql.Append(" where ProjID = " + iProjID + " and CommonID = " + CommonID);
                DataSet RRows = GetWriteDataSet(SbSql.ToString(), false);
                if (RRows == null)
                    return false;
                // Rows already in the Deleted state are left out because reading or writing their
                // fields throws DeletedRowInaccessibleException.
                EnumerableRowCollection<DataRow> query = from order in ((System.Data.DataTable)RRows.Tables[0]).AsEnumerable()
                                                         where order.RowState != DataRowState.Deleted
                                                         select order;

                // Flagging every loaded row first means that any row without a matching grant in
                // the cache is removed when the changes are saved.
                foreach (DataRow drow in query)
                {
                    drow["bDel"] = true;
                }
                DataRow EditRow = null;
                // Rows.Find below needs a primary key on the table, otherwise it throws
                // MissingPrimaryKeyException.
                DataColumn[] columns = new DataColumn[1] { RRows.Tables[0].Columns["ID"] };
                RRows.Tables[0].PrimaryKey = columns;
                foreach (cErpUser ceu in NowProject.g_ChildEUsers.Values)
                {
                    if (ceu == null)
                        continue;
                    if (ceu.ID == 0)
                        continue;
                    if (ceu.mProcEmpowers == null)
                        continue;
                    // A grant is written only when it is not deleted, has LeadID zero or above,
                    // belongs to this CommonID, and has both a role code and a key code; any other
                    // grant is ignored, and a row it matched stays flagged and is deleted.
                    foreach (cErpDictionary eType in ceu.mProcEmpowers.Values)
                    {
                        if (eType == null)
                            continue;
                        if (eType.IsDelete)
                            continue;
                        if (eType.LeadID < 0)
                            continue;
                        if (eType.CommonID != CommonID)
                            continue;
                        if (string.IsNullOrEmpty(eType.PactQuarter))
                            continue;
                        if (string.IsNullOrEmpty(eType.mKeyCode))
                            continue;
                        EditRow = RRows.Tables[0].Rows.Find(eType.mKeyCode);
                        if (EditRow == null)
                        {
                            EditRow = RRows.Tables[0].NewRow();
                            // A new row takes the grant's own key code as its ID, so the key code
                            // given to a grant in memory must be unique in the table.
                            EditRow["ID"] = eType.mKeyCode;
                            RRows.Tables[0].Rows.Add(EditRow);
                        }
                        EditRow["UserID"] = ceu.ID;
                        EditRow["CommonID"] = CommonID;
                        EditRow["ProjID"] = eType.LeadID;
                        EditRow["RoleCode"] = eType.PactQuarter;
                        // Clearing the flag is what keeps a matched or newly added row from being
                        // removed by ExecRowRemove.
                        EditRow["bDel"] = false;
                    }
                }
                // The flagged rows must be deleted before UpdateDataSetChange so that their
                // deletions are part of the change set it saves.
                ExecRowRemove(RRows.Tables[0]);
                // The same select text used to load the set is passed to UpdateDataSetChange
                // together with the edited set.
                bool bh = UpdateDataSetChange(RRows, SbSql.ToString(), false);
                RRows.Clear();
                RRows.Dispose();
                return bh;
            }
            catch (Exception ex)
            {
                // Errors are shown to the user in a message box and reported as false, not
                // rethrown.
                MessageBox.Show("保存用户授权信息出现错误！\n" + ex.Message, "提示",
       MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// 执行删除
        /// </summary>
        /// <param name="eTable"></param>
        private void ExecRowRemove(DataTable eTable)
        {
            int tFlag = 10;
            try
            {
                if (eTable == null)
                    return;
                foreach (DataRow dRow in eTable.Rows)
                {
                    if (dRow.RowState == DataRowState.Deleted)
                        continue;
                    if (dRow["bDel"] == null)
                        continue;
                    if (dRow["bDel"] == DBNull.Value)
                        continue;
                    if (!Convert.ToBoolean(dRow["bDel"]))
                        continue;
                    dRow.Delete();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region 字典管理
        /// <summary>
        /// 获得字典数据 
        /// </summary>
        /// <param name="DicID"></param>
        public List<cErpDictionary> ReadDictionarys(int DicID,bool ByType)
        {
            int tFlag = 9;
            try
            {
                List<cErpDictionary> v_Dictemp = new List<cErpDictionary>();
                StringBuilder sBuilder = new StringBuilder();
                sBuilder.Append("select t_Sys_Dictionary.ID,t_Sys_Dictionary.Parent,t_Sys_Dictionary.pName,"
                + "t_Sys_Dictionary.pCode,t_Sys_Dictionary.fullCode,t_Sys_Dictionary.vlevel,t_Sys_Dictionary.vOrder" +
                    " from t_Sys_Dictionary INNER JOIN t_Proc_OAMenu ON t_Proc_OAMenu.ID = t_Sys_Dictionary.DicType ");
                // The same DicID value is compared with MenuType or with the menu ID depending on
                // ByType; both queries sort by vOrder ascending, which the tree linking below
                // depends on.
                if (ByType)
                    sBuilder.Append(" where t_Proc_OAMenu.MenuType = " + DicID+" order by t_Sys_Dictionary.vOrder ASC");
                else
                    sBuilder.Append(" where t_Proc_OAMenu.ID = " + DicID + " order by t_Sys_Dictionary.vOrder ASC");
                DataSet auditDate = GetSQLDataSet(sBuilder.ToString(), false, false);
                if (auditDate == null)
                    return null;
                cErpDictionary cdict = new cErpDictionary();
                cErpDictionary itme = new cErpDictionary();
                int Orders = 0;
                string PerId = "";
                foreach (DataRow v_DtRow in auditDate.Tables[0].Rows)
                {
                    cdict = new cErpDictionary();
                    cdict.ID = CTools.GetFieldInt(v_DtRow["ID"]);
                    cdict.Parent = CTools.GetFieldInt(v_DtRow["Parent"]);
                    cdict.uName = CTools.GetFieldString(v_DtRow["pName"]);
                    cdict.OrderCode = CTools.GetFieldString(v_DtRow["vOrder"]);
                    cdict.ShortCode = CTools.GetFieldString(v_DtRow["pCode"]);
                    cdict.FullCode = CTools.GetFieldString(v_DtRow["fullCode"]);
                    // Order is the 1-based position in the query result (first row 1, second row
                    // 2), regardless of the vOrder text.
                    Orders += 1;
                    cdict.Order = Orders;
                    v_Dictemp.Add(cdict);
                    itme = null;
                    // The parent code is everything before the last dot; for "01.02.03" it is
                    // "01.02". A code with no dot, or whose only dot is its first character, gets
                    // no parent lookup.
                    int   idx = cdict.OrderCode.LastIndexOf(".");
                    if (idx > 0)
                    {
                        PerId = cdict.OrderCode.Substring(0, idx);
                        // Only entries already added are searched, so a parent is found only if it
                        // sorted before its child; ascending vOrder puts "01.02" before "01.02.03"
                        // because a prefix sorts first.
                        itme = v_Dictemp.Find(u => u.OrderCode == PerId);
                    }
                    if (itme != null)
                    {
                        if (itme.ChildItem == null)
                            itme.ChildItem = new List<cErpDictionary>();
                        // A matched parent sets the child's level to the parent's level plus one
                        // and replaces the Parent value read from the table with the parent's ID.
                        // Entries without a matched parent keep the Parent column value and their
                        // default level.
                        cdict.vLevel = itme.vLevel + 1;
                        cdict.Parent = itme.ID;
                        itme.ChildItem.Add(cdict);
                    }
                    // Loaded entries are marked unchanged so SaveDictionary skips them until they
                    // are edited.
                    cdict.ChangeType = 0;
                }
                auditDate.Clear();
                auditDate.Dispose();
                return v_Dictemp;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
            }
        }

        /// <summary>
        /// 保存字典数据 
        /// </summary>
        /// <param name="mDictItems"></param>
        /// <param name="iDicType"></param>
        public bool SaveDictionary(List<cErpDictionary> mDictItems,int iDicType)
        {
            int tFlag = 2;
            try
            {
                if (mDictItems == null)
                    return false;
                List<cErpDictionary> mChangeItems = new List<cErpDictionary>();
                StringBuilder sBuilder = new StringBuilder();
                int endi = 0;
                foreach (cErpDictionary item in mDictItems)
                {
                    // A deleted entry is given ChangeType 4 so the test below always includes it,
                    // even if nothing else about it changed.
                    if (item.IsDelete)
                        item.ChangeType = 4;
                    if (item.ChangeType > 0)
                    {
                        if (sBuilder.Length > 0)
                            sBuilder.Append(",");
                        // Each changed ID is added to the list in single quotes, so the list reads
                        // like '12','15'.
                        sBuilder.Append("'" + item.ID + "'");
                        endi++;
                        mChangeItems.Add(item);
                    }
                }
                // With nothing changed the method returns true without any database work.
                if (sBuilder.Length == 0)
                    return true;
                string sMateSql = "";
                int iMaxID = 0;
                // New IDs count up from the table-wide maximum: with a maximum of 57, two new
                // entries get 58 and 59. When the query returns null the count starts at 0, so the
                // first new entry gets 1.
                object oMaxid = GetExecuteObj("select max(id) from  t_Sys_Dictionary", false);
                if (oMaxid != null)
                    iMaxID = Convert.ToInt32(oMaxid);
                // One changed ID is matched with an equals test and several with an IN list built
                // from the same quoted text.
                if (endi == 1)
                    sMateSql = " select ID,Parent,pName,pCode,fullCode,vlevel,vOrder,DicType " +
                                "from t_Sys_Dictionary where ID = " + sBuilder.ToString();
                else
                    sMateSql = " select ID,Parent,pName,pCode,fullCode,vlevel,vOrder,DicType " +
                              "from t_Sys_Dictionary where ID in (" + sBuilder.ToString() + ")";
                DataSet dSet = GetWriteDataSet(sMateSql, false);
                if (dSet == null)
                    return false;
                DataRow EditRow = null;
                DataColumn[] columns = new DataColumn[1] { dSet.Tables[0].Columns["ID"] };
                dSet.Tables[0].PrimaryKey = columns;
                foreach (cErpDictionary item in mChangeItems)
                {
                    if (item.IsDelete)
                    {
                        // A deleted entry whose row is not in the loaded set is passed over
                        // without error, and its ChangeType is still reset below.
                        EditRow = dSet.Tables[0].Rows.Find(item.ID);
                        if (EditRow != null)
                            EditRow.Delete();
                    }
                    else
                    {
                        if (item.ChangeType == 0)
                            continue;
                        EditRow = dSet.Tables[0].Rows.Find(item.ID);
                        if (EditRow == null)
                        {
                            EditRow = dSet.Tables[0].NewRow();
                            iMaxID += 1;
                            EditRow["ID"] = iMaxID;
                            dSet.Tables[0].Rows.Add(EditRow);
                            // The new ID is copied back into the entry; a child entry's Parent is
                            // saved as it stands on the child, so it carries this new ID only if
                            // the caller updated it before the child is processed.
                            item.ID = iMaxID;
                        }
                        EditRow["Parent"] = item.Parent;
                        EditRow["pName"] = item.uName;
                        EditRow["pCode"] = item.ShortCode;
                        EditRow["fullCode"] = item.FullCode;
                        EditRow["vOrder"] = item.OrderCode;
                        EditRow["vlevel"] = item.vLevel;
                        // Every row written here takes iDicType as its DicType, so saving an entry
                        // under another type also moves it to that type.
                        EditRow["DicType"] = iDicType;
                    }
                    // Resetting ChangeType after each entry keeps a second save from sending the
                    // same entries again.
                    item.ChangeType = 0;
                }
                bool bh = UpdateDataSetChange(dSet, sMateSql, false);
                dSet.Clear();
                dSet.Dispose();
                return bh;
            }
            catch (Exception ex)
            {
                // Any error is shown in a message box and reported as false.
                MessageBox.Show("保存字典数据错误！\n" + ex.Message, "提示",
       MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
            }
        }
        #endregion

        #region 部门管理

        /// <summary>
        /// 读取用户信息
        /// </summary>
        /// <param name="sKey"></param>
        /// <param name="sValue"></param>
        /// <param name="IsLog"></param>
        public cErpUser ReadUserInfo(string sKey, string sValue, bool IsLog)
        {
            cErpUser newUser = new cErpUser();
            try
            {
                newUser.uWarrantState = 0;
                if (!cNetConnect.IsConnected())
                {
                    // Each early exit gives its own code: 4 with no network connection, 6 with no
                    // web proxy, 8 for an empty or "nofind" reply, 30 or 11 for an error reply.
                    newUser.uWarrantState = 4;
                    return newUser;
                }
                if (mWebs == null)
                {
                    newUser.uWarrantState = 6;
                    return newUser;
                }
                string rsJasn = "";
                if (string.IsNullOrEmpty(sKey))
                {
                    sKey = UserComputer.GetMacAddress();
                    rsJasn = mWebs.GetUserByMacIP(sKey);
                }
                else
                {
                    rsJasn = mWebs.GetUserKeyInfo(sKey, sValue, "");
                }
                if (string.IsNullOrEmpty(rsJasn))
                {
                    newUser.uWarrantState = 8;
                    return newUser;
                }
                if (rsJasn.StartsWith("nofind"))
                {
                    newUser.uWarrantState = 8;
                    return newUser;
                }
                // The test for "err" covers every error reply; only replies that start with
                // "error:" get code 30 and the text after that six-character prefix, so
                // "error:xyz" gives WarrantText "xyz". Other replies that start with "err" get 11.
                if (rsJasn.StartsWith("err"))
                {
                    if (rsJasn.StartsWith("error:"))
                    {
                        newUser.uWarrantState = 30; //危险
                        newUser.WarrantText = rsJasn.Substring(6);
                    }
                    else
                        newUser.uWarrantState = 11;
                    return newUser;
                }
                // The deserialized object replaces newUser entirely, so the state code comes from
                // the reply or the type's default, not from the 0 set earlier. A reply of the JSON
                // literal null gives a null user, which is then returned.
                newUser =  JsonConvert.DeserializeObject<cErpUser>(rsJasn);
                if (newUser != null)
                {
                    if (newUser.uStatus == 11)
                        newUser.uWarrantState = 9;// "此账号已停用";
                    else if (IsLog)
                    {
                        if(!string.IsNullOrEmpty(newUser.uLoginsite))
                        {
                            // When CheckLoginActivity returns false, meaning the account was
                            // active on another machine within the last ten minutes, the state
                            // becomes 1.
                            if(!CheckLoginActivity (newUser.ActivityDate,newUser.uLoginsite))
                                 newUser.uWarrantState = 1;
                            return newUser;
                        }
                    }
                }
                return newUser;
            }
            catch (Exception ex)
            {
                // During a login call the error is not shown; in both cases the returned user
                // carries state 30 and the exception message.
                if(!IsLog)
                  MessageBox.Show("检测用户信息错误！\n" + ex.Message, "提示",
           MessageBoxButtons.OK, MessageBoxIcon.Error);
                if (newUser != null)
                {
                    newUser.uWarrantState = 30;
                    newUser.WarrantText = ex.Message;
                    return newUser;
                }
                // Null is returned only when newUser is itself null when the exception is caught.
                return null;
            }
            finally
            {
            }
        }



        /// <summary>
        /// 读取锁功能
        /// </summary>
        /// <param name="wUser">返回用户</param>
        public bool ReadLockFunctiom(cErpUser wUser)
        {
           int tFlag=8;
            try
            {
                // The state is cleared first, so a parsed reply without a usable ustatus leaves it
                // at 0.
                wUser.uWarrantState = 0;
                if (!cNetConnect.IsConnected())
                    return false;
                if (mWebs == null)
                    return false;
                 wUser.WarrantText = "";
                 string sValues = "";
                string vMacIP = "";
                if (wUser.uLocal == 3)
                {
                    vMacIP = cNetConnect.GetExtenalIpAddress();
                    string macString = cJKTools.UserComputer.GetMacAddress();
                    sValues = mWebs.GetExplicitLockKeyInfo(vMacIP, wUser.Parent, wUser.Account,  macString);
                }
                else
                    sValues = mWebs.GetLockKeyInfo(wUser.g_KeyNumber,0, "");
                if (string.IsNullOrEmpty(sValues))
                {
                    wUser.uWarrantState = 0;
                    wUser.uLocal = 0;
                    return false;
                }
                if (sValues.StartsWith ("error"))
                {
                    // Only in key-number mode does the exact reply "error:nofind" also set the
                    // machine ID to "nowebmachine"; in either mode the text after the
                    // six-character prefix becomes the warning text.
                    if ((wUser.uLocal != 3) && (sValues== "error:nofind"))
                        wUser.w_MachineID = "nowebmachine";
                    wUser.uWarrantState = 30; //危险
                    wUser.WarrantText = sValues.Substring(6);
                    wUser.uLocal = 0;
                    return false;
                }
                System.Web.Script.Serialization.JavaScriptSerializer jmi = new System.Web.Script.Serialization.JavaScriptSerializer();
                // JavaScriptSerializer returns a JSON object as Dictionary<string, object>; a
                // reply that is not an object fails this cast and ends in the catch, which returns
                // false.
                Dictionary<string, object> resObj = (Dictionary<string, object>)jmi.DeserializeObject(sValues);
                if (resObj == null)
                    return false;
                string vKey = "";
                 int iKey = 0;
                foreach (KeyValuePair<string, object> kvp in resObj)
                {
                    if (string.IsNullOrEmpty(kvp.Key))
                        continue;
                    // Keys are compared in lower case, so "uFunction" and "UFUNCTION" both match;
                    // keys not listed are ignored.
                    vKey = kvp.Key.ToLower();
                    switch (vKey)
                    { 
                        case "ufunction":
                            wUser.g_LockFunction = kvp.Value.ToString();
                            break;
                        case "udatabank":
                            wUser.uDataBank = kvp.Value.ToString();
                            break;
                        case "uname":
                            wUser.uName = kvp.Value.ToString();
                            break;
                        case "ukey":
                            wUser.g_KeyNumber = kvp.Value.ToString();
                            break;
                        case "keycode":
                            wUser.w_MachineID = kvp.Value.ToString();
                            break;
                        case "writedate":
                            wUser.WriteDate = CTools.GetFieldDate(kvp.Value);
                            break;
                      // Only a status above 7 is copied into the warrant state: 9 gives state 9,
                      // while 5 leaves it at 0.
                      case "ustatus":
                            iKey = CTools.GetFieldInt(kvp.Value);
                            if (iKey > 7)
                                wUser.uWarrantState = iKey;
                            break;

                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
            }
        }

        /// <summary>
        /// 重复登录判断
        /// </summary>
        /// <param name="vActivity"></param>
        /// <param name="vMachID"></param>
        /// <returns></returns>
        public bool CheckLoginActivity(DateTime vActivity, string vMachID)
        {
            try
            {
                string vMacID = cJKTools.UserComputer.GetMacAddress();
                if (string.Compare(vMacID, vMachID, true) == 0)
                    return true;
                // The server clock from the web service is used, so the local machine's clock does
                // not affect the result.
                DateTime nowdate = mWebs.GetSysData();
                TimeSpan sp = nowdate - vActivity;
                // Checking days, then hours, then minutes is the same as testing for a span of ten
                // minutes or more: 0 days 0 hours 9 minutes gives false, 0 days 1 hour 2 minutes
                // gives true. A last activity later than the server time gives a negative span and
                // false.
                int itime = sp.Days;
                if (itime >= 1)
                    return true;
                itime = sp.Hours;
                if (itime >= 1)
                    return true;
                itime = sp.Minutes;
                if (itime >= 10)
                    return true;
                return false;
            }
            catch
            {
            return true;
            }
        }

        /// <summary>
        /// 读取员工列表
        /// </summary>
        /// <param name="sCondition"></param>
        /// <param name="vSimple"></param>
        /// <returns></returns>
        public List<cErpUser> ReadUserList(string sCondition,bool vSimple)
        {
            int tFlag=5;
            try
            {
                if (NowProject == null)
                    return null;
                if (NowProject.g_ChildEUsers == null)
                    NowProject.g_ChildEUsers = new Dictionary<int, cErpUser>();
                // sCondition is put after WHERE as it stands; an empty condition returns null
                // instead of loading the whole table.
                if (string.IsNullOrEmpty(sCondition))
                    return null;
                int iUserID = 0;
                cErpUser cDepot;
                int iChang = 0;

                List<cErpUser> v_Dictemp = new List<cErpUser>();
                DataSet auditDate;
                StringBuilder sCom = new StringBuilder();
                sCom.Append(" SELECT ID, ISSYS, Status,UserName,QuarterID, Mail, Phone,WechatCode,QQCode, LeadID,CompanyID,DeptID ");
                if (!vSimple)
                    sCom.Append(",UserKeyCode,UserKeyNumber,EffectiveDate,writedate,Activitytime,Account,Loginsite,useNumber,uMacIP ");
                sCom.Append("  from T_SYS_USER ");
                sCom.Append(" where " + sCondition);
                auditDate = GetSQLDataSet(sCom.ToString(), false, false);
                if (auditDate != null)
                {
                    cDepot = null;
                    foreach (DataRow dRow in auditDate.Tables[0].Rows)
                    {
                        iChang = 0;
                         iUserID = CTools.GetFieldInt(dRow["id"]);
                        if (!NowProject.g_ChildEUsers.ContainsKey(iUserID))
                        {
                            cDepot = new cErpUser();
                            cDepot.ID = CTools.GetFieldInt(dRow["id"]);
                            // New users are passed to NowProject.AddDutyUser; a user found in
                            // g_ChildEUsers is reused so other references to it see the refreshed
                            // fields.
                            NowProject.AddDutyUser(cDepot);
                           
                        }
                        else
                        {
                            cDepot = NowProject.g_ChildEUsers[iUserID];
                            // The cached user's pending change type is saved so it can be put back
                            // after the fields are overwritten.
                            iChang = cDepot.ChangeType;
                        }
                        cDepot.gNature = CTools.GetFieldInt(dRow["ISSYS"]);
                        cDepot.uName = CTools.GetFieldString(dRow["UserName"]);
                        cDepot.uStatus = CTools.GetFieldInt(dRow["Status"]);
                        cDepot.QuarterID = CTools.GetFieldInt(dRow["QuarterID"]);
                        cDepot.LeadID = CTools.GetFieldInt(dRow["LeadID"]);
                        cDepot.Mobile = CTools.GetFieldString(dRow["Phone"]);
                        cDepot.g_QQCode = CTools.GetFieldString(dRow["QQCode"]);
                        cDepot.WechatCode = CTools.GetFieldString(dRow["WechatCode"]);
                        cDepot.sMail = CTools.GetFieldString(dRow["Mail"]);
                        cDepot.Parent = CTools.GetFieldInt(dRow["DeptID"]);
                        cDepot.CompanyID = CTools.GetFieldInt(dRow["CompanyID"]);
                        if (!vSimple)
                        {
                            cDepot.Account = CTools.GetFieldString(dRow["Account"]);
                            cDepot.EffectiveDate = CTools.GetFieldDate(dRow["EffectiveDate"]);
                            cDepot.uLoginsite = CTools.GetFieldString(dRow["Loginsite"]);
                            cDepot.WriteDate = CTools.GetFieldDate(dRow["writedate"]);
                            cDepot.ActivityDate = CTools.GetFieldDate(dRow["Activitytime"]);
                            cDepot.UseNumber = CTools.GetFieldInt(dRow["useNumber"]);
                            cDepot.g_KeyNumber = CTools.GetFieldString(dRow["UserKeyNumber"]);
                            cDepot.g_MachineID = CTools.GetFieldString(dRow["UserKeyCode"]);
                            cDepot.g_MacIP = CTools.GetFieldString(dRow["uMacIP"]);
                        }
                        v_Dictemp.Add(cDepot);
                        // New users end with ChangeType 0 and cached users with the value saved
                        // earlier, so refreshing from the database does not drop an edit that has
                        // not yet been saved.
                        cDepot.ChangeType = iChang;
                    }
                    auditDate.Clear();
                }
                return v_Dictemp;
            }
            catch (Exception ex)
            {MessageBox.Show ("获得部门员工信息时出现错误。\n" + ex.Message, "提示",
         MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                 return null;
            }
            finally
            {
                // The connection is closed on every path, including the early returns before any
                // query.
                DoCloseDbConnection();
            }
        }

        /// <summary>
        /// 保存部门用户信息
        /// </summary>
        /// <param name="mUsers"></param>
        public void SaveDeptUsers(Dictionary<int, cErpUser> mUsers)
        {
            if (mUsers == null)
                return;
            foreach (cErpUser cu in mUsers.Values)
            {
                if (cu == null)
                    continue;
                if (cu.ChangeType == 0)
                    continue;
                UpdateUserInfo(cu, 0);
            }
        }
        
        /// <summary>
        /// 用户变更
        /// </summary>
        /// <param name="nStaff">用户对象</param>
        /// <param name="upType">上传类型</param>
        /// <returns></returns>
        public bool UpdateUserInfo(cErpUser nStaff, int upType)
        {
            int tFlag=9;
            if (nStaff == null)
                return false;
            // The header values are captured before the try so the finally block can restore them
            // even when the call throws.
            string constrKey = mWebs.MySoapHeaderValue.ConstrKey;
            string uKey = mWebs.MySoapHeaderValue.UserKey;
            string uPass = mWebs.MySoapHeaderValue.PassWord;
            int uId = mWebs.MySoapHeaderValue.UserID;
            try
            {
                mWebs.MySoapHeaderValue.UserID = 0;
                mWebs.MySoapHeaderValue.UserKey = "specifically";
                string vJson = nStaff.CopyUserToJson();
                int userid = mWebs.EditUserInfo(vJson, upType);
                // A result of zero or below means the service did not save the user, and nStaff.ID
                // is left unchanged.
                if (userid > 0)
                {
                    nStaff.ID = userid;
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                mWebs.MySoapHeaderValue.ConstrKey = constrKey;
                mWebs.MySoapHeaderValue.UserKey = uKey;
                mWebs.MySoapHeaderValue.PassWord = uPass;
                mWebs.MySoapHeaderValue.UserID = uId;
            }
        }

        /// <summary>
        /// 检测用户名等是否重复
        /// </summary>
        /// <param name="sFiled">字段名称</param>
        /// <param name="sValue">值</param>
        /// <param name="NowObj">当前对象：主键值不算</param>
        /// <returns>true表示没相同/false表示重复</returns>
        public bool CheckUserName(string sFiled,string sValue,cErpBase NowObj)
        {
            int tFlag=7;
            try
            {
                if (string.IsNullOrEmpty (sValue ))
                    return false;
                // When the value equals the current object's name, ignoring case, it counts as
                // free without a query, whichever field is being checked.
                if (NowObj != null)
                    if (string.Compare(NowObj.uName, sValue,true) == 0)
                        return true;
                string sql = "";
                // Only "company", "pyshort" and "usercode" (any case) build a query; other field
                // names leave sql empty.
                switch (sFiled.ToLower ())
                {   
                    case "company":
                        sql = "select ID from core.company where NameCn = '" + SqlQuote(sValue) + "'";
                        break;
                    case "pyshort":
                        sql = "select ID from core.company where PYShort = '" + SqlQuote(sValue) + "'";
                        break;
                    case "usercode":
                        sql = "select id from T_SYS_USER where USERCODE = '" + SqlQuote(sValue) + "'";
                        break;
                }
                if (mWebs == null)
                    return false;
                Object Result = mWebs.GetExecuteObj(sql, false);
                // No matching row means the value is unused.
                if (Result == null)
                    return true;
                if (NowObj == null)
                    return false;
                string str = Result.ToString();
                // A match counts as free only when it is the current object's own ID: editing ID
                // 12 and finding 12 gives true, finding 15 gives false.
                if (string.Compare(str, NowObj.ID.ToString(), true) != 0)
                    return false;
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 字符串值的单引号转义
        /// </summary>
        /// <param name="sValue"></param>
        /// <returns></returns>
        private static string SqlQuote(string sValue)
        {
            if (sValue == null)
                return "";
            return sValue.Replace("'", "''");
        }

        /// <summary>
        /// 保存插入分节点
        /// </summary>
        /// <param name="nBranch"></param>
        /// <returns></returns>
        public bool SaveNewBrach (cErpBranch nBranch, bool wQuarter)
        {
            int tFlag=1;
           try
            {
                if (nBranch == null)
                    return false;
                int iNewKey = 0;
                if (nBranch.ID > 0)
                {
                    string sSql = "";
                    // Positions store the integer Order and catalog branches store the text
                    // OrderCode in their vOrder column.
                    if (wQuarter)
                        sSql = "Update core.Quarter set LevelID = " + nBranch.Parent + ",vOrder = " + nBranch.Order +
                                ",QuarterName = '" + SqlQuote(nBranch.uName) + "' where ID = " + nBranch.ID;
                    else
                        sSql = "Update T_Sys_UserCataLog  set Parent = " + nBranch.Parent + ",vOrder = '" + SqlQuote(nBranch.OrderCode) + "',CompanyID = " + nBranch.CompanyID +
                                ",vName = '" + SqlQuote(nBranch.uName) + "',Duty = '" + SqlQuote(nBranch.PactQuarter) + "',uRestrict =" + nBranch.uRestrict +
                                ",uLevel = " + nBranch.uLevel + ",address = '" + SqlQuote(nBranch.SetupAddr) + "',LinkMan = '" + SqlQuote(nBranch.ContactName) +
                                "',Tel ='" + SqlQuote(nBranch.Tel) + "'  where ID = " + nBranch.ID;
                    iNewKey = mWebs.DoSmpleQuery(sSql, false);
                    if (iNewKey <= 0)
                        return false;
                }
                else
                {
                    // DoInsert receives the INSERT and a select of the table's maximum ID
                    // together, and its result becomes the new branch's ID.
                    string[] sSql2 = new string[2];
                    if (wQuarter)
                    {
                        sSql2[0] = "Insert into core.Quarter (LevelID,vOrder,CompanyID,QuarterName)  values(" +
                                    nBranch.Parent + "," + nBranch.Order + ",0,'" + SqlQuote(nBranch.uName) + "')";
                        sSql2[1] = "select max(ID) from core.Quarter";
                    }
                    else
                    {
                        sSql2[0] = "Insert into T_Sys_UserCataLog (Parent,vOrder,CompanyID,vName,Duty,uRestrict,uLevel,Address,LinkMan,Tel,UserKeyNumber)  values(" +
                                    nBranch.Parent + ",'" + SqlQuote(nBranch.OrderCode) + "'," + nBranch.CompanyID + ",'" + SqlQuote(nBranch.uName) + "','" + SqlQuote(nBranch.PactQuarter) + "'," +
                                    nBranch.uRestrict + "," + nBranch.uLevel + ",'" + SqlQuote(nBranch.SetupAddr) + "','" + SqlQuote(nBranch.ContactName) + "','" + SqlQuote(nBranch.Tel) + "','" + SqlQuote(nBranch.g_KeyNumber) + "')";
                        sSql2[1] = "select max(ID) from T_Sys_UserCataLog";
                    }
                    iNewKey = mWebs.DoInsert(sSql2);
                    // Only a negative result counts as failure; a result of 0 passes and is stored
                    // as the branch ID.
                    if (iNewKey < 0)
                    {
                        MessageBox.Show("增加记录失败！", "提示",
             MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    nBranch.ID = CTools.GetFieldInt(iNewKey);
                }
                // The key update runs after either an update or an insert, whenever the branch
                // carries a key number.
                if (!string.IsNullOrEmpty(nBranch.g_KeyNumber))
                    mWebs.DoNonQuery("Update t_Sys_uKey set uName = '" + SqlQuote(nBranch.uName) + "',uRestrict = " + nBranch.uRestrict + " where UserKeyNumber ='" + SqlQuote(nBranch.g_KeyNumber) + "'", false);
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        

        /// <summary>
        /// 获得法人单位
        /// </summary>
        /// <returns></returns>
        public List<cErpCompany> GetErpCompany()
        {
            int tFlag=10;
            try
            {
                List<cErpCompany> v_Dictemp = new List<cErpCompany>();
                string sSql = "select core.company.ID, NameCn,companyrole,Status, t_Sys_Dictionary.pCode " 
                    + " from core.company Left JOIN t_Sys_Dictionary ON core.company.companyrole = t_Sys_Dictionary.ID";
                DataSet auditDate = GetSQLDataSet(sSql, false, false);

                cErpCompany cdict = null;
                if (auditDate != null)
                {
                    foreach (DataRow dRow in auditDate.Tables[0].Rows)
                    {
                        cdict = new cErpCompany();
                        cdict.ID = CTools.GetFieldInt(dRow["ID"]);
                        cdict.uName = CTools.GetFieldString(dRow["NameCn"]);
                        cdict.CompanyRole = CTools.GetFieldInt(dRow["companyrole"]);
                        cdict.uStatus = CTools.GetFieldInt(dRow["Status"]);
                        cdict.RoleCode = CTools.GetFieldString(dRow["pCode"]);
                        cdict.ChangeType = 0;
                        v_Dictemp.Add(cdict);
                    }
                }
                cdict = v_Dictemp.Find(u => u.ID == 0);
                if (cdict == null)
                {
                    cdict = new cErpCompany();
                    cdict.ID = 0;
                    cdict.uName = "其他(单位不详用户集合)";
                    cdict.CompanyRole = -1;
                    v_Dictemp.Add(cdict);
                }
                return v_Dictemp;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {

            }
        }

        /// <summary>
        /// 保存公司
        /// </summary>
        /// <param name="mErpCompanys"></param>
        public bool SaveErpCompanys(List<cErpCompany> mErpCompanys)
        {
            int tFlag=1;
            try
            {
                if (mErpCompanys == null)
                    return false;
                int endi = 0;
                // Only companies with ChangeType above zero are counted; if none are, the method
                // returns true and even companies flagged for deletion are not removed.
                foreach( cErpBranch  item in mErpCompanys)
                {
                    if (item.ChangeType > 0)
                        endi++;
                }
                if (endi == 0)
                    return true;
                string sMateSql = "";
                int iMaxID = 0;
                 object oMaxid = GetExecuteObj("select max(id) from core.company", false);
                if (oMaxid != null)
                    iMaxID = Convert.ToInt32(oMaxid);
                sMateSql = "select  ID, NameCn,companyrole,Status from core.company ";

                DataSet dSet = GetWriteDataSet(sMateSql, false);
                if (dSet == null)
                    return false;
                DataRow EditRow = null;
           
                DataColumn[] columns = new DataColumn[1] { dSet.Tables[0].Columns["ID"] };
                dSet.Tables[0].PrimaryKey = columns;
                foreach (cErpCompany item in mErpCompanys)
                {
                    // The placeholder company is recognised by the exact name GetErpCompany gives
                    // it and is never written, and its ChangeType is not reset.
                    if (item.uName == "其他(单位不详用户集合)")
                        continue;
                    // A deleted company is removed whenever its row is found, whatever its
                    // ChangeType; a company not deleted is written only when its ChangeType is
                    // non-zero.
                    if (item.IsDelete)
                    {
                        EditRow = dSet.Tables[0].Rows.Find(item.ID);
                        if (EditRow != null)
                            EditRow.Delete();
                    }
                    else
                    {
                        if (item.ChangeType == 0)
                            continue;
                        EditRow = dSet.Tables[0].Rows.Find(item.ID);
                        if (EditRow == null)
                        {
                            EditRow = dSet.Tables[0].NewRow();
                            iMaxID += 1;
                            EditRow["ID"] = iMaxID;
                            dSet.Tables[0].Rows.Add(EditRow);
                            item.ID = iMaxID;
                        }
                        EditRow["Status"] = item.uStatus;
                        EditRow["NameCn"] = item.uName;
                        EditRow["companyrole"] = item.CompanyRole;
                    }
                    item.ChangeType = 0;
                }
                bool bh = UpdateDataSetChange(dSet, sMateSql, false);
                dSet.Clear();
                dSet.Dispose();
                return bh;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 当前机构的子岗位序列
        /// </summary>
        /// <param name="m_CompanyID"></param>
        public List<cErpBranch> ReadQuartes(int m_CompanyID)
        {
            int tFlag=0;
            try
            {
                List<cErpBranch> v_Dictemp = new List<cErpBranch>();
               string sMateSql = "select ID,QuarterName,LevelID,vOrder  from core.Quarter where CompanyID = " + m_CompanyID + "  order by vOrder ASC";
               DataSet auditDate = GetSQLDataSet(sMateSql, false, false);


                if (auditDate == null)
                    return null;
                cErpBranch cdict = new cErpBranch();
                foreach (DataRow dRow in auditDate.Tables[0].Rows)
                {
                    cdict = new cErpBranch();
                    cdict.ID = CTools.GetFieldInt(dRow["ID"]);
                    cdict.uName = CTools.GetFieldString(dRow["QuarterName"]);
                    cdict.Order = CTools.GetFieldInt(dRow["vOrder"]);
                    cdict.Parent = CTools.GetFieldInt(dRow["LevelID"]);
                    v_Dictemp.Add(cdict);
                    cdict.ChangeType = 0;
                }
                auditDate.Clear();
                auditDate.Dispose();

                return v_Dictemp;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {

            }
        }

   



        /// <summary>
        /// 保存当前公司的岗位
        /// </summary>
        /// <param name="m_Company"></param>
        public bool SaveQuartes(cErpCompany m_Company)
        {
          int tFlag=6;
            try
            {

                if (m_Company == null)
                    return false;
                if (!m_Company.IsChangeQuarters())
                    return false;
                int endi = 0;
                foreach ( cErpBranch item in m_Company.ChildQuarters)
                {
                    // A position can be counted twice, once for a missing ID and once for a
                    // change; the count is only checked for zero.
                    if (!(item.ID > 0))
                        endi++;
                    if (item.ChangeType > 0)
                        endi++;
                }
                if (endi == 0)
                    return true;
                string sMateSql = "";
                int iMaxID = 0;
                object oMaxid = GetExecuteObj("select max(id) from core.Quarter", false);
                if (oMaxid != null)
                    iMaxID = Convert.ToInt32(oMaxid);
                sMateSql = "select ID,QuarterName,LevelID ,vOrder,CompanyID  from core.Quarter where CompanyID = " + m_Company.ID;

                DataSet dSet = GetWriteDataSet(sMateSql, false);
                if (dSet == null)
                    return false;
                DataRow EditRow = null;
                DataColumn[] columns = new DataColumn[1] { dSet.Tables[0].Columns["ID"] };
                dSet.Tables[0].PrimaryKey = columns;
                foreach (cErpBranch item in m_Company.ChildQuarters)
                {
                    if (item.IsDelete)
                    {
                        EditRow = dSet.Tables[0].Rows.Find(item.ID);
                        if (EditRow != null)
                            EditRow.Delete();
                    }
                    else
                    {
                        // A position counted only because its ID is not positive is still skipped
                        // here when its ChangeType is 0.
                        if (item.ChangeType == 0)
                            continue;
                        EditRow = dSet.Tables[0].Rows.Find(item.ID);
                        // A position whose ID is not among this company's rows is inserted with a
                        // new ID, even if it had a positive ID before.
                        if (EditRow == null)
                        {
                            EditRow = dSet.Tables[0].NewRow();
                            iMaxID += 1;
                            EditRow["ID"] = iMaxID;
                            dSet.Tables[0].Rows.Add(EditRow);
                            item.ID = iMaxID;
                        }
                        EditRow["LevelID"] = item.Parent;
                        EditRow["QuarterName"] = item.uName;
                        EditRow["LevelID"] = item.Parent;
                        EditRow["vOrder"] = item.Order;
                        EditRow["CompanyID"] = m_Company.ID;
                    }
                    item.ChangeType = 0;
                }
                bool bh = UpdateDataSetChange(dSet, sMateSql, false);
                dSet.Clear();
                dSet.Dispose();
                return bh;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region 角色权限
        /// <summary>
        /// 读角系统色列表
        /// </summary>
        /// <param name="vType">角色类型</param>
        public List<cErpDictionary> GetProcRoles(int vType)
        {
            int tFlag=14;
            try
            {
                List<cErpDictionary> v_Dictemp = new List<cErpDictionary>();
                StringBuilder sBuilder = new StringBuilder();
                sBuilder.Append("select ID,pName ,pCode,WxApp,pRelation ,DataType from dbo.t_Sys_Roles ");
                if (vType > 0)
                    sBuilder.Append(" where DataType = " + vType);
                else
                    sBuilder.Append(" where DataType >= 0");
                sBuilder.Append(" order by porder");
                DataSet auditDate = GetSQLDataSet(sBuilder.ToString(), false, false);
                if (auditDate == null)
                    return v_Dictemp;
                cErpDictionary cdict = new cErpDictionary();
                foreach (DataRow v_DtRow in auditDate.Tables[0].Rows)
                {
                    cdict = new cErpDictionary();
                    cdict.ID = CTools.GetFieldInt(v_DtRow["ID"]);
                    cdict.uName = CTools.GetFieldString(v_DtRow["pName"]);
                    cdict.ShortCode = CTools.GetFieldString(v_DtRow["pCode"]);
                    cdict.PactQuarter = CTools.GetFieldString(v_DtRow["pRelation"]);
                    cdict.vDataType = CTools.GetFieldInt(v_DtRow["DataType"]);
                    v_Dictemp.Add(cdict);
                }
                auditDate.Clear();
                auditDate.Dispose();
                return v_Dictemp;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region 部门管理

        /// <summary>
        /// 获得erp部门
        /// </summary>
        /// <returns></returns>
        public List<cErpBranch> GetERPBuMen(int iCompanyID)
        {
            int tFlag=2;
            try
            {
                List<cErpBranch> v_Dictemp = new List<cErpBranch>();

                string sMateSql = "select ID,ParentID,DeptName,LeadID,vOrder from core.DeptInfo where CompanyID = " + iCompanyID;
                DataSet auditDate = GetSQLDataSet(sMateSql, false, false);
                if (auditDate != null)
                {
                    cErpBranch cdict = null;
                    foreach (DataRow dRow in auditDate.Tables[0].Rows)
                    {
                        cdict = new cErpBranch();
                        cdict.ID = CTools.GetFieldInt(dRow["ID"]);
                        cdict.Parent = CTools.GetFieldInt(dRow["ParentID"]);
                        cdict.uName = CTools.GetFieldString(dRow["DeptName"]);
                        cdict.LeadID = CTools.GetFieldInt(dRow["LeadID"]);
                        cdict.Order = CTools.GetFieldInt(dRow["vOrder"]);
                        v_Dictemp.Add(cdict);
                        cdict.ChangeType = 0;
                    }
                    auditDate.Clear();
                    auditDate.Dispose();
                    cErpBranch Pcat = null;

                    // The pass follows query order and reads the parent's level as it stands at
                    // that moment. With rows C (parent B), B (parent A), A (parent 0), C gets
                    // level 1 because B has not been processed yet, and B then gets level 1.
                    foreach (cErpBranch item in v_Dictemp)
                    {
                        if (item.ID == 0 || item.Parent == 0)
                            continue;
                        Pcat = v_Dictemp.Find(u => u.ID == item.Parent);
                        if (Pcat == null)
                        {
                            item.vLevel = 0;
                            item.Parent = 0;
                            continue;
                        }
                        item.vLevel = Pcat.vLevel + 1;
                        if (Pcat.ChildEBranch == null)
                            Pcat.ChildEBranch = new List<cErpBranch>();
                        Pcat.ChildEBranch.Add(item);
                    }
                }
                return v_Dictemp;

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 读取下级部门
        /// </summary>
        /// <param name="iBranchID"></param>
        public List<cErpBranch> GetChildBranch(int iBranchID)
        {
            int tFlag = 10;
            try
            {
                string sCom = "";
                if (iBranchID == 0)
                {
                    sCom = "select ID,ParentID,DeptName,LeadID,vOrder from core.DeptInfo   order by vOrder";
                }
                else
                {
                    sCom = "select Leaf from core.DeptInfo where ID = " + iBranchID;
                    object oMaxid = GetExecuteObj(sCom, false);
                    if (oMaxid == null)
                        sCom = "select ID,ParentID,DeptName,LeadID,vOrder from core.DeptInfo where ID = " + iBranchID;
                    else
                        sCom = "select ID,ParentID,DeptName,LeadID,vOrder from core.DeptInfo where ID in (" + oMaxid.ToString() + ") order by vOrder";
                }
                List<cErpBranch> v_Dictemp = new List<cErpBranch>();
                DataSet auditDate = GetSQLDataSet(sCom, false, false);
                if (auditDate != null)
                {
                    cErpBranch cdict = null;
                    foreach (DataRow dRow in auditDate.Tables[0].Rows)
                    {
                        cdict = new cErpBranch();
                        cdict.ID = CTools.GetFieldInt(dRow["ID"]);
                        cdict.Parent = CTools.GetFieldInt(dRow["ParentID"]);
                        cdict.uName = CTools.GetFieldString(dRow["DeptName"]);
                        cdict.LeadID = CTools.GetFieldInt(dRow["LeadID"]);
                        cdict.Order = CTools.GetFieldInt(dRow["vOrder"]);
                        v_Dictemp.Add(cdict);
                        cdict.ChangeType = 0;
                    }
                    auditDate.Clear();
                    auditDate.Dispose();
                    cErpBranch Pcat = null;

                    foreach (cErpBranch item in v_Dictemp)
                    {
                        // Departments with ID 0 or Parent 0 are left as roots without a parent
                        // lookup.
                        if (item.ID == 0 || item.Parent == 0)
                            continue;
                        Pcat = v_Dictemp.Find(u => u.ID == item.Parent);
                        if (Pcat == null)
                        {
                            item.vLevel = 0;
                            item.Parent = 0;
                            continue;
                        }
                        item.vLevel = Pcat.vLevel + 1;
                        if (Pcat.ChildEBranch == null)
                            Pcat.ChildEBranch = new List<cErpBranch>();
                        Pcat.ChildEBranch.Add(item);
                    }
                }
                return v_Dictemp;

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获得本机部门编号
        /// </summary>
        public List<cErpBranch> GetBranchCatalogs(int iBranchID)
        {
            int tFlag=14;
            try
            {
                string sCom = "";
              if(iBranchID==0)
              {
                  sCom = "select ID,Parent,vName,vOrder,uRestrict,uLevel,Duty,UserKeyNumber from T_Sys_UserCataLog  order by vOrder";
              }
              else
              {
                  sCom = "select vOrder from T_Sys_UserCataLog where ID = " + iBranchID;
                  object oMaxid = GetExecuteObj(sCom, false);
                  if (oMaxid == null)
                      sCom = "select ID,Parent,vName,vOrder,uRestrict,uLevel,Duty,UserKeyNumber from T_Sys_UserCataLog where ID   = " + iBranchID ;
                  else
                      sCom = "select ID,Parent,vName,vOrder,uRestrict,uLevel,Duty,UserKeyNumber from T_Sys_UserCataLog where vOrder like '" + oMaxid.ToString() + "%' order by vOrder";
              }

                List<cErpBranch> v_Dictemp = new List<cErpBranch>();
                DataSet auditDate = GetSQLDataSet(sCom, false, false);
                cErpBranch Rootbranch = null;
                if(auditDate != null)
                {
                    cErpBranch cdict = null;
                    foreach (DataRow dRow in auditDate.Tables[0].Rows)
                    {
                         cdict = new cErpBranch();
                         cdict.ID = CTools.GetFieldInt(dRow["ID"]);
                       cdict.Parent = CTools.GetFieldInt(dRow["Parent"]);
                       cdict.uName = CTools.GetFieldString(dRow["vName"]);
                       cdict.OrderCode = CTools.GetFieldString(dRow["vOrder"]);
                       cdict.PactQuarter = CTools.GetFieldString(dRow["Duty"]);
                       cdict.uLevel = CTools.GetFieldInt(dRow["uLevel"]);
                       cdict.uRestrict = CTools.GetFieldInt(dRow["uRestrict"]);
                       cdict.g_KeyNumber = CTools.GetFieldString(dRow["UserKeyNumber"]);

                       // Rootbranch is cleared for each row so a branch without a parent does not
                       // take the previous row's parent in the level adjustment below.
                       Rootbranch = null;
                        if (cdict.Parent > 0)
                        {
                            // Only branches already added are searched, so a parent is found only
                            // if its vOrder sorted before the child's.
                            Rootbranch = v_Dictemp.Find(u => u.ID == cdict.Parent);
                            if (Rootbranch == null)
                            {
                                cdict.vLevel = 0;
                                // The requested branch keeps its real Parent and is marked IsFixed
                                // so SaveDeptConnection will not write it; any other branch whose
                                // parent is not loaded becomes a root with Parent 0.
                                if ((iBranchID > 0) && (iBranchID == cdict.ID))
                                    cdict.IsFixed = true;
                                else
                                    cdict.Parent = 0;
                            }
                            else
                            {
                                cdict.vLevel = Rootbranch.vLevel + 1;
                                if (Rootbranch.ChildEBranch == null)
                                    Rootbranch.ChildEBranch = new List<cErpBranch>();
                                Rootbranch.ChildEBranch.Add(cdict);
                            }

                        }
                        v_Dictemp.Add(cdict);
                        cdict.ChangeType = 0;
                        // A child's uLevel is raised above its parent's when it is lower: parent 3
                        // and child 1 give the child 4, while a child of 3 or more keeps its
                        // value.
                        if (Rootbranch != null)
                        {
                            if (cdict.uLevel < Rootbranch.uLevel)
                                cdict.uLevel = Rootbranch.uLevel + 1;
                        }
                    }
                }
                return v_Dictemp;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 保存部门
        /// </summary>
        /// <param name="mEBranchs"></param>
        /// <returns></returns>
        public bool SaveDeptConnection(List<cErpBranch> mEBranchs)
        {
            int tFlag = 3;
            try
            {
                if (mEBranchs == null)
                    return false;
                if (mEBranchs.Count == 0)
                    return false;
                StringBuilder sBuilder = new StringBuilder();
                foreach ( cErpBranch item in mEBranchs)
                {
                    // Fixed and temporary branches add no ID to the list of rows to load.
                    if (item.IsFixed)
                        continue;
                    if (item.IsTemporary)
                        continue;
                    if (item.ID <= 0)
                        item.ChangeType = 3;
                    if (item.ChangeType > 0)
                    {
                        if (sBuilder.Length > 0)
                            sBuilder.Append(",");
                        // IDs are added without quotes; a new branch adds 0 or a negative number,
                        // which matches no row, so it is treated as an insert below.
                        sBuilder.Append(item.ID);
                    }
                }
                 if (sBuilder.Length == 0)
                     return true;

                string sMateSql = "select ID,Parent,CompanyID,vName,vOrder,uRestrict,uLevel,Duty from T_Sys_UserCataLog where " +
                    " ID in  (" + sBuilder.ToString () + ")";

              DataSet dSet = GetWriteDataSet(sMateSql, false);
                if (dSet == null)
                    return false;
                // A new branch (ID 0 or below) takes the next free ID, written back to it.
                int iMaxID = CTools.GetFieldInt(GetExecuteObj("select max(ID) from T_Sys_UserCataLog", false));
                DataRow EditRow = null;
                DataColumn[] columns = new DataColumn[1] { dSet.Tables[0].Columns["ID"] };
                dSet.Tables[0].PrimaryKey = columns;
                foreach (cErpBranch item in mEBranchs)
                {
                    if (item.IsFixed)
                        continue;
                    if (item.ChangeType == 0)
                        continue;
                    if (item.IsDelete)
                    {
                        EditRow = dSet.Tables[0].Rows.Find(item.ID);
                        if (EditRow != null)
                            EditRow.Delete();
                    }
                    else
                    {
                        EditRow = dSet.Tables[0].Rows.Find(item.ID);
                        if (EditRow == null)
                        { 
                            EditRow = dSet.Tables[0].NewRow();
                            // A branch whose positive ID is not among the loaded rows is inserted
                            // with that same ID rather than a new one.
                            if (item.ID <= 0)
                                item.ID = ++iMaxID;
                            EditRow["ID"] = item.ID;
                            dSet.Tables[0].Rows.Add(EditRow);
                        }
                        EditRow["Parent"] = item.Parent;
                        EditRow["vName"] = item.uName;
                        EditRow["CompanyID"] = item.CompanyID;
                        EditRow["vOrder"] = item.OrderCode;
                        EditRow["Duty"] = item.PactQuarter;
                        EditRow["uLevel"] = item.uLevel;
                        EditRow["uRestrict"] = item.uRestrict;
                    }
                    // ChangeType is reset for every branch handled here, including deleted ones
                    // whose row was not found.
                    item.ChangeType = 0;
                }
                bool bh = UpdateDataSetChange(dSet, sMateSql, false);
                dSet.Clear();
                dSet.Dispose();
                return bh;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 子用户列表
        /// </summary>
        /// <param name="NowCompany"></param>
        /// <param name="RefNew"></param>
        public void CreateChildUsers(cErpBranch NowCompany, bool RefNew)
        {
            int tFlag = 19;
            try
            {
                if (NowCompany == null)
                    return;
                if (RefNew)
                    NowCompany.ChildUsers = null;
                if (NowCompany.ChildUsers != null)
                    return;
                List<cErpUser> uss;
                string ss = " T_SYS_USER.CompanyID = " + NowCompany.ID;
                uss = ReadUserList(ss.ToString(),false);
                if (uss == null)
                    return;
                foreach (cErpUser item in uss)
                {
                        if (NowCompany.ChildUsers == null)
                            NowCompany.ChildUsers = new List<cErpUser>();
                        NowCompany.ChildUsers.Add(item);
                        // Setting ChangeType to 0 here also clears a pending change that
                        // ReadUserList kept on a cached user, so edits not yet saved are no longer
                        // picked up by SaveDeptUsers.
                        item.ChangeType = 0;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion
    }
}
