/*
 * Turns compact column specs into Access DDL and applies it to a database file. Each group string,
 * such as "TEXT:PName,Ver", becomes bracketed column definitions. BuildTable then either creates
 * the table with them or, when the table already exists, tries to add each one with ALTER TABLE.
 * The public Create methods each open their own file through BuildFile, build one or more tables
 * and close it. The method_N builders and the index helpers instead go through the shared
 * createMdb, so they act on whatever file that object has open. Builders chained with && stop at
 * the first one that returns false.
 */
using System.Collections.Generic;
using cJKBasicDB;

namespace evroLio
{
    /// <summary>The table builders: each creates its tables where they are missing, or adds their missing columns.</summary>
    public partial class CareteOrTidyMDB
    {
        /// <summary>
        /// Each type prefix ends in the colon that BuildTable splits on, so T + "Name,Code" reads
        /// as two TEXT columns. COUNTER is Access's auto-numbering type. A prefix may carry more
        /// than a type, as "INTEGER DEFAULT 0:" does below.
        /// </summary>
        private const string T = "TEXT:", M = "MEMO:", D = "DOUBLE:", I = "INTEGER:", B = "BIT:", AutoID = "COUNTER:";

        /// <summary>Creates the table on the open file, or adds the columns it lacks (its rows stay). Each group is "TYPE:col,col".</summary>
        private static bool BuildTable(CreateMDB mdb, string sTable, string sKey, params string[] sGroups)
        {
            // Collects one definition per column across all groups; with no groups the list is
            // empty and the CREATE statement gets an empty column list.
            List<string> cols = new List<string>();
            foreach (string sGroup in sGroups)
            {
                // Every group needs a colon: IndexOf returns -1 without one, and Substring(0, -1)
                // then throws. Only the first colon splits, so the type part cannot contain one.
                int i = sGroup.IndexOf(':');
                // Example: "DOUBLE:PArea,PSumFare" gives i = 6 and the definitions "[PArea]
                // DOUBLE" and "[PSumFare] DOUBLE". Names are taken exactly as written, so a space
                // after a comma would become part of the column name.
                foreach (string sCol in sGroup.Substring(i + 1).Split(','))
                    cols.Add("[" + sCol + "] " + sGroup.Substring(0, i));
            }
            // A new table gets its columns and key in one statement, and the result of that
            // statement is what the method returns.
            if (!mdb.ExistTable(sTable))
                return mdb.ExecuteSql("CREATE TABLE [" + sTable + "] (" + string.Join(", ", cols) + (string.IsNullOrEmpty(sKey) ? "" : ", PRIMARY KEY (" + sKey + ")") + ")");
            // On an existing table every column is tried and no result is checked. A column the
            // table already has just makes its own statement fail, while the missing ones are
            // added. Existing rows are left as they are, and the method still returns true.
            foreach (string sCol in cols)
                mdb.ExecuteSql("ALTER TABLE [" + sTable + "] ADD COLUMN " + sCol);
            return true;
        }

        /// <summary>
        /// Builds on the file held by this instance's createMdb rather than opening one, which lets
        /// the method_N builders run one after another on the same open file.
        /// </summary>
        private bool Build(string sTable, string sKey, params string[] sGroups)
        {
            return BuildTable(this.createMdb, sTable, sKey, sGroups);
        }

        /// <summary>
        /// Index names follow ix_&lt;table&gt;_&lt;column&gt;, so two indexes on one table need
        /// different columns, as method_29 (id) and method_40 (ParentID) have.
        /// </summary>
        private bool Index(string sTable, string sColumn)
        {
            this.createMdb.ExecuteSql("CREATE INDEX [ix_" + sTable + "_" + sColumn + "] ON [" + sTable + "] ([" + sColumn + "])");
            // ExecuteSql's answer is dropped: a CREATE INDEX that fails, for example on a missing
            // table, still returns true and does not break a chain of index builders.
            return true;
        }

