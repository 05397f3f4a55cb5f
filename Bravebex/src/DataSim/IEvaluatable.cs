/*
 * Value sources: an interface whose Evaluate returns a float, plus parameterless delegates
 * returning a float, an int or a bool.
 */
namespace DataSim
{
    public interface IEvaluatable
    {
        float Evaluate();
    }

    public delegate float FloatDelegate();

    public delegate int IntDelegate();

    public delegate bool BoolDelegate();
}
