/*
 * Holds one labour, material or machine resource as public fields, with many alias properties and
 * get/set methods mapping onto them, chiefly ID, mResBaseID, Name, Unit, SType, MartPrice and
 * RationPrice. Category checks and the range filter ᜊ(string, int) classify the resource from
 * SType, several flags and the composition list ReTasks. Per-term prices live in
 * fResouceTermValues. GetBudgetTerm creates that list lazily and finds terms case-insensitively by
 * term ID; StepRefPrice writes through it, and so does ᜊ(double) when a current term is set.
 * ResetRefValueAllType and ClearTermChild clear it. CopyCTo duplicates the resource with new
 * lists, so adding or removing rows or term values on the copy stays separate.
 */
using System;
using System.Collections.Generic;

namespace cJkBasicObject
{
    /// <summary>
    /// 资源（人材机）：单位工程或资源库中的一条资源，含编码、名称、单位、类别、各种价格与配合比组成
    /// </summary>
    [Serializable]
    public class cResource
    {
        /// <summary>
        /// ID is the main code. Most code aliases below (Code, ResID, ItemID and others) read and
        /// write this one field, and both mResBaseID and IsProGyForRtOwner derive values from it.
        /// </summary>
        public string ID = "";
        /// <summary>
        /// ShowID is a separate displayed code, reached through FactID, SetShowID and
        /// GetStandardindex; changing it leaves ID untouched.
        /// </summary>
        public string ShowID = "";
        public string Name = "";
        public string Unit = "";
        public string Standard = "";
        public string RStandard1 = "";
        public string StandardID = "";
        public string Intro = "";
        public string Produce = "";
        public string vMark = "";
        public string ConstructionSpecialty = "";
        public string Specialty = "";
        public string RaUnit = "";
        /// <summary>
        /// FareVariable is the semicolon-separated text that ParseFareVariable tidies.
        /// </summary>
        public string FareVariable = null;
        public string ProcessIndex = "";
        /// <summary>
        /// TermID names the current term; when it is non-empty, ᜊ(double) mirrors a new market
        /// price into that term's record.
        /// </summary>
        public string TermID = "";
        public string p_NewCode = "";
        /// <summary>库编码（派生资源的基准编码），空时读作本编码"."之前的部分（00001.1 的库编码为 00001）</summary>
        public string mResBaseID { get { return string.IsNullOrEmpty(m_ResBaseID) ? (ID ?? "").Split('.')[0] : m_ResBaseID; } set { m_ResBaseID = value; } }
        /// <summary>
        /// While m_ResBaseID is empty, mResBaseID returns the part of ID before the first dot, and
        /// a null ID is read as empty. ID "00002" has no dot and returns "00002", and "A.B.C"
        /// returns "A". Setting an empty value restores this fallback.
        /// </summary>
        private string m_ResBaseID = "";
        public int SType = 0;
        public int Parent = 0;
        public int ShtSortID = 0;
        public int TaxD = 0;
        public int FiveCode = 0;
        public int SortID = 0;
        public int ProvidID = 0;
        public int vBackColor = 0;
        public int mContain = 0;
        /// <summary>
        /// mPriceTName selects the price that ResSTRate returns: 0 gives MartPrice, and any other
        /// value gives GyPrice.
        /// </summary>
        public int mPriceTName = 0;
        public int IsProPlace = 0;
        public int ParState = 0;
        public int SaveState = 0;
        /// <summary>
        /// ModifyInfo raises WillSave from 0 to 1 when a modification is recorded; a nonzero value
        /// set earlier is kept.
        /// </summary>
        public int WillSave = 0;
        public int Precision = 2;
        public int ModifyStamp = 0;
        public double MartPrice = 0;
        public double RationPrice = 0;
        public double OriginalPrice = 0;
        public double ConsultPrice = 0;
        public double GyPrice = 0;
        public double TaxDPrice = 0;
        public double PerTax = 0;
        public double Price = 0;
        public double Amount = 0;
        public double FiveModus = 0;
        public bool gPerTax = false;
        public bool Mark1 = false;
        public bool IsAppraise = false;
        public bool isowner = false;
        public bool MainR = false;
        public bool IsPlus = false;
        public bool BlnPrint = false;
        public bool IsCalComprehensive = false;
        public bool IsDelete = false;
        public bool IsNew = false;
        public bool IsInvalid = false;
        public bool mIsProdPlaceCalculate = false;
        public bool ModifyState = false;
        public bool OnlyBasePrice = false;
        public bool TacSupply = false;
        public bool IsUnitSameWithYs = false;
        /// <summary>配合比（组成）明细</summary>
        public List<cReTask> ReTasks = null;
        /// <summary>各期（阶段）价格与数量</summary>
        public List<cResouceTerm> fResouceTermValues = null;

