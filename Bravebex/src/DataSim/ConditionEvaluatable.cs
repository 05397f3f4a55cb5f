namespace DataSim
{
    /// <summary>
    /// 1 while the delegate answers true, else 0.
    /// </summary>
    public class BoolEvaluatable : IEvaluatable
    {
        private BoolDelegate m_Delegate;
        public BoolEvaluatable(BoolDelegate d)
        {
            m_Delegate = d;
        }

        public float Evaluate()
        {
            return m_Delegate.Invoke() ? 1f : 0f;
        }
    }

    /// <summary>
    /// The first value while the condition is non-zero, else the second.
    /// </summary>
    public class BranchEvaluatable : IEvaluatable
    {
        private IEvaluatable m_Condition;
        private IEvaluatable m_IfTrue;
        private IEvaluatable m_IfFalse;
        public BranchEvaluatable(IEvaluatable cond, IEvaluatable ifTrue, IEvaluatable ifFalse)
        {
            m_Condition = cond;
            m_IfTrue = ifTrue;
            m_IfFalse = ifFalse;
        }

        public float Evaluate()
        {
            return m_Condition.Evaluate() != 0f ? m_IfTrue.Evaluate() : m_IfFalse.Evaluate();
        }
    }

    /// <summary>
    /// An input passed through an evaluator, e.g. the plays so far through a tendency curve.
    /// </summary>
    public class ProxyEvaluatable : IEvaluatable
    {
        private IEvaluatable m_Input;
        private IEvaluator m_Evaluator;
        public ProxyEvaluatable(IEvaluatable input, IEvaluator eval)
        {
            m_Input = input;
            m_Evaluator = eval;
        }

        public float Evaluate()
        {
            return m_Evaluator.Evaluate(m_Input.Evaluate());
        }
    }
}
