/*
 * A step that Run applies to a client, with IsDone reporting whether it has finished.
 */
using UnityEngine;

namespace DataSim
{
    public interface IClientAction
    {
        bool IsDone();

        void Run(IClient Client);
    }
}
