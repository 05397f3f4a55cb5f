/*
 * Full-screen results page for lottery draws and gift claims. A caller gives it a RewardInfo list
 * with SetRewardInfo, sets m_LotteryData and pops it up with event 0, 1 or 2 to pick the single,
 * ten or "any" block. On a fresh entry it hides the other active pages and turns the UI background
 * black. DoDraw then spawns a chest effect, and after m_Delay PlayAnimation builds one cell per
 * reward and chains their enter animations so they appear one after another. m_Animating blocks
 * redraws and going back until the last cell finishes. A knight or pet reward pauses the chain on
 * a special block with a 3D model until OnSpecialBlockReturn resumes it.
 */
using UnityEngine;
using System.Collections.Generic;
using IxvaZo;
using FendaTix;

public class LotteryRewardPage : BasePage {
    public LotteryRewardItemCtrl m_DrawItemCtrl;

    public GameObject m_OnceAwardBlock;
    public GameObject m_TensAwardBlock;
    public GameObject m_AnyAwardBlock;
    public GameObject m_SpecialBlock;
    public GameObject m_SpecialKnightTitle;
    public GameObject m_SpecialPetTitle;
    public UILabel    m_SpecialConvert;
    public GameObject m_SpecialConvertGo;
    public GameObject m_FirstReciveButtons;

    public Poolable   m_ChestEffectBronze;
    public Poolable   m_ChestEffectGold;

    public float      m_Delay           = 1.0f;

    public GameObject m_JiPinEffect;
    public GameObject m_ChaoJiPinEffect;

    public GameObject m_EffectCamera;

    public Camera     m_SpecialCamera;

    public Camera     m_UICamera;

    public string     m_OverrideRewardText;

    [HideInInspector]
    public LotteryData m_LotteryData;

    public static LotteryRewardPage Ins;

    GameObject            m_EffectInst;

    /// <summary>
    /// This is the same list object the caller passed in, and the redraw handlers clear and refill
    /// it in place.
    /// </summary>
    List<RewardInfo>      m_RewardInfo;
    List<LotteryRewardItemCtrl> m_AwardCtrls = new List<LotteryRewardItemCtrl>();

    GameObject            m_ActiveBlock;
    GameObject            m_ActiveLotteryModel;

    LotteryRewardItemCtrl.AnimationEndCalback   m_ActiveCallback;

    /// <summary>
    /// The pages that were active on entry, hidden while this page shows and reactivated when it
    /// finally leaves.
    /// </summary>
    List<BasePage>        m_LastPages;
    float                 m_LastDrawTime = -1.0f;

    bool                  m_Animating    = false;

    /// <summary>
    /// An OverrideID and OverrideParam of -1 mean the reward has no override.
    /// </summary>
    public class RewardInfo {
        public int RewardID;
        public int RewardParam;
        public int OverrideID   = -1;
        public int OverrideParam= -1;
    }

    public void SetRewardInfo(List<RewardInfo> info) {
        m_RewardInfo = info;
    }

    public override void Awake() {
        base.Awake();
        Ins = this;
    }

    public override void OnEnter(PageEvent p) {
        base.OnEnter(p);

        // With a null event, entry only restarts the redraw cooldown below.
        if (p != null) {
            // Coming back from a page opened on top, such as PropInfoPage, only brings back the
            // effect camera and does not draw again.
            if (m_CurAction == EPageAction.GoBack) {
                ShowEffect(true);
            }
            else {
                m_LastPages = m_PageManager.GetActivePages();

                foreach (BasePage page in m_LastPages) {
                    if (page != this) {
                        page.gameObject.SetActive(false);
                    }
                }

                m_UICamera.clearFlags              = CameraClearFlags.Color;
                m_UICamera.backgroundColor         = Color.black;
                UIActorCtrl.Ins.m_BackgroundCamera.enabled = false;

                DoDraw(p.IntParam);
            }
        }

        // Each entry restarts the cooldown that OnClickAnotherOne and OnClickAnotherTen check.
        m_LastDrawTime = Time.unscaledTime;
    }

