/*
 * Keeps the PvP arena config and match records in one process-wide instance, and defines the
 * network operations that change them. OppoMatch checks entry through the arena's TryEnter and
 * sends the arena id with the active knight's stats. On a confirmed match it spends a ticket or
 * the fee and appends the new record. SyncRecords replaces the records with the server's list,
 * sorted newest first, while QueryResult and MarkAsRead find a record by RecordId, so it must be
 * loaded first. All operations but QueryResult have a mock path through DataSim.MockServer.
 */
namespace IxvaZo
{
    using System.Collections.Generic;
    using System.Linq;
    using System;

    /// <summary>
    /// An item id and count pair, used for fees, tickets and rewards.
    /// </summary>
    public class PvpFee
    {
        public int Id = 0;
        /// <summary>
        /// The field defaults are always replaced, since the only constructor sets both.
        /// </summary>
        public int Cnt = 1;
        public PvpFee(int id, int cnt) { Id = id; Cnt = cnt; }
    }

    /// <summary>
    /// An arena config row. EnterTicket may be null, in which case only EnterFee is checked and
    /// charged. WinReward is read by MarkAsRead on a win.
    /// </summary>
    public class PvpArena : SystemData
    {
        public string UISpriteSmall;

        public PvpFee EnterFee;
        public PvpFee EnterTicket;
        public PvpFee WinReward;

        public TimeSpan StartTime;
        public TimeSpan EndTime;

        public int BattleFieldId = 0;

        public PvpArena(int id) : base(id, QsType.PvpArena) { }

        /// <summary>
        /// Open when StartTime &lt;= server time of day &lt; EndTime; an end before the start never
        /// opens, and "$" rows span 00:00 up to 24:00.
        /// </summary>
        public bool IsTimeValid()
        {
            // The time of day comes from QsTimeUtil's server timestamp converted to a server date.
            DateTime now = QsTimeUtil.StampToServerDate(QsTimeUtil.ServerTimeStamp);
            TimeSpan time = now.TimeOfDay;
            // The end is exclusive: with 09:00 to 21:00, 20:59 is open and 21:00 is closed.
            if (StartTime <= time && time < EndTime)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Error 1 means not enough fee, with iCode set to the fee id; error 3 means closed, with
        /// iCode set to the arena id. A held ticket skips the fee check.
        /// </summary>
        public QsError TryEnter()
        {
            // Starts as no error. The fee check runs before the time check, so a player short of
            // the fee at a closed arena gets the fee error.
            QsError result = new QsError();
            if (EnterTicket == null || !Player.Ins.Asset.Exist(EnterTicket.Id, EnterTicket.Cnt))
            {
                // EnterFee must be non-null here; the loader only logs a missing fee.
                if (!Player.Ins.Asset.Exist(EnterFee.Id, EnterFee.Cnt))
                {
                    // The fee item id goes in iCode, so Description's placeholder shows the name
                    // found for that item.
                    result.SetError(ECode.NOT_ENOUGH, EnterFee.Id, 1);
                    return result;
                }
            }
            if (!IsTimeValid())
            {
                // Here iCode holds the arena id, so ICodeDesc searches its lookups with the arena
                // id and falls back to the raw number.
                result.SetError(ECode.NO_QUALIFICATION, QsID, 5);
                return result;
            }
            return result;
        }
    }

    /// <summary>
    /// A display snapshot of one side of a match. The level fields default to 1 and vipLevel to 0
    /// when nothing sets them.
    /// </summary>
    public class PvpPlayer
    {
        public string NickName;
        public int PortraitId;
        public int Ability;
        public int KnightId;
        public int PetId;
        public float ScoreGain;
        public int vipLevel = 0;
        public int KnightLv = 1;
        public int KnightStarLv = 1;
        public int PetLv = 1;
        public int PetStarLv = 1;

        public PvpPlayer()
        {
        }

