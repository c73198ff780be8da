/*
 * Holds one feature row with its mark name, match text, exclusions and status. Its accessors are
 * aliases over a few fields: Code over EarmarkID, MarkName and eNewMark over eMark, Name over
 * sEarMark and Spec over Description. Because of this, writing through any alias changes the field
 * behind it.
 */
using System;

namespace cJkBasicObject
{
    /// <summary>
    /// 清单特征（标识符）：特征名、标识文本、同义词与排除词、状态
    /// </summary>
    [Serializable]
    public class cEarmark
    {
        public int ID = 0;
        // null until stored: UpdateSysBeWrite numbers a new one max+1.
        public string EarmarkID = null;
        /// <summary>特征名（BeWrite、WorkMark、RuleMark 文本）</summary>
        public string eMark = "";
        /// <summary>标识文本，用于与名称匹配</summary>
        public string sEarMark = "";
        public string Description = "";
        public string Exclusion = "";
        public string Unit = "";
        public string optionaValue = "";
        public bool Delete = false;
        public bool IsChoose = false;
        public int eStatus = 0;
        public int eOldeStatus = 0;
        public int eObjNumber = 0;

        /// <summary>
        /// Code, GetEarmarkID and SetEarmarkID share EarmarkID, so Code stays null until an ID is
        /// assigned.
        /// </summary>
        public string Code { get { return EarmarkID; } set { EarmarkID = value; } }
        public string GetEarmarkID() { return EarmarkID; }
        public void SetEarmarkID(string value) { EarmarkID = value; }
        public string MarkName { get { return eMark; } set { eMark = value; } }
        /// <summary>
        /// MarkName, eNewMark, GetMark and SetMark all read or write the same eMark.
        /// </summary>
        public string eNewMark { get { return eMark; } set { eMark = value; } }
        public string GetMark() { return eMark; }
        public void SetMark(string value) { eMark = value; }
        public bool GetDelete() { return Delete; }
        /// <summary>
        /// Name is the match text sEarMark, and Spec is Description.
        /// </summary>
        public string Name { get { return sEarMark; } set { sEarMark = value; } }
        public string Spec { get { return Description; } set { Description = value; } }
    }
}
