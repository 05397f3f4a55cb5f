/*
 * Submits the result of the battle on the session's active field and applies its rewards locally.
 * The caller fills the public result and performance fields before execution, and PrepareRequest
 * copies them, plus the active knight's ability, into the upload pack. The reply supplies extra
 * treasure drops and, when the player's rank moved, details of the player who was overtaken.
 * OnSuccess credits coins, picked diamonds and treasures, updates the field records, adds to the
 * per-mode statistics and runs the daily-task check. MockResponse builds the same outputs from the
 * simulated server and from random contacts and models.
 */
using LitJson;
using FendaTix;
using System.Collections.Generic;

namespace IxvaZo
{
    public class OpBattleUpload : QsNetOperation
    {
        /// <summary>
        /// These are battle results set by the caller before execution and sent as they are.
        /// CoinGet and DiamondPicked are also credited locally on success.
        /// </summary>
        public int Stars;
        public int Score;
        public int BossKilled;
        public int BossMet;
        public int CoinGet;
        public int Distance;
        public int[] ChestsIds;
        public int DiamondPicked;

        /// <summary>
        /// Device and frame-rate figures that are copied into the pack's StatInfo. They play no
        /// part in rewards.
        /// </summary>
        public int ScreenWidth;
        public int ScreenHeight;
        public int MinFPS;
        public int MaxFPs;
        public int AvgFPS;
        public string MinFPScene = string.Empty;
        public float MinFpsKm;
        public int QualityGrade;

        public int BreakCount;
 
        /// <summary>
        /// Parallel arrays of extra drops from the reply or the mock: the id at index i goes with
        /// the count at index i.
        /// </summary>
        public int[] RspTreasureIds;
        public int[] RspTreasuerCount;

        /// <summary>
        /// Filled only when the reply reports a nonzero rank offset together with an overtaken
        /// player. Otherwise they keep their earlier values, so OverTaken stays null on a fresh
        /// instance.
        /// </summary>
        public int RankOffset;
        public int NewRank;
        public RankData OverTaken;

        public OpBattleUpload()
        {
            _ModID = ModelDefine_QS.Module_BattleModule;
            _ReqID = Game_Server_cs.ReqSubmitGameData;
            _RspID = Game_Server_cs.RspSubmitGameData;
        }

        public override bool CanExecute()
        {
            bool allow = base.CanExecute();
            if (!allow)
            {
                return allow;
            }
            // PrepareRequest and OnSuccess both dereference ActiveField, so an upload without one
            // is stopped here.
            if (Player.Ins.Session.ActiveField==null)
            {
                Result.SetError(ErrCode.ErrorCode.BattleNotMatch);
                DataUtilities.LogError("Battle record not match");
                allow = false;
            }
            return allow;
        }
        protected override ReqPack PrepareRequest()
        {
            ReqBattlePack.ReqUploadGameData reqPak = (ReqBattlePack.ReqUploadGameData)base.PrepareRequest();
            reqPak.SceneID = Player.Ins.Session.ActiveField.ProtoID;
            reqPak.Stars = Stars;
            reqPak.DiamondPicked = DiamondPicked;
            reqPak.ChestsPicked = ChestsIds;
            reqPak.Score = Score;
            reqPak.Coin = CoinGet;
            reqPak.Distance = Distance;
            reqPak.BreakCount = BreakCount;
            reqPak.BossKillCount = BossKilled;
            reqPak.BossMeetCount = BossMet;
            reqPak.Ability = (int)Player.Ins.Asset.ActiveKnight.FinalAbility;
            
            // StatInfo is assigned into rather than created here, so it must already exist on the
            // pack.
            reqPak.StatInfo.ScreenWidth = ScreenWidth;
            reqPak.StatInfo.ScreenHeight = ScreenHeight;
            reqPak.StatInfo.MinFPS = MinFPS;
            reqPak.StatInfo.MaxFPS = MaxFPs;
            reqPak.StatInfo.AvgFPS = AvgFPS;
            reqPak.StatInfo.MinFPScene = MinFPScene;
            reqPak.StatInfo.MinFpsKm = MinFpsKm;
            reqPak.StatInfo.QualityLevel = QualityGrade;

            return reqPak;
        }

        protected override void ProcessResponse(RspPack pack)
        {
            base.ProcessResponse(pack);
            RspBattlePack.RspUploadGameData rspPak = (RspBattlePack.RspUploadGameData)pack;
            RspTreasureIds = rspPak.TreasureIds;
            RspTreasuerCount = rspPak.TreasureCounts;

            // Rankings are flagged as changed on every reply, whether or not the rank moved.
            Player.Ins.Rankings.RankChanged = true;
            // A zero offset or a missing overtaken entry leaves the rank fields untouched.
            if (rspPak.rankOffset!=0 && rspPak.OverTaken!=null)
            {
                RankOffset = rspPak.rankOffset;
                NewRank = rspPak.newRank;
                OverTaken = new RankData();
                OverTaken.RoleID = rspPak.OverTaken.roleID;
                OverTaken.RoleName = rspPak.OverTaken.name;
                OverTaken.PortraitId = rspPak.OverTaken.pic;
                OverTaken.Rank = rspPak.OverTaken.rank;
                OverTaken.Score = rspPak.OverTaken.score;
                OverTaken.KnightId = rspPak.OverTaken.knightID;
                OverTaken.PetId = rspPak.OverTaken.petID;
                OverTaken.vipLevel = rspPak.OverTaken.vipLevel;
            }

        }

