using System.Collections.Generic;
using cJkBasicObject;
using Xunit;

namespace evroLio.Tests
{
    /// <summary>A quota item's resource rows, added and read as the program does.</summary>
    public class TaskTests
    {
        private static cReTask Row(string sReID, string sResID, double dAmount)
        {
            return new cReTask { ReID = sReID, ref_ID = sResID, Amount = dAmount };
        }

        [Fact]
        public void RowsReadFromTheFileKeepTheirIdsAndParents()
        {
            // cDBCost.ReadTaskResource: parents come first, a child is linked through GetReTask(Parent).
            cTask task = new cTask { PartID = "T1" };
            task.AddReTask(Row("1", "PB01", 1), null, false);
            task.AddReTask(Row("2", "R01", 0.5), task.GetReTask("1"), false);
            task.AddReTask(Row("3", "C01", 2), null, false);

            Assert.Equal(3, task.ᜦ().Count);
            Assert.Same(task.ᜦ(), task.g_Res);
            Assert.Same(task.ᜦ(), task.mReTasks);
            Assert.Same(task.ᜦ(), task.Items);
            Assert.True(task.ᝪ());
            cReTask group = task.GetReTask("1");
            Assert.Equal("1", task.GetReTask("2").mReParentReId);
            Assert.Contains(task.GetReTask("2"), group.mReTasks);
            Assert.Same(task.GetReTask("3"), task.GetReTask("C01"));
            Assert.True(task.FindeReTask("R01"));
            Assert.False(task.FindeReTask("J01"));

            // A row without an ID (a library import) gets the next free number.
            cReTask added = Row("", "J01", 0.1);
            task.AddReTask(added, null, true);
            Assert.Equal("4", added.ReID);
        }

        [Fact]
        public void TaskAddResNumbersTheRowsAndMarksTheItem()
        {
            cValidFloor floor = new cValidFloor();
            cTask task = new cTask { PartID = "T1" };
            cResource res = new cResource();
            res.ᝃ("R01");
            cReTask first = floor.TaskAddRes(task, new cReTask { mResource = res, ref_ID = "R01", Amount = 1.5 }, null);
            cReTask second = floor.TaskAddRes(task, new cReTask { mResource = res, ref_ID = "R01", Amount = 2 }, null);

            Assert.Equal("1", first.ᜋ());
            Assert.Equal("2", second.ᜋ());
            Assert.Equal(2, task.Count);
            Assert.Equal("R01", task.ᜦ()[0].ᜂ());
            Assert.True(task.ᝪ());
            Assert.Equal(9, task.វ());

            // Repeated resources are dropped before the conversion rules run.
            task.ReomveDuplication();
            Assert.Single(task.g_Res);
            Assert.Equal(1.5, task.g_Res[0].Amount);
        }

        [Fact]
        public void CopiedItemHasItsOwnRows()
        {
            // cJoinData pastes copy_cTask(); the copy's rows must not change the original's.
            cTask task = new cTask { PartID = "T1" };
            task.AddReTask(Row("1", "PB01", 1), null, false);
            task.AddReTask(Row("2", "R01", 0.5), task.GetReTask("1"), false);
            cTask copy = task.copy_cTask();
            copy.GetReTask("2").Amount = 9;

            Assert.Equal(0.5, task.GetReTask("2").Amount);
            Assert.Same(copy.GetReTask("2"), copy.GetReTask("1").mReTasks[0]);
            Assert.Equal(2, copy.m_Resources.Count);
        }
    }
}
