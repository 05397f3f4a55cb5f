/*
 * Drives the end-of-battle summary window and its reward popups. ShowWindow first starts the
 * result upload through SubmitData. On the call that activates the window, it hides the game UI,
 * computes stars, points and coins from remaining life, buffs and scene totals, picks the win or
 * defeat layout and logs the level outcome. The upload response reaches OnUploadDataDone, which
 * fills a grid with RewardItemCtrl entries. Clicking an entry fills and fades in the shared
 * ReWardPropInfo panel, which shows either an equipment layout with one line per effect or a plain
 * item layout with the owned count.
 */
using UnityEngine;

public class SummaryUIFinite : MonoBehaviour {
    [System.Serializable]
    public class StarItem {
        public GameObject star;
        public GameObject unstar;
    }

    /// <summary>
    /// Element i is lit when i is below the star count; unstar is not touched here.
    /// </summary>
    public StarItem[] m_Stars;
    public GameObject m_StarItemEffect;
    /// <summary>
    /// Real seconds after ShowWindow before the star effect appears, measured with
    /// Time.realtimeSinceStartup so Time.timeScale does not affect it.
    /// </summary>
    public float m_StarEffectDelay = 0.5f;

    public NumberEffect m_Points;
    public NumberEffect m_Coins;

    public InGameWaitingPage m_WaitingPage;
    public ErrorUI m_ErrorUI;

    public AudioItem m_DefeatSound;
    public AudioItem m_StarSound;

	//奖励
	public GameObject m_Prop;
	public GameObject m_RewardItem;
    public GameObject m_FileTitle;
    public GameObject m_FileLable;
    public GameObject m_LevelUp;
    public GameObject m_Raisepets;
    public GameObject m_SettingGems;
	public GameObject m_EquipUpgrade;

	public ReWardPropInfo m_RewardInfoPage;

    public UITexture m_Background;

    public Texture m_SucBg;
    public Texture m_FailBg;

    /// <summary>
    /// Used as the same amplitude on x, y and z.
    /// </summary>
    public float m_ShakeAmount;
    public float m_ShakeTime;
    public GameObject m_ShakeTarget;

    public GameObject m_StarRateContainer;
    public UILabel m_StarRateDesc;
    public UILabel m_StarRateDescVal;
    public Color m_StarRateGreen;
    public Color m_StarRateRed;
    public string m_StarRateDescGreater;
    public string m_StarRateDescLess;

	private UIGrid m_grid;
    private float m_ShowTime;
    /// <summary>
    /// Set to the star count; each Shake call uses one, so shakes and star sounds happen at most
    /// that many times.
    /// </summary>
    private int m_ShakeCount;

	void Start(){
 		// Reward entries are added as children of this grid.
 		m_grid = m_Prop.GetComponent<UIGrid> ();
	}

    void Update() {
        // The activeSelf check keeps SetActive from running again once the effect is on.
        if (Time.realtimeSinceStartup - m_ShowTime > m_StarEffectDelay && !m_StarItemEffect.activeSelf) {
            m_StarItemEffect.SetActive(true);
        }

        // Re-disables the root camera on every frame the window is active if anything turns it
        // back on.
        if (RootCamera.Instance().m_CamRoot.activeSelf) {
            RootCamera.Instance().m_CamRoot.SetActive(false);
        }
    }

    void SetStar(int star) {
        m_ShakeCount = star;
        int count = m_Stars.Length;
        for (int current = 0; current < count; ++current) {
            // With star 2 and three entries, entries 0 and 1 are lit and entry 2 is off.
            bool active = current < star;
            m_Stars[current].star.SetActive(active);
        }

        float [] StarRateData = SceneManager.Instance.GetStarRatingData();
        // Rating data is indexed as in CalculateStar: [2] is the three-star threshold and [1] the
        // two-star one. Three stars show the [2] threshold in green with the greater text. Two
        // stars show that same threshold in red with the less text. One star shows the [1]
        // threshold. With [2] = 0.8, the label reads 80%.
        if (star == 3) {
            m_StarRateContainer.SetActive(true);
            m_StarRateDesc.text = m_StarRateDescGreater;
            m_StarRateDescVal.color = m_StarRateGreen;
            m_StarRateDescVal.text = (StarRateData[2] * 100).ToString("F0") + "%";
        }
        else if (star == 2) {
            m_StarRateContainer.SetActive(true);
            m_StarRateDesc.text = m_StarRateDescLess;
            m_StarRateDescVal.color = m_StarRateRed;
            m_StarRateDescVal.text = (StarRateData[2] * 100).ToString("F0") + "%";
        }
        else if (star == 1) {
            m_StarRateContainer.SetActive(true);
            m_StarRateDesc.text = m_StarRateDescLess;
            m_StarRateDescVal.color = m_StarRateRed;
            m_StarRateDescVal.text = (StarRateData[1] * 100).ToString("F0") + "%";
        }
        else {
            // Defeat hides the rating line.
            m_StarRateContainer.SetActive(false);
        }
    }

