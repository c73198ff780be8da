// Stands in for the reader of the maker's hardware licence key: there is no key on these machines.
namespace cJKBasicKey
{
    /// <summary>Reads the number and machine ID of a hardware key; it finds none.</summary>
    public class cLockKeyReader
    {
        public string ReadKeyNumber(int iStart, int iLength)
        {
            return "";
        }

        public string ReadMachineID(bool bShowMessage)
        {
            return "";
        }
    }
}
