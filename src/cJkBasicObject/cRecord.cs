/*
 * Holds one library entry as plain public fields, with many alias properties and setter methods
 * that each read or write one of those fields. Code falls back to ID until a separate code is set,
 * and SaveID falls back to ID until StateID holds a new code, so callers can read either one
 * without checking which field was filled. CopyTOToTask copies the effective code, name and unit
 * into a cTask.
 */
using System;
using System.Collections.Generic;

namespace cJkBasicObject
{
    /// <summary>
    /// 库记录：定额、清单或资源库中的一条子目（RationItem、BillItem、resource 行）
    /// </summary>
    [Serializable]
    public class cRecord
    {
        public string ID = "";
        /// <summary>
        /// SetReferenceCode is the setter for OldID; nothing else in this class reads or writes it.
        /// </summary>
        public string OldID = "";
        /// <summary>
        /// StateID holds a pending new code set by SetNewCode; while it is non-empty, SaveID
        /// returns it instead of ID.
        /// </summary>
        public string StateID = "";
        public string Name = "";
        public string Unit = "";
        public string PYCODE = "";
        public string Parent = "";
        public string TabCode = "";
        public string StandardID = "";
        public string BeWrite = "";
        public string Matter = "";
        public string CountRule = "";
        public string Remark3 = "";
        public string Remark4 = "";
        public string Remark5 = "";
        public string Remark7 = "";
        public string Key = "";
        public string PHBCode = "";
        public string OrderKey = "";
        public int OrderNum = 0;
        public int SType = 0;
        public int State = 0;
        public bool IsPlus = false;
        public bool IsDelete = false;
        public bool IsEdit = false;
        public bool HasTaskChange = false;
        public bool BoqPreDeleted = false;
        public double Price = 0;
        public double MartPrice = 0;
        public double PerTax = 0;
        public double NTaxPrice = 0;
        public double WkFare = 0;
        public double StFare = 0;
        public double MaFare = 0;
        public double OtherFare = 0;
        public double DirectFare = 0;
        public double QuotaUnitFare = 0;
        public double QuotaLabourFee = 0;
        public double QuotaMaterialFee = 0;
        public double QuotaMachineFee = 0;
        public double StdUnitFare = 0;
        public tsIndexType NodeType = tsIndexType.stUnknow;
        /// <summary>定额组成资源行</summary>
        public List<cReTask> resources = null;
        /// <summary>清单特征（标识符）</summary>
        public List<cEarmark> BwChild = null;
        /// <summary>
        /// mCode stays empty until Code is assigned, and while it is empty Code reads through to
        /// ID. With ID "A1" and mCode empty, Code is "A1"; after SetCode("B2"), Code is "B2" and ID
        /// is still "A1". Assigning an empty string or null brings the fallback back.
        /// </summary>
        private string mCode = "";

        /// <summary>编码：未单独设置时即 ID</summary>
        public string Code { get { return string.IsNullOrEmpty(mCode) ? ID : mCode; } set { mCode = value; } }
        /// <summary>
        /// sKey, SetCode and GetRecordCode all go through Code, so they see the same ID fallback
        /// and write only mCode, never ID.
        /// </summary>
        public string sKey { get { return Code; } set { Code = value; } }
        public void SetCode(string value) { Code = value; }
        public string GetRecordCode() { return Code; }
        public void SetID(string value) { ID = value; }
        /// <summary>
        /// sID, factID and ResGUID write ID directly, so while mCode is empty they also change what
        /// Code returns.
        /// </summary>
        public string sID { get { return ID; } set { ID = value; } }
        public string factID { get { return ID; } set { ID = value; } }
        public string ResGUID { get { return ID; } set { ID = value; } }
        /// <summary>保存用的编码：有待改的新编码（StateID）时用它</summary>
        public string SaveID { get { return string.IsNullOrEmpty(StateID) ? ID : StateID; } }
        public void SetReferenceCode(string value) { OldID = value; }
        public void SetNewCode(string value) { StateID = value; }
        public string sValue { get { return Name; } set { Name = value; } }
        public void SetName(string value) { Name = value; }
        public void SetRecordName(string value) { Name = value; }
        public string GetRecordName() { return Name; }
        public void SetUnit(string value) { Unit = value; }
        /// <summary>
        /// Parent is stored as text, so the integer is converted with ToString; 12 becomes "12".
        /// </summary>
        public void SetParent(int value) { Parent = value.ToString(); }
        public void SetPrice(double value) { Price = value; }
        public double gSizeMoney { get { return Price; } set { Price = value; } }
        public int GetOrderNum() { return OrderNum; }
        public void SetOrder(int value) { OrderNum = value; }
        /// <summary>
        /// This overload takes a string and writes OrderKey, not OrderNum; the argument type
        /// decides which field changes.
        /// </summary>
        public void SetOrder(string value) { OrderKey = value; }
        public bool IsDeleted { get { return IsDelete; } set { IsDelete = value; } }
        /// <summary>
        /// eStatusMark and ProcessIndex both alias BeWrite, so writing either one overwrites the
        /// other.
        /// </summary>
        public string eStatusMark { get { return BeWrite; } set { BeWrite = value; } }
        public string ProcessIndex { get { return BeWrite; } set { BeWrite = value; } }

        /// <summary>以本记录的编码、名称、单位建立子目</summary>
        public void CopyTOToTask(cTask aTask)
        {
            // A null task is ignored instead of throwing.
            if (aTask == null) return;
            // Code is used rather than ID, so a separately set code takes priority over the ID
            // fallback.
            aTask.ID = Code;
            aTask.Name = Name;
            aTask.Unit = Unit;
        }
    }
}
