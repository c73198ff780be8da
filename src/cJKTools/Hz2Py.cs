namespace cJKTools
{
    public class Hz2Py
    {
    }
}
