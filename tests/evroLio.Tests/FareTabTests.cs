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
                tab.AddFareItem(new cFareItem { ItemName = "a" + code, PinYin = code });
            }
            return tab;
        }

        private static string Kinds(cFareTab tab, string express)
        {
            return string.Join(" ", tab.ReformatExprs(express, false).Select(p => p.exType + ":" + p.exText));
        }

        [Fact]
        public void VariablesNumbersAndOperators()
        {
            var parts = TableWithItems("A1").ReformatExprs("RGF+CLF*0.5", false);
            Assert.Equal(new[] { 2, 0, 2, 0, 1 }, parts.Select(p => p.exType));
            Assert.Equal(new[] { "RGF", "", "CLF", "", "" }, parts.Select(p => p.exCode));
            Assert.Equal("RGF+CLF*0.5", string.Concat(parts.Select(p => p.exText)));
        }

        [Fact]
        public void ItemCodesAndBracketedVariable()
        {
            var tab = TableWithItems("A1", "A2");
            Assert.Equal("0:( 3:A1 0:+ 3:A2 0:) 0:* 2:[费率] 0:/ 1:100", Kinds(tab, "(A1+A2)*[费率]/100"));
            var rate = tab.ReformatExprs("(A1+A2)*[费率]/100", false)[6];
            Assert.Equal("费率", rate.exCode);
        }

        [Fact]
        public void BracesSortPrefixAndFunctions()
        {
            var tab = TableWithItems("A1");
            Assert.Equal("3:{B9} 0:+ 3:c:A1 0:+ 0:MAX 0:( 2:JZMJ 0:, 1:2 0:)", Kinds(tab, "{B9} + c:A1 + MAX(JZMJ, 2)"));
            Assert.Null(tab.ReformatExprs("", false));
        }

        [Fact]
        public void ReferenceIsFoundBySortAndCode()
        {
            var tab = TableWithItems("A1", "A2");
            var parts = tab.ReformatExprs("A1*2+c:A2", false);
            Assert.True(tab.IsReferTo(parts, "a1", "a"));
            Assert.True(tab.IsReferTo(parts, "A2", "c"));
            Assert.False(tab.IsReferTo(parts, "A2", "a"));
            Assert.Equal("aA1", tab.GetCurItem("A1", "a").Single().ItemName);
        }
    }
}
