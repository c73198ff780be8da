/*
 * Loads, builds, converts and saves fare templates. It reads a catalogue tree of templates either
 * from the project's web service or from a local MDB file, parses single fare tables from XML or
 * from MDB tables, and writes a fare table back out as MDB rows or as XML. Every method that
 * switches the inherited ConnType and MconnString to reach a source restores both in a finally
 * block, so callers keep their own connection settings. MDB rows go through ReadMDBFareTab, which
 * builds items with method_7 and then attaches calculation items (method_8), the pricing
 * dictionary (method_9) and, for file reads, resource tax rates (method_10). XML text or files go
 * through ReadFareXMLFile and ReadFareXMLNode, and method_11 rewrites expressions on both the
 * write and read sides.
 */
using cJKTools;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace evroLio
{
    /// <summary>
    /// Works through the connection helpers it inherits from cMouldData (ConnType, MconnString,
    /// GetWriteDataSet, GetExecuteObj and others) and acts on the project and floor exposed by
    /// NowProject and NowFloor.
    /// </summary>
    public class cDBFare : cMouldData
    {
        /// <summary>
        /// Backing list for m_FareAttachs; stays null until GetPKPMFareTab finds a matching file or
        /// method_6 loads the catalogue.
        /// </summary>
        private List<cJKBasicPart.cMouldBasic> list_2 = null;



        /// <summary>
        /// Catalogue of template nodes. GetPKPMFareTab appends to it without clearing, so a second
        /// scan of the same folder adds the same files again, while method_6 replaces the whole
        /// list with the GetNetFareTemplet result.
        /// </summary>
        public List<cJKBasicPart.cMouldBasic> m_FareAttachs
        {
            get
            {
                return this.list_2;
            }
            set
            {
                this.list_2=value;
            }
        }

        /// <summary>
        ///  取工程或定额的成本表
        /// </summary>
        /// <returns></returns>
        private string method_5()
        {
            string DBTablename;
            // Only the Valuate program state selects t_Gs_faretemplate; any other state, and a
            // missing project, fall back to t_Dq_faretemplate. GetNetFareTemplet, BulidFareTab and
            // SaveFareMouldAttachs all call this, so catalogue, content and save use the same
            // table.
            if(base.NowProject!=null&&base.NowProject.gProgramState==cJKBasicKey.seldaNiaClassAlly.EngineWorkState.Valuate)
            {
                DBTablename="t_Gs_faretemplate";
            }
            else
            {
                DBTablename="t_Dq_faretemplate";
            }
            return DBTablename;
        }

        /// <summary>
        /// 产生成本表附件树
        /// </summary>
        /// <returns></returns>
        public List<cJKBasicPart.cMouldBasic> GetNetFareTemplet(string IndFile)
        {
            string c;
            string cONNType;

            // The MDB branch below overwrites both shared settings, so they are captured first and
            // put back in finally, on normal return, early return and exception alike.
            c=base.ConnType;
            cONNType=base.MconnString;
            // clist stays null on every early exit, so the caller gets null both when there is no
            // project and when the network check fails.
            List<cJKBasicPart.cMouldBasic> clist=null;
            string parentCode="";
            List<cJKBasicPart.cMouldBasic> result;
            try
            {
                if(base.NowProject==null)
                {
                    result=clist;
                }
                else
                {
                    int num=0;
                    string cSQLCommandText="";
                    string DBTablename="";
                    DataSet fareTableset;
                    // An empty IndFile selects the web service as the source; any other value is
                    // taken as the path of a local MDB holding the mFareTemplate table.
                    if(string.IsNullOrEmpty(IndFile))
                    {
                        // CheckUserNetState is asked first; on failure the method returns null
                        // without querying.
                        if(!base.NowProject.CheckUserNetState(true,true))
                        {
                            result=clist;
                            return result;
                        }
                        if(base.NowProject.g_Webs==null)
                        {
                            result=null;
                            return result;
                        }

                        DBTablename=method_5();
                        // Rows with FareType 0 apply to every program state, the others only to
                        // the state whose numeric value matches. The PCode order matters for the
                        // level calculation in the linking pass below.
                        cSQLCommandText=string.Concat(new object[]
                        {
                    "select PntID,Parent,PCode,pName,IsDir  from ",
                    DBTablename,
                    " where FareType =0 or FareType = ",
                    (int)base.NowProject.gProgramState,
                    " order by PCode ASC"
                        });
                        // This path calls the web service object directly and leaves ConnType
                        // unchanged.
                        fareTableset=base.NowProject.g_Webs.GetSQLDataSet(cSQLCommandText,false);
                    }
                    else
                    {
                        // A blank floor is the work area only when no floor is open.
                        if(base.NowFloor==null)
                        {
                            base.NowFloor=new evroLio.cValidFloor();
                        }
                        //使用MDB文件取得模板
                        base.ConnType="MDB";
                        // In MDB mode MconnString carries the bare file path, and GetWriteDataSet
                        // then reads from that file.
                        base.MconnString=IndFile;
                        DBTablename="mFareTemplate";

                        // Same filter and ordering as the web query; the column order differs, but
                        // rows are read by column name.
                        cSQLCommandText="select PntID,Parent,PName,PCode,IsDir  from "+DBTablename+
                            " where  FareType =0 or FareType = "+ (int)base.NowProject.gProgramState
                            +" order by PCode";
                        fareTableset=base.GetWriteDataSet(cSQLCommandText,false);
                    }

                    if(fareTableset==null)
                    {
                        result=clist;
                    }
                    else
                    {
                        cJKBasicPart.cMouldBasic pMould;
                        cJKBasicPart.cMouldBasic childMould;
                        pMould=new cJKBasicPart.cMouldBasic();
                        childMould=new cJKBasicPart.cMouldBasic();
                        //新表
                        parentCode="";
                        clist=new List<cJKBasicPart.cMouldBasic>();
                        // First pass: one flat node per row, each with an empty child list, so the
                        // linking pass can find any parent regardless of where its row appears.
                        foreach(DataRow dr in fareTableset.Tables[0].Rows)
                        {
                            childMould=new cJKBasicPart.cMouldBasic();
                            childMould.gChildMould=new List<cJKBasicPart.cMouldBasic>();
                            childMould.ID=CTools.GetFieldInt(dr["PntID"]);
                            childMould.ParentID=CTools.GetFieldInt(dr["Parent"]);
                            childMould.CatalogCode=CTools.GetFieldString(dr["PCode"]);
                            childMould.mName=CTools.GetFieldString(dr["pName"]);
                            childMould.IsDir=CTools.GetFileBoolean(dr["IsDir"]);
                            // ChangeState 0 marks freshly loaded nodes as unchanged, which
                            // SaveFareMouldAttachs relies on to skip them.
                            childMould.ChangeState=0;
                            clist.Add(childMould);
                        }

                        // The rows are already copied into nodes, so the DataSet is released
                        // before linking.
                        fareTableset.Clear();
                        fareTableset.Dispose();

                        //正式生成树级关系
                        foreach(cJKBasicPart.cMouldBasic cMouldBasic in clist)
                        {
                            pMould=null;
                            // A positive ParentID is tried first as a direct ID lookup; a zero or
                            // unmatched ParentID falls through to the catalogue code.
                            if(CTools.GetFieldInt(cMouldBasic.ParentID)>0)
                            {
                                pMould=clist.Find(x=>x!=null&&x.ID==cMouldBasic.ParentID);
                            }
                            if(pMould==null)
                            {
                                if(string.IsNullOrEmpty(cMouldBasic.CatalogCode))
                                {
                                    continue;
                                }
                                // The parent code is the text before the last dot, e.g. "01.02.03"
                                // gives "01.02"; a code with no dot, or whose last dot is its
                                // first character, has no parent and stays a root. A node with an
                                // empty code and no ID parent is skipped here.
                                num=cMouldBasic.CatalogCode.LastIndexOf(".");
                                if(num>0)
                                {
                                    parentCode=cMouldBasic.CatalogCode.Substring(0,num);
                                    pMould=clist.Find(x=>x!=null&&x.CatalogCode==parentCode);
                                }
                            }
                            if(pMould!=null)
                            {
                                if(pMould.gChildMould==null)
                                {
                                    pMould.gChildMould=new List<cJKBasicPart.cMouldBasic>();
                                }
                                // Level is the parent's current level plus one. Rows arrive
                                // ordered by PCode, so a prefix such as "01" is processed before
                                // "01.02", and for code-based links the parent's level is already
                                // final: if "01" has Level 0, "01.02" gets 1 and "01.02.03" gets
                                // 2.
                                cMouldBasic.Level=pMould.Level+1;
                                pMould.gChildMould.Add(cMouldBasic);
                            }
                            cMouldBasic.ChangeState=0;
                        }
                        result=clist;
                    }
                }
            }
            catch(Exception ex)
            {
                // Errors pass to the caller; the finally block still restores the connection
                // settings on the way out.
                throw ex;
            }
            finally
            {
                base.ConnType=c;
                base.MconnString=cONNType;
            }

            return result;
        }



        /// <summary>
        /// 按模板树级目录解读取费表
        /// </summary>
        /// <param name="nAttach"></param>
        /// <returns></returns>
        public cJkBasicObject.cFareTab BulidFareTab
            (cJKBasicPart.cMouldBasic nAttach,string IndFile)
        {
            // Returns the fare table stored as XML in the xmlmark column of nAttach's template
            // row. It returns null when there is no project, when the web path has no service, or
            // when no row is found, and after a message box on any error.
            cJkBasicObject.cFareTab result;
            if(base.NowProject==null)
            {
                result=null;
            }
            else
            {
                string cSQLCommandText;
                object cObj;

                string DBTablename;
                string c=base.ConnType;
                string cONNType=base.MconnString;
                try
                {
                    cSQLCommandText="";
                    if(string.IsNullOrEmpty(IndFile))
                    {
                        if(base.NowProject.g_Webs==null)
                        {
                            result=null;
                            return result;
                        }
                        // Unlike the catalogue read, the web path here goes through GetExecuteObj
                        // with ConnType set to Web instead of calling g_Webs directly.
                        base.ConnType="Web";
                        DBTablename=method_5();
                        cSQLCommandText=string.Concat(new object[]{"select xmlmark  from ",DBTablename
                    ," where PntID = "
                    ,nAttach.ID});
                    }
                    else
                    {
                        if(base.NowFloor==null)
                        {
                            base.NowFloor=new evroLio.cValidFloor();
                        }
                        //使用MDB文件取得模板
                        base.ConnType="MDB";
                        base.MconnString=IndFile;

                        // Nodes from an MDB library carry a positive PntID; nodes without one are
                        // looked up by name instead.
                        if(nAttach.ID>0)
                        {
                            cSQLCommandText="select xmlmark  from mFareTemplate where PntID = "+nAttach.ID;
                        }
                        else
                        {
                            // Single quotes are doubled, so a name A'B becomes 'A''B' inside the
                            // SQL literal; a null name is matched as an empty PName.
                            cSQLCommandText="select xmlmark  from mFareTemplate where PName = '"+(nAttach.mName??"").Replace("'","''")+"'";
                        }
                    }
                    cObj=base.GetExecuteObj(cSQLCommandText,false);
                    if(cObj==null)
                    {
                        result=null;
                    }
                    else
                    {
                        // ChangeState is captured before gXmlValue is assigned and written back
                        // after parsing, so loading the content leaves the node's change flag as
                        // it was, whatever the assignment does to it.
                        int num=nAttach.ChangeState;
                        nAttach.gXmlValue=cObj.ToString();
                        cJkBasicObject.cFareTab val=new cJkBasicObject.cFareTab();
                        // The stored value is XML text, so ReadFareXMLFile parses it as content
                        // unless a file of that exact name exists. The boolean it returns is not
                        // checked, so a table with no items is still returned.
                        this.ReadFareXMLFile(nAttach.gXmlValue,val);
                        // The node's name and ID override whatever name and ID the XML root
                        // attributes set.
                        val.mTabName=nAttach.mName;
                        val.mID=nAttach.ID.ToString();
                        nAttach.ChangeState=num;
                        result=val;
                    }
                }
                catch(Exception ex)
                {
                    // The error is shown to the user and not rethrown; the caller only sees null.
                    MessageBox.Show("读取取费模板错误！\n"+ex.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Hand);
                    result=null;
                }
                finally
                {
                    //恢复连接
                    base.ConnType=c;
                    base.MconnString=cONNType;
                }
            }
            return result;
        }


        /// <summary>
        /// 保存取费模板附件
        /// </summary>
        /// <param name="vMouldAttachs"></param>
        /// <returns></returns>
        public bool SaveFareMouldAttachs(List<cJKBasicPart.cMouldBasic> vMouldAttachs,string IndFile)
        {
            // Writes the edited catalogue back: deleted nodes remove their rows, changed nodes
            // insert or update theirs, and unchanged nodes are left alone. It returns false for a
            // missing project, a missing web service (required even when IndFile names an MDB), a
            // null list, no data, or a failed update.
            string c=base.ConnType;
            string cONNType=base.MconnString;
            bool result;
            try
            {
                //网络工程文件
                if(base.NowProject==null)
                {
                    result=false;
                }
                else
                {
                    if(base.NowProject.g_Webs==null)
                    {
                        result=false;
                    }
                    else
                    {
                        if(vMouldAttachs==null)
                        {
                            result=false;
                        }
                        else
                        {
                            DataRow dr=null;
                            List<cJKBasicPart.cMouldBasic> list=new List<cJKBasicPart.cMouldBasic>();
                            string cSQLCommandText="";
                            DataSet dGView=null;
                            string str;
                            if(string.IsNullOrEmpty(IndFile))
                            {
                                if(base.NowProject.g_Webs==null)
                                {
                                    result=false;
                                }
                                else
                                {
                            //取得当前成本管理模板
                            str=this.method_5();
                            base.ConnType="Web";
                            //取得当前成本管理模板
                            cSQLCommandText="select PntID,Parent,PCode,pName,IsDir,xmlmark from "+str+" order by PCode ASC";
                            dGView=base.NowProject.g_Webs.GetSQLDataSet(cSQLCommandText,false);
                                }
                            }
                            else
                            {
                                if(base.NowFloor==null)
                                {
                                    base.NowFloor=new evroLio.cValidFloor();
                                }
                                //使用MDB文件取得模板
                                base.ConnType="MDB";
                                base.MconnString=IndFile;
                                // The MDB query reads the same columns as the web one, including
                                // xmlmark, so the update can write template content as well.
                                cSQLCommandText="select PntID,Parent,PName,PCode,IsDir,xmlmark from mFareTemplate order by PCode";
                                dGView=base.GetWriteDataSet(cSQLCommandText,true);
                            }

                            if(dGView==null)
                            {
                                result=false;
                            }
                            else
                            {
                                dr=null;
                                // PntID becomes the primary key so Rows.Find can locate each
                                // node's row. If the table held duplicate PntID values, setting
                                // the key would throw, and the catch reports it as a save error.
                                DataColumn[] key=new DataColumn[]{dGView.Tables[0].Columns["PntID"]};
                                dGView.Tables[0].PrimaryKey=key;
                                list=new List<cJKBasicPart.cMouldBasic>();
                                foreach(cJKBasicPart.cMouldBasic cMouldBasic in vMouldAttachs)
                                {
                                    dr=dGView.Tables[0].Rows.Find(cMouldBasic.ID);
                                    // Deletion is checked before the change state, so a node that
                                    // is both deleted and edited is only deleted. A deleted node
                                    // without a row touches no data and is not queued for removal
                                    // from the caller's list.
                                    if(cMouldBasic.IsDelete)
                                    {
                                        if(dr!=null)
                                        {
                                            dr.Delete();
                                            list.Add(cMouldBasic);
                                        }
                                    }
                                    else if(cMouldBasic.ChangeState!=0)
                                    {
                                        // A changed node without a row becomes a new row keyed by
                                        // its ID; the remaining fields are filled the same way for
                                        // inserts and updates.
                                        if(dr==null)
                                        {
                                            dr=dGView.Tables[0].NewRow();
                                            dr["PntID"]=cMouldBasic.ID;
                                            dGView.Tables[0].Rows.Add(dr);
                                        }
                                        dr["Parent"]=cMouldBasic.ParentID;
                                        dr["PCode"]=cMouldBasic.CatalogCode;
                                        dr["pName"]=cMouldBasic.mName;
                                        // IsDir is stored as 1 or 0.
                                        dr["IsDir"]=cMouldBasic.IsDir?1:0;
                                        // An empty gXmlValue leaves the stored XmlMark untouched,
                                        // so changing only a node's name or position keeps its
                                        // template content.
                                        if(!string.IsNullOrEmpty(cMouldBasic.gXmlValue))
                                        {
                                            dr["XmlMark"]=cMouldBasic.gXmlValue;
                                        }
                                    }
                                }
                                // The SELECT text is passed along with the DataSet, and
                                // UpdateDataSetChange applies the pending inserts, updates and
                                // deletes in one call.
                                bool flag=base.UpdateDataSetChange(dGView,cSQLCommandText,false);
                                dGView.Clear();
                                dGView.Dispose();
                                // Deleted nodes leave the caller's list, and saved nodes are marked
                                // unchanged, only after the update succeeds. On failure they stay
                                // marked for the next save.
                                if(flag)
                                {
                                    foreach(cJKBasicPart.cMouldBasic item in list)
                                    {
                                        vMouldAttachs.Remove(item);
                                    }
                                    foreach(cJKBasicPart.cMouldBasic item in vMouldAttachs)
                                    {
                                        if(!item.IsDelete&&item.ChangeState!=0)
                                        {
                                            item.ChangeState=0;
                                            item.IsNew=false;
                                        }
                                    }
                                }
                                result=flag;
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show("保存取费模板错误！\n"+ex.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Hand);
                result=false;
            }
            finally
            {
                if(base.NowProject!=null)
                {
                    // IsBusy is cleared on every exit, including the early false results.
                    base.NowProject.IsBusy=false;
                }
                base.ConnType=c;
                base.MconnString=cONNType;
            }
            return result;
        }


        /// <summary>
        /// 读入工程保存的取费模板
        /// </summary>
        /// <returns></returns>
        public bool ReadXmlFareTables()
        {
            string c=base.MconnString;
            string cONNType=base.ConnType;
            bool result;
            try
            {
                // Needs an open floor. If that floor already holds a fare table, nothing is
                // reloaded and true is returned.
                if(base.NowFloor==null)
                {
                    result=false;
                }
                else if(base.NowFloor.gFareTab!=null)
                {
                    result=true;
                }
                else
                {
                    // MconnString is pointed at the floor's file, but the query itself goes
                    // through the web service; both settings are restored in finally.
                    base.MconnString=base.NowFloor.IndFile;
                    cJKBasicDB.WPks.BAS g_Webs=base.NowProject.g_Webs;
                    if(g_Webs==null)
                    {
                        MessageBox.Show("未能获得网络(Web)服务，没有读入取费表！","提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        result=false;
                    }
                    else
                    {
                        base.ConnType="Web";
                        // The project's saved fare table is kept as XML in the FareTabXml column
                        // of the row whose ProjID equals the floor's ProjID.
                        object cObj=base.GetExecuteObj("select  FareTabXml from T_ZJ_GCXMPERIOD where ProjID ="+base.NowFloor.ProjID,false);
                        if(cObj==null)
                        {
                            result=false;
                        }
                        else
                        {
                            cJkBasicObject.cFareTab FTab=new cJkBasicObject.cFareTab();
                            if(!this.ReadFareXMLFile(cObj.ToString(),FTab))
                            {
                                result=false;
                            }
                            else
                            {
                                if(FTab!=null)
                                {
                                    // Child rates are recounted, and the table is marked changed
                                    // (ChangeState 1) and not converted before the floor takes it.
                                    FTab.ReCountChildRate();
                                    FTab.ChangeState=1;
                                    FTab.IsConvert=false;
                                    base.NowFloor.AcceptFareTab(FTab, true);
                                }
                                result=true;
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show("读入工程取费模板错误！\n"+ex.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
                result=false;
            }
            finally
            {
                base.MconnString=c;
                base.ConnType=cONNType;
            }
            return result;
        }


        /// <summary>
        /// 读入工程取费模板
        /// </summary>
        /// <returns></returns>
        public bool ReadJKSFareTables(bool Convert)
        {
            try
            {
                // Reads the project's fare rows through GetAppointDBTable and parses them with
                // OnlyRead false. The calculation items and dictionary therefore also come through
                // GetAppointDBTable, and resource tax rates are not loaded.
                DataTable mDBTable=this.GetAppointDBTable("farerecord","",false);
                cJkBasicObject.cFareTab FTab=this.ReadMDBFareTab(mDBTable,false);
                // A missing table only shows a message; the method still returns true.
                if(FTab==null)
                {
                    MessageBox.Show("设有读取到工程取费模板！","提示",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
                }
                else
                {
                    // ReadMDBFareTab creates a floor when none is open, so NowFloor is set by the
                    // time it is used here.
                    base.NowFloor.AcceptFareTab(FTab,true);
                    if(Convert)
                    {
                        // With Convert set, a library template with the same name is handed to the
                        // floor after the imported table; if there is no match, the imported table
                        // stays.
                        cJkBasicObject.cFareTab ConvertTab=method_6(FTab);
                        if(ConvertTab!=null)
                        {
                            base.NowFloor.AcceptFareTab(ConvertTab,true);
                            // IsConvert is set after the floor accepts the table; method_6 refuses
                            // any table with this flag.
                            ConvertTab.IsConvert=true;
                        }
                    }
                }
                return true;
            }
            catch(Exception ex)
            {
                MessageBox.Show("读入工程取费模板错误！\n"+ex.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
                return false;
            }
        }

        /// <summary>
        /// Replaces an imported table with the same-named template from this software's library,
        /// matched by its name against mTabName. Returns null if the table is
        /// missing, already converted, has no match, or any error occurs.
        /// </summary>
        private cJkBasicObject.cFareTab method_6(cJkBasicObject.cFareTab cFareTab_0)
        {
            cJkBasicObject.cFareTab result;
            try
            {
                if(cFareTab_0==null)
                {
                    result=null;
                }
                else if(cFareTab_0.IsConvert)
                {
                    result=null;
                }
                else
                {
                    //尝试转成本软件取费模板
                    m_FareAttachs = GetNetFareTemplet(base.NowProject.IndFile);
                    if(m_FareAttachs==null)
                    {
                        result=null;
                    }
                    else
                    {
                        foreach(cJKBasicPart.cMouldBasic xZMould in m_FareAttachs)
                        {
                            // The library's templates carry their names (mName), not files.
                            if(!string.IsNullOrEmpty(xZMould.mName)&&xZMould.mName==cFareTab_0.mTabName)
                            {
                                // The first catalogue node whose name equals the table name wins;
                                // its content is fetched with BulidFareTab from the same source.
                                return BulidFareTab(xZMould,base.NowProject.IndFile);
                            }
                        }
                        result=null;
                    }
                }
            }
            catch
            {
                // Any exception yields null without a message.
                result=null;
            }

            return result;
        }

        /// <summary>
        /// 递归取出目录下的PK文件
        /// </summary>
        public void GetPKPMFareTab(string sPath,string sExten)
        {
            try
            {
                // Walks sPath depth-first: the current folder's files are collected before each
                // subfolder is searched, and every match is appended to m_FareAttachs.
                DirectoryInfo SearchFolder=new DirectoryInfo(sPath);
                FileInfo[] sFileInfos=SearchFolder.GetFiles();
                foreach(FileInfo aFileInfo in sFileInfos)
                {
                    // FileInfo.Extension includes the leading dot and is lowercased here, so
                    // sExten must be lowercase with its dot: a file X.ABC matches only ".abc".
                    if(aFileInfo.Extension.ToLower()==sExten)
                    {
                        cJKBasicPart.cMouldBasic aMould=new cJKBasicPart.cMouldBasic();
                        // Nodes found on disk carry the file name as mName and the full path as
                        // NativeFile, with an empty catalogue code and no database ID.
                        aMould.mName=aFileInfo.Name;
                        aMould.NativeFile=aFileInfo.FullName;
                        aMould.CatalogCode="";
                        if(m_FareAttachs==null)
                        {
                            m_FareAttachs=new List<cJKBasicPart.cMouldBasic>();
                        }
                        m_FareAttachs.Add(aMould);
                    }
                }
                DirectoryInfo[] SubFolders=SearchFolder.GetDirectories();
                foreach(DirectoryInfo aFolder in SubFolders)
                {
                    this.GetPKPMFareTab(aFolder.FullName,sExten);
                }
            }
            catch(Exception ex)
            {
                // Errors such as a missing or unreadable folder stop the whole scan and reach the
                // caller.
                throw ex;
            }
        }

        /// <summary>
        /// 读入取费表文件模板数据
        /// </summary>
        /// <param name="mQFData"></param>
        public cJkBasicObject.cFareTab ReadPKFareTab(cDataTable mQFData,bool bJion)
        {
            // Parses a fare template kept in a standalone MDB at mQFData.VeryPath. It returns null
            // for a null descriptor, a missing file, an empty result or an error, with a message
            // box in the error case.
            string c=base.ConnType;
            string cONNType=base.MconnString;
            cJkBasicObject.cFareTab result;
            try
            {
                if(mQFData==null)
                {
                    result=null;
                }
                else
                {
                    //临时工作区
                    if(base.NowFloor==null)
                    {
                        base.NowFloor=new evroLio.cValidFloor();
                    }
                    cJkBasicObject.cFareTab FTab=new cJkBasicObject.cFareTab();
                    //切换读取模式
                    base.ConnType="MDB";
                    //文件模板
                    if(!File.Exists(mQFData.VeryPath))
                    {
                        result=null;
                    }
                    else
                    {
                        // Once MconnString names the file, this FareInfo query and the FarePro,
                        // PfDictionary and faretax reads made inside ReadMDBFareTab all run
                        // against the same file.
                        base.MconnString=mQFData.VeryPath;
                        //读入数据库
                        DataSet fareData=base.GetSQLDataSet("Select * from FareInfo order by fCode",false,false);
                        if(fareData==null)
                        {
                            result=null;
                        }
                        else if(fareData.Tables==null)
                        {
                            result=null;
                        }
                        else if(fareData.Tables.Count==0)
                        {
                            result=null;
                        }
                        else
                        {
                            // OnlyRead true makes ReadMDBFareTab query FarePro and PfDictionary
                            // directly and also load resource tax rates.
                            FTab=this.ReadMDBFareTab(fareData.Tables[0],true);
                            if(FTab!=null)
                            {
                                // The table name falls back to the file name without extension,
                                // e.g. Std.mdb gives Std. The ID is replaced only when a code is
                                // given; otherwise it keeps what the parser set.
                                if(string.IsNullOrEmpty(mQFData.Name))
                                {
                                    FTab.mTabName=Path.GetFileNameWithoutExtension(mQFData.VeryPath);
                                }
                                else
                                {
                                    FTab.mTabName=mQFData.Name;
                                }
                                if(!string.IsNullOrEmpty(mQFData.Code))
                                {
                                    FTab.mID=mQFData.Code;
                                }
                                FTab.PathName=mQFData.VeryPath;
                                FTab.mSuitArea=mQFData.SuitArea;
                            }
                            result=FTab;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show("读入取费表文件错误！"+ex.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Hand);
                result=null;
            }
            finally
            {
                // On every exit the connection is closed after ConnType is restored and before
                // MconnString is.
                base.ConnType=c;
                this.DoCloseDbConnection();
                base.MconnString=cONNType;
            }
            return result;
        }

        /// <summary>
        /// 读信息表(通用方式)
        /// </summary>
        /// <param name="mDBTable"></param>
        /// <param name="OnlyRead"></param>
        public cJkBasicObject.cFareTab ReadMDBFareTab(DataTable mDBTable,bool OnlyRead)
        {

            // iAdd numbers items across the whole table, so OrderLevel follows row order even when
            // rows belong to different tabs.
            int iAdd=0;
            cJkBasicObject.cFareTab result;
            try
            {
                if(base.NowFloor==null)
                {
                    base.NowFloor=new evroLio.cValidFloor();
                }
                if(mDBTable==null)
                {
                    result=null;
                }
                else if(mDBTable.Rows.Count==0)
                {
                    result=null;
                }
                else
                {

                    // dictionary_0 is replaced on every call and maps a tab ID to the fare table
                    // built for it.
                    this.dictionary_0=new Dictionary<string,cJkBasicObject.cFareTab>();
                    cJkBasicObject.cFareTab tmpiFareTab=null;
                    cJkBasicObject.cFareItem cFareItem=null;

                    // Optional columns are probed once by name and passed to method_7, so it reads
                    // only columns that exist; a missing column leaves the matching property at
                    // its default.
                    bool bIsMsymbol=mDBTable.Columns["Psymbols"]!=null;
                    //子目
                    bool bIspStype=mDBTable.Columns["pStype"]!=null;
                    bool bTolBill=mDBTable.Columns["TolBill"]!=null;
                    bool bTolProj=mDBTable.Columns["TolProj"]!=null;
                    bool bIstol=mDBTable.Columns["IsTol"]!=null;
                    bool bItemType=mDBTable.Columns["itemType"]!=null;
                    bool bQType=mDBTable.Columns["QType"]!=null;
                    bool bQItemId=mDBTable.Columns["QItemID"]!=null;
                    int iQType=10;
                    string iQItemiD="";
                    string iQParentID="";
                    // Without a QType column, every row is an item of one table stored under the
                    // empty key, and ItemCode is the running number: three rows get codes "1",
                    // "2", "3".
                    if(!bQType)
                    {
                        //原格式没有此字段
                        tmpiFareTab=new cJkBasicObject.cFareTab();
                        dictionary_0.Add(iQItemiD,tmpiFareTab);
                        foreach(DataRow dr in mDBTable.Rows)
                        {
                            cFareItem=method_7(dr,bIsMsymbol , bIstol , bIspStype , bTolProj , bTolBill ,bItemType);
                            if(cFareItem!=null)
                            {
                                iAdd++;
                                cFareItem.OrderLevel=iAdd;
                                cFareItem.ItemCode=iAdd.ToString();
                                tmpiFareTab.AddFareItem(cFareItem);
                            }
                        }
                    }
                    else
                    {
                        foreach(DataRow dr in mDBTable.Rows)
                        {
                            // With QType, rows below 10 declare a tab keyed by QItemID, and rows
                            // from 10 up are items that belong to the tab keyed by their QFareID.
                            iQType=CTools.GetFieldInt(dr["QType"]);
                            //所有记录都以是新格式
                            if(bQItemId)
                            {
                                // QFareID is read only when a QItemID column exists. Without that
                                // column both keys stay empty, so all tab rows collapse into one
                                // entry under the empty key.
                                iQItemiD=CTools.GetFieldString(dr["QItemID"]);
                                iQParentID=CTools.GetFieldString(dr["QFareID"]);
                            }

                            if(iQType<10) //定义父数据项
                            {
                                // A repeated tab row reuses the existing tab and keeps its first
                                // name and IsEntity value.
                                if(dictionary_0.ContainsKey(iQItemiD))
                                {
                                    tmpiFareTab=dictionary_0[iQItemiD];
                                }
                                else
                                {
                                    tmpiFareTab=new cJkBasicObject.cFareTab();
                                    tmpiFareTab.mID=iQItemiD;
                                    tmpiFareTab.mTabName=CTools.GetFieldString(dr["FName"]);
                                    if(bQItemId)
                                    {
                                        tmpiFareTab.IsEntity=CTools.GetFileBoolean(dr["IsStat"]);
                                    }
                                    dictionary_0.Add(iQItemiD,tmpiFareTab);
                                }
                            }
                            else
                            {
                                cFareItem=method_7(dr,bIsMsymbol,bIstol,bIspStype ,bTolProj ,bTolBill ,bItemType);
                                if(cFareItem!=null)
                                {
                                    iAdd++;
                                    cFareItem.OrderLevel=iAdd;
                                    if(bQItemId)
                                    {
                                        // An item's code is its own QItemID when present,
                                        // otherwise its running number.
                                        cFareItem.ItemCode=CTools.GetFieldString(dr["QItemID"]);
                                    }
                                    if(string.IsNullOrEmpty(cFareItem.ItemCode))
                                    {
                                        cFareItem.ItemCode=iAdd.ToString();
                                    }
                                    // If QFareID names no known tab, tmpiFareTab still points at
                                    // the last tab used, so the item joins that one; an item that
                                    // comes before any tab row is dropped.
                                    if(dictionary_0.ContainsKey(iQParentID))
                                    {
                                        tmpiFareTab=dictionary_0[iQParentID];
                                    }
                                    if(tmpiFareTab!=null)
                                    {
                                        tmpiFareTab.AddFareItem(cFareItem);
                                    }
                                }
                            }
                        }
                    }
                    //组单位工程子目
                    //读入单位工程取费表子目
                    if(dictionary_0==null)
                    {
                        result=null;
                    }
                    else
                    {
                        // Picks the first tab flagged IsEntity; if none is flagged, the loop ends
                        // on the last tab enumerated. With tabs A (not flagged) and B (flagged), B
                        // is returned. Only that one table is completed; the others are discarded.
                        tmpiFareTab=null;
                        //取几项存在的取费子目
                        foreach(cJkBasicObject.cFareTab oTab in dictionary_0.Values)
                        {
                            tmpiFareTab=oTab;
                            if(oTab.IsEntity)
                            {
                                break;
                            }
                        }
                        if(tmpiFareTab!=null)
                        {
                            // Calculation items are attached before the dictionary and child rates
                            // are recounted after both; resource tax rates are loaded only in
                            // OnlyRead mode.
                            this.method_8(tmpiFareTab,OnlyRead);
                            this.method_9(tmpiFareTab,OnlyRead);
                            tmpiFareTab.ReCountChildRate();
                            if(OnlyRead)
                            {
                                this.method_10(tmpiFareTab);
                            }
                        }
                        result=tmpiFareTab;
                    }
                }
            }
            catch(Exception ex)
            {
                // Any failure while building the tables is reported and turned into a null result.
                MessageBox.Show("读入工程取费表发生错误。\n"+ex.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
                result=null;
            }

            return result;
        }

        //专用成取费子目数据
        private cJkBasicObject.cFareItem method_7(DataRow dataRow_0, bool bool_0, bool bool_1, bool bool_2
            , bool bool_3, bool bool_4, bool bool_5)
        {
            // Maps one fare row to an item. The flags say which optional columns exist: bool_0
            // Psymbols, bool_1 IsTol, bool_2 pStype, bool_3 TolProj, bool_4 TolBill, bool_5
            // itemType.
            cJkBasicObject.cFareItem result=null;
            result = new cJkBasicObject.cFareItem();
            result.ItemName = CTools.GetFieldString(dataRow_0["FCode"]);
            result.ItemShowName = CTools.GetFieldString(dataRow_0["sCode"]);
            result.gItemCName = CTools.GetFieldString(dataRow_0["FName"]);
            result.gFomul = CTools.GetFieldString(dataRow_0["Expressions"]);
            result.gModulus = CTools.GetFieldDouble(dataRow_0["Modulus"]);
            // RawItemOutput keeps the formula exactly as read, and gHZItemOutput takes OutputValue
            // right after gFomul is set.
            result.RawItemOutput = result.gFomul;
            result.gHZItemOutput = result.OutputValue;
            result.PinYin = CTools.GetFieldString(dataRow_0["ProgramerName"]);
            // Without a ProgramerName value, the variable name is derived from the show name
            // through Hz2Py, before ItemEclectic has a chance to fill an empty show name.
            if (string.IsNullOrEmpty(result.PinYin))
            {
                result.PinYin = Hz2Py.GetSpellCode(result.ItemShowName);
            }
            result.Rules = CTools.GetFieldString(dataRow_0["CalcRule"]);
            result.IsVisible = CTools.GetFileBoolean(dataRow_0["IsShow"]);
            if (bool_0)
            {
                result.PSymbols = CTools.GetFieldString(dataRow_0["Psymbols"]);
            }
            if (bool_5)
            {
                result.ItemKind = CTools.GetFieldInt(dataRow_0["itemType"]);
            }
            if (bool_1)
            {
                result.IsTol = CTools.GetFileBoolean(dataRow_0["IsTol"]);
            }
            // pStype 1 turns IsTol on even when the IsTol column says otherwise, because it is
            // applied second.
            if (bool_2 && CTools.GetFieldInt(dataRow_0["pStype"]) == 1)
            {
                result.IsTol = true;
            }
            if (bool_3)
            {
                result.IsProj = CTools.GetFileBoolean(dataRow_0["TolProj"]);
            }
            if (bool_4)
            {
                result.IsBill = CTools.GetFileBoolean(dataRow_0["TolBill"]);
            }
            if (string.IsNullOrEmpty(result.ItemShowName))
            {
                result.ItemEclectic();
            }
            // ItemName must be non-empty: an empty FCode makes Substring throw, and ReadMDBFareTab
            // then reports a read error and returns null.
            result.VariableValue = result.ItemName.Substring(0, 1);
            // Without a TolProj column the first letter decides: an FCode starting with a sets
            // IsBill, one starting with c sets IsProj, e.g. "c3" gives IsProj true. The test is
            // case-sensitive and only turns flags on.
            if (!bool_3)
            {
                if (result.VariableValue == "a")
                {
                    result.IsBill = true;
                }
                if (result.VariableValue == "c")
                {
                    result.IsProj = true;
                }
            }
            string tmpSTempStr = CTools.GetFieldString(dataRow_0["Remark"]);
            result.Remark = tmpSTempStr;
            // Every item built here gets ItemType 6 and ShowLevel 1.
            result.ItemType = 6;
            result.ShowLevel = 1;
            cJkBasicObject.cFareItem cFareItem = result;
            return cFareItem;
        }

        //得到单位工程用到的定义参数值
        private void method_8(cJkBasicObject.cFareTab cFareTab_0, bool bool_0)
        {
            // Errors are swallowed, so a missing or malformed farePro table leaves the items
            // without calculation entries.
            try
            {
                if(cFareTab_0==null)
                {
                    return;
                }
                //读入数据库
                cJkBasicObject.cFarePro cFarePro;
                cJkBasicObject.cFareItem tmpItem;
                DataTable fareProTable=null;
                // bool_0 selects the source: true queries farePro on the current connection, false
                // goes through GetAppointDBTable.
                if(bool_0)
                {
                    DataSet fareData=base.GetSQLDataSet("Select * from farePro order by fCode",false,false);
                    if(fareData==null)
                    {
                        return;
                    }
                    fareProTable=fareData.Tables[0];
                }
                else
                {
                    fareProTable=this.GetAppointDBTable("farepro","",bool_0);
                }
                if(fareProTable==null)
                {
                    return;
                }
                if(fareProTable.Rows==null)
                {
                    return;
                }

                cFarePro=null;
                tmpItem=null;
                // With a QFareID column, a row is skipped only when both its QFareID and the
                // table's mID are non-empty and differ; rows without a QFareID apply to every
                // table.
                bool bIsDataEntity=fareProTable.Columns["QFareID"]!=null;

                foreach(DataRow dr in fareProTable.Rows)
                {
                    //先判断是否是有此值
                    if(bIsDataEntity)
                    {
                        string iQfareID=CTools.GetFieldString(dr["QFareID"]);
                        if(!string.IsNullOrEmpty(iQfareID) && !string.IsNullOrEmpty(cFareTab_0.mID) && iQfareID!=cFareTab_0.mID)
                        {
                            continue;
                        }
                    }
                    cFarePro=new cJkBasicObject.cFarePro();
                    cFarePro.gProName=CTools.GetFieldString(dr["FCode"]);
                    cFarePro.gExpres=CTools.GetFieldString(dr["Expressions"]);
                    cFarePro.gModulus=CTools.GetFieldDouble(dr["Modulus"]);
                    cFarePro.Rules=CTools.GetFieldString(dr["CalcRule"]);
                    cFarePro.gMeasurements=CTools.GetFieldString(dr["ms"]);
                    cFarePro.gCondition=CTools.GetFieldString(dr["Condition"]);
                    cFarePro.PinYin=CTools.GetFieldString(dr["ProgramerName"]);
                    if(fareProTable.Columns["MBound"]!=null)
                    {
                        cFarePro.MBound=CTools.GetFieldString(dr["MBound"]);
                    }
                    //取得定义项

                    tmpItem=cFareTab_0.GetFareItemByName(cFarePro.PinYin);
                    if(tmpItem!=null)
                    {
                        if(tmpItem.gProList==null)
                        {
                            tmpItem.gProList=new List<cJkBasicObject.cFarePro>();
                        }
                        tmpItem.gProList.Add(cFarePro);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 读入字典表中,用到的定价参数表
        /// </summary>
        /// <param name="cFareTab_0"></param>
        private void method_9(cJkBasicObject.cFareTab cFareTab_0, bool bool_0)
        {
            // Errors are swallowed here too, so a failed read leaves the table without a
            // dictionary.
            try
            {
                DataTable pFDataTable=null;
                // Same source rule as method_8, using PfDictionary and the pfdictionary key.
                if(bool_0)
                {
                    DataSet pFuncdata=base.GetSQLDataSet("Select * from PfDictionary order by PfCode",false,false);
                    if(pFuncdata==null)
                    {
                        return;
                    }
                    pFDataTable=pFuncdata.Tables[0];
                }
                else
                {
                    pFDataTable=this.GetAppointDBTable("pfdictionary","",bool_0);
                }
                if(pFDataTable==null)
                {
                    return;
                }
                if(pFDataTable.Rows==null)
                {
                    return;
                }

                cJkBasicObject.cFDictionary pDict=null;
                int iAdd=0;
                int iChar=0;
                string iTopCode="";
                string iTotCode="";
                // The QFareID filter is stricter than in method_8: a row with a QFareID is skipped
                // unless it equals mID, so a table with an empty mID keeps only rows without one.
                bool bIsDataEntity = pFDataTable.Columns["QFareID"] != null;
                foreach (DataRow dr in pFDataTable.Rows)
                {
                    //先判断是否是有此值
                    if (bIsDataEntity)
                    {
                        string iQfareID = CTools.GetFieldString(dr["QFareID"]);
                        if (!string.IsNullOrEmpty(iQfareID) && iQfareID != cFareTab_0.mID)
                        {
                            continue;
                        }
                    }
                    cJkBasicObject.cFDictionary pDict1=new cJkBasicObject.cFDictionary();
                    iTotCode=CTools.GetFieldString(dr["PfCode"]);
                    // The top code is the text before the first dot, e.g. "A.1" gives "A". A code
                    // without a dot, or starting with one, is its own top code, and an empty code
                    // is ignored.
                    iChar=iTotCode.IndexOf(".");
                    if(iChar>0)
                    {
                        iTopCode=iTotCode.Substring(0,iChar);
                    }
                    else
                    {
                        iTopCode=iTotCode;
                    }

                    if(!string.IsNullOrEmpty(iTopCode))
                    {
                        if(cFareTab_0.gPFDict==null)
                        {
                            cFareTab_0.gPFDict=new Dictionary<string, cJkBasicObject.cFDictionary>();
                        }
                        // The first row seen for a top code creates the group and sets its code,
                        // name, order and default value from PfDefault.
                        if(!cFareTab_0.gPFDict.ContainsKey(iTopCode))
                        {
                            iAdd++;
                            pDict1.pfCode=CTools.GetFieldString(dr["PfCode"]);
                            pDict1.pfName=CTools.GetFieldString(dr["PfName"]);
                            pDict1.OrderLevel=iAdd;
                            pDict1.dValue=CTools.GetFieldInt(dr["PfDefault"]);
                            cFareTab_0.gPFDict.Add(iTopCode,pDict1);
                        }
                        pDict=cFareTab_0.gPFDict[iTopCode];
                        // Trace rows A then A.1: A creates group A and stops here. A.1 finds group
                        // A, differs from it, and is stored in A's pfDictionary under "A.1" with
                        // OrderLevel 1. The comparison ignores case.
                        if(string.Compare(iTotCode,iTopCode,true)==0||pDict==null)
                        {
                            continue;
                        }
                        pDict1.pfCode=CTools.GetFieldString(dr["PfCode"]);
                        pDict1.pfName=CTools.GetFieldString(dr["PfName"]);
                        pDict1.pjv=CTools.GetFieldString(dr["PjV"]);
                        pDict1.FareStype=CTools.GetFieldString(dr["FareStype"]);
                        if(pDict.pfDictionary==null)
                        {
                            pDict.pfDictionary=new Dictionary<string, cJkBasicObject.cFDictionary>();
                        }
                        // A repeated full code keeps its first entry.
                        if(!pDict.pfDictionary.ContainsKey(pDict1.pfCode))
                        {
                            pDict.pfDictionary.Add(pDict1.pfCode,pDict1);
                            pDict1.OrderLevel=pDict.pfDictionary.Count;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        //读入资源税率(整行读就可以，排除数组问题)
        private void method_10(cJkBasicObject.cFareTab cFareTab_0)
        {
            try
            {
                // Tax rates always come through GetAppointDBTable with the faretax key; the first
                // row of each TaxKind wins.
                DataTable ResouceTax=this.GetAppointDBTable("faretax","",true);
                if(ResouceTax==null)
                {
                    return;
                }
                if(ResouceTax.Rows==null)
                {
                    return;
                }
                cJkBasicObject.cFareExpre cFareExpre=null;
                foreach(DataRow dr in ResouceTax.Rows)
                {
                    cFareExpre=new cJkBasicObject.cFareExpre();
                    cFareExpre.TaxKind=CTools.GetFieldString(dr["TaxKind"]);
                    cFareExpre.TaxPer=CTools.GetFieldDouble(dr["TaxPer"]);
                    if(cFareTab_0.ResouceTax==null)
                    {
                        cFareTab_0.ResouceTax=new Dictionary<string,cJkBasicObject.cFareExpre>();
                    }
                    if(!cFareTab_0.ResouceTax.ContainsKey(cFareExpre.TaxKind))
                    {
                        cFareTab_0.ResouceTax.Add(cFareExpre.TaxKind,cFareExpre);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 保存指定的单位工程取费模板到MDB
        /// </summary>
        /// <param name="eFTab"></param>
        /// <param name="sFile"></param>
        /// <returns></returns>
        public bool SaveFareTempletMDB(cJkBasicObject.cFareTab eFTab, string sFile)
        {
            // Appends the table's rows to an existing MDB at sFile and neither creates tables nor
            // removes old rows. It returns false for a null table or one without items; errors are
            // rethrown after ConnType and MconnString are restored.
            string c=base.ConnType;
            string cONNType=base.MconnString;
            bool result;
            try
            {
                if(eFTab==null)
                {
                    result=false;
                }
                else if(eFTab.gFareItems==null)
                {
                    result=false;
                }
                else
                {

                    //切换读取模式
                    base.ConnType="MDB";
                    // Unlike the read paths, MconnString here becomes a full Jet OLE DB connection
                    // string, and the connection is opened directly instead of through the base
                    // helpers.
                    base.MconnString="Provider=Microsoft.Jet.OLEDB.4.0;Data Source= "+sFile+";";
                    OleDbConnection myOleDbConnection=new OleDbConnection();
                    myOleDbConnection.ConnectionString=base.MconnString;
                    myOleDbConnection.Open();
                    OleDbCommand OleDbComm=new OleDbCommand();
                    OleDbComm.Connection=myOleDbConnection;
                    int bIsTol, bIsCost, bIsBill;
                    string tmpSQL="";
                    foreach(cJkBasicObject.cFareItem tmpItem in eFTab.gFareItems.Values)
                    {

                        // Flags are written as 1 or 0: IsTol goes to IsTol, IsBill to TolBill and
                        // IsProj to TolProj, the same columns method_7 reads them from.
                        bIsTol=(tmpItem.IsTol)?(1):(0);
                        bIsCost=(tmpItem.IsBill)?(1):(0);
                        bIsBill=(tmpItem.IsProj)?(1):(0);
                        tmpSQL="insert into FareInfo (FCode,sCode,FName,Expressions,Modulus, ProgramerName,CalcRule,Remark,Psymbols,IsTol,TolBill,TolProj) "+
                           " values (?,?,?,?,?,?,?,?,?,?,?,?)";
                        OleDbComm.CommandText=tmpSQL;
                        // OLE DB binds the ? markers by position, so the value list must follow
                        // the column list exactly.
                        SetCommandParameters(OleDbComm,tmpItem.ItemName,tmpItem.ItemShowName,tmpItem.gItemCName,tmpItem.gFomul,tmpItem.gModulus,
                            tmpItem.PinYin,tmpItem.Rules,tmpItem.Remark,tmpItem.PSymbols,bIsTol,bIsCost,bIsBill);
                        OleDbComm.ExecuteNonQuery();

                        if(tmpItem.gProList!=null)
                        {
                            foreach(cJkBasicObject.cFarePro tmpPro in tmpItem.gProList)
                            {
                                tmpSQL="insert into FarePro (FCode,Expressions,Modulus,CalcRule,ms,BOQ,Dept,Condition,ProgramerName,MBound)"+
                                " values (?,?,?,?,?,?,?,?,?,?)";
                                OleDbComm.CommandText=tmpSQL;
                                // BOQ and Dept are written as empty strings.
                                SetCommandParameters(OleDbComm,tmpPro.gProName,tmpPro.gExpres,tmpPro.gModulus,tmpPro.Rules,tmpPro.gMeasurements,
                                    "","",tmpPro.gCondition,tmpPro.PinYin,tmpPro.MBound);
                                OleDbComm.ExecuteNonQuery();
                            }
                        }
                    }
                    if(eFTab.gPFDict!=null)
                    {
                        // Groups and their entries go into the same flat PfDictionary table;
                        // method_9 rebuilds the grouping from the part of each PfCode before the
                        // first dot.
                        foreach(cJkBasicObject.cFDictionary pDict1 in eFTab.gPFDict.Values)
                        {
                            tmpSQL="insert into PfDictionary (PfName,PfCode,PfDefault,PjV,FareStype ) "+
                            " values (?,?,?,?,?)";
                            OleDbComm.CommandText=tmpSQL;
                            SetCommandParameters(OleDbComm,pDict1.pfName,pDict1.pfCode,pDict1.dValue,pDict1.pjv,pDict1.FareStype);
                            OleDbComm.ExecuteNonQuery();
                            if(pDict1.pfDictionary!=null)
                            {
                                foreach(cJkBasicObject.cFDictionary pDict in pDict1.pfDictionary.Values)
                                {
                                    tmpSQL="insert into PfDictionary (PfName,PfCode,PfDefault,PjV,FareStype ) "+
                                    " values (?,?,?,?,?)";
                                    OleDbComm.CommandText=tmpSQL;
                                    SetCommandParameters(OleDbComm,pDict.pfName,pDict.pfCode,pDict.dValue,pDict.pjv,pDict.FareStype);
                                    OleDbComm.ExecuteNonQuery();
                                }
                            }
                        }
                    }
                    if(eFTab.ResouceTax!=null)
                    {
                        foreach(cJkBasicObject.cFareExpre gFBody in eFTab.ResouceTax.Values)
                        {
                            // Rates are written to the ResouceTax table, which method_10 reads
                            // through the "faretax" key.
                            tmpSQL="insert into ResouceTax (TaxKind,TaxPer ) values (?,?)";
                            OleDbComm.CommandText=tmpSQL;
                            SetCommandParameters(OleDbComm,gFBody.TaxKind,gFBody.TaxPer);
                            OleDbComm.ExecuteNonQuery();
                        }
                    }
                    myOleDbConnection.Close();
                    result=true;
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                base.ConnType=c;
                base.MconnString=cONNType;
            }
            return result;
        }

        //按顺序写入命令参数
        private static void SetCommandParameters(OleDbCommand command, params object[] values)
        {
            // The command object is reused for every insert, so old parameters are cleared first.
            command.Parameters.Clear();
            for(int i=0;i<values.Length;i++)
            {
                // Null values are stored as empty strings, not DBNull; the @p names are only
                // labels, since OLE DB binds by order.
                object value=values[i]??"";
                command.Parameters.AddWithValue("@p"+i,value);
            }
        }

        /// <summary>
        /// 保存指定的单位工程取费模板到XML
        /// </summary>
        /// <param name="eFTab"></param>
        /// <param name="sFile"></param>
        /// <returns></returns>
        public XmlNode SaveFareTempletXML(cJkBasicObject.cFareTab eFTab, string sFile, bool NoTax)
        {

            // Builds the XML form of a fare table, always stores it in eFTab.FareTabXml, and
            // writes it to sFile only when a path is given. It returns the root node, or null for
            // a null or itemless table or, after a message box, on error.
            XmlNode rootNode;
            try
            {
                if (eFTab == null)
                {
                    rootNode = null;
                }
                else if (eFTab.gFareItems == null)
                {
                    rootNode = null;
                }
                else
                {
                    cReadWriteXML oXmlFardTab = new cReadWriteXML();
                    oXmlFardTab.cNewXML("", "取费模板");
                    rootNode = oXmlFardTab.GetRootNode();
                    oXmlFardTab.AddAttributes(rootNode, "ID", eFTab.mID);
                    oXmlFardTab.AddAttributes(rootNode, "TabName", eFTab.mTabName);
                    oXmlFardTab.AddAttributes(rootNode, "SuitArea", eFTab.mSuitArea);
                    oXmlFardTab.AddAttributes(rootNode, "DBName", eFTab.gProvinceName);
                    oXmlFardTab.AddAttributes(rootNode, "print", eFTab.gMFarePrint);

                    // Items flagged gIsErronous are left out. The rest are written in OrderLevel
                    // order, which ReadFareXMLNode turns back into their OrderLevel.
                    foreach (cJkBasicObject.cFareItem tmpItem in eFTab.gFareItems.Values.Where(x => !x.gIsErronous).OrderBy(x => x.OrderLevel))
                    {
                        XmlNode oDataNode = oXmlFardTab.AddXmlNode(rootNode, "item");
                        if (!string.IsNullOrEmpty(tmpItem.ItemCode))
                        {
                            // When ItemCode is set, the written ID is gItemID, not ItemCode.
                            // ReadFareXMLNode reads it back as the ItemCode.
                            oXmlFardTab.AddAttributes(oDataNode, "ID", tmpItem.gItemID);
                        }
                        else
                        {
                            // Items without a code draw new IDs from gItemEntityFarMaxiD, which is
                            // raised on the table itself: with a maximum of 7, two such items get
                            // IDs 8 and 9 and the maximum ends at 9.
                            eFTab.gItemEntityFarMaxiD = eFTab.gItemEntityFarMaxiD + 1;
                            oXmlFardTab.AddAttributes(oDataNode, "ID", eFTab.gItemEntityFarMaxiD.ToString());
                        }
                        oXmlFardTab.AddAttributes(oDataNode, "Sort", tmpItem.Sort);
                        oXmlFardTab.AddAttributes(oDataNode, "FactID", tmpItem.ItemName);
                        oXmlFardTab.AddAttributes(oDataNode, "ShowID", tmpItem.ItemShowName);
                        oXmlFardTab.AddAttributes(oDataNode, "Name", tmpItem.gItemCName);
                        // method_11 turns angle brackets into square brackets; the reader applies
                        // it again, which changes nothing further.
                        oXmlFardTab.AddAttributes(oDataNode, "Expres", method_11(tmpItem.gFomul));//解决顺序问题
                        oXmlFardTab.AddAttributes(oDataNode, "Modulus", tmpItem.gModulus);
                        oXmlFardTab.AddAttributes(oDataNode, "Variable", tmpItem.PinYin);
                        if (!string.IsNullOrEmpty(tmpItem.Rules))
                        {
                            oXmlFardTab.AddAttributes(oDataNode, "Rule", tmpItem.Rules);
                        }
                        if (!string.IsNullOrEmpty(tmpItem.PSymbols))
                        {
                            oXmlFardTab.AddAttributes(oDataNode, "Psymbols", tmpItem.PSymbols);
                        }
                        oXmlFardTab.AddAttributes(oDataNode, "Type", tmpItem.ItemKind.ToString());
                        oXmlFardTab.AddAttributes(oDataNode, "Level", tmpItem.ShowLevel.ToString());
                        if (tmpItem.IsTol)
                        {
                            oXmlFardTab.AddAttributes(oDataNode, "IsTol", "1");
                        }
                        if (tmpItem.IsBill)
                        {
                            oXmlFardTab.AddAttributes(oDataNode, "IsBill", "1");
                        }
                        if (tmpItem.IsProj)
                        {
                            oXmlFardTab.AddAttributes(oDataNode, "IsProj", "1");
                        }
                        if (tmpItem.IsPrint)
                        {
                            oXmlFardTab.AddAttributes(oDataNode, "IsPrint", "1");
                        }

                        if (!string.IsNullOrEmpty(tmpItem.gParent))
                        {
                            oXmlFardTab.AddAttributes(oDataNode, "Parent", tmpItem.gParent);
                        }
                        if (!string.IsNullOrEmpty(tmpItem.Remark))
                        {
                            oXmlFardTab.AddAttributes(oDataNode, "Mark", tmpItem.Remark);
                        }
                        if (tmpItem.gProList != null)
                        {
                            foreach (cJkBasicObject.cFarePro tmpPro in tmpItem.gProList.Where(x => !x.gIsErronous).OrderBy(x => x.OrderLevel))
                            {
                                XmlNode gFarPro = oXmlFardTab.AddXmlNode(oDataNode, "probable");
                                oXmlFardTab.AddAttributes(gFarPro, "Mark", tmpPro.gMeasurements);
                                if (!string.IsNullOrEmpty(tmpPro.gExpres))
                                {
                                    // A calculation item whose expression equals the item's
                                    // formula, ignoring case, gets an empty Expres; on reading, an
                                    // empty Expres takes the item's raw formula, so the value
                                    // comes back the same.
                                    if (string.Compare(tmpItem.gFomul, tmpPro.gExpres, true) == 0)//总和公式就不写出
                                    {
                                        oXmlFardTab.AddAttributes(gFarPro, "Expres", "");
                                    }
                                    else
                                    {
                                        oXmlFardTab.AddAttributes(gFarPro, "Expres", method_11(tmpPro.gExpres));
                                    }
                                }
                                // A modulus of exactly 100 is left out of the XML.
                                if (tmpPro.gModulus != 100)
                                {
                                    oXmlFardTab.AddAttributes(gFarPro, "Modulus", tmpPro.gModulus.ToString());
                                }
                                if (!string.IsNullOrEmpty(tmpPro.gCondition))
                                {
                                    oXmlFardTab.AddAttributes(gFarPro, "Condition", tmpPro.gCondition);
                                }
                                if (!string.IsNullOrEmpty(tmpPro.Rules))
                                {
                                    oXmlFardTab.AddAttributes(gFarPro, "Rule", tmpPro.Rules);
                                }
                                if (!string.IsNullOrEmpty(tmpPro.MBound))
                                {
                                    oXmlFardTab.AddAttributes(gFarPro, "MBound", tmpPro.MBound);
                                }
                            }
                        }
                    }
                    //写入子定价函数表
                    if (eFTab.gPFDict != null)
                    {
                        XmlNode PFuncNode = oXmlFardTab.AddXmlNode(rootNode, "Dictionary");
                        foreach (cJkBasicObject.cFDictionary pDict1 in eFTab.gPFDict.Values.Where(x => !x.gIsErronous).OrderBy(x => x.OrderLevel))
                        {
                            // Group and entry elements are named by their pfCode values, and the
                            // reader takes the codes back from the element names.
                            XmlNode xDNode1 = oXmlFardTab.AddXmlNode(PFuncNode, pDict1.pfCode);
                            oXmlFardTab.AddAttributes(xDNode1, "Name", pDict1.pfName);
                            oXmlFardTab.AddAttributes(xDNode1, "DefResult", pDict1.dValue);
                            if (pDict1.pfDictionary != null)
                            {

                                // Groups are written in OrderLevel order, and their entries in
                                // pfCode order.
                                foreach (cJkBasicObject.cFDictionary pDict in pDict1.pfDictionary.Values.Where(x => !x.gIsErronous).OrderBy(x => x.pfCode))
                                {
                                    XmlNode xDNode = oXmlFardTab.AddXmlNode(xDNode1, pDict.pfCode);
                                    oXmlFardTab.AddAttributes(xDNode, "Name", pDict.pfName);
                                    oXmlFardTab.AddAttributes(xDNode, "Pjv", pDict.pjv);
                                    if (!string.IsNullOrEmpty(pDict.FareStype))
                                    {
                                        oXmlFardTab.AddAttributes(xDNode, "FareStype", pDict.FareStype);
                                    }
                                }
                            }
                        }
                    }
                    //写入资源税率表
                    if (!NoTax && eFTab.ResouceTax != null)
                    {
                        // NoTax leaves the tax rates out of both the file and FareTabXml.
                        XmlNode GS = oXmlFardTab.AddXmlNode(rootNode, "ResourceTax");
                        foreach (cJkBasicObject.cFareExpre gFExp in eFTab.ResouceTax.Values)
                        {
                            XmlNode XSLib = oXmlFardTab.AddXmlNode(GS, "Tax");
                            oXmlFardTab.AddAttributes(XSLib, "TaxKind", gFExp.TaxKind);
                            oXmlFardTab.AddAttributes(XSLib, "TaxPer", gFExp.TaxPer);
                        }
                    }
                    // FareTabXml is taken from the finished root, so it holds everything written
                    // above whether or not a file is saved.
                    eFTab.FareTabXml = rootNode.OuterXml;
                    if (!string.IsNullOrEmpty(sFile))
                    {
                        oXmlFardTab.FileName = sFile;
                        oXmlFardTab.SaveXMLFile();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("保存模板错误！\n" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                rootNode = null;
            }
            return rootNode;
        }

        /// <summary>
        /// 读入单位工程取费模板数据
        /// </summary>
        /// <param name="sFile"></param>
        /// <param name="nFTab"></param>
        /// <returns></returns>
        public bool ReadFareXMLFile(string sFile, cJkBasicObject.cFareTab nFTab)
        {
            bool result;
            try
            {
                // sFile may be a path or the XML text itself: an existing file is opened, and
                // anything else is parsed as content, which is how BulidFareTab and
                // ReadXmlFareTables pass stored XML.
                if (string.IsNullOrEmpty(sFile))
                {
                    result = false;
                }
                else
                {
                    if (nFTab == null)
                    {
                        nFTab = new cJkBasicObject.cFareTab();
                    }
                    //重新解析子目
                    nFTab.gFareItems = null;
                    cReadWriteXML cXmlFardTab = new cReadWriteXML();
                    if (File.Exists(sFile))
                    {
                        cXmlFardTab.cOpenXML(sFile, "");
                    }
                    else//可能为文件内容
                    {
                        cXmlFardTab.ReadXmlRecord(sFile);
                    }
                    if (cXmlFardTab.MyXMLDoc == null)
                    {
                        result = false;
                    }
                    else
                    {
                        XmlNode RootNode = cXmlFardTab.GetRootNode();
                        if (RootNode == null)
                        {
                            result = false;
                        }
                        else
                        {
                            this.ReadFareXMLNode(RootNode, nFTab);
                            if (nFTab == null)
                            {
                                result = false;
                            }
                            else if (nFTab.gFareItems == null)
                            {
                                result = false;
                            }
                            else
                            {
                                result = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }
        /// <summary>
        /// 读入单位工程取费模板数据
        /// </summary>
        /// <param name="RootNode"></param>
        /// <param name="nFTab"></param>
        /// <returns></returns>
        public bool ReadFareXMLNode(XmlNode RootNode, cJkBasicObject.cFareTab nFTab)
        {

            bool result;
            try
            {
                if (RootNode == null)
                {
                    result = false;
                }
                else
                {
                    string Tmpname;
                    // Root attribute names are matched without regard to case, and either TabName
                    // or Name sets the table name.
                    foreach (XmlAttribute XAttri in RootNode.Attributes)
                    {
                        Tmpname = XAttri.Name.ToLower();
                        switch (Tmpname)
                        {
                            case "tabname":
                            case "name":
                                nFTab.mTabName = XAttri.Value;
                                break;
                            case "id":
                                nFTab.mID = XAttri.Value;
                                break;
                            case "suitarea":
                                nFTab.mSuitArea = XAttri.Value;
                                break;
                            case "dbname":
                                nFTab.gProvinceName = XAttri.Value;
                                break;
                            case "print":
                                nFTab.gMFarePrint = XAttri.Value;
                                break;
                        }
                    }
                    cJkBasicObject.cFareItem tmpFareItem = null;
                    cJkBasicObject.cFarePro tmpFareProb = null;
                    cJkBasicObject.cFareExpre cFareExpre;
                    cJkBasicObject.cFDictionary pDict;
                    // k numbers calculation items across all items in document order; the
                    // dictionary branch resets it and reuses it for group order.
                    int k = 0;
                    //读页表记录
                    foreach (XmlNode xZXMLNode in RootNode.ChildNodes)
                    {
                        string tmpkey = xZXMLNode.Name.ToLower();
                        // Element names are lowercased, but attribute names inside each element
                        // are matched exactly.
                        switch (tmpkey)
                        {
                            case "item"://子目
                                tmpFareItem = new cJkBasicObject.cFareItem();
                                foreach (XmlAttribute XAttri in xZXMLNode.Attributes)
                                {
                                    Tmpname = XAttri.Name;
                                    switch (Tmpname)
                                    {
                                        // An item keeps the ID it was written with; AddFareItem
                                        // numbers only items without one.
                                        case "ID":
                                            tmpFareItem.ItemCode = XAttri.Value;
                                            break;
                                        case "Sort":
                                            tmpFareItem.Sort = XAttri.Value;
                                            break;
                                        case "FactID":
                                            tmpFareItem.ItemName = XAttri.Value;
                                            break;
                                        case "ShowID":
                                            tmpFareItem.ItemShowName = XAttri.Value;
                                            break;
                                        case "Name":
                                            tmpFareItem.gItemCName = XAttri.Value;
                                            break;
                                        case "Expres":
                                            tmpFareItem.gFomul = method_11(XAttri.Value);
                                            break;
                                        case "Modulus":
                                            tmpFareItem.gModulus = CTools.GetFieldDouble(XAttri.Value);
                                            break;
                                        case "Variable":
                                            tmpFareItem.PinYin = XAttri.Value;
                                            break;
                                        case "Rule":
                                            tmpFareItem.Rules = XAttri.Value;
                                            break;
                                        case "Psymbols":
                                            tmpFareItem.PSymbols = XAttri.Value;
                                            break;
                                        case "Type":
                                            tmpFareItem.ItemKind = CTools.GetFieldInt(XAttri.Value);
                                            break;
                                        case "Level":
                                            tmpFareItem.ShowLevel = CTools.GetFieldInt(XAttri.Value);
                                            break;
                                        case "IsTol":
                                            tmpFareItem.IsTol = XAttri.Value == "1";
                                            break;
                                        case "IsBill":
                                            tmpFareItem.IsBill = XAttri.Value == "1";
                                            break;
                                        case "IsProj":
                                            tmpFareItem.IsProj = XAttri.Value == "1";
                                            break;
                                        case "IsPrint":
                                            tmpFareItem.IsPrint = XAttri.Value == "1";
                                            break;
                                        case "Mark":
                                            tmpFareItem.Remark = XAttri.Value;
                                            break;
                                    }
                                }
                                tmpFareItem.gHZItemOutput = tmpFareItem.OutputValue;
                                tmpFareItem.RawItemOutput = tmpFareItem.gFomul;

                                nFTab.AddFareItem(tmpFareItem);
                                // OrderLevel becomes the item count after adding, so items follow
                                // their order in the file.
                                tmpFareItem.OrderLevel = nFTab.gFareItems.Count;

                                if (xZXMLNode.ChildNodes.Count > 0 && tmpFareItem != null)
                                {
                                    tmpFareItem.gProList = new List<cJkBasicObject.cFarePro>();
                                    foreach (XmlNode xZSystem in xZXMLNode.ChildNodes)
                                    {
                                        tmpFareProb = new cJkBasicObject.cFarePro();
                                        // Each calculation item takes the owning item's variable
                                        // and display name.
                                        tmpFareProb.PinYin = tmpFareItem.PinYin;
                                        tmpFareProb.gItemCName = tmpFareItem.gItemCName;
                                        // Because k is shared, a first item with two calculation
                                        // items gives them OrderLevel 0 and 1 and names "1" and
                                        // "2", and the next item's first one gets OrderLevel 2 and
                                        // name "3".
                                        tmpFareProb.OrderLevel = k;
                                        k++;
                                        tmpFareProb.gProName = k.ToString();

                                        tmpFareItem.gProList.Add(tmpFareProb);
                                        //读入下局限子目项
                                        foreach (XmlAttribute EItem in xZSystem.Attributes)
                                        {
                                            Tmpname = EItem.Name;
                                            switch (Tmpname)
                                            {
                                                case "Mark":
                                                    tmpFareProb.gMeasurements = EItem.Value;
                                                    break;
                                                case "Expres":
                                                    tmpFareProb.gExpres = method_11(EItem.Value);
                                                    break;
                                                case "Condition":
                                                    tmpFareProb.gCondition = EItem.Value;
                                                    break;
                                                case "Modulus":
                                                    // Calculation-item moduli are rounded to three
                                                    // decimals away from zero, e.g. 1.23456 becomes
                                                    // 1.235; the item's own modulus is not rounded.
                                                    tmpFareProb.gModulus = Math.Round(CTools.GetFieldDouble(EItem.Value), 3, MidpointRounding.AwayFromZero);
                                                    break;
                                                case "Rule":
                                                // Rule and PntRule both set the rule.
                                                case "PntRule":
                                                    tmpFareProb.Rules = EItem.Value;
                                                    break;
                                                case "MBound":
                                                    tmpFareProb.MBound = EItem.Value;
                                                    break;
                                            }
                                        }
                                        if (string.IsNullOrEmpty(tmpFareProb.gExpres))//子表达式为空，则使用父表达式
                                        {
                                            tmpFareProb.gExpres = tmpFareItem.RawItemOutput;
                                        }
                                    }
                                }
                                break;
                            case "dictionary":
                                pDict = null;
                                k = 0;
                                foreach (XmlNode xDictNode in xZXMLNode.ChildNodes)
                                {
                                    if (xDictNode.ChildNodes == null)
                                    {
                                        continue;
                                    }
                                    pDict = new cJkBasicObject.cFDictionary();
                                    pDict.pfCode = xDictNode.Name;
                                    // Each group element needs a Name attribute; without it this
                                    // line throws, and the exception reaches the caller.
                                    pDict.pfName = xDictNode.Attributes["Name"].Value;
                                    if (xDictNode.Attributes["DefResult"] != null)
                                    {
                                        pDict.dValue = CTools.GetFieldInt(xDictNode.Attributes["DefResult"].Value);
                                    }
                                    k++;
                                    pDict.OrderLevel = k;

                                    if (nFTab.gPFDict == null)
                                    {
                                        nFTab.gPFDict = new Dictionary<string, cJkBasicObject.cFDictionary>();
                                    }
                                    // A group code already present keeps its first entry.
                                    if (!nFTab.gPFDict.ContainsKey(pDict.pfCode))
                                    {
                                        nFTab.gPFDict.Add(pDict.pfCode, pDict);
                                    }
                                    foreach (XmlNode xDefNode in xDictNode.ChildNodes)
                                    {
                                        cJkBasicObject.cFDictionary pDict1 = new cJkBasicObject.cFDictionary();
                                        pDict1.pfCode = xDefNode.Name;
                                        foreach (XmlAttribute XAttri in xDefNode.Attributes)
                                        {
                                            Tmpname = XAttri.Name;
                                            switch (Tmpname)
                                            {
                                                case "Name":
                                                    pDict1.pfName = xDefNode.Attributes["Name"].Value;
                                                    break;
                                                case "Pjv":
                                                    pDict1.pjv = xDefNode.Attributes["Pjv"].Value;
                                                    break;
                                                case "FareStype":
                                                    pDict1.FareStype = xDefNode.Attributes["FareStype"].Value;
                                                    break;
                                            }
                                        }
                                        if (pDict.pfDictionary == null)
                                        {
                                            pDict.pfDictionary = new Dictionary<string, cJkBasicObject.cFDictionary>();
                                        }
                                        if (!pDict.pfDictionary.ContainsKey(pDict1.pfCode))
                                        {
                                            pDict.pfDictionary.Add(pDict1.pfCode, pDict1);
                                            // Entries are numbered by position in their group,
                                            // starting at 1; a duplicate code keeps its first
                                            // entry.
                                            pDict1.OrderLevel = pDict.pfDictionary.Count;
                                        }
                                    }
                                }
                                break;
                            case "resoucetax":
                            // Both spellings of the tax element are accepted; the writer uses
                            // ResourceTax. Each Tax element needs TaxKind and TaxPer attributes,
                            // and the first rate of a kind wins.
                            case "resourcetax":
                                cFareExpre = null;
                                foreach (XmlNode xDNode1 in xZXMLNode.ChildNodes)
                                {
                                    cFareExpre = new cJkBasicObject.cFareExpre();
                                    cFareExpre.TaxKind = xDNode1.Attributes["TaxKind"].Value;
                                    cFareExpre.TaxPer = CTools.GetFieldDouble(xDNode1.Attributes["TaxPer"].Value);
                                    if (nFTab.ResouceTax == null)
                                    {
                                        nFTab.ResouceTax = new Dictionary<string, cJkBasicObject.cFareExpre>();
                                    }
                                    if (!nFTab.ResouceTax.ContainsKey(cFareExpre.TaxKind))
                                    {
                                        nFTab.ResouceTax.Add(cFareExpre.TaxKind, cFareExpre);
                                    }
                                }
                                break;
                        }
                    }
                    if (nFTab == null)
                    {
                        result = false;
                    }
                    else if (nFTab.gFareItems == null)
                    {
                        result = false;
                    }
                    else
                    {
                        // Child rates are recounted only when items were read; XML without item
                        // elements returns false.
                        nFTab.ReCountChildRate();
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        //保存数值表达式
        private string method_11(string string_0)
        {

            // Replaces every < with [ and every > with ], e.g. "<A>+1" becomes "[A]+1"; null
            // passes through. Nothing maps back, so a second call changes nothing more.
            string result = string_0;
            if (string_0 != null)
            {
                result = string_0.Replace('<', '[');
                result = result.Replace('>', ']');
            }
            return result;
        }

        /// <summary>
        /// Map from tab ID to fare table, filled by ReadMDBFareTab; only the chosen table leaves
        /// that method.
        /// </summary>
        private Dictionary<string,cJkBasicObject.cFareTab> dictionary_0=null;
    }

}
