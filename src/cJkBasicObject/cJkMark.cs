namespace cJkBasicObject
{
    /// <summary>A note on a node (DataMarks): id, node, stage, date type, item type, seat and text.</summary>
    [System.Serializable]
    public class cJkMark
    {
        public int ID = 0;
        public string PartID = "";
        public string gRemark = "";
        public string mNode = "";
        public string vSeat = "";
        public int DateType = 0;
        public int ItemType = 0;
        public int gState = 0;
        public int StyleID = 0;
        public int TableTypeID = 0;

        public string fPartID { get { return PartID; } set { PartID = value; } }
        public string sMark { get { return mNode; } set { mNode = value; } }
        public int ᜁ() => ID;
        public void ᜁ(int value) { ID = value; }
        public string ᜈ() => PartID;
        public void ᜃ(string value) { PartID = value; }
        public string ᜃ() => mNode;
        public void ᜂ(string value) { mNode = value; }
        public string ᜅ() => gRemark;
        public void ᜀ(string value) { gRemark = value; }
        public int ᜇ() => DateType;
        public void ᜀ(int value) { DateType = value; }
        public int ᜄ() => ItemType;
        public void ᜃ(int value) { ItemType = value; }
        public string ᜀ() => vSeat;
        public void ᜁ(string value) { vSeat = value; }
        public void ᜂ(int value) { gState = value; }
    }
}
