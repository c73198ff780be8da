/*
 * Represents one process node that carries schedule, workflow and cost figures, and tracks its
 * changes through SaveState and vChange. Most setters store a value only when it really differs
 * and then raise SaveState. SaveState never moves down except to EmployStore, and several cost
 * setters also ignore changes smaller than 0.01. TotalProceFare adds a child node's figures into
 * this node's cost fields according to the child's Type; ShouldCost and GetProcessText read those
 * fields back, and ClearPactValue zeroes them before a new pass. CopyProces makes a deep copy by
 * binary serialization, which leaves out the attachment.
 */
using System;
using System.Windows.Forms;

using cJkBasicObject;
using cJKTools;
using cJKBasicPart;


namespace evroLio
{
    /// <summary>
    /// Needed by CopyProces, which round-trips the object through BinaryFormatter, so every field
    /// type reachable from here, including the base class, has to be serializable as well.
    /// </summary>
    [Serializable]
   public  class cJkProces : cBasicTerm
    {
       /// <summary>
       /// The finalizer only drops the reference to the in-memory attachment.
       /// </summary>
       ~cJkProces()
       {
           gAttachDir = null;
       }

   

       #region 基本属性
        private string partid;
        public string PartID
        {
            get { return partid; }
            set
            {
                // Marks the node on every assignment, even when the value is unchanged.
                partid = value;
                SaveState = (int)EnumSaveState.SelfChange;
            }
        }


       /// <summary>
       /// 工序的编码，策划时用
       /// </summary>
        private string showid="";
       public string ShowID
       {

           get
           {
               // The getter truncates in place: a stored ID longer than 20 characters is cut to
               // its first 20 and kept that way, without touching SaveState.
               if (string.IsNullOrEmpty(showid)) return "";

               if (showid.Length > 20) showid = showid.Substring(0, 20);
               return showid;
           }

           set
           {
                int gLengthPro = 16;
               // A null value is ignored and the comparison ignores case. A '#' after the first
               // character keeps only the text after the last '#', so 'A1#0203 ' becomes '0203 '
               // and is stored trimmed as '0203'. Because the second comparison uses the untrimmed
               // text, assigning 'A1#0203 ' again assigns the same ID and calls the SaveState
               // setter again. A '#' at index 0 stays part of the ID.
               if((value !=null) && (( string.Compare(showid,value,true))!=0 ))
               {
                   string sTemp = value ;
                   if (!string.IsNullOrEmpty(value ))
                   {
                       int nIndex = value.LastIndexOf("#");
                       if(nIndex >0) sTemp = value.Substring(nIndex +1);
                   }
                   
                   if(string.Compare (showid,sTemp ,true)!=0) 
                   { 
                       showid = sTemp.Trim();
                       SaveState = (int)EnumSaveState.SelfChange; 
                   }
               }
           }
       }

       
       /// <summary>
       /// 工序是组装、汇总、合计哪一种类型
       /// </summary>
       /// <returns></returns>
       public bool IsEmpty()
       {
           // Type comes from the base class; both of the checked values count as empty nodes.
           if (base.Type ==(int)EnumCostType.JkUnit_GZZJ) return true ;
           if (base.Type == (int)EnumCostType.JkUnit_GZZS) return true;
           return false;
       }

       /// <summary>
       /// 工序是普通单位类型
       /// </summary>
       /// <returns></returns>
       public bool IsOrdinary()
       {
           // An inclusive range over the enum's numeric values, so the result depends on which
           // values fall between these two members.
           if ((int)base.Type >= (int)EnumCostType.JkUnit_SBDY && (int)base.Type <= (int)EnumCostType.JkUnit_AJFC) return true;
           return false;
       }


       
       /// <summary>
       /// 工序的项目名称，如：预咱
       /// </summary>
       /// 
       private string name="";
       public string Name
       {
            get {return name ;}
            // This comparison is case-sensitive, unlike ShowID and gFlowRole, so a change in
            // letter case alone does mark the node.
            set { if (string.Compare(name,value)!=0) {name = value;SaveState = (int)EnumSaveState.SelfChange;}}
       }