    /// <summary>
    /// Dead gives 0; any living result gives at least 1. With thresholds [1] = 0.5 and [2] = 0.8,
    /// life 60 of 100 gives a ratio of 0.6, which is 2 stars.
    /// </summary>
    int CalculateStar() {
        if (!CharacterController2D.Instance.IsAlived()) {
            return 0;
        }

        float [] starRatingFactors = SceneManager.Instance.GetStarRatingData();

        float remainingHPRatio = CharacterController2D.Instance.m_BattleData.LifeCur / CharacterController2D.Instance.m_BattleData.LifeMax;
        if (remainingHPRatio >= starRatingFactors[2]) {
            return 3;
        }
        else if (remainingHPRatio >= starRatingFactors[1]) {
            return 2;
        }

        return 1;
    }

    /// <summary>
    /// Total score raised by the extra percentage: score 1000 with extra 20 gives 1200. Dead gives
    /// 0.
    /// </summary>
    float CalculatePoints() {
        if (!CharacterController2D.Instance.IsAlived()) {
            return 0;
        }

        float extra = GetCharacterPointsExtra();
        return SceneManager.Instance.m_TotalScore * (1.0f + 0.01f * extra);
    }

    float CalculateCoins() {
        if (!CharacterController2D.Instance.IsAlived()) {
            return 0;
        }

        float extra = GetCharacterCoinsExtra() + GetQQMemberCoinsExtra();
        float points = CalculatePoints();
        // With points 2500 and m_CoinRatio 1, basic coins are 4 × 50 = 200. Adding 30 collected
        // coins gives 230, and an extra of 10 gives 253.
        float basicCoins = 4.0f * Mathf.Sqrt(points) * SceneManager.Instance.m_SceneLevel.m_CoinRatio;
        return (basicCoins + SceneManager.Instance.m_TotalCoins) * (1.0f + 0.01f * extra);
    }

    float GetCharacterPointsExtra() {
        BuffPool buffpool = CharacterController2D.Instance.GetBuffPool();
        // The summed ratios are turned into a percent, which CalculatePoints scales back with
        // 0.01: 0.15 + 0.05 becomes 20, a ×1.2 multiplier.
        float extra = buffpool.Buff.Summary.ExtraScoreRatio + CharacterController2D.Instance.m_ExtraData.ExtraScoreRatio;
        return extra * 100.0f;
    }

    float GetCharacterCoinsExtra() {
        BuffPool buffpool = CharacterController2D.Instance.GetBuffPool();
        float extra = buffpool.Buff.Summary.ExtraCoinRatio + CharacterController2D.Instance.m_ExtraData.ExtraCoinRatio;
        return extra * 100.0f;
    }

    float GetQQMemberCoinsExtra() {
        // Adds nothing to the coin extra.
        return 0;
    }


    public void ShowWindow() {
        // Runs before the active check, so the upload and its waiting page start before the window
        // contents are built.
        SubmitData();

        // Everything below runs only on the call that activates the window.
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);

            m_ShowTime = Time.realtimeSinceStartup;
            UIInterface.Instance.ShowGameUI(false);
            SceneManager.Instance.StartSlowMotion(0.0f);
            SceneManager.Instance.NewBackgroundSound(null, 0.0f, 0.2f);

            int star = CalculateStar();
            SetStar(star);
            if (star == 0) {
                SoundManager.PlayOnce(m_DefeatSound);
                // True selects the defeat layout.
                SetFileObj (true);
            }
            else {
                SetFileObj (false);
            }

