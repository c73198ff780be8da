/*
 * Holds one automatic-adjustment record and parses its Content text into a list of AdjustRe
 * entries. Each tracked property setter stores a value only when it really differs and then sets
 * SaveState to SelfChange. String properties compare ignoring case, and CalcValue ignores changes
 * up to 0.0001. SplitContent rebuilds m_Content from Content; ExResouce runs it on first use and
 * reports whether any parsed entry names a source resource. Clone gives a shallow copy, so both
 * copies share one m_Content list.
 */
using System;
using System.Collections.Generic;

using cJkBasicObject;
using cJKTools;


namespace evroLio
{
    /// <summary>
    /// 定义自动调整一条信息的内容
    /// </summary>
    public class cAutoAdjust 
    {

        /// <summary>
        /// Filled by SplitContent. It stays null until SplitContent runs on a non-empty Content,
        /// and later changes to Content do not rebuild it on their own.
        /// </summary>
        public List<AdjustRe> m_Content { get; set; }

        /// <summary>
        /// Public field with no change tracking; assigning it does not touch SaveState.
        /// </summary>
        public int AdjustSort = 0;

        /// <summary>
        /// Backing fields for the tracked properties below, whose setters mark SaveState.
        /// </summary>
        private int mAdjustID = 0;
        private string mPrompt = "";
        private string mPrima = "";
        private string mContent = "";
        private int mObjectType = 0;
        private double mnumRound = 0;
        private double mnumStander = 0;
        private double mnumstep = 0;
        private double mdownlimit = 0;
        private double mUplimit = 0;
        private int mAdjustType = 0;
        private string mInnerID = "";
        private string msReplace = "";
        private int mOrderNum = 0;
        private int mCaclType = 0;
        /// <summary>
        /// Starts at 1, while the other numeric fields start at 0.
        /// </summary>
        private double mCalcValue = 1;


        public int AdjustID
        {
            get { return mAdjustID; }
            set
            {
                // Only a different value marks the record; assigning the same ID again leaves
                // SaveState as it is.
                if (mAdjustID != value)
                {
                    mAdjustID = value;
                    SaveState = (int)EnumSaveState.SelfChange;
                }

            }
        }

        public string Prompt
        {
            get { return mPrompt; }
            set
            {
                // The comparison ignores case, so a value that differs only in letter case counts
                // as equal and is neither stored nor marked. The other string properties here
                // follow the same rule.
                if (string.Compare(mPrompt, value, true) != 0)
                {
                    mPrompt = value;
                    SaveState = (int)EnumSaveState.SelfChange;
                }
            }
        }

        public string Prima
        {
            get { return mPrima; }
            set { if (string.Compare(mPrima, value, true) != 0) { mPrima = value; SaveState = (int)EnumSaveState.SelfChange; } }
        }
        public string Content
        {
            get { return mContent; }
            set
            {
                if (string.Compare(mContent, value, true) != 0)
                {
                    mContent = value;
                    SaveState = (int)EnumSaveState.SelfChange;
                }
            }
        }
        /// <summary>
        /// 调整的类型：1-调整的造价项目,2-个别调整的分部分项工程量,3-与概预算相关的调整
        /// </summary>
        public int ObjectType
        {
            get { return mObjectType; }
            set
            {
                if (mObjectType != value)
                {
                    mObjectType = value;
                    SaveState = (int)EnumSaveState.SelfChange;
                }
            }
        }

        /// <summary>
        /// 调整是的取舍小数制
        /// </summary>
        public double numRound
        {
            get { return mnumRound; }
            set
            {
                if (mnumRound != value)
                {
                    mnumRound = value;

                    SaveState = (int)EnumSaveState.SelfChange;
                }
            }
        }
        /// <summary>
        /// 调整时取舍小数位数
        /// </summary>
        public double numStander
        {
            get { return mnumStander; }
            set
            {
                if (mnumStander != value)
                {
                    mnumStander = value;

                    SaveState = (int)EnumSaveState.SelfChange;
                }
            }
        }

