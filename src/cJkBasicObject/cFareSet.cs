using System.Collections.Generic;

namespace cJkBasicObject
{
    /// <summary>The fee setup of a node: its fee text and the expressions it gives each fee item.</summary>
    [System.Serializable]
    public class cFareSet
    {
        public string fPartID = "";
        public string fSortID = "";
        public string m_Fare = "";
        public Dictionary<string, cFareExpre> Expres = null;

        public string GetFare() => m_Fare;
        public Dictionary<string, cFareExpre> GetExpres() => Expres;
        public void SetExpres(Dictionary<string, cFareExpre> value) { Expres = value; }
    }
}
