/*
 * Runs PvP matchmaking as a small state machine polled from OnUpdate. Entering starts an OppoMatch
 * operation, hides the actor camera and the menu page, and enters Matching with animated status
 * text. A successful match switches to Exhibition, which shows both players and a VS effect for
 * m_ExhibitionLast seconds and then sends the battle-enter request once. When that request
 * succeeds, the page stack is saved, the result page is pushed, buff props are loaded and the game
 * scene loads. A confirmed cancel moves to Canceled, where every update calls GoBack.
 */
using IxvaZo;
using FendaTix;
using UnityEngine;

public class PvpMatchPage : BasePage
{
    public UILabel m_StateLabel;
    public GameObject m_VS;
    public GameObject m_Cancel;
    public PvpPlayerInfoCtrl m_MyInfoCtrl;
    public PvpPlayerInfoCtrl m_OpInfoCtrl;
    public GameObject m_VSEffect;
    public AudioItem m_MatchSuccessSound;
    /// <summary>
    /// Seconds of unscaled time the matched players stay on screen before the battle request.
    /// </summary>
    public float m_ExhibitionLast = 3f;
    /// <summary>
    /// Used as a format string whose argument {0} is the animated dot string.
    /// </summary>
    public string m_Matching = "Mathing ...";
    public string m_Canceling = "Canceling ...";

    [HideInInspector]
    public PvpArena Arena;

    private enum State { Matching, Exhibition, Canceling, Canceled, }
    /// <summary>
    /// Starts as Canceled; OnEnterBegin switches to Matching through OnMatchStart.
    /// </summary>
    private State m_PageState = State.Canceled;

    private PvpData.OppoMatch MatchOp;
    private PvpData.MatchCancel CancelOp;
    private float m_LastMatchingTextTime;
    private int m_LastMatchingTextNum;

    private GameObject m_VSEffectInst;
    /// <summary>
    /// Menu visibility from before entering, restored on exit.
    /// </summary>
    private bool _CachedMenuShow;
    private float m_ExhibitionStartTime;
    /// <summary>
    /// Makes OnExhibitionUpdate send the battle-enter request only once per exhibition.
    /// </summary>
    private bool m_IsEnterBattleSent;

    public static PvpMatchPage Ins = null;
    public override void Awake()
    {
        base.Awake();
        Ins = this;
    }

    protected override void OnEnterBegin()
    {
        base.OnEnterBegin();
        MatchOp = new PvpData.OppoMatch(Arena);
        MatchOp.Execute();

        UIActorCtrl.Ins.m_Camera.gameObject.SetActive(false);

        m_MyInfoCtrl.PlayerInfo = PvpPlayer.GetMyCurrentInfo();
        m_OpInfoCtrl.PlayerInfo = null;

        // hide the menu page
        _CachedMenuShow = m_PageManager.m_MenuPage.Show;
        m_PageManager.m_MenuPage.Show = false;

        OnMatchStart();
    }

    protected override void OnExitEnd()
    {
        base.OnExitEnd();

        UIActorCtrl.Ins.m_Camera.gameObject.SetActive(true);
        // resume the menu page
        m_PageManager.m_MenuPage.Show = _CachedMenuShow;

        m_MyInfoCtrl.Clear();
        m_OpInfoCtrl.Clear();

        // The VS effect clone is only created by the delayed SpawnVSEffect, so it may not exist
        // yet.
        if (m_VSEffectInst != null)
        {
            Destroy(m_VSEffectInst);
            m_VSEffectInst = null;
        }
    }

    private void OnMatchStart()
    {
        m_PageState = State.Matching;
        m_StateLabel.text = string.Format(m_Matching, "...");
        // Starting at 3 makes the first tick of UpdateMatchingText wrap around to one dot.
        m_LastMatchingTextNum = 3;
        m_LastMatchingTextTime = Time.time;
    }

    private void UpdateMatchingText()
    {
        if (Time.time - m_LastMatchingTextTime > 0.5f)
        {
            m_LastMatchingTextTime = Time.time;
            // Cycles 1, 2, 3: (3 % 3) + 1 = 1, (1 % 3) + 1 = 2, (2 % 3) + 1 = 3. Each step comes
            // more than 0.5 s after the last.
            m_LastMatchingTextNum = (m_LastMatchingTextNum % 3) + 1;
            string appendStr = string.Empty;
            switch (m_LastMatchingTextNum)
            {
                case 1:
                appendStr = ".";
                break;
                case 2:
                appendStr = "..";
                break;
                case 3:
                appendStr = "...";
                break;
            }
            m_StateLabel.text = string.Format(m_Matching, appendStr);
        }
    }

    private void OnMatchFail()
    {
        m_PageManager.GoBack();
    }

    private void OnMatchDone(IOperation op)
    {
        // A finished match that reports no success leaves the state at Matching, so OnUpdate calls
        // this again on the next frame.
        if (MatchOp.Result.IsAllRight)
        {
            if (MatchOp.Succeed)
            {
                m_OpInfoCtrl.PlayerInfo = MatchOp.Record.GetOppoInfo();

                OnExhibitionStart();
            }
        }
        else if (MatchOp.Result.eCode == 13)
        {
            // Error code 13 goes to the common handler with this method as callback; any other
            // error leaves the page.
            HandleCommonException(MatchOp, OnMatchDone);
        }
        else
        {
            OnMatchFail();
        }
    }

