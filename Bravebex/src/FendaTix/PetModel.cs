/*
 * Builds a list of PetModel objects from CSV text and serves per-level and per-star stats from
 * them. LoadFromCsv first reads the base sheet, one pet per row, and sizes each pet's tables from
 * its NumLevelMax and NumStarLevelMax. It then fills each pet from one level sheet and one star
 * sheet, matched by the pet's Index. The Get methods index those tables directly by zero-based
 * level and star. Any mismatch between the pets and the sheets makes the whole load return null.
 */
#define AUTOLOG
using System;
using System.Collections.Generic;
using System.Linq;

namespace FendaTix
{
	// 角色固有模型，区别与扩展模型
	public class PetModel : BaseModel
	{
		// 模型的显示预制
		public UnityEngine.GameObject UIPrefab;
		// 对应游戏中使用的ID
		public int InGameID;

		public UIBackgroundCtrl UIBackground;
		public UnityEngine.GameObject Lottery;

		// 宠物属性
		public int Attribute;
		// 天赋描述
		public string TalentDesc;

		// 最高星级
		public int NumStarLevelMax;
		// 最高等级
		public int NumLevelMax;

		/// <summary>
		/// Position used to pair this pet with its level table, star table and scene assets.
		/// </summary>
		public int Index;
		
		// 金币解锁ID
		public int CurrencyEnableId;
		// 金币数目
		public int CurrencyEnableCost;
		// 魂石解锁ID
		public int SoulStoneEnableCost;
		// 魂石ID
		public int SoulStoneId;

		// 大厅宠物统帅值加成
		public float LobbyDamageGain;
		// 大厅宠物积分加成
		public float LobbyScoreGain;

		// 伤害
		public int[,] DamageTable;
		// 金币加成
		public float[,] CoinGainTable;
		// 积分加成
		public float[,] ScoreGainTable;
		// 生命
		public float[,] LifeTable;

		// 升级花费
		public int[] LevelUpCostId;
		public int[] LevelUpCostCnt;

		// 星级花费
		public int [] StarUpCostId;
		public int [] StarUpCostCnt;

		// 星级描述
		public string[] StarDesc;
		// 星级伤害附加
		public int[] StarExtDamageGain;

		// 每星天赋修改器
		public QsModifier[][] TalentModifiers;

		// 基础伤害
		public int GetBaseDamage(int level, int starLevel)
		{
			// Adds the running star bonus to the table cell: DamageTable[3,1] = 40 with
			// StarExtDamageGain[1] = 10 gives 50. A level or star at or past its maximum throws
			// IndexOutOfRangeException.
			return DamageTable[level, starLevel] + StarExtDamageGain[starLevel];
		}

		// 基础金币加成
		public float GetBaseCoinGain(int level, int starLevel)
		{
			// Holds a fraction, not a percent, so a sheet cell of 25% is stored here as 0.25.
			return CoinGainTable[level, starLevel];
		}

		// 基础积分加成
		public float GetBaseScoreGain(int level, int starLevel)
		{
			return ScoreGainTable[level, starLevel];
		}

		// 基础生命
		public float GetBaseLife(int level, int starLevel)
		{
			return LifeTable[level, starLevel];
		}

		// 基础战力
		public float GetBaseAbility( int level, int starLevel)
		{
			// 伤害换算战力 x3
			return GetBaseDamage(level, starLevel) * 3;
		}

		// 查询修改器
		public QsModifier[] GetModifiers(int starLv)
		{
			// Each entry is the array ParseModifiers returned for that star's row in the star
			// sheet.
			return TalentModifiers[starLv];
		}

