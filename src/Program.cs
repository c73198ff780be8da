using System;
using System.IO;
using System.Linq;
using cJKBasicKey;

// The program's version: Application.ProductVersion, written to the files it saves and compared with theirs.
[assembly: System.Reflection.AssemblyVersion("12.8.1.5")]

namespace evroLio
{
    /// <summary>The start, in place of the missing windows: opens the unit-project file named on the command line, calculates it, saves it and prints its totals.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string file = args.Length > 0 ? Path.GetFullPath(args[0]) : "";
            if (file == "" || !File.Exists(file))
            {
                Console.Error.WriteLine(file == "" ? "No unit-project file given." : "File not found: " + file);
                return 1;
            }
            CostProject project = new CostProject();
            project.ChangeProgramState(seldaNiaClassAlly.EngineWorkState.Project);
            project.ReadBaseSetup();
            cValidFloor floor = new cValidFloor();
            floor.NowProject = project;
            floor.cGetBudgetFile(file);
            project.mSetup.ReadDefaultSetUp(floor);
            cDBCost db = new cDBCost { NowProject = project, NowFloor = floor };
            if (!db.ReadFloorDB(3) || !floor.gCalculateDept.RefurbishProject()
                || !new cSaveBudgetFile { NowProject = project, NowFloor = floor }.SavefloorDB(0))
            {
                Console.Error.WriteLine("Could not open, calculate or save " + file);
                return 2;
            }
            Console.WriteLine("Project total: {0:0.00}", floor.SubstantialityFare);
            foreach (cJkBasicObject.cDept d in floor.fDepts.Values.Where(x => !x.IsDele && x.Stype < 50 && x.ParentDept != null).OrderBy(x => x.vOrder))
            {
                Console.WriteLine("{0} {1}: {2:0.00}", d.ID, d.Name, d.TotalFare);
            }
            return 0;
        }
    }
}
