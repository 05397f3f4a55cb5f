/*
 * Holds one equipment definition and derives its level-dependent numbers. Parse fills the fields
 * one CSV cell at a time, and each stat is stored as a base and a per-level growth that the Get
 * methods combine as base plus growth times level. Level-up costs come from static tables shared
 * by all equipment, scaled by this item's integer ratios. The recycle methods sum those costs over
 * the levels already gained, apply a discount and add a flat base. GetEffectValue turns the stats
 * into display strings chosen by the slot id.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

namespace FendaTix
{
	public class EquipModel : MediumModel, IPickableModel, ICompTargetModel, IEquipModel
	{
		/// <summary>
		/// Base and per-level growth pairs; Parse fills each pair from one "base,growth" cell.
		/// </summary>
		private float DamageBase { get; set; }
		private float DamageGrowth { get; set; }
		private float HealthBase { get; set; }
		private float HealthGrowth { get; set; }
		private float CriAtkProbBase { get; set; }
		private float CriAtkProbGrowth { get; set; }
		private float CriAtkDamBase { get; set; }
		private float CriAtkDamGrowth { get; set; }
		private float RageRatioBase { get; set; }
		private float RageRatioGrowth { get; set; }

		/// <summary>
		/// Keys for Parse. The numbers are not CSV column indexes, which the loader chooses
		/// separately.
		/// </summary>
		public enum EEquipProperty
		{
			Quality = 0,
			EquipSlotId = 1,
			LevelMax = 2,
			RecycleBaseExp = 3,
			RecycleBaseCoin = 4,
			EffectDesc = 5,
			CompSources = 6,
			Damage = 7,
			Health = 8,
			CriAtkProb = 9,
			CriAtkDam = 10,
			RageKillGrowth = 11,
			LvUpExpRatio = 12,
			LvUpCoinRatio = 13,
			ExpRecycleDiscount = 14,
			CoinRecycleDiscount = 15
		}

		public int Quality { get; set; }
		public int EquipSlotId { get; set; }
		public int LevelMax { get; set; }
		public int RecycleBaseExp { get; set; }
		public int RecycleBaseCoin { get; set; }

		private int LvUpCoinRatio { get; set; }
		private int LvUpExpRatio { get; set; }
		/// <summary>
		/// A single table for all equipment, indexed by level and assigned by EquipModelConf.Awake.
		/// Each entry is multiplied by this item's ratio.
		/// </summary>
		public static int[] LvUpCoinCost { get; set; }
		public static int[] LvUpExpCost { get; set; }

		/// <summary>
		/// Null until Parse receives EffectDesc, so EffectCnt and GetEffectName need that parse
		/// first.
		/// </summary>
		private string[] EffectNames;
		public int EffectCnt { get { return EffectNames.Length; } }

		private float expRecycleDiscount { get; set; }
		private float coinRecycleDiscount { get; set; }

		public string GetEffectName(int index)
		{
			return EffectNames[index];
		}

		public string GetEffectValue(int level, int index)
		{
			// The slot id picks which stats are shown, and index picks the entry. For example,
			// slot 3 shows damage at index 0 and crit damage gain at index 1; any other slot or
			// index gives "Error". Damage and health are truncated to int.
			switch (EquipSlotId)
			{
				case 0:
					switch (index)
					{
						case 0:
							return ((int)GetDamage(level)).ToString();
					}
					break;
				case 1:
					switch (index)
					{
						case 0:
							return ((int)GetHealth(level)).ToString();
					}
					break;
				case 2:
					switch (index)
					{
						case 0:
							return ((int)GetDamage(level)).ToString();
						case 1:
							return UIUtilities.ValueToString(GetCriAtk(level).ProbGain, UIUtilities.NumericFormat.FloatLevel);
					}
					break;
				case 3:
					switch (index)
					{
						case 0:
							return ((int)GetDamage(level)).ToString();
						case 1:
							return UIUtilities.ValueToString(GetCriAtk(level).DamGain, UIUtilities.NumericFormat.FloatLevel);
					}
					break;
				case 4:
					switch (index)
					{
						case 0:
							return ((int)GetHealth(level)).ToString();
						case 1:
							return UIUtilities.ValueToString(GetRageRatio(level), UIUtilities.NumericFormat.FloatLevel);
					}
					break;
			}
			return "Error";
		}

		public int GetRecycleExp(int level, int exp)
		{
			// Adds the given exp to the cost of every level from 0 to level - 1, scales the sum by
			// the discount and adds RecycleBaseExp. For example, costs {10, 20}, ratio 3, level 2
			// and exp 5 give 5 + 30 + 60 = 95; times 0.4 that is 38, and a base of 10 makes 48.
			int totalExp = exp;
			for (int i = 0; i < level; i++)
			{
				totalExp += GetLvUpExp(i);
			}
			totalExp = Mathf.RoundToInt(totalExp * expRecycleDiscount);
			totalExp += RecycleBaseExp;
			return totalExp;
		}

		public int GetRecycleCoin(int level)
		{
			// Works like GetRecycleExp with no carried-in amount: it sums the coin costs for
			// levels 0 to level - 1, discounts the total and adds RecycleBaseCoin.
			int totalCoin = 0;
			for (int i = 0; i < level; i++)
			{
				totalCoin += GetLvUpCoin(i);
			}
			totalCoin = Mathf.RoundToInt(totalCoin * coinRecycleDiscount);
			totalCoin += RecycleBaseCoin;
			return totalCoin;
		}

		public float GetDamage(int level)
		{
			// Linear: with Damage "10,2", level 3 gives 16.
			return DamageBase + DamageGrowth * level;
		}

		public float GetHealth(int level)
		{
			return HealthBase + HealthGrowth * level;
		}

		public QsCriAtkParam GetCriAtk(int level)
		{
			QsCriAtkParam param;
			param.ProbGain = CriAtkProbBase;
			param.DamGain = CriAtkDamBase;
			param.ProbGain += level * CriAtkProbGrowth;
			param.DamGain += level * CriAtkDamGrowth;
			return param;
		}

		public float GetRageRatio(int level)
		{
			return RageRatioBase + RageRatioGrowth * level;
		}

		public int GetLvUpCoin(int level)
		{
			// level must be a valid index into the static table. The ratio is an integer, so the
			// product stays an int.
			return LvUpCoinCost[level] * LvUpCoinRatio;
		}

		public int GetLvUpExp(int level)
		{
			return LvUpExpCost[level] * LvUpExpRatio;
		}

		public CompSource[] CompSources
		{
			get;
			set;
		}

		public void Parse(EEquipProperty p, string text)
		{
			switch (p)
			{
				case EEquipProperty.Quality:
					Quality = int.Parse(text);
					break;
				case EEquipProperty.EquipSlotId:
					EquipSlotId = int.Parse(text);
					break;
				case EEquipProperty.LevelMax:
					LevelMax = int.Parse(text);
					break;
				case EEquipProperty.RecycleBaseExp:
					RecycleBaseExp = int.Parse(text);
					break;
				case EEquipProperty.RecycleBaseCoin:
					RecycleBaseCoin = int.Parse(text);
					break;
				case EEquipProperty.EffectDesc:
					if (text.Equals("$"))
					{
						EffectNames = new string[0];
					}
					else
					{
						EffectNames = text.Split('|');
					}
					break;
				case EEquipProperty.CompSources:
					if (text.Equals("$"))
					{
						CompSources = new CompSource[0];
					}
					else
					{
						// Entries are separated by ':' and each is "id,count"; for example,
						// "101,2:102,1" gives two sources. An entry without exactly two parts logs
						// a warning and leaves its slot null.
						string[] sources = text.Split(':');
						CompSources = new CompSource[sources.Length];
						for (int i = 0; i < sources.Length; i++)
						{
							string[] source = sources[i].Split(',');
							if (source.Length != 2)
							{
								Debuger.LogWarning("Combination Source Format error");
								continue;
							}
							int sourceId = int.Parse(source[0]);
							int sourceNum = int.Parse(source[1]);
							CompSources[i] = new CompSource(sourceId, sourceNum);
						}
					}
					break;
				case EEquipProperty.Damage:
					{
						// The cell must hold both parts, separated by a comma.
						string[] slache = text.Split(',');
						DamageBase = float.Parse(slache[0]);
						DamageGrowth = float.Parse(slache[1]);
					}
					break;
				case EEquipProperty.Health:
					{
						string[] slache = text.Split(',');
						HealthBase = float.Parse(slache[0]);
						HealthGrowth = float.Parse(slache[1]);
					}
					break;
				case EEquipProperty.CriAtkProb:
					{
						string[] slache = text.Split(',');
						// These three stats go through UIUtilities.PercentOrFloatParse instead of
						// float.Parse.
						CriAtkProbBase = UIUtilities.PercentOrFloatParse(slache[0]);
						CriAtkProbGrowth = UIUtilities.PercentOrFloatParse(slache[1]);
					}
					break;
				case EEquipProperty.CriAtkDam:
					{
						string[] slache = text.Split(',');
						CriAtkDamBase = UIUtilities.PercentOrFloatParse(slache[0]);
						CriAtkDamGrowth = UIUtilities.PercentOrFloatParse(slache[1]);
					}
					break;
				case EEquipProperty.RageKillGrowth:
					{
						string[] slache = text.Split(',');
						RageRatioBase = UIUtilities.PercentOrFloatParse(slache[0]);
						RageRatioGrowth = UIUtilities.PercentOrFloatParse(slache[1]);
					}
					break;
				case EEquipProperty.LvUpExpRatio:
					// The value is parsed as a float and then truncated, so "2.9" becomes ratio 2.
					LvUpExpRatio = (int)(float.Parse(text));
					break;
				case EEquipProperty.LvUpCoinRatio:
					LvUpCoinRatio = (int)(float.Parse(text));
					break;
				case EEquipProperty.ExpRecycleDiscount:
					expRecycleDiscount = float.Parse(text);
					break;
				case EEquipProperty.CoinRecycleDiscount:
					coinRecycleDiscount = float.Parse(text);
					break;
				default:
					Debuger.LogError("Model property unparsed");
					break;
			}
		}
	}
}
