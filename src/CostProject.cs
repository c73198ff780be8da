/*
 * Holds the state of one costing session: the signed-in user, the web service client and its SOAP
 * header, local setup paths, caches for companies and dictionaries, database table groups,
 * templates, subjects and open files. Most collections are filled lazily the first time a getter
 * or lookup finds them null. Changing SysWorkPath, g_WebServerUrl or the program state clears the
 * caches that depend on them. ReadBaseSetup sets the work and database paths, which also loads the
 * server URL and connection string, and it reads display settings from CostSetup.XML. Permission
 * checks read the current user's nature, status, warrant state and semicolon-separated function
 * list, activity records are sent on separate threads, and backup files beside each project file
 * are found by a derived extension and a file-name stem.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Net;
using System.Xml;
using System.Threading;

using cJKBasicKey;
using cJKTools;
using cJkBasicObject;
using cJKTableSSort = cJKBasicTableMould.TablesType;
using cJKBasicDB.WPks;
using cJKBasicPart;
using Newtonsoft.Json;
using System.IO.Compression;
using System.Runtime.CompilerServices;



namespace evroLio
{
    /// <summary>
    /// [Serializable] covers the plain fields only. Every field marked NonSerialized, such as the
    /// user, web client, setup, open files, work table group and join data, comes back null after
    /// binary deserialization, because that path does not run the constructor. The lazy getters
    /// rebuild the web client and join data, and the others have to be set again.
    /// </summary>
    [Serializable]
    public class CostProject
    {
       #region  工程基本信息框架

        /// <summary>
        /// Assigning NowLock runs its setter, which puts the new user into g_ChildEUsers and calls
        /// RenewWebServer. RenewWebServer builds the BAS client through g_Webs and fills the SOAP
        /// header, but the header gets no credentials while the new user has no account and
        /// password. The MAC address is then written on the same object the setter stored.
        /// </summary>
        public CostProject()          //工程信息框架那里
        {
            mSetup = new cSetupInfo();
            NowLock = new cErpUser();
            NowLock.uLoginsite = cJKTools.UserComputer.GetMacAddress();
        }

        /// <summary>
        /// Runs when the garbage collector finalizes the object, unless ClearMemory has suppressed
        /// it. Setting NowLock to null goes through its setter, which queues the exit record (type
        /// 2) for the outgoing user on its own thread before the caches are dropped. Exceptions are
        /// swallowed.
        /// </summary>
        ~CostProject()
        {
            try
            {
                NowLock = null;
                g_ErpCompanys = null;
                g_FlowRoles = null;
                g_ChildEUsers = null;
                g_Webs = null;
                g_Subject = null;
                g_WorkDataTable = null;
                gDBTableGroups = null;
                gTabTemplets = null;
                g_NetFareTemplets = null;
                g_OpenFloors = null;

                WriteActivityInfo(2);
            }
            catch
            { }
        }
#endregion
#region  基本信息；


        //项目名称
        private string projname = ""; //工程 的名称；

        public string ProjName
        {
            set
            {
                projname = value;
            }
            get
            {
                return projname;
            }
        }

        //应用地区代码
        private string areastate = "";

        /// <summary>
        /// The code "00" is treated by CorresFloorDBPath as a user-defined area: the first table
        /// group is taken without matching it to the file.
        /// </summary>
        public string AreaState
        {
            set
            {
                areastate = value;
            }
            get
            {
                return areastate;
            }
        }

        //简名
        private string projsimgle = "";     //

        public string ProjSimgle
        {
            set
            {
                projsimgle = value;
            }
            get
            {
                return projsimgle;
            }

        }

        //应用地区名称；
        private string areaname = "";       //      

        public string AreaName
        {
            set
            {
                if (areaname != value)
                {
                    areaname = value;
                }
            }
            get
            {
                return areaname;
            }
        }

        //应用单位名称；
        private string companyname = "";    //

        public string CompanyName
        {
            set
            {
                companyname = value;
            }
            get
            {
                return companyname;
            }
        }

        //文件类型信息
        public string Extension()
        {
            // Chooses the project file extension from the program state: Valuate gives .pkgs,
            // Judge gives .pksh, Produce gives .pkks, and every other state gives .pks.
            // GetSerializeExtension maps these to backup extensions, and DeleOpenedFile uses this
            // value to count the project files in a folder.
            if (gProgramState == seldaNiaClassAlly.EngineWorkState.Valuate)
            { return ".pkgs"; }
            if (gProgramState == seldaNiaClassAlly.EngineWorkState.Judge)
            { return ".pksh"; }
            if (gProgramState == seldaNiaClassAlly.EngineWorkState.Produce)
            { return ".pkks"; }

            return ".pks";
        }

        //工程项目信息状态
        private int projstate = -1;

        public int ProjState
        {
            set
            {
                projstate = value;
            }
            get
            {
                return projstate;
            }
        }

        //指定引擎文件
        private string enginefile = "";

        public string EngineFile
        {
            set
            {
                enginefile = value;
            }
            get
            {
                return enginefile;
            }
        }

        //设置系统密码;
        private string gpassfile = "";    //

        public string gPassFile
        {
            set
            {
                gpassfile = value;
            }
            get
            {
                return gpassfile;
            }
        }

        //系统工作状态
        private seldaNiaClassAlly.EngineWorkState gprogramstate = seldaNiaClassAlly.EngineWorkState.Project;

        /// <summary>
        /// Setting a different state only refreshes the SOAP header through RenewWebServer.
        /// ChangeProgramState is the call that also clears subjects, task stages and clipboard
        /// lists, so a direct assignment leaves those caches from the previous state in place.
        /// </summary>
        public seldaNiaClassAlly.EngineWorkState gProgramState
        {
            get
            {
                return gprogramstate;
            }
            set
            {
                if (gprogramstate != value)
                {
                    gprogramstate = value;

                    RenewWebServer();      //重设网络服务器；
                }
            }
        }

        //系统工作环境
        private seldaNiaClassAlly.UserWorkEnvironment gworkenvironment = seldaNiaClassAlly.UserWorkEnvironment.Netless;

        public seldaNiaClassAlly.UserWorkEnvironment gWorkEnvironment
        {
            get
            {
                return gworkenvironment;
            }
            set
            {
                gworkenvironment = value;
            }
        }

        /// <summary>
        /// Grants cloud use in this order. A missing user or a non-zero uStatus denies. gNature 1
        /// or 2 grants whatever uLocal is. Any other nature needs uLocal of at least 1. For
        /// example, gNature 3 with uLocal 0 gives false.
        /// </summary>
        public bool GetNetActivity()
        {
            if (NowLock == null) return false;

            if (NowLock.uStatus != 0) return false;

            if (NowLock.gNature == 1) return true;

            if (NowLock.gNature == 2) return true;

            if (NowLock.uLocal < 1) return false;

            return true;
        }

        //特殊检测;
        public bool CheckAppiontFunction(string uFunction)
        {
            // gNature 1 passes every function. Otherwise the code must equal one entry of
            // g_LockFunction split on ';', compared exactly and with case: with "12;65", the code
            // "65" passes and "6" fails. An empty list denies here, while in CheckLockPower an
            // empty list allows.
            if (NowLock == null) return false;

            if (NowLock.gNature == 1) return true;

            if (string.IsNullOrEmpty(NowLock.g_LockFunction)) return false;

            foreach (string sfunction in NowLock.g_LockFunction.Split(';'))
            {
                if (sfunction == uFunction)
                {
                    return true;
                }
            }

            return false;
        }

        //获得服务器Url；
        private string g_webserverUrl = "";

        public string g_WebServerUrl
        {
            set
            {
                // The URLs are compared without case, so a change of letter case alone keeps the
                // client. A real change drops the BAS client, and the next g_Webs read builds a
                // new one with this URL; header values set on the old client are lost until
                // RenewWebServer fills the header again.
                if (string.Compare(g_webserverUrl, value, true) != 0)
                {
                    g_webserverUrl = value;

                    g_Webs = null;
                }
            }
            get
            {
                return g_webserverUrl;
            }
        }

        //指定的API连接字符串
        private string g_webconnstring = "";

        public string g_WebConnstring
        {
            set
            {
                // Writing the string also pushes it into the SOAP header at once, creating the
                // client through g_Webs if needed. Because a URL change discards the client, the
                // URL has to be assigned before this string, as the SysWorkPath setter does.
                g_webconnstring = value;

                if (g_Webs.MySoapHeaderValue == null)
                    g_Webs.MySoapHeaderValue = new MySoapHeader();

                g_Webs.MySoapHeaderValue.ConstrKey = g_WebConnstring;
            }
            get
            {
                return g_webconnstring;
            }
        }

        //网络服务器对象
        [NonSerialized]
        private BAS webs = null;

        public BAS g_Webs
        {
            set
            {
                webs = value;
            }
            get
            {
                // Builds the client only when the field is null and returns the newly built one.
                // The URL is applied only when one is configured. DefaultConnectionLimit is a
                // process-wide ServicePointManager setting, raised here to 200 for all HTTP
                // connections. RenewWebServer reads this getter again, but the field is already
                // set by then, so it does not loop.
                if (webs == null)
                {
                    webs = new BAS();
                    if (!string.IsNullOrEmpty(g_WebServerUrl))
                    {
                        System.GC.Collect();
                        System.Net.ServicePointManager.DefaultConnectionLimit = 200;

                        if (string.Compare(g_WebServerUrl, webs.Url, true) != 0)
                        {
                            webs.Url = g_WebServerUrl;
                        }
                    }

                    RenewWebServer();
                }

                return webs;
            }
        }

        //
        private string gwebhttp = null;

        public string gWebHttp
        {
            set
            {
                gwebhttp = value;
            }
            get
            {
                // Returns "" without caching when there is no user. Otherwise the address is
                // fetched once from GetFileHttp. A failure is cached as "", so later reads do not
                // retry until the setter puts null back.
                if (NowLock == null) return "";

                if (g_Webs == null) return "";

                if (gwebhttp == null)
                {
                    try
                    {
                        gwebhttp = g_Webs.GetFileHttp();
                    }
                    catch
                    {
                        gwebhttp = "";
                    }
                }

                return gwebhttp;
            }
        }

        //正在忙碌时不写退出信息
        public bool IsBusy = false;

        /// <summary>
        /// Checks in a fixed order and stops at the first failure: the network link, a signed-in
        /// user, a deleted or suspended user (uStatus 10), the web client, the cloud right from
        /// GetNetActivity unless NoPower is true, and finally a zero warrant state. NoMessage does
        /// not change the result, and any exception gives false.
        /// </summary>
        public bool CheckUserNetState(bool NoMessage, bool NoPower)
        {
            try
            {
                if (!cNetConnect.IsConnected())
                {
                    if (!NoMessage)
                    {
                        System.Windows.Forms.MessageBox.Show("网络未连接！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }

                    return false;
                }

                if (NowLock == null)
                {
                    if (!NoMessage)
                    {
                        System.Windows.Forms.MessageBox.Show("未检测到有效的用户注册信息！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }

                    return false;
                }

                if ((NowLock.IsDelete) || (NowLock.uStatus == 10))
                {
                    if (!NoMessage)
                    {
                        System.Windows.Forms.MessageBox.Show("用户被暂停所有功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }

                    return false;
                }

                if (g_Webs == null)
                {
                    System.Windows.Forms.MessageBox.Show("Web服务无法使用！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    return false;
                }

                if ((!NoPower) && (!GetNetActivity()))
                {
                    if (!NoMessage)
                    {
                        System.Windows.Forms.MessageBox.Show("未获得有效的云服务功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }

                    return false;
                }

                // Any non-zero warrant state blocks here, including the 10 that GetLockMachineID
                // sets when the lock cannot be read. CheckLockPower blocks only on values above 0.
                if (NowLock.uWarrantState != 0)
                {
                    if (!NoMessage)
                    {
                        System.Windows.Forms.MessageBox.Show(NowLock.GetWarranttext(), "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    return false;
                }

                return true;
            }
            catch { return false; }
        }

        //初始化网络服务器对象
        public bool RenewWebServer()
        {
            // Copies the user's ID, account and password into the SOAP header only when both
            // account and password are non-empty. It copies the connection key only when one is
            // configured; otherwise the earlier header values stay. Returns true even when nothing
            // was copied, and false only on an exception. It runs on every user change, program
            // state change and client rebuild.
            try
            {
                if (g_Webs == null) return false;

                if (g_Webs.MySoapHeaderValue == null)
                    g_Webs.MySoapHeaderValue = new MySoapHeader();

                if (NowLock != null)
                {
                    if ((!string.IsNullOrEmpty(NowLock.Account)) && (!string.IsNullOrEmpty(NowLock.LockPassWord)))
                    {
                        g_Webs.MySoapHeaderValue.UserID = NowLock.ID;
                        g_Webs.MySoapHeaderValue.UserKey = NowLock.Account;
                        g_Webs.MySoapHeaderValue.PassWord = NowLock.LockPassWord;

                        if (!string.IsNullOrEmpty(g_WebConnstring))
                        {
                            g_Webs.MySoapHeaderValue.ConstrKey = g_WebConnstring;
                        }
                    }
                }

                return true;
            }
            catch { return false; }
        }

        //检查更新程序
        public bool CheckUpdateProgram(string mProgramCode, string nProgram, bool OnlyCheck)
        {
            // Needs a user, a file server address from gWebHttp, a program code and the local
            // program path. Returns true only when the server copy is newer than the local
            // reference time. With OnlyCheck set, that is the whole test. Otherwise the user must
            // also accept the prompt, and the update details are then written to program info.
            if (NowLock == null) return false;

            if (string.IsNullOrEmpty(gWebHttp)) return false;

            if (string.IsNullOrEmpty(mProgramCode)) return false;

            if (string.IsNullOrEmpty(nProgram)) return false;

            try
            {
                string sUrl = gWebHttp + "Programs/" + mProgramCode + ".zip";

                // The request is made only to read ContentLength; the response is closed at once
                // without reading the body. A length of 0 stops here, while an unknown length of
                // -1 continues. A length above int.MaxValue makes Convert.ToInt32 throw, and the
                // catch rethrows it.
                System.Net.WebRequest myWebrequest = WebRequest.Create(sUrl);
                WebResponse myWebreaponse = myWebrequest.GetResponse();

                int iLen = Convert.ToInt32(myWebreaponse.ContentLength);

                myWebreaponse.Close();

                if (iLen == 0) return false;

             
                DateTime dtime = g_Webs.GetRenewProgramDate("Program", mProgramCode + ".zip");

                if (dtime == DateTime.MinValue) return false;

                DateTime oTime = DateTime.Now;

                // The local reference time is the stored "程序更新;Date" value when present, otherwise
                // the last write time of nProgram. For a file that does not exist, FileInfo
                // reports a very early placeholder time, so any server date counts as newer.
                // Stored text that DateTime.Parse cannot read throws, and the catch rethrows it.
                // Example: a stored time of 10:00 and a server time of 09:00 on the same day gives
                // false.
                string sCheckTime = CTools.ReadProgramInfo(null, "程序更新;Date", mProgramCode);
                if (!string.IsNullOrEmpty(sCheckTime))
                {
                    oTime = DateTime.Parse(sCheckTime);
                }
                else
                {
                    FileInfo aFile = new FileInfo(nProgram);
                    if (aFile != null)
                    {
                        oTime = aFile.LastWriteTime;
                    }
                }

                if (oTime >= dtime) return false;

                if (OnlyCheck) return true;

                if (MessageBox.Show("检测到有更新程序，更新时间为 " + dtime.ToShortDateString() + " " + dtime.ToLongTimeString() + "，\n是否进行在线升级？", "提示",
                      MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return false;
                }

                // These four entries under "程序更新;Program" are the only output of an accepted
                // update: the program code, the local file path, the file server address encrypted
                // with a fixed key, and the user's nature as text. No download happens in this
                // method.
                CTools.WriteProgramInfo(null, "程序更新;Program", "Code", mProgramCode);

                CTools.WriteProgramInfo(null, "程序更新;Program", "File", nProgram);

                string httpAdd = cEncryption.Encrypt(gWebHttp, "PROGRAM_UPDATE_KEY");

                CTools.WriteProgramInfo(null, "程序更新;Program", "Http", httpAdd);

                CTools.WriteProgramInfo(null, "程序更新;Program", "grade", NowLock.gNature.ToString());

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //获得网盘附件文件;
        public cFileAttach GetWebAttachFiles(string m_Folder, string m_LeafPath)
        {
            // Asks the service for a folder listing with HandleWebPath in mode 3. Replies starting
            // with "err" or "no", and empty replies, give null. A reply without a "Clouds" node
            // gives an empty cFileAttach, so callers can tell a failed request from an empty
            // listing. The reply is parsed by making it the inner XML of a new document root.
            try
            {

                if (g_Webs == null) return null;

                if (string.IsNullOrEmpty(m_Folder)) return null;

                string sXmlData = "";

                sXmlData = g_Webs.HandleWebPath(m_Folder, m_LeafPath, null, 3);

                if (sXmlData.StartsWith("err")) return null;

                if (sXmlData.StartsWith("no")) return null;

                if (string.IsNullOrEmpty(sXmlData)) return null;

                cReadWriteXML mReadWrite = new cReadWriteXML();

                mReadWrite.cNewXML("附件", "Program");

                cFileAttach aCatalog = new cFileAttach();

                mReadWrite.GetRootNode().InnerXml = sXmlData;

                XmlNode RootNode = mReadWrite.GetRootNode();

                XmlNode CloudNode = mReadWrite.GetAppointNode(null, "Clouds");
                if (CloudNode == null) return aCatalog;

                if (CloudNode.ChildNodes == null) return aCatalog;

                aCatalog.IsDir = true;

                aCatalog.g_WebFolder = m_Folder;
                aCatalog.g_WebPath = m_LeafPath;

                aCatalog.CreateAttchFilesFromXMLNode(CloudNode, true);

                return aCatalog;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //锁信息
        [NonSerialized]
        private cErpUser nowlock = null;

        /// <summary>
        /// Replacing one user with another sends an exit record for the outgoing user before the
        /// field changes. WriteActivityInfo reads NowLock at call time, so swapping these two steps
        /// would report the new user instead. A new non-null user is added to g_ChildEUsers and
        /// written into the SOAP header. Setting the same user again does nothing.
        /// </summary>
        public cErpUser NowLock
        {
            set
            {
                if (nowlock != value)
                {
                    if (nowlock != null)
                        WriteActivityInfo(2);  //写用户退出信息；

                    nowlock = value;

                    if (nowlock != null)
                    {
                        AddDutyUser(nowlock);

                        RenewWebServer();
                    }
                }
            }
            get
            {
                return nowlock;
            }
        }

        //子用户集合
        [NonSerialized]
        private Dictionary<int, cErpUser> childeusers = null;

        /// <summary>
        /// 责任人集合（当前使用）
        /// </summary>
        public Dictionary<int, cErpUser> g_ChildEUsers
        {
            set
            {
                childeusers = value;
            }
            get
            {
                return childeusers;
            }
        }

        //获得子工程责任人信息
        public cErpUser GetAppUser(int iUserID, bool NoRead)
        {
            // Looks in the g_ChildEUsers cache first. On a miss with NoRead set it returns null
            // without a query. Otherwise it reads the user by ID through cDBProcess and caches the
            // result under the returned user's ID. A failed read is not cached, so each later call
            // for that ID queries again. IDs of 0 or below give null.
            if (iUserID <= 0) return null;

            if (g_ChildEUsers == null)
                g_ChildEUsers = new Dictionary<int, cErpUser>();

            if (g_ChildEUsers.ContainsKey(iUserID))
            {
                return g_ChildEUsers[iUserID];
            }
            else
            {
                if (NoRead) return null;

                if (g_Webs == null) return null;

                cDBProcess dBProcess = new cDBProcess();
                dBProcess.NowProject = this;

                cErpUser aUser = dBProcess.ReadUserInfo("ID", iUserID.ToString(), false);
                if (aUser != null)
                {
                    g_ChildEUsers.Add(aUser.ID, aUser);
                }

                return aUser;
            }
        }

        //获得加密锁编码
        public string GetKeyNumber(bool ExcludeNet)
        {
            // Reads the key number with the arguments 0 and 20. An empty result or one starting
            // with "error" gives "", and with ExcludeNet a number starting with "w" also gives "".
            // Callers therefore see "" for every rejection.
            cLockKeyReader gKeyparm = new cLockKeyReader();
            string sKeyNumber = gKeyparm.ReadKeyNumber(0, 20);
            if (string.IsNullOrEmpty(sKeyNumber))
            { return ""; }

            if (sKeyNumber.StartsWith("error"))
            {
                return "";
            }

            if (ExcludeNet)
            {
                if (sKeyNumber.StartsWith("w"))
                { return ""; }
            }

            return sKeyNumber;
        }

        //获得工作者机器序号；
        public bool GetLockMachineID(cErpUser m_WorkUser, bool NoMsg)
        {
            try
            {
                // A null worker falls back to the current user, but a missing current user stops
                // the method even when a worker was passed. The message flag is inverted for the
                // reader. Both read failures set the worker's uWarrantState to 10, which later
                // makes CheckUserNetState and CheckLockPower refuse; only the "error" case shows a
                // dialog here. On success the machine ID is stored on the worker.
                if (m_WorkUser == null)
                    m_WorkUser = NowLock;

                if (NowLock == null) return false;

                string sKeyMachineID = "";

                cLockKeyReader gKeyparm = new cLockKeyReader();
                sKeyMachineID = gKeyparm.ReadMachineID(!NoMsg);

                if (string.IsNullOrEmpty(sKeyMachineID))
                {
                    m_WorkUser.uWarrantState = 10;

                    return false;
                }

                if (sKeyMachineID.StartsWith("error"))
                {
                    sKeyMachineID = "";
                    m_WorkUser.uWarrantState = 10;

                    if (!NoMsg)
                    {
                        System.Windows.Forms.MessageBox.Show("读取加密锁信息出现错误。", "提示",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    return false;
                }


                m_WorkUser.g_MachineID = sKeyMachineID;

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //检验授权信息是否生效；
        public bool CheackEmpowerEffective(string sEmpower, int CommonID, int ProjID, bool OnlyView)
        {
            try
            {
                // On first use the empowerment dictionary is created empty before
                // GetProjectUsers(CommonID, 0) runs. Later calls then see a non-null dictionary
                // and do not load again, even for another CommonID. The result comes from the
                // user's GetEmpower for the given company, project and empowerment code, and
                // exceptions are rethrown.
                if (NowLock == null) return false;

                if (NowLock.mProcEmpowers == null)
                {
                    NowLock.mProcEmpowers = new Dictionary<string, cErpDictionary>();
                    cDBProcess mDBProcess = new cDBProcess();
                    mDBProcess.NowProject = this;
                    mDBProcess.GetProjectUsers(CommonID, 0);
                }

                if (NowLock.mProcEmpowers == null) return false;

                return NowLock.GetEmpower(CommonID, ProjID, sEmpower);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //检测用户授权特权
        public bool CheckLockPower(string sFunction, bool NeedNet, bool AllowTry, bool vMsg)
        {
            // Stops at the first rule that decides. No user denies, gNature 1 grants, and a
            // positive warrant state denies. Unless AllowTry is set, a trial user (uLocal 0) or a
            // machine that fails EffectiveMachine is denied. NeedNet then requires function "65".
            // After that, an empty function code or an empty function list allows; otherwise the
            // code must match one ';'-separated entry exactly. Example: the list "12;30" allows
            // "30" and denies "3".
            try
            {
                if (NowLock == null) return false;

                if (NowLock.gNature == 1) return true;

                if (NowLock.uWarrantState > 0)
                {
                    if (vMsg)
                    {
                        System.Windows.Forms.MessageBox.Show(NowLock.GetWarranttext(), "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }

                    return false;
                }

                //超级用户，不检测；
                //测试打开时，不检测；
                if (!AllowTry)
                {
                    if (NowLock.uLocal == 0)
                    {
                        if (vMsg)
                        {
                            System.Windows.Forms.MessageBox.Show("试用用户，不提供此功能", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }

                        return false;
                    }

                    if (!NowLock.EffectiveMachine())
                    {
                        if (vMsg)
                        {
                            System.Windows.Forms.MessageBox.Show("无效的锁软件锁，不提供此功能", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }

                        return false;
                    }
                }

                //只有网路用户；
                if (NeedNet)
                {
                    if (!CheckAppiontFunction("65"))
                    {
                        if (vMsg)
                        {
                            System.Windows.Forms.MessageBox.Show("只有网络用户才能使用此功能", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }

                        return false;
                    }
                }


                if (string.IsNullOrEmpty(sFunction)) return true;

                if (string.IsNullOrEmpty(NowLock.g_LockFunction)) return true;

                foreach (string sapp in NowLock.g_LockFunction.Split(';'))
                {
                    if (sFunction == sapp)
                    {
                        return true;
                    }
                }

                if (vMsg)
                {
                    System.Windows.Forms.MessageBox.Show("没有获得此功能授权", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                return false;

            }
            catch (Exception ex)
            {
                // The error dialog is shown whatever vMsg is, and the result is false.
                System.Windows.Forms.MessageBox.Show("授权检查时发生错误。\n" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return false;
            }
        }

        /// <summary>
        /// Returns a permission level: 0 for none, 10 for full, 1 for the student subset, a
        /// positive value from the server's CheckMenuWarrant, or -1 when an exception occurs. The
        /// network and warrant check runs first with cloud rights required, and a failure there
        /// returns 0. Example: a gNature 3 user asking for "14" gets 10; a student asking for "40"
        /// gets 1 without a server call.
        /// </summary>
        public int GetUserPopedom(string sFunction, int MenuID, bool NoMessage)
        {
            try
            {
                if (NowLock == null) return 0;

                if (!CheckUserNetState(NoMessage, false)) return 0;



                if (NowLock.gNature == 1)
                {
                    return 10;
                }

                if (sFunction == "14")
                {
                    if ((NowLock.gNature > 0) && (NowLock.gNature < 5))
                    {
                        return 10;
                    }
                }

                if (NowLock.IsStudent())
                {
                    switch (sFunction)
                    {
                        case "1": return 1;
                        case "40": return 1;
                        case "过程管理": return 1;
                    }
                }

                if (!string.IsNullOrEmpty(sFunction))
                {
                    int iSuper = g_Webs.CheckMenuWarrant(0, sFunction);
                    if (iSuper > 0)
                        return iSuper;
                }

                if (!NoMessage)
                {
                    System.Windows.Forms.MessageBox.Show("没有检测到相应的功能授权！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                return 0;

            }
            catch (Exception ex)
            {
                if (!NoMessage)
                {
                    System.Windows.Forms.MessageBox.Show("检测功能授权时出现错误！\n" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                return -1;
            }
        }

        //获得用户公司信息
        public cErpCompany GetUserCompany(int iCompanyID)
        {
            try
            {
                // Finds the company by ID in g_ErpCompanys. Otherwise it reads only vName from
                // T_Sys_UserCataLog and caches a company that holds just the ID and name. When no
                // list was loaded, the empty list created here means GetAppiontCompany later sees
                // a non-null list and does not load the full company list. Any error gives null.
                if (iCompanyID <= 0) return null;

                if (g_ErpCompanys == null)
                    g_ErpCompanys = new List<cErpCompany>();

                cErpCompany aCatalog = g_ErpCompanys.Find(nCompany => nCompany != null && nCompany.ID == iCompanyID);
                if (aCatalog == null)
                {
                    object obj = g_Webs.GetExecuteObj(" SELECT  vName  from T_Sys_UserCataLog where id = " + iCompanyID, false);
                    if (obj == null)
                        return null;

                    aCatalog = new cErpCompany();
                    aCatalog.ID = iCompanyID;
                    aCatalog.uName = obj.ToString();

                    g_ErpCompanys.Add(aCatalog);
                }

                return aCatalog;


            }
            catch { return null; }
        }

        //获得应用企业单位
        public cErpCompany GetAppiontCompany(int iCompanyID, bool AllowDef)
        {
            try
            {
                // Loads all companies once through cDBProcess. ID 0 asks for the company whose
                // RoleCode is "00", and any other ID asks for that ID. On a miss, AllowDef picks
                // the entry with ID 0; otherwise the last entry of the list is used, and an empty
                // list gives null. Example: ID 5 missing from three entries, with AllowDef false,
                // returns the third entry.
                if (g_ErpCompanys == null)
                {
                    if (g_Webs == null) return null;

                    cDBProcess mDBProcess = new cDBProcess();
                    mDBProcess.NowProject = this;

                    g_ErpCompanys = mDBProcess.GetErpCompany();
                }

                if (g_ErpCompanys == null) return null;

                cErpCompany owCompany = null;

                //一般由工程数据中配置工作单位；
                if (iCompanyID == 0)
                {
                    owCompany = g_ErpCompanys.Find(nCompany => nCompany != null && nCompany.RoleCode == "00");
                }
                else
                {
                    owCompany = g_ErpCompanys.Find(nCompany => nCompany != null && nCompany.ID == iCompanyID);
                }

                if (owCompany != null) return owCompany;

                if (AllowDef)
                {
                    owCompany = g_ErpCompanys.Find(nCompany => nCompany.ID == 0);

                }
                else if (g_ErpCompanys.Count > 0)
                {
                    owCompany = g_ErpCompanys[g_ErpCompanys.Count - 1];
                }

                return owCompany;

            }
            catch { return null; }
        }

        //增加负责人
        public void AddDutyUser(cErpUser aUser)
        {
            try
            {
                // Keeps the first user stored for an ID; a later object with the same ID is
                // ignored, not swapped in.
                if (aUser == null) return;

                if (g_ChildEUsers == null)
                    g_ChildEUsers = new Dictionary<int, cErpUser>();

                if (!g_ChildEUsers.ContainsKey(aUser.ID))
                {
                    g_ChildEUsers.Add(aUser.ID, aUser);
                }
            }
            catch { }
        }

        //创建默认的工作岗位
        public List<cErpDictionary> CreateQuarters()
        {
            try
            {
                // Builds new post entries from the company's posts (menu type 87), sorted by
                // Order, copying only name and ID. Entries with an empty name are left out. An
                // entry whose name contains "其他" or "其它" counts as the fallback post. When none
                // exists, a synthetic "其他" entry with ID 0 is appended last. Returns null when the
                // posts cannot be read.
                cErpDictionary oCatalog = null;  //当前工作岗位；
                cErpDictionary OthCatalog = null;//默认返回岗位；
                List<cErpDictionary> nCatalogQuarters = new List<cErpDictionary>();
                List<cErpDictionary> SubjectQuarters = GetMenuDictionarys(87, true);
                if (SubjectQuarters == null) return null;

                foreach (cErpDictionary iCatalog in SubjectQuarters.OrderBy(nCatalogs => nCatalogs.Order))
                {
                    oCatalog = new cErpDictionary();
                    oCatalog.uName = iCatalog.uName;
                    oCatalog.ID = iCatalog.ID;

                    if (oCatalog.uName.IndexOf("其他") >= 0 || oCatalog.uName.IndexOf("其它") >= 0)
                    {
                        OthCatalog = oCatalog;
                    }
                    if (!string.IsNullOrEmpty(oCatalog.uName))
                    {
                        nCatalogQuarters.Add(oCatalog);
                    }
                }

                if (OthCatalog == null)
                {
                    OthCatalog = new cErpDictionary();
                    OthCatalog.uName = "其他";
                    OthCatalog.ID = 0;
                    OthCatalog.vLevel = 0;
                    OthCatalog.Parent = 0;
                    nCatalogQuarters.Add(OthCatalog);
                }

                return nCatalogQuarters;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //本机网卡地址
        public string g_MachID = "";

        //写用户活动数据
        public void WriteActivityInfo(int wType)
        {
            // The user is captured here on the calling thread, so the record belongs to whoever is
            // NowLock at the moment of the call, even if the user changes before the new thread
            // runs. Each call starts its own thread, and a failure to start one is swallowed.
            try
            {
                cErpUser aUser = NowLock;
                ParameterizedThreadStart pParameterizedThreadStart = new ParameterizedThreadStart(oType => SendActivityInfo(oType, aUser));
                Thread MyThread = new Thread(pParameterizedThreadStart);
                MyThread.Start(wType);
            }
            catch
            { }
        }

        /// <summary>
        /// Sends nothing for a missing user, user ID 0, uLocal below 3 or no network link. Types
        /// above 1 are sent as given with empty machine text, and are skipped while IsBusy is set.
        /// Types 0 and 1 are both sent as 0 with the MAC address, which is read once and kept in
        /// g_MachID. Example: type 1 sends 0 plus the MAC, and type 2 sends 2. Errors are
        /// swallowed.
        /// </summary>
        private void SendActivityInfo(object oType, cErpUser aUser)
        {
            try
            {
                if (aUser == null) return;

                if (aUser.ID == 0) return;

                if (aUser.uLocal < 3) return;

                if (!cNetConnect.IsConnected()) return;

                // Reading g_Webs here builds a new client on this worker thread when none exists.
                BAS mWebs = g_Webs;
                if (mWebs == null) return;

                int iType = CTools.GetFieldInt(oType);

                if (iType > 1)
                {
                    if (IsBusy) return;

                    mWebs.WriteUserActivityInfo(iType, aUser.ID, "");
                }
                else
                {
                    if (string.IsNullOrEmpty(g_MachID))
                    {
                        g_MachID = cJKTools.UserComputer.GetMacAddress();
                    }

                    mWebs.WriteUserActivityInfo(0, aUser.ID, g_MachID);
                }
            }
            catch { }
        }
        #endregion
        /// <summary>
        /// Maps an ID given as text to its name by comparing each entry's ID as a string, so "12"
        /// matches ID 12 but "012" does not. A negative menu type, an empty value, no dictionary,
        /// no match and any error all give "". ByType is passed through to GetMenuDictionarys.
        /// </summary>
        public string GetDictionaryValue(int iMune, string sValue, bool ByType)
        {
            try
            {
                if (iMune < 0) return "";

                if (string.IsNullOrEmpty(sValue)) return "";

                List<cErpDictionary> mDictionarys = GetMenuDictionarys(iMune, ByType);
                if (mDictionarys == null) return "";

                foreach (cErpDictionary nCatalog in mDictionarys)
                {
                    int vID = nCatalog.ID;
                    if (vID.ToString() == sValue)
                    {
                        return nCatalog.uName;
                    }
                }

                return "";
            }
            catch { return ""; }
        }

        //检测是否存在相应的选项
        public int GetDictionaryID(int iMune, string sValue, bool ByType)
        {
            // Works the other way from GetDictionaryValue: an exact, case-sensitive name match
            // returns the entry's ID. It returns 0 for no match and for errors too, so 0 cannot
            // tell those cases apart from an entry whose ID is 0.
            try
            {
                if (iMune < 0) return 0;

                if (string.IsNullOrEmpty(sValue)) return 0;

                List<cErpDictionary> mDictionarys = GetMenuDictionarys(iMune, ByType);
                if (mDictionarys == null) return 0;

                foreach (cErpDictionary nCatalog in mDictionarys)
                {
                    if (nCatalog.uName == sValue)
                    {
                        return nCatalog.ID;
                    }
                }

                return 0;
            }
            catch { return 0; }
        }

        //获得选项
        public List<cErpDictionary> GetMenuDictionarys(int iMenuType, bool ByType)
        {
            // Only menu type 87 (posts) yields a list; every other type returns null. The posts
            // belong to the company from GetAppiontCompany(0, false) and are read once into that
            // company's ChildQuarters. On each call they are copied into new dictionary entries
            // with ID, name, order and parent, so changes to the returned list or its entries do
            // not reach the cache.
            try
            {
                if (g_Webs == null) return null;

                cDBProcess mDBProcess = new cDBProcess();
                mDBProcess.NowProject = this;

                if (iMenuType == 87)     //工作岗位
                {
                    cErpCompany aCompany = GetAppiontCompany(0, false);
                    if (aCompany == null) return null;

                    if (aCompany.ChildQuarters == null)
                    {
                        aCompany.ChildQuarters = mDBProcess.ReadQuartes(aCompany.ID);
                    }
                    if (aCompany.ChildQuarters == null) return null;

                    List<cErpDictionary> nDictionaryList = new List<cErpDictionary>();
                    cErpDictionary aDictionary = null;
                    foreach (cErpBranch aBranch in aCompany.ChildQuarters)
                    {
                        aDictionary = new cErpDictionary();
                        aDictionary.ID = aBranch.ID;
                        aDictionary.uName = aBranch.uName;
                        aDictionary.Order = aBranch.Order;
                        aDictionary.Parent = aBranch.Parent;

                        nDictionaryList.Add(aDictionary);
                    }

                    return nDictionaryList;
                }

                return null;


            }
            catch { return null; }
        }

        //应用单位集合
        private List<cErpCompany> g_erpcompanys = null;

        public List<cErpCompany> g_ErpCompanys
        {
            set
            {
                g_erpcompanys = value;
            }
            get
            {
                return g_erpcompanys;
            }
        }

        //单位流程角色
        private List<cErpDictionary> g_flowroles = null;

        public List<cErpDictionary> g_FlowRoles
        {
            set
            {
                g_flowroles = value;
            }
            get
            {
                // Loaded through GetProcRoles(0) on first read. A null result is not kept, so the
                // next read queries again.
                if (g_flowroles == null)
                {
                    cDBProcess mDBProcess = new cDBProcess();
                    mDBProcess.NowProject = this;

                    g_flowroles = mDBProcess.GetProcRoles(0);
                }

                return g_flowroles;
            }
        }

        //获得定义的工作流程角色，0为发起人；
        public cErpDictionary GetFlowRole(string sRoleCode)
        {
            // The codes "s0" and "0" give a new initiator entry named "发起人", and "auto" gives a
            // new "自动" entry. These are built on each call and never come from g_FlowRoles. Other
            // codes are matched to PactQuarter ignoring case. Null or empty codes give null.
            if (string.IsNullOrEmpty(sRoleCode)) return null;

            switch (sRoleCode)
            {
                case "s0":
                case "0":
                case "":
                    {
                        cErpDictionary aDictionary0 = new cErpDictionary();
                        aDictionary0.ShortCode = sRoleCode;
                        aDictionary0.uName = "发起人";
                        return aDictionary0;
                    }
                case "auto":
                    {
                        cErpDictionary aDictionary = new cErpDictionary();
                        aDictionary.ShortCode = sRoleCode;
                        aDictionary.uName = "自动";
                        return aDictionary;
                    }
            }

            if (g_FlowRoles == null) return null;

            foreach (cErpDictionary aDictionary in g_FlowRoles)
            {
                if (string.Compare(aDictionary.PactQuarter, sRoleCode, true) == 0)
                {
                    return aDictionary;
                }
            }

            return null;
        }

        //获得流程阶段信息
        private List<cJkProces> m_taskproces = null;

        public List<cJkProces> m_TaskProces
        {
            set
            {
                m_taskproces = value;
            }
            get
            {
                return m_taskproces;
            }
        }

        //修改系统的工作状态
        public void ChangeProgramState(seldaNiaClassAlly.EngineWorkState value)
        {
            // Clears everything that depends on the working mode: the active subject and subject
            // set, the task stages, and the copy, cut and auto-task lists. Nothing happens when
            // the state is unchanged. The gProgramState setter already refreshes the SOAP header,
            // so on a change the header is refreshed twice.
            if (gProgramState != value)
            {
                gProgramState = value;

                RenewWebServer();    //重设网络服务器参数



                //工程专业 发生更改；
                ActiveSubject = null;
                g_Subject = null;

                m_taskproces = null;

                CopyResourceS = null;
                CutFormulas = null;
                AuTasks = null;
            }
        }

        //读取本机基础资料;
        public void ReadBaseSetup()
        {
            try
            {
                string ws = "";
                // Takes the library path from ProgramSetup.XML, or the startup folder when none is
                // set. SysWorkPath is assigned before SysDBPath, and its setter loads server.txt
                // from SysDBPath. On the first call the empty DB path falls back to the new work
                // path; a DB path set earlier is used as it was.
                ws = GetSysFilePath();

                if (string.IsNullOrEmpty(ws))
                {
                    SysWorkPath = Application.StartupPath;        //工作库
                    SysDBPath = Application.StartupPath;          //数据库
                }
                else
                {
                    SysWorkPath = ws;
                    SysDBPath = ws;
                }

                // A new cSetupInfo replaces the one made by the constructor. The area, project,
                // company and display values below are read from CostSetup.XML in the work folder.
                // Missing font size or row height text leaves the current values.
                mSetup = new cSetupInfo();
                mSetup.SetupFile = SysWorkPath + "\\CostSetup.XML";

                //获得版本地域信息
                AreaState = mSetup.GetAppointText(null, "地区代码", "CODE");
                AreaName = mSetup.GetAppointText(null, "地区名称", "Name");

                //获得默认工程名称;
                ProjName = mSetup.GetAppointText(null, "项目名称", "Name");

                //获得名称
                CompanyName = mSetup.GetAppointText(null, "单位名称", "Name");

                ws = mSetup.GetAppointText(null, "显示设置", "字号");
                if (!string.IsNullOrEmpty(ws))
                {
                    // The FontSize setter raises values below 9 to 9.
                    FontSize = Convert.ToSingle(CTools.GetDouble(ws));
                }


                ws = mSetup.GetAppointText(null, "显示设置", "行高");
                if (!string.IsNullOrEmpty(ws))
                {
                    // Convert.ToInt32 rounds halves to the even number: 20.5 gives 20 and 21.5
                    // gives 22.
                    DefRowHeight = Convert.ToInt32(CTools.GetDouble(ws));
                }


                ws = mSetup.GetAppointText(null, "配置文件", "Name");
                if (string.IsNullOrEmpty(ws))
                {
                    ws = "CostSetup.ind";
                }

                // IndFile is only replaced when the work folder exists; otherwise the previous
                // IndFile stays and is the one checked below.
                if (Directory.Exists(SysWorkPath))
                {
                    IndFile = SysWorkPath + "\\" + ws;
                }


                CareteOrTidyMDB mCareteOrTidyMDB = new CareteOrTidyMDB();
                if (File.Exists(IndFile))
                {
                    mCareteOrTidyMDB.CreateCostSetup(IndFile);
                }

                // The register file JkRegister.hist in the DB path is prepared only in the Project
                // state.
                if (gProgramState == seldaNiaClassAlly.EngineWorkState.Project)
                {
                    string mBasicRegister = SysDBPath + "\\JkRegister.hist";
                    mCareteOrTidyMDB.CreateFRegister(mBasicRegister);
                }


            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //获得本机指定的库路径
        private string GetSysFilePath()
        {
            try
            {
                // Returns the configured path only when it is set and the folder exists. Any error
                // gives "", and ReadBaseSetup then uses the startup folder.
                cReadWriteXML aReadWriteXML = new cReadWriteXML();
                aReadWriteXML.cOpenXML(Application.StartupPath + "\\ProgramSetup.XML", "设置");

                string ws = aReadWriteXML.GetAppointText(null, "库路径", "Path");
                if ((!string.IsNullOrEmpty(ws)) && (Directory.Exists(ws)))
                {
                    return ws;
                }
                return "";
            }
            catch
            {
                return "";
            }
        }

        //写个人信息
        public void WriteUserInfo(string sDefPath, string sKey, string sValue)
        {
            try
            {
                // Writes to CostSetup.XML in SysWorkPath through a new reader, not through mSetup.
                // A null or empty section uses the section that GetXmlPath gives for the current
                // program state. Errors are swallowed, so a failed write is silent.
                cReadWriteXML rExcel = new cReadWriteXML();

                string ws = SysWorkPath + "\\CostSetup.XML";

                rExcel.cOpenXML(ws, "设置");

                if (string.IsNullOrEmpty(sDefPath))
                {
                    sDefPath = GetXmlPath();
                }

                rExcel.WriteXmlNode(null, sDefPath, sKey, sValue);

            }
            catch { }
        }

        public string GetUserXmlInfo(string sDefPath, string sKey)
        {
            try
            {
                // Follows the same file and section rules as WriteUserInfo; errors give "".
                cReadWriteXML rExcel = new cReadWriteXML();

                string ws = SysWorkPath + "\\CostSetup.XML";

                rExcel.cOpenXML(ws, "设置");

                if (string.IsNullOrEmpty(sDefPath))
                {
                    sDefPath = GetXmlPath();
                }

                return rExcel.GetAppointText(null, sDefPath, sKey);
            }
            catch { return ""; }
        }

        public string GetXmlPath()
        {
            // Every state not listed, including Project, shares the "清单计价" section.
            switch (gProgramState)
            {
                case seldaNiaClassAlly.EngineWorkState.BillEdit:
                    return "清单计价";

                case seldaNiaClassAlly.EngineWorkState.Compo:
                    return "指标";

                case seldaNiaClassAlly.EngineWorkState.ManageBasic:
                    return "库维护";

                case seldaNiaClassAlly.EngineWorkState.Valuate:
                    return "估算";

                case seldaNiaClassAlly.EngineWorkState.Produce:
                    return "概算";

                case seldaNiaClassAlly.EngineWorkState.Judge:
                    return "审核";

                case seldaNiaClassAlly.EngineWorkState.Gantt:
                    return "进度";
            }

            return "清单计价";
        }

        //系统工作目录
        private string sysworkpath = "";

        public string SysWorkPath
        {
            set
            {
                // The paths are compared without case. A real change drops the table groups and
                // subjects, which reload lazily for the new folder. When the path is not empty, it
                // also reads server.txt. The decrypted text is split on ';': the first field
                // becomes the server URL and the second the connection string, and any further
                // fields are ignored. Example: "A;B" sets URL A and then string B, while "A" alone
                // sets only the URL.
                if (string.Compare(sysworkpath, value, true) != 0)
                {
                    sysworkpath = value;

                    gDBTableGroups = null;                     //数据库文件

                    g_Subject = null;                       //专业文件

                    #region       //读取服务器设置;

                    if (!string.IsNullOrEmpty(sysworkpath))
                    {
                        int j;
                        string[] svalue;
                        string sResult;

                        //读取服务器API路径和数据库连接字符参数
                        string fRegesterFile = string.IsNullOrEmpty(SysDBPath) ? "" : SysDBPath + "\\server.txt";
                        sResult = GetNetServerSave(sysworkpath, fRegesterFile);
                        if (!string.IsNullOrEmpty(sResult))
                        {
                            svalue = sResult.Split(';');
                            for (j = 0; j < svalue.Length; j++)
                            {
                                switch (j)
                                {
                                    case 0:
                                        g_WebServerUrl = svalue[0];
                                        break;
                                    case 1:
                                        g_WebConnstring = svalue[1];
                                        break;
                                }
                            }
                        }
                    }

                    #endregion
                }
            }

            get
            {
                return sysworkpath;
            }
        }

        private string GetNetServerSave(string sFolder, string fRegesterFile)
        {
            try
            {
                // With no explicit file, server.txt is looked for in sFolder when that folder
                // exists, and in the startup folder otherwise. A missing or empty file gives "",
                // and the content is decrypted with a fixed key. Any error also gives "", which
                // leaves the server settings unchanged.
                if (string.IsNullOrEmpty(fRegesterFile))
                {
                    fRegesterFile = Application.StartupPath + "\\server.txt";

                    if (!string.IsNullOrEmpty(sFolder))
                    {
                        if (Directory.Exists(sFolder))
                        {
                            fRegesterFile = sFolder + "\\server.txt";
                        }
                    }
                }

                if (!File.Exists(fRegesterFile)) return "";

                string sEncyptText = CTools.ReadTextfile(fRegesterFile);
                if (string.IsNullOrEmpty(sEncyptText)) return "";

                string mKey = "SERVER_FILE_KEY";

                return cEncryption.Decrypt(sEncyptText, mKey);

            }
            catch { return ""; }
        }

        //系统工作数据库目录
        private string sysdbpath = "";  //记录本系统的工作中正在使用的库路径，并不是系统数据库的位置路径

        public string SysDBPath
        {
            set
            {
                if (string.Compare(sysdbpath, value, true) != 0)
                {
                    sysdbpath = value;
                }

            }
            get
            {
                // Falls back to SysWorkPath while no DB path is set, so the two differ only after
                // an explicit assignment.
                if (string.IsNullOrEmpty(sysdbpath))
                {
                    return SysWorkPath;
                }
                else
                {
                    return sysdbpath;
                }
            }
        }

        //本次可应用数据库数据；
        private List<cDataPath> gdbtablegroups = null;

        public List<cDataPath> gDBTableGroups
        {
            set
            {
                gdbtablegroups = value;
            }
            get
            {
                // Loaded once from cEngineDB.GetmUserDBs and reset when SysWorkPath changes. A
                // null result is retried on the next read.
                if (gdbtablegroups == null)
                {
                    cEngineDB mEngineDB = new cEngineDB();
                    mEngineDB.NowProject = this;

                    gdbtablegroups = mEngineDB.GetmUserDBs();
                }

                return gdbtablegroups;
            }
        }

        //应用数据库；
        [NonSerialized]
        private cDataPath workdatatable = null;

        /// <summary>
        /// The table group currently in use. CorresFloorDBPath and RenewDBPath decide it, and the
        /// table lookups below return null while it is unset.
        /// </summary>
        public cDataPath g_WorkDataTable
        {
            set
            {
                workdatatable = value;
            }
            get
            {
                return workdatatable;
            }
        }

        //获得对应的数据库
        public cDataTable GetAppiotSpecialtyTable(int DBId, string sSpecialty)
        {
            try
            {
                if (g_WorkDataTable == null) return null;

                // The integer is cast directly to TablesType; any exception gives null.
                return g_WorkDataTable.GetAppiontTableByCode((cJKTableSSort)DBId, sSpecialty);

            }
            catch { return null; }
        }

        //获得对象名称
        public cDataTable GetAppointNameTable(cJKTableSSort TabType, string sDBName)
        {
            if (g_WorkDataTable == null) return null;

            return g_WorkDataTable.GetAppiontTableByName(TabType, sDBName);

        }

        public cDataTable GetAppointTable(string sDBName)
        {
            if (g_WorkDataTable == null) return null;

            return g_WorkDataTable.GetAppiontTableByName(cJKTableSSort.Null, sDBName);

        }

        /// <summary>
        /// Returns the first table of the given type in the working group, or null.
        /// </summary>
        public cDataTable GetAppointTable(cJKTableSSort TabType)
        {
            if (g_WorkDataTable == null)
                return null;

            if (g_WorkDataTable.IncludedTables == null)
                return null;

            foreach (cDataTable mTabS in g_WorkDataTable.IncludedTables)
            {
                if (mTabS.oTabType == TabType)
                {
                    return mTabS;
                }
            }

            return null;
        }

        //用户指定文件后，选择最赋值数据路径；
        public void CorresFloorDBPath(cValidFloor openFloor)
        {
            try
            {
                // Chooses the table group for a file being opened and makes it the working group.
                // For area code "00" the first group is taken without matching, and with no groups
                // nothing changes. Otherwise RenewDBPath matches by the file's sort code. A null
                // result shows a warning only in the Project, Valuate, Produce or Judge state, and
                // only for an open that is not silent.
                if (gDBTableGroups == null) return;

                if (AreaState == "00")        // 用户自定义；
                {
                    if (gDBTableGroups.Count > 0)
                    {
                        g_WorkDataTable = gDBTableGroups[0];

                        openFloor.g_DataPath = gDBTableGroups[0];
                    }

                    return;
                }

                if (openFloor.g_DataPath == null)
                {
                    openFloor.g_DataPath = new cDataPath();
                }

                if (openFloor.g_DataPath.IncludedTables == null)
                { openFloor.g_DataPath.IncludedTables = new List<cDataTable>(); }

                // RenewDBPath falls back to the current working group, so null here means there
                // was no match and no working group yet.
                cDataPath myDataPath = RenewDBPath(openFloor);

                if (myDataPath == null)
                {
                    if (!openFloor.IsSilentOpen())
                    {
                        switch (gProgramState)
                        {
                            case seldaNiaClassAlly.EngineWorkState.Project:
                            case seldaNiaClassAlly.EngineWorkState.Valuate:
                            case seldaNiaClassAlly.EngineWorkState.Produce:
                            case seldaNiaClassAlly.EngineWorkState.Judge:
                                System.Windows.Forms.MessageBox.Show("没有匹配到与当前系统相符合的库文件,无法使用本系统提供的定额库文件！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                break;
                        }
                    }

                    return;
                }

                openFloor.g_DataPath = myDataPath;
                g_WorkDataTable = myDataPath;
                openFloor.g_DataPath.SortName = myDataPath.SortName;

                cValidFloor aFloor = GetActiveFloor();

                foreach (cDataTable dataTab in myDataPath.IncludedTables)
                {
                    // Fee-flag and flow-step tables are not numbered or merged into the file's
                    // table list.
                    if (dataTab.oTabType == cJKTableSSort.FeeFlag) continue;

                    if (dataTab.oTabType == cJKTableSSort.FlowStep) continue;

                    // A table without a TabID gets the next number from the MaxTabID counter of
                    // the active floor, which can be another file than openFloor. With MaxTabID 7,
                    // the counter becomes 8 and the table gets "8". Without an active floor the ID
                    // stays empty.
                    if (string.IsNullOrEmpty(dataTab.TabID))
                    {
                        if (aFloor != null)
                        {
                            aFloor.g_DataPath.MaxTabID += 1;
                            dataTab.TabID = aFloor.g_DataPath.MaxTabID.ToString();
                        }
                    }

                    // Tables are matched to the file's list by name, ignoring case, and only names
                    // not yet present are added.
                    cDataTable nowTable1 = openFloor.g_DataPath.IncludedTables.Find(aTab => aTab != null && string.Compare(aTab.Name, dataTab.Name, true) == 0);
                    if (nowTable1 == null)
                    {
                        if (string.IsNullOrEmpty(dataTab.TabID))
                        {
                            if (aFloor != null)
                            {
                                aFloor.g_DataPath.MaxTabID += 1;
                                dataTab.TabID = aFloor.g_DataPath.MaxTabID.ToString();
                            }
                        }

                        openFloor.g_DataPath.IncludedTables.Add(dataTab);
                    }
                    else if (nowTable1 != dataTab)
                    {
                        nowTable1 = dataTab;
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public cDataPath RenewDBPath(cValidFloor openFloor)
        {
            // The Valuate state considers only groups of the Valuate data type, all other states
            // only the rest, and groups without tables are skipped. A group matches when the
            // file's cleaned sort code is empty (the first eligible group wins), equals SortName,
            // or equals the file name of OppositePath without extension; both comparisons are
            // case-sensitive. Example: the code "ABC" matches a group whose OppositePath ends in
            // "ABC.x".
            if (openFloor == null) return null;

            if (gDBTableGroups != null)
            {
                string vCode = CTools.ReplaceChart(openFloor.GetSortCode(), false);

                bool blosharp = false;

                foreach (cDataPath floorData in gDBTableGroups)
                {
                    if (floorData.IncludedTables == null) continue;

                    if (gProgramState == seldaNiaClassAlly.EngineWorkState.Valuate)
                    {
                        if (floorData.DataType != cJKTableSSort.Valuate) continue;
                    }
                    else
                    {
                        if (floorData.DataType == cJKTableSSort.Valuate) continue;
                    }

                    blosharp = (blosharp || string.IsNullOrEmpty(vCode)) ? true : ((string.Compare(vCode, floorData.SortName) == 0) ? true :
                         (string.Compare(vCode, Path.GetFileNameWithoutExtension(floorData.OppositePath)) == 0));

                    if (blosharp)
                    {
                        // A match is also stored on the file before it is returned. Without a
                        // match, the current working group is returned and the file is left as it
                        // was.
                        openFloor.g_DataPath = floorData;
                        return floorData;
                    }
                }
            }

            return g_WorkDataTable;
        }

#region  //专业信息：

        //模板数据配置表；
        private List<cMouldBasic> g_netfaretemplets = null;

        public List<cMouldBasic> g_NetFareTemplets
        {
            set
            {
                g_netfaretemplets = value;
            }
            get
            {
                return g_netfaretemplets;
            }
        }

        //对应的费率设置：
        private List<cFareTab> g_faretabs = null;

        public List<cFareTab> g_FareTabs
        {
            set
            {
                g_faretabs = value;
            }
            get
            {
                return g_faretabs;
            }
        }

        //与最新表对应的模板文件集合；
        private Dictionary<string, cMouldBasic> gtabtemplets = null;

        public Dictionary<string, cMouldBasic> gTabTemplets
        {
            set
            {
                gtabtemplets = value;
            }
            get
            {
                return gtabtemplets;
            }
        }

        //当前专业费用代码
        public string g_CloudPrice = "1";

        //增加对应模板文件；
        public void AddTemplet(cMouldBasic aTemplet, seldaNiaClassAlly.EngineWorkState vDataStype)
        {
            // Stores or refreshes a template in gTabTemplets under the key "A" plus the ID in the
            // Compo state, and "C" plus the ID otherwise, so one ID can exist once for each kind.
            // An existing entry is updated in place, which keeps references held by parents valid.
            // A new entry is created with the ID and IsWeb.
            if (aTemplet != null)
            {
                if (gTabTemplets == null)
                {
                    gTabTemplets = new Dictionary<string, cMouldBasic>();
                }

                cMouldBasic aTmp, vTemplet;
                string mNameType = "";
                if (vDataStype == seldaNiaClassAlly.EngineWorkState.Compo)
                {
                    mNameType = "A";
                }
                else
                {
                    mNameType = "C";
                }

                aTmp = null;
                string svalue = mNameType + aTemplet.ID.ToString();

                if (gTabTemplets.ContainsKey(svalue))
                {
                    aTmp = gTabTemplets[svalue];
                }
                else
                {
                    aTmp = new cMouldBasic();
                    aTmp.IsWeb = aTemplet.IsWeb;

                    aTmp.ID = aTemplet.ID;
                    gTabTemplets.Add(svalue, aTmp);
                }

                aTmp.mName = aTemplet.mName;
                aTmp.Level = aTemplet.Level;
                aTmp.ParentID = aTemplet.ParentID;
                aTmp.CatalogCode = aTemplet.CatalogCode;

                aTmp.IsDir = aTemplet.IsDir;
                aTmp.IsWeb = aTemplet.IsWeb;
                aTmp.pSymbol = aTemplet.pSymbol;
                aTmp.DataType = aTemplet.DataType;
                aTmp.GroupType = aTemplet.GroupType;
                aTmp.vCode = aTemplet.vCode;
                aTmp.mFareTemplate = aTemplet.mFareTemplate;

                // Empty XML and flow-role texts do not overwrite values already stored.
                if (!string.IsNullOrEmpty(aTemplet.gXmlValue))
                {
                    aTmp.gXmlValue = aTemplet.gXmlValue.ToString();
                }

                if (!string.IsNullOrEmpty(aTemplet.gStringFlowRole))
                {
                    aTmp.gStringFlowRole = aTemplet.gStringFlowRole;
                }

                aTmp.vOrder = aTemplet.vOrder;

                aTmp.Level = 0;
                // Data belts are copied row by row with CopyBeltRow and keyed by BeltID; a null
                // belt set clears the stored one.
                if (aTemplet.gDataBelts != null)
                {
                    aTmp.gDataBelts = new Dictionary<string, ClsBeltRow>();

                    ClsBeltRow bTemplet = null;
                    foreach (ClsBeltRow aBelt in aTemplet.gDataBelts.Values)
                    {
                        bTemplet = aBelt.CopyBeltRow();
                        aTmp.gDataBelts.Add(bTemplet.BeltID, bTemplet);
                    }
                }
                else
                {
                    aTmp.gDataBelts = null;
                }

                // The level is worked out again from the parent: it stays 0 unless the parent is
                // already stored, and is then the parent's level plus one. A parent added later is
                // not linked back, so parents must be added before their children. Example: with
                // parent "C3" at level 0, child 8 gets level 1 and joins the parent's children,
                // which marks the parent as a folder.
                if (aTmp.ParentID > 0)
                {
                    svalue = mNameType + aTmp.ParentID.ToString();

                    if (gTabTemplets.ContainsKey(svalue))
                    {
                        vTemplet = gTabTemplets[svalue];
                        aTmp.Level = vTemplet.Level + 1;

                        if (vTemplet.gChildMould == null)
                        {
                            vTemplet.gChildMould = new List<cMouldBasic>();
                        }

                        // A child already listed under the parent stops here, so on this path
                        // ChangeState is not copied.
                        if (vTemplet.gChildMould.Find(tMould => tMould != null && tMould.ID == aTemplet.ID) != null)
                        {
                            return;
                        }

                        vTemplet.gChildMould.Add(aTmp);

                        vTemplet.IsDir = true;
                    }
                }

                aTmp.ChangeState = aTemplet.ChangeState;

            }
        }

        //获得指定模板
        public cMouldBasic GetAppTemplet(int vSysID, seldaNiaClassAlly.EngineWorkState vDataStype)
        {
            // Uses the same key rule as AddTemplet: ID 15 looks up "A15" in the Compo state and
            // "C15" in any other state. Returns null when nothing is stored under that key.
            if (gTabTemplets == null) return null;

            string mNameType = "";
            if (vDataStype == seldaNiaClassAlly.EngineWorkState.Compo)
            {
                mNameType = "A";
            }
            else
            {
                mNameType = "C";
            }

            string svalue = mNameType + vSysID.ToString();

            if (gTabTemplets.ContainsKey(svalue))
            {
                return gTabTemplets[svalue];
            }
            else
            {
                return null;
            }
        }

        //获得前缀
        public string GetNetTablePrefix(cJKTableSSort iTabType)
        {
            try
            {
                // Returns the table's OppositePath only when no local file exists at VeryPath. A
                // file that is present, a missing table or an error gives "".
                cDataTable aTab = GetAppointTable(iTabType);
                if (aTab != null)
                {
                    if (!File.Exists(aTab.VeryPath))
                    {
                        return aTab.OppositePath;
                    }

                    return "";
                }
                return "";
            }
            catch
            {
                return "";
            }
        }

        //专业集合
        private Dictionary<int, CostSubject> g_subject = null;

        public Dictionary<int, CostSubject> g_Subject
        {
            set
            {
                // Replacing the subject set always clears the active subject, so the next
                // ActiveSubject read picks or creates subject 0 in the new set.
                g_subject = value;

                ActiveSubject = null;
            }
            get
            {
                return g_subject;
            }
        }

        //当前专业
        private CostSubject activesubject = null;

        public CostSubject ActiveSubject
        {
            set
            {
                activesubject = value;
            }
            get
            {
                // Resolved lazily: it is subject 0 of g_Subject when present. Otherwise a new
                // subject with CommonID 0, owned by the current user, is added and made active.
                // This creating path reads NowLock.ID, so it needs a signed-in user.
                if (activesubject == null)
                {

                    if (g_Subject == null)
                    {
                        g_Subject = new Dictionary<int, CostSubject>();
                    }

                    if (g_Subject.ContainsKey(0))
                    {
                        activesubject = g_Subject[0];
                    }
                    else
                    {
                        CostSubject aSubject = new CostSubject();
                        aSubject.CommonID = 0;
                        aSubject.DutyUser = NowLock.ID;

                        AddCostSublect(aSubject, true);
                    }
                }

                return activesubject;
            }
        }

        //增加默认专业；增加专业，不包含问题；
        public void AddCostSublect(CostSubject eSubject, bool IsActive)
        {
            // Links the subject to this project and stores it under its CommonID unless that ID is
            // already taken, in which case the stored subject is kept. With IsActive, the passed
            // object becomes active even when it was not stored.
            if (eSubject != null)
            {
                eSubject.NowProject = this;

                if (g_Subject == null)
                {
                    g_Subject = new Dictionary<int, CostSubject>();
                }

                if (!g_Subject.ContainsKey(eSubject.CommonID))
                {
                    g_Subject.Add(eSubject.CommonID, eSubject);
                }

                if (IsActive)
                {
                    ActiveSubject = eSubject;
                }
            }
        }
#endregion

        #region //已打开工程的文件；.
        [NonSerialized]
        private List<cValidFloor> openfloors = null;

        public List<cValidFloor> g_OpenFloors
        {
            set
            {
                openfloors = value;
            }
            get
            {
                return openfloors;
            }
        }

        /// <summary>
        /// 得到当前工作文件
        /// </summary>
        /// <returns></returns>
        public cValidFloor GetActiveFloor()
        {
            // Prefers the active floor of the active file set and falls back to the first open
            // floor. Reading ActiveSubject can create the default subject as a side effect.
            if ((ActiveSubject != null) && (ActiveSubject.ActiveFiling != null))
            {
                return ActiveSubject.ActiveFiling.ActiveFloor;
            }
            else if ((g_OpenFloors != null) && (g_OpenFloors.Count > 0))
            {
                return g_OpenFloors[0];
            }

            return null;
        }

        //增加文件信息
        public void AddOpenFloor(cValidFloor afloor)
        {
            // Adds a floor only when GetOpenFloor finds no floor for the same file, so each file
            // is listed once.
            if (afloor != null)
            {
                if (g_OpenFloors == null)
                { g_OpenFloors = new List<cValidFloor>(); }

                if (GetOpenFloor(afloor) == null)
                {
                    g_OpenFloors.Add(afloor);
                }
            }
        }

        //获得对应文件；
        public cValidFloor GetOpenFloor(object vObject)
        {
            try
            {
                // Accepts either a cValidFloor or any object whose text is a path. For a floor,
                // web files (source "web" in any letter case) match on web folder and file, and
                // local files match on the full file name; both comparisons are case-sensitive.
                // For any other object, only local floors whose full file name equals the object's
                // text match, such as the string of a file's full path.
                if (vObject == null) return null;

                if (g_OpenFloors == null) return null;

                foreach (cValidFloor aFloor in g_OpenFloors)
                {
                    switch (vObject.GetType().FullName)
                    {
                        case "evroLio.cValidFloor":
                            {
                                cValidFloor vFloor = (cValidFloor)vObject;

                                if (vFloor.GetFileSource().ToLower() == "web")
                                {
                                    if ((vFloor.GetWebFolder() != aFloor.GetWebFolder()) || (vFloor.GetWebFile() != aFloor.GetWebFile()))
                                    {
                                        continue;
                                    }

                                    return aFloor;
                                }
                                else
                                {
                                    if (vFloor.GetFullFileName() != aFloor.GetFullFileName())
                                    {
                                        continue;
                                    }
                                    return aFloor;
                                }
                            }
                        default:
                            {
                                if ((aFloor.GetFileSource().ToLower() != "web") && (aFloor.GetFullFileName() == vObject.ToString()))
                                {
                                    return aFloor;
                                }
                                break;
                            }
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region //备份文件处理 .

        //保存开启的文件
        public string GetSerializeFile(cValidFloor aFloor)
        {
            try
            {
                // Returns "" when there is no floor, file name, backup extension or matching
                // backup, and null when the project folder does not exist. Of the matching files
                // in the folder that carry the backup extension, it returns the one with the
                // latest write time.
                if (aFloor == null) return "";

                if (string.IsNullOrEmpty(aFloor.GetFullFileName())) return "";

                string sExtension = GetSerializeExtension(aFloor);
                if (string.IsNullOrEmpty(sExtension)) return "";

                string ws = Path.GetFileNameWithoutExtension(aFloor.GetFullFileName());
                int Location = ws.IndexOf("_");
                if (Location > 0)
                {
                    ws = ws.Substring(0, Location);
                }

                // The search pattern is the backup extension with a wildcard, for example "*.seri"
                // for a .pks project.
                sExtension = "*" + sExtension;

                string mDretory = Path.GetDirectoryName(aFloor.GetFullFileName());

                if (!Directory.Exists(mDretory))
                { return null; }

                DirectoryInfo dir = new DirectoryInfo(mDretory);
                DateTime greatetTime = DateTime.MinValue;

                FileInfo mFileInfo = null;
                foreach (FileInfo fkwil in dir.GetFiles(sExtension))
                {
                    // The stem is the file name cut at its first underscore, unless the underscore
                    // is the first character. For example, "Bridge_2.pks" gives "Bridge". A backup
                    // named as the stem, or the stem and "_", qualifies; "BridgeB.seri" does not.
                    if (Path.GetFileNameWithoutExtension(fkwil.Name) == ws || fkwil.Name.StartsWith(ws + "_"))       //文件名相同，取最后写入的文件

                    {
                        if (fkwil.LastWriteTime > greatetTime)
                        {
                            mFileInfo = fkwil;
                            greatetTime = fkwil.LastWriteTime;
                        }
                    }
                }

                if (mFileInfo == null) return "";

                return mFileInfo.FullName;
            }
            catch (Exception ex) { throw ex; }
        }

        //确定后缀名，进度计划没有备份文件;
        public string GetSerializeExtension(cValidFloor aFloor)
        {
            try
            {
                // The Gantt state never has backups. In other states the project extension,
                // ignoring case, decides: .pks gives .seri, .pkks gives .serk, .pkgs gives .serg,
                // .pksh gives .serh and .pkjs gives .serj. Any other extension gives "", and the
                // backup methods then do nothing.
                if (gProgramState == seldaNiaClassAlly.EngineWorkState.Gantt) return "";

                if (aFloor == null) return "";

                if (string.IsNullOrEmpty(aFloor.GetFullFileName())) return "";

                string mExtension = "";

                string ws = aFloor.GetFullFileName();
                mExtension = Path.GetExtension(ws).ToLower();

                switch (mExtension)
                {
                    case ".pks":
                        {
                            return ".seri";
                        }
                    case ".pkks":
                        {
                            return ".serk"; 
                        }
                    case ".pkgs":
                        {
                            return ".serg"; 
                        }
                    case ".pksh":
                        {
                            return ".serh"; 
                        }
                    case ".pkjs":
                        {
                            return ".serj"; 
                        }
                }

                return "";
            }
            catch { return ""; }
        }

        /// <summary>
        /// 删除与当时的文件主干名相同的文件
        /// </summary>
        public void DeleExtraFile(cValidFloor mFloor)
        {
            try
            {
                // Deletes every backup with the file's stem in its folder. Errors are reported in
                // a dialog and not thrown.
                if (mFloor == null) return;

                string mFileName = mFloor.GetFullFileName();
                if (string.IsNullOrEmpty(mFileName)) return;

                string sExtension = GetSerializeExtension(mFloor);
                if (string.IsNullOrEmpty(sExtension)) return;

                string ws = Path.GetFileNameWithoutExtension(mFloor.GetFullFileName());
                int Location = ws.IndexOf("_");
                if (Location > 0)
                {
                    ws = ws.Substring(0, Location);
                }

                if (!string.IsNullOrEmpty(sExtension))
                {
                    sExtension = "*" + sExtension;

                    string mDretory = Path.GetDirectoryName(mFloor.GetFullFileName());

                    if (!Directory.Exists(mDretory))
                    {
                        return;
                    }

                    DirectoryInfo dir = new DirectoryInfo(mDretory);

                    string mDelFile = "";
                    foreach (FileInfo fkwil in dir.GetFiles(sExtension))
                    {
                        // This uses the same stem rule as GetSerializeFile, so every backup that
                        // GetSerializeFile could pick up is deleted here, and no other project's.
                        if (Path.GetFileNameWithoutExtension(fkwil.Name) == ws || fkwil.Name.StartsWith(ws + "_"))       //文件名相同，文件后起的，都清除

                        {
                            mDelFile = fkwil.DirectoryName + "\\" + fkwil.Name;

                            cJKTools.ToolFile.DeleFile(mDelFile);   //删除文件
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("清理备份文件出现错误。\n" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        //清除当前文件

        public bool DeleOpenedFile(CostFiling DelFiling, bool OnlyMove)
        {
            try
            {
                // Removes a file set from the active subject. With OnlyMove the files on disk are
                // kept, but the register entry and the file set are still removed. Otherwise, the
                // whole folder is deleted when its name equals the active file's stem and it holds
                // exactly one file with the current mode's extension; in every other case only the
                // active file is deleted. Example: in the Project state, a folder "Bridge" holding
                // only "Bridge.pks" is deleted entirely.
                if (DelFiling == null) return false;

                if (string.IsNullOrEmpty(DelFiling.g_Directory)) return false;

                bool mState = true;

                if (!OnlyMove)
                {
                    bool bOnlyone = false;
                    string vFileName = "";
                    string gDirectory = "";

                    if (DelFiling.ActiveFloor != null)
                        vFileName = Path.GetFileNameWithoutExtension(DelFiling.ActiveFloor.GetFullFileName());

                    gDirectory = Path.GetFileName(DelFiling.g_Directory);

                    if (gDirectory == vFileName)    //同名则全部删除； 
                    {
                        List<FileInfo> mFileInfoList = cJKTools.ToolFile.GetAppointExpand(DelFiling.g_Directory, Extension());
                        if (mFileInfoList == null)
                        {
                            bOnlyone = false;
                        }
                        else
                        {
                            bOnlyone = (mFileInfoList.Count == 1);
                        }
                    }

                    if (bOnlyone)
                    {
                        mState = cJKTools.ToolFile.DeleteDirectory(DelFiling.g_Directory, true);
                    }
                    else
                    {
                        if (DelFiling.ActiveFloor != null)
                            mState = cJKTools.ToolFile.DeleFile(DelFiling.ActiveFloor.GetFullFileName());
                    }
                }

                // When the disk deletion reports failure, the register entry and the file set are
                // kept and false is returned.
                if (mState)
                {
                    //删除注册文件中的信息

                    cEngineDB mEngineDB = new cEngineDB();
                    mEngineDB.NowProject = this;

                    // The register key is the active file's path, as AddRegister stored it.
                    mEngineDB.DeleteRegister(DelFiling.ActiveFloor == null ? "" : DelFiling.ActiveFloor.DBSourCeFile);

                    if (ActiveSubject != null)
                    {
                        ActiveSubject.RemoveFiling(DelFiling);  //专业内存会释放此文件集
                    }
                }

                return mState;
            }
            catch (Exception ex)
            { throw ex; }
        }
        #endregion

#region  //2、保持当前文件；新步骤 .

        public cJoinData mJoinData
        {
            set
            {
                joindata = value;
            }
            // Created on first read, and again after deserialization, since the field is not
            // serialized.
            get
            {
                if (joindata == null)
                {
                    joindata = new cJoinData();
                }

                return joindata;
            }
        }

        [NonSerialized]
        private cJoinData joindata = null;

        //系统配置文件；设置文件，默认配置文件中数据就属于设置文件中的数据；读入其他文件时，有可能存在不一致的情况，此时需要进行数据拼接；
        public cSetupInfo mSetup
        {
            // Set by the constructor and replaced by ReadBaseSetup; CreateDigitals reads the unit
            // digit settings from it.
            get
            {
                return setupinfo;
            }
            set
            {
                setupinfo = value;
            }
        }

        [NonSerialized]
        private cSetupInfo setupinfo = null;

        #endregion

#region  //工程量选项

        /// <summary>
        /// Default grid row height, replaced by the "行高" setting in ReadBaseSetup.
        /// </summary>
        public int DefRowHeight = 21;

        /// <summary>
        /// The units are separated by '|' and the list starts with one, so splitting gives an empty
        /// first entry that CreateDigitals skips.
        /// </summary>
        public string sResuUnitList =
            "|m|10m|100m|1000m|m2|10m2|100m2|1000m2|m3|10m3|100m3|1000m3|t|kg|km|公里|里|时|台|组|部|件|个|支|套|根|项|段|张|处|块|列|盘|站|把|副|条|对|架|口|座|只|环|扇|樘|节|株|元|系统|台班|台时|工日|工时";

        public string sBillUnitList =
            "|m|m2|m3|t|kg|km|台|组|部|件|个|支|套|根|项|段|张|处|块|列|盘|站|把|副|条|对|架|口|座|只|环|扇|樘|节|株|元|系统|台班|台时|工日|工时";

        /// <summary>
        /// One unit and its number of decimal places, which is 2 unless set.
        /// </summary>
        public class cDigitalColl
        {
            public string tUnit = "";
            public int iNumber = 2;
        }

        //自定义保留位数设置；
        [NonSerialized]
        public List<cDigitalColl> mDigitalColls = null;

        //创建保留位数；
        public void CreateDigitals()
        {
            // Rebuilds the digit table from the "工程量小数位" node of mSetup. In each child, the "text"
            // attribute gives the unit and "value" gives the places. Only when that yields nothing
            // are the defaults made from sResuUnitList. Errors are swallowed and can leave the
            // list null, and GetDigitalNumber then calls this method again on its next use.
            try
            {
                cDigitalColl mDigitalColl = null;

                mDigitalColls = null;
                XmlNode DigitNode = mSetup.GetAppointNode(null, "工程量小数位", "", "");

                if (DigitNode != null)
                {
                    if (DigitNode.ChildNodes != null)
                    {
                        foreach (XmlNode iNode in DigitNode.ChildNodes)
                        {
                            if (iNode.Attributes != null)
                            {
                                mDigitalColl = new cDigitalColl();
                                foreach (XmlAttribute iAttribute in iNode.Attributes)
                                {
                                    switch (iAttribute.Name.ToLower())
                                    {
                                        case "text":
                                            mDigitalColl.tUnit = iAttribute.Value;
                                            break;

                                        case "value":
                                            mDigitalColl.iNumber = CTools.GetFieldInt(iAttribute.Value);
                                            break;
                                    }

                                    if (mDigitalColls == null)
                                        mDigitalColls = new List<cDigitalColl>();

                                    mDigitalColls.Add(mDigitalColl);
                                }
                            }
                        }
                    }
                }

                if ((mDigitalColls == null) && (!string.IsNullOrEmpty(sResuUnitList)))
                {
                    string[] sValue = sResuUnitList.Split('|');

                    for (int i = 0; i < sValue.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(sValue[i].Trim()))
                        {
                            mDigitalColl = new cDigitalColl();
                            mDigitalColl.tUnit = sValue[i].Trim();
                            // The default places are 3 for t, kg, km, the 10-multiples, 公里, 里 and
                            // 时; 4 for the 100- and 1000-multiples; and 2 for the rest. Example:
                            // "m3" gets 2, "10m3" gets 3 and "1000m2" gets 4.
                            switch (sValue[i].Trim().ToLower())
                            {
                                case "t":
                                case "kg":
                                case "km":
                                case "10m":
                                case "10m2":
                                case "10m3":
                                case "公里":
                                case "里":
                                case "时":
                                    mDigitalColl.iNumber = 3;
                                    break;

                                case "100m":
                                case "100m2":
                                case "100m3":
                                case "1000m":
                                case "1000m2":
                                case "1000m3":
                                    mDigitalColl.iNumber = 4;
                                    break;

                                default:
                                    mDigitalColl.iNumber = 2;
                                    break;
                            }

                            if (mDigitalColls == null)
                                mDigitalColls = new List<cDigitalColl>();

                            mDigitalColls.Add(mDigitalColl);
                        }
                    }
                }
            }
            catch { }
        }

        //获得默认的显示位数；

        public int GetDigitalNumber(string sUnit)
        {
            try
            {
                // Looks the unit up ignoring case, then retries with the unit as changed by
                // CTools.MoveHeadNumber, and otherwise falls back to 2. An empty unit and any
                // error also give 2. Example: "100M3" finds "100m3" and gives 4.
                if (string.IsNullOrEmpty(sUnit))
                    return 2;

                if (mDigitalColls == null)
                {
                    CreateDigitals();
                }

                if (mDigitalColls == null)
                {
                    return 2;
                }

                cDigitalColl aColl = mDigitalColls.Find(nColl => nColl != null && string.Compare(nColl.tUnit, sUnit, true) == 0);
                if (aColl != null)
                {
                    return aColl.iNumber;
                }

                sUnit = CTools.MoveHeadNumber(sUnit);
                aColl = mDigitalColls.Find(nColl => nColl != null && string.Compare(nColl.tUnit, sUnit, true) == 0);
                if (aColl != null)
                {
                    return aColl.iNumber;
                }

                return 2;
            }
            catch { return 2; }
        }
        #endregion

        #region   //复制、剪切用的临时列表；

        //拷贝用的资源列表;
        [NonSerialized]
        public List<cResource> CopyResourceS = null;

        //剪切用的公式列表;
        [NonSerialized]
        public List<cFormula> CutFormulas = null;

        //自动生成的活动列表;
        [NonSerialized]
        public List<cTask> AuTasks = null;

        #endregion

#region  //部分变量定义

        //字号；
        public float FontSize
        {
            set
            {
                // Values below 9 are raised to 9: 7.5 becomes 9, and 10.5 stays 10.5.
                if (value < 9)
                {
                    fontsize = 9;
                }
                else
                {
                    fontsize = value;
                }
            }
            get
            {
                return fontsize;
            }
        }

        public void ClearMemory()
        {
            // Forces a collection after a short pause and suppresses this object's finalizer.
            // After this call, the finalizer's cleanup and its exit record no longer run for this
            // object.
            Thread.Sleep(100);

            System.GC.Collect();
            System.GC.SuppressFinalize(this);
        }

        //字体；
        private float fontsize = 9f;

        public string FontName
        {
            set
            {
                fontname = value;
            }
            get
            {
                return fontname;
            }
        }

        //字体；
        private string fontname = "宋体";

        public int mGridColor
        {
            set
            {
                mgridcolor = value;
            }
            get
            {
                return mgridcolor;
            }

        }

        private int mgridcolor = 0;

        public int GridColor
        {
            set
            {
                gridcolor = value;
            }
            get
            {
                return gridcolor;
            }
        }

        private int gridcolor = 9;

        //
        public string IndFile
        {
            // Path of the configuration file. ReadBaseSetup builds it from the "配置文件" setting,
            // with CostSetup.ind in the work folder as the default, and uses it only when the file
            // exists.
            set
            {
                indfile = value;
            }
            get
            {
                return indfile;
            }

        }

        private string indfile = "";
#endregion

        //活动列表配置；
        public List<cBranch> g_SortRes = new List<cBranch>();
    }
}