        // 编码
        public string LObjectID { get { return ID; } set { ID = value; } }
        /// <summary>
        /// Every code alias from here to ItUser reads and writes ID.
        /// </summary>
        public string ERPStoreID { get { return ID; } set { ID = value; } }
        public string ResID { get { return ID; } set { ID = value; } }
        public string Code { get { return ID; } set { ID = value; } }
        public string ItemID { get { return ID; } set { ID = value; } }
        public string p_Code { get { return ID; } set { ID = value; } }
        public string ReResU { get { return ID; } set { ID = value; } }
        public string get_sWbs() { return ID; }
        public void set_sWbs(string value) { ID = value; }
        public string ItUser() { return ID; }
        public void SetShowID(string value) { ShowID = value; }
        /// <summary>
        /// Unlike the aliases above, FactID maps to ShowID.
        /// </summary>
        public string FactID { get { return ShowID; } set { ShowID = value; } }
        // 库编码
        public string GetResBaseID() { return mResBaseID; }
        public void SetResBaseID(string value) { mResBaseID = value; }
        public string 钢材系数 { get { return GetResBaseID(); } }
        public string SourceCode { get { return mResBaseID; } set { mResBaseID = value; } }
        public string get_sGb() { return mResBaseID; }
        public void set_sGb(string value) { mResBaseID = value; }
        // 名称、单位、规格
        public string ResName { get { return Name; } set { Name = value; } }
        public string 工料机名称 { get { return Name; } set { Name = value; } }
        public void SetName(string value) { Name = value; }
        public void set_sMc(string value) { Name = value; }
        public string StrUnit { get { return Unit; } set { Unit = value; } }
        public string UnitName { get { return Unit; } set { Unit = value; } }
        public string GetUnit() { return Unit; }
        public void set_sMeoUnit(string value) { Unit = value; }
        public string RStandard { get { return Standard; } set { Standard = value; } }
        public string Formula { get { return Standard; } set { Standard = value; } }
        public string GetStandard() { return Standard; }
        // 类别：0人工 1材料 2机械 3主材 6、7混凝土 8、9砂浆 10其它
        public int pStype { get { return SType; } set { SType = value; } }
        public int AppType { get { return SType; } set { SType = value; } }
        public int RChildType { get { return SType; } set { SType = value; } }
        public int mType { get { return SType; } set { SType = value; } }
        public int ResouceType { get { return SType; } set { SType = value; } }
        public int ResTypeIndex { get { return SType; } set { SType = value; } }
        public void SetSType(int value) { SType = value; }
        public int GetNodeType() { return SType; }
        public int get_iItemType() { return SType; }
        public void set_iItemType(int value) { SType = value; }
        /// <summary>
        /// IsConcrete and IsMarti cover the category pairs 6/7 and 8/9. The range filter reuses
        /// them for its combined concrete and mortar ranges.
        /// </summary>
        public bool IsConcrete { get { return SType == 6 || SType == 7; } }
        public bool IsMarti { get { return SType == 8 || SType == 9; } }
        public bool IsLaworMachine(bool bUnit) { return SType == 0 || SType == 2; }
        public bool IsCondition() { return SType == 10; }
        /// <summary>
        /// IsAFL and IsEquipment both report mIsProdPlaceCalculate, which the range filter treats
        /// as the equipment (SB) flag and excludes from CL.
        /// </summary>
        public bool IsAFL() { return mIsProdPlaceCalculate; }
        public bool IsEquipment() { return IsAFL(); }
        public bool NeedDistinguish() { return !string.IsNullOrEmpty(RStandard1); }
        /// <summary>
        /// Returns 1 only for a machine (SType 2) whose unit equals "台班" under an ordinal,
        /// case-sensitive comparison; every other resource, including machines with another unit,
        /// gets 0.
        /// </summary>
        public int GetCalMethod(bool bMachine) { return (SType == 2 && Unit == "台班") ? 1 : 0; }
        public int GetMaterialType() { return SortID; }
        public int SortMark { get { return SortID; } set { SortID = value; } }
        public int GetShtSortID() { return ShtSortID; }
        public int GetParent() { return Parent; }
        public void SetParent(int value) { Parent = value; }
        // 税
        public int GetTaxD() { return TaxD; }
        public void SetTaxD(int value) { TaxD = value; }
        public void SetPerTax(double value) { PerTax = value; }
        public bool GetPerTax() { return gPerTax; }
        public void SetPerTax(bool value) { gPerTax = value; }
        /// <summary>
        /// NTaxPrice, IsUse and mIsUse all alias TaxDPrice, so a write through any one of them
        /// changes what the other two read.
        /// </summary>
        public double NTaxPrice { get { return TaxDPrice; } set { TaxDPrice = value; } }
        public double IsUse { get { return TaxDPrice; } set { TaxDPrice = value; } }
        public double mIsUse { get { return TaxDPrice; } set { TaxDPrice = value; } }
        public void SetTaxDPrice(double value) { TaxDPrice = value; }
        public int GetFiveCode() { return FiveCode; }
        public void SetFiveCode(int value) { FiveCode = value; }
        // 价格：市场价、定额价、原价、协商价、供应价
        public double vMateValue { get { return MartPrice; } set { MartPrice = value; } }
        public double ResRate { get { return MartPrice; } set { MartPrice = value; } }
        public double Final { get { return MartPrice; } set { MartPrice = value; } }
        public double mYsj { get { return MartPrice; } set { MartPrice = value; } }
        public double get_dUnitryPrice() { return MartPrice; }
        public void set_dUnitryPrice(double value) { MartPrice = value; }
        /// <summary>
        /// From here to set_dLaborRate, every member reads or writes RationPrice, the price that
        /// GetCost and the default type of ValueFormat read.
        /// </summary>
        public double ActuValue { get { return RationPrice; } set { RationPrice = value; } }
        public double ResWTRate { get { return RationPrice; } set { RationPrice = value; } }
        public double ResWTCost { get { return RationPrice; } set { RationPrice = value; } }
        public double FinMatP { get { return RationPrice; } set { RationPrice = value; } }
        public double mQmfy { get { return RationPrice; } set { RationPrice = value; } }
        public double p_RawUnitPrice { get { return RationPrice; } set { RationPrice = value; } }
        public void SetRationPrice(double value) { RationPrice = value; }
        public void set_dLaborRate(double value) { RationPrice = value; }
        public double GetOriginalPrice() { return OriginalPrice; }
        public void SetOriginalPrice(double value) { OriginalPrice = value; }
        public double GetConsultPrice() { return ConsultPrice; }
        public double mXsj { get { return GyPrice; } set { GyPrice = value; } }
        /// <summary>标准价：价格类型0取市场价，否则取供应价</summary>
        public double ResSTRate { get { return mPriceTName == 0 ? MartPrice : GyPrice; } }
        /// <summary>市场价；有当前期时同时记为该期价格</summary>
        public void ᜊ(double value)
        {
            // MartPrice is set first. If a current term is set, GetBudgetTerm is called with
            // bCreate true to find or create that term, so the price is mirrored there. A term
            // created this way also starts from MartPrice, which already holds the same value.
            // With TermID empty, only MartPrice changes.
            MartPrice = value;
            if (!string.IsNullOrEmpty(TermID)) GetBudgetTerm(TermID, true).p_UnitPrice = value;
        }
        /// <summary>价格：0定额价，1市场价，2供应价，3原价，按小数位取舍</summary>
        public double ValueFormat(int iType = 0, int iDigits = 6)
        {
            // iType 1, 2 and 3 pick the market, supply and original price; 0 and any other value
            // fall back to RationPrice.
            double d = iType == 1 ? MartPrice : iType == 2 ? GyPrice : iType == 3 ? OriginalPrice : RationPrice;
            // AwayFromZero rounds halves outward: 2.5 with 0 digits gives 3 instead of 2, and -1.5
            // gives -2.
            return Math.Round(d, iDigits, MidpointRounding.AwayFromZero);
        }
        // 标志
        public bool mOwnerRes { get { return isowner; } set { isowner = value; } }
        public bool IsMainMeasures { get { return MainR; } set { MainR = value; } }
        public void set_bMainRes(bool value) { MainR = value; }
        public bool GetIsPlus() { return IsPlus; }
        public bool GetIsCalComprehensive() { return IsCalComprehensive; }
        public bool IsJr { get { return IsCalComprehensive; } set { IsCalComprehensive = value; } }
        public void SetIsCalComprehensive(bool value) { IsCalComprehensive = value; }
        public bool IsDele { get { return IsDelete; } set { IsDelete = value; } }
        public void SetIsDelete(bool value) { IsDelete = value; }
        public bool GetIsNew() { return IsNew; }
        public bool get_bTacSupply() { return TacSupply; }
        public void set_bTacSupply(bool value) { TacSupply = value; }
        /// <summary>
        /// True when the chosen price is nonzero: bMarket true tests MartPrice, and false tests
        /// Price.
        /// </summary>
        public bool GetOnlyBasePrice(bool bMarket) { return (bMarket ? MartPrice : Price) != 0; }
        /// <summary>true：按子目单价计（编码以!开头的虚拟资源）；false：甲供（业主）资源</summary>
        public bool IsProGyForRtOwner(bool bTaskPrice) { return bTaskPrice ? ID.StartsWith("!") : isowner; }
        /// <summary>
        /// ᜍ forwards to IsProGyForRtOwner. With bTaskPrice true, only the code text matters, so an
        /// ID starting with "!" counts whatever isowner holds; with false, only isowner matters.
        /// </summary>
        public bool ᜍ(bool bTaskPrice) { return IsProGyForRtOwner(bTaskPrice); }
        // 其它值
        public string GetProduce() { return Produce; }
        public int GetProvidID() { return ProvidID; }
        public string GetMark() { return vMark; }
        public int GetBackColor() { return vBackColor; }
        public double GetAmount() { return Amount; }
        public double p_FareAmount { get { return Amount; } set { Amount = value; } }
        /// <summary>配合比组成文本（PHBPart）："编码:含量,原编码(同编码为s)[,原含量];..."</summary>
        public string __ndd235c913ad50da834ff0bb6()
        {
            // With no composition rows, the stored ConstructionSpecialty text is returned
            // unchanged, so previously loaded text is kept until rows exist.
            if (ReTasks == null || ReTasks.Count == 0) return ConstructionSpecialty;
            // Each row becomes ref_ID:Amount,origin, and rows are joined by ";". The origin is "s"
            // when Intro equals ref_ID and Intro otherwise, and Num1 is appended only when it is
            // nonzero and differs from Amount. A row with ref_ID "R1", Amount 0.5, Intro "R1" and
            // Num1 0.6 gives "R1:0.5,s,0.6". Numbers use the current culture's default
            // double-to-string conversion.
            return string.Join(";", ReTasks.ConvertAll(r => r.ref_ID + ":" + r.Amount + "," + (r.Intro == r.ref_ID ? "s" : r.Intro) + (r.Num1 != 0 && r.Num1 != r.Amount ? "," + r.Num1 : "")));
        }
        /// <summary>
        /// SetTermID only records the current term; no term record exists until a price is written
        /// through ᜊ(double) or GetBudgetTerm is called.
        /// </summary>
        public void SetTermID(string value) { TermID = value; }
        public int Contain { get { return mContain; } set { mContain = value; } }
        public void SetWillSave(int value) { WillSave = value; }
        public bool STJ = false;
        public bool IsSTJ() { return STJ; }
        public void SetSTJ(bool value) { STJ = value; }
        // 交换文件（TPS、湖南XML）用的名称
        public string GetID() { return ID; }
        public void SetID(string value) { ID = value; }
        public string ResouceID { get { return ID; } set { ID = value; } }
        public string GetNumber() { return ID; }
        public string GetStandardindex() { return ShowID; }
        public string GetDescrip() { return Name; }
        public string GetRemark() { return Intro; }
        public int Class() { return SType; }
        public int SCType { get { return ShtSortID; } set { ShtSortID = value; } }
        public double GetPrice() { return MartPrice; }
        public double GetCost() { return RationPrice; }
        public double GetCityTaxRate() { return PerTax; }
        public double GetCityprice() { return TaxDPrice; }
        public bool Main() { return MainR; }
        public bool GetMaterialToHaveBuilt() { return MainR; }
        /// <summary>
        /// IsCompute, GetZOrDH, PriceFactorChanged and ExchangeInherit all use Mark1, the same flag
        /// that the ZG range tests; setting one changes them all.
        /// </summary>
        public bool IsCompute { get { return Mark1; } set { Mark1 = value; } }
        public bool GetZOrDH() { return Mark1; }
        public bool PriceFactorChanged { get { return Mark1; } set { Mark1 = value; } }
        public bool ExchangeInherit() { return Mark1; }
        public bool GetConstructionMaterialAppliances() { return isowner; }
        /// <summary>
        /// RateFactorChanged writes isowner, the owner-supply flag used by IsProGyForRtOwner and
        /// the JG ranges.
        /// </summary>
        public bool RateFactorChanged { get { return isowner; } set { isowner = value; } }
        public bool IsRigidLoss() { return IsAppraise; }
        public bool GetIhave() { return IsDelete; }
        /// <summary>
        /// IsSummary is the negation of IsDelete, so a deleted resource reports false.
        /// </summary>
        public bool IsSummary() { return !IsDelete; }
        /// <summary>
        /// IsSubsidiary always applies the code test (bTaskPrice true), so it is true exactly when
        /// ID starts with "!".
        /// </summary>
        public bool IsSubsidiary() { return IsProGyForRtOwner(true); }
        public List<cReTask> GetPellets() { return ReTasks; }
        /// <summary>定额单位与单位不同</summary>
        public bool RateUnitRelation { get { return !string.IsNullOrEmpty(RaUnit) && string.Compare(RaUnit, Unit, true) != 0; } }
        /// <summary>按金额计（元、%）的资源</summary>
        public bool IsCalPrice { get { return Unit == "元" || IsSendToSource(true); } }
        /// <summary>按百分比计的资源</summary>
        public bool IsSendToSource(bool bPercent) { return Unit == "%" || Unit == "％"; }
        /// <summary>按子目改名：取子目的名称和单位</summary>
        public void CreateKeyFromTask(cTask aTask)
        {
            // A null task is ignored.
            if (aTask == null) return;
            // Only non-empty task values overwrite; an empty ReName or StrUnit keeps the current
            // name or unit.
            if (!string.IsNullOrEmpty(aTask.ReName)) Name = aTask.ReName;
            if (!string.IsNullOrEmpty(aTask.StrUnit)) Unit = aTask.StrUnit;
        }
        /// <summary>删除某期的价格记录</summary>
        public void ClearTermChild(string sTermID, bool bAll)
        {
            // With bAll true, every term record is removed. Otherwise term IDs are matched
            // case-insensitively, so "T1" also removes a record stored as "t1".
            if (fResouceTermValues != null) fResouceTermValues.RemoveAll(t => bAll || string.Compare(t.TermID, sTermID, true) == 0);
        }
        // 组成
        public List<cReTask> Items { get { return ReTasks; } set { ReTasks = value; } }
        /// <summary>
        /// Items, mReTasks, m_ReTask, MixTasks and mReParent all read and write ReTasks, which
        /// stays null until assigned. The BCP ranges and the composition text treat null and empty
        /// alike.
        /// </summary>
        public List<cReTask> mReTasks { get { return ReTasks; } set { ReTasks = value; } }
        public List<cReTask> m_ReTask { get { return ReTasks; } set { ReTasks = value; } }
        public List<cReTask> MixTasks { get { return ReTasks; } set { ReTasks = value; } }
        public List<cReTask> mReParent { get { return ReTasks; } set { ReTasks = value; } }
        public void SetReTasks(List<cReTask> value) { ReTasks = value; }

