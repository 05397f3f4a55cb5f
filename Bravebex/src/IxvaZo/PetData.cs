/*
 * Keeps the runtime state of one pet (whether it is unlocked, its level and its star level) on top
 * of a shared PetModel, and derives its stats by indexing the model's tables with those two
 * levels. Level and StarLevel are zero-based here and are shown one-based through LevelNumber and
 * StarLevelNumber. TryUpgrade and GetPendingOpMask check caps and the player's assets without
 * changing anything. The nested network operations change the pet or the player's assets only in
 * OnSuccess, after the server replies, and SyncData overwrites every pet's state from the server
 * response.
 */
using UnityEngine;
using FendaTix;

namespace IxvaZo
{
    // Data container for runtime pet element
    public class PetData : GameProperty, ICountable, IModifierProvider
    {
        public const int Pop_EnableIndex = 0;
        public const int Pop_LevelUpIndex = 1;
        public const int Pop_StarUpIndex = 2;

        /// <summary>
        /// Bit flags for GetPendingOpMask, worth 1, 2 and 4; a pet that can both level up and star
        /// up yields 2 | 4 = 6.
        /// </summary>
        public const int Pop_EnableMask = 1 << Pop_EnableIndex;
        public const int Pop_LevelUpMask = 1 << Pop_LevelUpIndex;
        public const int Pop_StarUpMask = 1 << Pop_StarUpIndex;

        PetModel Model;

        /// <summary>
        /// A new pet starts locked, at level 0 and star level 0, which is the first entry of every
        /// table.
        /// </summary>
        public PetData(PetModel model)
        {
            this.Model = model;
            Enabled = false;
            Level = 0;
            StarLevel = 0;
        }

        public int NumberMax
        {
            get { return 1; }
        }

        /// <summary>
        /// Maps the single-instance pet onto the countable interface: 1 when unlocked, 0 when not.
        /// </summary>
        public int Number
        {
            get { return Enabled ? 1 : 0; }
            set
            {
                // 0 locks the pet and 1 unlocks it; any other value only logs an error and leaves
                // the pet unchanged.
                if (value == 0)
                {
                    Enabled = false;
                }
                else if (value == 1)
                {
                    Enabled = true;
                }
                else
                {
                    Debuger.LogError(string.Format("Pet({0}) can only have one instance", ProtoID));
                }
            }
        }

        public bool Enabled //module base propertities
        {
            get;
            set;
        }

        public int StarLevel
        {
            get;
            set;
        }

        public int Level
        {
            get;
            set;
        }

        public int StarLevelNumber
        {
            get { return StarLevel + 1; }
        }

        public int LevelNumber
        {
            get { return Level + 1; }
        }

        public bool IsMaxLevel
        {
            // True only at the last table index; with NumLevelMax 10, Level 9 (shown as level 10)
            // is the cap.
            get { return this.Level == this.NumLevelMax - 1; }
        }

        public bool IsMaxStarLevel
        {
            get { return this.StarLevel == this.NumStarLevelMax - 1; }
        }

        public override IBaseModel Prototype
        {
            get { return Model; }
        }

        #region data

        public int Attrib
        {
            get { return Model.Attribute; }
        }

        public string StarDesc
        {
            // Indexed by the current star level, so the model needs one description for each star
            // level.
            get { return Model.StarDesc[StarLevel]; }
        }

        public string TalentDesc
        {
            get { return Model.TalentDesc; }
        }

        public GameObject UIPrefab
        {
            get { return Model.UIPrefab; }
        }

        public int InGameID
        {
            get { return Model.InGameID; }
        }

        public UIBackgroundCtrl UIBackground
        {
            get { return Model.UIBackground; }
        }

        public GameObject Lottery
        {
            get { return Model.Lottery; }
        }

        public int NumStarLevelMax
        {
            get { return Model.NumStarLevelMax; }
        }

        public int NumLevelMax
        {
            get { return Model.NumLevelMax; }
        }

        public int Index
        {
            get { return Model.Index; }
        }

        public int CurrencyEnableId
        {
            get { return Model.CurrencyEnableId; }
        }

        public int CurrencyEnableCost
        {
            get { return Model.CurrencyEnableCost; }
        }

        public int SoulStoneEnableCost
        {
            get { return Model.SoulStoneEnableCost; }
        }

        public int SoulStoneId
        {
            get { return Model.SoulStoneId; }
        }

        public float LobbyDamageGain
        {
            get { return Model.LobbyDamageGain; }
        }