        /// <summary>
        /// Snapshot of the active knight and pet; PetId is -1 when there is no active pet, and the
        /// pet levels keep their default of 1.
        /// </summary>
        public static PvpPlayer GetMyCurrentInfo()
        {
            PvpPlayer player = new PvpPlayer();
            player.NickName = Player.Ins.NickName;
            player.PortraitId = Player.Ins.PortraitId;
            // ActiveKnight is read without a null check, so an active knight must exist before
            // this is called.
            KnightData knight = Player.Ins.Asset.ActiveKnight;
            player.Ability = (int)knight.FinalAbility;
            player.ScoreGain = knight.FinalScoreGain;
            player.KnightId = knight.ProtoID;
            player.KnightLv = knight.LevelNumber;
            player.KnightStarLv = knight.StarLevelNumber;

            if (Player.Ins.Asset.ActivePet != null)
            {
                PetData pet = Player.Ins.Asset.ActivePet;
                player.PetId = pet.ProtoID;
                player.PetLv = pet.LevelNumber;
                player.PetStarLv = pet.StarLevelNumber;
            }
            else
            {
                player.PetId = -1;
            }
            player.vipLevel = Player.Ins.VipLevel;
            return player;
        }
    }

    /// <summary>
    /// A single match result with both sides' stats; State moves InProgress, then PendingView, then
    /// Viewed.
    /// </summary>
    public class PvpRecord
    {
        /// <summary>
        /// The numeric values are the server's state codes, mapped one to one in Assign.
        /// </summary>
        public enum EState
        {
            InProgress = 0,
            PendingView = 1,
            Viewed = 2,
        }

        /// <summary>
        /// The key that QueryResult and MarkAsRead use to find a record in PvpData.Records.
        /// </summary>
        public int RecordId;
        public EState State;
        public int TimeStamp; // sec
        public int ArenaId;
        public int Result; // 1 = Win

        public int MyPortraitId;
        public int MyScore;
        public int MyAbility;
        public int MyKnightId;
        public int MyPetId;
        public float MyScoreGain;
        public int MyvipLevel=0;

        public string OpNickName;
        public string OpPortraitUrl;
        public int OpPortraitId;
        public int OpScore;
        public int OpAbility;
        public int OpKnightId;
        public int OpPetId;
        public float OpScoreGain;
        public int OpvipLevel=0;

        public PvpRecord()
        {
        }

        /// <summary>
        /// Copies every field. A new field has to be added here and in Assign to survive both mock
        /// sync and server updates.
        /// </summary>
        public PvpRecord(PvpRecord copy)
        {
            RecordId = copy.RecordId;
            State = copy.State;
            TimeStamp = copy.TimeStamp;
            ArenaId = copy.ArenaId;
            Result = copy.Result;

            MyPortraitId = copy.MyPortraitId;
            MyScore = copy.MyScore;
            MyAbility = copy.MyAbility;
            MyKnightId = copy.MyKnightId;
            MyPetId = copy.MyPetId;
            MyScoreGain = copy.MyScoreGain;
            MyvipLevel = copy.MyvipLevel;

            OpNickName = copy.OpNickName;
            OpPortraitUrl = copy.OpPortraitUrl;
            OpPortraitId = copy.OpPortraitId;
            OpScore = copy.OpScore;
            OpAbility = copy.OpAbility;
            OpKnightId = copy.OpKnightId;
            OpPetId = copy.OpPetId;
            OpScoreGain = copy.OpScoreGain;
            OpvipLevel = copy.OpvipLevel;
        }

        /// <summary>
        /// Maps the server record onto this one, including the Oppo-named fields, and OppoMatch,
        /// SyncRecords and QueryResult all fill records through it. On a fresh record, a state of,
        /// say, 7 leaves the default InProgress. On an existing record it keeps the earlier state.
        /// </summary>
        public void Assign(RspPvpPack.Record r)
        {
            RecordId = r.RecordId;
            // A state outside 0 to 2 leaves State unchanged.
            switch (r.State)
            {
                case 0: State = EState.InProgress; break;
                case 1: State = EState.PendingView; break;
                case 2: State = EState.Viewed; break;
            }
            TimeStamp = r.TimeStamp;
            ArenaId = r.ArenaId;
            Result = r.Result;

            MyPortraitId = r.MyPortraitId;
            MyScore = r.MyScore;
            MyAbility = r.MyAbility;
            MyKnightId = r.MyKnightId;
            MyPetId = r.MyPetId;
            MyScoreGain = r.MyScoreGain;
            MyvipLevel = r.MyVipLevel;

            OpNickName = r.OppoNickName;
            OpPortraitUrl = r.OppoPortraitUrl;
            OpPortraitId = r.OppoPortraitId;
            OpScore = r.OppoScore;
            OpAbility = r.OppoAbility;
            OpKnightId = r.OppoKnightId;
            OpPetId = r.OppoPetId;
            OpScoreGain = r.OppoScoreGain;
            OpvipLevel = r.OppoVipLevel;
        }

