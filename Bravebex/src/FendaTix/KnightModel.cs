/*
 * Defines a character's fixed data and reads it from CSV text: a base table with one row per
 * character, plus one level table and one star table per character. LoadFromCsv first builds every
 * model from the base rows and sizes its per-level and per-star arrays. It then pairs each level
 * and star table with the model whose Index equals the table's list position, and fills those
 * arrays. The lookup methods index these arrays by zero-based level and star, so lv must be below
 * NumLevelMax and starLv below NumStarLevelMax. The Unity prefab fields are not set here; the
 * caller assigns them.
 */
#define AUTOLOG
using System;
using System.Collections.Generic;
using System.Linq;

namespace FendaTix
{
	// 角色固有模型，区别与扩展模型
	public class KnightModel : BaseModel
	{
		// 模型的显示预制
		public UnityEngine.GameObject UIPrefab;
		public UIBackgroundCtrl UIBackground;
		public UnityEngine.GameObject Lottery;

		//角色编号,用于游戏中使用
		public int InGameID;

		public int Index;

		// 天赋描述
		public string TalentDesc;

		// 最高星级
		public int NumStarLevelMax;
		// 金币解锁ID
		public int CurrencyEnableId;
		// 金币数目
		public int CurrencyEnableCost;
		// 魂石解锁ID
		public int SoulStoneEnableCost;
		// 魂石ID
		public int SoulStoneId;
		// 最高等级
		public int NumLevelMax;
		
		// 暴击加成参数
		public QsCriAtkParam CriStrike = new QsCriAtkParam();
		
		// 暴怒加成参数
		public QsRageParam RageParam = new QsRageParam();

		// 大厅角色统帅值加成
		public float LobbyDamageGain;
		// 大厅角色积分加成
		public float LobbyScoreGain;

		// 伤害
		public int[,] DamageTable;
		// 生命
		public int[,] HealthTable;
		// 积分加成
		public float[,] ScoreGainTable;
		// 升级花费
		public int[] LevelUpCostId;
		public int[] LevelUpCostCnt;
		// 技能
		public QsSkillParam[,] SkillTable;

		// 星级描述
		public string[] StarDesc;

		// 星级花费
		public int [] StarUpCostId;
		public int [] StarUpCostCnt;

		// 星级伤害附加
		public int[] StarExtDamageGain;

		// 每星触发Atk类型
		public ETriggerAtkType[] TriggerAtkType;

		// 每星天赋修改器
		public QsModifier[][] TalentModifiers;

		// 每星技能的文字描述
		public string[][] TalentSkillSprite;
		public string[][] TalentSkillDesc;

		// 每个阶级的装备栏位需求
		public GemSlotReq[] GemSlotsReq;

		// 对应的圣物槽需求
		public int SlotEmptyId = -1;

		// 槽位数目
		public int NumGemSlot = 4;

		// 装备栏位数目
		public int NumEquipSlot = 5;

		// 基础伤害
		public int GetBaseDamage( int lv, int starLv)
		{
			// StarExtDamageGain already holds the running total over stars. For example, if the
			// star table gives 10 and then 5, star 1 adds 15 to DamageTable[lv, 1].
			return DamageTable[lv, starLv] + StarExtDamageGain[starLv];
		}

		// 基础生命
		public int GetBaseHealth(int lv, int starLv)
		{
			return HealthTable[lv, starLv];
		}

		// 基础积分加成
		public float GetBaseScoreGain(int lv, int starLv)
		{
			return ScoreGainTable[lv, starLv];
		}

		// 基础战力
		public int GetBaseAbility( int lv, int starLv)
		{
			// 伤害换算战力 x1
			// 生命换算战力 x1/3
			return GetBaseDamage(lv, starLv) + GetBaseHealth(lv, starLv) / 3;
		}

		// 查询基础技能参数
		public QsSkillParam GetBaseSkillParam(int starLv, int skillId)
		{
			// skillId selects one of the 5 skill columns. The result is a new instance built from
			// the stored entry, not the stored entry itself.
			QsSkillParam bp = new QsSkillParam(SkillTable[starLv, skillId]);
			return (bp);
		}

