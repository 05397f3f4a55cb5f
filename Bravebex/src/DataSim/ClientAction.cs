/*
 * Provides the two kinds of client step that the simulator's Run loop starts and then polls. One
 * wraps a network operation: it executes the operation on Run and is done when the operation is.
 * The other waits a number of seconds of client time and asks the client to fast-forward, so under
 * the mock server the wait passes at once.
 */
using IxvaZo;
using UnityEngine;


namespace DataSim
{
    public class ClientNetAction : IClientAction
    {
        protected IOperation NetOp;

        public ClientNetAction(IOperation NetOp)
        {
            this.NetOp = NetOp;
        }

        #region IClientAction implementation
        public virtual bool IsDone ()
        {
            return NetOp.IsDone ();
        }
        public virtual void Run (IClient Client)
        {
          NetOp.Execute ();
        }
        #endregion
    }

    public class ClientWaitAction : IClientAction
    {
        protected float m_WaitSeconds;
        protected IClient m_Client;
        private float m_EndTime;

        public ClientWaitAction(float Seconds)
        {
            m_WaitSeconds = Seconds;
        }

        #region IClientAction implementation

        public virtual bool IsDone ()
        {
            // The comparison is strict. m_Client is assigned only in Run, so IsDone must not be
            // called before Run.
            return m_Client.GetTime() > m_EndTime;
        }

        public virtual void Run (IClient Client)
        {
            m_Client = Client;
            m_EndTime = Client.GetTime() + m_WaitSeconds;
            // Adding one second before truncating makes the jump go past the end time; for
            // example, 2.5 seconds becomes a 3 second fast-forward.
            m_Client.FastFoward((int)(m_WaitSeconds+1));
        }

        #endregion
    }
}
