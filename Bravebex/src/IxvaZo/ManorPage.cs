/*
 * Holds the client-side state for sign-in gifts and the main-line gift, and the network operations
 * that fill and claim them. GiftDataHub is a shared singleton: SyncData overwrites its counters,
 * gift list, next-sync time and main-line gift from the server, and each TakeGift operation
 * credits rewards to the player and then updates the hub. Sign-in gift states are never read from
 * the server; they are derived from the delivered and received counters by BuildSignGiftState.
 * That method must run after every change to the counters or the list. Each operation has a
 * MockResponse path that drives DataSim.MockServer instead of the network.
 */
using UnityEngine;
using System.Collections.Generic;
using FendaTix;

namespace IxvaZo
{
    /// <summary>
    /// One entry in the sign-in gift list; State is derived by GiftDataHub from its position in the
    /// list, not received from the server.
    /// </summary>
    public class SignGiftData
    {
        public int RewardId;
        public int RewardCnt;
        public int CntMulti;    
        public GiftState State;

        public SignGiftData()
        { }

        /// <summary>
        /// Copies only the reward fields, so State stays at its default until
        /// GiftDataHub.BuildSignGiftState runs, as the mock sync does right after copying.
        /// </summary>
        public SignGiftData(SignGiftData copy)
        {
            RewardId = copy.RewardId;
            RewardCnt = copy.RewardCnt;
            CntMulti = copy.CntMulti;
        }

        /// <summary>
        /// True only when CntMulti is exactly 2, so a multiplier of 3 reads as false.
        /// </summary>
        public bool DoubleCnt { get { return CntMulti == 2; } }

        #region Operation

        /// <summary>
        /// Claims the next sign-in gift; the module, request and response ids route the packet and
        /// its reply.
        /// </summary>
        public class TakeGift : QsNetOperation
        {
            SignGiftData m_SignGift;

            int[] m_RewardIds;
            int[] m_RewardParams;

            public TakeGift(SignGiftData data)
            {
                m_SignGift = data;
                _ModID = 111;
                _ReqID = 19002;
                _RspID = 49002;
            }

            protected override ReqPack PrepareRequest()
            {
                // No gift index or other field is set, so the request goes out as the base
                // operation built it.
                var pack = (ReqSignInPack.ReqSignInTakeGift)(base.PrepareRequest());
                return pack;
            }

            protected override void ProcessResponse(RspPack pack)
            {
                base.ProcessResponse(pack);

                var rsp = (RspSignInPack.RspSignInTakeGift)pack;

                // The ids and values arrays are index-aligned pairs that OnSuccess consumes
                // together.
                m_RewardIds = rsp.ids;
                m_RewardParams = rsp.values;
            }

            protected override void OnSuccess()
            {
                base.OnSuccess();
                if (m_RewardIds != null)
                {
                    // The loop runs over the ids length, so the values array must be at least as
                    // long or indexing it throws.
                    for (int i = 0; i < m_RewardIds.Length; i++)
                    {
                        // Only reward id 10002 gets the "Checkin" source tag; every other reward
                        // is credited with an empty source.
                        string source = m_RewardIds[i] == 10002 ? "Checkin" : string.Empty;
                        Player.Ins.Asset.Add(m_RewardIds[i], m_RewardParams[i], source);
                    }
                }

                // The hub is notified after the rewards are credited; this advances the received
                // counter by one and rebuilds every gift state.
                GiftDataHub.Ins.OnSignGiftTook();
            }

            protected override void MockResponse()
            {
                base.MockResponse();

                // The mock path always produces exactly one reward, built from the gift this
                // operation was created with.
                m_RewardIds = new int[1];
                m_RewardParams = new int[1];

                IBaseModel model = ModelHub.Ins.GetModel<IBaseModel>(m_SignGift.RewardId);
                // The param changes meaning with the model: for a singleton model a RewardCnt of
                // 50 gives param 50, while any other model gets a fresh unique instance id from
                // the mock server.
                if (model.Singleton)
                {
                    m_RewardIds[0] = m_SignGift.RewardId;
                    m_RewardParams[0] = m_SignGift.RewardCnt;
                }
                else
                {
                    m_RewardIds[0] = m_SignGift.RewardId;
                    m_RewardParams[0] = DataSim.MockServer.Ins.GetUniqueInsId();
                }

                // Advances the mock server's own sign-in state so that a later mock SyncData
                // reports this gift as taken.
                DataSim.MockServer.Ins.SignInTakeGift();
            }
        }