        /// <summary>
        /// The nickname comes from the current player, not the record, so a rename shows the new
        /// name.
        /// </summary>
        public PvpPlayer GetMyInfo()
        {
            // The record stores no levels, so KnightLv, KnightStarLv, PetLv and PetStarLv stay at
            // their default of 1 here and in GetOppoInfo.
            return new PvpPlayer()
            {
                NickName = Player.Ins.NickName,
                PortraitId = MyPortraitId,
                Ability = MyAbility,
                KnightId = MyKnightId,
                PetId = MyPetId,
                ScoreGain = MyScoreGain,
                vipLevel = MyvipLevel
            };
        }

        public PvpPlayer GetOppoInfo()
        {
            return new PvpPlayer()
            {
                NickName = OpNickName,
                PortraitId = OpPortraitId,
                Ability = OpAbility,
                KnightId = OpKnightId,
                PetId = OpPetId,
                ScoreGain = OpScoreGain,
                vipLevel = OpvipLevel
            };
        }
    }

    public class PvpData
    {
        public List<PvpArena> Arenas = new List<PvpArena>();
        public List<PvpRecord> Records = new List<PvpRecord>();

        public PvpData()
        {
        }

        /// <summary>
        /// Created once by the static initializer, and every operation here reads and writes this
        /// one instance.
        /// </summary>
        private static readonly PvpData instance = new PvpData();
        public static PvpData Ins { get { return instance; } }

        /// <summary>
        /// Searches in order and returns the first arena with a matching id, or null when none
        /// matches.
        /// </summary>
        public PvpArena GetArenaById(int id)
        {
            return Arenas.FirstOrDefault(x => x.QsID == id);
        }

        /// <summary>
        /// Clears only the records and leaves the arena config loaded.
        /// </summary>
        public void Reset()
        {
            Records.Clear();
        }

        #region Nested

        /// <summary>
        /// Sends a match request; _Idempotent marks it for the network layer as safe to repeat.
        /// </summary>
        public class OppoMatch : QsNetOperation
        {
            public readonly PvpArena Arena;

            public OppoMatch(PvpArena arena)
            {
                Arena = arena;
                // All operations in this file use module 117, pairing request ids 25001 to 25005
                // with responses 55001 to 55005.
                _ModID = 117;
                _ReqID = 25001;
                _RspID = 55001;
                _TimeOut = 15;
                MockMinResponseTime = 3;
                MockMaxResponseTime = 15;
                _Idempotent = true;
            }

            public bool Succeed { get; protected set; }
            public PvpRecord Record { get; protected set; }

            /// <summary>
            /// The entry check runs before anything is sent. A player without a ticket or the fee,
            /// or outside opening hours, never reaches the server.
            /// </summary>
            public override bool CanExecute()
            {
                if (!base.CanExecute()) return false;
                _ErrCode = Arena.TryEnter();
                return Result.IsAllRight;
            }

            protected override ReqPack PrepareRequest()
            {
                // The cast relies on the base class building a ReqMatch for these ids.
                // FinalAbility is narrowed to int, while ScoreGain is sent as is.
                ReqPvpPack.ReqMatch req = (ReqPvpPack.ReqMatch)base.PrepareRequest();
                req.ArenaId = Arena.QsID;
                req.Ability = (int)Player.Ins.Asset.ActiveKnight.FinalAbility;
                req.ScoreGain = Player.Ins.Asset.ActiveKnight.FinalScoreGain;
                return req;
            }

            protected override void ProcessResponse(RspPack pack)
            {
                base.ProcessResponse(pack);
                RspPvpPack.RspMatch rsp = (RspPvpPack.RspMatch)pack;
                // Only Result 1 counts as a match; any other value leaves Record null.
                Succeed = rsp.Result == 1;
                if (Succeed)
                {
                    Record = new PvpRecord();
                    Record.Assign(rsp.Rec);
                }
                else
                {
                    Record = null;
                }
            }

