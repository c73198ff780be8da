/*
 * Works out which database file belongs to the selected floor and reads back a stored audit fare
 * result for one part. Setting NowFloor copies the floor's connection type and fills MconnString
 * through GetConnstringValue. That lookup tries three places in turn: the floor's configured path,
 * the same file name next to the floor's element file, and the element file's own name with each
 * of three known extensions. GetAuditFareResult depends on that MconnString. It opens the
 * database, reads the ResultFare text for the part, parses it as budget term XML and returns the
 * fares, giving null on any failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using cJKTools;

using cJkBasicObject;
using cJKBasicDB;
using cJKBasicKey;
using cJKBasicTableMould;
using Newtonsoft.Json;
using System.Web.Script.Serialization;
using System.IO;

namespace evroLio
{
    /// <summary>
    /// 审核（审查）数据库操作类
    /// </summary>
    public class cDBAuditing:cDBBase
    {
        /// <summary>
        /// Backing field for NowFloor; it stays null until a floor is assigned.
        /// </summary>
        private cValidFloor ms_NowFloor = null;
        /// <summary>
        /// 当前浏览品楼层
        /// </summary>
        public cValidFloor NowFloor
        {
            get
            {
                return ms_NowFloor;
            }
            set
            {
                ms_NowFloor = value;
                // Assigning null clears the floor but leaves the previous ConnType and MconnString
                // as they were.
                if (ms_NowFloor != null)
                {
                    this.ConnType = ms_NowFloor.getConnType();
                    this.MconnString = this.GetConnstringValue();
                }
            }
        }
        /// <summary>
        /// 读取连接字符串
        /// </summary>
        private string GetConnstringValue()
        {
            string strCon;
            if (!string.IsNullOrEmpty(ms_NowFloor.getConnstring()))
            {
                strCon = ms_NowFloor.getConnstring();
                if (System.IO.File.Exists(strCon))
                    return strCon;
                // When the configured file is missing, its file name alone is tried in the element
                // file's folder; for example, configured "old\x.pks" with element file
                // "proj\job.abc" tries "proj\x.pks".
                strCon = System.IO.Path.GetDirectoryName(ms_NowFloor.GetElementControl().GetFilePath()) + "\\" + System.IO.Path.GetFileName(strCon);
                if (System.IO.File.Exists(strCon))
                    return strCon;
            }
            // Reaching here with "no" means no file of that name exists, so the search stops with
            // an empty string, and GetAuditFareResult then returns null.
            if (ms_NowFloor.getConnstring() == "no")
                return "";
            string[] jKext = { ".pks", ".pkks", ".pkgs" };
            // Builds the element file's path without its extension; for "proj\job.abc" this gives
            // "proj\job", which is then tried as job.pks, job.pkks and job.pkgs in that order, and
            // the first existing file wins.
            strCon = System.IO.Path.GetDirectoryName(ms_NowFloor.GetElementControl().GetFilePath()) + "\\" + System.IO.Path.GetFileNameWithoutExtension(ms_NowFloor.GetElementControl().GetFilePath());
            string testFile;
            for (int i = 0; i < 3; i++)
            {
                testFile = strCon + jKext[i];
                if (System.IO.File.Exists(testFile))
                {
                    strCon = testFile;
                    return strCon;
                }
            }
            return "";
        }
        /// <summary>
        /// 返回审核结果
        /// </summary>
        public Dictionary<string, cFareValue> GetAuditFareResult(string aPartID)
        {
            try
            {
                // An empty part ID, an empty connection string or a failed open all return null.
                if (string.IsNullOrEmpty(aPartID)) return null;
                if (string.IsNullOrEmpty(this.MconnString)) return null;
                if (!this.DoOpenDB()) return null;
                object jk = "";
                // Doubles single quotes so the ID fits inside the quoted SQL literal below.
                string safePartID = aPartID.Replace("'", "''");
                // IDs beginning with "B" are looked up in PWBSINFO and all others in Task_Engine.
                if (aPartID.StartsWith("B"))
                {
                    jk = this.GetExecuteObj("select ResultFare from PWBSINFO where Partid = '" + safePartID + "'", false);
                }
                else
                {
                    jk = this.GetExecuteObj("select ResultFare from Task_Engine where Partid = '" + safePartID + "'", false);
                }
                if (jk == null) return null;
                string strReport = CTools.GetFieldString(jk.ToString());
                if (string.IsNullOrEmpty(strReport)) return null;
                cBudgetTerm JKBudgetTerm = new cBudgetTerm();
                JKBudgetTerm.ReadXMLString(strReport, true);
                return JKBudgetTerm.GetBudgetFareAfterSave();
            }
            catch
            {
                // Any exception from the query or the XML parse is swallowed and reported as null.
                return null;
            }
            finally
            {
                // Runs on every exit, including the early returns that happen before the database
                // was opened.
                this.DoCloseDbConnection();
            }
        }
    }
}
