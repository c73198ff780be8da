/*
 * Builds a fare table from item codes, then checks how ReformatExprs splits formula text into
 * typed parts, and how IsReferTo and GetCurItem find items by code and prefix.
 */
using System.Linq;
using cJkBasicObject;
using Xunit;

namespace evroLio.Tests
{
    public class FareTabTests
    {
        private static cFareTab TableWithItems(params string[] codes)
        {
            var tab = new cFareTab();
            foreach (string code in codes)
            {
                // Each item's name is its code with "a" in front, so GetCurItem("A1", "a") is
                // expected to find the item named "aA1".
                tab.AddFareItem(new cFareItem { ItemName = "a" + code, PinYin = code });
            }
            return tab;
        }

        private static string Kinds(cFareTab tab, string express)
        {
            // Writes each part as type and text, e.g. "3:A1", so one string can be compared
            // against a whole split.
            return string.Join(" ", tab.ReformatExprs(express, false).Select(p => p.exType + ":" + p.exText));
        }

        [Fact]
        public void ExpressionPartsAndReferences()
        {
            var tab = TableWithItems("A1", "A2");
            Assert.Equal("0:( 3:A1 0:+ 3:A2 0:) 0:* 2:[费率] 0:/ 1:100", Kinds(tab, "(A1+A2)*[费率]/100"));
            Assert.Equal("费率", tab.ReformatExprs("(A1+A2)*[费率]/100", false)[6].exCode);
            Assert.Equal("3:{B9} 0:+ 3:c:A1 0:+ 0:MAX 0:( 2:JZMJ 0:, 1:2 0:)", Kinds(tab, "{B9} + c:A1 + MAX(JZMJ, 2)"));
            Assert.Null(tab.ReformatExprs("", false));
            var parts = tab.ReformatExprs("A1*2+c:A2", false);
            // The lowercase "a1" is expected to match, so the reference test ignores case.
            Assert.True(tab.IsReferTo(parts, "a1", "a"));
            Assert.True(tab.IsReferTo(parts, "A2", "c"));
            Assert.False(tab.IsReferTo(parts, "A2", "a"));
            Assert.Equal("aA1", tab.GetCurItem("A1", "a").Single().ItemName);
        }
    }
}
