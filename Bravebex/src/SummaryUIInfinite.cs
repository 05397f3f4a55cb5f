/*
 * Shows the end-of-run summary for infinite mode and uploads the result. ShowWindow first submits
 * the extracted prop usage. When that request succeeds, UpdatePropsUsageDataDone builds and sends
 * the battle upload, and OnUploadDataDone fills the reward grid from its response. The waiting
 * page tracks each request, and each failure is handed to the error UI along with the handler for
 * a retry. Meanwhile ShowWindow stops the scene, shows the score and coin totals with their bonus
 * labels, and stores the coin value. Once the upload reports a rank change and both counters stop,
 * Update or a click plays the rank animation; a later click returns to the main UI.
 */
using UnityEngine;
using IxvaZo;
using FendaTix;

public class SummaryUIInfinite : MonoBehaviour
{
    //  分数额外加成绘制
    public UILabel m_PointsExtra;

    public NumberEffect m_Points;

    //  金币额外加成绘制
    public UILabel m_CoinsExtra;

    public NumberEffect m_Coins;

    public GameObject m_Tips;

    public ReWardPropInfo m_RewardInfoPage;

    public GameObject m_Prop;

    public GameObject m_RewardItem;

    public GameObject m_HistroyIco;

    //  等待界面
    public InGameWaitingPage m_WaitingPage;

    //  错误界面
    public ErrorUI m_ErrorUI;

    public AudioItem m_VictorSound;

    public string m_WaitingForDevelopment;

    /// <summary>
    /// Takes the bonus percentage as {0}, already rounded to a whole number.
    /// </summary>
    public string m_PointsFormat = "分数加成{0}%";

    public string m_CoinsFormat = "金币加成{0}%";

    public float m_ShakeAmount;

    public float m_ShakeTime;

    public GameObject m_ShakeTarget;

    public GameObject m_RankChangeGo;
    public RankingItemCtrl m_RankIncCtrl;
    public RankingItemCtrl m_RankDecCtrl;
    public UILabel m_RankIncNum;

    /// <summary>
    /// Guards the rank animation so it plays at most once per summary.
    /// </summary>
    private bool m_RankChangePlayed;

    private UIGrid m_grid;

    private OpBattleUpload m_UploadDataOp;

    /// <summary>
    /// Written by ShowWindow from CalculateCoins and read when the battle upload is built.
    /// </summary>
    private int m_ShownCoins;

    void Start()
    {
        m_grid = m_Prop.GetComponent<UIGrid>();

        m_RankChangeGo.SetActive(false);
    }

    void Update()
    {   // 隐藏主摄像机
        // Checked every frame, so the camera root is hidden again if something turns it back on.
        if (RootCamera.Instance().m_CamRoot.activeSelf)
        {
            RootCamera.Instance().m_CamRoot.SetActive(false);
        }

        // m_UploadDataOp is assigned only after the prop usage request succeeds. The animation
        // therefore waits for the upload to exist with a nonzero offset and for both counters to
        // finish.
        if (!m_RankChangePlayed && m_UploadDataOp != null && m_UploadDataOp.RankOffset != 0 &&
            !m_Points.IsAnimating() && !m_Coins.IsAnimating())
        {
            PlayRankChangeAnimation();
        }
    }

    // 计算分数
    float CalculatePoints()
    {
        // The bonuses are percentages: a 20 percent character bonus on a total score of 5000 gives
        // 5000 * 1.2 = 6000.
        float extraRatio = GetCharacterPointsExtra() + GetFriendsPointsExtra();
		return SceneManager.Instance.m_TotalScore * (1 + extraRatio * 0.01f);
    }

    float CalculateCoins()
    {
        float extraRatio = GetCharacterCoinsExtra() + GetQQMemberCoinsExtra();

        float points = CalculatePoints();

        float coins = 0;
        // Coins come from three bands. Up to one million points they grow with the square root:
        // 10000 points give 3 * 100 = 300. Up to ten million they grow linearly from 2900: 2000000
        // points give 3100.
        if (points <= 1000000)
        {
            coins = 3.0f * Mathf.Pow(points, 0.5f);
        }
        else if (points <= 10000000)
        {
            coins = 2900f + points / 10000f;
        }
        else
        {
            // This band is random, so each call can return a different value; the shown coins
            // are kept and reused for the upload.
            coins = 3900f + Random.Range(100f, 1000f);
        }

        // Coins collected in the run are added, and the sum is scaled by 2.5 plus the bonus
        // percentage: a base of 300 with 200 collected and a 10 percent bonus gives 500 * 2.6 =
        // 1300.
        return (coins + SceneManager.Instance.m_TotalCoins) * (2.5f + extraRatio * 0.01f);
    }

    //  最高记录
    float CalculateHighest()
    {
        return Statistics.Ins.Score.Adventure.HisMax;
    }