        #endregion
    }

    /// <summary>
    /// The current main-line gift; GiftDataHub holds one instance, or null once the server reports
    /// that no gift follows.
    /// </summary>
    public class MainLineGiftData
    {
        public int Id;
        public bool CanReceive;
        public List<RewardData> Rewards = new List<RewardData>();

        #region RewardData

        /// <summary>
        /// A reward id paired with its param, copied as-is from the server's parallel arrays.
        /// </summary>
        public class RewardData
        {
            public int Id;
            public int Param;
            public RewardData(int id, int par)
            {
                Id = id;
                Param = par;
            }
        }

        #endregion

        #region TakeGift

        /// <summary>
        /// Claims the current main-line gift; m_Rewards is public so callers can read what was
        /// granted once the operation succeeds.
        /// </summary>
        public class TakeGift : QsNetOperation
        {
            MainLineGiftData m_GiftData;
            public List<RewardData> m_Rewards;

            public TakeGift(MainLineGiftData data)
            {
                m_GiftData = data;
                _ModID = 111;
                _ReqID = 19003;
                _RspID = 49003;
            }

            public override bool CanExecute()
            {
                // The base checks run first, and the qualification check is reached only if they
                // pass.
                bool canExecute = base.CanExecute();
                if (!canExecute)
                {
                    return false;
                }

                // A null gift or one with CanReceive false fails locally with NO_QUALIFICATION,
                // and no request is sent.
                if (m_GiftData == null || !m_GiftData.CanReceive)
                {
                    Result.SetError(ECode.NO_QUALIFICATION, 9031, (int)E_ERR_ClientStatus_T.CS_FromClient);
                    canExecute = false;
                }

                return canExecute;
            }

            protected override ReqPack PrepareRequest()
            {
                var pack = (ReqSignInPack.ReqMainLineTakeGift)(base.PrepareRequest());
                // Only the gift id is sent to the server.
                pack.id = m_GiftData.Id;
                return pack;
            }

            protected override void ProcessResponse(RspPack pack)
            {
                base.ProcessResponse(pack);

                var rsp = (RspSignInPack.RspMainLineTakeGift)pack;

                m_Rewards = new List<RewardData>();
                // Rewards are built from CurRewardIds paired with CurRewardParams at the same
                // index.
                for (int i = 0; i < rsp.CurRewardIds.Length; i++)
                {
                    m_Rewards.Add(new RewardData(rsp.CurRewardIds[i], rsp.CurRewardParams[i]));
                }

                // The response carries the following gift, and the hub's existing object is
                // overwritten in place. Any reference to that object, including m_GiftData when it
                // is the same instance, then describes the next gift.
                if (rsp.nextMainLineGift != null)
                {
                    GiftDataHub.Ins.MainLineGift.Id = rsp.nextMainLineGift.GiftId;
                    GiftDataHub.Ins.MainLineGift.CanReceive = rsp.nextMainLineGift.CanReceive;
                    GiftDataHub.Ins.MainLineGift.Rewards.Clear();
                    for (int i = 0; i < rsp.nextMainLineGift.RewardIds.Length; i++)
                    {
                        RewardData rewardData = new RewardData(
                            rsp.nextMainLineGift.RewardIds[i],
                            rsp.nextMainLineGift.RewardParams[i]);
                        GiftDataHub.Ins.MainLineGift.Rewards.Add(rewardData);
                    }
                }
                else
                {
                    // A null next gift means there are no more main-line gifts, so readers of
                    // GiftDataHub.MainLineGift must handle null.
                    GiftDataHub.Ins.MainLineGift = null;
                }
            }