        public float LobbyScoreGain
        {
            get { return Model.LobbyScoreGain; }
        }

        public int LevelUpCostId
        {
            // Cost of going from the current level to the next; TryUpgrade tests IsMaxLevel before
            // reading it.
            get { return Model.LevelUpCostId[Level]; }
        }

        public int LevelUpCostCnt
        {
            get { return Model.LevelUpCostCnt[Level]; }
        }

        public int StarUpCostId
        {
            get { return Model.StarUpCostId[StarLevel]; }
        }

        public int StarUpCostCnt
        {
            get { return Model.StarUpCostCnt[StarLevel]; }
        }

        public int BaseDamage
        {
            get { return GetDamage(Level, StarLevel); }
        }

        public float CoinGain
        {
            get { return GetCoinGain(Level, StarLevel); }
        }

        public float ScoreGain
        {
            get { return GetScoreGain(Level, StarLevel); }
        }

        public float BaseLife
        {
            get { return GetLife(Level, StarLevel); }
        }

        public float Ability
        {
            get
            {
                float result = 0f;
                // The sum is truncated to an integer before it is stored; BaseLife 100 and
                // BaseDamage 10 give 100 + 33.3 = 133.3, stored as 133.
                result += (int)(BaseLife + 3.33f * BaseDamage);
                return result;
            }
        }

        public string GetStarDesc(int level)
        {
            return Model.StarDesc[level];
        }

        public int GetDamage(int level, int starLevel)
        {
            // The table value for the level and star pair plus a per-star bonus; a table value of
            // 50 and a bonus of 5 give 55. Both indices must lie inside the model's tables.
            return Model.DamageTable[level, starLevel] + Model.StarExtDamageGain[starLevel];
        }

        public float GetCoinGain(int level, int starLevel)
        {
            return Model.CoinGainTable[level, starLevel];
        }

        public float GetScoreGain(int level, int starLevel)
        {
            return Model.ScoreGainTable[level, starLevel];
        }

        public float GetLife(int level, int starLevel)
        {
            return Model.GetBaseLife(level, starLevel);
        }
        #endregion 

        #region IModProvider
        public IModifier GetModifier(int modId)
        {
            IModifier mod = null;
            // Talent modifiers come from the current star level only.
            QsModifier[] tmpMod = this.Model.GetModifiers(StarLevel);
            // The loop does not stop at a match, so if several modifiers share the id, the last
            // one wins.
            for (int i = 0; i < tmpMod.Length; ++i)
            {
                if (tmpMod[i].ModId == modId)
                {
                    mod = tmpMod[i];
                }
            }

            // Ids 1, 2, 3 and 11 are paired with BaseDamage, BaseLife, ScoreGain and CoinGain. For
            // these, a new float modifier starts from that base value and accumulates the talent
            // modifier with the same id, if one exists. Each call builds a fresh object.
            switch (modId)
            {
                case 1:
                    var baseDamageMod = new QsFloatMod(1, this.ProtoID);
                    baseDamageMod.AddGain = this.BaseDamage;

                    if (mod != null)
                    {
                        baseDamageMod.Accumulate(mod);
                    }
                    return baseDamageMod;
                case 3:
                    var baseScoreMod = new QsFloatMod(3, this.ProtoID);
                    baseScoreMod.AddGain = this.ScoreGain;

                    if (mod != null)
                    {
                        baseScoreMod.Accumulate(mod);
                    }
                    return baseScoreMod;
                case 2:
                    QsFloatMod baseLifeMod = new QsFloatMod(2, this.ProtoID);
                    baseLifeMod.AddGain = this.BaseLife;
                    
                    if (mod != null)
                    {
                        baseLifeMod.Accumulate(mod);
                    }
                    return baseLifeMod;
                case 11:
                    QsFloatMod coinGainMod = new QsFloatMod(11, this.ProtoID);
                    coinGainMod.AddGain = this.CoinGain;

                    if (mod != null)
                    {
                        coinGainMod.Accumulate(mod);
                    }
                    return coinGainMod;
                default:
                    // Any other id returns the talent modifier found above, or null when none
                    // matches.
                    return mod;
            }
        }

        /// <summary>
        /// The effects are the talent modifiers of the current star level.
        /// </summary>
        public int GetEffectCnt()
        {
            return Model.GetModifiers(StarLevel).Length;
        }

        public string GetEffectName(int index)
        {
            // The index must be below GetEffectCnt(); QsModID turns the modifier id into a display
            // name.
            return QsModID.getName(Model.GetModifiers(StarLevel)[index].ModId);
        }

