/*
 * Shows a network operation's failure text and offers Retry and Exit, or just OK.
 * ShowNetOperationFail stores the failed operation and the caller's success callback. System
 * errors show Retry and Exit; other errors show only OK. Retry re-executes the stored operation
 * through the waiting page. RetryLastOpCallback passes it on to the stored callback only if the
 * retry succeeded.
 */
using UnityEngine;
using IxvaZo;

public class ErrorUI : MonoBehaviour
{
    public UILabel m_Label;
    public InGameWaitingPage m_WaitingBlock;
    public UIWidget m_Background;
    public GameObject m_RetryButton;
    public GameObject m_ExitButton;
    public GameObject m_OKButton;

    private bool m_IsTimeout = false;
    private IOperation m_FailOp = null;
    private InGameWaitingPage.OnNetOpDone m_OnRetrySuccess = null;

    public void ShowNetOperationFail(IOperation Op, InGameWaitingPage.OnNetOpDone onRetrySuccess)
    {
        gameObject.SetActive(true);
        // The label first resizes freely so ProcessText yields its natural width; narrower text is
        // then fixed at 440 wide and shrunk to fit.
        m_Label.overflowMethod = UILabel.Overflow.ResizeFreely;
        m_Label.text = Utilities.BreakLine(Op.Result.Description, 50);
        m_Label.ProcessText();
        if (m_Label.width < 440)
        {
            m_Label.overflowMethod = UILabel.Overflow.ShrinkContent;
            m_Label.width = 440;
        }

        this.m_FailOp = Op;
        this.m_OnRetrySuccess = onRetrySuccess;

        if (Op.Result.IsSystemError)
        {
            m_RetryButton.SetActive(true);
            m_ExitButton.SetActive(true);
            m_OKButton.SetActive(false);
            // Retry acts only when the failure was a timeout; other system errors leave Retry with
            // no effect.
            m_IsTimeout = (Op.Result.eCode == (int)QsOperationStatusCode.QNET_TIME_OUT);
        }
        else
        {
            m_RetryButton.SetActive(false);
            m_ExitButton.SetActive(false);
            m_OKButton.SetActive(true);
        }
    }

    private void RetryLastOpCallback(IOperation lastOp)
    {
        // A failed retry leaves the panel and stored operation in place, so the player can press
        // Retry again.
        if (lastOp.Result.HasError)
        {
            return;
        }

        gameObject.SetActive(false);
        // Hides the panel, then hands the successful operation back to the code that first
        // reported the failure.
        m_OnRetrySuccess(lastOp);
        this.m_FailOp = null;
        this.m_OnRetrySuccess = null;
    }

    private void WaitOperation(IOperation operation, InGameWaitingPage.OnNetOpDone callback)
    {
        if (m_WaitingBlock.gameObject.activeInHierarchy)
        {
            // Only warns; the page's operation and callback are still overwritten below.
            Debuger.LogWarning("Waiting page re-enter.");
        }
        m_WaitingBlock.NetOp = operation;
        m_WaitingBlock.NetOpCallback = callback;
        m_WaitingBlock.gameObject.SetActive(true);
    }

    #region Events

    public void OnClickOK()
    {
        gameObject.SetActive(false);
    }

    public void OnClickRetry()
    {
        if (!m_IsTimeout)
        {
            return;
        }

        // Reset comes before Execute so the same operation object can run a second time.
        m_FailOp.Reset();
        m_FailOp.Execute();
        WaitOperation(m_FailOp, RetryLastOpCallback);
    }

    public void OnClickExit()
    {
        // Exit clears page state and battle flags before returning to the Login scene.
        SceneManager.Instance.NewBackgroundSound(null, 0, 0.2f);
        PageManager.Reset();
        RuntimeGlobalVariables.IsFirstGuidingBattle = false;
        PageManager.s_ReturnFromBattle = true;
        RedirectScene.LoadLevel(RedirectScene.SceneName.Login, 1f);
    }
    #endregion
}
