// Stands in for the maker's web-service client (cJKBasicDB.WPks.BAS and its SOAP header) for a server that
// cannot be had: the SQL calls run on the local SQLite file that Url names (its tables: stubs/server.sql); the
// sign-in, licence and key calls always refuse, with the answers their callers handle; the other calls do their
// small part locally.
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace cJKBasicDB.WPks
{
    /// <summary>The credentials sent with each call.</summary>
    public class MySoapHeader
    {
        public string ConstrKey { get; set; }
        public string UserKey { get; set; }
        public string PassWord { get; set; }
        public int UserID { get; set; }
    }

    /// <summary>The web-server client: SQL on the file that Url names, refusals for sign-in and licence.</summary>
    public class BAS
    {
        private readonly cDBBase m_Db = new cDBBase { ConnType = "MDB" };

        /// <summary>The server's address: here the path of the server's database file.</summary>
        public string Url
        {
            get { return m_Db.MconnString; }
            set { m_Db.MconnString = value; }
        }

        public MySoapHeader MySoapHeaderValue { get; set; }

        public DataSet GetSQLDataSet(string sSql, bool bOption)
        {
            return m_Db.GetSQLDataSet(sSql);
        }

        public DataSet GetSQLDataSet1(string sSql, bool bOption, ref string sMessage)
        {
            DataSet ds = m_Db.GetSQLDataSet(sSql);
            sMessage = ds == null ? "error:query" : "";
            return ds;
        }

        public object GetExecuteObj(string sSql, bool bOption = false)
        {
            return m_Db.GetExecuteObj(sSql);
        }

        /// <summary>The rows changed, or -1 when a statement fails; a T-SQL batch (each statement on a new line) runs
        /// statement by statement.</summary>
        public int DoNonQuery(string sSql, bool bOption)
        {
            try
            {
                int n = 0;
                foreach (string s in Regex.Split(sSql, @"\n(?=(?:[^']*'[^']*')*[^']*$)(?=\s*(?:delete|update|insert)\b)", RegexOptions.IgnoreCase))
                    n += Convert.ToInt32(m_Db.RunCommand(s, null, false, false));
                return n;
            }
            catch
            {
                return -1;
            }
        }

        public int DoSmpleQuery(string sSql, bool bOption)
        {
            return DoNonQuery(sSql, bOption);
        }

        /// <summary>Runs the insert sSqls[0] and returns the key that sSqls[1] reads back, or -1.</summary>
        public int DoInsert(string[] sSqls)
        {
            if (sSqls == null || sSqls.Length < 2 || DoNonQuery(sSqls[0], false) < 0) return -1;
            object oKey = m_Db.GetExecuteObj(sSqls[1]);
            return oKey == null || oKey is DBNull ? -1 : Convert.ToInt32(oKey);
        }

        /// <summary>Whether the table (and the field, when one is given) is in the server's database.</summary>
        public bool GetHaveField(string sTable, string sField)
        {
            if (string.IsNullOrEmpty(sField)) return m_Db.GetHaveMDBTable(sTable);
            try
            {
                return Convert.ToInt32(m_Db.RunCommand("select count(*) from pragma_table_info(?) where name = ? collate nocase",
                    new[] { new OleDbParameter("@t", sTable), new OleDbParameter("@f", sField) }, true, false)) > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>"ID=price;" for each of the comma-separated resource IDs that the price list named sPriceName holds:
        /// the rows of the price table under the row of that name in the catalog beside it (InfoPrice: InforPriceCatalog).</summary>
        public string GetInfoPrice(string sPriceName, string sTable, string sResList)
        {
            StringBuilder sb = new StringBuilder();
            string sCatalog = Regex.Replace(sTable ?? "", "InfoPrice$", "InforPriceCatalog", RegexOptions.IgnoreCase);
            foreach (string sID in (sResList ?? "").Split(','))
            {
                object oPrice;
                try
                {
                    oPrice = m_Db.RunCommand("select NTaxPrice from [" + sTable + "] where ResouceID = ? and Parent in (select ID from [" + sCatalog + "] where CatalogName = ?)",
                        new[] { new OleDbParameter("@id", sID.Trim()), new OleDbParameter("@name", sPriceName) }, true, false);
                }
                catch
                {
                    return "error:" + sTable;
                }
                if (oPrice != null && !(oPrice is DBNull)) sb.Append(sID.Trim() + "=" + Convert.ToDouble(oPrice) + ";");
            }
            return sb.ToString();
        }

        /// <summary>The next free number for a new resource of base sBaseID in project iProjID: sBaseID.1, .2, ...,
        /// the first that the project's resources on the server do not hold; "error:..." when the server cannot be read.</summary>
        public string GetNewResourceID(string sBaseID, string sName, string sUnit, int iProjID)
        {
            try
            {
                int i = 1;
                while (Convert.ToInt32(m_Db.RunCommand("select count(*) from t_cost_Data_Resource where ProjID = ? and ResourceID = ?",
                    new[] { new OleDbParameter("@p", iProjID), new OleDbParameter("@id", sBaseID + "." + i) }, true, false)) > 0) i++;
                return sBaseID + "." + i;
            }
            catch
            {
                return "error:t_cost_Data_Resource";
            }
        }

        public DateTime GetSysData()
        {
            return DateTime.Now;
        }

        /// <summary>The text of an XML file in the user's folder beside the server's database; "" when there is none.</summary>
        public string GetXMLData(string sWebPath, string sUserPath, string sXmlFile)
        {
            try
            {
                string sFile = Path.Combine(ServerFolder, sUserPath ?? "", sXmlFile ?? "");
                return File.Exists(sFile) ? File.ReadAllText(sFile) : "";
            }
            catch
            {
                return "";
            }
        }

        /// <summary>The folder of the server's database, which holds the server's files.</summary>
        private string ServerFolder
        {
            get { return Path.GetDirectoryName(Path.GetFullPath(OleDbConnection.FileName(Url))); }
        }

        /// <summary>The address of the server's files: the server's folder as a file: URL ending in "/".</summary>
        public string GetFileHttp()
        {
            return new Uri(ServerFolder + "/").AbsoluteUri;
        }

        /// <summary>For iHandle 3 (list), the files and folders under the folder sFolder/sLeafPath beside the server's
        /// database as "&lt;Clouds&gt;" XML; "nofind" when there is no such folder or for another handle.</summary>
        public string HandleWebPath(string sFolder, string sLeafPath, string sFile, int iHandle)
        {
            try
            {
                string sDir = Path.Combine(ServerFolder, sFolder ?? "", sLeafPath ?? "");
                return iHandle == 3 && Directory.Exists(sDir) ? "<Clouds>" + ListFolder(sDir) + "</Clouds>" : "nofind";
            }
            catch
            {
                return "nofind";
            }
        }

        private static string ListFolder(string sDir)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string d in Directory.GetDirectories(sDir))
                sb.Append("<Folder Name=\"" + System.Security.SecurityElement.Escape(Path.GetFileName(d)) + "\">" + ListFolder(d) + "</Folder>");
            foreach (string f in Directory.GetFiles(sDir))
                sb.Append("<File Name=\"" + System.Security.SecurityElement.Escape(Path.GetFileName(f)) + "\"/>");
            return sb.ToString();
        }

        /// <summary>The date of a package in the kind's folder beside the server's database (Programs/ for "Program");
        /// DateTime.MinValue when there is none.</summary>
        public DateTime GetRenewProgramDate(string sKind, string sFileName)
        {
            try
            {
                string sFile = Path.Combine(ServerFolder, sKind + "s", sFileName);
                return File.Exists(sFile) ? File.GetLastWriteTime(sFile) : DateTime.MinValue;
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        public int CheckMenuWarrant(int iUserID, string sFunction)
        {
            return 0;
        }

        public string GetUserByMacIP(string sMac)
        {
            return "nofind";
        }

        public string GetUserKeyInfo(string sKey, string sValue, string sMac)
        {
            return "nofind";
        }

        public string GetLockKeyInfo(string sKeyNumber, int iType, string sMac)
        {
            return "error:nofind";
        }

        public string GetExplicitLockKeyInfo(string sIP, int iParent, string sAccount, string sMac)
        {
            return "error:nofind";
        }

        /// <summary>Writes a user's organisation data (not its licence state) to T_SYS_USER, as a new row when its ID
        /// is 0: the user's ID, or 0 when nothing was written.</summary>
        public int EditUserInfo(string sJson, int iType)
        {
            try
            {
                cJKBasicPart.cErpUser u = Newtonsoft.Json.JsonConvert.DeserializeObject<cJKBasicPart.cErpUser>(sJson);
                object[] vs = { u.uName, u.uStatus, u.QuarterID, u.LeadID, u.Mobile, u.g_QQCode, u.WechatCode, u.sMail, u.Parent, u.CompanyID, u.Account, u.ID };
                OleDbParameter[] ps = Array.ConvertAll(vs, v => new OleDbParameter("@v", v));
                const string sCols = "UserName,Status,QuarterID,LeadID,Phone,QQCode,WechatCode,Mail,DeptID,CompanyID,Account";
                if (u.ID > 0)
                    return Convert.ToInt32(m_Db.RunCommand("update T_SYS_USER set " + sCols.Replace(",", " = ?,") + " = ? where ID = ?", ps, false, false)) > 0 ? u.ID : 0;
                m_Db.RunCommand("insert into T_SYS_USER (" + sCols + ") values (?,?,?,?,?,?,?,?,?,?,?)", ps.Take(11).ToArray(), false, false);
                return Convert.ToInt32(m_Db.GetExecuteObj("select max(ID) from T_SYS_USER"));
            }
            catch
            {
                return 0;
            }
        }

        public bool WriteUserActivityInfo(int iType, int iUserID, string sMachID)
        {
            return false;
        }
    }
}
