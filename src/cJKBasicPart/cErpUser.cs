namespace cJKBasicPart
{
    public class cErpUser
    {
    }
}
