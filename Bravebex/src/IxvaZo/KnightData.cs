/*
 * Holds one knight's client state and derives its combat stats, pending-upgrade hints and server
 * sync operations. Level, star level and the enabled flag sit beside two copies of the gem and
 * equip slots. The Local copy is edited at once by the put-on and take-off calls. The RemoteSnap
 * copy changes only when a sync operation succeeds or a full SyncData response arrives, and a
 * failed sync copies it back over Local. Final stats are built from the static model's base value
 * plus modifiers read from the RemoteSnap slots, the active pet, the knight's own star-level
 * talents and lobby bonuses. The nested QsNetOperation classes check their preconditions, build a
 * request from this state and update it on success.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Text;
using FendaTix;

namespace IxvaZo
{
	/// <summary>
	/// Wraps one static KnightModel and adds per-player progress. As ICountable it behaves as a
	/// 0-or-1 owned count. As IModifierProvider it offers its talent modifiers, and as
	/// IModifiableOwner it supplies base values that modifiers are applied to.
	/// </summary>
	public class KnightData : GameProperty, ICountable, IModifierProvider, IModifiableOwner
	{
        /// <summary>
        /// Bit positions in the mask returned by GetPendingOpMask: 0 is enable, 1 and 2 are level
        /// and star upgrades, 3 to 7 are the five equip slots, and 8 to 11 are the four gem slots.
        /// </summary>
        public const int Pop_EnableIndex = 0;
        public const int Pop_LevelUpIndex = 1;
        public const int Pop_StarUpIndex = 2;
        /// <summary>
        /// The per-slot bit is computed as start index plus slot id, so equip slot 2 gives bit 3 +
        /// 2 = 5, which is Pop_Equip2Index.
        /// </summary>
        public const int Pop_EquipStart = 3;
        public const int Pop_Equip0Index = 3;
        public const int Pop_Equip1Index = 4;
        public const int Pop_Equip2Index = 5;
        public const int Pop_Equip3Index = 6;
        public const int Pop_Equip4Index = 7;
        public const int Pop_GemStart = 8;
        public const int Pop_Gem0Index = 8;
        public const int Pop_Gem1Index = 9;
        public const int Pop_Gem2Index = 10;
        public const int Pop_Gem3Index = 11;
        
	    /// <summary>
	    /// Single-bit masks built from the indices: enable is 1, level-up 2, star-up 4, equip slots
	    /// 8, 16, 32, 64, 128, and gem slots 256, 512, 1024, 2048.
	    /// </summary>
	    public const int Pop_EnableMask = 1 << Pop_EnableIndex;
	    public const int Pop_LevelUpMask = 1 << Pop_LevelUpIndex;
	    public const int Pop_StarUpMask = 1 << Pop_StarUpIndex;
	    public const int Pop_Equip0Mask = 1 << Pop_Equip0Index;
	    public const int Pop_Equip1Mask = 1 << Pop_Equip1Index;
	    public const int Pop_Equip2Mask = 1 << Pop_Equip2Index;
	    public const int Pop_Equip3Mask = 1 << Pop_Equip3Index;
	    public const int Pop_Equip4Mask = 1 << Pop_Equip4Index;
	    public const int Pop_Gem0Mask = 1 << Pop_Gem0Index;
	    public const int Pop_Gem1Mask = 1 << Pop_Gem1Index;
	    public const int Pop_Gem2Mask = 1 << Pop_Gem2Index;
	    public const int Pop_Gem3Mask = 1 << Pop_Gem3Index;

	    /// <summary>
	    /// Group masks for testing a whole category at once: upgrade is 2 | 4 = 6, equips is 8 + 16
	    /// + 32 + 64 + 128 = 248, gems is 256 + 512 + 1024 + 2048 = 3840.
	    /// </summary>
	    public const int Pop_UpgradeMask = Pop_LevelUpMask | Pop_StarUpMask;
	    public const int Pop_EquipsMask = Pop_Equip0Mask | Pop_Equip1Mask | Pop_Equip2Mask | Pop_Equip3Mask | Pop_Equip4Mask;
	    public const int Pop_GemsMask = Pop_Gem0Mask | Pop_Gem1Mask | Pop_Gem2Mask | Pop_Gem3Mask;
	    
		/// <summary>
		/// The static design data; slot counts, level caps, cost tables and base stats are all read
		/// through it, so it must be set before any other member is used.
		/// </summary>
		private FendaTix.KnightModel Model;
		private bool _EnableDebugInfo;

		/// <summary>
		/// A new knight starts disabled at level 0 and star level 0, with every local and snapshot
		/// slot set to the model's empty id. The array sizes come from the model, so the model must
		/// already be stored when they are allocated.
		/// </summary>
		public KnightData(FendaTix.KnightModel model) 
		{
			Model = model;
            Enabled = false;
			StarLevel = 0;
			Level = 0;
            
			GemSlotLocal = new int[NumGemSlot];
			GemSlotRemoteSnap = new int[NumGemSlot];
            EquipSlotLocal = new EquipSlot[NumEquipSlot];
			EquipSlotRemoteSnap = new EquipSlot[NumEquipSlot];
			for (int i=0; i<NumGemSlot; i++){
			    GemSlotLocal[i] = SlotEmptyId;
			    GemSlotRemoteSnap[i] = SlotEmptyId;
			}
			for (int i=0; i<NumEquipSlot; i++){
			    EquipSlotLocal[i].ProtoId = SlotEmptyId;
			    EquipSlotLocal[i].InsId = SlotEmptyId;
			    EquipSlotRemoteSnap[i].ProtoId = SlotEmptyId;
			    EquipSlotRemoteSnap[i].InsId = SlotEmptyId;
			}

		}


        //-----------------------------------
		// Implement ICountable
		//----------------------------------- 

        public int NumberMax { get { return 1; } }
	    /// <summary>
	    /// Maps the ICountable count onto Enabled: 1 means enabled and 0 means disabled.
	    /// </summary>
	    public int Number {
            get { return Enabled == true ? 1 : 0; }
            set {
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
                    // Any count other than 0 or 1 is rejected with a log message, and Enabled
                    // keeps its previous value.
                    Debug.LogError(string.Format("Pet({0}) can only have one instance", ProtoID));
                }
            }
        } 

		//-----------------------------------
		// Override from GameProperty
		//-----------------------------------
		public override FendaTix.IBaseModel Prototype { get { return Model; } }

		//-----------------------------------
        // Client Custom Data
        //-----------------------------------
        public bool Enabled { get; set; }

        /// <summary>
        /// Zero-based star level; StarLevelNumber gives the one-based number shown to the player,
        /// and SyncData subtracts 1 from the server's value before storing it.
        /// </summary>
        public int StarLevel { get; set; }

        /// <summary>
        /// Zero-based level, kept on the same convention as StarLevel; it also indexes the
        /// per-level cost tables.
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// Each entry holds the id of the gem placed in that slot, or SlotEmptyId. Gems are stored
        /// by a single id rather than by instance, so PutOnGem and TakeOffGem move one unit of that
        /// id out of and back into the inventory.
        /// </summary>
        public int[] GemSlotLocal { get; set; }
	    /// <summary>
	    /// Last server-confirmed gem layout; stat calculation reads this array and not
	    /// GemSlotLocal, so unsynced edits do not change stats.
	    /// </summary>
	    public int[] GemSlotRemoteSnap { get; set; }
	    /// <summary>
	    /// Equipment is tracked per instance: each slot holds both a prototype id and an instance
	    /// id, and the equip object carries a matching WearBy back-reference.
	    /// </summary>
	    public EquipSlot[] EquipSlotLocal { get; set; }
	    /// <summary>
	    /// Last server-confirmed equip layout, used for stat calculation and as the target of
	    /// RevertLocalEquipSlot.
	    /// </summary>
	    public EquipSlot[] EquipSlotRemoteSnap {get; set;}

        /// <summary>
        /// With a zero-based StarLevel of 2, this returns 3.
        /// </summary>
        public int StarLevelNumber {get { return StarLevel + 1; }}
        public int LevelNumber { get { return Level + 1;}}
        /// <summary>
        /// Max is reached at NumLevelMax - 1 because Level is zero-based; with NumLevelMax 30,
        /// Level 29 is the last level.
        /// </summary>
        public bool IsMaxLevel { get { return Level == (Model.NumLevelMax - 1); } }
        public bool IsMaxStarLevel { get { return StarLevel == (Model.NumStarLevelMax - 1); } }
        
		//-----------------------------------
		// Client Methods
		//-----------------------------------
		public int NumStarLevelMax { get { return Model.NumStarLevelMax; } }
	    public int NumLevelMax { get { return Model.NumLevelMax; } }
		
		public int Index { get { return Model.Index; } }
	    /// <summary>
	    /// Indexed by the current star level, so the description follows the knight as StarLevel
	    /// changes.
	    /// </summary>
	    public string StarDesc { get { return Model.StarDesc[StarLevel]; } }
	    public string TalentDesc { get { return Model.TalentDesc; } }
	    public GameObject UIPrefab { get { return Model.UIPrefab; } }
		public int InGameID { get { return Model.InGameID; } }
	    public UIBackgroundCtrl UIBackground { get { return Model.UIBackground; } }
	    public GameObject Lottery { get { return Model.Lottery; } }

		//----------------------------
		// Methods related with Pop
		//----------------------------
		public int CurrencyEnableId { get { return Model.CurrencyEnableId; } }
	    public int CurrencyEnableCost { get { return Model.CurrencyEnableCost; } }
	    public int SoulStoneEnableCost { get { return Model.SoulStoneEnableCost; } }
	    public int SoulStoneId { get { return Model.SoulStoneId; } }

        public float LobbyDamageGain { get { return Model.LobbyDamageGain; } }
        public float LobbyScoreGain { get { return Model.LobbyScoreGain; } }
		/// <summary>
		/// The cost tables are indexed by the current level, so each entry is the price of moving
		/// from that level to the next. TryUpgrade checks the cap before reading them, so an index
		/// past the last level is never read on that path.
		/// </summary>
		public int LevelUpCostId {get {return Model.LevelUpCostId[Level]; }}
        public int LevelUpCostCnt {get {return Model.LevelUpCostCnt[Level];}}
        public int StarUpCostId {get {return Model.StarUpCostId[StarLevel];}}
        public int StarUpCostCnt {get {return Model.StarUpCostCnt[StarLevel];}}

        /// <summary>
        /// Sentinel used in every slot array to mark an empty slot.
        /// </summary>
        public int SlotEmptyId { get { return Model.SlotEmptyId;} }
        public int NumGemSlot { get { return Model.NumGemSlot;}	}
		public int NumEquipSlot {get { return Model.NumEquipSlot;} }
        public FendaTix.GemSlotReq[] GemSlotsReq { get { return Model.GemSlotsReq;} }
        
        public string[] TalentSkillSprite {get { return Model.GetTalentSkillSprites(StarLevel); }}
        public string[] TalentSkillDesc { get { return Model.GetTalentSkillDesc(StarLevel);}}

        public int BaseDamage { get { return Model.GetBaseDamage(Level, StarLevel); } }
        /// <summary>
        /// Damage, health, crit and the other stat pairs below each call GetFinalValue with a
        /// modifier id. Total adds pet, talent and lobby modifiers; Equiped uses only gems and
        /// equips from the confirmed slots.
        /// </summary>
        public float FinalDamage { get { return GetFinalValue<QsFloatValue>(Pop_LevelUpIndex, ValueMode.Total).Value;} }
        public float EquipedDamage { get { return GetFinalValue<QsFloatValue>(Pop_LevelUpIndex, ValueMode.Equiped).Value; } }

        public int BaseHealth { get { return Model.GetBaseHealth(Level, StarLevel); } }
        public float FinalHealth { get { return GetFinalValue<QsFloatValue>(2, ValueMode.Total).Value;} }
        public float EquipedHealth { get { return GetFinalValue<QsFloatValue>(2, ValueMode.Equiped).Value; } }

        public QsCriAtkParam BaseCriAtk { get { return Model.CriStrike; } }
        public QsCriAtkParam FinalCriAtk { get { return GetFinalValue<QsCriAtkValue>(4, ValueMode.Total).Value; } }
        public QsCriAtkParam EquipedCriAtk { get { return GetFinalValue<QsCriAtkValue>(4, ValueMode.Equiped).Value; } }

        public QsRageParam BaseRageParam { get { return Model.RageParam; } }
        public QsRageParam FinalRageParam { get { return GetFinalValue<QsRageValue>(Pop_Equip4Index, ValueMode.Total).Value; } }
        public QsRageParam EquipedRageParam { get { return GetFinalValue<QsRageValue>(Pop_Equip4Index, ValueMode.Equiped).Value; } }

        public float BaseScoreGain { get { return Model.GetBaseScoreGain(Level, StarLevel); } }
        public float FinalScoreGain { get { return GetFinalValue<QsFloatValue>(3, ValueMode.Total).Value; } }
        public float EquipedScoreGain { get { return GetFinalValue<QsFloatValue>(3, ValueMode.Equiped).Value; } }

        public float FinalCoinGain { get { return GetFinalValue<QsFloatValue>(Pop_Gem3Index, ValueMode.Total).Value; } }
        public float EquipedCoinGain { get { return GetFinalValue<QsFloatValue>(Pop_Gem3Index, ValueMode.Equiped).Value; } }

        /// <summary>
        /// Collapses damage, health, crit and rage into a single score for each ValueMode; see
        /// CalcAbility for the formula.
        /// </summary>
        public float BaseAbility {  get { return CalcAbility(ValueMode.Base); } }
        public float FinalAbility { get { return CalcAbility(ValueMode.Total); } }
        public float EquipedAbility { get { return CalcAbility(ValueMode.Equiped); } }
        
        /// <summary>
        /// Returns the Total value for a float modifier id, or 0 when neither a base value nor any
        /// modifier exists for that id.
        /// </summary>
        public float GetCustomFloatValue(int modId)
        {
            QsFloatValue value = GetFinalValue<QsFloatValue>(modId, ValueMode.Total);
            if (value==null){
                return 0;
            }
            return value.Value;
        }

        /// <summary>
        /// When GetFinalValue gives no kill-gain value, a default parameter with AccumNumMax 0 is
        /// returned, so callers always receive a non-null object.
        /// </summary>
        public QsKillGainParam GetKillGainParam()
        {
            QsKillGainValue value = GetFinalValue<QsKillGainValue>(Pop_Equip1Mask, ValueMode.Total);
            if (value==null)
            {
                QsKillGainParam p = new QsKillGainParam();
                p.AccumNumMax = 0;
                return p;
            }
            return value.Value;
        }

        /// <summary>
        /// The base skill parameters depend only on star level and skill index, never on Level.
        /// </summary>
        public QsSkillParam GetBaseSkillParam(int sid)
        {
            return Model.GetBaseSkillParam(StarLevel, sid);
        }

        /// <summary>
        /// Maps skill index to modifier id: 0 to 24, 1 to 21, 2 to 22, 3 to 25, 4 to 23. These
        /// pairs match the cases in GetModifiable, so each skill's base value and modifiers use the
        /// same id.
        /// </summary>
        public QsSkillParam GetFinalSkillParam(int sid)
        {
            switch(sid) {
                case 0:
                return GetFinalValue<QsSkillValue>(24, ValueMode.Total).Value;
                case 1:
                return GetFinalValue<QsSkillValue>(21, ValueMode.Total).Value;
                case 2:
                return GetFinalValue<QsSkillValue>(22, ValueMode.Total).Value;
                case 3:
                return GetFinalValue<QsSkillValue>(25, ValueMode.Total).Value;
                case 4:
                return GetFinalValue<QsSkillValue>(23, ValueMode.Total).Value;
            }
            // Indices outside 0 to 4 return null; ApplyKnightData only asks for 0 to 4.
            return null;
        }
        

		//----------------------------
		// Methods used by Control
		//----------------------------
        
        public void ApplyKnightData(CharacterController2D player, PetController2D pet)
		{
            // Writes this knight's final stats into the battle controllers before play. The pet is
            // set up first because its life is added to the player's maximum life.
            EnableDebugInfo = RuntimeGlobalVariables.IsDevModeEnable;

            float petLife = 0;
		    // With no pet, petLife stays 0 and the player's life is FinalHealth alone.
		    if (pet!=null){
		        pet.m_BattleData.LifeMax = pet.m_BattleData.LifeCur = Player.Ins.Asset.ActivePet.BaseLife;
		        petLife = pet.m_BattleData.LifeMax;
		    }

			// Current life is then set equal to the new maximum, so the player starts at full
			// health.
			player.m_BattleData.LifeMax = FinalHealth + petLife;
            player.m_BattleData.LifeCur = player.m_BattleData.LifeMax;
		    player.m_BattleData.BaseAttack = FinalDamage;
		    player.m_BloodBarParams.Name = Player.Ins.NickName;
		    player.m_BloodBarParams.Level = LevelNumber;
		    player.m_BloodBarParams.Portrait = UISpriteName;

            //! AICoff
            float aicoff = 0f;
            // aicoff stays 0 when there is no active field or when the enemy is not stronger than
            // the knight's Total ability.
            if (Player.Ins.Session.ActiveField != null)
            {
                float enemy = Player.Ins.Session.ActiveField.EnemyStrength;
                float player_ability = FinalAbility;
                if (enemy > player_ability)
                {
                    // Enemy 1500 against ability 1000 gives (1.5 - 1) * 10 = 5, which sits at the
                    // upper bound. Enemy 1050 gives 0.5, which is raised to the 0.8 floor. Any
                    // stronger enemy therefore yields a value from 0.8 to 5.
                    aicoff = (enemy / player_ability - 1.0f) * 10;
                    aicoff = (float)Math.Round(aicoff, 2);
                    aicoff = Mathf.Clamp(aicoff, 0.8f, 5f);
                }
            }
            player.AICoff = aicoff;

            // Rage parameters drive the hit angle, dash duration and kill anger ratio. Score and
            // coin ratios come from their own Total values.
            QsRageParam rp = FinalRageParam;
            player.m_HitAngle = rp.HitGrow;
            player.m_DashDurationTime = rp.RageLastTime;
            player.m_ExtraData.ExtraAngerAwardRatio = rp.KillRatio;
            player.m_ExtraData.ExtraScoreRatio = FinalScoreGain;
            player.m_ExtraData.ExtraCoinRatio = FinalCoinGain;

            // Turns the prototype id into an offset from 20001. That offset binds the level
            // effects, and the switch on offset + 1 picks which knight-specific initial buff is
            // tuned: offset 0 tunes an air attack buff and offset 3 a proxy damage buff.
            int kindex = ProtoID - 20001;
            player.GetComponent<LevelControlEffects>().BindTypeIndex(LevelControlEffects.Type.eKnight, kindex);
            switch (kindex + 1){
                case 1:
                    // Assumes the first initial buff of this knight is an AirAttackBuff; its extra
                    // damage ratio comes from float modifier 12.
                    var ab = player.GetBuffPool().m_InitialBuff[0] as AirAttackBuff;
                    ab.m_AirAttackBuffData.ExtraDamageRatio = GetCustomFloatValue(12);
                    break;
                case 4:
                    // The kill-gain parameter sets how many kills give one stack, the stack cap
                    // and the damage gain per stack on the wrapped DamageBuff.
                    var pb = player.GetBuffPool().m_InitialBuff[0] as ProxyBuff;
                    QsKillGainParam p = GetKillGainParam();
                    pb.m_KillMobCount = p.GainPerKillNum;
                    pb.m_MaxBuffCount = p.AccumNumMax;
                    ((DamageBuff) pb.m_Buff).m_DamageBuffData.ExtraBaseDamageRatio = p.DamGain;
                    break;
            }

		    if (pet!=null){
		        // Same pattern for the pet, offset from 30001. The pet's buff values are read from
		        // this knight's Total modifiers (ids 13, 14, 15 and 17), so they include the pet's
		        // and the knight's own contributions.
		        int pindex = Player.Ins.Asset.ActivePet.ProtoID - 30001;
				pet.GetComponent<LevelControlEffects>().BindTypeIndex(LevelControlEffects.Type.ePet, pindex);
                switch (pindex+1){
                    case 1:
                        AddingBuff ab = pet.m_InitialBuff[0] as AddingBuff;
                        float mulp = GetCustomFloatValue(17);
                        ab.m_AddingBuffData.ExtraMobScoreAwardRatio = mulp;
                        ab.m_AddingBuffData.ExtraBossScoreAwardRatio = mulp;
                        break;
                    case 2:
                        ProxyBuff pb = pet.m_InitialBuff[0] as ProxyBuff;
                        ((DamageBuff) pb.m_Buff).m_DamageBuffData.ExtraBaseDamageRatio = GetCustomFloatValue(13);
                        break;
                    case 4:
                        ProxyBuff pb2 = pet.m_InitialBuff[0] as ProxyBuff;
                        pb2.m_TimePeriod = GetCustomFloatValue(14);
                        break;
                    case 5:
                        ReviveBuff rb = pet.m_InitialBuff[0] as ReviveBuff;
                        rb.m_ReviveBuffData.ReviveLifePercent = GetCustomFloatValue(15);
                        break;
                }
            }

            System.Text.StringBuilder sb = new StringBuilder();
            QsCriAtkParam crip = FinalCriAtk;
            // Configures all five skills in turn. Crit values are computed once before the loop
            // and shared by every skill.
            for (int i=0; i< 5; i++)
            {
                QsSkillParam skillp = GetFinalSkillParam(i);
                SweepAttack atk = player.m_Skills[i].GetComponent<SweepAttack>();
                // Only the x component, the cooldown length, is replaced; the existing y component
                // is kept.
                player.m_CoolDown[i] = new Vector2(skillp.CoolDown, player.m_CoolDown[i].y);
                atk.m_RatioDamage = skillp.RatioGain;
                atk.m_BaseDamage = skillp.BaseGain;
                atk.m_StunTime = skillp.StunTime;
                atk.m_CriticalProbability = crip.ProbGain;
                atk.m_CriticalDamageRatio = crip.DamGain;
                atk.m_TriggerAttackProbability = skillp.TriggerAtkProb;
                atk.m_TriggerAttackMinInterval = skillp.TriggerAtkMinInterval;
                atk.m_TriggerAttackDamageRatio = skillp.TriggerAtkRatio;
                // When debug info is on, one block per skill is appended and the whole text is
                // logged once after the loop.
                if (EnableDebugInfo){
                    string[] ss = new string[]{"Sweep", "Jet", "Dash", "Break", "Special"};
                    sb.AppendLine(ss[i]);
                    sb.AppendFormat("CoolDown: {0}\t", skillp.CoolDown);
                    sb.AppendFormat("Ratio Gain: {0}\t", atk.m_RatioDamage);
                    sb.AppendFormat("Base Gain: {0}\t", atk.m_BaseDamage);
                    sb.AppendFormat("Cri Stk Prob: {0}\t", atk.m_CriticalProbability);
                    sb.AppendFormat("Cri Stk Dam: {0}\t", atk.m_CriticalDamageRatio);
                    sb.AppendFormat("Stun Time: {0}\n", atk.m_StunTime);
                    sb.AppendFormat("TriggerAttackProb: {0}\t", atk.m_TriggerAttackProbability);
                    sb.AppendFormat("TriggerAttackMinInterval: {0}\t", atk.m_TriggerAttackMinInterval);
                    sb.AppendFormat("TriggerAttackDamageRatio: {0}\n", atk.m_TriggerAttackDamageRatio);
                }
            }
            if (EnableDebugInfo){
                Debug.Log(sb);
            }
            EnableDebugInfo = false;
		}

        /// <summary>
        /// Builds a bitmask of actions the player could take now, using the Pop_ constants. A
        /// disabled knight can only report the enable bit, and only when a soul stone cost exists
        /// and the stones are owned.
        /// </summary>
        public int GetPendingOpMask()
        {
            int mask = 0x0;
            // The early return means upgrade, equip and gem hints are never reported for a knight
            // that is not yet enabled.
            if (Enabled==false){
                if (SoulStoneEnableCost != -1 && Player.Ins.Asset.Exist(SoulStoneId, SoulStoneEnableCost))
                {
                    mask |= Pop_EnableMask;
                }
                return mask;
            }

            // TryUpgrade checks both the level cap and item ownership, so these bits mean an
            // upgrade is actually affordable.
            if (TryUpgrade(KnightLevelType.Normal).IsAllRight)
                mask |= Pop_LevelUpMask;
            if (TryUpgrade(KnightLevelType.Star).IsAllRight)
                mask |= Pop_StarUpMask;
            
            // The inventory list is fetched once and scanned again for each equip slot.
            List<IGameProperty> props = Player.Ins.Asset.GetObjects(QsType.Equip);
            for (int si=0; si<NumEquipSlot; si++)
            {
                EquipData wed = null;
                // A worn equip must exist and point back to this knight. If either check fails,
                // the slot is logged and skipped and gets no hint bit.
                if (EquipSlotLocal[si].InsId != SlotEmptyId)
                {
                    wed = Player.Ins.Asset.GetObject<EquipData>(EquipSlotLocal[si].ProtoId, EquipSlotLocal[si].InsId);
                    if (wed == null){
                        Debug.LogError(string.Format("Knight({0} slot:{1})/Equip(null) bidirectional reference not match", ProtoID, si));
                        continue;
                    }
                    if ((wed as IEquipData).WearBy != ProtoID){
                        Debug.LogError(string.Format("Knight({0} slot:{1})/Equip({2}:{3}) bidirectional reference not match", ProtoID, si, wed.ProtoID, wed.InsID));
                        continue;
                    }
                }

                // The first unworn item made for this slot that beats the worn one, or any unworn
                // item when the slot is empty, sets the bit; one match is enough, so the scan
                // stops there.
                for (int i=0; i<props.Count; i++)
                {
                    EquipData pos = props[i] as EquipData;
                    if (pos.EquipSlotId ==si && pos.IsWore == false)
                    {
                        // Only strictly higher quality counts, so an item of equal quality does
                        // not trigger a hint.
                        if (wed==null || pos.Quality > wed.Quality)
                        {
                            // For slot id 2 this sets bit 3 + 2 = 5, which is Pop_Equip2Mask (32).
                            mask |= 0x1 << (Pop_Equip0Index +((int) pos.EquipSlotId));
                            break;
                        }
                    }
                }
            }

            // Reuses props for the gem inventory.
            props = Player.Ins.Asset.GetObjects(QsType.Gem);
            for (int si=0; si<NumGemSlot; si++)
            {
                GemData wed = null;
                // The local slot value is a gem id, so the worn gem is looked up by that single
                // id.
                if (GemSlotLocal[si] != SlotEmptyId)
                {
                    wed = Player.Ins.Asset.GetObject<GemData>(GemSlotLocal[si]);
                }

                for (int i=0; i<props.Count; i++)
                {
                    GemData pos = props[i] as GemData;
                    // Gems with a zero count or made for another slot are ignored.
                    if (pos.Number == 0 || pos.GemSlotId != si)
                        continue;
                    // A gem is offered only if the knight meets the slot's one-based level and
                    // star requirements, the same rule PutOnGem enforces.
                    if (LevelNumber < GemSlotsReq[pos.GemSlotId].LevelReq ||
                        StarLevelNumber < GemSlotsReq[pos.GemSlotId].StarReq){
                        continue;
                    }
                    
                    if (wed == null || pos.Level > wed.Level)
                    {
                        // For gem slot 1 this sets bit 8 + 1 = 9, which is Pop_Gem1Mask (512).
                        mask |= 0x1 << (Pop_Gem0Index + ((int) pos.GemSlotId));
                        break;
                    }
                }
            }

            return mask;
        }

		/// <summary>
		/// Places one gem into an empty local slot and consumes it from the inventory. The local
		/// layout changes at once; the server learns of it only through SyncGemOp. Each rejected
		/// case returns an error QsError, and a default QsError means success.
		/// </summary>
		public QsError PutOnGem(int slotId, int gemId)
		{
			if (SlotEmptyId != GemSlotLocal[slotId])
			{
				return new QsError (eError.ErrFullLevelLim, ProtoID, (int)QsType.Gem);
			}
			if (GemSlotsReq [slotId].LevelReq > LevelNumber) {
				return new QsError (eError.ErrNotEnough, ProtoID, (int)QsType.KnightLevel);
			}
			if (GemSlotsReq [slotId].StarReq > StarLevelNumber) {
				return new QsError (eError.ErrNotEnough, ProtoID, (int)QsType.KnightStarLevel);
			}
            IGemModel it = ModelHub.Ins.GetModel<IGemModel>(gemId);
            // The gem's model must declare this slot, so a gem made for one slot cannot go into
            // another.
            if (it.GemSlotId != slotId)
            {
                return new QsError(eError.ErrUnmatch, ProtoID, (int)QsType.Gem);
            }

			// The slot is written only after every check passes, so a rejected call leaves both
			// the slot and the inventory unchanged.
			GemSlotLocal [slotId] = gemId;
			Player.Ins.Asset.Del (gemId, 1, string.Empty);
			return new QsError ();
		}

		/// <summary>
		/// Returns the slotted gem to the inventory as one unit and empties the local slot; an
		/// already empty slot gives an error and changes nothing.
		/// </summary>
		public QsError TakeOffGem(int slotId)
		{
			if (SlotEmptyId == GemSlotLocal[slotId])
			{
				return new QsError (eError.ErrNotEnough, ProtoID, (int)QsType.Gem);
			}
			// The gem is added back before the slot is cleared because the id is read from the
			// slot.
			Player.Ins.Asset.Add (GemSlotLocal [slotId], 1, string.Empty);
			GemSlotLocal [slotId] = SlotEmptyId;
			return new QsError ();
		}

		/// <summary>
		/// Rolls GemSlotLocal back to the confirmed snapshot, slot by slot. Each changed slot is
		/// emptied first and then refilled, so the inventory gets back the local gem and gives up
		/// the snapshot gem, and item counts stay consistent.
		/// </summary>
		public void RevertLocalGemSlot()
		{
			for (int i=0; i<NumGemSlot; i++)
			{
				if (GemSlotLocal [i] != GemSlotRemoteSnap [i])
				{
					// Emptying first matters: PutOnGem refuses a filled slot, so refilling without
					// it would fail.
					if (GemSlotLocal [i] != SlotEmptyId) {
						TakeOffGem (i);
					}
					if(GemSlotRemoteSnap [i] != SlotEmptyId) {
						PutOnGem (i, GemSlotRemoteSnap [i]);
					}
				}
				//! For Check purpose it's fine
				if (GemSlotLocal [i] != GemSlotRemoteSnap [i]) {
					Debug.LogError ("Gem Revert failed");
				}
			}
		}

		/// <summary>
		/// Accepts the local gem layout as confirmed by copying it into the snapshot; no inventory
		/// change happens here.
		/// </summary>
		public void ApplyLocalGemSlot()
		{
			for (int i=0; i<NumGemSlot; i++)
			{
				GemSlotRemoteSnap [i] = GemSlotLocal [i];
			}
		}

        /// <summary>
        /// Places a specific equip instance into an empty local slot and records this knight as its
        /// wearer. Unlike gems, no inventory count changes; ownership is shown only by the WearBy
        /// link.
        /// </summary>
        public QsError PutOnEquip(int slotId, int protoId, int insId)
		{
            if (EquipSlotLocal[slotId].ProtoId != SlotEmptyId)
			{
				return new QsError (eError.ErrFullLevelLim, ProtoID, (int)QsType.Gem);
			}

            // The instance is looked up by prototype and instance id, and its declared slot must
            // equal slotId.
            EquipData ed = Player.Ins.Asset.GetObject<EquipData>(protoId, insId);
            if (ed.EquipSlotId != slotId)
            {
                return new QsError(eError.ErrUnmatch, ProtoID, (int)QsType.Gem);
            }
            EquipSlotLocal[slotId].ProtoId = protoId;
            EquipSlotLocal[slotId].InsId = insId;
            // Setting WearBy keeps the link two-way, which GetPendingOpMask and TakeOffEquip both
            // check.
            ed.WearBy = ProtoID;
			return new QsError ();
		}

        /// <param name="slotId">The wear at slotId must be me</param>
        public QsError TakeOffEquip(int slotId)
		{
            // A slot counts as empty when either id is SlotEmptyId.
            if (EquipSlotLocal[slotId].ProtoId == SlotEmptyId || EquipSlotLocal[slotId].InsId==SlotEmptyId)
			{
				return new QsError (eError.ErrNotEnough, ProtoID, (int)QsType.Gem);
			}
            EquipData ed = Player.Ins.Asset.GetObject<EquipData>(EquipSlotLocal[slotId].ProtoId, EquipSlotLocal[slotId].InsId);
            // If the instance's WearBy no longer names this knight, the slot is left untouched and
            // a data-race error is returned.
            if (ed.WearBy != ProtoID){
                return new QsError(eError.ErrDataRace);
            }
            EquipSlotLocal[slotId].ProtoId = SlotEmptyId;
            EquipSlotLocal[slotId].InsId = SlotEmptyId;
            // -1 marks the instance as worn by nobody.
            ed.WearBy = -1;
	        return new QsError ();
		}

		/// <summary>
		/// Rolls EquipSlotLocal back to the confirmed snapshot. A slot that differs in either id is
		/// cleared and then refilled with the snapshot instance, and each step updates the WearBy
		/// links.
		/// </summary>
		public void RevertLocalEquipSlot()
		{
			for (int i=0; i<NumEquipSlot; i++)
			{
                if (EquipSlotLocal[i].ProtoId != EquipSlotRemoteSnap[i].ProtoId ||
                    EquipSlotLocal[i].InsId != EquipSlotRemoteSnap[i].InsId)
                {
                    if (EquipSlotLocal[i].ProtoId != SlotEmptyId) {
						TakeOffEquip (i);
					}
                    if (EquipSlotRemoteSnap[i].ProtoId != SlotEmptyId)
                    {
                        PutOnEquip(i, EquipSlotRemoteSnap[i].ProtoId, EquipSlotRemoteSnap[i].InsId);
                    }
				}
				//! For debug purpose
                if (EquipSlotLocal[i].ProtoId != EquipSlotRemoteSnap[i].ProtoId ||
                    EquipSlotLocal[i].InsId != EquipSlotRemoteSnap[i].InsId)
				{
					Debug.LogError ("Gem Revert failed");
				}
			}
		}
		 

		/// <summary>
		/// Copies both ids of every local slot into the snapshot once the server has accepted the
		/// layout.
		/// </summary>
		public void ApplyLocalEquipSlot()
		{
		    for (int i = 0; i < NumEquipSlot; i++)
		    {
		        EquipSlotRemoteSnap[i].ProtoId = EquipSlotLocal[i].ProtoId;
		        EquipSlotRemoteSnap[i].InsId = EquipSlotLocal[i].InsId;
		    }
		}

		/// <summary>
		/// Checks whether a level or star upgrade is possible without changing anything. It returns
		/// a cap error, a not-enough error naming the cost item, or a default QsError when allowed.
		/// </summary>
		public QsError TryUpgrade(KnightLevelType type)
		{
		    if (type == KnightLevelType.Normal)
		    {
		        // The cap is checked before the cost because the cost tables are indexed by the
		        // current level; reading them at the last level could go past the end of the
		        // table.
		        if (IsMaxLevel == true)
		            return new QsError(eError.ErrFullLevelLim, ProtoID, (int) QsType.KnightLevel);
		        if (Player.Ins.Asset.Exist(LevelUpCostId, LevelUpCostCnt) == false)
		            return new QsError(eError.ErrNotEnough, LevelUpCostId, 1);
		    }
		    else
		    {
		        if (IsMaxStarLevel == true)
		            return new QsError(eError.ErrFullLevelLim, ProtoID, (int) QsType.KnightStarLevel);
		        if (Player.Ins.Asset.Exist(StarUpCostId, StarUpCostCnt) == false)
		            return new QsError(eError.ErrNotEnough, StarUpCostId, 1);
		    }
            return new QsError();
        }

        //-----------------------------------
        // Implement IModifierProvider / IModifiableOwner
        //-----------------------------------
        public IModifier GetModifier(int modId)
        {
            // Looks through the talent modifiers of the current star level and returns the first
            // one whose id matches, or null when none match.
            QsModifier[] mods = Model.GetModifiers(StarLevel);
            for (int i = 0; i < mods.Length; i++)
            {
                if (mods[i].ModId == modId)
                {
                    return mods[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The effects are the talent modifiers of the current star level.
        /// </summary>
        public int GetEffectCnt()
        {
            // The count changes with StarLevel, so an index from an earlier count may not be valid
            // after a star upgrade.
            return Model.GetModifiers(StarLevel).Length;
        }

        public string GetEffectName(int index)
        {
            // The index must be below GetEffectCnt for the current star level.
            return QsModID.getName(Model.GetModifiers(StarLevel)[index].ModId);
        }

        public string GetEffectValue(int index)
        {
            return Model.GetModifiers(StarLevel)[index].DebugDesc();
        }

        /// <summary>
        /// Supplies the unmodified base value for each modifier id that has one. Any other id
        /// returns null, and GetFinalValue then builds a result from modifiers alone or returns
        /// null.
        /// </summary>
        public IModifiable GetModifiable(int modId)
        {
            switch (modId)
            {
                case 1:
                    return new QsFloatValue(modId, (float) BaseDamage);
                case 2:
                    return new QsFloatValue(modId, (float) BaseHealth);
                case 3:
                    return new QsFloatValue(modId, BaseScoreGain);
                case 4:
                    return new QsCriAtkValue(modId, BaseCriAtk);
                case 7:
                    return new QsRageValue(modId, BaseRageParam);
                case 11:
                    // Id 11 starts from 0, so its final value is made entirely of modifiers.
                    return new QsFloatValue(modId, 0f);
                case 21:
                    return new QsSkillValue(modId, GetBaseSkillParam(1));
                case 22:
                    return new QsSkillValue(modId, GetBaseSkillParam(2));
                case 23:
                    return new QsSkillValue(modId, GetBaseSkillParam(4));
                case 24:
                    return new QsSkillValue(modId, GetBaseSkillParam(0));
                case 25:
                    return new QsSkillValue(modId, GetBaseSkillParam(3));
            }
            return null;
        }

        /// <summary>
        /// Public entry point; the int mask is cast directly to ValueMode, so callers pass 0, 1 or
        /// 2.
        /// </summary>
        public IEnumerable<IModifier> GetAllModifiers(int modId, int mask)
        {
            return GetAllModifiersInternal(modId, (ValueMode) mask);
        }

        /// <summary>
        /// Gathers modifiers for one id in a fixed order: confirmed gems, confirmed equips, then,
        /// in Total mode only, the active pet, this knight's talents and the lobby bonuses.
        /// </summary>
        private List<IModifier> GetAllModifiersInternal(int modId, ValueMode vmode)
        {
            List<IModifier> mods = new List<IModifier>();
            // Base mode returns an empty list, so the final value is just a clone of the base
            // value.
            if (vmode == ValueMode.Base)
            {
                return mods;
            }

            IModifier mod = null;
            for (int i = 0; i < NumGemSlot; i++)
            {
                // Only the confirmed snapshot is read, so gems put on locally but not yet synced
                // do not affect stats.
                if (GemSlotRemoteSnap[i] != SlotEmptyId)
                {
                    IModifierProvider provider = Player.Ins.Asset.GetObject<IModifierProvider>(GemSlotRemoteSnap[i]);
                    mod = provider.GetModifier(modId);
                    if (mod != null)
                    {
                        mods.Add(mod);
                    }
                }
            }
            for (int i = 0; i < NumEquipSlot; i++)
            {
                if (EquipSlotRemoteSnap[i].ProtoId != Model.SlotEmptyId)
                {
                    IModifierProvider provider = Player.Ins.Asset.GetObject<IModifierProvider>(EquipSlotRemoteSnap[i].ProtoId, EquipSlotRemoteSnap[i].InsId);
                    mod = provider.GetModifier(modId);
                    if (mod != null)
                    {
                        mods.Add(mod);
                    }
                }
            }
            // Equiped mode stops here, after gems and equips only.
            if (vmode == ValueMode.Equiped)
            {
                return mods;
            }

            // The active pet contributes only when one is set.
            PetData pet = Player.Ins.Asset.ActivePet;
            if (pet != null)
            {
                mod = pet.GetModifier(modId);
                if (mod != null)
                {
                    mods.Add(mod);
                }
            }
            // This knight's own talent for the current star level.
            mod = GetModifier(modId);
            if (mod != null)
            {
                mods.Add(mod);
            }

            // Damage (id 1) and score (id 3) get two extra multiplicative modifiers, one from all
            // enabled knights and one from all enabled pets.
            if (modId == 1)
            {
                QsFloatMod lobby = new QsFloatMod(modId, 20100);
                lobby.MulGain = GetKnightLobbyDamageGain();
                mods.Add(lobby);
                lobby = new QsFloatMod(modId, 30100);
                lobby.MulGain = GetPetLobbyDamageGain();
                mods.Add(lobby);
            }
            else if (modId == 3)
            {
                QsFloatMod lobby = new QsFloatMod(modId, 20100);
                lobby.MulGain = GetKnightLobbyScoreGain();
                mods.Add(lobby);
                lobby = new QsFloatMod(modId, 30100);
                lobby.MulGain = GetPetLobbyScoreGain();
                mods.Add(lobby);
            }
            return mods;
        }

        /// <summary>
        /// Sums LobbyDamageGain over every enabled knight, this one included. With two enabled
        /// knights at 0.05 each, the result is 0.1.
        /// </summary>
        public float GetKnightLobbyDamageGain()
        {
            float gain = 0f;
            foreach (KnightData kd in Player.Ins.Asset.Knights)
            {
                if (kd.Enabled)
                    gain += kd.LobbyDamageGain;
            }
            return gain;
        }

        /// <summary>
        /// Same summation as the damage gain, but over LobbyScoreGain.
        /// </summary>
        public float GetKnightLobbyScoreGain()
        {
            float gain = 0f;
            foreach (KnightData kd in Player.Ins.Asset.Knights)
            {
                if (kd.Enabled)
                    gain += kd.LobbyScoreGain;
            }
            return gain;
        }

        /// <summary>
        /// Sums LobbyDamageGain over every enabled pet, whether or not it is active.
        /// </summary>
        public float GetPetLobbyDamageGain()
        {
            float gain = 0f;
            foreach (PetData pd in Player.Ins.Asset.Pets)
            {
                if (pd.Enabled)
                    gain += pd.LobbyDamageGain;
            }
            return gain;
        }

        /// <summary>
        /// Sums LobbyScoreGain over every enabled pet.
        /// </summary>
        public float GetPetLobbyScoreGain()
        {
            float gain = 0f;
            foreach (PetData pd in Player.Ins.Asset.Pets)
            {
                if (pd.Enabled)
                    gain += pd.LobbyScoreGain;
            }
            return gain;
        }

        private bool EnableDebugInfo
        {
            get { return _EnableDebugInfo; }
            set { _EnableDebugInfo = false; }
        }

        /// <summary>
        /// Combines the modifiers for one id and mode into a final value. The first modifier is
        /// cloned and the others are accumulated into that clone, so the shared modifier objects
        /// are never changed. The combined modifier is then applied to the base value.
        /// </summary>
        private IModifiable GetFinalValue(int modId, ValueMode vmode)
        {
            List<IModifier> mods = GetAllModifiersInternal(modId, vmode);
            IModifiable baseValue = GetModifiable(modId);
            if (EnableDebugInfo)
            {
                if (baseValue != null)
                {
                    Debug.Log(QsModID.getName(modId) + "\t Base Value " + baseValue.DebugDesc() + "\n");
                }
                else
                {
                    Debug.Log(QsModID.getName(modId) + " Base Value not found");
                }
            }

            IModifiable finalValue = null;
            // With at least one modifier, the combined modifier is applied to the base value, even
            // when that base value is null.
            if (mods.Count > 0)
            {
                IModifier accum = null;
                foreach (IModifier mod in mods)
                {
                    if (EnableDebugInfo)
                    {
                        Debug.Log(mod.DebugDesc());
                    }
                    if (accum == null)
                    {
                        // Cloning makes accum a private copy; accumulating straight into mods[0]
                        // would change a gem's, equip's or talent's own modifier.
                        accum = mod.Clone();
                    }
                    else
                    {
                        accum.Accumulate(mod);
                    }
                }
                finalValue = accum.Apply(baseValue);
            }
            else if (baseValue != null)
            {
                // With no modifiers the base value is cloned, so callers never hold the object
                // that GetModifiable created. If both are missing, the method returns null.
                finalValue = baseValue.Clone();
            }

            if (EnableDebugInfo)
            {
                if (finalValue != null)
                {
                    Debug.Log(QsModID.getName(modId) + "\t Final Value " + finalValue.DebugDesc() + "\n");
                }
                else
                {
                    Debug.Log(QsModID.getName(modId) + " Final Value not found");
                }
            }
            return finalValue;
        }

        /// <summary>
        /// Typed wrapper: if the combined value is not of type T, the as cast returns null, and
        /// callers that read .Value directly depend on the id giving the expected type.
        /// </summary>
        private T GetFinalValue<T>(int modId, ValueMode vmode) where T : QsModifiable
        {
            return GetFinalValue(modId, vmode) as T;
        }

        /// <summary>
        /// Reads damage, health, crit and rage for the chosen mode and combines them into one
        /// score.
        /// </summary>
        private float CalcAbility(ValueMode vmode)
        {
            float damage = 0f;
            float health = 0f;
            QsCriAtkParam cri = new QsCriAtkParam();
            QsRageParam rage = new QsRageParam();
            switch (vmode)
            {
                case ValueMode.Base:
                    damage = BaseDamage;
                    health = BaseHealth;
                    cri = BaseCriAtk;
                    rage = BaseRageParam;
                    break;
                case ValueMode.Equiped:
                    damage = EquipedDamage;
                    health = EquipedHealth;
                    cri = EquipedCriAtk;
                    rage = EquipedRageParam;
                    break;
                case ValueMode.Total:
                    damage = FinalDamage;
                    health = FinalHealth;
                    cri = FinalCriAtk;
                    rage = FinalRageParam;
                    break;
            }
            // Example: health 1000, KillRatio 0.2 and RageLastTime 5 give 1000 * (1 + (0.2 + 1) /
            // 2) = 1600. Damage 100, ProbGain 0.1 and DamGain 0.5 give 3.33 * 100 * 1.2 = 399.6,
            // for a total of 1999.6. A rage time of 2.5 adds nothing to the health term.
            return health * (1f + (rage.KillRatio + (rage.RageLastTime - 2.5f) / 2.5f) / 2f)
                   + 3.33f * damage * (1f + cri.ProbGain * (1.5f + cri.DamGain));
        }

	    /// <summary>
	    /// Server request to raise a knight's level or star level. The local level and costs change
	    /// only in OnSuccess.
	    /// </summary>
	    public class UpgradeOp : QsNetOperation
	    {
	        private KnightLevelType _LevelType;
	        private KnightData _Knight;

	        public UpgradeOp(KnightData knight, KnightLevelType type)
	        {
	            _ModID = 104;
	            _ReqID = 12002;
	            _RspID = 42002;

	            _Knight = knight;
	            _LevelType = type;
	        }

	        public override bool CanExecute()
	        {
	            bool ret = base.CanExecute();
                if (ret == false)
                    return ret;

	            // Repeats the local affordability and cap check right before sending, storing any
	            // error for the caller.
	            _ErrCode = _Knight.TryUpgrade(_LevelType);
                return _ErrCode.IsAllRight;
            }

            protected override ReqPack PrepareRequest()
            {
                // way 0 requests a level upgrade and way 1 a star upgrade.
                ReqKnightPack.ReqKnightUpgrade req = (ReqKnightPack.ReqKnightUpgrade)base.PrepareRequest();
                if (_LevelType == KnightLevelType.Normal)
                {
                    req.way = 0;
                }
                else if (_LevelType == KnightLevelType.Star)
                {
                    req.way = 1;
                }
                req.knightID = _Knight.ProtoID;

                return req;
            }

            protected override void OnSuccess()
            {
                base.OnSuccess();
                if (_LevelType == KnightLevelType.Normal)
                {
                    string notifyContent = string.Format("Upgrade Knight: {0}", _Knight.Name);

                    // The cost is deducted before Level is incremented, because LevelUpCostId and
                    // LevelUpCostCnt index by the current level; swapping the order would charge
                    // the next level's price.
                    Player.Ins.Asset.Del(_Knight.LevelUpCostId, _Knight.LevelUpCostCnt, notifyContent);
                    _Knight.Level++;
                    Statistics.Ins.NumKnightLvUpTdy++;
                }
                else if (_LevelType == KnightLevelType.Star)
                {
                    Player.Ins.Asset.Del(_Knight.StarUpCostId, _Knight.StarUpCostCnt, string.Empty);
                    _Knight.StarLevel++;
                    Statistics.Ins.NumKnightStUpTdy++;
                }
                TaskHub.Ins.CheckDailyTaskCompleted();
            }
        }

	    /// <summary>
	    /// Sends the whole local gem layout to the server. Success makes it the confirmed snapshot
	    /// and failure rolls the local slots back.
	    /// </summary>
	    public class SyncGemOp : QsNetOperation
	    {
	        private KnightData _Knight;

	        public SyncGemOp(KnightData knight)
	        {
	            _Knight = knight;

	            _ModID = 104;
	            _ReqID = 12005;
	            _RspID = 42005;
	        }

	        protected override ReqPack PrepareRequest()
	        {
	            // The request carries every slot, empty ones included as SlotEmptyId, so the
	            // server receives the full layout rather than a change list.
	            ReqKnightPack.ReqKnightSyncGems req = (ReqKnightPack.ReqKnightSyncGems) base.PrepareRequest();
	            req.knightID = _Knight.ProtoID;
	            req.Slots = new int[_Knight.NumGemSlot];
	            for (int i = 0; i < _Knight.NumGemSlot; i++)
	            {
	                req.Slots[i] = _Knight.GemSlotLocal[i];
	            }
	            return req;
	        }

	        protected override void OnSuccess()
	        {
	            base.OnSuccess();
                // Only after the server accepts does the layout count toward stats, since
                // modifiers are read from the snapshot.
                _Knight.ApplyLocalGemSlot();
                TaskHub.Ins.CheckDailyTaskCompleted();
            }

            protected override void OnFailed()
            {
                base.OnFailed();
                // Reverting also moves gems back between slots and inventory, undoing the counts
                // PutOnGem and TakeOffGem changed.
                _Knight.RevertLocalGemSlot();
            }
        }

        /// <summary>
        /// Equip counterpart of SyncGemOp; it sends both prototype and instance ids for every slot.
        /// </summary>
        public class SyncEquipOp : QsNetOperation
        {
            private KnightData _Knight;

            public SyncEquipOp(KnightData knight)
            {
                _Knight = knight;
                _ModID = 104;
                _ReqID = 12007;
                _RspID = 42007;
            }

            protected override ReqPack PrepareRequest()
            {
                // Two parallel arrays with one entry per slot: model ids and instance ids at the
                // same index describe one worn item.
                ReqKnightPack.ReqKnightSyncEquips req = (ReqKnightPack.ReqKnightSyncEquips)base.PrepareRequest();
                req.knightID = _Knight.ProtoID;
                req.SlotModelIds = new int[_Knight.NumEquipSlot];
                req.SlotInsIds = new int[_Knight.NumEquipSlot];

                //! Set to newEquipId[] currently weared
                for (int i = 0; i < _Knight.NumEquipSlot; i++)
                {
                    req.SlotModelIds[i] = _Knight.EquipSlotLocal[i].ProtoId;
                    req.SlotInsIds[i] = _Knight.EquipSlotLocal[i].InsId;
                }
                return req;
            }

            protected override void OnSuccess()
            {
                base.OnSuccess();
                // Commits the local equip layout as confirmed.
                _Knight.ApplyLocalEquipSlot();
                TaskHub.Ins.CheckDailyTaskCompleted();
            }
            protected override void OnFailed()
            {
                base.OnFailed();
                // Rolls the local slots back and restores the WearBy links to match the snapshot.
                _Knight.RevertLocalEquipSlot();
            }
        }


        /// <summary>
        /// Unlocks a knight either by currency purchase or by spending soul stones, with a
        /// different request for each. The resource is deducted and Enabled set only on success.
        /// </summary>
        public class EnableOp : QsNetOperation
	    {
	        private KnightData _Knight;
	        private EEnableMethod _Method;

	        public EnableOp(KnightData knight, EEnableMethod method)
	        {
	            _Knight = knight;
	            _Method = method;
	        }

	        /// <summary>
	        /// ByCurrency is 0 and BySoulStone 1; the method picks both the precondition and the
	        /// request ids.
	        /// </summary>
	        public enum EEnableMethod : int
	        {
	            ByCurrency = 0,
	            BySoulStone
	        }

	        /// <summary>
	        /// Rejects a knight that is already enabled, then checks that the chosen resource is
	        /// owned in the required amount.
	        /// </summary>
	        public override bool CanExecute()
	        {
	            bool ret = base.CanExecute();
	            if (ret == false)
	                return ret;

	            if (_Knight.Enabled == true)
	            {
	                _ErrCode.SetError(eError.ErrFullLevelLim, _Knight.ProtoID, (int) QsType.Knight);
	                return false;
	            }
	            // For soul stones, a cost of -1 skips the ownership check, so this method does not
	            // reject on soul stones in that case.
	            if (_Method == EEnableMethod.ByCurrency && Player.Ins.Asset.Exist(_Knight.CurrencyEnableId, _Knight.CurrencyEnableCost) == false)
	            {
	                _ErrCode.SetError(eError.ErrNotEnough, _Knight.CurrencyEnableId, 1);
	                return false;
	            }
	            else if (_Method == EEnableMethod.BySoulStone && _Knight.SoulStoneEnableCost != -1 &&
	                     Player.Ins.Asset.Exist(_Knight.SoulStoneId, _Knight.SoulStoneEnableCost) == false)
	            {
	                _ErrCode.SetError(eError.ErrNotEnough, _Knight.SoulStoneId, 1);
	                return false;
	            }

	            return true;
	        }

	        /// <summary>
	        /// Unlike the other operations, the module and message ids are set here rather than in
	        /// the constructor, because they depend on the method. They must be set before
	        /// base.PrepareRequest so that it creates the matching request type.
	        /// </summary>
	        protected override ReqPack PrepareRequest()
	        {
	            ReqPack req = null;
	            if (_Method == EEnableMethod.ByCurrency)
	            {
	                _ModID = 104;
	                _ReqID = 12003;
	                _RspID = 42003;
	                ReqKnightPack.ReqKnightBuy tmp = (ReqKnightPack.ReqKnightBuy) base.PrepareRequest();
	                tmp.knightID = _Knight.ProtoID;
	                req = tmp;
	            }
	            else if (_Method == EEnableMethod.BySoulStone)
	            {
	                _ModID = 104;
	                _ReqID = 12004;
	                _RspID = 42004;
	                ReqKnightPack.ReqKnightActivate tmp = (ReqKnightPack.ReqKnightActivate) base.PrepareRequest();
	                tmp.knightID = _Knight.ProtoID;
	                req = tmp;
	            }
	            return req;
	        }

	        /// <summary>
	        /// Deducts the resource for the chosen method and then enables the knight; only the
	        /// currency path passes a notice text to Del.
	        /// </summary>
	        protected override void OnSuccess()
	        {
	            base.OnSuccess();
	            if (_Method == EEnableMethod.ByCurrency)
	            {
                    string notifyContent = string.Format("Buy Knight: {0}", _Knight.Name);
                    Player.Ins.Asset.Del(_Knight.CurrencyEnableId, _Knight.CurrencyEnableCost, notifyContent);
	            }
	            else if (_Method == EEnableMethod.BySoulStone)
	            {
	                Player.Ins.Asset.Del(_Knight.SoulStoneId, _Knight.SoulStoneEnableCost, string.Empty);
	            }
                _Knight.Enabled = true;
                TaskHub.Ins.CheckDailyTaskCompleted();
            }
        }

	    /// <summary>
	    /// Requests a switch of the active knight to a list index, which is stored locally only
	    /// after success.
	    /// </summary>
	    public class ChangeActiveKnight : QsNetOperation
	    {
	        protected int toActivateIndex = -1;

	        public ChangeActiveKnight(int index)
	        {
	            toActivateIndex = index;

	            _ModID = 104;
	            _ReqID = 12006;
	            _RspID = 42006;
	        }

	        public override bool CanExecute()
	        {
	            bool ret = base.CanExecute();
	            if (ret == false)
	                return ret;

	            // Only an enabled knight can become active.
	            if (Player.Ins.Asset.Knights[toActivateIndex].Enabled == false)
	            {
	                _ErrCode.SetError(eError.ErrNotEnough, Player.Ins.Asset.Knights[toActivateIndex].ProtoID,
	                    (int) QsType.Knight);
	                ret = false;
	            }
	            return ret;
	        }

	        protected override ReqPack PrepareRequest()
	        {
	            ReqKnightPack.ReqKnightSelect req = (ReqKnightPack.ReqKnightSelect) base.PrepareRequest();
	            req.knightID = Player.Ins.Asset.Knights[toActivateIndex].ProtoID;
	            return req;
	        }

	        protected override void OnSuccess()
	        {
	            base.OnSuccess();
	            // Stores the list index, not the prototype id.
	            Player.Ins.Asset.ActiveKnightIndex = toActivateIndex;
                TaskHub.Ins.CheckDailyTaskCompleted();
            }
	        /// <summary>
	        /// In mock mode the simulated server records the change through the same index.
	        /// </summary>
	        protected override void MockResponse()
	        {
	            base.MockResponse();
	            DataSim.MockServer.Ins.KnightChangeActive(toActivateIndex);
	        }
	    }

	    /// <summary>
	    /// Full server sync of every knight: it can check local state against the response, then
	    /// rebuilds all knight state from the response.
	    /// </summary>
	    public class SyncData : QsSyncOperation
	    {
	        public SyncData(bool checkData)
	            : base(checkData)
	        {
	            _ModID = 104;
	            _ReqID = 12001;
	            _RspID = 42001;
	        }

	        /// <summary>
	        /// The response lists only enabled knights, each with one-based levels, gem ids and
	        /// equip ids. Any knight missing from the list ends up disabled and reset.
	        /// </summary>
	        protected override void ProcessResponse(RspPack pack)
	        {
	            RspKnightPack.RspKnightSyncData rsp = (RspKnightPack.RspKnightSyncData) pack;

	            // Check mode only asserts that local and server state match; the overwrite that
	            // follows always runs.
	            if (_CheckData == true)
	            {
	                //! Check #1 enable state
	                foreach (var kd in Player.Ins.Asset.Knights)
	                {
	                    KnightData local = kd;
	                    // Array.Find returns null when the server does not list this knight, and
	                    // that case is asserted to be disabled.
	                    RspKnightPack.KnightInfo match = Array.Find(rsp.listInfo,
	                        delegate(RspKnightPack.KnightInfo element)
	                        {
	                            return element.id.Equals(local.ProtoID);
	                        });
	                    if (match == null)
	                    {
	                        AssertEqual(local.Enabled, false);
                        }
	                }
	                foreach (var pair in rsp.listInfo)
	                {
	                    KnightData kd = Player.Ins.Asset.GetObject<KnightData>(pair.id);
	                    AssertEqual(kd.Enabled, true);
	                    // Server levels are one-based, so 1 is subtracted before comparing with
	                    // the zero-based local values.
	                    AssertEqual(kd.StarLevel, pair.starLv - 1);
	                    AssertEqual(kd.Level, pair.level - 1);
	                    for (int i = 0; i < pair.embed.Length; i++)
	                    {
	                        AssertEqual(kd.GemSlotLocal[i], pair.embed[i]);
	                        AssertEqual(kd.GemSlotRemoteSnap[i], pair.embed[i]);
	                    }
	                    for (int i = 0; i < kd.NumEquipSlot; i++)
	                    {
	                        AssertEqual(kd.EquipSlotLocal[i].ProtoId, pair.equipId[i]);
	                        AssertEqual(kd.EquipSlotLocal[i].InsId, pair.equipInsId[i]);
	                        AssertEqual(kd.EquipSlotRemoteSnap[i].ProtoId, pair.equipId[i]);
	                        AssertEqual(kd.EquipSlotRemoteSnap[i].InsId, pair.equipInsId[i]);
	                    }
	                }

	                //! Check #2 active id
	                int activeIndex =
	                    Player.Ins.Asset.Knights.FindIndex(delegate(KnightData x) { return x.ProtoID.Equals(rsp.activeId); });
	                AssertEqual(Player.Ins.Asset.ActiveKnightIndex, activeIndex);
	            }

	            // Every knight is first reset to its freshly constructed state, so knights the
	            // server does not list end up disabled with empty slots.
	            foreach (var kd in Player.Ins.Asset.Knights)
	            {
	                kd.Enabled = false;

	                kd.Level = 0;
	                kd.StarLevel = 0;

	                for (int i = 0; i < kd.NumGemSlot; i++)
	                {
	                    kd.GemSlotLocal[i] = kd.SlotEmptyId;
	                    kd.GemSlotRemoteSnap[i] = kd.SlotEmptyId;
	                }
	                for (int i = 0; i < kd.NumEquipSlot; i++)
	                {
	                    kd.EquipSlotLocal[i].ProtoId = kd.SlotEmptyId;
	                    kd.EquipSlotLocal[i].InsId = kd.SlotEmptyId;
	                    kd.EquipSlotRemoteSnap[i].ProtoId = kd.SlotEmptyId;
	                    kd.EquipSlotRemoteSnap[i].InsId = kd.SlotEmptyId;
	                }
	            }
	            // Falls back to index 0 if no knight matches the server's active id in the search
	            // below.
	            Player.Ins.Asset.ActiveKnightIndex = 0;

	            foreach (var pair in rsp.listInfo)
	            {
	                KnightData kd = Player.Ins.Asset.GetObject<KnightData>(pair.id);
	                kd.Enabled = true;
	                // Converts the server's one-based levels to zero-based; a server level 1
	                // becomes 0.
	                kd.StarLevel = pair.starLv - 1;
	                kd.Level = pair.level - 1;
	                // A length mismatch is only logged, and the copy below still uses the server
	                // array's length for both slot copies.
	                if (pair.embed.Length != kd.NumGemSlot)
	                {
	                    Debug.LogWarning("Client/Server Gem Slot not match");
	                }
	                for (int i = 0; i < pair.embed.Length; i++)
	                {
	                    kd.GemSlotLocal[i] = pair.embed[i];
	                    kd.GemSlotRemoteSnap[i] = pair.embed[i];
	                }

	                if (pair.equipId.Length != kd.NumEquipSlot ||
	                    pair.equipInsId.Length != kd.NumEquipSlot)
	                {
	                    Debug.LogError("Client/Server Equip Slot not match");
	                }
	                for (int i = 0; i < pair.equipId.Length; i++)
	                {
	                    kd.EquipSlotLocal[i].ProtoId = pair.equipId[i];
	                    kd.EquipSlotLocal[i].InsId = pair.equipInsId[i];
	                    kd.EquipSlotRemoteSnap[i].ProtoId = pair.equipId[i];
	                    kd.EquipSlotRemoteSnap[i].InsId = pair.equipInsId[i];
                    }
	            }


	            // Finds the list index whose prototype id equals the server's active id; the first
	            // match wins.
	            for (int i = 0; i < Player.Ins.Asset.Knights.Count; i++)
	            {
	                if (Player.Ins.Asset.Knights[i].ProtoID == rsp.activeId)
	                {
	                    Player.Ins.Asset.ActiveKnightIndex = i;
	                    break;
	                }
	            }
	        }

	        /// <summary>
	        /// Fills knights from the simulated server's records. Levels are copied without the
	        /// one-based offset, and only gem slots and the active index are set; equip slots keep
	        /// their current values.
	        /// </summary>
	        protected override void MockResponse()
	        {
	            foreach (var kr in DataSim.MockServer.Ins.KnightRecords)
	            {
	                KnightData kd = Player.Ins.Asset.GetObject<KnightData>(kr.KnightId);
	                kd.Enabled = kr.Enabled;
	                // Mock records already store zero-based levels, unlike the real response.
	                kd.Level = kr.Lv;
	                kd.StarLevel = kr.StarLv;
	                for (int i = 0; i < kd.NumGemSlot; i++)
	                {
	                    kd.GemSlotLocal[i] = kr.GearId[i];
	                    kd.GemSlotRemoteSnap[i] = kr.GearId[i];
	                }
	            }
	            Player.Ins.Asset.ActiveKnightIndex = DataSim.MockServer.Ins.KnightActiveIndex;
	        }
	    }

        /// <summary>
        /// Selects how much is stacked on the base value: Base uses none, Equiped adds confirmed
        /// gems and equips, and Total adds the pet, talents and lobby bonuses as well.
        /// </summary>
        protected enum ValueMode : int
        {
            Base = 0,
            Equiped = 1,
            Total = 2,
        }
    }
}
