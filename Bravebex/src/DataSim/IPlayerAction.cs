/*
 * An action with a rest time, the client steps to run, start and done hooks, and a description.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DataSim
{
    public interface IPlayerAction
    {
        int RestTime();

        IList<IClientAction> GetClientActions();

        void OnStart();

        void OnDone();

        string Desc();
    }
}
