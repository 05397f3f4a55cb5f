/*
 * A process-wide registry of LotteryData objects, filled from a CSV table where each column is one
 * lottery and each row is one field. Lookups by QsID scan the list.
 */
using System.Collections.Generic;

namespace IxvaZo
{
	public class LotteryHub
	{
        public LotteryHub(){ }
        private static readonly LotteryHub instance = new LotteryHub();
		
        public static LotteryHub Ins
        {
            get
            {
                return instance;
            }
        }
		
		List<LotteryData> _Lotterys = new List<LotteryData>();
		
		public List<LotteryData> AllLottery
		{
			get { return _Lotterys; }
		}
		
		/// <summary>
		/// Linear scan returning the first match, so with duplicate QsIDs the earlier one wins;
		/// returns null when none match.
		/// </summary>
		public LotteryData GetById(int qsid)
        {
            foreach (var s in _Lotterys)
            {
                if (s.QsID == qsid)
                    return s;
            }

            return null;
        }

		public void AddLotteryData(LotteryData ld)
        {
            _Lotterys.Add(ld);
        }

        public void Reset()
        {
            foreach (var l in _Lotterys)
            {
                l.Reset();
            }
        }
		
		public void LoadFromFile(string fileContent)
        {
            var grid = CSVReader.SplitCsvGrid(fileContent, false);

            // Skips the first two and the last two columns: with 7 columns, horz is 5 and columns
            // 2, 3 and 4 are read.
            var horz = grid.GetLength(1) - 2;
            for (int wx = 2; wx < horz; ++wx)
            {
                var lot = new LotteryData();
                // Row map: 0–3 are shared fields, 4–6 the single draw, 7 free tickets per day, 8
                // key interval, 11–13 the ten-time draw; rows 9 and 10 are not read.
                lot.Parse(SystemData.EParseKey.QsID, grid[ 0, wx]);
                lot.Parse(SystemData.EParseKey.Name, grid[ 1, wx]);
                lot.Parse(SystemData.EParseKey.Desc, grid[ 2, wx]);
                lot.Parse(SystemData.EParseKey.UISpriteName, grid[ 3, wx]);
                lot.Parse(LotteryData.EParseKey.OnceCurrency, grid[ 4, wx]);
                lot.Parse(LotteryData.EParseKey.OnceCost, grid[ 5, wx]);
                lot.Parse(LotteryData.EParseKey.OnceBackendId, grid[ 6, wx]);
                lot.Parse(LotteryData.EParseKey.TenCurrency, grid[ 11, wx]);
                lot.Parse(LotteryData.EParseKey.TenCost, grid[ 12, wx]);
                lot.Parse(LotteryData.EParseKey.TenBackendId, grid[ 13, wx]);
                lot.Parse(LotteryData.EParseKey.KeyGenInterval, grid[ 8, wx]);
                lot.Parse(LotteryData.EParseKey.FreeTicketPerDay, grid[ 7, wx]);

                // Adds to the singleton whatever instance runs this, and a second load appends
                // duplicates instead of replacing.
                Ins.AddLotteryData(lot);
            }
        }
	}
}
