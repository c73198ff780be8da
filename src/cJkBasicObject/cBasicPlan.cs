namespace cJkBasicObject
{
    public class cBasicPlan
    {
    }
}
