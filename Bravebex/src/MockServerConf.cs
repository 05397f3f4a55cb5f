/*
 * A Unity component that sets up and drives the mock server from inspector settings. Awake stores
 * the static instance, applies the simulation mode and loads the lottery tables. On the first load
 * of the session, it also instantiates the config object and initializes the asset and server
 * state. It then logs in as a tourist, syncs all data, and may mark the guide as complete. Update
 * advances the mock server every frame and lets the D, H and M keys jump its clock forward.
 */
using UnityEngine;
using System.Collections.Generic;
using FendaTix;
using DataSim;
using IxvaZo;

public class MockServerConf : MonoBehaviour 
{
 	public MockServer.SvMode ServerMode = MockServer.SvMode.Custom;
    [Range(0.1f, 100f)]
	public float ServerSpeed = 5f;
    [Range(1f,80f)]
    public int KnightLevel = 1;
    [Range(1f,4f)]
    public int KnightStarLevel = 1;
    [Range(1f,80f)]
    public int[] KnightEquipLv = new int[5];
    [Range(0f,4f)]
    public int[] KnightGearId = new int[4];
    [Range(-1f,5f)]
    public int PetIndex = -1;
    [Range(1f,60f)]
    public int PetLevel = 1;
    [Range(1f,4f)]
    public int PetStarLevel = 1;
    public int DiamondNum = 0;
    public int CoinNum = 0;
    [Range(0, 63)]
    public int BattleNormalPending = 0;
    [Range(0, 49)]
    public int BattleHardPending = 0;
    public int FirstStoryFieldID = 100;
    [Range(0,5)]
    public int KnightIndex = 0;

    public DynamicTextAsset m_LotteryConf = null;
    public DynamicTextAsset m_LotterySp = null;
    public GameObject m_Configs = null;

    public List<BroadcastData> m_Broadcasts = new List<BroadcastData>();

    public static MockServerConf Ins = null;

    void Awake ()
    {
        Ins = this;
        
        MockServer.Ins.SimMode = ServerMode;

        LoadLotteryData();

        // LoginLoaded is static, so later Awake calls in the same session skip setup and login.
        if (!AccountLobbyPage.LoginLoaded)
        {
            Object.Instantiate(m_Configs);
            Player.Ins.Asset.Init();
            MockServer.Ins.Init();

            // login as tourist
            IOperation account = new Player.LoginAsTourist();
            account.Execute();

            // sync data of it
            QsNetOpHelper.SyncAllData sync = new QsNetOpHelper.SyncAllData();
            sync.Execute();
            // The guide is marked complete only in Custom mode with normal battle progress above
            // 0, or in Rich mode.
            if ((ServerMode == MockServer.SvMode.Custom && BattleNormalPending > 0)
                || ServerMode == MockServer.SvMode.Rich)
            {
                IOperation fsync = new Statistics.CompleteGuide(FirstStoryFieldID);
                fsync.Execute();
            }
            AccountLobbyPage.LoginLoaded = true;
        }
    }

    private bool _LotteryDataLoaded = false;
    private void LoadLotteryData()
    {
        // Guards against re-parsing, which would add each candidate to its lottery a second time.
        if (_LotteryDataLoaded)
        {
            return ;
        }

        // loot csv
        string[,] moneyCsv = CSVReader.SplitCsvGrid(m_LotteryConf.text, false);
        // The grid's second dimension is walked from index 2 up to, but not including, its length
        // minus 2. Example: a length of 10 visits indices 2 to 7. The first index picks the
        // fields: 1 is the lottery id, 2 the candidate id, 4 the probability and 5 the count.
        int rEnd_1 = moneyCsv.GetLength(1) - 2;
        // candidate start from index 2
        for (int colIndex = 2; colIndex < rEnd_1; ++ colIndex)
        {
            // lottery id
            int lo_Id = int.Parse(moneyCsv[1, colIndex]);

            lo_Id = LotteryIdMap(lo_Id);

            MockLotteryServer.SvLottery curLo = null;

            // A lottery is created the first time its mapped id appears; later entries with the
            // same id append to it.
            if (! MockLotteryServer.Ins.Lotteries.ContainsKey(lo_Id))
            {
                curLo = new MockLotteryServer.SvLottery(lo_Id);
                MockLotteryServer.Ins.AddLottery(curLo);
            }

            curLo = MockLotteryServer.Ins.Lotteries[lo_Id];

            MockLotteryServer.SvLotteryCand can = new MockLotteryServer.SvLotteryCand();
            can.Id = int.Parse(moneyCsv[2, colIndex]);
            can.Prob = UIUtilities.PercentOrFloatParse(moneyCsv[4, colIndex]);
            can.Cnt = int.Parse(moneyCsv[5, colIndex]);

            curLo.Candidates.Add(can);
        }

        moneyCsv = CSVReader.SplitCsvGrid(m_LotterySp.text, false);
        rEnd_1 = moneyCsv.GetLength(1) - 2;
        // candidate start from index 2
        for (int colIndex = 2; colIndex < rEnd_1; ++ colIndex)
        {
            // The special table reuses the same field layout but appends to Specials rather than
            // Candidates.
            string loIdStr = moneyCsv[1, colIndex];
            // lottery id
            int lo_Id = int.Parse(loIdStr);

            lo_Id = LotteryIdMap(lo_Id);

            MockLotteryServer.SvLottery curLo = null;

            // Specials may only target lotteries created from the first table. An unknown id logs
            // an error and returns before the loaded flag is set.
            if (! MockLotteryServer.Ins.Lotteries.ContainsKey(lo_Id))
            {
                Debuger.LogError("... what a table");
                return;
            }

            curLo = MockLotteryServer.Ins.Lotteries[lo_Id];

            MockLotteryServer.SvLotteryCand can = new MockLotteryServer.SvLotteryCand();
            can.Id = int.Parse(moneyCsv[2, colIndex]);
            can.Prob = UIUtilities.PercentOrFloatParse(moneyCsv[4, colIndex]);
            can.Cnt = int.Parse(moneyCsv[5, colIndex]);

            curLo.Specials.Add(can);
        }
        _LotteryDataLoaded = true;
    }

    // server lottery id to local lottery id
    private int LotteryIdMap(int serverId)
    {
        // Server ids 0 and 1 map to 60001, and 2 and 3 map to 60002. Any other id logs an error
        // and yields -1.
        if (serverId == 0 || serverId == 1)
        {
            return 60001;
        }
        else if (serverId == 2 || serverId == 3)
        {
            return 60002;
        }
        Debuger.LogError("... what a table");
        return -1;
    }

	/// <summary>
	/// The mock server is ticked every frame, and the key checks use key-down so that one press
	/// advances the clock by one step.
	/// </summary>
	void Update () 
    {
        MockServer.Ins.Update();

        if (Input.GetKeyDown(KeyCode.D))
        {
            MockServer.Ins.IncDay();
        }
        if (Input.GetKeyDown(KeyCode.H))
        {
            MockServer.Ins.IncHour();
        }
        if (Input.GetKeyDown(KeyCode.M))
        {
            MockServer.Ins.IncMinite();
        }
	}
}