            int sceneID = IxvaZo.Player.Ins.Session.ActiveField.ProtoID;
            FendaTix.BattleField sceneModel = FendaTix.ModelHub.Ins.GetModel<FendaTix.BattleField>(sceneID);
            if (sceneModel != null) {
                // For example, proto 12 named Forest in normal mode becomes Normal_12_Forest;
                // modes not listed keep no prefix.
                string description = sceneModel.ProtoID + "_" + sceneModel.Name;
                switch (sceneModel.InGameSceneMode) {
                    case SceneMode.eCoinTraining:
                        description = "CoinTraining_" + description;
                        break;
                    case SceneMode.eEquipTraining:
                        description = "EquipTraining_" + description;
                        break;
                    case SceneMode.eGemTraining:
                        description = "GemTraining_"+ description;
                        break;
                    case SceneMode.eBattleNormal:
                        description = "Normal_" + description;
                        break;
                    case SceneMode.eBattleHard:
                        description = "Hard_" + description;
                        break;
                }

                // Zero stars means the player is dead, so the level is reported as failed with
                // Dead; otherwise it is complete.
                if (star == 0) {
                    DCLevels.fail(description, "Dead");
                }
                else {
                    DCLevels.complete(description);
                }
            }

            if (sceneID == 101004) {
                ChannelSDKManage.Instance.CheckGuestLogin();
            }

            // Uses the same calculations as SubmitData, truncated to int, so the shown numbers
            // match the uploaded ones.
            m_Points.SetNum((int)CalculatePoints());
            m_Coins.SetNum((int)CalculateCoins());
        }
    }

    /// <summary>
    /// If either counter is still animating, both are forced to finish before leaving the scene.
    /// </summary>
    private void FinishAnimation() {
        if (m_Points.IsAnimating() || m_Coins.IsAnimating()) {
            m_Points.ForceFinish();
            m_Coins.ForceFinish();
        }
    }

    // Callback for UI
    public void OnClick() {
        FinishAnimation();
        // The return handlers differ only in the page the main UI opens after the scene loads.
        PageManager.s_ReturnPage = PageManager.SpecialReturnPage.Original;
        PageManager.s_ReturnFromBattle = true;
        RedirectScene.LoadLevel(RedirectScene.SceneName.MainUI, 1);
    }

    public void OnReturnToKnightUpgrade() {
        FinishAnimation();
        PageManager.s_ReturnPage = PageManager.SpecialReturnPage.KnightUpgrade;
        PageManager.s_ReturnFromBattle = true;
        RedirectScene.LoadLevel(RedirectScene.SceneName.MainUI, 1);
    }

    public void OnReturnToEquipUpgrade() {
        FinishAnimation();
        PageManager.s_ReturnPage = PageManager.SpecialReturnPage.EquipUpgrade;
        PageManager.s_ReturnFromBattle = true;
        RedirectScene.LoadLevel(RedirectScene.SceneName.MainUI, 1);
    }
    
    public void OnReturnToPetUpgrade() {
        FinishAnimation();
        PageManager.s_ReturnPage = PageManager.SpecialReturnPage.PetUpgrade;
        PageManager.s_ReturnFromBattle = true;
        RedirectScene.LoadLevel(RedirectScene.SceneName.MainUI, 1);
    }

    public void OnReturnToGemEquip() {
        FinishAnimation();
        PageManager.s_ReturnPage = PageManager.SpecialReturnPage.GemEquip;
        PageManager.s_ReturnFromBattle = true;
        RedirectScene.LoadLevel(RedirectScene.SceneName.MainUI, 1);
    }

    void SubmitData() {
        IxvaZo.OpBattleUpload op = new IxvaZo.OpBattleUpload();

        op.Stars = CalculateStar();
        op.Score = (int)CalculatePoints();
        op.CoinGet = (int)CalculateCoins();
        op.Distance = (int)SceneManager.Instance.m_TotalDistance;
        op.BossKilled = SceneManager.Instance.m_BossAIKillCount;
        op.BossMet = SceneManager.Instance.m_BossAISpawnCount;
        op.DiamondPicked = (int)SceneManager.Instance.m_TotalDiamonds;
        op.ChestsIds = SceneManager.Instance.m_ChestIDList.ToArray();
        op.AvgFPS = ScreenFPSInfo.Instance.GetAvgFps();
    	op.MaxFPs = ScreenFPSInfo.Instance.GetMaxFps();
    	op.MinFPS = ScreenFPSInfo.Instance.GetMinFps();
    	op.MinFPScene = ScreenFPSInfo.Instance.GetMinFpsSceen();
        op.MinFpsKm = ScreenFPSInfo.Instance.GetMinFpsKm();
    	op.ScreenHeight = ScreenFPSInfo.Instance.GetScreenHeight();
    	op.ScreenWidth = ScreenFPSInfo.Instance.GetScreenWidth();
    	op.QualityGrade = ScreenFPSInfo.Instance.GetQualityLevel();
        op.BreakCount = SceneManager.Instance.m_BreakAttackCount;
        // Execute starts the request; the waiting page then holds the op and routes its result to
        // OnUploadDataDone.
        op.Execute();

        m_WaitingPage.NetOp = op;
        m_WaitingPage.NetOpCallback = OnUploadDataDone;
        m_WaitingPage.gameObject.SetActive(true);
    }

    void SetFileObj(bool flag){
        m_LevelUp.SetActive (flag);
        m_Raisepets.SetActive (flag);
        m_SettingGems.SetActive (flag);
        m_FileLable.SetActive (flag);
        m_FileTitle.SetActive (flag);
		m_EquipUpgrade.SetActive (flag);
        // True shows the upgrade shortcuts and the failure background; false shows the success
        // background.
        m_Background.mainTexture = flag ? m_FailBg : m_SucBg;
    }

    void OnUploadDataDone(IxvaZo.IOperation op) {
        if (op.Result.IsAllRight) {
            IxvaZo.OpBattleUpload battleup = op as IxvaZo.OpBattleUpload;
			// RspTreasureIds and RspTreasuerCount are read as parallel arrays, so index i pairs a
			// reward id with its count.
			int length = battleup.RspTreasureIds.Length;
			for (int i = 0; i < length; ++i) {
				FendaTix.IBaseModel model = FendaTix.ModelHub.Ins.GetModel<FendaTix.IBaseModel> (battleup.RspTreasureIds [i]);
				int num = battleup.RspTreasuerCount[i];
				GameObject item = NGUITools.AddChild(m_grid.gameObject,m_RewardItem);
				RewardItemCtrl rc =  item.GetComponent<RewardItemCtrl> ();
                rc.rewardData = model;
				rc.m_PropInfo = m_RewardInfoPage;
				// Equipment rewards hide the count label and other rewards show it; the text is
				// set either way.
				if(model.DataType.Equals(QsType.Equip)){
					rc.m_NumLabel.enabled = false;
				} else {
					rc.m_NumLabel.enabled = true;
				}
				rc.m_NumLabel.text = num.ToString();
			} 
			// Lays out all the entries once every child has been added.
			m_grid.Reposition();
        }
        else {
            // On failure, the op is passed to m_ErrorUI with this method as its callback.
            m_ErrorUI.ShowNetOperationFail(op, OnUploadDataDone);
        }
    }
    
    public void Shake () {
        // Post-decrement, so a count of 3 allows three shakes; later calls push it negative and do
        // nothing.
        if (m_ShakeCount-- > 0) {
            iTween.ShakePosition(m_ShakeTarget, iTween.Hash("amount", Vector3.one * m_ShakeAmount, "time", m_ShakeTime));
            SoundManager.PlayOnce(m_StarSound);
        }
    }
}