            protected override void OnSuccess()
            {
                base.OnSuccess();

                if( m_Rewards != null)
                {
                    foreach (var reward in m_Rewards)
                    {
                        // Every main-line reward is credited with the "Login reward" source tag.
                        Player.Ins.Asset.Add(reward.Id, reward.Param, "Login reward");
                    }
                }
                
                // Daily tasks are rechecked only after all rewards have been credited.
                TaskHub.Ins.CheckDailyTaskCompleted();
            }

            protected override void MockResponse()
            {
                // The reward list is copied before the mock server advances and the hub's gift is
                // replaced, so the granted rewards remain the ones that were claimed.
                m_Rewards = new List<RewardData>(m_GiftData.Rewards);
                DataSim.MockServer.Ins.TakeCurMainlineGift();
                GiftDataHub.Ins.MainLineGift = DataSim.MockServer.Ins.GetCurMainlineGift();
            }
        }

        #endregion
    }

    /// <summary>
    /// Process-wide singleton that stores the sign-in and main-line gift data shared by the
    /// operations.
    /// </summary>
    public class GiftDataHub
    {
        #region Singleton

        static readonly GiftDataHub instance = new GiftDataHub();
        public static GiftDataHub Ins
        {
            get { return instance; }
        }

        #endregion

        #region Sign Gifts

        /// <summary>
        /// Gifts at indices below SignGiftReceived count as received, and gifts from there up to
        /// SignGiftDelivered count as pending.
        /// </summary>
        public int SignGiftDelivered;
        public int SignGiftReceived;

        public List<SignGiftData> SignGifts = new List<SignGiftData>();

        public MainLineGiftData MainLineGift = new MainLineGiftData();

        /// <summary>
        /// Server timestamp before which SyncData.CanExecute refuses to run.
        /// </summary>
        public int NextSyncTime;

        /// <summary>
        /// Clears the sign-in data only; MainLineGift is left untouched.
        /// </summary>
        public void Reset()
        {
            SignGiftDelivered = 0;
            SignGiftReceived = 0;

            SignGifts.Clear();
            NextSyncTime = 0;
        }

        /// <summary>
        /// Example with five gifts, delivered 3 and received 1: the states become Received,
        /// Pending, Pending, InActive, InActive. After OnSignGiftTook, received is 2 and index 1
        /// becomes Received.
        /// </summary>
        void BuildSignGiftState()
        {
            for (int i = 0; i < SignGifts.Count; i++)
            {
                SignGiftData gift = SignGifts[i];
                if (i < GiftDataHub.Ins.SignGiftReceived)
                {
                    gift.State = GiftState.Received;
                }
                else if (i < GiftDataHub.Ins.SignGiftDelivered)
                {
                    gift.State = GiftState.Pending;
                }
                else
                {
                    gift.State = GiftState.InActive;
                }
            }
        }

        /// <summary>
        /// Assumes the gift that was taken is the first pending one, which is the one right after
        /// the received gifts.
        /// </summary>
        public void OnSignGiftTook()
        {
            ++SignGiftReceived;
            BuildSignGiftState();
        }

        #endregion

        #region Operation

        /// <summary>
        /// Pulls the sign-in counters, gift list and main-line gift from the server and replaces
        /// the hub's copies.
        /// </summary>
        public class SyncData : QsSyncOperation
        {
            public SyncData(bool checkData) : base (checkData)
            {
                _ModID = 111;
                _ReqID = 19001;
                _RspID = 49001;
            }

            public override bool CanExecute()
            {
                // Throttles syncing: the operation cannot execute until server time reaches
                // NextSyncTime.
                if (QsTimeUtil.ServerTimeStamp < GiftDataHub.Ins.NextSyncTime)
                {
                    return false;
                }
                return base.CanExecute();
            }