        /// <summary>资源是否属于取费范围（人工、材料、机械、主材、设备、混凝土、砂浆、配合比、甲供、暂估...）；nStype 大于0时按类别</summary>
        public bool ᜊ(string sRange, int nStype)
        {
            // A positive nStype overrides sRange and tests the category exactly. A value of 0 or
            // less falls through to the range codes, so labour (category 0) cannot be selected
            // through nStype.
            if (nStype > 0) return SType == nStype;
            // Range codes are upper-cased first and null is treated as empty, so "cl" matches CL
            // and an empty or null range selects everything; an unknown code selects nothing.
            switch ((sRange ?? "").ToUpper())
            {
                case "": case "ALL": return true;
                case "RG": case "GR": case "ZHGR": case "JSGR": case "JSRG": case "QTRG": return SType == 0;
                // CL covers plain materials (1) and categories 4 to 9 unless the resource is
                // flagged as equipment, so SType 6 is true and SType 3 (main material) is false.
                case "CL": return SType == 1 || (SType > 3 && SType < 10 && !IsAFL());
                case "JX": case "JX1": case "JX2": return SType == 2;
                case "ZC": return SType == 3;
                case "SB": return IsAFL();
                case "ZCSB": return SType == 3 || IsAFL();
                // RCJ accepts every category below 3, which means 0, 1 and 2, plus any negative
                // value.
                case "RCJ": return SType < 3;
                case "XJT": return SType == 6;
                case "SPT": return SType == 7;
                case "ALLHNT": case "PTTXL": case "SPTXL": return IsConcrete;
                case "SJ": return SType == 8;
                case "SPSJ": return SType == 9;
                case "ALLSJ": case "ALLSJHS": return IsMarti;
                // These ranges ignore the category and test only for a non-empty composition list.
                case "BCP": case "SPPHB": case "ALLPHB": return ReTasks != null && ReTasks.Count > 0;
                case "JG": case "JGZR": return isowner;
                case "ZG": return Mark1;
                case "ZYCL": return MainR;
                case "FZCL": return SType == 1 && !MainR;
                // GC and GJ test SCType, an alias of ShtSortID: GC accepts 1 or 9, and GJ accepts
                // only 9.
                case "GC": return SCType == 1 || SCType == 9;
                case "GJ": return SCType == 9;
                // SN and MC match on a case-sensitive substring of Name, so any name containing
                // the text qualifies.
                case "SN": return Name.Contains("水泥");
                case "MC": return Name.Contains("木");
                default: return false;
            }
        }
        /// <summary>记录修改：修改标志与时间标记，修改过的资源需保存</summary>
        public void ModifyInfo(bool bModify, int iStamp)
        {
            ModifyState = bModify;
            ModifyStamp = iStamp;
            // Only a true bModify raises WillSave, and only from 0. Clearing the modification
            // never lowers WillSave, so a pending save is kept.
            if (bModify && WillSave == 0) WillSave = 1;
        }
        public void ᜊ(bool bModify, int iStamp) { ModifyInfo(bModify, iStamp); }
        /// <summary>
        /// ResetState leaves WillSave and ModifyStamp as they are.
        /// </summary>
        public void ResetState() { ModifyState = false; ParState = 0; }
        /// <summary>配合比重算前清零由组成汇总的价格</summary>
        public void ResetValue() { MartPrice = 0; RationPrice = 0; TaxDPrice = 0; }