		/// <summary>
		/// Returns null when the counts of the three inputs disagree or a sheet position has no pet
		/// with that Index. Malformed numeric cells make int.Parse or float.Parse throw instead.
		/// Grids from SplitCsvGrid are indexed [column, row].
		/// </summary>
		public static List<PetModel> LoadFromCsv(
			string baseTable,
			List<string> lvTable,
			List<string> svTable
			)
		{
			List<PetModel> km = new List<PetModel>();
			PetModel pm;
			int i,ii;
			string[,] grid = CSVReader.SplitCsvGrid(baseTable, false);
			
			// 读取基础信息
			for (i = 2; i < grid.GetLength(1) - 2; i++)
			{
				// Pet rows start at row 2, and the last two rows of the grid are not read. Column
				// numbers below are fixed positions in the base sheet.
				pm = new PetModel();
				pm.Parse(EBaseProperty.ProtoID, grid[0, i]);
				pm.Parse(EBaseProperty.DataType, grid[1, i]);
				pm.Parse(EBaseProperty.Name, grid[2, i]);
				pm.Parse(EBaseProperty.Desc, grid[3, i]);
				pm.Parse(EBaseProperty.UISpriteName, grid[4, i]);
				pm.Parse(EBaseProperty.UISpriteSmall, grid[5, i]);
				pm.Parse(EBaseProperty.UIFrameName, grid[6, i]);
				pm.Parse(EBaseProperty.ColorGrade, grid[7, i]);
				pm.Parse(EBaseProperty.SingleTon, grid[8, i]);
				pm.Parse(EBaseProperty.Tag, grid[9, i]);
				pm.Index = int.Parse(grid[10, i]);
			    pm.InGameID = int.Parse(grid[11, i]);
				pm.Attribute = int.Parse(grid[12, i]);
			    pm.TalentDesc = grid[13, i];
				pm.NumLevelMax = int.Parse(grid[14, i]);
				pm.NumStarLevelMax = int.Parse(grid[15, i]);
				int currPrice = int.Parse(grid[16, i]);
				int softPrice = int.Parse(grid[17, i]);
				// The first price that is not -1 wins. For example, currPrice -1 and softPrice 500
				// give id 10002 and cost 500, and both -1 leave the pet with no currency unlock.
				if (currPrice != -1) {
					pm.CurrencyEnableId = 10001;
					pm.CurrencyEnableCost = currPrice;
				}else if (softPrice != -1) {
					pm.CurrencyEnableId = 10002;
					pm.CurrencyEnableCost = softPrice;
				}else {
					pm.CurrencyEnableId = -1;
					pm.CurrencyEnableCost = -1;
				}
				pm.SoulStoneEnableCost = int.Parse(grid[18, i]);
				// Columns 20 and 21 are not read.
				pm.SoulStoneId = int.Parse(grid[19, i]);

				pm.LobbyDamageGain = float.Parse(grid[22, i]);
				pm.LobbyScoreGain = float.Parse(grid[23, i]);

				// Every level sheet and star sheet read later needs at least NumLevelMax or
				// NumStarLevelMax data rows, starting at row 2.
				pm.DamageTable = new int[pm.NumLevelMax, pm.NumStarLevelMax];
				pm.CoinGainTable = new float[pm.NumLevelMax, pm.NumStarLevelMax];
				pm.ScoreGainTable = new float[pm.NumLevelMax, pm.NumStarLevelMax];
				pm.LifeTable = new float[pm.NumLevelMax, pm.NumStarLevelMax];
				pm.LevelUpCostId = new int[pm.NumLevelMax];
				pm.LevelUpCostCnt = new int[pm.NumLevelMax];
				pm.StarDesc = new string[pm.NumStarLevelMax];
				pm.StarUpCostId = new int[pm.NumStarLevelMax];
				pm.StarUpCostCnt = new int[pm.NumStarLevelMax];
				pm.StarExtDamageGain = new int[pm.NumStarLevelMax];
				pm.TalentModifiers = new QsModifier[pm.NumStarLevelMax][];
				
				km.Add(pm);
			}
			// One level sheet and one star sheet are expected per pet.
			if (km.Count != svTable.Count || km.Count != lvTable.Count)
			{
				DataUtilities.LogError("Pet baseinfo count does not match with unity config count");
				return (null);
			}
			
			// 读取各宠物等级表
			for (i = 0; i < lvTable.Count; ++i)
			{
				// Sheet position i pairs with the pet whose Index equals i, not with the i-th base
				// row. If no pet has that Index, the whole load is abandoned.
				pm = km.Find( x => { return (x.Index == i);} );
				if (pm == null)
				{
					DataUtilities.LogError(string.Format("model level table with index {0} not found", i));
					return (null);
				}
				grid = CSVReader.SplitCsvGrid(lvTable[i], false);
				
				// 读取伤害数值
				for(int a = 0; a < pm.NumLevelMax; ++a)
				{
					for(ii = 0; ii < pm.NumStarLevelMax; ++ii)
					{
						// Each star takes three columns starting at column 1, in the order health,
						// damage, then percent. Star ii therefore uses columns 1+3ii to 3+3ii.
						int row = 2 + a;
						// Pet level sheets put health before damage: star 1 reads health from
						// column 4 and damage from column 5.
						int col = 2 + ii * 3;
						pm.DamageTable[a,ii] = int.Parse(grid[col,row]);
					}
				}
				// 读取生命数值
				for(int a = 0; a < pm.NumLevelMax; ++a)
				{
					for(ii = 0; ii < pm.NumStarLevelMax; ++ii)
					{
						int row = 2 + a;
						int col = 1 + ii * 3;
						// Health cells are parsed as floats to match the table.
						pm.LifeTable[a,ii] = float.Parse(grid[col,row]);
					}
				}
				// 读取积分加成
				for(int a = 0; a < pm.NumLevelMax; ++a)
				{
					for(ii = 0; ii < pm.NumStarLevelMax; ++ii)
					{
						int row = 2 + a;
						int col = 3 + ii * 3;
						// Removes the current culture's percent symbol and divides by 100, so
						// "25%" becomes 25 and then 0.25. float.Parse also reads the decimal
						// separator from the current culture.
						string am = grid[col,row].Replace(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.PercentSymbol,string.Empty);
						float t = float.Parse(am);
						float r = t / 100.0f;
                        pm.ScoreGainTable[a, ii] = r;
					}
				}
				// 读取金币加成
				for(int a = 0; a < pm.NumLevelMax; ++a)
				{
					for(ii = 0; ii < pm.NumStarLevelMax; ++ii)
					{
						int row = 2 + a;
						// Reads the same column as the score gain, so coin gain always equals
						// score gain.
						int col = 3 + ii * 3;
						string am = grid[col,row].Replace(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.PercentSymbol,string.Empty);
						float t = float.Parse(am);
						float r = t / 100.0f;
						pm.CoinGainTable[a,ii] = r;
					}
				}
				// 读取升级花费
				for(int a = 0; a < pm.NumLevelMax - 1; ++a)
				{
					// Only NumLevelMax - 1 rows are read, from columns 13 and 14, so the last
					// LevelUpCost entries stay 0.
					int row = 2 + a;
					pm.LevelUpCostId[a] = int.Parse(grid[13, row]);
					pm.LevelUpCostCnt[a] = int.Parse(grid[14, row]);
				}

				// The star sheet replaces the level grid, with star j read from row 2 + j.
				grid = CSVReader.SplitCsvGrid(svTable[i], false);
				// 读取星级数值
				for (int j = 0; j < pm.NumStarLevelMax; ++j)
				{
					int row = 2 + j;
					pm.StarDesc[j] = grid[1, row];
					// Every star upgrade costs the pet's own soul stone, taken from base column
					// 19.
					pm.StarUpCostId[j] = pm.SoulStoneId;
					pm.StarUpCostCnt[j] = int.Parse(grid[2, row]);
					pm.StarExtDamageGain[j] = int.Parse(grid[3, row]);
					// A sheet sequence of 0, 10, 20 is stored as 0, 10, 30. This running total is
					// what GetBaseDamage adds.
					if ( j > 0 )
					{
						// 星级伤害连续收益堆叠
						pm.StarExtDamageGain[j] += pm.StarExtDamageGain[j - 1];
					}
					// Pet star sheets have no skill or sprite columns; the modifiers are in column
					// 4.
					pm.TalentModifiers[j] = QsModifier.ParseModifiers(grid[4, row], pm.ProtoID);
				}
			}

			// The list keeps the base-sheet row order, not Index order.
			return (km);
		}
	}
}
