/*
 * Holds the cDataTable state that is kept per instance (cached working lists and tables marked
 * NonSerialized, plus naming, path and state fields) and several routines that use it. method_18
 * builds a cloud branch for a department node and picks the resource record that best matches a
 * name. DataEncryptData rewrites stored ration names and amounts when the encryption state
 * changes, all in one OleDb transaction, and records the new state in a 'state' row. method_19
 * gets or releases a key row in t_sys_LockFunctions and keeps its ID in OpenKeyCode, the key that
 * DataEncryptData uses. Reflection helpers read properties by name and copy them from another
 * table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Reflection;
using System.Windows.Forms;
using cJKBasicDB;
using cJkBasicObject;
using cJKTools;
using cJKBasicPart;
using cJKBasicTableMould;
using System.Linq;

namespace evroLio
{
	public partial class cDataTable : cDBBase
	{
		/// <summary>
		/// Fields marked NonSerialized are skipped by binary serialization, so after
		/// deserialization they hold null or default values and must be rebuilt before use.
		/// </summary>
		[NonSerialized]
		private cValidFloor cValidFloor_0 = null;

		[NonSerialized]
		private List<phbinfo> list_0 = null;

		private CalculateResource gCalculateResource = null;

		private string[] ArrAllow = null;

		private bool isrepair = false;

		[NonSerialized]
		private Dictionary<string, cBranch> dictionary_0 = null;

		[NonSerialized]
		private DataSet dataSet_0 = null;

		public bool gEffective = true;

		[NonSerialized]
		private List<cOleDBTable> list_1 = null;

        #region  其他参考属性

		private string suitarea = "";

		private string code = "";

		private string name = "";

		private string _dbvar = "";

		private string string_0 = "";

		private int order = 0;

		private string lboq = "";



		[NonSerialized]
		private List<cAutoAdjust> list_2 = null;

		[NonSerialized]
		private List<cAutoAdjust> list_3 = null;

		[NonSerialized]
		private TablesType ᜊ_0 = TablesType.Null;

		private string verypath = "";

		private string yearcode = "";

		private string swebprefix = "";

		private string scatalogname = "";

		private string stablegname = "";

		private string oppositepath = "";

		private bool isdelete = false;

		private int savestate = 0;

		private string openkeycode = "";

		private int m_dataencrypt = 0;

		private bool isopen = false;

		public bool isdamage = false;


		/// <summary>
		/// Returns null unless there is a project with a cloud database, and dept is a node of type
		/// 50 to 70 inclusive with a non-empty show ID and unit. It then builds a cloud team branch
		/// from dept, looks up the cloud branch for recordName and the unit, and clones the team
		/// branch with that cloud data added. It returns the best-matching child record of the
		/// clone.
		/// </summary>
		private cServeRecord method_18(cDept dept, string recordName)
		{
			cServeRecord result;
			try
			{
				if (this.NowProject == null)
				{
					result = null;
				}
				else if (dept == null)
				{
					result = null;
				}
				else if (dept.GetNodeType() < 50 || dept.GetNodeType() > 70)
				{
					result = null;
				}
				else if (this.NowProject.g_WorkDataTable == null)
				{
					result = null;
				}
				else if (this.NowProject.g_WorkDataTable.m_BillCloudDB == null)
				{
					result = null;
				}
				else if (string.IsNullOrEmpty(dept.GetShowID()))
				{
					result = null;
				}
				else if (string.IsNullOrEmpty(dept.GetUnit()))
				{
					result = null;
				}
				else
				{
					cServeBranch cloneBranch = null;
					cServeBranch serveBranch = new cServeBranch();
					serveBranch.ChangeObjct(dept);
					if (this.NowProject.g_WorkDataTable.CreateCloudTeam(serveBranch, false) == false)
					{
						result = null;
					}
					else if (serveBranch == null)
					{
						result = null;
					}
					else if (serveBranch.ChildRecord == null)
					{
						result = null;
					}
					else
					{
						// The clone is made only when a cloud branch is found; without one,
						// cloneBranch stays null and the method returns null.
						cBranch cloudBranch = this.NowProject.g_WorkDataTable.GetCloudBranch(serveBranch, recordName, dept.GetUnit());
						if (cloudBranch != null)
						{
							cloneBranch = (cServeBranch)serveBranch.Clone();
							this.NowProject.g_WorkDataTable.CreateBwChild(cloneBranch, cloudBranch);
							this.NowProject.g_WorkDataTable.ReNewEarMark(serveBranch, cloneBranch, false);
						}
						if (cloneBranch == null)
						{
							result = null;
						}
						else
						{
							cServeRecord bestRecord = null;
							int bestNumber = -1;
							cServeRecord nameRecord = new cServeRecord();
							string numberForName = nameRecord.GetNumberForName(recordName);
							// Excluded records (Debar not 0) are dropped, and the rest are visited
							// from the unit price closest to the branch average outward. Because a
							// later record only wins with a strictly higher score, ties go to the
							// record nearer the average. Example: with an average of 100, records
							// priced 98 and 120 that both score 3 resolve to the one at 98.
							foreach (cServeRecord current in from record in cloneBranch.ChildRecord
								where record.Debar == 0 //过滤屏蔽资源
								orderby Math.Abs(record.UnitPrice - cloneBranch.tAvgPrice)
								select record)
							{
								if (!string.IsNullOrEmpty(current.Name))
								{
									current.TeamType = tsIndexType.stResource;
									int conformNumber = current.GetConformNumber(numberForName);
									// bestNumber starts at -1, so the first named record with a
									// score of 0 or more is taken. If no named record scores above
									// -1, the result is null.
									if (conformNumber > bestNumber)
									{
										bestNumber = conformNumber;
										bestRecord = current;
									}
								}
							}
							result = bestRecord;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure is shown to the user and turns into a null result instead of
				// propagating.
				MessageBox.Show("提取云数据时出现错误！\n" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				result = null;
			}
			return result;
		}

#endregion

		/// <summary>
		/// Encryption state codes: 1 or 3 means RationItem names are encrypted, and 2 or 3 means
		/// ration2 amounts are encrypted. Only Fare tables are converted. Each part whose state
		/// differs is decrypted with the old setting and re-encrypted with the new one, then
		/// written back together with the state row in one transaction. Returns true only after
		/// commit.
		/// </summary>
		public bool DataEncryptData(int iDataEncrypt)
		{
			//如果状态不一致。需要调整数据
			bool iOk = false;
			// Kept so the finally block can restore the field if anything fails before commit.
			int iOldEncrypt = this.m_DataEncrypt;
			OleDbTransaction myTransaction = null;
			try
			{
				string mysql = "";
				TablesType tabType = this.oTabType;
				DataSet myDataSet = new DataSet();
				OleDbDataAdapter myoleDbA = null;
				List<OleDbDataAdapter> myListDataA = new List<OleDbDataAdapter>();
				if (tabType == TablesType.Null)
				{
					tabType = this.GetDBType();
				}

				if (tabType == TablesType.Fare)
				{
					DataRow dr;
					double vValue;
					int i;
					
					OleDbCommand myCmd;
					object ob;
					int n;
					this.DoOpenDB();

					// True when exactly one of the old and new states encrypts names. Example: old
					// 1, new 2 converts names (old encrypted, new plain) and also amounts (old
					// plain, new encrypted); old 3, new 1 leaves names alone.
					if ((this.m_DataEncrypt != 1 && this.m_DataEncrypt != 3) != ((iDataEncrypt == 1 || iDataEncrypt == 3) ? false : true))
					{
						//两个加密状态不一样，需要检查专业数据
						mysql = "select id,Name  from RationItem";
						
						myoleDbA = new OleDbDataAdapter(mysql, this.DBConn);
						if (myDataSet == null)
						{
							myDataSet = new DataSet();
						}
						
						myoleDbA.Fill(myDataSet, "ration1");
						myListDataA.Add(myoleDbA);
						DataColumn[] myKey = new DataColumn[1];
						myKey[0] = myDataSet.Tables["ration1"].Columns["id"];
						myDataSet.Tables["ration1"].PrimaryKey = myKey;	

						string vStr = "";
						foreach (DataRow drow in myDataSet.Tables["ration1"].Rows)
						{
							dr = drow;
							// The state row keeps the library's name in plain text.
							if (string.Compare(CTools.GetFieldString(dr["id"]), "state", true) == 0) continue;
							vStr = CTools.GetFieldString(dr["Name"]);
							if (this.m_DataEncrypt == 1 || this.m_DataEncrypt == 3)
							{
								// Values are first brought back to plain text under the old state,
								// so the new state is applied to clear values.
								vStr = cEncryption.Decrypt(vStr, this.OpenKeyCode);
							}

							if (iDataEncrypt == 1 || iDataEncrypt == 3)
							{
								dr["Name"] = cEncryption.Encrypt(vStr, this.OpenKeyCode);
							}
							else
							{


								dr["Name"] = vStr;
							}
						}
					}
					// The same comparison as for names, using codes 2 and 3 for the Amount column
					// of ration2.
					if ((this.m_DataEncrypt != 2 && this.m_DataEncrypt != 3) != ((iDataEncrypt == 2 || iDataEncrypt == 3) ? false : true))
					{
						 mysql = "select id,ResourceID,Amount  from ration2";
						myoleDbA = new OleDbDataAdapter(mysql, this.DBConn);
						
						
						myoleDbA.Fill(myDataSet, "ration2");
						myListDataA.Add(myoleDbA);
						DataColumn[] myKey = new DataColumn[1];
						myKey[0] = myDataSet.Tables["ration2"].Columns["id"];
						myDataSet.Tables["ration2"].PrimaryKey = myKey;
						vValue = 0.0;
						

						foreach (DataRow drow in myDataSet.Tables["ration2"].Rows)
						{
							dr = drow;
							 CTools.GetFieldString(dr["ResourceID"]);
							vValue = CTools.GetFieldDouble(dr["Amount"]);
							if (this.m_DataEncrypt == 2 || this.m_DataEncrypt == 3)
							{
								vValue = cEncryption.GetRevertValue(vValue, this.OpenKeyCode);
							}

							if (iDataEncrypt == 2 || iDataEncrypt == 3)
							{
								dr["Amount"] = cEncryption.GetEncryptValue(vValue, this.OpenKeyCode);
							}
							else
							{
								dr["Amount"] = vValue;
							}
						}
					}
					int vCount = 0;
					myTransaction = this.DBConn.BeginTransaction();
					{
						// Tables and adapters are added in the same order, one adapter per filled
						// table, so index i pairs each table with the adapter that filled it. If
						// neither part changed, the loop does nothing and only the state row is
						// written.
						for (i = 0; i < myDataSet.Tables.Count; i++)
						{
							myoleDbA = myListDataA[i];

							//CommandBuilder置于一个Connection 和 Transaction 实例的context中

							DataTable myTable = myDataSet.Tables[i];
							if (myTable != null)
							{
								// A command builder gives the adapter insert, update and delete
								// commands built from its select query; the select command is
								// bound to the open transaction before Update.
								new OleDbCommandBuilder(myoleDbA);
								myoleDbA.SelectCommand.Transaction = myTransaction;
								myoleDbA.SelectCommand.Connection = this.DBConn;
								vCount += myoleDbA.Update(myTable);
								myTable.AcceptChanges();
							}
						}
						// The new state is assigned before commit. If the state write fails, the
						// data is rolled back and the field gets its earlier value back.
						this.m_DataEncrypt = iDataEncrypt;
						//也应该把当前加密状态保存入库
						myCmd = new OleDbCommand();
						myCmd.Connection = this.DBConn;
						mysql = "select Name from RationItem where id = 'state'";
						myCmd.CommandText = mysql;
						myCmd.Transaction = myTransaction;
						// If the 'state' row exists, its Remark7 gets the new code; otherwise the
						// row is inserted with the table's name, or an empty string when the name
						// is null.
						ob = myCmd.ExecuteScalar();
						if (ob != null)
						{
							myCmd.CommandText = "update RationItem set Remark7 = '" + this.m_DataEncrypt.ToString() + "' where id = 'state'";
						}

						else
						{
							myCmd.CommandText = "Insert Into RationItem (id,name,Remark7) values('state',?,'" + this.m_DataEncrypt.ToString() + "')";
							myCmd.Parameters.AddWithValue("@name", this.name ?? "");
						}
						 n = myCmd.ExecuteNonQuery();
						myTransaction.Commit();
						iOk = true;
						return true;
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("加解密失败！\n" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;

			}
			finally
			{
				// When the method has not reached the end of the transaction, the field returns to
				// its earlier value and the database changes are rolled back.
				if (!iOk && myTransaction != null)
				{
					this.m_DataEncrypt = iOldEncrypt;
					myTransaction.Rollback();
				}
				// The connection is closed after the call unless the connection type is MDB
				// (compared without regard to case).
				if (string.Compare(this.ConnType, "MDB", true) !=0)
				{
					this.DoCloseDbConnection();
				}
				
			}
			// Reached when the table type is not Fare, so nothing is converted and the call
			// reports failure.
			return false;
		}

		/// <summary>
		/// With isLock true, an existing OpenKeyCode is kept as is. Otherwise it looks up the
		/// type-2 row for this name, inserts one if there is none, and stores the row ID as
		/// OpenKeyCode; a negative ID from the insert returns false. With isLock false, the row is
		/// deleted and the key is cleared.
		/// </summary>
		private bool method_19(bool isLock)
		{
			bool result;
			// Single quotes are doubled to fit inside the SQL literals below, e.g. O'Neil becomes
			// O''Neil.
			string safeName = (this.Name ?? "").Replace("'", "''");
			if (isLock)
			{
				if (!string.IsNullOrEmpty(this.OpenKeyCode))
				{
					result = true;
				}
				else
				{
					object myObj = base.mWebs.GetExecuteObj("select id from t_sys_LockFunctions where FunctionName = '" + safeName + "' and FunctionType = 2", false);
					if (myObj == null)
					{
						// The insert and the max(ID) query are sent as one batch; the value
						// returned is taken as the new row's ID.
						int iKeyCode = base.mWebs.DoInsert(new string[]
						{
							"Insert Into t_sys_LockFunctions (FunctionName,FunctionCode,FunctionType) values ('" + safeName + "','b.02',2) ",
							"select max(ID) from t_sys_LockFunctions"
						});
						if (iKeyCode < 0)
						{
							result = false;
							return result;
						}
						this.OpenKeyCode = iKeyCode.ToString();
					}
					else
					{
						this.OpenKeyCode = myObj.ToString();
					}
					result = true;
				}
			}
			else
			{
				base.mWebs.DoNonQuery("delete   t_sys_LockFunctions where FunctionName = '" + safeName + "' and FunctionType = 2", false);
				this.OpenKeyCode = "";
				result = true;
			}
			return result;
		}
		/// <summary>
		/// MemberwiseClone copies fields only, so reference fields such as lists, data sets and
		/// adapters are shared between the copy and the original.
		/// </summary>
		public object Clone()
		{
			return base.MemberwiseClone();
		}

		/// <summary>
		/// Property names are compared without regard to case, and the first public instance
		/// property that matches is read. No match or any exception gives null.
		/// </summary>
		public object GetPropertyValue(string vName)
		{
			try
			{
				PropertyInfo[] properties = base.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
				object result;
				if (properties == null)
				{
					result = null;
				}
				else
				{
					PropertyInfo propertyInfo = null;
					foreach (PropertyInfo current in properties)
					{
						propertyInfo = current;
						if (string.Compare(propertyInfo.Name, vName, true) == 0)
						{
							result = propertyInfo.GetValue(this, null);
							return result;
						}
					}
					result = null;
				}
				return result;
			}
			catch
			{
			}
			return null;
		}
		/// <summary>
		/// Each writable public property is set from the same-named property of OriTable, read
		/// through GetPropertyValue, so names match without regard to case. Read-only properties
		/// are skipped, and nothing happens when OriTable is null.
		/// </summary>
		public void RegainProperty(cDataTable OriTable)
		{
			if (OriTable != null)
			{
				PropertyInfo[] properties = base.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
				if (properties != null)
				{
					PropertyInfo[] array = properties;
					for (int i = 0; i < array.Length; i++)
					{
						PropertyInfo propertyInfo = array[i];
						if (propertyInfo.CanWrite)
						{
							Type propertyType = propertyInfo.PropertyType;
							propertyInfo.GetValue(this, null);
							object value = OriTable.GetPropertyValue(propertyInfo.Name);
							propertyInfo.SetValue(this, value, null);
						}
					}
				}
			}
		}




		[NonSerialized]
		private List<cRecord> list_4 = null;

		[NonSerialized]
		private List<cRecord> list_5 = null;

		private bool uOpenEarmark = false;

		private int MaxEarmarkID = 0;

		[NonSerialized]
		private DataTable dataTable_0 = null;

		private bool uOpenRuleTable = false;

		[NonSerialized]
		private DataTable dataTable_1 = null;

		private bool uOpenMatterTable = false;

		[NonSerialized]
		private DataTable dataTable_2 = null;

		[NonSerialized]
		private List<cBranch> list_6 = null;

		[NonSerialized]
		private DataTable dataTable_3 = null;

		[NonSerialized]
		private OleDbDataAdapter oleDbDataAdapter_0 = null;

		[NonSerialized]
		private List<cBranch> list_7 = null;

		private string sWebInfoPriceTab = "";

		[NonSerialized]
		private cValidFloor cValidFloor_1 = null;

		[NonSerialized]
		private cDBCost cDBCost_0 = null;

		
	}
}