       /// <summary>
       /// 保存信息的状态
       /// </summary>
       private int savestate=0;
       public int SaveState
       {
           get { return savestate; }
           set
           {
               // Assigning the current value does nothing. Any other value sets vChange but is
               // stored only when it is EmployStore or not lower than the current state. For
               // example, with the state at 5, assigning 3 keeps 5 but still sets vChange.
               if (savestate == value) return;

                 vChange =true;
                 if (value == (int)EnumSaveState.EmployStore) savestate = (int)EnumSaveState.EmployStore;
                 else if (value >= savestate) savestate = value;
           }
       }
       
       private bool vchange=false;
       /// <summary>
       /// Set by the SaveState setter on any differing assignment and never cleared inside this
       /// class.
       /// </summary>
       public bool vChange
       {
           get { return vchange; }
           set { vchange = value; }
       }


       private int vorder = 0;
       public int vOrder
       {
           get { return vorder; }
           set
           {
               vorder = value;
           }
       }

       

       #endregion

       #region 扩展属性
       /// <summary>
       /// 专业类别
       /// </summary>
       /// 
       private string speciality = "";
       public string Speciality
       {
            get { return speciality; }
            // Plain inequality, so this comparison is case-sensitive.
            set { if (speciality != value) {speciality = value;SaveState = (int)EnumSaveState.SelfChange;}}
        }

       
       /// <summary>
       /// 随着整个工序流程的变化而变化 0- 未提交， 1- 以提交，2-多级审核，3-备案，100-归档
       /// </summary>
       private int gflowstate = 0;
       public int gFlowState
       {
           get { return gflowstate; }
           set { if (gflowstate != value) {gflowstate = value; SaveState = (int)EnumSaveState.SelfChange;}}
       }




       /// <summary>
       /// 当前处理人（角色）
       /// </summary>
       private string gflowrole = "";
       public string gFlowRole
       {
           get { return gflowrole; }
           set { if (string.Compare(gflowrole, value,true)!=0) { gflowrole = value; SaveState = (int)EnumSaveState.SelfChange; } }
       }

       /// <summary>
       /// 当前处理人ID
       /// </summary>
       private int gflowuserid = 0;
       public int gFlowUserID
       {
           get { return gflowuserid; }
           set { if (gflowuserid != value) { gflowuserid = value; SaveState = (int)EnumSaveState.SelfChange; } }
       }






       /// <summary>
       /// 开工日期
       /// </summary>
       private DateTime startdate = DateTime.MinValue;
       public DateTime StartDate
       {
            get { return startdate ;}
            // Only the calendar day is kept and the time is fixed at 08:00:00.001, so two
            // assignments on the same day compare equal and do not mark the node again.
            set { DateTime dTime = new DateTime(value.Year, value.Month, value.Day,8,0,0,1); if (startdate != dTime) { startdate = dTime; SaveState = (int)EnumSaveState.SelfChange; } }
       }
       

       /// <summary>
       /// 完工日期
       /// </summary>
       private DateTime finishdate = DateTime.MinValue;
       public DateTime FinishDate
       {
            get { return finishdate ;}
            // The same normalization with the time fixed at 20:00:00.001, so a finish always sorts
            // after a start on the same day.
            set { DateTime dTime = new DateTime(value.Year, value.Month, value.Day, 20, 0, 0, 1); if (finishdate != dTime) { finishdate = dTime; SaveState = (int)EnumSaveState.SelfChange; } }
       }

       /// <summary>
       /// 创建人
       /// </summary>
       /// 
       private int buliduser = 0;
       public int BulidUser
       {
            get { return buliduser;}
            // BulidUser, uLocked, vOrder and InfoPriceName have plain setters that never touch
            // SaveState.
            set { buliduser = value; }
        }
       /// <summary>
       /// 锁住状态
       /// </summary>
       /// 
      private int ulocked =0;
       public int  uLocked
       {
            get { return ulocked ;}   
            set{ ulocked = value;}
        }


