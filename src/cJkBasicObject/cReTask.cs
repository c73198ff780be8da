/*
 * Describes one resource row of a sub-item through a small set of backing fields, each reached by
 * many alias properties and methods. The resource code in mRefID and the resource object in
 * mResObj are kept linked: assigning a resource copies its ID into the code, and changing the code
 * through ref_ID or any alias drops the object. The object is not serialized, so after a round
 * trip only the code survives and the resource must be found again, which CalculateResu also
 * forces. Group rows hold their sub rows in SubReTask, and ᜈ copies a row shallowly.
 */
using System;
using System.Collections.Generic;

namespace cJkBasicObject
{
    /// <summary>
    /// 子目（定额）的资源行：资源编码、含量、系数、类型、属性与资源对象
    /// </summary>
    [Serializable]
    public class cReTask
    {
        /// <summary>
        /// Row ID, read and written by ID, sID, ᜋ and SetReID. It is distinct from the resource
        /// code in mRefID.
        /// </summary>
        public string ReID = "";
        public string Intro = "";
        public string ParentReID = "";
        public string Kind = "";
        /// <summary>
        /// Set through set_sXH. The ItemID property below is the resource code, not this field.
        /// </summary>
        public string p_ItemID = "";
        /// <summary>
        /// Current amount, while Num1 keeps the original; only the 创建时间 setter writes both at once.
        /// </summary>
        public double Amount = 0;
        public double Num1 = 0;
        /// <summary>
        /// Defaults to 1, so GetUnitPrice equals Amount until a factor is set; Amount 2.5 and
        /// Modulus 1.2 give 3.0.
        /// </summary>
        public double Modulus = 1;
        public double mPlusValue = 0;
        public int RType = 0;
        public int Attrib = 0;
        public int CalFlag = 0;
        public int p_Level = 0;
        public bool IsDel = false;
        public bool Supplement = false;
        public bool mIsAdmin = false;
        public bool bModulus = false;
        /// <summary>
        /// Cost defaults to true; every other flag starts false.
        /// </summary>
        public bool Cost = true;
        public bool Zero = false;
        /// <summary>组（类型20-23）的下级资源行</summary>
        public List<cReTask> SubReTask = null;
        /// <summary>资源对象；设置时行的资源编码随之改为它的编码</summary>
        public cResource AppResource { get { return mResObj; } set { mResObj = value; if (value != null) mRefID = value.ID; } }
        /// <summary>
        /// Not serialized, so a deserialized row has no resource object while mRefID, a normal
        /// field, keeps the code. The AppResource setter writes mRefID directly rather than through
        /// ref_ID, so the object it has just stored is not cleared again.
        /// </summary>
        [NonSerialized] private cResource mResObj = null;

