namespace cJKBasicPart
{
    public class cMouldBasic
    {
    }
}