		// 查询触发类型
		public ETriggerAtkType GetTriggerAtkType(int starLv)
		{
			return TriggerAtkType[starLv];
		}

		// 查询修改器
		public QsModifier[] GetModifiers(int starLv)
		{
			return TalentModifiers[starLv];
		}

		// 查询技能的贴图列表
		public string[] GetTalentSkillSprites(int starLv)
		{
			return TalentSkillSprite[starLv];
		}
		// 查询技能描述文字
		public string[] GetTalentSkillDesc(int starLv)
		{
			return TalentSkillDesc[starLv];
		}

		/// <summary>
		/// The grids are indexed [column, row]. The lvTable and svTable lists are matched to models
		/// by Index rather than by row order. The method returns null if the table counts differ or
		/// an Index is missing, and the first malformed number throws.
		/// </summary>
		public static List<KnightModel> LoadFromCsv(
			string baseTable,
			List<string> lvTable,
			List<string> svTable
			)
		{
			List<KnightModel> km = new List<KnightModel>();
			KnightModel bm;
			int i,c;

			string[,] grid = CSVReader.SplitCsvGrid(baseTable, false);
			
			// 读取基础信息
			for (i = 2; i < grid.GetLength(1) - 2; i++)
			{
				bm = new KnightModel();
				bm.Parse(EBaseProperty.ProtoID, grid[0, i]);
				bm.Parse(EBaseProperty.DataType, grid[1, i]);
				bm.Parse(EBaseProperty.Name, grid[2, i]);
				bm.Parse(EBaseProperty.Desc, grid[3, i]);
				bm.Parse(EBaseProperty.UISpriteName, grid[4, i]);
				bm.Parse(EBaseProperty.UISpriteSmall, grid[5, i]);
				bm.Parse(EBaseProperty.UIFrameName, grid[6, i]);
				bm.Parse(EBaseProperty.ColorGrade, grid[7, i]);
				bm.Parse(EBaseProperty.SingleTon, grid[8, i]);
				bm.Parse(EBaseProperty.Tag, grid[9, i]);
				bm.Index = int.Parse(grid[10, i]);
                bm.InGameID = int.Parse(grid[11, i]);
                bm.TalentDesc = grid[12, i];
				// The maximum star comes from column 14 and the maximum level from column 13, in
				// that order.
				bm.NumStarLevelMax = int.Parse(grid[14, i]);
				bm.NumLevelMax = int.Parse(grid[13, i]);
				int currPrice = int.Parse(grid[15, i]);
				int softPrice = int.Parse(grid[16, i]);
				// Column 15 takes precedence over column 16 when it is not -1. If both are -1, id
				// and cost are both set to -1.
				if (currPrice != -1) {
					bm.CurrencyEnableId = 10001;
					bm.CurrencyEnableCost = currPrice;
				}else if (softPrice != -1) {
					bm.CurrencyEnableId = 10002;
					bm.CurrencyEnableCost = softPrice;
				}else {
					bm.CurrencyEnableId = -1;
					bm.CurrencyEnableCost = -1;
				}
				bm.SoulStoneEnableCost = int.Parse(grid[17, i]);
				bm.SoulStoneId = int.Parse(grid[22, i]);

				// The critical-hit cell is "probGain,damGain", and the rage cell is three
				// comma-separated floats.
				string[] mStr = grid[18, i].Split(',');
				bm.CriStrike.ProbGain = float.Parse(mStr[0]);
				bm.CriStrike.DamGain = float.Parse(mStr[1]);
				
				mStr = grid[19, i].Split(',');
				bm.RageParam.HitGrow = float.Parse(mStr[0]);
				bm.RageParam.KillRatio = float.Parse(mStr[1]);
				bm.RageParam.RageLastTime = float.Parse(mStr[2]);
				
				string[] lvStr = grid[20,i].Split(',');
				string[] starStr = grid[21,i].Split(',');

				// A count mismatch only logs a warning. Missing entries default to 0 and extra
				// ones are ignored. For example, with "5,10" and 4 slots, the level requirements
				// become 5, 10, 0, 0.
				if(lvStr.Length != bm.NumGemSlot || starStr.Length != bm.NumGemSlot)
				{
					DataUtilities.LogWarning("equip slot not match");
				}
				bm.GemSlotsReq = new GemSlotReq[bm.NumGemSlot];
				for( c = 0; c < bm.NumGemSlot; ++c)
				{
					bm.GemSlotsReq[c].LevelReq = ( c < lvStr.Length)?int.Parse(lvStr[c]):0;
					bm.GemSlotsReq[c].StarReq = ( c < starStr.Length)?int.Parse(starStr[c]):0;
				}

				bm.LobbyDamageGain = float.Parse(grid[23, i]);
				bm.LobbyScoreGain = float.Parse(grid[24, i]);

				// These arrays are only sized here. They are filled in the second pass from the
				// level and star tables.
				bm.DamageTable = new int[bm.NumLevelMax, bm.NumStarLevelMax];
				bm.HealthTable = new int[bm.NumLevelMax, bm.NumStarLevelMax];
				bm.ScoreGainTable = new float[bm.NumLevelMax, bm.NumStarLevelMax];
				bm.LevelUpCostId = new int[bm.NumLevelMax];
				bm.LevelUpCostCnt = new int[bm.NumLevelMax];
				bm.StarUpCostId = new int[bm.NumStarLevelMax];
				bm.StarUpCostCnt = new int[bm.NumStarLevelMax];
				bm.StarDesc = new string[bm.NumStarLevelMax];
				bm.StarExtDamageGain = new int[bm.NumStarLevelMax];
				bm.SkillTable = new QsSkillParam[bm.NumStarLevelMax, 5];
				bm.TriggerAtkType = new ETriggerAtkType[bm.NumStarLevelMax];
				bm.TalentModifiers = new QsModifier[bm.NumStarLevelMax][];
				bm.TalentSkillSprite = new string[bm.NumStarLevelMax][];
				bm.TalentSkillDesc = new string[bm.NumStarLevelMax][];
				
				km.Add(bm);
			}
			// Each base row needs exactly one level table and one star table. A mismatch discards
			// the whole load.
			if (km.Count != svTable.Count || km.Count != lvTable.Count)
			{
				DataUtilities.LogError("Knight baseinfo count does not match with unity config count");
				return (null);
			}

			
			// 读取各角色等级表
			for (i = 0; i < lvTable.Count; ++i)
			{
				// Find runs immediately, so the lambda sees the current i. Index values must
				// therefore cover 0 to count-1.
				bm = km.Find( x => { return (x.Index == i);} );
				if (bm == null)
				{
					DataUtilities.LogError(string.Format("model level table with index {0} not found", i));
					return (null);
				}
				grid = CSVReader.SplitCsvGrid(lvTable[i], false);
				
				// 读取战斗力数值
				for(int a = 0; a < bm.NumLevelMax; ++a)
				{
					for(int b = 0; b < bm.NumStarLevelMax; ++b)
					{
						// Each level uses row 2+a, and each star b uses three columns: damage at
						// 1+3b, health at 2+3b and score at 3+3b. For example, star 2 reads
						// columns 7, 8 and 9.
						int row = 2 + a;
						int col = 1 + b * 3;
						bm.DamageTable[a,b] = int.Parse(grid[col,row]);
					}
				}
				// 读取生命数值
				for(int a = 0; a < bm.NumLevelMax; ++a)
				{
					for(int b = 0; b < bm.NumStarLevelMax; ++b)
					{
						int row = 2 + a;
						int col = 2 + b * 3;
						bm.HealthTable[a,b] = int.Parse(grid[col,row]);
					}
				}
				// 读取积分加成
				for(int a = 0; a < bm.NumLevelMax; ++a)
				{
					for(int b = 0; b < bm.NumStarLevelMax; ++b)
					{
						int row = 2 + a;
						int col = 3 + b * 3;
						// The current culture's percent sign is removed, and the number is parsed
						// with the current culture and scaled down. For example, "12.5%" becomes
						// 0.125.
						string am = grid[col,row].Replace(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.PercentSymbol,string.Empty);
						float t = float.Parse(am);
						float r = t / 100.0f;
						bm.ScoreGainTable[a,b] = r;
					}
				}
				// 读取升级花费
				for(int a = 0; a < bm.NumLevelMax - 1; ++a)
				{
					int row = 2 + a;
					bm.LevelUpCostId[a] = int.Parse(grid[13, row]);
					bm.LevelUpCostCnt[a] = int.Parse(grid[14, row]);
				}
			
				grid = CSVReader.SplitCsvGrid(svTable[i], false);
				// 读取星级数值
				for (int j = 0; j < bm.NumStarLevelMax; ++j)
				{
					// The star table has one row per star, starting at row 2.
					int row = 2 + j;
					bm.StarDesc[j] = grid[1, row];
					// The star-up cost item is always this character's SoulStoneId.
					bm.StarUpCostId[j] = bm.SoulStoneId;
					bm.StarUpCostCnt[j] = int.Parse(grid[2, row]);
					bm.StarExtDamageGain[j] = int.Parse(grid[3, row]);
					// Column 3 is stored as a running sum. For example, 10, 5, 8 become 10, 15,
					// 23, which is what GetBaseDamage expects.
					if ( j > 0 )
					{
						// 星级伤害连续收益堆叠
						bm.StarExtDamageGain[j] += bm.StarExtDamageGain[j - 1];
					}
					// Columns 4 to 8 map to skill slots 0 to 4.
					bm.SkillTable[j, 1] = ParseSkillParam(grid[5, row]);
					bm.SkillTable[j, 0] = ParseSkillParam(grid[4, row]);
					bm.SkillTable[j, 2] = ParseSkillParam(grid[6, row]);
					bm.SkillTable[j, 3] = ParseSkillParam(grid[7, row]);
					bm.SkillTable[j, 4] = ParseSkillParam(grid[8, row]);
					// Enum.Parse here is case-sensitive and throws on a name not found in
					// ETriggerAtkType.
					bm.TriggerAtkType[j] = (ETriggerAtkType)Enum.Parse(typeof(ETriggerAtkType), grid[9, row]);
					// ProtoID has already been set by the earlier Parse of column 0.
					bm.TalentModifiers[j] = QsModifier.ParseModifiers(grid[10, row], bm.ProtoID);
					
					// Each star has exactly two talent skill entries. Their sprite and text come
					// from column pairs 11/12 and 13/14, trimmed of whitespace.
					bm.TalentSkillSprite[j] = new string[2];
					bm.TalentSkillDesc[j] = new string[2];
					bm.TalentSkillSprite[j][0] = grid[11, row].Trim();
					bm.TalentSkillDesc[j][0] = grid[12, row].Trim();
					bm.TalentSkillSprite[j][1] = grid[13, row].Trim();
					bm.TalentSkillDesc[j][1] = grid[14, row].Trim();
				}
			}

			return (km);
		}
		
		/// <summary>
		/// The text must hold at least eight comma-separated floats, in the order assigned below.
		/// Fewer throws IndexOutOfRangeException, and any extra values are ignored.
		/// </summary>
		private static QsSkillParam ParseSkillParam(string text)
		{
			string[] st = text.Split(',');
			QsSkillParam sp = new QsSkillParam()
			{
				CoolDown = float.Parse(st[0]),
				AttackCnt = float.Parse(st[1]),
				RatioGain = float.Parse(st[2]),
				BaseGain = float.Parse(st[3]),
				StunTime = float.Parse(st[4]),
				TriggerAtkProb = float.Parse(st[5]),
				TriggerAtkMinInterval = float.Parse(st[6]),
				TriggerAtkRatio = float.Parse(st[7]),
			};
			return sp;
		}
	}
}