       /// <summary>
       /// Defaults to the time the object is constructed; CopyProces carries the stored value over
       /// rather than taking a new time.
       /// </summary>
       private DateTime indate = DateTime.Now;
       /// <summary>
       /// 创建日期
       /// </summary>
       public DateTime InDate
       {
           get { return indate; }
           set { if (indate != value) { indate = value; SaveState = (int)EnumSaveState.SelfChange; } }
       }
       
        /// <summary>
        /// 提交日期
        /// </summary>
       private DateTime  submitdate = DateTime.Now;
       public DateTime SubmitDate
       {
           get { return submitdate; }
           set { if (submitdate != value) { submitdate = value; SaveState = (int)EnumSaveState.SelfChange; } }
       }

       /// <summary>
       /// 用于保存运行时信息价的名称，如果信息价时间相关，当这个类发生日期变化则执行相关判断，重新装载信息价
       /// </summary>
       private string infopricename = "";
        public string InfoPriceName
       {
           get { return infopricename; }
           set { infopricename = value; }
       }



       /// <summary>
       /// 附件，工序流程的附件 只支持单个附件 内存
       /// </summary>
       [NonSerialized]
        private cFileAttach  cFileAttach_0=null;
        /// <summary>
        /// The backing field is NonSerialized, so a CopyProces result starts with no attachment.
        /// </summary>
        public cFileAttach gAttachDir
       {
           get { return cFileAttach_0; }
           set { cFileAttach_0 = value; }
        }

       

       /// <summary>
        /// 联系单ID
        /// </summary>
       /// 
       private string balanceid = "" ;
       public string BalanceID
       {
           get { return balanceid; }
           set
           {
               if (balanceid != value) { balanceid = value; SaveState = (int)EnumSaveState.SelfChange; }
           }
        }

       private bool isdele = false;
       public bool IsDele
       {
           get { return isdele; }
           set { if (isdele != value) { isdele = value; SaveState = (int)EnumSaveState.SelfChange; } }
        }


       private string gmark = "";
       public string gMark
       { 
           get { return gmark; }
           set { if (gmark != value) { gmark = value; SaveState = (int)EnumSaveState.SelfChange; } }

       }


       
      
        /// <summary>
        /// 表达工序的自定义属性 ，xml格式化
        /// </summary>
       private string m_xmlcost = "";
        public string m_XmlCost
       {
           get { return m_xmlcost; }
           // Stores changes, compared ignoring case, but never marks SaveState.
           set { if (string.Compare(m_xmlcost, value, true) != 0) { m_xmlcost = value; } }
       }

       /// <summary>
       /// Starts as null rather than empty. string.Compare orders null before any string, so the
       /// first non-null assignment, even an empty one, counts as a change.
       /// </summary>
       private string m_xmlresult = null;
        /// <summary>
        /// 保存此工序下的指标体系，自定义属性
        /// </summary>
        public string m_XmlResult
        {
            get { return m_xmlresult; }
            // Raises SaveState to OtherInfo rather than SelfChange.
            set { if (string.Compare(m_xmlresult, value, true) != 0) { m_xmlresult = value;SaveState =(int)EnumSaveState.OtherInfo; }}
        }
       
        /// <summary>
        /// 专业权重，如果时多专业的项目集合，则专业是分开的，有权重关系
        /// </summary>
       private string priceweight = "";
       public string PriceWeight
       {
           get { return priceweight; }
           // Marks the node on every assignment, even when the value is unchanged.
           set { priceweight = value; SaveState = (int)EnumSaveState.SelfChange;}
       }
       #endregion

