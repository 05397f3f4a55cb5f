using System;
using UnityEngine;

namespace DataSim
{
    /// <summary>
    /// Passes the input through unchanged.
    /// </summary>
    public class IdentityEvaluator : IEvaluator
    {
        public float Evaluate(float input)
        {
            return input;
        }
    }

    /// <summary>
    /// Maps the input through a curve set in the motive configuration.
    /// </summary>
    [Serializable]
    public class CurveEvaluator : IEvaluator
    {
        public AnimationCurve m_Curve;

        public float Evaluate(float input)
        {
            return m_Curve.Evaluate(input);
        }
    }
}
