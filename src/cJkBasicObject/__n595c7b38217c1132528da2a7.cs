namespace cJkBasicObject
{
    public enum __n595c7b38217c1132528da2a7
    {
        cʰ1,
        cʰ2,
        cʰ2a,
        cʰ4,
        cʰ5,
        cʰ7,
        cʰ9,
        cʰb,
        cʰc,
        cʰd,
        定额,
        费用项,
    }
}
