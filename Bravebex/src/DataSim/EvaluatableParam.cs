/*
 * Gives two IEvaluatable sources of a float. One returns a fixed value set at construction. The
 * other calls a FloatDelegate on every Evaluate, so its result can change between calls.
 */
using UnityEngine;
using IxvaZo;

namespace DataSim
{
    public class ConstEvaluatable:IEvaluatable
    {
        public ConstEvaluatable(float init)
        {
            m_ConstValue = init;
        }
        private float m_ConstValue;
		#region IEvaluateable implementation
		public float Evaluate ()
		{
			return m_ConstValue;
		}

		#endregion
    }

    public class FloatEvaluatable:IEvaluatable
    {
        private FloatDelegate m_Delegate;
        public FloatEvaluatable(FloatDelegate d)
        {
            m_Delegate = d;
        }

		#region IEvaluateable implementation
		public float Evaluate ()
		{
			return m_Delegate.Invoke();
		}
		#endregion



    }
}