    public override void OnExit(PageEvent p) {
        base.OnExit(p);
        
        // While the page is still held by the manager, another page only covers it, so only the
        // effect camera is hidden. When it has left, the hidden pages, the skybox and the
        // background camera are restored, and the cells are destroyed.
        if (m_PageManager.Contains(this)) {
            ShowEffect(false);
        }
        else {
            foreach (BasePage page in m_LastPages) {
                if (page != this) {
                    page.gameObject.SetActive(true);
                }
            }

            m_UICamera.clearFlags              = CameraClearFlags.Skybox;
            UIActorCtrl.Ins.m_BackgroundCamera.enabled = true;

            HideAllRewards();
        }
    }

    void DoDraw(int type) {
        // Earlier cells and the chest effect are removed first, so a redraw from this page never
        // stacks on the last one.
        HideAllRewards();

        Poolable p = m_ChestEffectBronze;

        // A lottery whose QsID is 60002 gets the gold chest effect; all others, including a null
        // lottery, get bronze.
        if (m_LotteryData != null && m_LotteryData.QsID == 60002) {
            p = m_ChestEffectGold;
        }

        m_EffectInst = UIUtilities.SpawnUIEffect(p);

        if (type == 0) {
            m_OnceAwardBlock.SetActive(true);
            m_TensAwardBlock.SetActive(false);
            m_AnyAwardBlock.SetActive(false);

            m_ActiveBlock = m_OnceAwardBlock;
        }
        else if (type == 1) {
            m_OnceAwardBlock.SetActive(false);
            m_TensAwardBlock.SetActive(true);
            m_AnyAwardBlock.SetActive(false);

            m_ActiveBlock = m_TensAwardBlock;
        }
        else if (type == 2) {
            m_OnceAwardBlock.SetActive(false);
            m_TensAwardBlock.SetActive(false);
            m_AnyAwardBlock.SetActive(true);

            m_ActiveBlock = m_AnyAwardBlock;
        }
        else {
            // Any other type only logs an error and leaves m_ActiveBlock at its previous value.
            Debuger.LogError("invalid page event");
        }

        m_Animating = true;
        // The cells are built only after m_Delay, and m_Animating is already true during the wait
        // so input stays blocked.
        Invoke("PlayAnimation", m_Delay);
    }

    void HideAllRewards() {
        foreach (LotteryRewardItemCtrl item in m_AwardCtrls) {
            // Each cell is hidden before it is destroyed so its JiPin effect instance is destroyed
            // too.
            item.Hide();
            NGUITools.Destroy(item.gameObject);
        }
        m_AwardCtrls.Clear();

        PoolSpawner.DeSpawn(m_EffectInst);
    }

    public void ShowEffect(bool show) {
        m_EffectCamera.SetActive(show);
    }

    public bool IsAnimating {
        get {
            return m_Animating;
        }
    }

    void PlayAnimationDone() {
        m_Animating = false;
    }

    void PlayAnimation() {
        UIGrid grid = Utilities.GetComponentInChildren<UIGrid>(m_ActiveBlock);

        for (int i = 0; i < m_RewardInfo.Count; ++i) {
            // One cell is created under the active block's grid for each RewardInfo and hidden
            // until its turn comes.
            LotteryRewardItemCtrl ctrl = NGUITools.AddChild(grid.gameObject, m_DrawItemCtrl.gameObject).GetComponent<LotteryRewardItemCtrl>();
            ctrl.RewardId      = m_RewardInfo[i].RewardID;
            ctrl.Count         = m_RewardInfo[i].RewardParam;
            ctrl.OverrideId    = m_RewardInfo[i].OverrideID;
            ctrl.OverrideCount = m_RewardInfo[i].OverrideParam;
            ctrl.Container     = this;

            ctrl.Hide();

            m_AwardCtrls.Add(ctrl);
        }

        grid.Reposition();

        // Each cell's end callback enters the next cell; with 3 rewards cell 0 starts 1, cell 1
        // starts 2, and cell 2 calls PlayAnimationDone.
        for (int i = 0; i < m_AwardCtrls.Count - 1; ++i) {
            m_AwardCtrls[i].OnAnimationEnd = m_AwardCtrls[i + 1].TriggerEnter;
        }

        if (m_AwardCtrls.Count > 0) {
            // The index m_RewardInfo.Count - 1 is the last cell because exactly one cell was made
            // per RewardInfo.
            m_AwardCtrls[m_RewardInfo.Count - 1].OnAnimationEnd = PlayAnimationDone;
        }

        m_Animating = true;
        m_AwardCtrls[0].TriggerEnter();
    }

