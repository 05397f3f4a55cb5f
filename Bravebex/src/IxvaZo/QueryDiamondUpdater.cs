/*
 * Polls the server for the player's diamond balance after a recharge, until the expected amount
 * shows up or a query limit is reached. AddRechargeDiamond adds to the expected total and starts
 * polling, and Update, ticked externally, sends a QueryDiamond every QueryPeriod seconds. A store
 * page, if one is attached, shows a waiting block and is told when the diamonds arrive.
 * EndQueryDiamond stops polling and clears the accumulated recharge.
 */
using UnityEngine;

namespace IxvaZo
{
    public class QueryDiamondUpdater
    {
        /// <summary>
        /// Seconds between queries, and the number of queries after which polling gives up.
        /// </summary>
        const int QueryPeriod = 20;
        const int QueryMaxTimes = 10;

        static readonly QueryDiamondUpdater _queryDiamondUpdater = new QueryDiamondUpdater();

        public static QueryDiamondUpdater Ins
        {
            get { return _queryDiamondUpdater; }
        }
       public int QueryCount {
            get { return queryCount; }
       }

        bool IsQueryDiamond 
        {
            set;
            get;
        }

        int AccRechargeDiamond;
        int CurDiamond;

        int queryCount;
        int nextQueryTime;

        int cacheServerDiamond;
        int cacheArrivedCount;
        public StorePage mStorePage;

        public void AddRechargeDiamond(int diamond)
        {
            AccRechargeDiamond += diamond;
            // Polling starts only when this call adds diamonds and the running total is positive;
            // a zero or negative amount only changes the total.
            if (AccRechargeDiamond > 0 && diamond > 0)
            {
                StartQueryDiamond();
            }
        }

        public void StartQueryDiamond()
        {
            Reset();
            if (mStorePage != null)
            {
                // With a store page attached, the first query waits 3 seconds behind the waiting
                // block. Without one, Reset's timestamp lets the first query go out as soon as
                // server time passes it.
                nextQueryTime = QsTimeUtil.ServerTimeStamp + 3;

                mStorePage.PageManager.m_WaitingBlock.ForceShow(true);
            }
            
            IsQueryDiamond = true;
            Debuger.Log("StartQueryDiamond curDiamond=" + CurDiamond + ",accRechargeDiamond=" + AccRechargeDiamond);
        }

        public void EndQueryDiamond(bool arrived=false)
        {
            if (IsQueryDiamond)
            {
                if (arrived)
                {
                    // The arrived amount is the last server balance compared minus the baseline,
                    // for example 150 - 100 = 50.
                    cacheArrivedCount = cacheServerDiamond - CurDiamond;
                    if (mStorePage != null)
                    {
                        mStorePage.ShowDiamondArrivedTips(cacheArrivedCount);
                    }
                }

                AccRechargeDiamond = 0;
                Reset();
                IsQueryDiamond = false;
                Debuger.Log("EndQueryDiamond curDiamond=" + CurDiamond);
            }
        }

        void Reset()
        {
            CurDiamond = Player.Ins.Asset.Diamond.Number;
            queryCount = 0;
            nextQueryTime = QsTimeUtil.ServerTimeStamp;
        }

        public void Update()
        {
            if (!IsQueryDiamond)
            {
                return;
            }
            if (QsTimeUtil.ServerTimeStamp > nextQueryTime)
            {
                // Once 10 queries have been sent, the next due tick ends polling without reporting
                // arrival.
                if (queryCount >= QueryMaxTimes)
                {
                    EndQueryDiamond();
                    return;
                }
                nextQueryTime = QsTimeUtil.ServerTimeStamp + QueryPeriod;
                ++queryCount;
                // The baseline is refreshed from the local balance before every query.
                CurDiamond = Player.Ins.Asset.Diamond.Number;
                var cmd=new Player.QueryDiamond();
                cmd.Execute();
                Debuger.Log("try query diamond times=" + queryCount);

                // Only the first query is bound to the store page's completion callback, and that
                // is also when the waiting block is released.
                if (queryCount == 1 && mStorePage!=null)
                {
                    mStorePage.WaitOperation(cmd, CheckIsDiamondArrived, true);
                    mStorePage.PageManager.m_WaitingBlock.ForceShow(false);
                }
            }
        }

        void CheckIsDiamondArrived(IOperation op)
        {
            if (mStorePage != null)
            {
                if (!op.Result.HasError && isDiamondArrived(Player.Ins.Asset.Diamond.Number))
                {
                    mStorePage.ShowDiamondArrived(cacheArrivedCount);
                }
            }
        }

        public bool isDiamondArrived(int serverDiamond)
        {
            cacheServerDiamond = serverDiamond;
            // Example: a baseline of 100 and 50 recharged counts as arrived once the server
            // balance is 150 or more; the balance is cached for EndQueryDiamond either way.
            return serverDiamond >= CurDiamond + AccRechargeDiamond;
        }
    }
}
