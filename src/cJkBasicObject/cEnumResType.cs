namespace cJkBasicObject
{
    public enum cEnumResType
    {
        eDJ,
        eRG,
        eCL,
        eJX,
        eZC,
        eSB,
    }
}
