/*
 * Maps a float input to a float output through Evaluate.
 */
namespace DataSim
{
    public interface IEvaluator
    {
        float Evaluate(float input);
    }
}
