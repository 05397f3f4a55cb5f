/*
 * Reads the VIP CSV on the first Awake of any instance and passes each row's eighteen columns to
 * VipLevelInfo.Parse, filling the shared VIP table.
 */
using UnityEngine;
using IxvaZo;


public class VipLevelInfoConf : MonoBehaviour {
	public DynamicTextAsset m_OptionsCsv;

	/// <summary>
	/// Static, so the table is filled once per run however many instances wake.
	/// </summary>
	private static bool	Initialized = false;
	void Awake()
	{
		if(Initialized)
		{
			return;
		}
		Initialized = true;

		string[,] grid = CSVReader.SplitCsvGrid(m_OptionsCsv.text, false);
		// The grid is indexed as column, row. Rows from index 2 are read and the last two rows are
		// skipped; for example, 15 rows reads rows 2 through 12.
		for (int i=2;i< grid.GetLength(1) - 2;i++)		
		{			
			string id = grid[0,i];			
			string needDiamond = grid[1,i];			
			string description = grid[2,i];	
			// Turns literal backslash-n sequences in the text into real line breaks.
			description = description.Replace ("\\n","\n");
			string keyCount = grid[3,i];			
			string coinCount = grid[4,i];
			string wipeoutCardCount = grid[5,i];
			string diamondWipeout = grid[6,i];
			string maxKey = grid[7,i];
			string lotteryFlag = grid[8,i];
			string bagSpace = grid[9,i];


			string signExtraReward = grid [10, i];
			string equipExtraCoin = grid [11, i];
			string dailyCoinProduce = grid [12, i];
			string dailyChestProduce = grid [13, i];
			string cooldownTime = grid [14, i];
			string vipGift = grid [15, i];
			string vipCost = grid [16, i];
			string vipOriginalCost = grid [17, i];

			VipLevelInfo.Ins.Parse(id, needDiamond, description, keyCount, coinCount, wipeoutCardCount, 
			                       diamondWipeout, maxKey, lotteryFlag, bagSpace, signExtraReward, 
			                       equipExtraCoin, dailyCoinProduce, dailyChestProduce, cooldownTime,
			                       vipGift, vipCost, vipOriginalCost);
		}


	}

}
