/*
 * Holds one task's configuration, parsed field by field from CSV text, and its runtime Achieved
 * flag. It decides whether the task can be completed now from the server time of day and a value
 * read from the player's binder. Parse sends each text field to an enum parse, an integer parse or
 * a helper that fills arrays or the daily window. The nested CompleteTask request checks
 * CanAchieve before claiming rewards. On success it grants them, sets Achieved and marks the task
 * hub dirty.
 */
using QsLogic = IxvaZo;
namespace IxvaZo
{
    public class TaskData : SystemData
    {
        #region Strategy
        public enum EParseKey
        {
            TaskType, ShowType, Dependencies, Rewards, CompareOp, CompareValue,
            DisplayPriority, TimeLimit, BindString, Jump
        }
        public enum ETaskType
        {
            DailyTask,
            LongTermTask,
        }
        /// <summary>
        /// Used by TaskHub: NotShow tasks are never listed and are marked Achieved as soon as they
        /// can be; OnActivated tasks wait for all dependencies; OnAchieved tasks wait for
        /// CanAchieve; AlwaysShow tasks are listed until achieved.
        /// </summary>
        public enum EShowType
        {
            NotShow,
            OnActivated,
            OnAchieved,
            AlwaysShow
        }

        public TaskData()
        {
            DataType = QsType.Task;
            Reset();
        }

        public TaskData(int id) : base(id, QsType.Task) { }

        public ETaskType TaskType { get; set; }
        public EShowType ShowType { get; set; }
        /// <summary>
        /// Ids that must all be Achieved before an OnActivated task is listed; they are looked up
        /// in the hub map of the same task type.
        /// </summary>
        public int[] Dependencies { get; set; }
        /// <summary>
        /// RewardIds and RewardCnts are parallel arrays of equal length, so index i pairs an item
        /// id with its count.
        /// </summary>
        public int[] RewardIds { get; set; }
        public int[] RewardCnts { get; set; }
        /// <summary>
        /// Picks the comparison CanAchieve makes between BondValue and CompareValue, from -2 (less
        /// than) to 2 (greater than); any other value makes the task unachievable.
        /// </summary>
        public int CompareOp { get; set; }
        public int CompareValue { get; set; }
        public int DisplayPriority { get; set; }
        public System.TimeSpan StartTime { get; set; }  //- 设置任务 每天 开放时间
        public System.TimeSpan EndTime { get; set; }    //- 设置任务 每天 结束时间
        public string BindString { get; set; }

        public int jump { get; set; }//- 配置跳转的ID

        #endregion

        #region Black

        /// <summary>
        /// Runtime state, not parsed from CSV: set by SyncData, by CompleteTask on success and by
        /// TaskHub for hidden tasks, and cleared by Reset.
        /// </summary>
        public bool Achieved { get; set; }

        #endregion

        public void Parse(EParseKey p, string text)
        {
            switch (p)
            {
                case EParseKey.TaskType:
                    // Enum.Parse throws unless the text names an ETaskType member, with matching
                    // case.
                    TaskType = (ETaskType)System.Enum.Parse(typeof(ETaskType), text);
                    break;
                case EParseKey.ShowType:
                    ShowType = (EShowType)System.Enum.Parse(typeof(EShowType), text);
                    break;
                case EParseKey.Dependencies:
                    ParseDependencies(text);
                    break;
                case EParseKey.Rewards:
                    ParseRewards(text);
                    break;
                case EParseKey.CompareOp:
                    CompareOp = int.Parse(text);
                    break;
                case EParseKey.CompareValue:
                    CompareValue = int.Parse(text);
                    break;
                case EParseKey.DisplayPriority:
                    DisplayPriority = int.Parse(text);
                    break;
                case EParseKey.TimeLimit:
                    ParseTime(text);
                    break;
                case EParseKey.BindString:
                    BindString = text.Trim();
                    break;
                case EParseKey.Jump:
                    jump = int.Parse(text);
                    break;
            }
        }

        /// <summary>
        /// Reads the window as "H:M-H:M" in whole minutes, and any seconds part is ignored. For
        /// example "1:00-4:59" gives StartTime 60 minutes and EndTime 299 minutes.
        /// </summary>
        void ParseTime(string text)
        {
            // "$" gives a whole-day window; EndTime is exactly 24 hours, so every TimeOfDay falls
            // before it.
            if (text.Equals("$"))
            {
                StartTime = System.TimeSpan.FromMinutes(0);
                EndTime = System.TimeSpan.FromMinutes(24 * 60);
                return;
            }
            string[] split = text.Split('-'); // 1, 0, 0 - 4, 59, 0
            string[] fields = split[0].Split(':'); // 2, 0, 0
            int field0 = int.Parse(fields[0]), field1 = int.Parse(fields[1]);
            StartTime = System.TimeSpan.FromMinutes(field0 * 60 + field1);
            fields = split[1].Split(':');
            field0 = int.Parse(fields[0]); field1 = int.Parse(fields[1]);
            EndTime = System.TimeSpan.FromMinutes(field0 * 60 + field1);
        }
        /// <summary>
        /// "-1" means no dependencies, so an OnActivated task is listed at once; otherwise "3,7"
        /// becomes [3, 7].
        /// </summary>
        void ParseDependencies(string text)
        {
            if (text.Equals("-1")) Dependencies = new int[0];
            else
            {
                var tmp = text.Split(',');
                Dependencies = new int[tmp.Length];
                for (int i = 0; i != tmp.Length; ++i)
                {
                    Dependencies[i] = int.Parse(tmp[i]);
                }
            }
        }
        /// <summary>
        /// "$" means no rewards; otherwise comma-separated "id:count" entries, so "5:10,6:1" gives
        /// RewardIds [5, 6] and RewardCnts [10, 1].
        /// </summary>
        void ParseRewards(string text)
        {
            if (text.Equals("$"))
            {
                RewardIds = new int[0];
                RewardCnts = new int[0];
            }
            else
            {
                string[] tmp = text.Split(',');
                RewardIds = new int[tmp.Length];
                RewardCnts = new int[tmp.Length];
                for (int i = 0; i != tmp.Length; ++i)
                {
                    string[] str = tmp[i].Split(':');
                    RewardIds[i] = int.Parse(str[0]);
                    RewardCnts[i] = int.Parse(str[1]);
                }
            }
        }

