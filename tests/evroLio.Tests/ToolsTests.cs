/*
 * Exercises helpers from cJKTools: the expression evaluator, XML reading and writing by
 * semicolon-separated node paths, string and number encryption with a key, and the field
 * converters that turn database values into numbers, booleans, dates and strings.
 */
using System;
using System.IO;
using cJKTools;
using Xunit;

namespace evroLio.Tests
{
    public class ToolsTests
    {
        [Fact]
        public void EvaluatorKeepsPrecedenceAndParenthesesAndRefusesMalformed()
        {
            // Results come back as text. 2+3*4 gives 14 because * binds before +, and the
            // bracketed form gives 20.
            Assert.Equal("14", Evaluator.CalculateEval("2+3*4"));
            Assert.Equal("20", Evaluator.CalculateEval("(2+3)*4"));
            Assert.Equal("8", Evaluator.CalculateEval("5-(-3)"));
            // A malformed expression returns text starting with Err rather than throwing.
            Assert.StartsWith("Err", Evaluator.CalculateEval("2+*3"));
        }

        [Fact]
        public void XmlNodeAndAttributeAreReadBack()
        {
            string sFile = Path.Combine(Path.GetTempPath(), "ToolsTests_" + Guid.NewGuid().ToString("N") + ".XML");
            try
            {
                cReadWriteXML w = new cReadWriteXML();
                w.cNewXML(sFile, "设置");
                w.AddAttributes(w.AddXmlNode(w.GetRootNode(), "库路径"), "Path", @"D:\库");
                w.SaveXMLFile();
                // No save follows this write, so the read-back below expects WriteXmlNode to
                // update the file itself. The semicolon nests 定额 under 常用目录.
                w.WriteXmlNode(null, "常用目录;定额", "Path", "工程");

                cReadWriteXML r = new cReadWriteXML();
                r.cOpenXML(sFile, "设置");
                Assert.Equal(@"D:\库", r.GetAppointText(null, "库路径", "Path"));
                Assert.Equal("工程", cReadWriteXML.GetAttriValue(r.GetAppointNode(null, "常用目录;定额"), "Path"));
                // A path that is not in the file reads as an empty string.
                Assert.Equal("", r.GetAppointText(null, "常用目录;清单", "Path"));
            }
            finally
            {
                File.Delete(sFile);
            }
        }

        [Fact]
        public void EncryptionRoundTripsWithTheSameKey()
        {
            string sCipher = cEncryption.Encrypt("人工费 R01", "KEY1");
            Assert.NotEqual("人工费 R01", sCipher);
            Assert.Equal("人工费 R01", cEncryption.Decrypt(sCipher, "KEY1"));
            Assert.NotEqual("人工费 R01", cEncryption.Decrypt(sCipher, "KEY2"));
            // The number is expected back exactly, not just to within rounding.
            Assert.Equal(1.235, cEncryption.GetRevertValue(cEncryption.GetEncryptValue(1.235, "KEY1"), "KEY1"));
        }

        [Fact]
        public void ConvertersAnswerEmptyForDBNullEmptyAndNonNumericText()
        {
            foreach (object o in new object[] { DBNull.Value, null, "", "abc" })
            {
                Assert.Equal(0, CTools.GetFieldInt(o));
                Assert.Equal(0, CTools.GetFieldDouble(o));
                Assert.Equal(0, CTools.GetFieldByte(o));
                Assert.False(CTools.GetFileBoolean(o));
                Assert.Equal(DateTime.MinValue, CTools.GetFieldDate(o));
            }
            Assert.Equal("", CTools.GetFieldString(DBNull.Value));
            Assert.Equal(12, CTools.GetFieldInt("12"));
            // A leading space is accepted, and -1 reads as true.
            Assert.Equal(1.5, CTools.GetFieldDouble(" 1.5"));
            Assert.True(CTools.GetFileBoolean(-1));
        }
    }
}
