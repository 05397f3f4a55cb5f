/*
 * Keeps every loaded task in a list and an id map for its type, and serves lazily rebuilt pending
 * lists that choose which tasks are shown and in what order. AddTask fills the lists, SyncData
 * sets Achieved from server bitsets, and CompleteTask and Reset call MarkDirty. A pending-list
 * read rebuilds both lists only while the dirty flag is set. It then compares long-term
 * achievability with the previous rebuild to report newly achievable tasks.
 */
using System.Collections.Generic;
using QsLogic = IxvaZo;
using UnityEngine;

namespace IxvaZo
{
    //- note: Win8下csv解析出来数据怪怪的,所以方法从Trade那边拷贝过来,只是因为csv,目前未发现问题

    public sealed class TaskHub
    {
        //- public

        static readonly TaskHub instance = new TaskHub();

        TaskHub()
        {
        }

        public static TaskHub Ins
        {
            get { return instance; }
        }

        public int TRUE {
            get { return 1; }
        }
        public int FALSE {
            get { return 0; }
        }

        public List<TaskData> DailyTasks {
            get { return m_DailyTask; }
        }

        public List<TaskData> LongTermTasks {
            get { return m_LongTermTask; }
        }

        /// <summary>
        /// After the rebuild, the first pending task other than 80002 whose only reward is 72001
        /// gets the WipeoutCardCount of the player's VIP level as its count. The shared TaskData is
        /// changed, so CompleteTask grants that count. The map indexer throws if the level is
        /// missing.
        /// </summary>
        public List<TaskData> PendingDailyTasks
        {
            get 
            {
                RebuildPendingTasks();
                for(int i = 0; i < m_PendingDailyTask.Count; ++i)
                {
                    TaskData task = m_PendingDailyTask[i];
                    if (task.QsID != 80002 && task.RewardIds.Length == 1
                        && task.RewardIds[0] == 72001)
                    {
                        VipLevelInfo.VipEntry vip_entry = VipLevelInfo.Ins.vipLevelMap[Player.Ins.VipLevel];
                        task.RewardCnts[0] = vip_entry.WipeoutCardCount;
                        m_PendingDailyTask[i] = task;
                        break;
                    }
                }
                return m_PendingDailyTask; 
            }
        }

        public List<TaskData> PendingLongTermTasks
        { 
            get 
            {
                RebuildPendingTasks();
                return m_PendingLongTermTask; 
            }
        }

        // Set task to be rebuilded
        public void MarkDirty()
        {
            // This only sets the flag, and the rebuild waits for the next pending-list read. Until
            // then, changes in time or bond values do not show in the cached lists.
            _TaskDirty = true;
        }


        //-====================================================== privates ==========================================

        List<TaskData> m_DailyTask = new List<TaskData>();
        /// <summary>
        /// RebuildPendingList resolves dependencies only through the map of the list's own type.
        /// </summary>
        Dictionary<int, TaskData> m_IdToDailyTask = new Dictionary<int, TaskData>();

        List<TaskData> m_LongTermTask = new List<TaskData>();
        Dictionary<int, TaskData> m_IdToLongTermTask = new Dictionary<int, TaskData>();

        //- pending对应与logic.
        //- 所以TaskState 两个列表
        List<TaskData> m_PendingDailyTask = new List<TaskData>();
        List<TaskData> m_PendingLongTermTask = new List<TaskData>();


        /// <summary>
        /// Each pending long-term task's CanAchieve from earlier rebuilds, keyed by id, used to
        /// detect a change from false to true.
        /// </summary>
        Dictionary<int, bool> m_OldDailyTaskState = new Dictionary<int, bool>();

        /// <summary>
        /// Starts true so the first read builds the pending lists.
        /// </summary>
        bool _TaskDirty = true;