        /// <summary>
        /// Returns 0 with a warning while the player or binder is missing. CanAchieve then compares
        /// 0, so a CompareOp of 1 against a positive value reads as not achieved.
        /// </summary>
        public int BondValue
        {
            get
            {
                if (QsLogic.Player.Ins == null || QsLogic.Player.Ins.Binder == null)
                {
                    FendaTix.DataUtilities.LogWarning("reflection binder does not exist");
                    return 0;
                }
                return QsLogic.Player.Ins.Binder.GetIntValue(BindString);
            }
        }
        /// <summary>
        /// The window is half-open: with 60 to 299 minutes, 04:58 is inside and 04:59 is not.
        /// </summary>
        public bool InTimeInterval
        {
            get
            {
                var tMaxUtc = QsTimeUtil.StampToServerDate(QsTimeUtil.ServerTimeStamp);
                var tNow = tMaxUtc.TimeOfDay;
                return (StartTime <= tNow) && (tNow < EndTime);
            }
        }
        /// <summary>
        /// Example: CompareOp 1, CompareValue 5 and a BondValue of 7 give 7 &gt;= 5, so the result
        /// is true.
        /// </summary>
        public bool CanAchieve
        {
            get
            {
                // 1 already achieved
                if (Achieved) return false;
                // 2 not in validdate
                if (!InTimeInterval) return false;
                // 3 finish
                int bv = this.BondValue;
                switch (CompareOp)
                {
                    case -2: return bv < CompareValue;
                    case -1: return bv <= CompareValue;
                    case 0: return bv == CompareValue;
                    case 1: return bv >= CompareValue;
                    case 2: return bv > CompareValue;
                    default:
                        return false;
                }
            }
        }

        public void Reset()
        {
            Achieved = false;
        }

        public class CompleteTask : QsLogic.QsNetOperation
        {
            TaskData m_Task = null;
            public CompleteTask(TaskData t)
            {
                m_Task = t;
                _ModID = (byte)(byte)EMODID.ACTIVITY;
                _ReqID = (ushort)ActivityPack.eReceiveReward;
                _RspID = (ushort)ActivityPack.eReceiveRewardRsp;
            }
            //- 初始条件
            public override bool CanExecute()
            {
                bool rlt = base.CanExecute();
                if (!rlt) return false;
                // achieved
                if (m_Task.Achieved)
                {
                    // Achieved is checked before CanAchieve, which also fails on Achieved. This
                    // gives an already claimed task its own error code.
                    _ErrCode.SetError((int)QsLogic.TaskManage.TaskCanNotReward.Achieved, 9020, 7);
                    return false;
                }
                if (!m_Task.CanAchieve)
                {
                    _ErrCode.SetError((int)QsLogic.TaskManage.TaskCanNotReward.CanNotAchieve, 9020, 7);
                    return false;
                }
                return true;

            }
            protected override ReqPack PrepareRequest()
            {
                var req = (ReqTaskPack.ReqTaskReward)base.PrepareRequest();
                req.id = m_Task.QsID;
                // The request sets isTask to true for long-term tasks and to false for daily ones.
                req.isTask = m_Task.TaskType == TaskData.ETaskType.LongTermTask;
                return req;
            }
            protected override void ProcessResponse(RspPack pack)
            {
                base.ProcessResponse(pack);
            }
            protected override void OnSuccess()
            {
                base.OnSuccess();
                // collect reward
                string msg = string.Empty;
                // Entries with id -1 are skipped. msg is set when reward id 10002 is reached and
                // never cleared, so later rewards in this loop reuse that text.
                for (int i = 0; i < m_Task.RewardIds.Length; ++i)
                {
                    if (m_Task.RewardIds[i] != -1)
                    {
                        if (m_Task.RewardIds[i] == 10002)
                        {
                            msg = string.Format("Complete the Task: {0} ({1})", m_Task.Name, m_Task.Desc);
                        }
                        Player.Ins.Asset.Add(m_Task.RewardIds[i], m_Task.RewardCnts[i], msg);
                    }
                }
                // Marking the hub dirty makes the next pending-list read drop this task and
                // recheck tasks that depend on it.
                m_Task.Achieved = true;
                TaskHub.Ins.MarkDirty();
                if (m_Task.TaskType == TaskData.ETaskType.LongTermTask)
                {
                    // Long-term completions are reported with status 4; TaskHub reports status 3
                    // when such a task first becomes achievable.
                    ChannelSDKManage.Tracker.TrackTaskUpdate(m_Task.QsID.ToString(), m_Task.Name, "MainTask", 4);
                }
            }
            protected override void MockResponse()
            {
                DataSim.MockServer.Ins.TaskComplete(m_Task.QsID);
            }
        }
    }
}
