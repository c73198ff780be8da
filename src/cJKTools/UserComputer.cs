namespace cJKTools
{
    public class UserComputer
    {
    }
}
