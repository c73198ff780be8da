namespace cJKBasicPart
{
    /// <summary>One data belt of an analysis template (a part of its BeltData text).</summary>
    public class ClsBeltRow
    {
        public string BeltID = "";
        public string BeltText = "";

        public ClsBeltRow CopyBeltRow()
        {
            return (ClsBeltRow)MemberwiseClone();
        }
    }
}
