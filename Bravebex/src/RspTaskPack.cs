/// <summary>
/// Task sync response carrying sbyte arrays for tasks and activities, plus an empty reward
/// response.
/// </summary>
public class RspTaskPack{

	public class RspTaskSyncData : RspPack
    {
        public sbyte[] allTasks;
        public sbyte[] allActivitys;
    }

    public class RspTaskReward : RspPack
    {
    }
}