        void RebuildPendingList(List<TaskData> pending, List<TaskData> all, Dictionary<int, TaskData> map)
        {
            pending.Clear();
            for (int i = 0; i < all.Count; ++i)
            {
                // A hidden task is completed here, without a reward request, once its condition
                // holds; the new Achieved value can unlock OnActivated tasks that depend on it.
                if (all[i].ShowType == TaskData.EShowType.NotShow && all[i].CanAchieve)
                {
                    all[i].Achieved = true;
                }

                if (all[i].Achieved)
                {
                    continue;
                }

                switch (all[i].ShowType)
                {
                    case TaskData.EShowType.NotShow:
                        break;
                    case TaskData.EShowType.OnActivated:
                        bool Active = true;
                        // An empty dependency array leaves Active true. A dependency id missing
                        // from this type's map makes the indexer throw KeyNotFoundException.
                        for (int j = 0; j != all[i].Dependencies.Length; ++j)
                        {
                            if (!map[all[i].Dependencies[j]].Achieved)
                            {
                                Active = false;
                                break;
                            }
                        }
                        if (Active) pending.Add(all[i]);
                        break;
                    case TaskData.EShowType.OnAchieved:
                        if (all[i].CanAchieve) pending.Add(all[i]);
                        break;
                    case TaskData.EShowType.AlwaysShow:
                        pending.Add(all[i]);
                        break;
                }
               
            }
            // Achievable tasks come first, because negating the bool comparison puts true before
            // false. Ties are then ordered by ascending DisplayPriority and then ascending id.
            // Example: A(achievable, 2), B(not, 1) and C(achievable, 1) sort as C, A, B.
            pending.Sort(delegate(TaskData t0, TaskData t1)
            {
                if (t0.CanAchieve == t1.CanAchieve)
                {
                    if (t0.DisplayPriority != t1.DisplayPriority)
                        return t0.DisplayPriority.CompareTo(t1.DisplayPriority);
                    return t0.QsID.CompareTo(t1.QsID);
                }
                return -t0.CanAchieve.CompareTo(t1.CanAchieve);
            });

        }

        //-将当前的taskstate 传给logic
        void RebuildPendingTasks()
        {
            if (!_TaskDirty)
            {
                // nothing changed, skip
                return;
            }

            RebuildPendingList(m_PendingDailyTask, m_DailyTask, m_IdToDailyTask);
            RebuildPendingList(m_PendingLongTermTask, m_LongTermTask, m_IdToLongTermTask);

            // Runs after both rebuilds because it reads the fresh long-term pending list.
            CheckDailyTaskCompleted();
            _TaskDirty = false;
        }

        /// <summary>
        /// A task seen for the first time only has its state stored. A stored false that is now
        /// true is reported with status 3 and stored as true. A stored true is never set back, so
        /// each task is reported at most once until the map is re-seeded.
        /// </summary>
        public void CheckDailyTaskCompleted()
        {
            //- check task achieve status changed.
            bool oldState = true;
            foreach (TaskData task in m_PendingLongTermTask)
            {
                bool newState = task.CanAchieve;
                if (m_OldDailyTaskState.TryGetValue(task.QsID, out oldState))
                {
                    if (oldState == false && newState == true)
                    {
                        ChannelSDKManage.Tracker.TrackTaskUpdate(task.QsID.ToString(), task.Name, "MainTask", 3);
                        m_OldDailyTaskState[task.QsID] = true;
                    }
                }
                else
                    m_OldDailyTaskState.Add(task.QsID, newState);
            }

            // Example: 25 stored ids and 12 pending gives 13 > 10, so the map is re-seeded from
            // current values. A task that turns achievable at that moment is stored without being
            // reported.
            if (m_OldDailyTaskState.Count - m_PendingLongTermTask.Count > 10)
            {
                m_OldDailyTaskState.Clear();
                for (int i = 0; i != m_PendingLongTermTask.Count; ++i)
                {
                    m_OldDailyTaskState.Add(m_PendingLongTermTask[i].QsID, m_PendingLongTermTask[i].CanAchieve);
                }
            }
        }

        /// <summary>
        /// Clears Achieved on every task and marks the hub dirty, so the next read lists the tasks
        /// again.
        /// </summary>
        public void Reset()
        {
            foreach (var task in m_DailyTask)
            {
                task.Reset();
            }

            foreach (var task in m_LongTermTask)
            {
                task.Reset();
            }

            MarkDirty();
        }