        /// <summary>Opens (or creates) a file, runs one builder on it and closes it.</summary>
        private static bool BuildFile(string sFileName, string sTable, string sKey, params string[] sGroups)
        {
            // An empty or null name fails at once, before anything is opened.
            if (string.IsNullOrEmpty(sFileName)) return false;
            CreateMDB mdb = new CreateMDB();
            try
            {
                // The && skips the table when the file cannot be opened or created. The finally
                // below closes the connection whether the build succeeds, fails or throws, so each
                // call leaves the file closed.
                return mdb.CreateNewFile(sFileName) && BuildTable(mdb, sTable, sKey, sGroups);
            }
            finally
            {
                mdb.CloseMDB();
            }
        }

        /// <summary>The settings database (IndFile): report, analysis and fee templates.</summary>
        public bool CreateCostSetup(string sFileName)
        {
            // The print and analysis templates share this one column list and the PCode key, so
            // both tables are built identical.
            string[] mould = { I + "PCode,ParentID,POrder,GroupID,DBType", T + "PName,mFareTemplate,FlowInfo,pSymbol", B + "IsDir,IsGroup", M + "XmlMark,Remark,BeltData" };
            // Each BuildFile reopens and closes the same file, and the && chain leaves later
            // tables unbuilt once one step fails. FareType gets its default of 0 through its type
            // prefix.
            return BuildFile(sFileName, "mPrintTemplate", "PCode", mould) && BuildFile(sFileName, "Analytemplate", "PCode", mould)
                && BuildFile(sFileName, "mFareTemplate", "PntID", I + "PntID,Parent", "INTEGER DEFAULT 0:FareType", T + "PCode,PName", B + "IsDir", M + "xmlmark");
        }

        /// <summary>The register of recent files (JkRegister.hist).</summary>
        public bool CreateFRegister(string sFileName)
        {
            // An auto-numbered FID with an empty key: the table gets the counter column but no
            // primary key.
            return BuildFile(sFileName, "OpenFileInfo", "", AutoID + "FID", T + "FName,FPath,LockID,PCostDate,PUpLoadDate,bztime", I + "PjStype,State", D + "PArea,PSumFare");
        }

        /// <summary>The backup file of a unit project (.back, .bksh).</summary>
        public bool CreateBackFile(string sFileName, bool NoIndex = false)
        {
            // vData uses LONGBINARY, Access's type for large binary values; like OpenFileInfo, the
            // table has a counter column but no primary key.
            return BuildFile(sFileName, "backups", "", AutoID + "ID", T + "WriteDate,Ver", D + "FColligate", I + "xNumber", "LONGBINARY:vData");
        }

        // The primary key stays whatever NoIndex says: the saves' command builders need it to update a row.
        private static string Key(bool NoIndex, string sKey)
        {
            return sKey;
        }

        //工程信息
        private bool method_0(bool NoIndex)
        {
            // Each method_N builder is one Build call whose key passes through Key unchanged, so
            // the project table always gets the ProjId primary key.
            return Build("PJInfo", Key(NoIndex, "ProjId"), I + "ProjId,PStype,BulidVer,dState,NowCourse",
                T + "PName,Paragraph,Ver,PCode,AreaCode,OpenNode,InfoPriceName,Relation,WorkDuty,PastWord,LockID,PntType,EnType,gRaState,PriceWeight", M + "RationPath,PjInfo,FareInfo,PRemark",
                D + "PjArea,HJF,HJD,HJZ,HJB,PerAdvance,PerBail,PerManpower,PerMaterial,PerMachine");
        }

        //分部及清单
        private bool method_1(bool NoIndex)
        {
            return Build("PWBSINFO", Key(NoIndex, "PartID"), T + "PartID,WOrder,sWBSID,StateID,Parent,wName,Unit,BOQ,Combination,xMount,gFareType,mFareType,speciality,PjFareSet,deMark,BulidUserID,WorkDutyID,JobLabel,AnalyseBranch,AnalyseItem,ApplyID",
                I + "pStype,qFareType,gCalType,InputType,NoOpen,aDecimalt,vBackColor,LockState", B + "BlnMain,bDel", M + "Expressions,iBond,JSGZ,GCNR,ResultFare",
                D + "Amount,TotalFare,FColligate,DeTotalFare,OtherFare,WriteFare,ControlFare,nTaxFare,ZCSBFare,Modulus,FareChange,Applysemodulus,ApplyNum,ApplyPrice,ApplyFare,ApplyResult");
        }

