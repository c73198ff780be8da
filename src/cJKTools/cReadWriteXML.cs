namespace cJKTools
{
    public class cReadWriteXML
    {
    }
}