            /// <summary>
            /// Charging waits until the server confirms the match, so a failed match spends
            /// nothing. The ticket test is repeated at charge time, so if the ticket count dropped
            /// since CanExecute, the fee is taken instead.
            /// </summary>
            protected override void OnSuccess()
            {
                base.OnSuccess();
                if (!Succeed) return;
                // Ticket first, else fee, the same order TryEnter checked, so the charge matches
                // what passed the check.
                if (Arena.EnterTicket != null && Player.Ins.Asset.Exist(Arena.EnterTicket.Id, Arena.EnterTicket.Cnt))
                {                  
                    Player.Ins.Asset.Del(Arena.EnterTicket.Id, Arena.EnterTicket.Cnt, "PvP Match");
                }
                else
                {
                    Player.Ins.Asset.Del(Arena.EnterFee.Id, Arena.EnterFee.Cnt, "PvP Match");
                }

                // Only a successful match reaches here, so Record is set before it is added.
                PvpData.Ins.Records.Add(Record);
            }

            protected override void MockRequest()
            {
                base.MockRequest();
                // The mock server starts matching for this arena, and MockResponse later collects
                // the outcome with EndMatching.
                DataSim.MockServer.Ins.BeginMatching(Arena);
            }

            protected override void MockResponse()
            {
                base.MockResponse();
                Record = DataSim.MockServer.Ins.EndMatching();
                // In mock mode, success means MockServer returned a record.
                Succeed = Record != null;
            }
        }

        /// <summary>
        /// Has no CanExecute override, so no local check precedes the request. It never touches
        /// Records or the player's assets.
        /// </summary>
        public class MatchCancel : QsNetOperation
        {
            public PvpArena Arena;

            public MatchCancel(PvpArena arena)
            {
                Arena = arena;
                _ModID = 117;
                _ReqID = 25002;
                _RspID = 55002;
            }

            /// <summary>
            /// Set from the response's Result in live mode and from MockServer in mock mode.
            /// </summary>
            public bool CancelSucceed { get; protected set; }

            protected override ReqPack PrepareRequest()
            {
                ReqPvpPack.ReqMatchCancel req = (ReqPvpPack.ReqMatchCancel)base.PrepareRequest();
                req.ArenaId = Arena.QsID;
                return req;
            }

            protected override void ProcessResponse(RspPack pack)
            {
                base.ProcessResponse(pack);
                RspPvpPack.RspMatchCancel rsp = (RspPvpPack.RspMatchCancel)pack;
                // Result 1 means the server cancelled the match; any other value means the cancel
                // failed.
                CancelSucceed = rsp.Result == 1;
            }

            protected override void OnSuccess()
            {
                base.OnSuccess();
            }

            protected override void MockResponse()
            {
                base.MockResponse();
                // In mock mode the outcome is whatever CancelMatching reports for this arena.
                CancelSucceed = DataSim.MockServer.Ins.CancelMatching(Arena);
            }
        }

        public class SyncRecords : QsSyncOperation
        {
            public SyncRecords(bool checkData = false) : base(checkData)
            {
                _ModID = 117;
                _ReqID = 25003;
                _RspID = 55003;
            }

            protected override void ProcessResponse(RspPack pack)
            {
                base.ProcessResponse(pack);
                RspPvpPack.RspSyncRecords rsp = (RspPvpPack.RspSyncRecords)pack;
                // Replaces the whole local list with the server's list, so local-only records are
                // lost.
                PvpData.Ins.Records.Clear();
                // Each server record becomes a new PvpRecord through Assign, in the server's order
                // until OnSuccess sorts them.
                foreach (var r in rsp.Records)
                {
                    PvpRecord p = new PvpRecord();
                    p.Assign(r);
                    PvpData.Ins.Records.Add(p);
                }
            }

            /// <summary>
            /// List.Sort is not stable, so records with equal timestamps may change their relative
            /// order.
            /// </summary>
            protected override void OnSuccess()
            {
                base.OnSuccess();
                // Sorts newest first by negating the comparison, e.g. timestamps 100, 300, 200
                // give 300, 200, 100.
                PvpData.Ins.Records.Sort((t0, t1) => { return -t0.TimeStamp.CompareTo(t1.TimeStamp); });
            }