        //定额子目
        private bool method_8(bool NoIndex)
        {
            return Build("Task_Engine", Key(NoIndex, "PartID"), T + "PartID,WBSID,RationID,MeRationID,name,Unit,CODE,gFareType,mFareType,WOrder,FareOrigin,TBond,RBond,Remark5,Remark7,TaskMark,ApplyID",
                I + "stype,qFareType,gCalType,aDecimalt,vBackColor", B + "bDel", M + "Expressions,JSGZ,GCNR,ResultFare",
                D + "Amount,tModulus,TotalFare,WkFare,WkNum,StFare,MaFare,FacilityFare,WJJFare,OtherFare,WriteFare,ConsuFare1,ConsuFare2,wkModu,maModu,QtModu,stModu,nTaxFare,StFareKS,MaFareKS,FacilityFareKS,WJJFareKS,WJJFareLS,DrTotalFare,DrWkFare,DrStFare,DrmaFare,ApplyNum,ApplyPrice,ApplyFare");
        }

        //子目资源
        private bool method_2(bool NoIndex)
        {
            // The composite key PartID,ReID lets one item hold many resources, but each resource
            // only once.
            return Build("Task_Resource", Key(NoIndex, "PartID,ReID"), T + "ID,PartID,ReID,Parent,ResourceID,OldRID", I + "Rtype,bytAttrib",
                D + "Amount,rModulus,OldRNum", B + "IsPHB,IsBe,IsTotalNum,bDel");
        }

        //工程资源
        private bool method_3(bool NoIndex)
        {
            // Keyed on ResourceID alone, so each project resource has one row.
            return Build("Data_Resource", Key(NoIndex, "ResourceID"), T + "ResourceID,ShowID,Name,RStandard,Unit,Dept,SortID,StandardID,ProvidID,Provider,Intro,Produce,PHBPart,DeductType",
                I + "Stype,vBackColor", B + "IsPHB,MainR,Temporarily,BlnPrint,IsPlus,IsAppraise,IsOwner",
                D + "MartPrice,RationPrice,Amount,OriginalPrice,ConsultPrice,GyPrice,rModulus,PerTax,NTaxMUL,UserFareTaxD,TaxDPrice");
        }

        //评分表
        private bool method_4(bool NoIndex)
        {
            return Build("PfDictionary", Key(NoIndex, "ID"), T + "ID,QFareID,PfCode,PfName,PjV,Proviso,PfDefault,FareStype", B + "bDel");
        }

        //进度阶段
        private bool method_5(bool NoIndex)
        {
            // Three tables in one builder: the phase table with its TermID key, then the budget
            // and resource tables with no key at all. A failure in one skips those after it.
            return Build("Sche_Phase", Key(NoIndex, "TermID"), T + "TermID,Schedule,Balance,ProcCode,ProcName,ProjID,projtime,Startdate,Finishdate,Submitdate,FlowUserID,FlowRole,PriceInfo",
                I + "Proctype,wOrder,state", M + "sReMark,costvalues",
                D + "reportFare,totalfare,CompleteCost,CompleteDJXM,CompleteZJXM,CompleteAWF,holdcost1,holdcost2,ownercost,adjustcost,CostAlter,paycost,CostPunish,CostChange,CostCompensate")
                && Build("Sche_Budget", "", T + "PartID,BudgetID,TermID,DeMark", D + "aMount,TotalFare,FColligate,ApplyNum,ApplyPrice,ApplyFare,ResultFare", B + "BDel")
                && Build("Sche_Resource", "", T + "ResourceID,ShowID,TermID", D + "Amount,PerTax,NTaxMUL,TaxDPrice,UserFareTaxD,MartPrice,GyPrice,DifRatio", B + "bDel");
        }

