/*
 * Keeps every loaded TradeData in a single shared instance, both as a list in load order and as a
 * map by id. AddTradeData writes both collections together. LoadFromCsv turns the table into
 * entries that TradeDataConf passes to AddTradeData. SyncData copies the server's daily and
 * lifetime counters onto those entries, Reset zeroes them, and TradeData reads the counters to
 * choose its price and yield tiers.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using QsLogic = IxvaZo;


namespace IxvaZo
{
    public class TradeHub
    {
        /// <summary>
        /// The instance is created when the type is first used, and the same object is returned
        /// every time.
        /// </summary>
        private static readonly TradeHub instance = new TradeHub();
        public static TradeHub Ins {
            get { return instance; }
        }

        /// <summary>
        /// Sums today's purchases over every trade that exchanges 10002 for 10001.
        /// </summary>
        public int TBP_DiamondBuyCoinDailyExeNum {
            get {
                var ret = 0;
                // Trades that pay with 10002 but give something other than 10001 are not counted.
                foreach (var trade in AllTrades) {
                    if (trade.SrcId == 10002 && trade.TarId == 10001)
                        ret += trade.DailyExeNum;
                }
                return ret;
            }
        }

        /// <summary>
        /// Resets both daily and lifetime counts, so the first-purchase bonus applies again until
        /// the next sync.
        /// </summary>
        public void Reset()
        {
            foreach (var trade in AllTrades) {
                trade.DailyExeNum = 0;
                trade.TotalExeNum = 0;
            }
        }

        /// <summary>
        /// The list and the map are written only by AddTradeData, so they always hold the same
        /// entries.
        /// </summary>
        private List<TradeData> AllTrades = new List<TradeData>();
        private Dictionary<int, TradeData> IdToTrade = new Dictionary<int, TradeData>();

        /// <summary>
        /// Duplicate ids are logged and rejected, and the first entry is kept.
        /// </summary>
        public bool AddTradeData(TradeData td)
        {
            if (IdToTrade.ContainsKey(td.QsID)) {
                Debuger.LogError(string.Format("Trade id({0}) duplicated", td.QsID));
                return false;
            }
            IdToTrade.Add(td.QsID, td);
            AllTrades.Add(td);
            return true;
        }

        public TradeData GetById(int id)
        {
            TradeData ret = null;
            // Returns null for an id that was never added.
            IdToTrade.TryGetValue(id, out ret);
            return ret;
        }

        public IEnumerable<TradeData> GetByStoreId(int sid)
        {
            // Where is lazy: the list is scanned each time the result is enumerated, in load
            // order, and trades added after this call are included.
            return AllTrades.Where(x => x.StoreId == sid);
        }

        /// <summary>
        /// Same column-per-entry layout as the task table; row 13 is not read.
        /// </summary>
        public static List<TradeData> LoadFromCsv(string fileContent)
        {
            var grid = CSVReader.SplitCsvGrid(fileContent, false);
            var width = grid.GetLength(1);

            var trades = new List<TradeData>();

            // Each column is one trade; the first two and last two columns are skipped, so a width
            // of 10 reads columns 2 to 7.
            for (int colomn = 2; colomn < width - 2; ++colomn)
            {
                var data = new TradeData();
                data.Parse(SystemData.EParseKey.QsID, grid[0, colomn]);
                data.Parse(SystemData.EParseKey.Name, grid[1, colomn]);
                data.Parse(SystemData.EParseKey.Desc, grid[2, colomn]);
                data.Parse(SystemData.EParseKey.UISpriteName, grid[3, colomn]);
                data.Parse(TradeData.EParseKey.TarId, grid[4, colomn]);
                data.Parse(TradeData.EParseKey.TarCounts, grid[5, colomn]);
                data.Parse(TradeData.EParseKey.TarFirstCnt, grid[6, colomn]);
                data.Parse(TradeData.EParseKey.SrcId, grid[7, colomn]);
                data.Parse(TradeData.EParseKey.SrcCounts, grid[8, colomn]);
                data.Parse(TradeData.EParseKey.StoreId, grid[9, colomn]);
                data.Parse(TradeData.EParseKey.DailyExeMax, grid[10, colomn]);
                data.Parse(TradeData.EParseKey.TarCntLimit, grid[11, colomn]);
                data.Parse(TradeData.EParseKey.Recommended, grid[12, colomn]);
                // AppStoreProductID comes from row 14, after the skipped row.
                data.Parse(TradeData.EParseKey.AppStoreProductID, grid[14, colomn]);
                trades.Add(data);
            }
            return trades;
        }

        //- To Sync Data from Server
        public class SyncData : QsLogic.QsSyncOperation
        {
            public SyncData(bool checkData) : base(checkData) {
                // These ids tie the sync request and its response to the mall module.
                _ModID = (byte)(byte)EMODID.MALL;
                _ReqID = (ushort)MallPack.eSyncData;
                _RspID = (ushort)MallPack.eSyncDataRsp;
            }
            protected override void ProcessResponse(RspPack pack)
            {
                base.ProcessResponse(pack);
                var del = (RspMallPack.RspSyncData)pack;
                // Only trades listed in the response are updated; any other trade keeps its
                // current counters.
                foreach (var t in del.Trades) {
                    // Every id from the server must be loaded locally, or v is null here.
                    var v = TradeHub.Ins.GetById(t.Id);
                    v.DailyExeNum = t.DailyExeNum;
                    v.TotalExeNum = t.TotalExeNum;
                }
            }

            protected override void MockResponse()
            {
                // The mock path sets no counters, so the trades keep their current values.
                base.MockResponse();
            }
        }
    }
}
