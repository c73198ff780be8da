/*
 * Adds the same resource twice to one quota item through cValidFloor.TaskAddRes, then checks the
 * row numbering, the item's flags and how ReomveDuplication collapses the repeat.
 */
using System.Collections.Generic;
using cJkBasicObject;
using Xunit;

namespace evroLio.Tests
{
    /// <summary>A quota item's resource rows, added and read as the program does.</summary>
    public class TaskTests
    {
        [Fact]
        public void TaskAddResNumbersTheRowsAndMarksTheItem()
        {
            cValidFloor floor = new cValidFloor();
            cTask task = new cTask { PartID = "T1" };
            cResource res = new cResource();
            res.SetID("R01");
            // Both rows point at R01 with different amounts, so the second is a duplicate of the
            // first.
            cReTask first = floor.TaskAddRes(task, new cReTask { mResource = res, ref_ID = "R01", Amount = 1.5 }, null);
            cReTask second = floor.TaskAddRes(task, new cReTask { mResource = res, ref_ID = "R01", Amount = 2 }, null);

            Assert.Equal("1", first.ᜋ());
            Assert.Equal("2", second.ᜋ());
            Assert.Equal(2, task.Count);
            Assert.Equal("R01", task.GetReTask()[0].GetReID());
            Assert.True(task.GetHasRes());
            Assert.Equal(9, task.GetWillSave());

            // Repeated resources are dropped before the conversion rules run.
            task.ReomveDuplication();
            Assert.Single(task.g_Res);
            // The first row, with 1.5, is the one kept.
            Assert.Equal(1.5, task.g_Res[0].Amount);
        }
    }
}
