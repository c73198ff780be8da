namespace cJkBasicObject
{
    public class cBranch
    {
        public virtual object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
