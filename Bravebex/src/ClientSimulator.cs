/*
 * Runs a simulated player from a Unity component. When RunTrigger is set, Update starts the Run
 * coroutine. Run keeps asking the player for its next action, runs that action's client actions
 * one at a time, and waits a frame each time one is not yet done. It stops once the end condition
 * sees enough battles played. Start must link the end condition to the player before the first
 * run. Time comes from MockServer when it is enabled, and from Unity's clock otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IxvaZo;
using UnityEngine;
using DataSim;

public class ClientSimulator : MonoBehaviour, IClient
{
    public DataSim.PlayerSimulator m_Player;
    public bool RunTrigger;
    private bool Running;


    [Serializable]
    public class SimulateEndCondition
    {
        public IPlayer m_Player;
        public int NumBattlePlayed = 100;
        public bool Satisfy()
        {
            // The comparison is strictly greater, so with the default limit of 100 the run stops
            // only once the count reaches 101.
            if(m_Player.NumBattlePlayed > NumBattlePlayed)
            {
                return true;
            }
            return false;
        }
    }
    public SimulateEndCondition m_SimEndCondition;

    #region IClient implementation

    public virtual IPlayer GetPlayer ()
    {
        return m_Player;
    }

    public virtual void FastFoward (int sec)
    {
        MockServer.Ins.FastFoward(sec);
    }

    public float GetTime(){
        if( MockServer.Ins.Enabled ){
            return MockServer.Ins.Second;
        }else{
            return Time.time;
        }
    }

    #endregion
    IEnumerator Run()
    {
        while(Running)
        {
            // Each pass handles one whole player action: OnStart, then its client actions in
            // order, then OnDone.
            IPlayerAction action = m_Player.GetNextAction();

            action.OnStart();
            foreach(IClientAction clientAction in action.GetClientActions())
            {
                clientAction.Run(this);
                // Each client action is polled once per frame, so the next one starts only after
                // this one reports done.
                while (!clientAction.IsDone())
                {
                    yield return null;
                }
            }

            action.OnDone();
            yield return null;
            
            // The end condition is checked only between whole actions, never partway through one.
            if(m_SimEndCondition.Satisfy())
            {
                // Clearing RunTrigger makes the next Update reset Running, so a later trigger can
                // start a fresh coroutine.
                RunTrigger = false;
                yield break;
            }

        }
    }

    void Start()
    {
        this.m_SimEndCondition.m_Player = this.m_Player;
        m_Player.Init();
    }

    void Update()
    {
        if( RunTrigger)
        {
            // This guard keeps a second coroutine from starting while one is still flagged as
            // running.
            if(!Running)
            {
                Running = true;
                StartCoroutine(Run());
            }
        }
        else
        {
            if(Running)
            {
                // Run only sees this at its next loop check, so the current action still finishes
                // first.
                Running = false;
            }
        }
    }
}
