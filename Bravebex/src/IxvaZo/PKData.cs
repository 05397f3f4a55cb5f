/*
 * A singleton holds PvP arena definitions and the player's match records, and OppoMatch runs one
 * matchmaking request against a chosen arena. A match runs in order: CanExecute checks arena
 * entry, PrepareRequest fills the request, ProcessResponse reads the result, and OnSuccess charges
 * entry and stores the record. Records is shared state that successful matches append to and Reset
 * empties. The two static factories build players with fixed knight stats.
 */
namespace IxvaZo
{
    using System.Collections.Generic;
    using System.Linq;
    using DataSim;

    public class PKData
    {
        public List<PKArena> Arenas = new List<PKArena>();
        /// <summary>
        /// Grows by one entry per successful OppoMatch; Reset clears only this list and leaves
        /// Arenas loaded.
        /// </summary>
        public List<PKRecord> Records = new List<PKRecord>();

        public PKData()
        {
        }

        private static readonly PKData instance = new PKData();
        public static PKData Ins { get { return instance; } }
        public PKArena GetArenaById(int id)
        {
            // Linear search that returns the first arena with a matching QsID, so with duplicate
            // IDs the earliest wins; returns null when none matches.
            return Arenas.FirstOrDefault(x => x.QsID == id);
        }

        public void Reset()
        {
            Records.Clear();
        }

        /// <summary>
        /// Only the nickname comes from live player data; both knights are identical fixed values:
        /// 1000 life, 100 max power, 150 base attack, level 0, and PetId -1.
        /// </summary>
        public static PKPlayer GetMyAllKnights()
        {
            PKPlayer player = new PKPlayer();
            player.nickName = Player.Ins.NickName;
            player.records = new PKRecord();
            PKKnightData knight = new PKKnightData();
            knight.Ability = 0;
            knight.PortaitId = 0;
            knight.PetId = -1;
            knight.LifeMax = 1000;
            knight.LifeCur = 1000;
            knight.PowerCur = 0;
            knight.PowerMax = 100;
            knight.BaseAttack = 150;
            knight.Level = 0;

            PKKnightData knight2 = new PKKnightData();
            knight2.Ability = 0;
            knight2.PortaitId = 0;
            knight2.PetId = -1;
            knight2.LifeMax = 1000;
            knight2.LifeCur = 1000;
            knight2.PowerCur = 0;
            knight2.PowerMax = 100;
            knight2.BaseAttack = 150;
            knight2.Level = 0;

            player.knights.Add(knight);
            player.knights.Add(knight2);
            return player;
        }


        /// <summary>
        /// Same shape as GetMyAllKnights but with a fixed nickname and ten times the life, 10000
        /// per knight, so this side outlasts the other at equal attack.
        /// </summary>
        public static PKPlayer GetOpponentPlayer()
        {
            PKPlayer player = new PKPlayer();
            player.nickName = "Test";
            player.records = new PKRecord();
            PKKnightData knight = new PKKnightData();
            knight.Ability = 0;
            knight.PortaitId = 0;
            knight.PetId = -1;
            knight.LifeMax = 10000;
            knight.LifeCur = 10000;
            knight.PowerCur = 0;
            knight.PowerMax = 100;
            knight.BaseAttack = 150;
            knight.Level = 0;

            PKKnightData knight2 = new PKKnightData();
            knight2.Ability = 0;
            knight2.PortaitId = 0;
            knight2.PetId = -1;
            knight2.LifeMax = 10000;
            knight2.LifeCur = 10000;
            knight2.PowerCur = 0;
            knight2.PowerMax = 100;
            knight2.BaseAttack = 150;
            knight2.Level = 0;

            player.knights.Add(knight);
            player.knights.Add(knight2);
            return player;
        }

        #region Nested

        public class OppoMatch : QsNetOperation
        {
            public readonly PKArena Arena;

            public OppoMatch(PKArena arena)
            {
                Arena = arena;
                _ModID = 117;
                _ReqID = 25001;
                _RspID = 55001;
                _TimeOut = 15;
                MockMinResponseTime = 3;
                MockMaxResponseTime = 15;
            }

            public bool Succeed { get; protected set; }
            public PKRecord Record { get; protected set; }

            public override bool CanExecute()
            {
                if (!base.CanExecute()) return false;
                // The arena's entry check becomes the error code, and execution proceeds only when
                // Result then reports all right, so a refused entry stops the request before it is
                // sent.
                _ErrCode = Arena.TryEnter();
                return Result.IsAllRight;
            }

            protected override ReqPack PrepareRequest()
            {
                // The cast throws InvalidCastException if the base returns a different pack type
                // for this request ID.
                ReqPvpPack.ReqMatch req = (ReqPvpPack.ReqMatch)base.PrepareRequest();
                req.ArenaId = Arena.QsID;
                // A fractional ability is truncated toward zero by the int cast; for example,
                // 1234.9 is sent as 1234.
                req.Ability = (int)Player.Ins.Asset.ActiveKnight.FinalAbility;
                req.ScoreGain = Player.Ins.Asset.ActiveKnight.FinalScoreGain;
                return req;
            }

            protected override void ProcessResponse(RspPack pack)
            {
                base.ProcessResponse(pack);
                RspPvpPack.RspMatch rsp = (RspPvpPack.RspMatch)pack;
                // Only a result of exactly 1 counts as a match; any other value is treated as
                // failure.
                Succeed = rsp.Result == 1;
                if (Succeed)
                {
                    Record = new PKRecord();
                    Record.Assign(rsp.Rec);
                }
                else
                {
                    // A failed match leaves Record null, and OnSuccess neither charges the player
                    // nor adds it to Records.
                    Record = null;
                }
            }

            protected override void OnSuccess()
            {
                base.OnSuccess();
                // A reply that arrived but reported no match charges nothing and adds no record.
                if (!Succeed) return;
                // The ticket is used only when the player holds at least its full count. For
                // example, a ticket of count 1 with none owned falls through to deducting the fee.
                if (Arena.EnterTicket != null && Player.Ins.Asset.Exist(Arena.EnterTicket.Id, Arena.EnterTicket.Cnt))
                {
                    Player.Ins.Asset.Del(Arena.EnterTicket.Id, Arena.EnterTicket.Cnt, string.Empty);
                }
                else
                {
                    Player.Ins.Asset.Del(Arena.EnterFee.Id, Arena.EnterFee.Cnt, string.Empty);
                }

                PKData.Ins.Records.Add(Record);
            }

            protected override void MockRequest()
            {
                base.MockRequest();
            }

            protected override void MockResponse()
            {
                base.MockResponse();
            }
        }
	#endregion
    }

}