    float GetCharacterPointsExtra()
    {
        BuffPool buffpool = CharacterController2D.Instance.GetBuffPool();
        // The buff and extra-data ratios are fractions; multiplying by 100 turns them into the
        // percentages the formulas and labels use, so 0.15 + 0.05 gives 20.
        return (buffpool.Buff.Summary.ExtraScoreRatio + CharacterController2D.Instance.m_ExtraData.ExtraScoreRatio) * 100f;
    }

    float GetFriendsPointsExtra()
    {
        return 0;
    }

    float GetCharacterCoinsExtra()
    {
        BuffPool buffpool = CharacterController2D.Instance.GetBuffPool();
        return (buffpool.Buff.Summary.ExtraCoinRatio + CharacterController2D.Instance.m_ExtraData.ExtraCoinRatio) * 100f;
    }

    float GetQQMemberCoinsExtra()
    {
        return 0;
    }

    void SubmitData()
    {
        // Prop usage is reported first; the battle upload is built only after this request
        // succeeds.
        var list = RootScene.PropBuffItemContainer.GetExtractedList();

        OpInfinitePropUse useop = new OpInfinitePropUse(list);
        useop.Execute();

        m_WaitingPage.NetOp = useop;
        // UpdatePropsUsageDataDone is registered as the completion handler, which chains on to the
        // battle upload.
        m_WaitingPage.NetOpCallback = UpdatePropsUsageDataDone;
        m_WaitingPage.gameObject.SetActive(true);
    }

