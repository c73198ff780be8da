/*
 * Holds a user's account, licence and machine fields, and turns the licence state into a message.
 * Project empowerments sit in mProcEmpowers: EditErpDictionary stores items there, and GetEmpower
 * searches them, skipping deleted ones. The whole object can be written out as JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace cJKBasicPart
{
    /// <summary>A user of the organisation and, as CostProject.NowLock, the logged-in user with the licence state; a new one is not licensed.</summary>
    public class cErpUser : cErpBase
    {
        private const int StudentNature = 5;

        public string Account = "";
        public string LockPassWord = "";
        public int gNature = 0;
        /// <summary>
        /// Starts at 8, so GetWarranttext gives the no-registration message until a state is set.
        /// </summary>
        public int uWarrantState = 8;
        public string WarrantText = "";
        public string g_LockFunction = "";
        public int uLocal = 0;
        public string uLoginsite = "";
        public string uDataBank = "";
        public string g_MachineID = "";
        public string w_MachineID = "";
        public string g_MacIP = "";
        public int QuarterID = 0;
        public string Mobile = "";
        public string g_QQCode = "";
        public string WechatCode = "";
        public string sMail = "";
        public DateTime EffectiveDate = DateTime.MinValue;
        public DateTime WriteDate = DateTime.MinValue;
        public DateTime ActivityDate = DateTime.MinValue;
        public int UseNumber = 0;
        public Dictionary<string, cErpDictionary> mProcEmpowers = null;

        public string GetWarranttext()
        {
            switch (uWarrantState)
            {
                case 0: return "";
                case 1: return "此账号已在其他计算机上登录！";
                case 4: return "网络未连接！";
                case 6: return "Web服务无法使用！";
                case 8: return "未检测到有效的用户注册信息！";
                case 9: return "此账号已停用！";
                case 10: return "读取加密锁信息出现错误！";
                // State 30 shows WarrantText when it is set; any state not listed gives the
                // general invalid message.
                case 30: return string.IsNullOrEmpty(WarrantText) ? "用户授权无效！" : WarrantText;
                default: return "用户授权无效！";
            }
        }

        public bool EffectiveMachine()
        {
            // Case-insensitive match; an empty g_MachineID never matches, even when w_MachineID is
            // also empty.
            return !string.IsNullOrEmpty(g_MachineID) && string.Compare(g_MachineID, w_MachineID, true) == 0;
        }

        public bool IsStudent()
        {
            return gNature == StudentNature;
        }

        public void EditErpDictionary(cErpDictionary eType, int iCommon, int iKey, bool IsDelete)
        {
            if (eType == null) return;
            if (mProcEmpowers == null) mProcEmpowers = new Dictionary<string, cErpDictionary>();
            // The passed item itself is changed, so the caller's object sees the new CommonID and
            // IsDelete.
            eType.CommonID = iCommon;
            eType.IsDelete = IsDelete;
            // The key is mKeyCode when set, else iKey as text, so a repeated key replaces the
            // earlier item.
            string sKey = string.IsNullOrEmpty(eType.mKeyCode) ? iKey.ToString() : eType.mKeyCode;
            mProcEmpowers[sKey] = eType;
        }

        public bool GetEmpower(int CommonID, int ProjID, string sEmpower)
        {
            if (mProcEmpowers == null) return false;
            foreach (cErpDictionary eType in mProcEmpowers.Values)
            {
                if (eType == null || eType.IsDelete || eType.CommonID != CommonID) continue;
                // A ProjID of 0 matches items of any LeadID.
                if (ProjID != 0 && eType.LeadID != ProjID) continue;
                // An empty sEmpower accepts the first live item with that CommonID; otherwise
                // PactQuarter must match, ignoring case.
                if (string.IsNullOrEmpty(sEmpower) || string.Compare(eType.PactQuarter, sEmpower, true) == 0) return true;
            }
            return false;
        }

        public string CopyUserToJson()
        {
            // Serializes the public fields with Newtonsoft defaults, mProcEmpowers included.
            return JsonConvert.SerializeObject(this);
        }
    }
}