       #region 协助函数


       
       /// <summary>
       /// 得到基于日期的名称，如2008.12.21-2008.12.25
       /// </summary>
       /// <returns></returns>
       public string GetNameWithData(bool KeepMoth)
       {
           // The start is always written in full as yyyy.MM.dd. Within one year, the finish adds
           // only its day when the month also matches and KeepMoth is false, and adds month and
           // day otherwise; across years both dates are written in full. For example, 03.05 to
           // 03.09 of one year gives '<year>.03.05-09', or '<year>.03.05-03.09' with KeepMoth
           // true.
           string sName = "";

           int nStartYear =StartDate.Year;
           string syear1 = nStartYear.ToString();
           int nStartMont =StartDate.Month ;
           string smonth1 =nStartMont.ToString();
           string sday1 = StartDate.Date.ToString() ;

           int nFinishTime =FinishDate.Year ;
           string syear2 =nFinishTime.ToString() ;
           int nFinishMonth =FinishDate.Month ;
           string smonth2 =nFinishMonth.ToString();
           string sday2 = FinishDate.Date.ToString();

           sName = StartDate.ToString("yyyy.MM.dd");
           if (syear1 ==syear2)
           {
               if (smonth1 ==smonth2  && !KeepMoth) sName += "-" + FinishDate.ToString("dd");
               else sName += "-" + FinishDate.ToString("MM.dd");
           }
           else sName = StartDate.ToString("yyyy.MM.dd") + "-" + FinishDate.ToString("yyyy.MM.dd");

           return sName;
       }
       
       

       /// <summary>
        /// 取工序的属性值相应的说明文字,这个工序值，都是在cJkProce中的自带属性
       /// </summary>
       /// <param name="sPntCode"></param>
       /// <returns></returns>
       public object GetProcessText(string sPntCode)
       {
           int gLonPro4=15;
              
              // Any exception thrown while reading a value is swallowed, and the method falls
              // through to return null.
              try
               {
                  // Codes map to properties, so the result type varies: DateTime for the date
                  // codes, double for the cost codes, and string for 'BH', 'MC', 'ZD' and 'ZRR'.
                  // Paired codes return the same field, 'BQYF' and 'YQK' both compute ShouldCost,
                  // and an unknown code returns null.
                  switch (sPntCode)
                  {
                      case "BH": return ShowID;
                      case "MC": return Name;
                      case "KSRQ": return StartDate;  
                      case "JSRQ": return FinishDate;
                      case "TBRQ": return InDate;

                      case "BQQZ":
                      case "QZHJ": return CostDayWork;

                      case "BQBG":
                      case "BGHJ": return CostAlter;

                      case "BQSP":
                      case "SPHJ": return CostCompensate;

                      case "BQJH":
                      case "JHHJ": return CostPunish;

                      case "BQKYFK":
                      case "KYFK": return CostHold2;

                      case "BQKZBJ":
                      case "KZBJ": return CostBail;

                      case "BQJGF":
                      case "JGF": return CostOwner;

                      case "BQJC":
                      case "JC": return CostAdjust;



                      case "BQWCHT":
                      case "HTLHJ": return ApplyFare;


                      case "BQYF": return ShouldCost();
                      case "YFK": return CostAdvance;
                      case "ZFK": return CostPay;
                      case "YQK": return ShouldCost();
       
                      case "LJYF": return TolMustPay;
                      case "LJSF": return TolRealityPay;

                     case "BQDJXM":
                         return CompleteDJXM ;

                     case "BQZJXM":
                          return CompleteZJXM ;

                     case "BQAWF":
                          return CompleteAWF;

                     case "ZZJ":
                      case "GCHJ": return CostTotal;
                      
                      case "ZD":
                           // Flow states -2, -1, 0 and 100 have fixed labels; every other value,
                           // including 1 to 3, returns the in-progress label.
                           switch(gFlowState)
                            {
                                    case -2 : return "中止";
                                    case -1: return "退回";
                                    case 0: return "未提交";
                                    case 100 : return "已归档";
                                    default: return "正在办理";
                            }

                      case "ZRR":
                           return "";
                 }
              }
              catch{}
           return null;
       }

       #endregion


       #region 工程造价，未来可以整合到签证索赔的统计费用的函数
       /// <summary>
       /// 拱清除合同值
       /// </summary>
       public void ClearPactValue()
       {
           // The resets below can raise SaveState: CostTotal and the tolerance setters raise it to
           // NoReckon, and CostAdvance sets 6. The SaveState setter moves down only to
           // EmployStore, so writing nState back restores it only when nState is EmployStore. If
           // no reset changed a value, the state is left untouched.
           int nState = SaveState;
           TolMustPay = 0;
           TolRealityPay = 0;
           ApplyFare = 0;
           // On a node of Type GZZC with a non-zero total, this also zeroes CostOutput through the
           // CostTotal setter.
           CostTotal = 0;


           CostPay = 0;
           CostAlter = 0;
           CostIndirect = 0;
           CostOutput = 0;
           CostBail = 0;
           CostOwner = 0;
           CostHold2 = 0;
           CostAdjust = 0;
           CostDayWork = 0;
           CostCompensate = 0;
           CostAdvance = 0;
           CostOuter = 0;
           CostPunish = 0;
           CompleteAWF = 0;
           CompleteDJXM = 0;
           CompleteZJXM = 0;

           SaveState = nState;
       }

       