    public void ShowWindow()
    {   
        // The submission runs on every call, even when the window is already active; the display
        // setup below runs only when the window is first shown.
        SubmitData();

        if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
			UIInterface.Instance.ShowGameUI(false);
			
			SceneManager.Instance.StartSlowMotion(0.0f);
			SceneManager.Instance.NewBackgroundSound(null, 0f, 0.2f);
			SoundManager.PlayOnce(m_VictorSound);

            float characterPointExtra = GetCharacterPointsExtra();
            float characterCoinExtra = GetCharacterCoinsExtra();
            float friendPointExtra = GetFriendsPointsExtra();
            float qqmemberCoinExtra = GetQQMemberCoinsExtra();

            // F0 rounds the bonus to a whole percent, so 12.6 shows as 13.
            string pointStr = string.Format(m_PointsFormat, characterPointExtra.ToString("F0"));
            if (friendPointExtra > 0)
            {
                pointStr += "+" + friendPointExtra.ToString("F0") + "%";
            }
            m_PointsExtra.text = pointStr;

            if(characterCoinExtra > 0 || qqmemberCoinExtra > 0)
            {
                m_CoinsExtra.gameObject.SetActive(false);
                if(qqmemberCoinExtra > 0)
                {
                    m_Tips.SetActive(true);
                }
                else
                {
                    m_Tips.SetActive(false);
                }
            }
            else
            {
                m_CoinsExtra.gameObject.SetActive(false);
                m_Tips.SetActive(false);
            }
            
            m_Points.SetNum((int)CalculatePoints());
            // The cast truncates, so 1299.9 shows as 1299.
            m_ShownCoins = (int)CalculateCoins();
            m_Coins.SetNum(m_ShownCoins);
            
            // Points are computed again here; the comparison is strict, so a score equal to the
            // record does not show the icon.
            if (CalculatePoints() > CalculateHighest())
            {
                m_HistroyIco.SetActive(true);
            }
            else
            {
                m_HistroyIco.SetActive(false);
            }
        }
    }

    void PlayRankChangeAnimation()
    {
        // The flag is set first so the Update check cannot start the animation again on a later
        // frame.
        m_RankChangePlayed = true;

        m_RankChangeGo.SetActive(true);

        {
            m_RankDecCtrl.m_RankingData = m_UploadDataOp.OverTaken;

            // The player's own entry is built locally from the upload's new rank and score, while
            // the overtaken entry comes from the response.
            m_RankIncCtrl.m_RankingData = new RankData(
                Player.Ins.PlayerID, Player.Ins.NickName,
                Player.Ins.PortraitId, m_UploadDataOp.NewRank, m_UploadDataOp.Score,
                Player.Ins.Asset.ActiveKnight.ProtoID, Player.Ins.Asset.ActivePet != null ? Player.Ins.Asset.ActivePet.ProtoID : -1,// 使用宠物协议号
                Player.Ins.VipLevel);

            m_RankIncCtrl.Refresh();
            m_RankDecCtrl.Refresh();

            m_RankIncNum.text = m_UploadDataOp.RankOffset.ToString();

            var incUi = m_RankIncCtrl.GetComponent<UITweener>();
            var decUi = m_RankDecCtrl.GetComponent<UITweener>();
            // Rewinding before playing makes the tweens start from their first frame each time.
            incUi.ResetToBeginning();
            decUi.ResetToBeginning();
            incUi.PlayForward();
            decUi.PlayForward();
        }
    }

    void ReturnToMainUI()
    {
        // Cleared so the rank checks in Update and OnClick no longer see this run.
        m_UploadDataOp = null;

        PageManager.s_ReturnPage = PageManager.SpecialReturnPage.Original;
        PageManager.s_ReturnFromBattle = true;
        RedirectScene.LoadLevel(RedirectScene.SceneName.MainUI, 1f);
    }

    public void OnRankChangeBlockClicked()
    {
        m_RankChangeGo.SetActive(false);
    }

    public void OnClick()
    {
        // A click during counting jumps to the final numbers, and the same click then goes on to
        // the rank animation or the exit.
        if (m_Points.IsAnimating() || m_Coins.IsAnimating())
        { 
            m_Points.ForceFinish();
            m_Coins.ForceFinish();
        }

        // While a rank change is pending, the click shows it instead of leaving; the next click
        // exits.
        if (!m_RankChangePlayed && m_UploadDataOp != null && m_UploadDataOp.RankOffset != 0)
        {
            PlayRankChangeAnimation();
        }
        else
        {
            ReturnToMainUI();
        }
    }

    void OnUploadDataDone(IOperation op)
    {
        if (op.Result.IsAllRight)
        {
            var reUpload = op as OpBattleUpload;

            // Treasure IDs and RspTreasuerCount are parallel arrays read with the same index.
            for (int i = 0; i < reUpload.RspTreasureIds.Length; i++)
            {
                var model = ModelHub.Ins.GetModel<IBaseModel>(reUpload.RspTreasureIds[i]);
                int count = reUpload.RspTreasuerCount[i];

                var item = NGUITools.AddChild(m_grid.gameObject, m_RewardItem);
                var itemCtrl = item.GetComponent<RewardItemCtrl>();
                itemCtrl.rewardData = model;
                itemCtrl.m_PropInfo = m_RewardInfoPage;
                // Equipment hides the count label, though the count text is still set.
                if(model.DataType.Equals(QsType.Equip))
                {
                    itemCtrl.m_NumLabel.enabled = false;
                }
                else
                {
                    itemCtrl.m_NumLabel.enabled = true;
                }
                itemCtrl.m_NumLabel.text = count.ToString();
            }

            m_grid.Reposition();
        }
        else
        {
            // The error UI is handed this same handler for the retry.
            m_ErrorUI.ShowNetOperationFail(op, OnUploadDataDone);
        }
    }

    void UpdatePropsUsageDataDone(IOperation op)
    {
        if (op.Result.IsAllRight)
        {
            m_UploadDataOp = new OpBattleUpload();
            
            m_UploadDataOp.Stars = 1;

            m_UploadDataOp.CoinGet = m_ShownCoins;
            // The score is recomputed here; unlike coins it has no random part, so it matches the
            // shown value as long as the buffs have not changed.
            m_UploadDataOp.Score = (int)(CalculatePoints());
            m_UploadDataOp.Distance = (int)SceneManager.Instance.m_TotalDistance;
            m_UploadDataOp.BossKilled = SceneManager.Instance.m_BossAIKillCount;
            m_UploadDataOp.BossMet = SceneManager.Instance.m_BossAISpawnCount;
            m_UploadDataOp.DiamondPicked = (int)SceneManager.Instance.m_TotalDiamonds;
            m_UploadDataOp.ChestsIds = SceneManager.Instance.m_ChestIDList.ToArray();

            //性能数据
            m_UploadDataOp.AvgFPS = ScreenFPSInfo.Instance.GetAvgFps();
            m_UploadDataOp.MaxFPs = ScreenFPSInfo.Instance.GetMaxFps();
            m_UploadDataOp.MinFPS = ScreenFPSInfo.Instance.GetMinFps();
            m_UploadDataOp.MinFPScene = ScreenFPSInfo.Instance.GetMinFpsSceen();
            m_UploadDataOp.MinFpsKm = ScreenFPSInfo.Instance.GetMinFpsKm();
            m_UploadDataOp.ScreenHeight = ScreenFPSInfo.Instance.GetScreenHeight();
            m_UploadDataOp.ScreenWidth = ScreenFPSInfo.Instance.GetScreenWidth();
            m_UploadDataOp.QualityGrade = ScreenFPSInfo.Instance.GetQualityLevel();
            m_UploadDataOp.BreakCount = SceneManager.Instance.m_BreakAttackCount; 

            // Executed before being handed to the waiting page, the same pattern the prop request
            // uses.
            m_UploadDataOp.Execute();


            m_WaitingPage.NetOp = m_UploadDataOp;
            m_WaitingPage.NetOpCallback = OnUploadDataDone;
            m_WaitingPage.gameObject.SetActive(true);
        }
        else
        {
            m_ErrorUI.ShowNetOperationFail(op, UpdatePropsUsageDataDone);
        }
    }

    public void Shake()
    {
        // Shakes by the same amount on all three axes for m_ShakeTime.
        iTween.ShakePosition(m_ShakeTarget, iTween.Hash("amount", Vector3.one * m_ShakeAmount, "time", m_ShakeTime));
    }
}
