namespace cJKBasicPart
{
    public enum eMouldType
    {
        Print,
        Analyse,
    }
}
