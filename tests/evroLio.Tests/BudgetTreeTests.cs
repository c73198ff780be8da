/*
 * Builds a floor holding a division and a bill item under it, then checks lookups by ID, the
 * parent and child links and the levels. It also checks that deleting the division flags it as
 * deleted and makes the floor treat the bill as not valid, while the bill can still be found by
 * its ID.
 */
using cJkBasicObject;
using Xunit;

namespace evroLio.Tests
{
    public class BudgetTreeTests
    {
        // A floor with a division at the root and a bill item under it, added the way the program adds them.
        private static cValidFloor FloorWithBill(out cDept div, out cDept bill)
        {
            var floor = new cValidFloor();
            div = new cDept { Name = "土建工程", pStype = 1 };
            bill = new cDept { Name = "挖基础土方", Unit = "m3", pStype = 50 };
            // AddItemDept returns an empty string on failure. The bill is added with div.PartID as
            // its parent, read after the division's own add, so the division has to be added
            // first.
            Assert.False(string.IsNullOrEmpty(floor.AddItemDept(div, "", DataType.DeptChild, -1)));
            Assert.False(string.IsNullOrEmpty(floor.AddItemDept(bill, div.PartID, DataType.DeptChild, -1)));
            return floor;
        }

        [Fact]
        public void DivisionAndBillItemAreFoundByIdAndLinked()
        {
            var floor = FloorWithBill(out cDept div, out cDept bill);
            Assert.NotEqual(div.PartID, bill.PartID);
            Assert.Same(div, floor.GetDept(div.PartID));
            Assert.Same(bill, floor.GetObjectDept(bill.GetPartID()));
            Assert.Same(div, bill.ParentDept);
            Assert.Equal(div.PartID, bill.ParentID);
            Assert.Equal(new[] { bill }, div.ChildDepts);
            Assert.Equal(div.Level + 1, bill.GetCrade());
            // The deepest level under the division is the bill's pStype of 50, not the division's
            // 1.
            Assert.Equal(50, div.GetMaxChildLevel(0, false));
            Assert.Equal(50, bill.GetLevel());
            Assert.Equal(1, bill.Amount);
        }

        [Fact]
        public void DeletingADivisionDeletesItsChildren()
        {
            var floor = FloorWithBill(out cDept div, out cDept bill);
            Assert.True(floor.DeleFloorDept(div.PartID, 1, 0));
            Assert.True(div.IsDeleted);
            Assert.True(bill.GetIhave());
            Assert.True(floor.IsBDNovalid(bill));
            Assert.Same(bill, floor.GetDept(bill.PartID));
            // An ID that no department has returns false rather than throwing.
            Assert.False(floor.DeleFloorDept("no such id", 1, 0));
        }
    }
}
