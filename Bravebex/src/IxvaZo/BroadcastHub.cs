/*
 * Keeps the broadcast announcements shown to the player and picks the next one to show. SyncData
 * replaces the announcement list from a server response or from MockServer, then sorts it by
 * priority, highest first. GetNextMessage first drains queued fake messages in arrival order.
 * Otherwise it moves announcements between the active and inactive lists by their time window,
 * returns one active message, and rotates that message to the end of the list. AddFakeMessage
 * builds fake messages from the FakeBroadcast formats that BroadcastDataConf loads.
 */
using System;
using System.Collections.Generic;
using DataSim;
using IxvaZo;
using FendaTix;
using UnityEngine;

namespace IxvaZo
{
    [Serializable]
    public class BroadcastData
    {
        public int Priority;
        public int Interval;
        public int BeginTime;
        public int DisposeTime;
        public string Message;
        /// <summary>
        /// -1 means never shown; GetNextMessage stamps it with Time.unscaledTime.
        /// </summary>
        public float LastDisplayTime = -1;

        public BroadcastData() { }

        public BroadcastData(BroadcastData data)
        {
            Priority = data.Priority;
            Interval = data.Interval;
            BeginTime = data.BeginTime;
            DisposeTime = data.DisposeTime;
            Message = data.Message;
            // Copies start as never shown. Because they are new objects, later stamps do not
            // change the source.
            this.LastDisplayTime = -1;
        }

        public bool IsDisposed
        {
            get { return DisposeTime != -1 && QsTimeUtil.ServerTimeStamp > DisposeTime; }
        }


        public bool IsActive
        {
            get
            {
                // -1 disables either bound. Both comparisons are strict, so a message is inactive
                // at exactly BeginTime or DisposeTime.
                return (BeginTime == -1 || QsTimeUtil.ServerTimeStamp > BeginTime) &&
                       (DisposeTime == -1 || QsTimeUtil.ServerTimeStamp < DisposeTime);
            }
        }

    }

    public class FakeBroadcast
    {
        public string Format;
        public List<int> RewardIds = new List<int>();

        public string Message(int where, int what)
        {
            LotteryData lottery = LotteryHub.Ins.AllLottery.Find(l => l.QsID == where);
            string lotteryName = "gold box";
            if (lottery == null)
            {
                Debuger.LogWarning("Lottery name not found");
            }
            else
            {
                lotteryName = lottery.Name;
            }
            // Placeholders {0}, {1} and {2} receive the nickname, the lottery name (or "gold box"
            // if no lottery matches), and the name ModelHub gives for what. string.Format throws
            // if Format uses a higher index.
            return string.Format(Format, Player.Ins.NickName, lotteryName, ModelHub.Ins.GetName(what));
        }
    }

    public class BroadcastHub
    {
        public class SyncData : QsSyncOperation
        {
            public SyncData(bool checkData)
                : base(checkData)
            {
                _ModID = 115;
                _ReqID = 23001;
                _RspID = 53001;
            }

            protected override void ProcessResponse(RspPack pack)
            {
                base.ProcessResponse(pack);

                // Both lists are cleared, so every announcement in the response starts in the
                // active list until PrepareMessageList moves it out.
                BroadcastHub.Ins.m_MessageList.Clear();
                BroadcastHub.Ins.m_InactiveList.Clear();
                var response = (RspAnnouncePack.RspAnnounceSyncData)pack;
                foreach (var announce in response.announceList)
                {
                    BroadcastData data = new BroadcastData();
                    data.Message = announce.Content;
                    data.Interval = announce.Interval;
                    data.BeginTime = announce.beginTime;
                    data.DisposeTime = announce.InvalidTime;
                    data.Priority = announce.Priority;
                    BroadcastHub.Ins.m_MessageList.Add(data);
                }
            }