        /// <summary>
        /// 合同预付款（结合此工序）
        /// </summary>
       private double costadvance = 0.00;
        public double CostAdvance
        {
            get { return costadvance; }
            // Only changes of at least 0.01 are stored, so going from 100.00 to 100.005 is
            // ignored. A stored change sets SaveState to 6 directly.
            set { if (Math.Abs(costadvance - value) >= Convert.ToDouble(0.01)) { SaveState =6 ; costadvance = value; } }
        }


        
       /// <summary>
        /// 送审金额(同预算金额)
       /// </summary>
       private double costplan = 0.00;
        public double CostPlan
        {
            get { return costplan; }
            set { costplan = value; }
        }





       /// <summary>
       /// 某个工序处理完，清帐费用（合同总价的影响因素）
       /// </summary>
       private double costtotal = 0.00;
       public double CostTotal
       {
           get { return costtotal; }
           set
           {
               // An exact comparison, unlike the 0.01 tolerance of the other tracked cost setters.
               // For a node of Type GZZC, each change also copies the new total into CostOutput.
               if (costtotal != value)
               {
                   
                   if (base.Type == (int)EnumCostType.JkUnit_GZZC) CostOutput = value;

                   costtotal = value;
                   SaveState = (int)EnumSaveState.NoReckon;
               }
           }
       }

       /// <summary>
       /// 送审金额（送审的时候改成送审金额） 保险费，临时设施费
       /// </summary>
       private double applyfare = 0.00;
       public double ApplyFare
       {
           get { return applyfare; }
           set { applyfare = value; }
       }

       /// <summary>
       /// 某个工序处理完，变更费用（合同总价的影响因素）
       /// </summary>
       private double costalter = 0.00;
       public double CostAlter
       {
           get { return costalter; }
           set { costalter = value; }
       }


       /// <summary>
       /// 施工的费用=CostTotal-CostOwner-CostAdjust
       /// </summary>
       private double costoutput = 0.00;
       public double CostOutput
       {
           get { return costoutput; }
           set { costoutput = value; }
       }



       /// <summary>
       /// 合同预存款（结合此工序）
       /// </summary>
       private double costindirect = 0.00;
       public double CostIndirect
       {
           get { return costindirect; }
           set { costindirect = value; }
       }


       /// <summary>
       /// 合同期间已经支付费用
       /// </summary>
       private double costpay = 0.00;
       public double CostPay
       {
           get { return costpay; }
           set { costpay = value; }
       }


       
       /// <summary>
       /// 合同到期属于企业额外的费用（指，在附件内定义为施工方，业主造成的费用）
       /// </summary>
       private double costouter = 0.00;
       public double CostOuter
       {
           get { return costouter; }
           set { costouter = value; }
       }

       /// <summary>
       /// 签证单对多单项次数
       /// </summary>
       private double completedjxm = 0.00;
       public double CompleteDJXM
       {
           get { return completedjxm; }
           // Differences under 0.01 are dropped, so small += steps are lost: 10.00 += 0.004 leaves
           // 10.00 and SaveState unchanged. CompleteZJXM, CompleteAWF, CostBail, CostHold2,
           // CostAdjust and CostPunish follow the same rule and raise SaveState to NoReckon.
           set { if (!(Math.Abs(completedjxm - value) < 0.01)) { completedjxm = value; SaveState = (int)EnumSaveState.NoReckon; } }
       }
       /// <summary>
       /// 签证单对总价受影响的项数
       /// </summary>
       private double completezjxm = 0.00;
       public double CompleteZJXM
       {
           get { return completezjxm; }
           set { if (!(Math.Abs(completezjxm - value) < 0.01)) { completezjxm = value; SaveState = (int)EnumSaveState.NoReckon; } }
       }


