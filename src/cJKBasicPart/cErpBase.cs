namespace cJKBasicPart
{
    public class cErpBase
    {
    }
}
