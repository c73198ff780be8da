/*
 * A plain serializable record of two source IDs and a quantity.
 */
using System;

namespace cJkBasicObject
{
    /// <summary>
    /// 资源汇总项的一个来源：来源子目（或配合比资源）ID 与其数量
    /// </summary>
    [Serializable]
    public class cReOrigin
    {
        public string mEnzymeID = "";
        public string mResID = "";
        public double mFmaount = 0;
    }
}