       /// <summary>
       /// 签证对概预算文件提出质疑的工作，（影响目前的工作量--straffregion）。
       /// </summary>
       private double completeawf = 0.00;
       public double CompleteAWF
       {
           get { return completeawf; }
           set { if (!(Math.Abs(completeawf - value) < 0.01)) { completeawf = value; SaveState = (int)EnumSaveState.NoReckon; } }
       }

       /// <summary>
       /// 扣押保金总额
       /// </summary>
       private double costbail = 0.00;
       public double CostBail
       {
           get { return costbail; }
           set { if (!(Math.Abs(costbail - value) < 0.01)) { costbail = value; SaveState = (int)EnumSaveState.NoReckon; } }
       }

       /// <summary>
       /// 扣押预付款总额
       /// </summary>
       private double costhold2 = 0.00;
       public double CostHold2
       {
           get { return costhold2; }
           set { if (!(Math.Abs(costhold2 - value) < 0.01)) { costhold2 = value; SaveState = (int)EnumSaveState.NoReckon; } }
       }

       /// <summary>
       /// 回扣金额 ，业主不给施工方的钱，从左右的施工总价，对目前没有影响？回扣做成固定的单方，这个固定的单方，生成什么面积，扣除项目才能减少余额，准确的方式是前置模块的工料分析后，进行设计变更，进行造价调整
       /// </summary>
       private double costowner = 0.00;
       public double CostOwner
       {
           get { return costowner; }
           // This setter, like those of CostDayWork, CostCompensate, CostAlter, CostPay and the
           // other untracked amounts, does not touch SaveState, so changing only these leaves
           // vChange as it was.
           set { costowner = value; }
       }

       /// <summary>
       /// 零时工产生的费用
       /// </summary>
       private double costdaywork = 0.00;
       public double CostDayWork
       {
           get { return costdaywork; }
           set { costdaywork = value; }
       }


       /// <summary>
       /// 索赔造成的费用
       /// </summary>
       private double costcompensate = 0.00;
       public double CostCompensate
       {
           get { return costcompensate; }
           set { costcompensate = value; }
       }

       /// <summary>
       /// 其他造成的调整费用
       /// </summary>
       private double costadjust = 0.00;
       public double CostAdjust
       {
           get { return costadjust; }
           set { if (!(Math.Abs(costadjust - value) < 0.01)) { costadjust = value; SaveState = (int)EnumSaveState.NoReckon; } }
       }

       /// <summary>
       /// 扣款相关的项
       /// </summary>
       public double costpunish=0.00;
       /// <summary>
       /// The backing field costpunish is public, so writing it directly skips both the tolerance
       /// check and SaveState.
       /// </summary>
       public double CostPunish
       {
           get { return costpunish; }
           set { if (!(Math.Abs(costpunish - value) < 0.01)) { costpunish = value; SaveState = (int)EnumSaveState.NoReckon; } }
       }

       /// <summary>
       /// 应该付款费用=计算条件
       /// </summary>
       /// <returns></returns>
       public double ShouldCost()
       {
            // Type comes from the base class. GCZJ adds eight adjustment fields to CostTotal, GCJS
            // returns CostTotal alone, GZZC adds CostOwner and CostAdjust to CostTotal, and any
            // other type yields 0. For example, a GZZC node with CostTotal 1000, CostOwner -50 and
            // CostAdjust 20 gives 970.
            switch (base.Type)
           {
               case (int)EnumCostType.JkUnit_GCZJ: return (CostTotal + CostDayWork + CostAlter + CostCompensate + CostAdjust+CostBail+CostHold2+CostOwner+CostPunish);
               case (int)EnumCostType.JkUnit_GCJS: return CostTotal;
               case (int)EnumCostType.JkUnit_GZZC: return CostTotal + CostOwner + CostAdjust;
               default: return 0;
           }
       }

