namespace cJKBasicPart
{
    public class cErpCompany
    {
    }
}
