/*
 * Holds one record's identifiers, quantity, price fields, flags and two child lists, and pulls
 * number markers out of its name so that it can be matched against other names. GetNumberForName
 * scans text line by line and returns the numbers, comparison-prefixed numbers and Chinese
 * numerals it finds, joined by semicolons. GetConformNumber computes that result from Name on
 * first use, caches it in sNumberName, and counts how many semicolon-separated keys from a bill
 * name appear in it. The SupplyPrix, sTatu and TeamID setters raise IsChange so edits can be
 * detected; the other setters only store the value. Clone returns a shallow copy.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using cJkBasicObject;
using cJkBasicObject;

namespace evroLio
{
    /// <summary>
    /// t_Serve  工程造价文件数据
    /// </summary>
    [Serializable]
    public class cServeRecord
    {
        //ServeID
        private string serveid = "";
        //PartID
        private string partid = "";
        //ShowID
        private string showID = "";
        //FactID
        private string factID = "";
        //ParentID
        private string parentid = "";
        //Name
        private string name = "";
        /// <summary>
        /// Caches the markers GetNumberForName extracts from Name; an empty value means they have
        /// not been computed yet, and GetConformNumber fills it on first use.
        /// </summary>
        private string snumbername = "";
        //Code
        private string code = "";
        //Unit
        private string unit = "";
        //SupplyPrix
        private int supplyprix = 0;
        //状态
        private int statu = 0;
        //Debar
        private int debar = 0;
        //Amount
        private double amount = 0.00;
        //aDecimalt
        private int adecimalt = -1;
        //IncNum
        private int incnum = 1;
        //UnitPrice
        private double unitprice = 0.00;
        //RationPrice
        private double rationprice = 0.00;
        //MaxPrice
        private double maxprice = 0.00;
        //MinPrice
        private double minprice = 0.00;
        //AvgPrice
        private double avgprice = 0.00;
        //TolPrice
        private double tolprice = 0.00;
        //材料费
        private double zcsbfare = 0.00;
        //IsDele
        private bool isdele = false;
        //IsShow
        private bool isshow = false;
        //TeamID
        private int teamid = 0;
        //IsChange
        private bool ischange = false;
        //周期ID
        private int periodid = 0;
        //工料机文件ID
        private int fileid = 0;
        //项目名称
        private string projname = "";
        //项目区域
        private string projarea = "";
        /// LockID
        private int lockid = 0;
        /// 工料机价格时间
        private DateTime pricedate;
        /// 生产商
        public string Produce = "";
        /// 供应商
        public string Provider = "";
        //工料机类别
        private tsIndexType teamtype = tsIndexType.stUnknow;
        /// <summary>
        /// Like Produce and Provider, this is a plain public field, so assigning it never raises
        /// IsChange.
        /// </summary>
        public string vMark = "";
        /// <summary>
        /// Null until a caller assigns a list; a Clone shares the same list instance with the
        /// original.
        /// </summary>
        public List<cJkBasicObject.cTask> TaChild = null;
        /// <summary>
        /// Null until assigned, and shared with any Clone in the same way as TaChild.
        /// </summary>
        public List<cJkBasicObject.vResource> ReChild = null;

        /// <summary>
        /// Runs only when the garbage collector finalizes the object, and clears the references to
        /// the two child lists.
        /// </summary>
        ~cServeRecord()
        {
            TaChild = null;
            ReChild = null;
        }

        /// <summary>
        /// 记录ID
        /// </summary>
        public string ServeID
        {
            get { return this.serveid; }
            set { this.serveid = value; }
        }

        /// <summary>
        /// 部门ID
        /// </summary>
        public string PartID
        {
            get { return this.partid; }
            set { this.partid = value; }
        }

        /// <summary>
        /// 显示ID
        /// </summary>
        public string ShowID
        {
            get { return this.showID; }
            set { this.showID = value; }
        }

        /// <summary>
        /// 唯一ID
        /// </summary>
        public string FactID
        {
            get { return this.factID; }
            set { this.factID = value; }
        }

        /// <summary>
        /// 父记录ID
        /// </summary>
        public string ParentID
        {
            get { return this.parentid; }
            set { this.parentid = value; }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// 名称中包含的工程量清单序号
        /// </summary>
        public string sNumberName
        {
            get { return this.snumbername; }
            set { this.snumbername = value; }
        }

        /// <summary>
        /// 编码
        /// </summary>
        public string Code
        {
            get { return this.code; }
            set { this.code = value; }
        }

        /// <summary>
        /// 单位
        /// </summary>
        public string Unit
        {
            get { return this.unit; }
            set { this.unit = value; }
        }

        /// <summary>
        /// 报价策略
        /// </summary>
        public int SupplyPrix
        {
            get { return this.supplyprix; }
            set
            {
                // Also copies the value into the status and raises IsChange even when nothing
                // differs; for example, setting SupplyPrix to 2 while the status is 5 leaves both
                // at 2 with IsChange true.
                this.supplyprix = value;
                this.statu = value;
                this.IsChange = true;
            }
        }

        /// <summary>
        /// 状态
        /// </summary>
        public int sTatu
        {
            get { return this.statu; }
            set
            {
                // Assigning the current status again is ignored, so it does not mark the record as
                // changed.
                if (this.statu != value)
                {
                    this.statu = value;

                    this.IsChange = true;
                }
            }
        }

        /// <summary>
        /// 除
        /// </summary>
        public int Debar
        {
            get { return this.debar; }
            set { this.debar = value; }
        }

        /// <summary>
        /// 工程量
        /// </summary>
        public double Amount
        {
            get { return this.amount; }
            set { this.amount = value; }
        }

        /// <summary>
        /// 小数位分
        /// </summary>
        public int aDecimalt
        {
            get { return this.adecimalt; }
            set { this.adecimalt = value; }
        }

        /// <summary>
        /// 增量
        /// </summary>
        public int IncNum
        {
            get { return this.incnum; }
            set { this.incnum = value; }
        }

        /// <summary>
        /// 市场价
        /// </summary>
        public double UnitPrice
        {
            get { return this.unitprice; }
            set { this.unitprice = value; }
        }

        /// <summary>
        /// 定额价
        /// </summary>
        public double RationPrice
        {
            get { return this.rationprice; }
            set { this.rationprice = value; }
        }

        /// <summary>
        /// 最高价
        /// </summary>
        public double MaxPrice
        {
            get { return this.maxprice; }
            set { this.maxprice = value; }
        }

        /// <summary>
        /// 最低价
        /// </summary>
        public double MinPrice
        {
            get { return this.minprice; }
            set { this.minprice = value; }
        }

        /// <summary>
        /// 平均价
        /// </summary>
        public double AvgPrice
        {
            get { return this.avgprice; }
            set { this.avgprice = value; }
        }

        /// <summary>
        /// 最近实际价
        /// </summary>
        public double TolPrice
        {
            get { return this.tolprice; }
            set { this.tolprice = value; }
        }

        /// <summary>
        /// 材料费
        /// </summary>
        public double ZCSBFare
        {
            get { return this.zcsbfare; }
            set { this.zcsbfare = value; }
        }

        /// <summary>
        /// 是否删除
        /// </summary>
        public bool IsDele
        {
            get { return this.isdele; }
            set { this.isdele = value; }
        }

        /// <summary>
        /// 是否显示
        /// </summary>
        public bool IsShow
        {
            get { return this.isshow; }
            set { this.isshow = value; }
        }

        /// <summary>
        /// 所属ID
        /// </summary>
        public int TeamID
        {
            get { return this.teamid; }
            set
            {
                // Same guard as sTatu: only a different team value raises IsChange.
                if (this.teamid != value)
                {
                    this.teamid = value;

                    this.IsChange = true;
                }
            }
        }

        /// <summary>
        /// 是否变化
        /// </summary>
        public bool IsChange
        {
            get { return this.ischange; }
            // Within this class it is only ever set to true, so a caller must clear it after
            // handling the change.
            set { this.ischange = value; }
        }

        /// <summary>
        /// 审核周期
        /// </summary>
        public int PeriodID
        {
            get { return this.periodid; }
            set { this.periodid = value; }
        }

        /// <summary>
        /// 工料机文件
        /// </summary>
        public int FileID
        {
            get { return this.fileid; }
            set { this.fileid = value; }
        }

        /// <summary>
        /// 项目名称
        /// </summary>
        public string ProjName
        {
            get { return this.projname; }
            set { this.projname = value; }
        }

        /// <summary>
        /// 项目区域
        /// </summary>
        public string ProjArea
        {
            get { return this.projarea; }
            set { this.projarea = value; }
        }

        /// <summary>
        /// 工料机锁定 2015-09-24
        /// </summary>
        public int LockID
        {
            get { return lockid; }
            set { this.lockid = value; }
        }

        /// <summary>
        /// 工料机价格日期，获取价格时间
        /// </summary>
        public DateTime PriceDate
        {
            // Holds default(DateTime), the minimum date, until a value is assigned.
            get { return this.pricedate; }
            set { this.pricedate = value; }
        }

        /// <summary>
        /// 获取或设置 工料机类别 2015-09-24
        /// </summary>
        public tsIndexType TeamType
        {
            get { return this.teamtype; }
            set { this.teamtype = value; }
        }


        /// <summary>
        /// 根据工程量名称识别工程量序号
        /// </summary>
        /// <param name="sName"></param>
        /// <returns></returns>
        public string GetNumberForName(string sName)
        {
            try
            {
                // Null or empty input yields an empty string rather than an exception.
                if (string.IsNullOrEmpty(sName))
                {
                    return "";
                }
                int i = 0;
                string sign = "";
                string kz = "";
                StringBuilder sBuilder = new StringBuilder();
                // Splits on CRLF only, so text that uses a bare line feed is scanned as one line.
                string[] vPage = sName.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                for (int j = 0; j < vPage.Length; j++)
                {
                    if (!string.IsNullOrEmpty(vPage[j]))
                    {
                        char[] vChars = vPage[j].ToCharArray();
                        kz = "";
                        sign = "";
                        // The sign and its position are reset for each line, so a sign at the end
                        // of one line never prefixes a number on the next.
                        int signp = 0;
                        bool needwrite = false;
                        for (i = 0; i < vChars.Length; i++)
                        {
                            switch (vChars[i])
                            {
                                case '>':
                                case '<':
                                case '≤':
                                case '≥':
                                    // Records where the sign is but leaves needwrite unchanged, so
                                    // a pending token is not flushed at this character.
                                    signp = i;
                                    sign = vChars[i].ToString();
                                    break;
                                case '.':
                                case '0':
                                case '1':
                                case '2':
                                case '3':
                                case '4':
                                case '5':
                                case '6':
                                case '7':
                                case '8':
                                case '9':
                                    // The sign is attached only when a digit follows it directly:
                                    // "≥200" yields "≥200", while "≥ 200" yields just "200"
                                    // because the space moves the digit away from signp + 1.
                                    if (!string.IsNullOrEmpty(sign) && i == signp + 1)
                                    {
                                        kz = sign;
                                    }

                                    // The decimal point counts as a digit here, so "2.5" stays one
                                    // token.
                                    kz += vChars[i].ToString();
                                    needwrite = true;
                                    break;
                                default:
                                    switch (vChars[i].ToString())
                                    {
                                        case "一":
                                        case "二":
                                        case "三":
                                        case "四":
                                        case "五":
                                        case "六":
                                        case "七":
                                        case "八":
                                        case "九":
                                            // A Chinese numeral replaces any pending token instead
                                            // of appending to it, and later digits append after
                                            // it, so "三5" gives "三5".
                                            kz = vChars[i].ToString();
                                            needwrite = true;
                                            break;
                                        default:
                                            // Any other character ends the current token, and the
                                            // check below writes it out.
                                            needwrite = false;
                                            break;
                                    }
                                    break;
                            }

                            // The last character of a line always forces a flush, so a number at
                            // the very end of the line is kept.
                            if (i == vChars.Length - 1)
                            {
                                needwrite = false;
                            }

                            if (!needwrite && !string.IsNullOrEmpty(kz))
                            {
                                // Tokens are separated by semicolons, and there is no separator
                                // before the first one.
                                if (sBuilder.Length > 0)
                                {
                                    sBuilder.Append(";");
                                }

                                sBuilder.Append(kz);
                                kz = "";
                                needwrite = false;
                            }
                        }
                    }
                }
                // Tokens from every line are joined into one string; for example, "C30混凝土≥200mm"
                // gives "30;≥200": 'C' emits nothing, "30" is flushed at '混', and "≥200" is
                // flushed at 'm'.
                return sBuilder.ToString();
            }
            catch
            {
                // Any exception during scanning yields an empty string, the same result as input
                // with no markers.
                return "";
            }
        }

        /// <summary>
        /// Returns how many entries of the semicolon-separated sBillName match some marker of this
        /// record, for example 2 for "30;≥200;5" against "30;≥200", or 0 for empty input or any
        /// error.
        /// </summary>
        public int GetConformNumber(string sBillName)
        {
            try
            {
                if (string.IsNullOrEmpty(sBillName))
                {
                    return 0;
                }
                // The cached value is computed only once, so a later change to Name has no effect
                // until sNumberName is cleared or set again.
                if (string.IsNullOrEmpty(this.sNumberName))
                {
                    this.sNumberName = GetNumberForName(Name);
                }
                // A name with no digits, signed numbers or Chinese numerals cannot match anything.
                if (string.IsNullOrEmpty(this.sNumberName))
                {
                    return 0;
                }

                int i;
                string[] vNumber;
                int j;
                string[] vKey;
                int n = 0;

                // Empty entries are kept, so "30;;5" produces an empty key, and it can match only
                // an empty marker.
                vKey = sBillName.Split(new char[] { ';' });
                vNumber = sNumberName.Split(new char[] { ';' });

                for (j = 0; j < vKey.Length; j++)
                {
                    for (i = 0; i < vNumber.Length; i++)
                    {
                        // The comparison ignores case; each key counts at most once because of the
                        // break, but a key that appears twice in sBillName is counted twice.
                        if (string.Compare(vKey[j], vNumber[i], true) == 0)
                        {
                            n++;
                            break;
                        }
                    }
                }
                return n;
            }
            catch
            {
                // Any exception yields 0, the same as no match.
                return 0;
            }
        }

        public object Clone()
        {
            // MemberwiseClone copies the value fields but shares the reference fields, so the
            // TaChild and ReChild lists are the same objects in the copy and in the original.
            object obj = this.MemberwiseClone();
            return obj;
        }
    }
}
