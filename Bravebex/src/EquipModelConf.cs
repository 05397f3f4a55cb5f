/*
 * Reads two CSV text assets into equipment data, once per run. LoadFromCsv builds one EquipModel
 * per data row, and LoadGrowTable reads the per-level experience and coin cost columns. Awake
 * registers the models with ModelHub.Ins and stores the cost tables in EquipModel's static arrays.
 * A static flag makes every later instance skip the load, so only the first Awake fills the models
 * and tables.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

using FendaTix;

public class EquipModelConf : MonoBehaviour
{
	public DynamicTextAsset m_EquipText;
	public DynamicTextAsset m_EquipLevelText;

	private static bool s_Initialized = false;
	
	public static List<IBaseModel> LoadFromCsv(string csv)
	{
		List<IBaseModel> list = new List<IBaseModel>();
		string[,] grid_ = CSVReader.SplitCsvGrid(csv, false);
		// The grid is indexed [column, row]. Rows 0 and 1 and the last two rows are skipped; for
		// example, a grid of 10 rows gives lastIndex 8 and reads rows 2 to 7.
		int lastIndex = grid_.GetLength(1) - 2;
		for(int i = 2; i < lastIndex; i++)
		{
			EquipModel eqp = new EquipModel();
			eqp.Parse(BaseModel.EBaseProperty.ProtoID, grid_[0, i]);
			eqp.Parse(BaseModel.EBaseProperty.DataType, grid_[1, i]);
			eqp.Parse(BaseModel.EBaseProperty.Name, grid_[2, i]);
			eqp.Parse(BaseModel.EBaseProperty.Desc, grid_[3, i]);
			eqp.Parse(BaseModel.EBaseProperty.UISpriteName, grid_[4, i]);
			eqp.Parse(BaseModel.EBaseProperty.UISpriteSmall, grid_[5, i]);
			eqp.Parse(BaseModel.EBaseProperty.UIFrameName, grid_[6, i]);
			eqp.Parse(BaseModel.EBaseProperty.ColorGrade, grid_[7, i]);
			eqp.Parse(BaseModel.EBaseProperty.SingleTon, grid_[8, i]);
			eqp.Parse(BaseModel.EBaseProperty.Tag, grid_[9, i]);
			// Columns are not read in enum order: Quality comes from column 10, NumberMax and
			// DropBattleIds from 11 and 12, and the remaining equip fields from columns 13 to 27.
			eqp.Parse(MediumModel.EMediumProperty.NumberMax, grid_[11, i]);
			eqp.Parse(MediumModel.EMediumProperty.DropBattleIds, grid_[12, i]);
			eqp.Parse(EquipModel.EEquipProperty.Quality, grid_[10, i]);
			eqp.Parse(EquipModel.EEquipProperty.EquipSlotId, grid_[17, i]);
			eqp.Parse(EquipModel.EEquipProperty.LevelMax, grid_[18, i]);
			eqp.Parse(EquipModel.EEquipProperty.RecycleBaseExp, grid_[15, i]);
			eqp.Parse(EquipModel.EEquipProperty.EffectDesc, grid_[13, i]);
			eqp.Parse(EquipModel.EEquipProperty.RecycleBaseCoin, grid_[16, i]);
			eqp.Parse(EquipModel.EEquipProperty.CompSources, grid_[14, i]);
			eqp.Parse(EquipModel.EEquipProperty.Damage, grid_[19, i]);
			eqp.Parse(EquipModel.EEquipProperty.Health, grid_[20, i]);
			eqp.Parse(EquipModel.EEquipProperty.CriAtkProb, grid_[21, i]);
			eqp.Parse(EquipModel.EEquipProperty.CriAtkDam, grid_[22, i]);
			eqp.Parse(EquipModel.EEquipProperty.RageKillGrowth, grid_[23, i]);
			eqp.Parse(EquipModel.EEquipProperty.LvUpExpRatio, grid_[24, i]);
			eqp.Parse(EquipModel.EEquipProperty.LvUpCoinRatio, grid_[25, i]);
			eqp.Parse(EquipModel.EEquipProperty.ExpRecycleDiscount, grid_[26, i]);
			eqp.Parse(EquipModel.EEquipProperty.CoinRecycleDiscount, grid_[27, i]);

			list.Add(eqp);
		}
		return list;
	}

	public static EquipGrowTable LoadGrowTable(string csv)
	{
		EquipGrowTable table = new EquipGrowTable();
		string[,] grid = CSVReader.SplitCsvGrid(csv, false);
		int lastIndex = grid.GetLength(1) - 2;
		// The arrays get lastIndex + 1 slots, but only indices 0 to lastIndex - 3 are filled. With
		// 10 rows that is 9 slots, of which 0 to 5 hold values and the rest stay 0. Column 0 is
		// not read.
		table.LvUpCoinCost = new int[lastIndex + 1];
		table.LvUpExpCost = new int[lastIndex + 1];
		for (int i = 2; i < lastIndex; i++)
		{
			int ii = i - 2;
			table.LvUpExpCost[ii] = int.Parse(grid[1, i]);
			table.LvUpCoinCost[ii] = int.Parse(grid[2, i]);
		}
		return table;
	}

	void Awake()
	{
		if(s_Initialized)
			return;
		List<IBaseModel> list = LoadFromCsv(m_EquipText.text);
		foreach(var m in list)
		{
			ModelHub.Ins.AddModel(m);
		}

		EquipGrowTable table = LoadGrowTable(m_EquipLevelText.text);
		// GetLvUpCoin and GetLvUpExp index these static tables, so they must be set before any
		// level-up or recycle cost is asked for.
		EquipModel.LvUpCoinCost = table.LvUpCoinCost;
		EquipModel.LvUpExpCost = table.LvUpExpCost;

		s_Initialized = true;
	}
}