    void ShowLotteryResultOnce(IOperation op) {
        // Only the first reward of the draw is shown, and it is drawn again in the single-reward
        // block.
        if (op.Result.IsAllRight) {

            LotteryData.LotteryDraw draw = (LotteryData.LotteryDraw)op;
            RewardInfo info  = new RewardInfo();
            info.RewardID    = draw.Rewards[0].TargetId;
            info.RewardParam = draw.Rewards[0].Param;
            info.OverrideID  = draw.Rewards[0].OverrideId;
            info.OverrideParam = draw.Rewards[0].OverrideParam;

            m_RewardInfo.Clear();
            m_RewardInfo.Add(info);

            DoDraw(0);
        } 
        else {
            // On failure the handler receives this same method as its callback, and no draw
            // starts.
            HandleCommonException(op, ShowLotteryResultOnce);

            return;
        }
    }

    void ShowLotteryResultTens(IOperation op) {
        if (op.Result.IsAllRight) {

            LotteryData.LotteryDraw draw = (LotteryData.LotteryDraw)op;

            m_RewardInfo.Clear();
            for (int i = 0; i < draw.Rewards.Length; ++i) {
                RewardInfo info  = new RewardInfo();
                info.RewardID    = draw.Rewards[i].TargetId;
                info.RewardParam = draw.Rewards[i].Param;
                info.OverrideID  = draw.Rewards[i].OverrideId;
                info.OverrideParam = draw.Rewards[i].OverrideParam;
                m_RewardInfo.Add(info);
            }

            DoDraw(1);
        }
        else {
            HandleCommonException(op, ShowLotteryResultTens);

            return;
        }
    }