            protected override void ProcessResponse(RspPack pack)
            {
                base.ProcessResponse(pack);

                var rsp = (RspSignInPack.RspSignInSyncData)pack;

                // In check mode the local counters must already equal the server's values before
                // they are overwritten.
                if (_CheckData)
                {
                    AssertEqual(GiftDataHub.Ins.SignGiftDelivered, rsp.NumDelivered);
                    AssertEqual(GiftDataHub.Ins.SignGiftReceived, rsp.NumReceived);
                }

                GiftDataHub.Ins.SignGiftDelivered = rsp.NumDelivered;
                GiftDataHub.Ins.SignGiftReceived = rsp.NumReceived;

                GiftDataHub.Ins.NextSyncTime = rsp.NextSyncTime;
                // If the server's next sync time is already in the past, the retry is pushed 30
                // seconds ahead so that CanExecute does not allow an immediate repeat.
                if (GiftDataHub.Ins.NextSyncTime < QsTimeUtil.ServerTimeStamp)
                {
                    GiftDataHub.Ins.NextSyncTime = QsTimeUtil.ServerTimeStamp + 30;
                    DataUtilities.LogWarning(string.Format("Refresh sign data FAIL. NextRefreshTime = {0}, CurrentServerTime = {1}",
                        rsp.NextSyncTime, QsTimeUtil.ServerTimeStamp));
                }
                else
                {
                    DataUtilities.Log(string.Format("Refresh sign data SUCCESS. NextRefreshTime = {0}, CurrentServerTime = {1}",
                        rsp.NextSyncTime, QsTimeUtil.ServerTimeStamp));
                }

                // The list is rebuilt before BuildSignGiftState runs, because the states depend on
                // the new counters and the new list together.
                GiftDataHub.Ins.SignGifts.Clear();
                foreach (var info in rsp.allSignIns)
                {
                    SignGiftData gift = new SignGiftData();
                    gift.RewardId = info.RewardId;
                    gift.RewardCnt = info.RewardCnt;
                    gift.CntMulti = info.CntMulti;
                    GiftDataHub.Ins.SignGifts.Add(gift);
                }
                GiftDataHub.Ins.BuildSignGiftState();

                if (rsp.curMainLineGift != null)
                {
                    // A previous sync or claim may have set MainLineGift to null, so it is
                    // recreated before being filled.
                    if (GiftDataHub.Ins.MainLineGift == null)
                    {
                        GiftDataHub.Ins.MainLineGift = new MainLineGiftData();
                    }
                    GiftDataHub.Ins.MainLineGift.Id = rsp.curMainLineGift.GiftId;
                    GiftDataHub.Ins.MainLineGift.CanReceive = rsp.curMainLineGift.CanReceive;
                    GiftDataHub.Ins.MainLineGift.Rewards.Clear();
                    for (int i = 0; i < rsp.curMainLineGift.RewardIds.Length; i++)
                    {
                        MainLineGiftData.RewardData rewardData = new MainLineGiftData.RewardData(
                            rsp.curMainLineGift.RewardIds[i],
                            rsp.curMainLineGift.RewardParams[i]);
                        GiftDataHub.Ins.MainLineGift.Rewards.Add(rewardData);
                    }
                }
                else
                {
                    GiftDataHub.Ins.MainLineGift = null;
                }
            }

            protected override void MockResponse()
            {
                base.MockResponse();

                GiftDataHub.Ins.SignGiftDelivered = DataSim.MockServer.Ins.SignInDelivered;
                GiftDataHub.Ins.SignGiftReceived = DataSim.MockServer.Ins.SignInRecievied;

                GiftDataHub.Ins.SignGifts.Clear();
                foreach (var gift in DataSim.MockServer.Ins.SignInGifts)
                {
                    GiftDataHub.Ins.SignGifts.Add(new SignGiftData(gift));
                }
                // The mock path schedules the next sync one day ahead.
                GiftDataHub.Ins.NextSyncTime = QsTimeUtil.ServerTimeStamp + 3600 * 24;
                GiftDataHub.Ins.BuildSignGiftState();

                // The mock server's current main-line gift replaces the hub's gift, and it may be
                // null.
                GiftDataHub.Ins.MainLineGift = DataSim.MockServer.Ins.GetCurMainlineGift();
            }

        }

        #endregion
    }
}
