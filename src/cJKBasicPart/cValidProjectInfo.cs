namespace cJKBasicPart
{
    public class cValidProjectInfo
    {
    }
}
