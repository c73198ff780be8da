/*
 * Builds new database files through one shared CreateMDB helper. Each public method rejects a null
 * or empty file name, re-creates the helper if it is null, and asks it to create the empty file.
 * It then runs a fixed series of builder steps on that file. CreateCostFile and CreateQFareFile
 * stop at the first step that returns false, and they close the helper in a finally block on every
 * exit. CreatePKPM9 runs all its steps without checking their results and does not call CloseMDB.
 * CreateCostFile also reads NowProject to decide whether to write a backup file after its steps
 * succeed.
 */
using System;
using System.Windows.Forms;
using cJKBasicDB;

namespace evroLio
{
   
    public partial class CareteOrTidyMDB
    {
        /// <summary>
        /// Backing field for NoKey, false by default. The create methods below take their own
        /// NoIndex argument and do not read this field.
        /// </summary>
        private bool noKey = false;

        /// <summary>
        /// Backing field for NowProject. CreateCostFile reads it once, after all its steps succeed,
        /// to choose whether to write a backup and which extension to give it.
        /// </summary>
        private CostProject nowProject = null;

        /// <summary>

        /// 是否不创建索引

        /// </summary>

        public bool NoKey

        {

            get

            {

                return noKey;

            }

            set

            {

                noKey = value;

            }

        }

        /// <summary>

        /// 没有工程时则为Null

        /// </summary>

        public CostProject NowProject

        {

            get

            {

                return nowProject;

            }

            set

            {

                nowProject = value;

            }

        }

        public bool Ver1204000=false;
        /// <summary>
        /// The NonSerialized field is skipped if the object is serialized, and the initializer does
        /// not run on deserialization, so the field comes back null. The null checks at the start
        /// of each create method cover that case by building a new helper.
        /// </summary>
        [NonSerialized]
        private CreateMDB createMdb = new CreateMDB();

        /// <summary>
        /// 创建一个新的gj文件

        /// </summary>
        /// <param name="sFileName">保存文件名</param>

        /// <param name="NoIndex">不创建索引</param>

        /// <returns></returns>

