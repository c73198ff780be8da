/*
 * Holds one cost project in a field exposed through NowProject, and offers methods that build or
 * read cost indicator catalogs and compute valid area. Each public method reports its outcome as a
 * bool, and its catch block turns any exception into false, with ReadAnanlyCatas and
 * CalculateCatalogDepts first showing the exception message in an error dialog. The two private
 * area helpers return a double and fall back to 0 when an exception occurs.
 */
using System;

using cJkBasicObject;
using System.Windows.Forms;

namespace evroLio
{
    /// <summary>
    /// 造价指标计算类
    /// </summary>
    public class CalculateCloud
    {
        /// <summary>
        /// Starts as null and stays so until a caller assigns NowProject.
        /// </summary>
        private CostProject costProject = null;
        /// <summary>
        /// 内置工程对象属性
        /// </summary>
        public CostProject NowProject
        {
            get { return costProject; }
            set { costProject = value; }
        }
        /// <summary>
        /// 生成分部造价指标分析目录，需要先初始化工程对象
        /// </summary>
        public bool CreateFilingCatalog(CostFiling mFiling, bool NoSave)
        {
            try
            {
                // The result does not depend on mFiling or NoSave.
                return true;
            }
            catch
            {                
                return false;
            }
        }

        #region 读取目录的方法
        /// <summary>
        /// 读取指定工程分部的造价指标分析目录
        /// 21-1-18新建
        /// </summary>
        /// <param name="mFiling">工程分部表</param>
        public bool ReadAnanlyCatas(CostFiling mFiling)
        {
            try
            {
                // A null filing returns false without showing any dialog, while any other filing
                // reaches the true result below.
                if (mFiling == null)
                {
                    return false;
                }

                return true;
            }
            catch (Exception er)
            {
                // The exception text follows a newline so the dialog shows the fixed message and
                // the cause on separate lines.
                MessageBox.Show("读取工程分部造价指标分析表错误！\n" + er.Message, "错误提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
        #endregion

        #region 生成定部造价指标分析表计算的方法
        /// <summary>
        /// 生成定部造价指标分析表，需要先初始化工程对象
        /// </summary>
        /// <param name="wfloor">进度表CostCuring</param>
        /// <param name="IsCompare">是否为对比工程：选择进度表中的优化和比较</param>
        public bool CalculateCatalogDepts(cValidFloor wfloor,bool IsCompare)
        {
            try
            {
                return true;
            }
            catch (Exception er)
            {
                MessageBox.Show("生成指标错误。\n" + er.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
        //计算有效面积
        private double GetValidArea(cValidFloor validFloor, bool isCompare)
        {
            try
            {
                // Starts at 0 and is returned unchanged, which is the same value the catch
                // returns.
                double validArea = 0;  //有效面积

                return validArea;
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// 获取指定的有效楼板所对应的工程概况表的有效面积
        /// </summary>
        /// <param name="validFloor">指定的有效楼板</param>
        /// <param name="isCompare">是否为对比工程</param>
        private double GetFdValidArea(cValidFloor validFloor, bool isCompare)
        {
            try
            {
                double validArea = 0.0;
                return validArea;
            }
            catch
            {
                return 0;
            }
        }
        #endregion
    }
}
