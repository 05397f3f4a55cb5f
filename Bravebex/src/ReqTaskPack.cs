/*
 * Task request packets tagged with the Task group.
 */
using UnityEngine;

public class ReqTaskPack
{
	public class ReqTaskSyncData : ReqPack
    {
        public ReqTaskSyncData()
        {
            SetPacketID(eNetEvent.Task, (int)eTaskEvent.eReqTaskSyncData);
        }
    }

    public class ReqTaskReward : ReqPack
    {
        public int id;
        /// <summary>
        /// Defaults to true unless the caller clears it.
        /// </summary>
        public bool isTask = true;

        public ReqTaskReward()
        {
            SetPacketID(eNetEvent.Task, (int)eTaskEvent.eReqTaskReward);
        }
    }
}
