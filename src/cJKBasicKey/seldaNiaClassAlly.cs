namespace cJKBasicKey
{
    public class seldaNiaClassAlly
    {
        public enum EngineWorkState
        {
            Project,
            BillEdit,
            Compo,
            ManageBasic,
            Valuate,
            Produce,
            Judge,
            Gantt,
        }

        public enum UserWorkEnvironment
        {
            Netless,
        }
    }
}
