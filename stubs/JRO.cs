namespace JRO
{
    public class JetEngine
    {
    }
}
