namespace cJKBasicPart
{
    public class cErpRole
    {
    }
}