        //费用表
        private bool method_6(bool NoIndex)
        {
            return Build("Data_FareRecord", Key(NoIndex, "QItemID"), T + "QItemID,QFareID,sCode,QName,FCode,SOrder,dDefault,FareMark,Psymbols,ProgramerName,FareStype",
                I + "QType,fLevel,itemType", D + "Modulus", M + "Expressions,PntRule", B + "bDel,IsStat,IsTol,TolBill,TolProj,IsPnt");
        }

        //节点费用公式
        private bool method_7(bool NoIndex)
        {
            // Keyed on the pair PartID,QItemID, so a node holds one formula per fee item.
            return Build("Data_FareExpres", Key(NoIndex, "PartID,QItemID"), T + "ID,QItemID,PartID,gFareType,TermID,UserInput,PntRule,uMark",
                D + "Modulus", M + "Expressions", B + "BEdit,bDel");
        }

        //节点取费设置
        private bool method_9(bool NoIndex)
        {
            return Build("Dept_FareSetup", Key(NoIndex, "PartID"), T + "PartID,PjFareSet,QFareID", B + "bDel");
        }

        //工程量计算式
        private bool method_10(bool NoIndex)
        {
            // Keyed by PartID,FormulaID: a node may hold many formulas, but each FormulaID only
            // once within it.
            return Build("Data_Formulas", Key(NoIndex, "PartID,FormulaID"), T + "FormulaID,PartID,GclName,GclPosition,GclVoucher,TermID,FormulaMark,FloorID,ParenID",
                I + "GclDigital,GclOrder,FormulaType,ObjType,vBackColor", D + "GclModulus,GclAmount", M + "GclExpress,PrintText", B + "bDel,vConfirm");
        }

        //标记
        private bool method_11(bool NoIndex)
        {
            return Build("DataMarks", Key(NoIndex, "ID"), T + "ID,PartID,TermID,mNode", I + "DateType,ItemType,vSeat");
        }

        //计算结果
        private bool method_12(bool NoIndex)
        {
            // With no key, the result table accepts repeated PartID,QItemID pairs.
            return Build("Data_ResultFare", "", T + "PartID,QItemID", D + "dResult,dBase", B + "BDel");
        }

        //配合比资源 (the mix ratios DatasetPHBRes reads; Data_Node is an old file's table: where it exists, its notes replace the marks)
        private bool method_13(bool NoIndex)
        {
            return Build("PHB_Resource", "", T + "ResourceID,PBRID,OldRID", I + "Rtype,bytAttrib", D + "Amount,rModulus,OldRNum", B + "bDel");
        }

        //费用项目计算程序
        private bool method_14(bool NoIndex)
        {
            // Keyed on QFareID,FCode, so one fee program holds each fee code once.
            return Build("FarePro", Key(NoIndex, "QFareID,FCode"), T + "ID,QFareID,FCode,fName,CalcRule,ms,BOQ,Dept,ProgramerName,MBound",
                D + "Modulus", M + "Expressions,Condition", B + "bDel");
        }

        //资源税率
        private bool method_15(bool NoIndex)
        {
            return Build("ResouceTax", "", T + "TaxKind", D + "TaxPer");
        }

        //费用文件的费用项目
        // The original layout that SaveFareTempletMDB writes: no QType, so ReadMDBFareTab reads every row as an item.
        private bool method_16()
        {
            // Takes no NoIndex and passes an empty key, so FareInfo has no primary key.
            return Build("FareInfo", "", T + "FCode,sCode,FName,ProgramerName,CalcRule,Psymbols", I + "itemType,pStype",
                D + "Modulus", M + "Expressions,Remark", B + "IsTol,TolBill,TolProj,IsShow");
        }

        // The TPS exchange tables (SaveTPS) and their indexes.
        private static readonly string[] BillCols = { T + "id,BM,MC,sm,DW,ParentID", D + "GCL,HJ,DJ,RGFHJ,CLFHJ,JXFHJ,QTFHJ,ZHFHJ", I + "PLSX,ZYQD", M + "GCNR" };

