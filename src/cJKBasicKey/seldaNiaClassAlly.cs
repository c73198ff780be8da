namespace cJKBasicKey
{
    /// <summary>The program's state enums: the work state of the session and its network environment.</summary>
    public class seldaNiaClassAlly
    {
        /// <summary>Work state (CostProject.gProgramState, 29 audit, 90 process); a stage's type is read through it too.</summary>
        public enum EngineWorkState
        {
            Project = 0,
            BillEdit = 1,
            Compo = 2,
            ManageBasic = 3,
            Valuate = 4,
            Produce = 5,
            Judge = 29,
            Gantt = 90,
            PrepareChecked = 91,
            Taskovered = 92,
        }

        public enum UserWorkEnvironment
        {
            Netless,
            Network,
        }
    }
}