        public double numStep
        {
            get { return mnumstep; }
            set
            {
                if (mnumstep != value)
                {
                    mnumstep = value;

                    SaveState = (int)EnumSaveState.SelfChange;
                }
            }
        }
        /// <summary>
        /// 调整的下限
        /// </summary>
        public double DownLimit
        {
            get { return mdownlimit; }
            set
            {
                if (mdownlimit != value)
                {
                    mdownlimit = value;

                    SaveState = (int)EnumSaveState.SelfChange;
                }
            }
        }
        /// <summary>
        /// 调整的上限
        /// </summary>
        public double UpLimit
        {
            get { return mUplimit; }
            set
            {
                if (mUplimit != value)
                {
                    mUplimit = value;

                    SaveState = (int)EnumSaveState.SelfChange;
                }
            }
        }


        /// <summary>
        /// 调整的类型：1-前置，2-数量，3-单价，4-取费，5-归顺，6-最终
        /// </summary>
        public int AdjustType
        {
            get { return mAdjustType; }
            set
            {
                if (mAdjustType != value)
                {
                    mAdjustType = value;
                    SaveState = (int)EnumSaveState.SelfChange;
                }
            }
        }

        public string InnerID
        {
            get { return mInnerID; }
            set
            {
                if (string.Compare(mInnerID, value, true) != 0)
                {
                    mInnerID = value;
                    SaveState = (int)EnumSaveState.SelfChange;
                }
            }
        }


        public string sReplace
        {
            get { return msReplace; }
            set
            {
                if (string.Compare(msReplace, value, true) != 0)
                {
                    msReplace = value;
                    SaveState = (int)EnumSaveState.SelfChange;
                }
            }
        }

        /// <summary>
        /// 调整的类型：1-送审工程量
        /// </summary>
        public int OrderNum
        {
            get { return mOrderNum; }
            set
            {
                if (mOrderNum != value)
                {
                    mOrderNum = value;
                    SaveState = (int)EnumSaveState.SelfChange;
                }
            }
        }
        /// <summary>
        /// 调整的计算方式 1- 累计， 2-口径浓缩 
        /// </summary>
        public int CaclType
        {
            get { return mCaclType; }
            set
            {
                if (mCaclType != value)
                {
                    mCaclType = value;
                    SaveState = (int)EnumSaveState.SelfChange;
                }
            }
        }

        /// <summary>
        /// 调整后的实际值，主要用来对概预算值进行调整时，保存最终调整的值，利于和标准值对比
        /// </summary>
        public double AfterValue { get; set; }

        /// <summary>
        /// InputValue and AfterValue are auto-properties and do not mark SaveState when set.
        /// </summary>
        public double InputValue { get; set; }
        public double CalcValue
        {
            get { return mCalcValue; }
            set
            {

                // Changes of 0.0001 or less are ignored: with CalcValue at 1, assigning 1.00005
                // keeps 1 and leaves SaveState unchanged.
                if (Math.Abs(mCalcValue - value) > 0.0001)
                {
                    mCalcValue = value;
                    SaveState = (int)EnumSaveState.SelfChange;
                }
            }
        }

        /// <summary>
        /// 非存储属性，是否允许计算这个内容，显示区会去掉钩
        /// </summary>
        public bool mAllowCalculate { get; set; }

        
        /// <summary>
        /// A plain property: every tracked setter overwrites it with SelfChange, whatever it held
        /// before.
        /// </summary>
        public int SaveState { get; set; }

        /// <summary>
        /// 整个是做了修改，条目内容不一定更新了
        /// </summary>
        public string purePrompt = "";
        /// <summary>
        /// 是否已经被删除了,在内存中不做实际的删除动作，都标记为删除，因为内存中会影响索引原则
        /// </summary>
        public bool IsDelete = false; 

        /// <summary>
        /// 复制一个本身
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // MemberwiseClone copies fields one level deep, so the copy shares the m_Content list
            // and its AdjustRe objects with this instance.
            object ret = this.MemberwiseClone();
            return ret;
        }   