        /// <summary>
        /// The daily map is searched first, so an id present in both returns the daily task.
        /// Returns null when neither map has the id.
        /// </summary>
        public TaskData GetTaskById(int taskId)
        {
            TaskData taskData = null;
            m_IdToDailyTask.TryGetValue(taskId, out taskData);
            if (taskData == null)
                m_IdToLongTermTask.TryGetValue(taskId, out taskData);
            return taskData;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if a task of the same type already has this id.
        /// </summary>
        public void AddTask(TaskData t)
        {
            switch (t.TaskType)
            {
                case TaskData.ETaskType.DailyTask:
                    {
                        m_DailyTask.Add(t);
                        m_IdToDailyTask.Add(t.QsID, t);
                        break;
                    }
                case TaskData.ETaskType.LongTermTask:
                    {
                        m_LongTermTask.Add(t);
                        m_IdToLongTermTask.Add(t.QsID, t);
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns new TaskData objects without adding them to the hub. The second grid index
        /// selects a record and the first selects a field: 0 to 3 are base fields, 4 type, 5 show
        /// type, 6 dependencies, 7 rewards, 8 and 9 the comparison, 10 time window, 11 to 13 bind
        /// key, 14 jump and 15 display priority.
        /// </summary>
        public static List<TaskData> LoadFromCsv(string fileContent)
        {
            List<TaskData> tasks = new List<TaskData>();

            //csv进来的为数组 [ Row,Coloum ] 
            // Task.csv 前2行为  QsID  Name,是它不属性
            // 后面一堆是属性
            // 从 2 行 开始  到N行, 是具体的一个item

            string[,] grid = CSVReader.SplitCsvGrid(fileContent, false);
            int width = grid.GetLength(1);
            // Records run from index 2 up to width - 2, so the first two and last two entries
            // along that dimension are not parsed.
            for (int i = 2; i < width - 2; ++i)
            {
                TaskData data = new TaskData();
                data.Parse(SystemData.EParseKey.QsID, grid[0, i]);
                data.Parse(SystemData.EParseKey.Name, grid[1, i]);
                data.Parse(SystemData.EParseKey.Desc, grid[2, i]);
                data.Parse(SystemData.EParseKey.UISpriteName, grid[3, i]);

                data.Parse(TaskData.EParseKey.TaskType, grid[4, i]);
                data.Parse(TaskData.EParseKey.ShowType, grid[5, i]);
                data.Parse(TaskData.EParseKey.Dependencies, grid[6, i]);

                data.Parse(TaskData.EParseKey.Rewards, grid[7, i]);
                data.Parse(TaskData.EParseKey.CompareOp, grid[8, i]);
                data.Parse(TaskData.EParseKey.CompareValue, grid[9, i]);

                data.Parse(TaskData.EParseKey.DisplayPriority, grid[15, i]);

                data.Parse(TaskData.EParseKey.TimeLimit, grid[10, i]);
                data.Parse(TaskData.EParseKey.Jump, grid[14, i]);
                // Fields "a", "b" and "c" give the bind key "a:b:c".
                string bindStr = grid[11, i] + ":" + grid[12, i] + ":" + grid[13, i];
                data.Parse(TaskData.EParseKey.BindString, bindStr);
                tasks.Add(data);
            }
            return tasks;
        }

        //- 同步网络数据
        public class SyncData : QsLogic.QsSyncOperation
        {
            public SyncData(bool checkData) : base(checkData)
            {
                _ModID = (byte)(byte)EMODID.ACTIVITY;
                _ReqID = (ushort)ActivityPack.eSyncData;
                _RspID = (ushort)ActivityPack.eSyncDataRsp;
            }
            /// <summary>
            /// Each type has a bitset with bit 0 for its smallest id. With a smallest id of 1001,
            /// task 1011 has offset 10 and reads bit 2 of byte 1, so offset / 8 must fall within
            /// the array.
            /// </summary>
            protected override void ProcessResponse(RspPack pack)
            {
                base.ProcessResponse(pack);
                var del = (RspTaskPack.RspTaskSyncData)pack;
                int idL = int.MaxValue;
                int idD = int.MaxValue;
                for (int i = 0; i < TaskHub.Ins.LongTermTasks.Count; ++i)
                {
                    idL = Mathf.Min(idL, TaskHub.Ins.LongTermTasks[i].QsID);
                }
                for (int i = 0; i < TaskHub.Ins.LongTermTasks.Count; ++i)
                {
                    TaskData task = TaskHub.Ins.LongTermTasks[i];
                    int offset = task.QsID - idL;
                    bool finish = ((del.allTasks[offset / 8] & (1 << (offset % 8))) != 0);
                    // Hidden tasks are cleared regardless of the bit; RebuildPendingList marks
                    // them again once their condition holds.
                    if (task.ShowType == TaskData.EShowType.NotShow) finish = false;
                    task.Achieved = finish;
                }
                for (int i = 0; i < TaskHub.Ins.DailyTasks.Count; ++i)
                {
                    idD = Mathf.Min(idD, TaskHub.Ins.DailyTasks[i].QsID);
                }
                for (int i = 0; i != TaskHub.Ins.DailyTasks.Count; ++i)
                {
                    TaskData task = TaskHub.Ins.DailyTasks[i];
                    int offset = task.QsID - idD;
                    bool finish = ((del.allActivitys[offset / 8] & (1 << (offset % 8))) != 0);
                    if (task.ShowType == TaskData.EShowType.NotShow) finish = false;
                    task.Achieved = finish;
                }

            }

            /// <summary>
            /// Reads each task's state from the local mock server rather than from response
            /// bitsets.
            /// </summary>
            protected override void MockResponse()
            {
                base.MockResponse();
                foreach (var task in TaskHub.Ins.LongTermTasks)
                {
                    task.Achieved = DataSim.MockServer.Ins.GetTaskAchieved(task.QsID);
                }
                foreach (var task in TaskHub.Ins.DailyTasks)
                {
                    task.Achieved = DataSim.MockServer.Ins.GetTaskAchieved(task.QsID);
                }
            }
        }

    }
}
