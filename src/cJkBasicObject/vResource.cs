/*
 * Summarizes one resource within a node: its summed quantity, its prices and price differences,
 * and the quota items it came from. ReResU is the key, read through LObjectID and Getkey.
 * AutoRefreshPcAmountInfo records each source item's quantity in mOrigins, creating the dictionary
 * and the entries on first use. CloneRes copies the summary and gives the copy its own origins
 * dictionary.
 */
using System;
using System.Collections.Generic;

namespace cJkBasicObject
{
    /// <summary>
    /// 资源汇总项：一个专业（节点）中某资源的汇总数量、合价、价差与来源子目
    /// </summary>
    [Serializable]
    public class vResource
    {
        public string ReResU = "";
        public cResource mResource = null;
        public int vContainer = 0;
        /// <summary>汇总数量，其中由配合比分解来的部分另记于 mFactAmount2</summary>
        public double mFactAmount = 0;
        public double mFactAmount2 = 0;
        public double mAmountRf = 0;
        public double mQmRf = 0;
        public double mYDif = 0;
        public double mGyDif = 0;
        /// <summary>合价：定额价、当前价、市场价、定额合价口径</summary>
        public double mXValue = 0;
        public double mYsj = 0;
        public double mFdj = 0;
        public double mGarfty = 0;
        public double RFare = 0;
        /// <summary>来源子目（键为子目ID）及其数量</summary>
        public Dictionary<string, cReOrigin> mOrigins = null;

        public string LObjectID { get { return ReResU; } set { ReResU = value; } }
        public string Getkey() { return ReResU; }
        public void SetResource(cResource value) { mResource = value; }
        public cResource Resources() { return mResource; }
        public cResource GetResource() { return mResource; }
        public cResource getCHE() { return mResource; }
        public void setCHE(cResource value) { mResource = value; }
        public int GetContainer() { return vContainer; }
        public void setRType(int value) { vContainer = value; }
        public void SetFactAmount(double value) { mFactAmount = value; }
        public double getRNum() { return mFactAmount; }
        public void setRNum(double value) { mFactAmount = value; }
        public double GetSumQuantity() { return mFactAmount; }
        public double GetFactAmount2() { return mFactAmount2; }
        public double GetXValue() { return mXValue; }
        public double GetYsj() { return mYsj; }
        public double GetFdj() { return mFdj; }
        public double GetYDif() { return mYDif; }
        public double getRFare() { return RFare; }
        public void setRFare(double value) { RFare = value; }
        /// <summary>计价用的数量（汇总数量）</summary>
        public double ValueFormat(int iType) { return mFactAmount; }

        /// <summary>登记来源子目的数量：bAdd 累加，否则取新值</summary>
        public void AutoRefreshPcAmountInfo(string sEnzymeID, string sResID, double dAmount, bool bAdd = true)
        {
            // An empty item ID records nothing, and no dictionary is created for it.
            if (string.IsNullOrEmpty(sEnzymeID)) return;
            if (mOrigins == null) mOrigins = new Dictionary<string, cReOrigin>();
            cReOrigin o;
            // The first call for an item creates its entry and fixes its resource ID. Later calls
            // with another sResID keep the first one.
            if (!mOrigins.TryGetValue(sEnzymeID, out o))
            {
                o = new cReOrigin();
                o.mEnzymeID = sEnzymeID;
                o.mResID = sResID;
                mOrigins.Add(sEnzymeID, o);
            }
            // For example, adding 2 and then 3 gives 5, and a later call with 4 and bAdd false
            // gives 4.
            o.mFmaount = bAdd ? o.mFmaount + dAmount : dAmount;
        }
        public vResource CloneRes()
        {
            // MemberwiseClone shares mResource with the original.
            vResource v = (vResource)MemberwiseClone();
            // The copy gets its own dictionary, so origins added to one summary do not appear in
            // the other.
            if (mOrigins != null) v.mOrigins = new Dictionary<string, cReOrigin>(mOrigins);
            return v;
        }
        public vResource __nb90eea43b1018d208bd0d121() { return CloneRes(); }
    }
}