        /// <summary>
        /// 是否有额外的资源调整需要加工
        /// </summary>
        public bool ExResouce()
        {
            // Parses on the first call. If Content is empty, SplitContent returns early, m_Content
            // stays null, and the method returns false below.
            if (m_Content == null) SplitContent();

            if(m_Content ==null ) return false ;

            // An entry whose marker or operator sits at index 2 or lower gets an empty OriRID and
            // does not count here.
            foreach(AdjustRe where in m_Content ) if( !string.IsNullOrEmpty(where.OriRID)) return true ;

            return false;
        }


        /// <summary>
        /// 分解content，得到一个分解后的AdjustRe的集合。
        /// </summary>
        public void SplitContent()
        {
            string strValue;
            int nFirst;
            int nTemp = 0;
            AdjustRe reResource = null ;
            bool bInBracket = false;

            try
            {
                // An empty Content returns before m_Content is replaced, so any earlier parse
                // result is kept.
                if (string.IsNullOrEmpty(Content)) return;
                
                char[] gchSep = {';',',', '；', '，'} ;
                string[] cXinfo = Content.Split(gchSep);
                
                // Each parse that gets this far replaces the list and discards the entries of any
                // earlier parse.
                m_Content = new List<AdjustRe>();
                reResource = null;
                for(int i =0;i< cXinfo.Length;i++)
                {
                    // Empty pieces come from adjacent or trailing separators and are skipped. The
                    // offsets below count from the piece's first character, so spaces are trimmed.
                    cXinfo[i] = cXinfo[i].Trim();
                    if (string.IsNullOrEmpty(cXinfo[i])) continue;

                    reResource = new AdjustRe();
                    // Per-piece state: nFirst holds the index of the last marker outside
                    // parentheses, nTemp the index of the first operator outside them, and
                    // bInBracket whether the scan is between '(' and ')'.
                    strValue = ""; nFirst = 0; nTemp = 0; bInBracket = false;
                    char[] chr = cXinfo[i].ToCharArray();			//处理单引号前面添加的特殊字符串
                    for(int j =0;j< chr.Length;j++)
                    {
                        switch (chr[j])
                        {
                            // Quote, percent, apostrophe and comma characters are passed over
                            // without changing any field.
                            case '"': break;
                            case '%': break;
                            case '\'': break;
                            case ',': break;
                            // Marker characters: outside parentheses each one sets AdjustObj,
                            // OriRID and possibly NewRID, and records its index in nFirst.
                            case '#':
                            case '$':
                            case '&':
                                if (bInBracket) break;

                                // strValue is never given another value, so this branch runs for
                                // every marker outside parentheses, and the last such marker
                                // decides AdjustObj and OriRID.
                                if (string.IsNullOrEmpty(strValue))
                                {
                                    reResource.AdjustObj = cXinfo[i].Substring(0, j + 1);
                                    // OriRID drops the first character of the piece and the one
                                    // just before the marker. For 'xAB1y#N2' the marker is at 5,
                                    // so AdjustObj is 'xAB1y#' and OriRID is Substring(1, 3) =
                                    // 'AB1'. A marker at index 0 or 1 gives a negative length, and
                                    // Substring throws ArgumentOutOfRangeException, which the
                                    // catch passes on to the caller.
                                    reResource.OriRID = cXinfo[i].Substring(1, j - 2);
                                    // NewRID is taken only when at least two characters follow the
                                    // marker: 'xAB1y#N2' (length 8) yields 'N2', while 'xAB1y#N'
                                    // leaves NewRID empty.
                                    if (cXinfo[i].Length > j + 2)
                                    {
                                        reResource.NewRID = cXinfo[i].Substring(j + 1);
                                    }
                                }
                                nFirst = j;
                                break;
                            // Parentheses are not counted: the first ')' ends the bracketed span
                            // even after several '('.
                            case '(': bInBracket = true; break;
                            case ')': bInBracket = false; break;
                            case '!':
                            case '*':
                            case '+':
                            case '-':
                            case '=':
                                if (!bInBracket)
                                {
                                    if (string.IsNullOrEmpty(reResource.OriRID))
                                    {
                                        reResource.AdjustObj = cXinfo[i].Substring(0, j + 1);
                                        // This is the same cut as for markers, but Math.Max keeps
                                        // the length at zero or more, so an operator at index 0 to
                                        // 2 gives an empty OriRID instead of throwing.
                                        reResource.OriRID = cXinfo[i].Substring(1, Math.Max(0, j - 2));
                                    }
                                    else if (j > nFirst + 3 && nFirst > 2)
                                    {
                                        // Once a marker has been seen, NewRID becomes the text
                                        // between the marker and the operator, less one character
                                        // on each side. In 'xAB1y#zN2w*1.5' the marker is at 5 and
                                        // '*' at 10, so NewRID = Substring(7, 2) = 'N2', replacing
                                        // the 'zN2w*1.5' set at the marker. A later operator that
                                        // meets the condition computes it again.
                                        reResource.NewRID = cXinfo[i].Substring(nFirst + 2, j - nFirst - 3);
                                    }

                                    // Only the first operator outside parentheses sets ComputeChar
                                    // and nTemp. In 'xAB1y*-2' the '*' wins and the '-' stays in
                                    // the value.
                                    if (string.IsNullOrEmpty(reResource.ComputeChar))
                                    {
                                        nTemp = j;
                                        reResource.ComputeChar = chr[j].ToString();
                                    }

                                }
                                break;
                            default: break;
                        }

                    }

                    //最后一个
                    if (nTemp != 0 || nFirst != 0)
                    {
                        // AdjustValue is everything after the first operator: 'xAB1y#zN2w*1.5'
                        // gives '1.5' and 'xAB1y*-2' gives '-2'. With a marker but no operator,
                        // nTemp is 0 and AdjustValue is the piece minus its first character.
                        // Pieces with neither, or whose only operator is at index 0, are not
                        // added.
                        reResource.AdjustValue = cXinfo[i].Substring(nTemp +1);
                        m_Content.Add(reResource);
                    }
                }
            }
            catch(Exception E){   throw E;  }
        }
       
    }

    /// <summary>
    /// One parsed entry produced by cAutoAdjust.SplitContent. AdjustObj, OriRID and NewRID trim on
    /// assignment, so assigning null to any of them throws NullReferenceException.
    /// </summary>
    public class AdjustRe :object
    {
        private string mAdjustObj = "";
        /// <summary>
        /// 1,含 2=! ,3 =*,4=+,5=-,6,=
        /// </summary>
        public string AdjustObj { set { mAdjustObj = value.Trim(); } get { return mAdjustObj; } }

        /// <summary>
        /// 资源ID
        /// </summary>
        public string OriRID {
            set { mOriRID = value.Trim(); } get { return mOriRID; } }
        private string mOriRID = "";


        /// <summary>
        /// 1,调整倍数 2，替换， 3 附加（添加） ，4=减去（消耗（只有损耗）） 5 添加损耗（资源号同上，后面只保存数值）， 6 损耗设定（同），7 机械设定消耗，8 机械添加减少
        /// </summary>
        public int AdjustMode
        {
            set { mAdjustMode = value; }
            get { return mAdjustMode; }
        }
        private int mAdjustMode = 0;

        /// <summary>
        /// Text after the first operator, stored as parsed, with no further trimming or number
        /// conversion.
        /// </summary>
        public string AdjustValue = "";
        public string NewRID
        {
            set { mNewRID = value.Trim(); }
            get { return mNewRID; }
        }
        private string mNewRID = "";

        /// <summary>
        /// 操作符号，值有：‘=’，‘*’，‘!’，‘+’，‘-’
        /// </summary>
        public string ComputeChar="";
        public double dModulus=0;

        public AdjustRe()
        {

        }
    }
}
