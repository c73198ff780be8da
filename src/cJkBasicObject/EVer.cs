namespace cJkBasicObject
{
    /// <summary>Build numbers at which a floor's file layout changed.</summary>
    public static class EVer
    {
        public const int Val900 = 900000, Val1209 = 1209000;
    }
}