        public string GetEffectValue(int index)
        {
            return Model.GetModifiers(StarLevel)[index].DebugDesc();
        }
        #endregion

        /// <summary>
        /// Calculate the available operation type:
        /// - LevelUp
        /// - StarUp
        /// - Activate by Item
        /// </summary>
        public int GetPendingOpMask()
        {
            int rst = 0;
            // A locked pet can only be offered unlocking, and only through soul stones; this check
            // ignores the currency path.
            if (Enabled == false)
            {
                // A cost of -1 means the pet has no soul stone unlock, so no flag is set.
                if (SoulStoneEnableCost != -1)
                {
                    if (Player.Ins.Asset.Exist(SoulStoneId, SoulStoneEnableCost))
                    {
                        rst |= Pop_EnableMask;
                    }
                }
            }
            else
            {
                // The two upgrade kinds are checked independently, so both bits can be set at
                // once.
                if (TryUpgrade(PetLevelType.Normal).IsAllRight)
                {
                    rst |= Pop_LevelUpMask;
                }
                if (TryUpgrade(PetLevelType.Star).IsAllRight)
                {
                    rst |= Pop_StarUpMask;
                }
            }
            return rst;
        }

        /// <summary>
        /// Check whether a type of level can be upgraded.
        /// </summary>
        public QsError TryUpgrade(PetLevelType type)
        {
            if (type == PetLevelType.Normal)
            {
                // The cap is checked before the cost, so the cost tables are not read at the last
                // level.
                if (IsMaxLevel)
                {
                    // The error carries the pet id, while NOT_ENOUGH errors carry the id of the
                    // missing item instead.
                    return new QsError(ECode.EXCEED_LIMIT, this.ProtoID, 3);
                }
                else if (Player.Ins.Asset.Exist(LevelUpCostId, LevelUpCostCnt) == false)
                {
                    return new QsError(ECode.NOT_ENOUGH, LevelUpCostId, 1);
                }
            }
            else
            {
                if (IsMaxStarLevel)
                {
                    return new QsError(ECode.EXCEED_LIMIT, this.ProtoID, 4);
                }
                else if (Player.Ins.Asset.Exist(StarUpCostId, StarUpCostCnt) == false)
                {
                    return new QsError(ECode.NOT_ENOUGH, StarUpCostId, 1);
                }
            }
            // Returned when neither check failed; callers read it through IsAllRight.
            return new QsError();
        }

        /// <summary>
        /// Operation used to enable a pet
        /// </summary>
        public class EnableOp : QsNetOperation
        {
            public enum EEnableMethod
            {
                /// <summary>
                /// Use virtual/premium currency to active
                /// </summary>
                ByCurrency,
                /// <summary>
                /// Use pre-defined items to active. In normal play
                /// the items come from idle house.
                /// </summary>
                BySoulStone
            }

            private PetData _Pet;
            private EEnableMethod _Method;

            public EnableOp(PetData pet, EEnableMethod method)
            {
                _Pet = pet;
                _Method = method;
            }

            /// <summary>
            /// Fails, with the reason stored in _ErrCode, when the base check fails, the pet is
            /// already unlocked or the player lacks the chosen cost.
            /// </summary>
            public override bool CanExecute()
            {
                if (base.CanExecute() == false)
                {
                    return false;
                }

                if (_Pet.Enabled)
                {
                    _ErrCode.SetError(ECode.EXCEED_LIMIT, _Pet.ProtoID, 5);
                    return false;
                }

                if (_Method == EEnableMethod.ByCurrency)
                {
                    if (Player.Ins.Asset.Exist(_Pet.CurrencyEnableId, _Pet.CurrencyEnableCost) == false)
                    {
                        _ErrCode.SetError(ECode.NOT_ENOUGH, _Pet.CurrencyEnableId, 1);
                        return false;
                    }
                }
                else if (_Method == EEnableMethod.BySoulStone)
                {
                    // A soul stone cost of -1 skips the asset check, so CanExecute returns true
                    // for that method.
                    if (_Pet.SoulStoneEnableCost != -1)
                    {
                        if (Player.Ins.Asset.Exist(_Pet.SoulStoneId, _Pet.SoulStoneEnableCost) == false)
                        {
                            _ErrCode.SetError(ECode.NOT_ENOUGH, _Pet.SoulStoneId, 1);
                            return false;
                        }
                    }
                }

                return true;
            }