        /// <summary>取指定期的价格记录，bCreate 或期为空时没有就新建</summary>
        public cResouceTerm GetBudgetTerm(string sTermID, bool bCreate)
        {
            // A null term ID is treated as the empty default term, which is created on demand even
            // when bCreate is false.
            if (sTermID == null) sTermID = "";
            if (fResouceTermValues == null) fResouceTermValues = new List<cResouceTerm>();
            // Term IDs match case-insensitively, so "T1" finds a record stored as "t1"; if there
            // are duplicates, Find returns the first one.
            cResouceTerm t = fResouceTermValues.Find(x => string.Compare(x.TermID, sTermID, true) == 0);
            if (t == null && (bCreate || sTermID == ""))
            {
                t = new cResouceTerm();
                t.TermID = sTermID;
                // A new term starts with the current MartPrice as its unit price and an empty
                // value dictionary.
                t.p_UnitPrice = MartPrice;
                fResouceTermValues.Add(t);
            }
            // Returns null only when the term is missing, its ID is non-empty and bCreate is
            // false.
            return t;
        }
        /// <summary>
        /// Forwards to GetBudgetTerm, so it returns null under the same conditions.
        /// </summary>
        public cResouceTerm ᜊ(string sTermID, bool bCreate) { return GetBudgetTerm(sTermID, bCreate); }
        /// <summary>累加一期的加载值（tn、pn、mf、rf、xn）</summary>
        public void StepRefPrice(string sTermID, string sKey, double dValue) { GetBudgetTerm(sTermID, true).Step(sKey, dValue); }
        /// <summary>重新初始化加载价：清空指定期（bAll 时全部期）的加载值</summary>
        public void ResetRefValueAllType(string sTermID, bool bAll)
        {
            // With no term list there is nothing to clear, and no term is created here.
            if (fResouceTermValues == null) return;
            foreach (cResouceTerm t in fResouceTermValues)
            {
                // Only the accumulated Values are cleared; the term record and its unit prices
                // remain.
                if (bAll || string.Compare(t.TermID, sTermID, true) == 0) t.Values.Clear();
            }
        }
        /// <summary>取费变量文本整理：去掉空项</summary>
        public void ParseFareVariable()
        {
            // RemoveEmptyEntries drops empty segments, so "a;;b;" becomes "a;b". Trim removes only
            // the outer whitespace, so spaces around inner items stay.
            FareVariable = string.Join(";", FareVariable.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)).Trim();
        }

