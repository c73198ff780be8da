using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

// The engine keeps static state (settings beside the program, message-box answers): one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace evroLio.Tests
{
    /// <summary>Shared test plumbing: scratch folders, database files made from data/ scripts, message boxes answered.</summary>
    public static class TestSupport
    {
        /// <summary>The repository's data/ folder (found from this source file's path, so any build folder works).</summary>
        public static string DataDir
        {
            get { return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(SourcePath()), "..", "..", "data")); }
        }

        private static string SourcePath([System.Runtime.CompilerServices.CallerFilePath] string path = "")
        {
            return path;
        }

        /// <summary>A new empty folder for one test.</summary>
        public static string NewDir()
        {
            string d = Path.Combine(Path.GetTempPath(), "evroLio-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }

        /// <summary>Makes a database file from an SQL script with sqlite3, as the start command does.</summary>
        public static string MakeDb(string script, string file)
        {
            var p = Process.Start(new ProcessStartInfo("sqlite3", "\"" + file + "\" \".read '" + script + "'\"") { UseShellExecute = false });
            p.WaitForExit();
            if (p.ExitCode != 0) throw new InvalidOperationException("sqlite3 failed on " + script);
            return file;
        }

        /// <summary>A work folder with the sample unit project (sql, when given, run on it first) and, unless libraries is false, the libraries of data/ (with more.clk),
        /// opened as the start does (cDBCost.ReadFloorDB(3)); pj, when given, is the session it opens in (its work folder).</summary>
        public static cValidFloor OpenSample(string sql = null, CostProject pj = null, string name = "sample.pks", bool libraries = true)
        {
            AnswerMessageBoxes();
            string dir = pj == null ? NewDir() : pj.SysWorkPath;
            if (libraries && !File.Exists(Path.Combine(dir, "demo.dsu")))
            {
                foreach (string f in new[] { "demo.dsu", "demo.dem", "demo.qdk", "demo.clk" }) MakeDb(Path.Combine(DataDir, f + ".sql"), Path.Combine(dir, f));
                MakeDb(Path.Combine(DataDir, "more.clk.sql"), Path.Combine(dir, "demo.clk"));
            }
            string file = MakeDb(Path.Combine(DataDir, "sample.pks.sql"), Path.Combine(dir, name));
            if (sql != null)
            {
                File.WriteAllText(file + ".sql", sql);
                MakeDb(file + ".sql", file);
            }
            if (pj == null)
            {
                pj = new CostProject { gProgramState = cJKBasicKey.seldaNiaClassAlly.EngineWorkState.Project, SysWorkPath = dir };
                pj.mSetup.SetupFile = Path.Combine(DataDir, "CostSetup.XML");
            }
            var floor = new cValidFloor { NowProject = pj };
            floor.cGetBudgetFile(file);
            pj.mSetup.ReadDefaultSetUp(floor);
            if (!new cDBCost { NowProject = pj, NowFloor = floor }.ReadFloorDB(3)) throw new InvalidOperationException("not opened: " + file);
            return floor;
        }

        /// <summary>The button that the next message boxes are answered with.</summary>
        public static DialogResult Answer = DialogResult.Cancel;

        /// <summary>Caption and text of each message box answered so far.</summary>
        public static System.Collections.Generic.List<string> Messages = new System.Collections.Generic.List<string>();

        [ThreadStatic] private static bool hooked;

        /// <summary>Closes each modal form (message box) that opens on this thread, with <see cref="Answer"/>.</summary>
        public static void AnswerMessageBoxes(DialogResult answer = DialogResult.Cancel)
        {
            Answer = answer;
            if (hooked) return;
            hooked = true;
            Application.Idle += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (!f.Modal) continue;
                    // Mono's message box keeps its text in a private field, not in a control.
                    var texts = f.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                        .Where(x => x.FieldType == typeof(string)).Select(x => (string)x.GetValue(f));
                    Messages.Add(f.Text + " " + string.Join(" ", texts));
                    f.DialogResult = Answer;
                    f.Close();
                }
            };
        }
    }
}
