namespace cJKTools
{
    public class Evaluator
    {
    }
}
