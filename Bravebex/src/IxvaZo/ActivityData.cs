/*
 * Holds activity configuration and progress in one process-wide instance, Ins, whose dictionaries
 * ActivityDataConf fills from CSV. Activity descriptions are keyed by id and main descriptions by
 * activity type, so each type has at most one main entry. Progress lookups return a zeroed
 * Progress for unknown ids.
 */
using System;
using System.Collections.Generic;

namespace IxvaZo
{
    public sealed class ActivityData
    {
        public enum ActivityType
        {
            Reward = 0,
            Collect = 1,
            CountDown = 2,
        }
        
        public struct Progress
        {
            public int current;
            public int total;
        }

        public class ActivityDesc
        {
            public int id;
            public string name;
            public ActivityType type;
            public DateTime StartDate;
            public DateTime EndDate;
            
            /// <summary>
            /// CollectModels and CollectCounts are parallel lists, as are RewardModels and
            /// RewardCounts: entry i of one matches entry i of the other.
            /// </summary>
            public List<int> CollectModels;
            public List<int> CollectCounts;
            public List<int> RewardModels;
            public List<int> RewardCounts;
        }
        
        public class ActivityMainDesc
        {
            public int id;
            public string name;
            public string desc;
            public ActivityType type;
            public int showPriority;
            public DateTime StartDate;
            public DateTime EndDate;
            /// <summary>
            /// Both ends are inclusive against server time, so an activity is still in time at
            /// exactly its EndDate.
            /// </summary>
            public bool IsInTime
            {
                get
                {
                    DateTime curTime = QsTimeUtil.StampToServerDate(QsTimeUtil.ServerTimeStamp);
                    bool flag = StartDate <= curTime && curTime <= EndDate;
                    return flag;
                }
            }
        }
        
        public Dictionary<int, Progress> activityProgress = new Dictionary<int, Progress>();
        public Dictionary<int, ActivityDesc> activityDesc = new Dictionary<int, ActivityDesc>();
        public Dictionary<ActivityType, ActivityMainDesc> activitymainDesc = new Dictionary<ActivityType, ActivityMainDesc>();
        
        public Progress GetProgress(int id)
        {
            if (activityProgress.ContainsKey(id)) return activityProgress[id];
            // Missing ids yield current 0 and total 0 instead of throwing.
            return default(Progress);
        }

        public void RemoveProgress(int id)
        {
            if (activityProgress.ContainsKey(id)) activityProgress.Remove(id);
        }

        private static readonly ActivityData instance = new ActivityData();
        public static ActivityData Ins
        {
            get { return instance; }
        }
    }
}