            protected override ReqPack PrepareRequest()
            {
                ReqPack _Req = null;
                // Each method sets its own module, request and response ids before calling
                // base.PrepareRequest, then casts the result to the matching request type; an
                // unrecognised method returns null.
                if (_Method == EEnableMethod.ByCurrency)
                {
                    _ModID = 105;
                    _ReqID = 13003;
                    _RspID = 43003;
                    ReqPetPack.ReqPetBuy pack = (ReqPetPack.ReqPetBuy)base.PrepareRequest();
                    pack.petID = _Pet.ProtoID;
                    _Req = pack;
                }
                else if (_Method == EEnableMethod.BySoulStone)
                {
                    _ModID = 105;
                    _ReqID = 13004;
                    _RspID = 43004;
                    ReqPetPack.ReqPetActivate pack = (ReqPetPack.ReqPetActivate)base.PrepareRequest();
                    pack.petID = _Pet.ProtoID;
                    _Req = pack;
                }

                return _Req;
            }

            protected override void OnSuccess()
            {
                base.OnSuccess();
                // Costs are deducted locally only after the server has accepted the request; the
                // currency path records an expense label and the soul stone path records none.
                if (_Method == EEnableMethod.ByCurrency)
                {
                    string expense = string.Format("Buy Pet: {0}", _Pet.Name);
                    Player.Ins.Asset.Del(_Pet.CurrencyEnableId, _Pet.CurrencyEnableCost, expense);
                }
                else if (_Method == EEnableMethod.BySoulStone)
                {
                    Player.Ins.Asset.Del(_Pet.SoulStoneId, _Pet.SoulStoneEnableCost, string.Empty);
                }
                // The unlock is recorded after the deduction, and daily tasks are then rechecked.
                _Pet.Enabled = true;
                TaskHub.Ins.CheckDailyTaskCompleted();
            }
        }

        /// <summary>
        /// Operation that used to select activated pet.
        /// </summary>
        public class ChangeActivePet : QsNetOperation
        {
            /// <summary>
            /// Index into Player.Ins.Asset.Pets; -1 selects no pet.
            /// </summary>
            protected int toActivateIndex = -1;

            public ChangeActivePet(int index)
            {
                toActivateIndex = index;

                _ModID = 105;
                _ReqID = 13005;
                _RspID = 43005;
            }

            protected override ReqPack PrepareRequest()
            {
                ReqPetPack.ReqPetSelect _Req = (ReqPetPack.ReqPetSelect)base.PrepareRequest();
                // With -1 the request carries pet id 0; otherwise it sends the ProtoID of the pet
                // at that list index, so the index must lie inside the list.
                if (toActivateIndex == -1)
                {
                    _Req.petID = 0;
                }
                else
                {
                    _Req.petID = Player.Ins.Asset.Pets[toActivateIndex].ProtoID;
                }

                return _Req;
            }

            protected override void OnSuccess()
            {
                base.OnSuccess();

                // Stores the list index, not the pet id, as the active pet.
                Player.Ins.Asset.ActivePetIndex = toActivateIndex;
                TaskHub.Ins.CheckDailyTaskCompleted();
            }
        }

        /// <summary>
        /// Operation used to upgrade pet's attributes
        /// </summary>
        public class UpgradeOp : QsNetOperation
        {
            private PetLevelType _LevelType;
            private PetData _Pet;

            public UpgradeOp(PetData p, PetLevelType t)
            {
                _ModID = 105;
                _ReqID = 13002;
                _RspID = 43002;

                _LevelType = t;
                _Pet = p;
            }

            public override bool CanExecute()
            {
                if (base.CanExecute() == false)
                {
                    return false;
                }

                // The TryUpgrade result is kept in _ErrCode so the caller can read why the upgrade
                // was refused.
                _ErrCode = _Pet.TryUpgrade(_LevelType);
                return _ErrCode.IsAllRight;
            }

            protected override ReqPack PrepareRequest()
            {
                ReqPetPack.ReqPetUpgrade pack = (ReqPetPack.ReqPetUpgrade)base.PrepareRequest();
                // A normal upgrade is sent as way 0 and a star upgrade as way 1.
                if (_LevelType == PetLevelType.Normal)
                {
                    pack.way = 0;
                }
                else if (_LevelType == PetLevelType.Star)
                {
                    pack.way = 1;
                }
                pack.petID = _Pet.ProtoID;
                return pack;
            }