    private void OnExhibitionStart()
    {
        m_IsEnterBattleSent = false;
        m_PageState = State.Exhibition;
        m_ExhibitionStartTime = Time.unscaledTime;

        m_StateLabel.gameObject.SetActive(false);
        m_Cancel.gameObject.SetActive(false);
        m_VS.SetActive(true);

        // The VS effect appears 0.5 s after the exhibition starts. SpawnVSEffect is looked up by
        // name.
        Invoke("SpawnVSEffect", 0.5f);
        SoundManager.PlayOnce(m_MatchSuccessSound);
    }

    private void OnExhibitionUpdate()
    {
        // With the exhibition starting at 10 s and m_ExhibitionLast at 3, nothing happens until
        // unscaled time passes 13 s.
        if (Time.unscaledTime < m_ExhibitionStartTime + m_ExhibitionLast)
        {

        }
        else if (!m_IsEnterBattleSent)
        {
            OnBattleStart();
            m_IsEnterBattleSent = true;
        }
    }

    private void OnMatchCancel(IOperation op)
    {
        if (op.Result.IsAllRight)
        {
            PvpData.MatchCancel cancelOp = (PvpData.MatchCancel)op;
            if (cancelOp.CancelSucceed)
            {
                m_PageState = State.Canceled;
                m_MyInfoCtrl.Clear();
                m_OpInfoCtrl.Clear();
                // The abandoned match operation is removed from the op manager and the network
                // handlers. The null MatchOp is not polled again, because the Canceled state goes
                // straight back.
                QsNetOpManager.Ins.RemoveOp(MatchOp);
                NetManager.Instance().RemoveHandle(MatchOp);
                MatchOp = null;
            }
            else
            {
                m_PageState = State.Matching;
                // A refused or failed cancel resumes matching. The label shows m_Matching
                // unformatted until the next dot tick.
                m_StateLabel.text = m_Matching;
            }
        }
        else
        {
            m_PageState = State.Matching;
            m_StateLabel.text = m_Matching;
        }
    }

    private void OnBattleStart()
    {
        QsNetOperation opBattle = new OpBattleEnter(Arena.BattleFieldId);
        opBattle.Execute();
        WaitOperation(opBattle, OnBattleStartDone);
    }

    private void OnBattleStartDone(IOperation op)
    {
        if (op.Result.HasError)
        {
            // Failures go to the common handler with this method as callback.
            HandleCommonException(op, OnBattleStartDone);
            return;
        }
        // The page stack is saved before the result page is pushed and the game scene is loaded,
        // without this page and the props page under it: the battle returns to the arena's page.
        PageManager.Save(2);

        PvpResultPage.Ins.FocusOnRecord = true;
        // MatchOp holds the matched record here, since the exhibition only starts after a
        // successful match.
        PvpResultPage.Ins.RecordId = MatchOp.Record.RecordId;
        PageManager.PersistentPushTo(PvpResultPage.Ins);

        // The buff container is emptied, then refilled with every endless prop the player holds at
        // least one of, each with its in-game buff.
        RootScene.PropBuffItemContainer.ClearAllBuffProp();
        var buffPropList = Player.Ins.Asset.GetObjects(QsType.EndlessProps);
        foreach (IGameProperty prop in buffPropList)
        {
            EndlessPropData ep = prop as EndlessPropData;
            if (ep.Number > 0)
            {
                RootScene.PropBuffItemContainer.AddBuffProp(ep, ep.InGameBuff);
            }
        }
        BattleField BattleModel = ModelHub.Ins.GetModel<BattleField>(Arena.BattleFieldId);
        // The battle's scene mode and level come from the arena's BattleField model and must be
        // set before the main game scene loads.
        RootScene.CurrentSceneMode = BattleModel.InGameSceneMode;
        RootScene.CurrentLevelID = BattleModel.InGameLevelID;
        RedirectScene.LoadLevel(RedirectScene.SceneName.MainGame);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        switch (m_PageState)
        {
            case State.Matching:
            if (MatchOp.IsDone())
            {
                OnMatchDone(MatchOp);
            }
            UpdateMatchingText();
            break;
            case State.Exhibition:
            OnExhibitionUpdate();
            break;
            case State.Canceling:
            if (CancelOp.IsDone())
            {
                OnMatchCancel(CancelOp);
            }
            break;
            case State.Canceled:
            // Canceled is reached both before entering and after a confirmed cancel; either way
            // the page goes back.
            OnMatchFail();
            break;
        }
    }

    public void OnCancelClicked()
    {
        if (m_PageState == State.Matching)
        {
            // Cancelling is only tried while the match request is still running and the cancel
            // operation reports it can execute.
            if (!MatchOp.IsDone())
            {
                CancelOp = new PvpData.MatchCancel(Arena);
                if (CancelOp.CanExecute())
                {
                    CancelOp.Execute();
                    m_PageState = State.Canceling;
                    m_StateLabel.text = m_Canceling;
                }
            }
        }
    }

    private void SpawnVSEffect()
    {
        if (m_VSEffect != null)
        {
            m_VSEffectInst = Instantiate(m_VSEffect) as GameObject;
            // The clone is placed under the VS object with the prefab's local position, rotation
            // and scale.
            m_VSEffectInst.transform.parent = m_VS.transform;
            m_VSEffectInst.transform.localPosition = m_VSEffect.transform.localPosition;
            m_VSEffectInst.transform.localRotation = m_VSEffect.transform.localRotation;
            m_VSEffectInst.transform.localScale = m_VSEffect.transform.localScale;
        }
    }
}