            /// <summary>
            /// Does not call base, and copies the mock records so later edits leave the mock store
            /// unchanged.
            /// </summary>
            protected override void MockResponse()
            {
                // Clears first, as ProcessResponse does, so repeated syncs do not duplicate
                // records.
                PvpData.Ins.Records.Clear();
                foreach (var r in DataSim.MockServer.Ins.PvpRecords)
                {
                    PvpRecord p = new PvpRecord(r);
                    PvpData.Ins.Records.Add(p);
                }
            }
        }

        /// <summary>
        /// Refreshes one record already held locally with the server's copy, and has no mock
        /// override.
        /// </summary>
        public class QueryResult : QsNetOperation
        {
            public readonly int RecordId;

            public QueryResult(int rId)
            {
                RecordId = rId;

                _ModID = 117;
                _ReqID = 25004;
                _RspID = 55004;
            }

            public override bool CanExecute()
            {
                if (!base.CanExecute()) return false;
                // Error 11 when the record is not held locally; ProcessResponse depends on finding
                // it.
                if (PvpData.Ins.Records.Find(x => x.RecordId == RecordId) == null)
                {
                    Result.SetError(ECode.CLIENT_UNKNOWN);
                    return false;
                }
                return true;
            }

            protected override ReqPack PrepareRequest()
            {
                ReqPvpPack.ReqQueryResult req = (ReqPvpPack.ReqQueryResult)base.PrepareRequest();
                req.RecordId = RecordId;
                return req;
            }

            protected override void ProcessResponse(RspPack pack)
            {
                base.ProcessResponse(pack);
                RspPvpPack.RspQueryResult rsp = (RspPvpPack.RspQueryResult)pack;
                // Find returns the first record with this id, so with duplicate ids only the first
                // is refreshed. The whole record, State included, is overwritten.
                PvpRecord p = PvpData.Ins.Records.Find(x => x.RecordId == RecordId);
                p.Assign(rsp.Rec);
            }
        }

        public class MarkAsRead : QsNetOperation
        {
            public readonly int RecordId;

            public MarkAsRead(int rId)
            {
                RecordId = rId;

                _ModID = 117;
                _ReqID = 25005;
                _RspID = 55005;
            }

            public override bool CanExecute()
            {
                // Only PendingView records can be claimed; error 11 means unknown record, error 19
                // means wrong state.
                if (!base.CanExecute()) return false;
                PvpRecord p = PvpData.Ins.Records.Find(x => x.RecordId == RecordId);
                if (p == null)
                {
                    Result.SetError(ECode.CLIENT_UNKNOWN);
                }
                else if (p.State != PvpRecord.EState.PendingView)
                {
                    Result.SetError(ECode.BATTLE_RECORD_MISMATCH);
                }
                // Both failure branches set Result and fall through, so this single return reports
                // either of them.
                return Result.IsAllRight;
            }

            protected override ReqPack PrepareRequest()
            {
                ReqPvpPack.ReqReceiveAwards req = (ReqPvpPack.ReqReceiveAwards)base.PrepareRequest();
                req.RecordId = RecordId;
                return req;
            }

            protected override void OnSuccess()
            {
                base.OnSuccess();
                // State becomes Viewed before the reward check, so the record is marked read
                // whether it was a win or not.
                PvpRecord p = PvpData.Ins.Records.Find(x => x.RecordId == RecordId);
                // The reward is granted only for a win (Result 1), from the arena's WinReward; the
                // arena must still be loaded.
                p.State = PvpRecord.EState.Viewed;
                if (p.Result == 1)
                {
                    PvpArena arena = PvpData.Ins.GetArenaById(p.ArenaId);
                    // For example, a won record in an arena whose WinReward is (id 200, count 3)
                    // adds three of item 200, tagged "PvP Win".
                    Player.Ins.Asset.Add(arena.WinReward.Id, arena.WinReward.Cnt, "PvP Win");
                }
            }

            protected override void MockResponse()
            {
                base.MockResponse();
                // Mock mode updates the record's state in MockServer's own store.
                DataSim.MockServer.Ins.MarkPvpRecordAsRead(RecordId);
            }
        }
        #endregion
    }
}