        private bool method_17()
        {
            return Build("工程属性表", "", T + "GCMC,JGLX,GCLB,JCLX,ZSLX,TBXZ", M + "PjInfo", D + "JZMJ,GCZZJ,RGF,CLF,JXF,FBFXF,CSXMF,QTXMF");
        }

        private bool method_18()
        {
            // The fixed groups come first; the loop then adds ten numbered fee sets.
            List<string> cols = new List<string> { T + "id,ParentID,BM,MC,sm", I + "vLevel,LX,PLSX", D + "HJ,RGFHJ,CLFHJ,JXFHJ,QTFHJ,FBFXF,CSXMF,QTXMF" };
            // Each pass packs a TEXT group and a DOUBLE group into one string joined by |, since a
            // single group can carry only one type. For example, n = 3 gives
            // "TEXT:QFXM3,QFGS3|DOUBLE:QFXS3,QFJS3,QFHJ3".
            for (int n = 1; n <= 10; n++)
                cols.Add(string.Format("TEXT:QFXM{0},QFGS{0}", n) + string.Format("|DOUBLE:QFXS{0},QFJS{0},QFHJ{0}", n));
            // Joining on | and splitting again turns the list into separate groups, 3 + 20 in all,
            // for 16 + 50 = 66 columns.
            return Build("单项工程信息表", "", string.Join("|", cols).Split('|'));
        }

        /// <summary>
        /// The four bill tables below share BillCols, so they have the same columns and differ only
        /// in name.
        /// </summary>
        private bool method_19() { return Build("分部分项工程量清单表", "", BillCols); }

        private bool method_20() { return Build("措施项目表", "", BillCols); }

        private bool method_21() { return Build("其它项目表", "", BillCols); }

        private bool method_22() { return Build("零星项目表", "", BillCols); }

        private bool method_23()
        {
            return Build("定额子目表", "", T + "id,ZMBH,WBS,ZMMC,DW", D + "JJ,GCL,RGF,CLF,JXF,sbf,QTF,ZHF,RGGR", I + "PLSX");
        }

        private bool method_24()
        {
            // Here id is INTEGER, while the other TPS tables that have an id hold it as TEXT.
            return Build("子目工料机表", "", I + "id", T + "GLJBH,QDID,GLJMC,GLJGG,DW", D + "XL,SCJ,dEJ");
        }

        private bool method_25()
        {
            return Build("工料机汇总表", "", T + "id,GLJMC,GG,DW", I + "LX", D + "XL,scdj,DEDJ", B + "Main");
        }

        private bool method_26()
        {
            return Build("人工汇总表", "", T + "id,MC,DW", D + "XL,DJ,HJ");
        }

        private bool method_27()
        {
            return Build("暂估资源表", "", T + "id,GLJMC,GG,DW", I + "LX", D + "XL,scdj,DEDJ");
        }

        /// <summary>
        /// The index builders assume their tables were built first by method_17 to method_27; on a
        /// missing table the statement fails and Index still returns true.
        /// </summary>
        private bool method_28() { return Index("工程属性表", "GCMC"); }

        private bool method_29() { return Index("单项工程信息表", "id"); }

        private bool method_30() { return Index("分部分项工程量清单表", "id"); }

        private bool method_31() { return Index("措施项目表", "id"); }

        private bool method_32() { return Index("其它项目表", "id"); }

        private bool method_33() { return Index("零星项目表", "id"); }

        private bool method_35() { return Index("定额子目表", "id"); }

        private bool method_36() { return Index("子目工料机表", "id"); }

        private bool method_37() { return Index("工料机汇总表", "id"); }

        private bool method_38() { return Index("人工汇总表", "id"); }

        private bool method_39() { return Index("暂估资源表", "id"); }

        private bool method_40() { return Index("单项工程信息表", "ParentID"); }

        /// <summary>
        /// Of the tables with a ParentID column, only this one and 单项工程信息表 get an index on it here.
        /// </summary>
        private bool method_41() { return Index("分部分项工程量清单表", "ParentID"); }
    }
}
