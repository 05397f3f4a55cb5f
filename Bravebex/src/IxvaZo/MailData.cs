/*
 * Models one mail with its sender, text, state, read behaviour, attachment lists and times, and
 * orders mail lists with Comparator. ReadOrTakeReward checks the mail, asks the server to open it,
 * grants the returned rewards, marks it read and may remove it. It then re-sorts MailHub's list
 * and updates key stats and daily tasks. QueryFriendsGifts sends a copy of the given gift items
 * and, when the server answers state 1, starts a mail sync and clears the local gift list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FendaTix;

namespace IxvaZo
{
	public class MailData
    {
        public const int NoAttachement = 0;

        public int Id;
        public string Sender;
        public string Title;
        public string Content;

        public MailType Type;
        public MailReadBehivour ReadBehaviour;
        
        public MailState State;

        /// <summary>
        /// Parallel lists: RewardCount[k] is the amount for RewardId[k].
        /// </summary>
        public List<int> RewardId = new List<int>();
        public List<int> RewardCount = new List<int>();

        public int DeliverTime;
        public int DisposeTime;

        public MailData()
        {
        }

        /// <summary>
        /// The reward lists are new lists filled from the source, so changing either mail's lists
        /// later does not affect the other.
        /// </summary>
        public MailData(MailData copy)
        {
            Id = copy.Id;
            Title = copy.Title;
            Sender = copy.Sender;
            Content = copy.Content;

            Type = copy.Type;
            ReadBehaviour = copy.ReadBehaviour;
            State = copy.State;

            DeliverTime = copy.DeliverTime;
            DisposeTime = copy.DisposeTime;

            RewardId.AddRange(copy.RewardId);
            RewardCount.AddRange(copy.RewardCount);
        }

        /// <summary>
        /// Orders by State first. Within a state, unread mail is newest first, and read mail is
        /// grouped by ReadBehaviour, then newest first. Across states, an unread mail counts as
        /// KeepPos, so its read behaviour is compared first and state breaks the tie. Id is the
        /// last tie-break, so the order is deterministic.
        /// </summary>
        public class Comparator : IComparer<MailData>
        {
            public int Compare(MailData x, MailData y)
            {
                int r = x.State.CompareTo(y.State);

                if (r == 0)
                {
                    if (x.State == MailState.UnRead)
                    {
                        // Negated so the later DeliverTime sorts first: 200 against 100 gives -1,
                        // putting x first.
                        r = -x.DeliverTime.CompareTo(y.DeliverTime);
                    }
                    else if (x.State == MailState.Read)
                    {
                        r = x.ReadBehaviour.CompareTo(y.ReadBehaviour);
                        if (r == 0)
                        {
                            r = -x.DeliverTime.CompareTo(y.DeliverTime);
                        }
                    }
                }
                else
                {
                    // Example: an unread x and a read y with KeepPos compare equal here, so the
                    // order falls back to State.
                    var mx = x.ReadBehaviour;
                    var my = y.ReadBehaviour;
                    if (x.State == MailState.UnRead)
                    {
                        mx = MailReadBehivour.KeepPos;
                    }
                    if (y.State == MailState.UnRead)
                    {
                        my = MailReadBehivour.KeepPos;
                    }
                    r = mx.CompareTo(my);
                    if (r == 0)
                    {
                        r = x.State.CompareTo(y.State);
                    }
                }

                if (r == 0)
                {
                    r = x.Id.CompareTo(y.Id);
                }

                return r;
            }
        }

        /// <summary>
        /// Opens one mail on the server; m_RewardIds and m_RewardParams hold what the server
        /// actually granted, which may differ from the mail's listed attachments.
        /// </summary>
        public class ReadOrTakeReward : QsNetOperation
        {
			public MailData m_Mail;
            public int[] m_RewardIds;
            public int[] m_RewardParams;

            public ReadOrTakeReward(MailData mail)
            {
                _ModID = 106;
                _ReqID = 14002;
                _RspID = 44002;

                m_Mail = mail;
            }

            public override bool CanExecute()
            {
                bool b = base.CanExecute();
                if (!b)
                {
                    return b;
                }

                // Mail already read is refused before any request is sent.
                if (m_Mail.State == MailState.Read)
                {
                    Result.SetError(ECode.NO_QUALIFICATION, 9010, (int)EReason.MAIL_STATE_CONFLICT);
                    return false;
                }

                foreach (var rewardId in m_Mail.RewardId)
                {
                    // Any attached Asset_Key blocks the read while the player holds 20 or more
                    // keys, whatever the attached amount.
                    if (rewardId == (int)ItemId.Asset_Key && Player.Ins.Asset.Key.Number >= 20)
                    {
                        Result.SetError(ECode.EXCEED_LIMIT, (int)ItemId.Asset_Key, (int)EReason.OVER_KEY_NUM_LIMIT);
                        b = false;
                        break;
                    }
                }

                return b;
            }

            protected override ReqPack PrepareRequest()
            {
                var req = (ReqMailPack.ReqMailReceive)base.PrepareRequest();
                req.Id = m_Mail.Id;
                return req;
            }

            protected override void ProcessResponse(RspPack pack)
            {
                base.ProcessResponse(pack);
                var rsp = (RspMailPack.RspMailReceive)pack;
                m_RewardIds = rsp.ids;
                m_RewardParams = rsp.values;
            }

            protected override void OnSuccess()
            {
                base.OnSuccess();

				
                // Rewards are granted only when the mail listed attachments and the response
                // carried ids; the asset log text joins title, sender and the content with
                // newlines removed.
                if (m_Mail.RewardId.Count > 0 && m_RewardIds != null)
                {
                    var m = m_Mail.Content.Replace("\n", string.Empty);
                    var desc = string.Format("{0} {1} send:{2}", m_Mail.Title, m_Mail.Sender, m);

                    for (var i = 0; i < m_RewardIds.Length; ++i)
                    {
                        Player.Ins.Asset.Add(m_RewardIds[i], m_RewardParams[i], desc);
                    }
                }
				
                // The state is changed before the sort below so that the comparator sees the new
                // state.
                m_Mail.State = MailState.Read;

                if (m_Mail.ReadBehaviour == MailReadBehivour.Dispose)
                {
                    // Removal is by Id; any count other than exactly one is logged but not undone.
                    int t = MailHub.Ins.MailList.RemoveAll(m => m.Id == m_Mail.Id);
                    if (t != 1)
                    {
                        Debuger.LogError("Mail remove unsuccess");
                    }
                }

                MailHub.Ins.MailList.Sort(new MailData.Comparator());

                if (m_RewardIds != null)
                {
                    foreach (var id in m_RewardIds)
                    {
                        // Counted once per key entry in the response, not by amount, and only for
                        // player mail.
                        if (id == (int)ItemId.Asset_Key && m_Mail.Type == MailType.PlayerMail)
                        {
                            Statistics.Ins.NumKeyReceivedHis++;
                            Statistics.Ins.NumKeyReceivedTdy++;
                        }
                    }
                }
                TaskHub.Ins.CheckDailyTaskCompleted();
            }

            /// <summary>
            /// Mock grant: a singleton model gets the listed count, any other gets a new unique
            /// instance id in its param slot; no attachments give null arrays, as a server response
            /// without rewards would.
            /// </summary>
            protected override void MockResponse()
            {
                base.MockResponse();
                if (m_Mail.RewardId.Count > 0)
                {
                    m_RewardIds = new int[m_Mail.RewardId.Count];
                    m_RewardParams = new int[m_Mail.RewardId.Count];
                    for (int k = 0; k < m_Mail.RewardId.Count; ++k)
                    {
                        var m = ModelHub.Ins.GetModel<IBaseModel>(m_Mail.RewardId[k]);
                        if (m.Singleton)
                        {
                            m_RewardIds[k] = m_Mail.RewardId[k];
                            m_RewardParams[k] = m_Mail.RewardCount[k];
                        }
                        else
                        {
                            m_RewardIds[k] = m_Mail.RewardId[k];
                            m_RewardParams[k] = DataSim.MockServer.Ins.GetUniqueInsId();
                        }
                    }
                }
                else
                {
                    m_RewardIds = null;
                    m_RewardParams = null;
                }
                DataSim.MockServer.Ins.ReadMail(m_Mail.Id);
            }
        }

        /// <summary>
        /// The items array is cloned here and again into the request, so later changes to the
        /// caller's array do not reach the send; Array.Clone is shallow.
        /// </summary>
        public class QueryFriendsGifts : QsNetOperation
        {
            private ReqMailPack.FBrewardItem[] m_items;
            public QueryFriendsGifts(ReqMailPack.FBrewardItem[] items)
            {
                m_items = (ReqMailPack.FBrewardItem[])items.Clone();

                _ModID = 106;
                _ReqID = 14005;
                _RspID = 44005;
            }

            public override bool CanExecute()
            {
                bool b = base.CanExecute();
                if (!b)
                {
                    return false;
                }

                // An empty list fails without setting an error.
                if (m_items.Length < 1)
                {
                    return false;
                }

                return true;
            }

            protected override ReqPack PrepareRequest()
            {
                var req = (ReqMailPack.ReqNoticeFBReward)base.PrepareRequest();
                req.item = (ReqMailPack.FBrewardItem[])m_items.Clone();
                return req;
            }

            protected override void ProcessResponse(RspPack pack)
            {
                var rsp = (RspMailPack.RsqNoticeFBReward)pack;
                Debuger.Log(rsp.state.ToString());

                // Only state 1 starts the mail sync and clears the local gift list; other values
                // are just logged.
                if (rsp.state == 1)
                {
                    QsNetOperation syn = new MailHub.SyncData(false);
                    syn.Execute();
                    ChannelSDKManage.Instance.DelectFriendsGifts();
                }
            }
        }
    }
}
