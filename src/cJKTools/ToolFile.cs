namespace cJKTools
{
    public class ToolFile
    {
    }
}
