namespace cJKTools
{
    public class ClassWarp
    {
    }
}
