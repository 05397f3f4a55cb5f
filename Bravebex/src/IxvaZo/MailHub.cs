/*
 * Holds one shared mailbox list and two network operations that change it in place or replace it.
 * SyncData clears MailList and refills it from the server response, decoding numeric type,
 * read-behaviour and state codes into enums, then sorts once on success. ReadAll marks every
 * unread mail of one type as read, drops those that dispose on read, grants the attachments the
 * server returned, swaps in the rebuilt list and sorts it. Both operations reach the mailbox
 * through the static Ins rather than a passed reference, and their mock paths fill the same fields
 * the real response handlers fill.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using FendaTix;

namespace IxvaZo
{
    /// <summary>
    /// Process-wide mailbox; MailList is kept sorted with MailData.Comparator after each change.
    /// </summary>
    public class MailHub
    {
		private MailHub()
        {
        }
        /// <summary>
        /// Created by the static initializer; with the constructor private, Ins always returns this
        /// one object.
        /// </summary>
        private static readonly MailHub instance = new MailHub();

        public static MailHub Ins
        {
            get
            {
                return instance;
            }
        }
		
		/// <summary>
		/// ReadAll.OnSuccess assigns a new list here, while SyncData and Reset clear the existing
		/// one in place, so a reference taken earlier stays current only until the next ReadAll.
		/// </summary>
		private List<MailData> _MailList = new List<MailData>();
        public List<MailData> MailList
        {
	        get { return _MailList; }
        }

        public List<MailData> SystemMails
        {
            // Builds a new filtered list on every access, so edits to it do not reach MailList.
            get { return (from p in this.MailList where p.Type.Equals(MailType.SystemMail) select p).ToList(); }
        }

        public List<MailData> PlayerMails
        {
            get { return (from p in this.MailList where p.Type.Equals(MailType.PlayerMail) select p).ToList(); }
        }

        /// <summary>
        /// SyncData overwrites the first two from the server response; SystemMailBoxCap keeps its
        /// initial value within this class.
        /// </summary>
        public int KeyAcceptPerDay = 15;
        public int KeyAcceptNumLimit = 20;
        public int SystemMailBoxCap = 100;

        /// <summary>
        /// Clears in place, so holders of the current list object see it empty.
        /// </summary>
        public void Reset()
        {
            _MailList.Clear();
        }

        /// <summary>
        /// Reads all unread mail of one type in one request and grants the combined attachments.
        /// </summary>
        public class ReadAll : QsNetOperation
        {
            /// <summary>
            /// Parallel arrays from ProcessResponse or MockResponse: m_RewardParams[k] is the
            /// amount or parameter for m_RewardIds[k].
            /// </summary>
            public int[] m_RewardIds;
            public int[] m_RewardParams;
            MailType m_Type;

            public ReadAll(MailType t)
            {
                _ModID = 106;
                _ReqID = 14003;
                _RspID = 44003;

                m_Type = t;
            }

            protected override ReqPack PrepareRequest()
            {
                var req = (ReqMailPack.ReqMailReceiveAll)base.PrepareRequest();
                // Wire codes are 0 announcement, 1 system, 2 player, matching the decoding in
                // SyncData.
                switch (m_Type)
                {
                    case MailType.Announcement:
                        req.Type = 0;
                        break;
                    case MailType.SystemMail:
                        req.Type = 1;
                        break;
                    case MailType.PlayerMail:
                        req.Type = 2;
                        break;
                }
                return req;
            }

            protected override void ProcessResponse(RspPack pack)
            {
                base.ProcessResponse(pack);
                var rsp = (RspMailPack.RspMailReceiveAll)pack;
                m_RewardIds = rsp.ids;
                m_RewardParams = rsp.values;
            }

            protected override void OnSuccess()
            {
                base.OnSuccess();

                #region mark mails as read
                // Rebuilt as a new list instead of removing while iterating MailList, which a
                // foreach would not allow.
                List<MailData> remainingMails = new List<MailData>();
                foreach (var mail in MailHub.Ins.MailList)
                {
                    // Only unread mail of the requested type changes. Read mail of that type and
                    // all mail of other types are kept as they are. Example: with two unread
                    // system mails, one Dispose and one OnTop, ReadAll(SystemMail) keeps the OnTop
                    // one as Read and drops the other.
                    if (mail.Type == m_Type && mail.State == MailState.UnRead)
                    {
                        mail.State = MailState.Read;
                        // Read mails of this type that dispose on read are left out, so they leave
                        // the list.
                        if (mail.ReadBehaviour != MailReadBehivour.Dispose)
                        {
                            remainingMails.Add(mail);
                        }
                    }
                    else
                    {
                        remainingMails.Add(mail);
                    }
                }
                #endregion

                #region process rewards

                // A null id array means nothing to grant. m_RewardParams must be at least as long
                // as m_RewardIds, or indexing it throws.
                if (m_RewardIds != null)
                {
                    for (int k = 0; k < m_RewardIds.Length; ++k)
                    {
                        Player.Ins.Asset.Add(m_RewardIds[k], m_RewardParams[k], "{0} {1} send:{2}");
                    }
                }
	 
				#endregion

                // The list is swapped for a new instance, so references obtained earlier from
                // MailList keep the old list.
                MailHub.Ins._MailList = remainingMails;
                MailHub.Ins._MailList.Sort(new MailData.Comparator());

                TaskHub.Ins.CheckDailyTaskCompleted();
            }

            protected override void MockResponse()
            {
                base.MockResponse();

                // Collects attachments of every mail of this type, not only unread ones, in mail
                // order and then attachment order. Singleton models carry their count; other
                // models get a fresh unique instance id as the parameter. Example: a mail with ids
                // [A, B], where A is singleton with count 3, adds params [3, newId].
                List<int> ids = new List<int>();
                List<int> parms = new List<int>();
                foreach (var mail in MailHub.Ins.MailList)
                {
                    if (mail.Type == m_Type)
                    {
                        for (int k = 0; k < mail.RewardId.Count; ++k)
                        {
                            var m = ModelHub.Ins.GetModel<IBaseModel>(mail.RewardId[k]);
                            if (m.Singleton)
                            {
                                ids.Add(mail.RewardId[k]);
                                parms.Add(mail.RewardCount[k]);
                            }
                            else
                            {
                                ids.Add(mail.RewardId[k]);
                                parms.Add(DataSim.MockServer.Ins.GetUniqueInsId());
                            }
                        }
                    }
                }
                // These arrays are always non-null here, though empty when no mail of the type has
                // attachments.
                m_RewardIds = ids.ToArray();
                m_RewardParams = parms.ToArray();
                // Keeps the mock server's own mail records in step with the local read.
                DataSim.MockServer.Ins.ReadAll();
            }
        }

        /// <summary>
        /// Replaces the whole mailbox with the server's list.
        /// </summary>
        public class SyncData : QsSyncOperation
        {
            /// <summary>
            /// checkData goes to the base sync operation and defaults to false.
            /// </summary>
            public SyncData(bool checkData = false)
                : base(checkData)
            {
                _ModID = 106;
                _ReqID = 14001;
                _RspID = 44001;
            }

            protected override void ProcessResponse(RspPack pack)
            {
                base.ProcessResponse(pack);
                var rsp = (RspMailPack.RspMailSyncData)pack;

                // The limits are taken from the response before the list is rebuilt.
                MailHub.Ins.KeyAcceptPerDay = rsp.KeyAcceptPerDay;
                MailHub.Ins.KeyAcceptNumLimit = rsp.KeyAcceptNumLimit;

                // Cleared in place, so the list instance stays the same one references already
                // point to.
                MailHub.Ins.MailList.Clear();
                foreach (var raw in rsp.allMails)
                {
                    MailData md = new MailData();
                    md.Id = raw.Id;
                    md.Sender = raw.SenderName;
                    md.Title = raw.Title;
                    md.Content = raw.Content;

                    // Codes outside the known ranges leave the field at its enum default.
                    switch (raw.Type)
                    {
                        case 0:
                            md.Type = MailType.Announcement;
                            break;
                        case 1:
                            md.Type = MailType.SystemMail;
                            break;
                        case 2:
                            md.Type = MailType.PlayerMail;
                            break;
                        default:
                            break;
                    }

                    md.DeliverTime = raw.DeliverTime;
                    md.DisposeTime = raw.DisposeTime;

                    switch (raw.ReadBehaviour)
                    {
                        case 0:
                            md.ReadBehaviour = MailReadBehivour.Dispose;
                            break;
                        case 1:
                            md.ReadBehaviour = MailReadBehivour.OnTop;
                            break;
                        case 2:
                            md.ReadBehaviour = MailReadBehivour.OnBottom;
                            break;
                        case 3:
                            md.ReadBehaviour = MailReadBehivour.KeepPos;
                            break;
                        default:
                            break;
                    }

                    switch (raw.MailState)
                    {
                        case 0:
                            md.State = MailState.UnRead;
                            break;
                        case 1:
                            md.State = MailState.Read;
                            break;
                        default:
                            break;
                    }

                    // Attachment ids and counts are appended in server order; RewardId[k] pairs
                    // with RewardCount[k] only when both arrays have the same length.
                    md.RewardId.AddRange(raw.AttachmentId);
                    md.RewardCount.AddRange(raw.AttachmentCnt);
                    MailHub.Ins.MailList.Add(md);
                }
            }

            protected override void OnSuccess()
            {
                base.OnSuccess();
                // Sorted on success rather than per mail, so the list is ordered only after all
                // mails are added.
                MailHub.Ins.MailList.Sort(new MailData.Comparator());
            }

            protected override void MockResponse()
            {
                base.MockResponse();
                // Each mock mail is wrapped in a new MailData via the copy constructor, so its
                // reward lists are separate and later edits to MailList entries do not reach the
                // mock server's records.
                MailHub.Ins.MailList.Clear();
                foreach (var m in DataSim.MockServer.Ins.GetMailList())
                {
                    MailHub.Ins.MailList.Add(new MailData(m));
                }
            }
        }
    }
}
