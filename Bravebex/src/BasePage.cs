/*
 * Serves as the base for UI pages driven by a PageManager found on a parent. Entering a page
 * activates and shows it, starts its enter transition, and sets the shared character state and
 * background blur. When an exit finishes and the element goes inactive, the page hides itself and
 * then enters the page queued in m_NextPage with m_NextPageEvent. PageSave and PageLoad write and
 * read the active state as comma-terminated text, and ReDepthPanel shifts child panel depths to a
 * new base.
 */
using UnityEngine;
using System.Collections;
using System;
using IxvaZo;

public class BasePage : QsElementContainer
{

    //下个界面的一些参数
    [HideInInspector]
    public BasePage m_NextPage;
    [HideInInspector]
    public PageEvent m_NextPageEvent;
    [HideInInspector]
    public EPageAction m_CurAction;

    protected bool m_CachedHideCharacteBeforeEnter;

    public UIActorCtrl.UICharState m_CharState = UIActorCtrl.UICharState.Covered;

    protected bool m_Dirty = true;

    public bool VisibleInActive { get; set; }

    protected PageManager m_PageManager;
    public PageManager PageManager
    {
        get { return m_PageManager; }
        set { m_PageManager = value; }
    }

    public bool isFrontPage { get; set; }

    public virtual bool Dirty
    {
        get { return m_Dirty; }
        // OR-assignment means setting false never clears the flag; only direct writes to m_Dirty
        // reset it.
        set { m_Dirty |= value; }
    }

    public string TypeName
    {
        get { return m_TypeName; }
    }

    private string m_TypeName;

    protected UIPanel[] m_ChildPanels;
    protected UIPanel m_ThisPanel;

    [Serializable]
    public class PageEvent
    {
        public int IntParam;
        public float FloatParam;
        public string StringParam;
        public UnityEngine.Object ObjectParam;
        // Opens a reward page showing any count of rewards (LotteryRewardPage's draw type 2).
        public static readonly PageEvent INVOKER_GOTO_NEXT = new PageEvent(2);

        public PageEvent()
        {
        }

        public PageEvent(int param)
        {
            this.IntParam = param;
            this.FloatParam = 0f;
            this.StringParam = null;
            this.ObjectParam = null;
        }
    }

    [HideInInspector]
    public bool m_AwakeInPageStack;

    public override void Awake()
    {
        base.Awake();
        m_TypeName = GetType().Name;
        m_PageManager = GetComponentInParent<PageManager>();
        m_ChildPanels = Utilities.GetComponentsInChildren<UIPanel>(gameObject);
        m_ThisPanel = GetComponent<UIPanel>();

        // Cleared on every Awake, so the page starts outside the stack until other code sets it.
        m_AwakeInPageStack = false;
    }

    protected override void OnInActive()
    {
        base.OnInActive();
        // Only pages not marked VisibleInActive, and only when the inactive state covers children,
        // are disabled and deactivated.
        if (!VisibleInActive && InActiveIncludeChildren)
        {
            m_State = State.Disabled;
            OnHide();
            //Hide this page
            gameObject.SetActive(false);
        }

        //对应一次Exit
        if (m_NextPage != null)
        {
            m_NextPage.OnEnter(m_NextPageEvent);
            m_NextPage = null;
            m_NextPageEvent = null;
        }
    }

    public virtual void OnEnter(PageEvent p)
    {
        // VisibleInActive pages stay active throughout, so activation and OnShow are skipped for
        // them.
        if (!VisibleInActive)
        {
            gameObject.SetActive(true);
            OnShow();
        }

        TriggerEnter();

        isFrontPage = true;
    }

    public virtual void OnShow()
    {
    }

    public virtual void OnHide()
    {
    }

    private int m_DepthBase;

    protected override void OnEnterBegin()
    {
        base.OnEnterBegin();
        if (UIActorCtrl.Ins != null)
        {
            UIActorCtrl.Ins.CharState = m_CharState;
            // Lobby, knight select and pet select keep the background sharp; every other character
            // state blurs it.
            if (UIActorCtrl.Ins.CharState == UIActorCtrl.UICharState.Lobby || UIActorCtrl.Ins.CharState == UIActorCtrl.UICharState.KnightSelect || UIActorCtrl.Ins.CharState == UIActorCtrl.UICharState.PetSelect)
            {
                UIBackgroundCtrl.Blur = false;
            }
            else
            {
                //背景模糊处理
                UIBackgroundCtrl.Blur = true;
            }
        }
        Dirty = true;
    }

    public virtual void OnExit(PageEvent p)
    {
        isFrontPage = false;
        TriggerExit();
    }

    public virtual void Refresh(PageEvent p = null)
    {
    }

    public virtual string PageSave()
    {
        // An active page yields "True,"; overrides can append their own fields after this prefix.
        string result = string.Empty;
        result += gameObject.activeInHierarchy.ToString();
        result += ",";
        return result;
    }

    // 返回下一个位置
    public virtual int PageLoad(string str, int start = 0)
    {
        // Reads from start up to the next comma and returns the index just past it; for "True,..."
        // with start 0, nextC is 4 and 5 is returned.
        int nextC = str.IndexOf(',', start);
        bool b = bool.Parse(str.Substring(start, nextC - start));
        gameObject.SetActive(b);
        return nextC + 1;
    }

    public virtual int ReDepthPanel(int startDepth)
    {
        // With no child panels the base is left as it was and startDepth is returned.
        if (m_ChildPanels.Length == 0) return startDepth;
        int maxDepth = startDepth;
        foreach (var p in m_ChildPanels)
        {
            // The page's own panel is excluded from the shift.
            if (p == m_ThisPanel) continue;
            // The previous base is removed before the new one is added, so repeated calls do not
            // pile up; a panel at 12 with base 10 moved to 20 becomes 2 + 20 = 22.
            p.depth -= m_DepthBase;
            if (p.depth <= 0)
            {
                Debuger.LogError("Page's sub panel depth should be greater than basePanel");
            }
            p.depth += startDepth;
            maxDepth = Mathf.Max(maxDepth, p.depth);
        }

        // Stored so the next call can undo this offset.
        m_DepthBase = startDepth;
        return maxDepth;
    }


    //弹出提示框
    public void ShowTips(string tips, bool forceShow = false)
    {
        TipsBox.Show(tips, forceShow);
    }

    //禁止或启止输入
    public void ProcessInput(bool b)
    {
        if (m_PageManager != null)
            m_PageManager.ProcessInput(b);
    }

    //操作失败处理
    public void HandleCommonException(IxvaZo.IOperation op, WaitingBlock.OnNetOpDone onSuccess)
    {
        m_PageManager.HandlePageException(op, onSuccess);
    }

    //发送入网络请求操作，请求完成以后调用callback
    public void WaitOperation(IxvaZo.IOperation operation, WaitingBlock.OnNetOpDone callback, bool showWaitingBlockDimmer = true)
    {
        if (m_PageManager != null)
            m_PageManager.WaitOperation(operation, callback, showWaitingBlockDimmer);
    }

    public void ShareToFacebook()
    {
        if(RuntimeGlobalVariables.IsFacebookShareOpen)
            StartCoroutine(Share());
        else
            TipsBox.Show("not open yet");
    }

    private System.Collections.IEnumerator Share()
    {
        // Waiting for the end of the frame lets the capture include the fully rendered frame.
        yield return new WaitForEndOfFrame();
        var tex = Utilities.CaptureShot(new Rect(0f, 0, Screen.width, Screen.height));
        ChannelSDKManage.Instance.Share(tex);
    }
}