public class RewardItemCtrl : MonoBehaviour
{
    public UILabel m_NumLabel;
    public UISprite m_RewardSprite;
    public UISprite m_FrameSprite;

    public ReWardPropInfo m_PropInfo;

    private FendaTix.IBaseModel _modeID;

    public FendaTix.IBaseModel rewardData {
        get {
            return _modeID;
        }

        set {
            _modeID = value;
        }
    }
    /// <summary>
    /// Reapplies the icon and frame every frame, so setting rewardData after AddChild is enough for
    /// the entry to show.
    /// </summary>
    void Update()
    {
        Refresh();
    }
    private void Refresh()
    {
        if (m_RewardSprite != null && m_FrameSprite != null)
        {
            if (rewardData != null)
            {
                m_RewardSprite.spriteName = rewardData.UISpriteName;
                m_FrameSprite.spriteName = rewardData.UIFrameName;
            }
        }
    }

    /// <summary>
    /// Points the shared panel at this reward's ProtoID, rebuilds it, shows it and restarts its
    /// fade from the beginning.
    /// </summary>
    public void Onclick()
    {
        m_PropInfo.m_PropId = rewardData.ProtoID;
        m_PropInfo.Refresh();
        m_PropInfo.gameObject.SetActive(true);
        TweenAlpha alpha = m_PropInfo.GetComponent<TweenAlpha>();
        alpha.ResetToBeginning();
        alpha.PlayForward();
    }
}

