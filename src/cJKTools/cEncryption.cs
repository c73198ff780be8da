namespace cJKTools
{
    public class cEncryption
    {
    }
}
