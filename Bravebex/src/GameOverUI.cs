/*
 * Handles the player's death with a revive offer or a slowed replay before the summary. ShowWindow
 * skips straight to the summary when reviving is not allowed. Otherwise it shows the revive cost
 * and starts a zero-speed slow motion, keeping its id. Again ends the freeze, slows global speed
 * to PreviewSpeed and lets Update open the summary after PreviewTime. Revive sends OpBattleRevive
 * through the waiting page, and EnterBattleCallback either reports errors or resumes play.
 */
using UnityEngine;
using Bravebex.BattleSystem.Model;
using IxvaZo;


public class GameOverUI : MonoBehaviour
{

    public float PreviewSpeed = 0.8f;
    public float PreviewTime = 3f;
    public GameObject UIWindow;
    public GameObject AgainButton;
    public GameObject ContinueButton;
    public InGameWaitingPage m_WaitingBlock;
    public ErrorUI m_ErrorLabel;
    public UILabel m_Diamod;

    private bool previewing;
    private float previewStartTime;
    private int slowMotionID;

    void Start()
    {
        previewing = false;
        previewStartTime = 0f;
    }

    void Update()
    {
        // After PreviewTime seconds of replay the panel closes and the summary opens, only once,
        // because previewing is cleared.
        if (previewing && Time.time - previewStartTime > PreviewTime)
        {
            previewing = false;
            this.gameObject.SetActive(false);
            UIInterface.Instance.ShowSummaryWindow();
        }
    }

    public void OnAgainClick()
    {
        UIWindow.SetActive(false);

        // Ends the freeze started in ShowWindow, using its stored id.
        SceneManager.Instance.StopSlowMotion(slowMotionID);
        SceneManager.Instance.m_GlobalSpeed = PreviewSpeed;// 放慢回放速度
        previewing = true;
        previewStartTime = Time.time;
    }


    public void OnContinueClick()
    {
        this.gameObject.SetActive(false);
        SceneManager.Instance.StopSlowMotion(slowMotionID);
        // Hides the panel, ends the freeze, and puts the player back into play through ResetAlive
        // and DashNow.
        CharacterController2D.Instance.ResetAlive(false, 1f);
        CharacterController2D.Instance.DashNow(1f);
    }

    public void ShowWindow()
    {
        SoundManager.StopAllLoopButBGM(0.2f);
        // The summary comes directly when the level disallows resurgence, no chances remain, or
        // the active boss is raging.
        if (!SceneManager.Instance.m_SceneLevel.m_CanResurgence ||
            IxvaZo.Player.Ins.Session.ResurgenceChance == 0 ||
            (BossAI.ActiveBoss != null && BossAI.ActiveBoss.IsRaging())
           )
        {
            UIInterface.Instance.ShowSummaryWindow();
        }
        else
        {
            m_Diamod.text = "X " + IxvaZo.Player.Ins.Session.ResurgenceCost;
            // Speed 0 holds the scene still while the player decides.
            slowMotionID = SceneManager.Instance.StartSlowMotion(0.0f);
            this.gameObject.SetActive(true);
        }
    }

    public void WaitOperation(IOperation operation, WaitingBlock.OnNetOpDone callback)
    {
        if (m_WaitingBlock.gameObject.activeInHierarchy)
        {
            Debuger.LogWarning("Waiting page re-enter.");
        }
        m_WaitingBlock.NetOp = operation;
        // The page always calls EnterBattleCallback here, whatever callback is passed in.
        m_WaitingBlock.NetOpCallback = EnterBattleCallback;
        m_WaitingBlock.gameObject.SetActive(true);
    }

    void EnterBattleCallback(IOperation op)
    {
        if (op.Result.HasError)
        {
            if (op.Result.IsLogicError)
            {
                TipsBox.Show(op.Result.Description, false);
                return;
            }
            else
            {
                // ErrorUI calls this method again if its retry succeeds, so success is handled in
                // one place.
                m_ErrorLabel.ShowNetOperationFail(op, EnterBattleCallback);
            }
            return;
        }

        // 复活
        if(IxvaZo.Player.Ins.Session.ResurgenceChance >= 0)
        {
            OnContinueClick();
        }
    }

    public void OnReviveClick()
    {
        QsNetOperation revive = new OpBattleRevive();
        revive.Execute();
        WaitOperation(revive, EnterBattleCallback);
    }
}
