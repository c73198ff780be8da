// Stands in for the maker's web-service client (cJKBasicDB.WPks.BAS and its SOAP header) for a server that
// cannot be had: the SQL calls run on the local SQLite file that Url names; the sign-in, licence and key calls
// always refuse, with the answers their callers handle; the other calls do their small part locally.
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Text;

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

        /// <summary>The rows changed, or -1 when the statement fails.</summary>
        public int DoNonQuery(string sSql, bool bOption)
        {
            try
            {
                return Convert.ToInt32(m_Db.RunCommand(sSql, null, false, false));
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

        /// <summary>"ID=price;" for each of the comma-separated resource IDs that the price table holds
        /// (the server keeps one price list a name; the local file holds one).</summary>
        public string GetInfoPrice(string sPriceName, string sTable, string sResList)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string sID in (sResList ?? "").Split(','))
            {
                object oPrice;
                try
                {
                    oPrice = m_Db.RunCommand("select NTaxPrice from [" + sTable + "] where ResouceID = ?", new[] { new OleDbParameter("@id", sID.Trim()) }, true, false);
                }
                catch
                {
                    return "error:" + sTable;
                }
                if (oPrice != null && !(oPrice is DBNull)) sb.Append(sID.Trim() + "=" + Convert.ToDouble(oPrice) + ";");
            }
            return sb.ToString();
        }

        /// <summary>The server numbers new resources; without it the caller keeps the resource's own ID.</summary>
        public string GetNewResourceID(string sBaseID, string sName, string sUnit, int iProjID)
        {
            return "error:noserver";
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
                string sFile = Path.Combine(Path.GetDirectoryName(OleDbConnection.FileName(Url)), sUserPath ?? "", sXmlFile ?? "");
                return File.Exists(sFile) ? File.ReadAllText(sFile) : "";
            }
            catch
            {
                return "";
            }
        }

        public string GetFileHttp()
        {
            return "";
        }

        public string HandleWebPath(string sFolder, string sLeafPath, string sFile, int iHandle)
        {
            return "nofind";
        }

        public DateTime GetRenewProgramDate(string sKind, string sFileName)
        {
            return DateTime.MinValue;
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
            return "";
        }

        public string GetExplicitLockKeyInfo(string sIP, int iParent, string sAccount, string sMac)
        {
            return "";
        }

        public int EditUserInfo(string sJson, int iType)
        {
            return 0;
        }

        public bool WriteUserActivityInfo(int iType, int iUserID, string sMachID)
        {
            return false;
        }
    }
}
