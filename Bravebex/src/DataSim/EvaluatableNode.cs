namespace DataSim
{
    /// <summary>
    /// A node of the motive graph. Connect links it to the other nodes once they all exist;
    /// Evaluate then scores it afresh each time, so it can be the input of another node's factor.
    /// </summary>
    public abstract class EvaluatableNode : IEvaluatable
    {
        public abstract void Connect();

        protected abstract float OnEvaluate();

        public float Evaluate()
        {
            return OnEvaluate();
        }
    }
}