    /// <summary>
    /// Returns true only for a KnightModel or PetModel reward. It spawns that model's Lottery
    /// prefab at the prefab's own world position, sets up the name card for the special camera at
    /// star level 0 and shows the matching title.
    /// </summary>
    public bool ShowSpecialBlock(int rewardID, int overrideId, int overrideCnt, LotteryRewardItemCtrl.AnimationEndCalback endCallback) {
        BaseModel model = ModelHub.Ins.GetModel<BaseModel>(rewardID);

        KnightModel km = model as KnightModel;
        PetModel    pm = model as PetModel;

        if (km != null || pm != null) {
            if (km != null) {
                m_ActiveLotteryModel = Instantiate(km.Lottery, km.Lottery.transform.position, km.Lottery.transform.rotation) as GameObject;
                UILotteryCharacterController c = m_ActiveLotteryModel.GetComponent<UILotteryCharacterController>();
                NameCardCtrl nameCardCtrl = c.GetNameCardInst();
                nameCardCtrl.SetIndex(NameCardCtrl.CardType.Knight, km.InGameID);
                nameCardCtrl.BindAnchor(c.m_NameCardAnchor, m_SpecialCamera);
                c.GetComponent<LevelControlEffects>().SetStarLevel(0);
                m_SpecialKnightTitle.SetActive(true);
                m_SpecialPetTitle.SetActive(false);
            }
            else {
                m_ActiveLotteryModel = Instantiate(pm.Lottery, pm.Lottery.transform.position, pm.Lottery.transform.rotation) as GameObject;
                UILotteryCharacterController c = m_ActiveLotteryModel.GetComponent<UILotteryCharacterController>();
                NameCardCtrl nameCardCtrl = c.GetNameCardInst();
                nameCardCtrl.SetIndex(NameCardCtrl.CardType.Pet, pm.InGameID);
                nameCardCtrl.BindAnchor(c.m_NameCardAnchor, m_SpecialCamera);
                c.GetComponent<LevelControlEffects>().SetStarLevel(0);
                m_SpecialKnightTitle.SetActive(false);
                m_SpecialPetTitle.SetActive(true);
            }

            // The ChaoJiPin effect is parented to the spawned model so it is destroyed with it in
            // OnSpecialBlockReturn.
            GameObject effect = Instantiate(m_ChaoJiPinEffect, m_ChaoJiPinEffect.transform.position, m_ChaoJiPinEffect.transform.rotation) as GameObject;
            effect.transform.parent = m_ActiveLotteryModel.transform;

            ShowEffect(false);
            // The callback is kept so that closing the block resumes the reveal chain.
            m_ActiveCallback = endCallback;
            m_SpecialBlock.SetActive(true);

            // An overridden reward shows the convert text formatted with its override count in
            // place of the first-receive buttons.
            if (overrideId != -1) {
                m_FirstReciveButtons.SetActive(false);
                m_SpecialConvertGo.SetActive(true);
                m_SpecialConvert.text   = string.Format(m_OverrideRewardText, overrideCnt);
            }
            else {
                m_FirstReciveButtons.SetActive(true);
                m_SpecialConvertGo.SetActive(false);
                m_SpecialConvert.text   = string.Empty;
            }

            // The popup dimmer and the actor camera are hidden here and turned back on in
            // OnSpecialBlockReturn.
            m_PageManager.m_PopupDimmer.SetActive(false);
            UIActorCtrl.Ins.m_Camera.gameObject.SetActive(false);

            return true;
        }

        return false;
    }

    public void OnClickAnotherOne() {
        if (m_Animating) return;

        // A redraw is ignored until m_Delay plus 0.3 seconds have passed since the last draw or
        // entry; with m_Delay 1.0 and the last draw at 10.0, clicks before 11.3 do nothing.
        if (Time.unscaledTime < m_LastDrawTime + m_Delay + 0.3f) {
            return;
        }
        m_LastDrawTime = Time.unscaledTime;

        QsNetOperation op = new LotteryData.LotteryDraw(m_LotteryData, LotteryData.LotteryMethod.Once);

        op.Execute();

        WaitOperation(op, ShowLotteryResultOnce, true);
    }

    public void OnClickAnotherTen() {
        if (m_Animating) return;

        if (Time.unscaledTime < m_LastDrawTime + m_Delay + 0.3f) {
            return;
        }
        m_LastDrawTime = Time.unscaledTime;

        QsNetOperation op = new LotteryData.LotteryDraw(m_LotteryData, LotteryData.LotteryMethod.TenTimes);

        op.Execute();

        WaitOperation(op, ShowLotteryResultTens, true);
    }

    public void OnSpecialBlockReturn() {
        Destroy(m_ActiveLotteryModel);
        m_ActiveLotteryModel = null;

        // This undoes ShowSpecialBlock's camera, dimmer and block changes, then calls the stored
        // callback so the next cell enters.
        ShowEffect(true);

        m_SpecialBlock.SetActive(false);
        UIActorCtrl.Ins.m_Camera.gameObject.SetActive(true);
        m_PageManager.m_PopupDimmer.SetActive(true);

        if (m_ActiveCallback != null) {
            m_ActiveCallback();
        }
    }

    public void OnSpecialBlockShare() {
        // Logs the press and then calls ShareToFacebook.
        Debuger.Log("Share");

        ShareToFacebook();
    }

    public void OnGoBack() {
        // Going back is blocked until every cell has been revealed.
        if (m_Animating) return;

        PageManager.GoBack();
    }
}
