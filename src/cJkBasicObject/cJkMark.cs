/*
 * Holds one node note as public fields with getters, setters and two property aliases; it has no
 * logic.
 */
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

        /// <summary>
        /// fPartID is PartID under another name.
        /// </summary>
        public string fPartID { get { return PartID; } set { PartID = value; } }
        /// <summary>
        /// sMark reads and writes mNode, not gRemark.
        /// </summary>
        public string sMark { get { return mNode; } set { mNode = value; } }
        public int GetID() => ID;
        public void SetID(int value) { ID = value; }
        public string GetPartID() => PartID;
        public void SetPartID(string value) { PartID = value; }
        public string GetNode() => mNode;
        public void SetNode(string value) { mNode = value; }
        public string GetRemark() => gRemark;
        public void SetRemark(string value) { gRemark = value; }
        public int GetDateType() => DateType;
        public void SetDateType(int value) { DateType = value; }
        public int GetItemType() => ItemType;
        public void SetItemType(int value) { ItemType = value; }
        public string GetSeat() => vSeat;
        public void SetSeat(string value) { vSeat = value; }
        public void SetState(int value) { gState = value; }
    }
}