       /// <summary>
        /// 总计应付费用
       /// </summary>
       private double tolmustpay = 0.00;
       public double TolMustPay
       {
           get { return tolmustpay; }
           set { tolmustpay = value; }
       }

       /// <summary>
        /// 总计实得金额
       /// </summary>
       private double tolrealitypay= 0.00;
       public double TolRealityPay
       {
           get { return tolrealitypay; }
           set { tolrealitypay = value; }
       }


       /// <summary>
       /// 以sProce这个造价项目，计算节点的费用，添加到工艺节点中，调用前，应先Clear()
       /// </summary>
       /// <param name="sProce"></param>
       public void TotalProceFare(cJkProces sProce)
       {
           try
           {
               // Deleted and GZZJ children contribute nothing. The switch goes by the child's
               // Type, while this node's own Type only matters through the CostTotal setter.
               if (sProce.IsDele) return;
               if (sProce.Type == (int)EnumCostType.JkUnit_GZZJ) return;


               // The sums accumulate across calls, which is why ClearPactValue has to zero them
               // before a pass over the children. JSLXZ, JSSPZ and SGBGZ each add the child's
               // CostTotal to their own field and to CostOuter; SGKKZ adds it only to CostPunish.
               switch (sProce.Type)
               {
                   case (int)EnumCostType.JkUnit_JSLXZ:
                       CostDayWork += sProce.CostTotal;
                       CostOuter += sProce.CostTotal;
                       break;
                   case (int)EnumCostType.JkUnit_JSSPZ:
                       CostCompensate += sProce.CostTotal;
                       CostOuter += sProce.CostTotal;
                       break;
                   case (int)EnumCostType.JkUnit_SGBGZ:
                       CostAlter += sProce.CostTotal;
                       CostOuter += sProce.CostTotal;
                       break;
                   case (int)EnumCostType.JkUnit_SGKKZ:
                       CostPunish += sProce.CostTotal;
                       break;
                   case (int)EnumCostType.JkUnit_GZZC:
                       // Each GZZC child appends a space and its name, so Name grows on every
                       // call. ClearPactValue does not reset it, and the Name setter marks the
                       // node whenever the text changes.
                       Name += (" " + sProce.Name);
                       CostOutput += sProce.CostTotal;
                       // If this node is itself GZZC, the CostTotal setter then overwrites
                       // CostOutput with the new CostTotal, replacing the sum just added to it.
                       CostTotal += sProce.CostTotal;
                       CostOwner += sProce.CostOwner;
                       // CostAdjust and the three Complete counters go through the 0.01 tolerance,
                       // so a child that adds less than 0.01 leaves them unchanged.
                       CostAdjust += sProce.CostAdjust;
                       CompleteDJXM += sProce.CompleteDJXM;
                       CompleteZJXM += sProce.CompleteZJXM;
                       CompleteAWF += sProce.CompleteAWF;
                       break;
                   case (int)EnumCostType.JkUnit_GZZJ:
                       break;
                   case (int)EnumCostType.JkUnit_GZZS:
                       break;
               }


           }
           catch (Exception E) { throw E; }
       }

       /// <summary>
       /// 复制一个本身
       /// </summary>
       /// <returns></returns>
       public cJkProces CopyProces()
       {
           // Any failure in serialization or deserialization returns null instead of throwing, so
           // callers have to check the result.
           try
           {
               using (System.IO.MemoryStream ms = new System.IO.MemoryStream(1000))
               {
                   // Serializes the whole object graph reachable from this node, so referenced
                   // serializable objects are copied rather than shared.
                   System.Runtime.Serialization.Formatters.Binary.BinaryFormatter b = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter(null,
                            new System.Runtime.Serialization.StreamingContext(System.Runtime.Serialization.StreamingContextStates.Clone));
                   b.Serialize(ms, this);

                   // Rewinds the stream so Deserialize reads from the first byte written.
                   ms.Seek(0, System.IO.SeekOrigin.Begin);
                   object retValue = b.Deserialize(ms);
                   ms.Close();
                   return (cJkProces)retValue;
               }
           }
           catch { return null; }
       }
   
       #endregion
    }
}