public class ReWardPropInfo : MonoBehaviour
{
    [System.Serializable]
    public class WeaponWindow
    {
        public UIWidget m_Root;
        public UISprite m_PropSprite;
        public UISprite m_FrameSprite;
        public UILabel m_PropName;
        public UILabel m_PropDesc;
        public UILabel m_Quality;
        public UILabel m_Level;
        public UILabel m_DescPrefab;
        public Transform m_DescAnchor;
        /// <summary>
        /// Base window height; each effect line adds m_DescHeight.
        /// </summary>
        public float m_DefaultHeight = 270;
        public float m_DescHeight = 28;
    }

    [System.Serializable]
    public class PropWindow
    {
        public GameObject m_Root;
        public UISprite m_PropSprite;
        public UISprite m_FrameSprite;
        public UILabel m_PropName;
        public UILabel m_PropDesc;
        public UILabel m_PropNum;
        public string m_NumFormat;
    }

    public PropWindow m_PropWindow;
    public WeaponWindow m_WeaponWindow;

    [HideInInspector]
    public int m_PropId;

    public void OnClosed()
    {
        gameObject.SetActive(false);
    }

    public void Refresh()
    {
        FendaTix.IBaseModel mode = FendaTix.ModelHub.Ins.GetModel<FendaTix.IBaseModel>(m_PropId);
        // An unknown id leaves the panel's previous contents unchanged.
        if (mode == null)
        {
            return;
        }
        // An EquipModel uses the weapon window; any other model uses the plain prop window.
        FendaTix.EquipModel model = mode as FendaTix.EquipModel;

        if (model != null)
        {
            m_PropWindow.m_Root.SetActive(false);
            m_WeaponWindow.m_Root.gameObject.SetActive(true);

            //装备
            m_WeaponWindow.m_Quality.text = model.Quality.ToString();
            // Level is shown as 1 of the maximum, for example 1/20.
            m_WeaponWindow.m_Level.text = "1/" + model.LevelMax;

            // Old effect lines are removed before they are rebuilt.
            Utilities.DestoryAllChildren(m_WeaponWindow.m_DescAnchor.gameObject);

            int skillNum = model.EffectCnt;

            for (int i = 0; i < skillNum; ++i)
            {
                GameObject skillDesc = NGUITools.AddChild(m_WeaponWindow.m_DescAnchor.gameObject, m_WeaponWindow.m_DescPrefab.gameObject);
                skillDesc.GetComponent<UILabel>().text = model.GetEffectName(i) + "：";
                // The effect value is read at level 1, and line i is placed i × m_DescHeight below
                // the anchor.
                skillDesc.transform.GetChild(0).GetComponent<UILabel>().text = "+" + model.GetEffectValue(1, i);
                skillDesc.transform.localPosition = new Vector3(0f, -i * m_WeaponWindow.m_DescHeight, 0);

            }
            // Three effects with the defaults give 270 + 3 × 28 = 354.
            m_WeaponWindow.m_Root.height = (int)(m_WeaponWindow.m_DefaultHeight + skillNum * m_WeaponWindow.m_DescHeight);

            m_WeaponWindow.m_PropSprite.spriteName = mode.UISpriteName;
            m_WeaponWindow.m_FrameSprite.spriteName = mode.UIFrameName;
            m_WeaponWindow.m_PropName.text = mode.Name;
            m_WeaponWindow.m_PropDesc.text = UIUtilities.ParseNewLine(UIUtilities.ColorNumeric(mode.Desc, UIUtilities.UIFontColor.Green));
        }
        else
        {
            m_PropWindow.m_Root.SetActive(true);
            m_WeaponWindow.m_Root.gameObject.SetActive(false);

            m_PropWindow.m_PropSprite.spriteName = mode.UISpriteName;
            m_PropWindow.m_FrameSprite.spriteName = mode.UIFrameName;
            m_PropWindow.m_PropName.text = mode.Name;
            m_PropWindow.m_PropDesc.text = UIUtilities.ParseNewLine(UIUtilities.ColorNumeric(mode.Desc, UIUtilities.UIFontColor.Green));
            // m_NumFormat receives the player's owned count of m_PropId as its first argument.
            m_PropWindow.m_PropNum.text = string.Format(m_PropWindow.m_NumFormat, IxvaZo.Player.Ins.Asset.Count(m_PropId));
        }
    }
}
