namespace cJKBasicPart
{
    public class cErpDictionary
    {
    }
}
