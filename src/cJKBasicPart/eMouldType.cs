namespace cJKBasicPart
{
    /// <summary>Kind of a report template; the values match seldaNiaClassAlly.EngineWorkState (Analyse is Compo).</summary>
    public enum eMouldType
    {
        Print = 0,
        Analyse = 2,
    }
}
