namespace cJKBasicPart
{
    public class cErpBranch
    {
    }
}