        protected override void MockResponse()
        {
            base.MockResponse();

            BattleField field = Player.Ins.Session.ActiveField;
            List<DataSim.MockServer.SvDrop> dropped = DataSim.MockServer.Ins.UploadBattleData
                (field.ProtoID, Stars, Score, BossKilled, CoinGet, Distance);
            RspTreasureIds = new int[dropped.Count];
            RspTreasuerCount = new int[dropped.Count];
            for (int i = 0; i < dropped.Count; i++)
            {
                RspTreasureIds[i] = dropped[i].Id;
                RspTreasuerCount[i] = dropped[i].Cnt;
            }
            // The mock always reports a 20-place climb to rank 1, past a random social contact
            // whose score is this run's score plus 100.
            RankOffset = 20;
            NewRank = 1;
            OverTaken = new RankData();
            // This needs at least one social contact: Range(0, 0) returns 0, and the index then
            // throws.
            int rand = UnityEngine.Random.Range(0, Player.Ins.SocialContacts.Count);
            OverTaken.RoleID = -1;
            OverTaken.RoleName = Player.Ins.SocialContacts[rand].NickName;
            OverTaken.Score = this.Score + 100;
            OverTaken.Rank = 2;
            OverTaken.PortraitId = 0;

            IList<KnightModel> knights = ModelHub.Ins.GetModels<KnightModel>();
            IList<PetModel> pets = ModelHub.Ins.GetModels<PetModel>();
            OverTaken.KnightId = knights[UnityEngine.Random.Range(0, knights.Count-1)].ProtoID;
            OverTaken.PetId = pets[UnityEngine.Random.Range(0, pets.Count-1)].ProtoID;
        }

        protected override void OnSuccess()
        {
            base.OnSuccess();

            // Coins are added with no source label, while diamonds are tagged with where they came
            // from.
            Player.Ins.Asset.Add(ModelDefine_QS.Prop_Coin, CoinGet, string.Empty);
            Player.Ins.Asset.Add(ModelDefine_QS.Prop_Diamond, DiamondPicked, "Pick up in a battle");
            for (int i = 0; i < RspTreasureIds.Length; i++)
            {
                Player.Ins.Asset.Add(RspTreasureIds[i], RspTreasuerCount[i], string.Empty);
            }

            BattleField field = Player.Ins.Session.ActiveField;
            // One play is recorded, with this run's stars and score.
            BattleUtilities.UpdateRecords(field.ProtoID, Stars, 1, Score);

            
            // Statistics are kept per battle mode, and a mode with no case here updates none of
            // them. NumChests counts treasure entries, not their summed counts.
            switch (field.Chapter.Mode.ProtoID)
            {
                case ModelDefine_QS.BattleMode_Adventure:
                    Statistics.Ins.NumPlayed.Adventure.UpdateValue(1);
                    Statistics.Ins.NumCoins.Adventure.UpdateValue(CoinGet);
                    Statistics.Ins.Score.Adventure.UpdateValue(Score);
                    Statistics.Ins.BossKilled.Adventure.UpdateValue(BossKilled);
                    Statistics.Ins.NumChests.Adventure.UpdateValue(RspTreasureIds.Length);
                    Statistics.Ins.Distance.Adventure.UpdateValue(Distance);
                    break;
                case ModelDefine_QS.BattleMode_Easy:
                    Statistics.Ins.NumPlayed.BattleEsy.UpdateValue(1);
                    Statistics.Ins.NumCoins.BattleEsy.UpdateValue(CoinGet);
                    Statistics.Ins.Score.BattleEsy.UpdateValue(Score);
                    Statistics.Ins.BossKilled.BattleEsy.UpdateValue(BossKilled);
                    Statistics.Ins.NumChests.BattleEsy.UpdateValue(RspTreasureIds.Length);
                    Statistics.Ins.Distance.BattleEsy.UpdateValue(Distance);
                    break;
                case ModelDefine_QS.BattleMode_Hard:
                    Statistics.Ins.NumPlayed.BattleHrd.UpdateValue(1);
                    Statistics.Ins.NumCoins.BattleHrd.UpdateValue(CoinGet);
                    Statistics.Ins.Score.BattleHrd.UpdateValue(Score);
                    Statistics.Ins.BossKilled.BattleHrd.UpdateValue(BossKilled);
                    Statistics.Ins.NumChests.BattleHrd.UpdateValue(RspTreasureIds.Length);
                    Statistics.Ins.Distance.BattleHrd.UpdateValue(Distance);
                    break;
                case ModelDefine_QS.BattleMode_Training:
                    Statistics.Ins.NumPlayed.Training.UpdateValue(1);
                    Statistics.Ins.NumCoins.Training.UpdateValue(CoinGet);
                    Statistics.Ins.Score.Training.UpdateValue(Score);
                    Statistics.Ins.BossKilled.Training.UpdateValue(BossKilled);
                    Statistics.Ins.NumChests.Training.UpdateValue(RspTreasureIds.Length);
                    Statistics.Ins.Distance.Training.UpdateValue(Distance);
                    break;

            }

            //check if tasks have been achieved.
            TaskHub.Ins.CheckDailyTaskCompleted();
        }
    }

}