            protected override void OnSuccess()
            {
                base.OnSuccess();
                if (_LevelType == PetLevelType.Normal)
                {
                    string expense = string.Format("Upgrade Pet: {0}", _Pet.Name);
                    // The cost is read before Level is raised, so the player pays for the step
                    // being taken: from Level 2, LevelUpCostId[2] is charged and the pet then
                    // reaches Level 3.
                    Player.Ins.Asset.Del(_Pet.LevelUpCostId, _Pet.LevelUpCostCnt, expense);
                    _Pet.Level += 1;
                    Statistics.Ins.NumPetLvUpTdy++;
                }
                else if (_LevelType == PetLevelType.Star)
                {
                    // Same order as above: the star-up cost is read at the old star level before
                    // the increment.
                    Player.Ins.Asset.Del(_Pet.StarUpCostId, _Pet.StarUpCostCnt, string.Empty);
                    _Pet.StarLevel += 1;
                    Statistics.Ins.NumPetStUpTdy++;
                }
                TaskHub.Ins.CheckDailyTaskCompleted();
            }
        }

        /// <summary>
        /// Operation that used to synchronize pet data from remote
        /// </summary>
        public class SyncData : QsSyncOperation
        {
            /// <summary>
            /// Sync default asset data from server side
            /// </summary>
            /// <param name="checkData">Whether local pet data is checked against the server's</param>
            public SyncData(bool checkData) : base(checkData)
            {
                _ModID = 105;
                _ReqID = 13001;
                _RspID = 43001;
            }

            protected override void ProcessResponse(RspPack pack)
            {
                RspPetPack.RspPetSyncData rsp = (RspPetPack.RspPetSyncData)pack;
                // In check mode, local state is compared with the server's before it is
                // overwritten. Pets missing from the server list must be locked, listed pets must
                // be unlocked with matching levels, and the active index must match.
                if (_CheckData)
                {
                    foreach (var v in Player.Ins.Asset.Pets)
                    {
                        var local = v;
                        if (System.Array.Find(rsp.listInfo,
                            element => element.id.Equals(local.ProtoID)) == null)
                        {
                            AssertEqual(local.Enabled, false);
                        }
                    }

                    for (int i = 0; i < rsp.listInfo.Length; ++i)
                    {
                        var local = Player.Ins.Asset.GetObject<PetData>(rsp.listInfo[i].id);
                        AssertEqual(local.Enabled, true);
                        // The server counts levels from 1 and local state counts from 0, hence the
                        // -1.
                        AssertEqual(local.StarLevel, rsp.listInfo[i].starLv - 1);
                        AssertEqual(local.Level, rsp.listInfo[i].level - 1);
                    }

                    // FindIndex gives -1 when no pet has the active id, the same value set below
                    // for no active pet.
                    var activeIndex = Player.Ins.Asset.Pets.FindIndex(
                        x => x.ProtoID.Equals(rsp.activeId));
                    AssertEqual(Player.Ins.Asset.ActivePetIndex, activeIndex);
                }

                // Reset data
                foreach (var v in Player.Ins.Asset.Pets)
                {
                    // Every pet is reset first, so any pet missing from the response ends up
                    // locked at level 0.
                    v.Enabled = false;
                    v.Level = 0;
                    v.StarLevel = 0;
                }

                foreach (var v in rsp.listInfo)
                {
                    var local = Player.Ins.Asset.GetObject<PetData>(v.id);
                    local.Enabled = true;
                    // A server level of 3 becomes local Level 2.
                    local.Level = v.level - 1;
                    local.StarLevel = v.starLv - 1;
                }

                // Stays -1 if no pet in the list has the active id.
                Player.Ins.Asset.ActivePetIndex = -1;
                for (int i = 0; i < Player.Ins.Asset.Pets.Count; ++i)
                {
                    var p = Player.Ins.Asset.Pets[i];
                    if (p.ProtoID == rsp.activeId)
                    {
                        Player.Ins.Asset.ActivePetIndex = i;
                        break;
                    }
                }
            }

            protected override void MockResponse()
            {
                // simulate response here
                foreach (var v in DataSim.MockServer.Ins.PetRecords)
                {
                    // Mock records are copied as stored, with no one-based conversion and no reset
                    // of pets missing from the records.
                    var lPet = Player.Ins.Asset.GetObject<PetData>(v.PetId);
                    lPet.Enabled = v.Enabled;
                    lPet.Level = v.Lv;
                    lPet.StarLevel = v.StarLv;
                }
                Player.Ins.Asset.ActivePetIndex = DataSim.MockServer.Ins.PetActiveIndex;
            }
        }
    }
}