        public bool CreateCostFile(string sFileName, bool NoIndex)
        {
            // Every branch below assigns result. The finally block runs before the return, so the
            // helper is already closed when the value reaches the caller.
            bool result;
            try
            {
                // A null or empty name returns false before any file is created. The finally block
                // still runs and calls CloseMDB on the existing helper.
                bool flag = string.IsNullOrEmpty(sFileName);
                if (flag)
                {
                    result = false;
                }
                else
                {
                    // The same helper instance is reused across calls on this object. A new one is
                    // made only when the field is null.
                    bool flag2 = this.createMdb == null;
                    if (flag2)
                    {
                        this.createMdb = new CreateMDB();
                    }
                    // No builder step runs unless the file itself was created. A false result here
                    // drops straight to the outer else and returns false.
                    bool flag3 = this.createMdb.CreateNewFile(sFileName);
                    if (flag3)
                    {
                        // Steps run in this order: method_0, 1, 8, 2, 3, 6, 7, 9, 10, 11, 4, 5,
                        // 12, 14, 15, 13. The suffixes do not follow that order, so insert new
                        // steps by position, not by number. Each step gets the caller's NoIndex
                        // flag. The first step that returns false ends the method with false and
                        // leaves the later steps unrun, along with the partly built file.
                        bool flag4 = !this.method_0(NoIndex);
                        if (flag4)
                        {
                            result = false;
                        }
                        else
                        {
                            bool flag5 = !this.method_1(NoIndex);
                            if (flag5)
                            {
                                result = false;
                            }
                            else
                            {
                                bool flag6 = !this.method_8(NoIndex);
                                if (flag6)
                                {
                                    result = false;
                                }
                                else
                                {
                                    bool flag7 = !this.method_2(NoIndex);
                                    if (flag7)
                                    {
                                        result = false;
                                    }
                                    else
                                    {
                                        bool flag8 = !this.method_3(NoIndex);
                                        if (flag8)
                                        {
                                            result = false;
                                        }
                                        else
                                        {
                                            bool flag9 = !this.method_6(NoIndex);
                                            if (flag9)
                                            {
                                                result = false;
                                            }
                                            else
                                            {
                                                bool flag10 = !this.method_7(NoIndex);
                                                if (flag10)
                                                {
                                                    result = false;
                                                }
                                                else
                                                {
                                                    bool flag11 = !this.method_9(NoIndex);
                                                    if (flag11)
                                                    {
                                                        result = false;
                                                    }
                                                    else
                                                    {
                                                        bool flag12 = !this.method_10(NoIndex);
                                                        if (flag12)
                                                        {
                                                            result = false;
                                                        }
                                                        else
                                                        {
                                                            bool flag13 = !this.method_11(NoIndex);
                                                            if (flag13)
                                                            {
                                                                result = false;
                                                            }
                                                            else
                                                            {
                                                                // method_4, method_14 and method_15 are also called
                                                                // by CreateQFareFile, which passes them true instead
                                                                // of the caller's flag.
                                                                bool flag14 = !this.method_4(NoIndex);
                                                                if (flag14)
                                                                {
                                                                    result = false;
                                                                }
                                                                else
                                                                {
                                                                    bool flag15 = !this.method_5(NoIndex);
                                                                    if (flag15)
                                                                    {
                                                                        result = false;
                                                                    }
                                                                    else
                                                                    {
                                                                        bool flag16 = !this.method_12(NoIndex);
                                                                        if (flag16)
                                                                        {
                                                                            result = false;
                                                                        }
                                                                        else
                                                                        {
                                                                            bool flag17 = !this.method_14(NoIndex);
                                                                            if (flag17)
                                                                            {
                                                                                result = false;
                                                                            }
                                                                            else
                                                                            {
                                                                                bool flag18 = !this.method_15(NoIndex);
                                                                                if (flag18)
                                                                                {
                                                                                    result = false;
                                                                                }
                                                                                else
                                                                                {
                                                                                    // method_13 is the last builder step here, even
                                                                                    // though higher-numbered steps ran before it.
                                                                                    bool flag19 = !this.method_13(NoIndex);
                                                                                    if (flag19)
                                                                                    {
                                                                                        result = false;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // flag20 is true only when NoIndex is false and a
                                                                                        // project is set. For example, NoIndex false with
                                                                                        // NowProject non-null gives true, so a backup is
                                                                                        // written. NoIndex true, or NowProject null, skips
                                                                                        // the backup and still returns true.
                                                                                        bool flag20 = !(NoIndex || this.NowProject == null);
                                                                                        if (flag20)
                                                                                        {
                                                                                            // The backup extension depends on the project's
                                                                                            // state: ".bksh" when gProgramState is Judge,
                                                                                            // ".back" for any other state.
                                                                                            string text = this.NowProject.gProgramState == cJKBasicKey.seldaNiaClassAlly.EngineWorkState.Judge ? ".bksh" : ".back";
                                                                                            // The backup sits beside the new file under the same
                                                                                            // base name. For example, "D:\\jobs\\site.gj"
                                                                                            // becomes "D:\\jobs\\site.back", or
                                                                                            // "D:\\jobs\\site.bksh" in the Judge state.
                                                                                            string text2 = System.IO.Path.GetDirectoryName(sFileName) + "\\" + System.IO.Path.GetFileNameWithoutExtension(sFileName) + text;
                                                                                            // CreateBackFile's return value is not checked, so
                                                                                            // the method returns true even if the backup was not
                                                                                            // written. NoIndex is always false on this path.
                                                                                            this.CreateBackFile(text2, NoIndex);
                                                                                        }
                                                                                        result = true;
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any step go back to the caller. The finally block still closes
                // the helper first.
                throw ex;
            }
            finally
            {
                // Runs on every exit: a false result, success, or an exception. The field is only
                // null here if a constructor failure left it unset.
                bool flag21 = this.createMdb != null;
                if (flag21)
                {
                    this.createMdb.CloseMDB();
                }
            }
            return result;
        }

        /// <summary>

        /// 创建一个新的Qfare文件

        /// </summary>

        /// <param name="sFileName">保存文件名</param>

        /// <param name="NoIndex">不创建索引</param>

        /// <returns></returns>

        public bool CreateQFareFile(string sFileName, bool NoIndex)
        {
            // Same structure as CreateCostFile, but with a shorter series of steps and no backup
            // file.
            bool result;
            try
            {
                // A null or empty name returns false without creating a file, though the finally
                // block still closes the helper.
                bool flag = string.IsNullOrEmpty(sFileName);
                if (flag)
                {
                    result = false;
                }
                else
                {
                    bool flag2 = this.createMdb == null;
                    if (flag2)
                    {
                        this.createMdb = new CreateMDB();
                    }
                    // As in CreateCostFile, the builder steps depend on this call succeeding.
                    bool flag3 = this.createMdb.CreateNewFile(sFileName);
                    if (flag3)
                    {
                        // The three steps shared with CreateCostFile run here in the order
                        // method_4, method_14, method_15. Each is passed the literal true rather
                        // than the caller's NoIndex.
                        bool flag4 = !this.method_4(true);
                        if (flag4)
                        {
                            result = false;
                        }
                        else
                        {
                            bool flag5 = !this.method_14(true);
                            if (flag5)
                            {
                                result = false;
                            }
                            else
                            {
                                bool flag6 = !this.method_15(true);
                                if (flag6)
                                {
                                    result = false;
                                }
                                else
                                {
                                    // method_16 takes no flag and appears only in this method. It
                                    // runs last, after the three shared steps have succeeded.
                                    bool flag7 = !this.method_16();
                                    if (flag7)
                                    {
                                        result = false;
                                    }
                                    else
                                    {
                                        // No backup is written for this file type, and NowProject
                                        // is not read.
                                        result = true;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Closes the helper on every exit, as in CreateCostFile.
                bool flag8 = this.createMdb != null;
                if (flag8)
                {
                    this.createMdb.CloseMDB();
                }
            }
            return result;
        }

        /// <summary>
        /// 创建一个PKPM9操作数据库
        /// </summary>
        /// <param name="sFileName"></param>
        /// <returns></returns>
        public bool CreatePKPM9(string sFileName)
        {
            // Unlike the other two create methods, this one has no finally block and never calls
            // CloseMDB.
            bool result;
            try
            {
                // A null or empty name returns false before the helper is touched.
                bool flag = string.IsNullOrEmpty(sFileName);
                if (flag)
                {
                    result = false;
                }
                else
                {
                    // Re-creates the helper if the field was left null, as after deserialization.
                    bool flag2 = this.createMdb == null;
                    if (flag2)
                    {
                        this.createMdb = new CreateMDB();
                    }
                    // If the file cannot be created, no tables are built and the method
                    // returns false, as it does for an empty name.
                    bool flag3 = this.createMdb.CreateNewFile(sFileName);
                    if (flag3)
                    {
                        // Runs 24 builder steps in a fixed sequence, with method_24 placed before
                        // method_23. Their return values are discarded, so one step reporting
                        // false does not stop the later ones or change the result.
                        this.method_17();
                        this.method_18();
                        this.method_19();
                        this.method_20();
                        this.method_21();
                        this.method_22();
                        this.method_24();
                        this.method_23();
                        this.method_25();
                        this.method_26();
                        this.method_27();
                        this.method_28();
                        this.method_29();
                        this.method_30();
                        this.method_31();
                        this.method_32();
                        this.method_33();
                        this.method_35();
                        this.method_36();
                        this.method_37();
                        this.method_38();
                        this.method_39();
                        this.method_40();
                        this.method_41();
                    }
                    // The result follows CreateNewFile. Any failure inside a
                    // builder surfaces only as an exception.
                    result = flag3;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from file creation or any builder step are passed to the caller, with
                // no cleanup of the helper.
                throw ex;
            }
            return result;
        }
    }
}