        // 行号
        public string ID { get { return ReID; } set { ReID = value; } }
        public string sID { get { return ReID; } set { ReID = value; } }
        public string ᜋ() { return ReID; }
        public void SetReID(string value) { ReID = value; }
        /// <summary>
        /// set_sXH writes p_ItemID, not the row ID.
        /// </summary>
        public void set_sXH(string value) { p_ItemID = value; }
        // 资源编码（也是费用键 FM_/FR_/FD_ 的后缀）；换了编码，原资源对象作废
        private string mRefID = "";
        /// <summary>
        /// Null is stored as "". Setting the same code again keeps the object: "R1" to "R1" keeps
        /// it, "R1" to "R2" clears it.
        /// </summary>
        public string ref_ID { get { return mRefID; } set { if (value != mRefID) mResObj = null; mRefID = value ?? ""; } }
        /// <summary>
        /// Every alias down to set_sTolResCode goes through ref_ID, so each one clears the resource
        /// object when the code changes.
        /// </summary>
        public string RscID { get { return ref_ID; } set { ref_ID = value; } }
        public string NowStoreID { get { return ref_ID; } set { ref_ID = value; } }
        public string mReResID { get { return ref_ID; } set { ref_ID = value; } }
        public string ReResU { get { return ref_ID; } set { ref_ID = value; } }
        public string ReResID { get { return ref_ID; } set { ref_ID = value; } }
        public string mReResU { get { return ref_ID; } set { ref_ID = value; } }
        public string CodeID { get { return ref_ID; } set { ref_ID = value; } }
        public string ResouCode { get { return ref_ID; } set { ref_ID = value; } }
        public string ResourceCode { get { return ref_ID; } set { ref_ID = value; } }
        public string TaskNumber { get { return ref_ID; } set { ref_ID = value; } }
        public string ObjectID { get { return ref_ID; } set { ref_ID = value; } }
        public string RID { get { return ref_ID; } set { ref_ID = value; } }
        /// <summary>
        /// ItemID is the resource code, not p_ItemID.
        /// </summary>
        public string ItemID { get { return ref_ID; } set { ref_ID = value; } }
        public string RefTaskID { get { return ref_ID; } set { ref_ID = value; } }
        public string eTask { get { return ref_ID; } set { ref_ID = value; } }
        public string p_Code { get { return ref_ID; } set { ref_ID = value; } }
        public void SetRef_ID(string value) { ref_ID = value; }
        /// <summary>
        /// GetReID returns the resource code, not ReID.
        /// </summary>
        public string GetReID() { return ref_ID; }
        public string GetResNumber() { return ref_ID; }
        public string get_sResCode() { return ref_ID; }
        public void set_sResCode(string value) { ref_ID = value; }
        public void set_sTolResCode(string value) { ref_ID = value; }
        // 原资源编码
        public string OriAID { get { return Intro; } set { Intro = value; } }
        /// <summary>
        /// Like OriAID, this reads and writes Intro.
        /// </summary>
        public string 工料机ID { get { return Intro; } set { Intro = value; } }
        public void SetIntro(string value) { Intro = value; }
        public string GetRNumber() { return Intro; }
        public void set_sReplaceCode(string value) { Intro = value; }
        // 上级行
        public string mReParentReId { get { return ParentReID; } set { ParentReID = value; } }
        public string GetParentReID() { return ParentReID; }
        public void SetParentReID(string value) { ParentReID = value; }
        // 含量（消耗量）
        /// <summary>库中的含量：同时是原含量</summary>
        public double 创建时间 { get { return Amount; } set { Amount = value; Num1 = value; } }
        /// <summary>
        /// These setters change only Amount, so Num1 keeps its value, unlike with the 创建时间 setter.
        /// </summary>
        public double ConLoss { get { return Amount; } set { Amount = value; } }
        public double mFactorNum { get { return Amount; } set { Amount = value; } }
        public double ChangeFValue { get { return Amount; } set { Amount = value; } }
        public double p_Num { get { return Amount; } set { Amount = value; } }
        public double tempQuota { get { return Amount; } set { Amount = value; } }
        public double ResRate { get { return Amount; } set { Amount = value; } }
        public double Basis { get { return Amount; } set { Amount = value; } }
        public double ShortUsage { get { return Amount; } set { Amount = value; } }
        public double get_dQuantity() { return Amount; }
        public void set_dQuantity(double value) { Amount = value; }
        public double GetDQuantity() { return Amount; }
        public void SetDQuantity(double value) { Amount = value; }
        // 原含量
        public double OrgConLoss { get { return Num1; } set { Num1 = value; } }
        public double GetNum1() { return Num1; }
        public void SetNum1(double value) { Num1 = value; }
        // 系数
        public double ReducMd { get { return Modulus; } set { Modulus = value; } }
        public double ConverType { get { return Modulus; } set { Modulus = value; } }
        public double mReFactorNum { get { return Modulus; } set { Modulus = value; } }
        public double Measurement { get { return Modulus; } set { Modulus = value; } }
        public double GetModulus() { return Modulus; }
        public void SetModulus(double value) { Modulus = value; }
        // 类型：20-23 组，11-19、111-113 按比例
        public int ResType { get { return RType; } set { RType = value; } }
        public int fgType { get { return RType; } set { RType = value; } }
        public int mRtSort { get { return RType; } set { RType = value; } }
        public int RtModuType { get { return RType; } set { RType = value; } }
        public void SetRType(int value) { RType = value; }
        public int GetResType() { return RType; }
        // 属性：5以上不计（5 清零，6 删除原资源）
        public int mContain { get { return Attrib; } set { Attrib = value; } }
        public int AdjustState { get { return Attrib; } set { Attrib = value; } }
        public int AppType { get { return Attrib; } set { Attrib = value; } }
        public int iThisLevel { get { return Attrib; } set { Attrib = value; } }
        public int GetAttrib() { return Attrib; }
        public void SetAttrib(int value) { Attrib = value; }
        public int ItStatusID() { return Attrib; }
        // 删除
        public bool IsDele { get { return IsDel; } set { IsDel = value; } }
        /// <summary>
        /// IsDelete and IsRemoved read and write IsDel, as IsDele does.
        /// </summary>
        public bool IsDelete { get { return IsDel; } set { IsDel = value; } }
        public bool IsRemoved { get { return IsDel; } set { IsDel = value; } }
        public bool bValid { get { return IsDel; } set { IsDel = value; } }
        public bool GetIhave() { return IsDel; }
        // 下级行
        public List<cReTask> mReTasks { get { return SubReTask; } set { SubReTask = value; } }
        /// <summary>
        /// These share the one SubReTask list, and assigning through any of them replaces it for
        /// all.
        /// </summary>
        public List<cReTask> EffectMap { get { return SubReTask; } set { SubReTask = value; } }
        public List<cReTask> ResAttr { get { return SubReTask; } set { SubReTask = value; } }
        public List<cReTask> GetSubReTask() { return SubReTask; }
        public void SetSubReTask(List<cReTask> value) { SubReTask = value; }
        // 资源对象
        public cResource mResource { get { return AppResource; } set { AppResource = value; } }
        // The resource SetRtModulus resolved for the row when it set a factor (its own link, not AppResource).
        public cResource TermObj { get; set; }
        /// <summary>
        /// These setters go through AppResource, so assigning a resource also sets the resource
        /// code; assigning null leaves the code as it was.
        /// </summary>
        public cResource ResouDesc { get { return AppResource; } set { AppResource = value; } }
        public cResource reSource { get { return AppResource; } set { AppResource = value; } }
        public cResource p_cResource { get { return AppResource; } set { AppResource = value; } }
        public cResource p_VirCode { get { return AppResource; } set { AppResource = value; } }
        /// <summary>
        /// bondRbondQu returns AppResource, and SetbondRbondQu assigns it with the same code
        /// update.
        /// </summary>
        public cResource bondRbondQu() { return AppResource; }
        public void SetbondRbondQu(cResource value) { AppResource = value; }
        public cResource GetResource() { return AppResource; }
        public void SetResource(cResource value) { AppResource = value; }
        public void set_tolResItem(cResource value) { AppResource = value; }

        /// <summary>每单位子目的资源量：含量×系数</summary>
        public double GetUnitPrice() { return Amount * Modulus; }
        /// <summary>含量已在 GetUnitPrice 中，此处为量的倍数</summary>
        public double ItValue() { return 1; }
        /// <summary>资源系数（资源的 FiveModus，未设时为1）</summary>
        public double ResCoefficient() { return (AppResource != null && AppResource.FiveModus > 0) ? AppResource.FiveModus : 1; }
        /// <summary>
        /// Only CalFlag returns to 0; amount, factor and resource stay as they are.
        /// </summary>
        public void ResetFact() { CalFlag = 0; }
        /// <summary>断开原工程的资源对象，由目标工程重新取得</summary>
        public void CalculateResu() { AppResource = null; }
        /// <summary>
        /// The shallow copy shares SubReTask, the resource object and TermObj with the source, so
        /// editing the sub rows of one edits the other. Value fields and the codes are independent.
        /// </summary>
        public cReTask ᜈ() { return (cReTask)MemberwiseClone(); }
    }
}