        /// <summary>名称、单位、规格、类别相同，且按 ComPrice（1市场价，2加定额价，3加供应价）价格相同</summary>
        public bool IsSamePriceWithOtherRes(cResource other, int ComPrice, string sTermID, bool bSameBase)
        {
            if (other == null) return false;
            // Name, unit and specification compare case-insensitively, and the category must be
            // equal.
            if (string.Compare(Name, other.Name, true) != 0 || string.Compare(Unit, other.Unit, true) != 0) return false;
            if (string.Compare(Standard, other.Standard, true) != 0 || SType != other.SType) return false;
            // bSameBase adds a case-insensitive comparison of base codes, which may be derived
            // from the part of ID before the dot.
            if (bSameBase && string.Compare(GetResBaseID(), other.GetResBaseID(), true) != 0) return false;
            // Prices count as equal when they differ by less than 0.001: 10.0004 matches 10.0, but
            // 10.002 does not.
            if (Math.Abs(MartPrice - other.MartPrice) >= 0.001) return false;
            if (ComPrice >= 2 && Math.Abs(RationPrice - other.RationPrice) >= 0.001) return false;
            // ComPrice of 1 or less checks only the market price, 2 adds the ration price, and 3
            // or more also requires equal supply prices.
            return ComPrice < 3 || Math.Abs(GyPrice - other.GyPrice) < 0.001;
        }
        /// <summary>
        /// Forwards with the same arguments, so both methods give identical results.
        /// </summary>
        public bool IsSameRes(cResource other, int ComPrice, string sTermID, bool bSameBase) { return IsSamePriceWithOtherRes(other, ComPrice, sTermID, bSameBase); }

        /// <summary>复制一份，组成与各期价格另建列表</summary>
        public cResource CopyCTo()
        {
            // MemberwiseClone copies every field as is, including list references, which are
            // replaced below.
            cResource r = (cResource)MemberwiseClone();
            // The composition list is new but holds the same cReTask objects, so editing a row
            // affects both resources, while adding or removing rows does not.
            if (ReTasks != null) r.ReTasks = new List<cReTask>(ReTasks);
            // Term records are cloned one by one, each with its own Values dictionary, so
            // accumulating on the copy leaves the original's values alone.
            if (fResouceTermValues != null) r.fResouceTermValues = fResouceTermValues.ConvertAll(t => t.Clone());
            return r;
        }
        public cResource copy_cResource() { return CopyCTo(); }
    }
}
