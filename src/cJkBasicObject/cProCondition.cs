namespace cJkBasicObject
{
    /// <summary>One condition of a fee programme, such as "yg=3,4": dictionary code, comparison and values.</summary>
    [System.Serializable]
    public class cProCondition
    {
        public string uDictionary = "";
        public string uSymbol = "";
        public string uValue = "";

        public bool EmptyDictionary() => string.IsNullOrEmpty(uDictionary);
    }
}