            protected override void OnSuccess()
            {
                base.OnSuccess();
                BroadcastHub.Ins.m_MessageList.Sort((t0, t1) =>
                {
                    if (!t0.Priority.Equals(t1.Priority))
                    {
                        // Negated to sort by priority, highest first; equal priorities are ordered
                        // by Message text.
                        return -t0.Priority.CompareTo(t1.Priority);
                    }
                    else
                    {
                        return t0.Message.CompareTo(t1.Message);
                    }
                });
            }

            protected override void MockResponse()
            {
                base.MockResponse();
                BroadcastHub.Ins.m_MessageList.Clear();
                BroadcastHub.Ins.m_InactiveList.Clear();
                foreach (var data in MockServer.Ins.GetBroadcastList())
                {
                    // Copied so the hub's LastDisplayTime updates stay off MockServer's objects.
                    BroadcastHub.Ins.m_MessageList.Add(new BroadcastData(data));
                }
            }
        }

        private List<BroadcastData> m_MessageList = new List<BroadcastData>();

        private List<BroadcastData> m_InactiveList = new List<BroadcastData>();

        private List<string> m_FakeMessageList = new List<string>();

        public List<FakeBroadcast> FakeMessageTypes = new List<FakeBroadcast>();

        private BroadcastHub() { }

        public void AddFakeMessage(int where, int what)
        {
            foreach (var fakeMsg in FakeMessageTypes)
            {
                // Every type that lists the reward adds its own message, so two matching types
                // queue two messages.
                if (fakeMsg.RewardIds.Contains(what))
                {
                    m_FakeMessageList.Add(fakeMsg.Message(where, what));
                }
            }
        }

        private static readonly BroadcastHub instance = new BroadcastHub();
        public static BroadcastHub Ins
        {
            get { return instance; }
        }

        private void PrepareMessageList()
        {
            int i = 0;
            // RemoveAt shifts later items down, so the index advances only when nothing was
            // removed. Reactivated messages are appended after the sorted ones.
            while (i < m_InactiveList.Count)
            {
                if (m_InactiveList[i].IsActive)
                {
                    m_MessageList.Add(m_InactiveList[i]);
                    m_InactiveList.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            int j = 0;
            // The second pass moves messages that are no longer active out. Disposed messages stay
            // in the inactive list.
            while (j < m_MessageList.Count)
            {
                if (!m_MessageList[j].IsActive)
                {
                    m_InactiveList.Add(m_MessageList[j]);
                    m_MessageList.RemoveAt(j);
                }
                else
                {
                    j++;
                }
            }
        }

        public string GetNextMessage()
        {
            if (m_FakeMessageList.Count > 0)
            {
                string msg = m_FakeMessageList[0];
                m_FakeMessageList.RemoveAt(0);
                return msg;
            }
            PrepareMessageList();
            if (m_MessageList.Count == 0) return null;
            // Index 0 is the default pick and gets no interval check. A later message replaces the
            // pick only if it has strictly higher priority, an Interval other than -1, and that
            // interval has passed since it was last shown. Example: with [A priority 5, B priority
            // 3], A is picked and moved to the end, giving [B, A]. On the next call A wins again
            // only if its interval has passed; otherwise B is returned.
            BroadcastData maxPriorityMsg = m_MessageList[0];
            int maxPriorityIndex = 0;
            for (int i = 1; i < m_MessageList.Count; ++i)
            {
                BroadcastData msg0 = m_MessageList[i];
                if (msg0.Priority > maxPriorityMsg.Priority &&
                    msg0.Interval != -1 &&
                    Time.unscaledTime > msg0.LastDisplayTime + msg0.Interval)
                {
                    maxPriorityMsg = m_MessageList[i];
                    maxPriorityIndex = i;
                }
            }
            m_MessageList.RemoveAt(maxPriorityIndex);
            m_MessageList.Add(maxPriorityMsg);
            maxPriorityMsg.LastDisplayTime = Time.unscaledTime;
            return maxPriorityMsg.Message;
        }

        public void Reset()
        {
            // Clears only the fake queue; announcements remain.
            m_FakeMessageList.Clear();
        }
    }
}
