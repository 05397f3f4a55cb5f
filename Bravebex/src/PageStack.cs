/*
 * Keeps the UI page stack: PushTo, PopUp, SwitchTo and GoBack change a Stack of PagePanel records
 * and call OnEnter, OnExit or Refresh on the pages involved. Each record holds a page's panel
 * depth range and its VisibleState; active pages live under m_PanelActiveContainer with depths
 * climbing up the stack, while removed pages drop to depth 0 under m_PanelInactiveContainer. A
 * command is dropped if another was accepted within MinOpInterval frames or while the last
 * entering or exiting page is still animating. UpdateDimmer places the popup dimmer from the
 * VisibleState values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PageStack : MonoBehaviour
{
	// 通过修改这些成员变量来定制不同的布局和行为
	public GameObject m_PanelActiveContainer;
	public GameObject m_PanelInactiveContainer;
	public GameObject m_PanelPrefab;	// 放置Page Panel的Prefab
	public GameObject m_PopupDimmer;
	public Camera m_EffectCamera;

	protected const int MenuPageDepth = 10;				// NavigationPage 优先级
	protected const int NormalPageStartDepth = 11;		// Dimmer Panel优先级

	/// <summary>
	/// The setter ORs, so assigning false through Dirty leaves the flag unchanged; only m_Dirty
	/// itself can be cleared. Every accepted command sets it.
	/// </summary>
	public bool Dirty { get { return m_Dirty; } set { m_Dirty |= value; } }
	public int PageCount { get { return m_PageStack.Count; } }
	/// <summary>
	/// Null when the stack is empty.
	/// </summary>
	public BasePage FrontPage { get { if (PageCount == 0) return null; return m_PageStack.Peek().Page; } }

	/// <summary>
	/// Walks the whole stack and compares with Equals, so a page buried under others also counts.
	/// </summary>
	public bool Contains( BasePage page )
	{
		foreach (PagePanel item in m_PageStack) {
			if (item.Page.Equals(page)) {
				return true;
			}
		}
		return false;
	}

	public class PagePanel
	{
		public BasePage Page;
		public int StartPanelDepth;
		public int EndPanelDepth;
		public PageStack.VisibleState Visible;
		public UIPanel Panel;
	}

	/// <summary>
	/// Gives the page's root panel startDepth and lets ReDepthPanel number its child panels from
	/// there; the returned end depth is where a page above must start. The page is moved to the
	/// active container and marked Front.
	/// </summary>
	protected PageStack.PagePanel ActivatePage( BasePage Page, int startDepth )	// 为给定的页面创建Panel
	{	
		PageStack.PagePanel Item = new PageStack.PagePanel();
		Item.Page = Page;
		Item.Panel = Page.GetComponent<UIPanel>();
		Item.StartPanelDepth = startDepth;
		Item.Panel.depth = startDepth;
		Item.EndPanelDepth = Page.ReDepthPanel( Item.StartPanelDepth );
		Item.Visible = PageStack.VisibleState.Front;

		Item.Page.transform.parent = m_PanelActiveContainer.transform;

		return Item;
	}

	protected void DeactivatePage( PageStack.PagePanel Item )
	{
		// Resets depths to 0 and parks the page under the inactive container; it does not call
		// OnExit, the callers do.
		Item.Panel.depth = 0;
		Item.Page.ReDepthPanel( 0 );
		Item.Page.transform.parent = m_PanelInactiveContainer.transform;
	}

	/// <summary>
	/// True while the last entering or exiting page is in its Entering or Exiting state; every
	/// command then returns without acting.
	/// </summary>
	protected bool IsPageAnimating()
	{
		if (_EnteringPage != null) {
			if (_EnteringPage.Status == QsElement.State.Entering || _EnteringPage.Status == QsElement.State.Exiting) {
				return true;
			}
		}
		if (_ExitingPage != null) {
			if (_ExitingPage.Status == QsElement.State.Entering || _ExitingPage.Status == QsElement.State.Exiting) {
				return true;
			}
		}
		return false;
	}

	// ========================= 公有函数 ========================
	public virtual void PushTo( BasePage Page, BasePage.PageEvent Param )	// 将页面压入页面栈，收到控制器发送的命令后，将page的GameObject作为子节点加入到PagePanel，然后调用page中的基本函数
	{
        // With MinOpInterval 3, a command accepted at frame 100 blocks others at frames 101 and
        // 102, and frame 103 is accepted again. Rejected commands do not move m_LastCommandFrame.
        if (Time.frameCount < m_LastCommandFrame + MinOpInterval) {
            return;
        }
        if (IsPageAnimating()) {
            return;
        }
        m_LastCommandFrame = Time.frameCount;
        
        // The first page starts at depth 11 and enters at once, since nothing has to leave.
        if (m_PageStack.Count == 0) {
            PagePanel newItem = ActivatePage(Page, NormalPageStartDepth);
            newItem.Page.m_CurAction = EPageAction.Push;

            newItem.Page.OnEnter(Param); // 活跃Panel中只有一个页面，直接Enter
            m_PageStack.Push(newItem);
        } else {
            PagePanel topItem = m_PageStack.Peek(); // 取出栈顶的页面
            // Pushing the page already on top only refreshes it with Param.
            if (topItem.Page.gameObject == Page.gameObject) // 对第一个页面做优化处理
            {
                Page.Refresh(Param);
                Dirty = true;
                return;
            }

            // The page below becomes hidden; the new page is not entered here, the old page
            // receives it through m_NextPage and m_NextPageEvent before its OnExit.
            topItem.Visible = VisibleState.BackInVisible;
            topItem.Page.VisibleInActive = false; 
            if (Param != null && Param.StringParam == "DisableTweenNextTrigger") // 不执行Tween动画
            {
                topItem.Page.TweenNextTrigger = false;
            }

            // E.g. a top page spanning depths 11 to 14 puts the new page at 24, leaving a gap of
            // 10 below it.
            int startDepth = topItem.EndPanelDepth + MenuPageDepth;  // Place to overlapping particle effect
            PageStack.PagePanel newItem = ActivatePage(Page, startDepth); // 生成一个新的panel
            m_PageStack.Push(newItem);

            topItem.Page.m_CurAction = EPageAction.Push;
            Page.m_CurAction = EPageAction.Push;

            topItem.Page.m_NextPage = Page;
            topItem.Page.m_NextPageEvent = Param;
            topItem.Page.OnExit(Param); // 活跃Panel中还有剩余panel，需要把之前的部分离开

            _ExitingPage = topItem.Page;
            _EnteringPage = Page;
        }
        Dirty = true;
	}

	public virtual void PopUp( BasePage Page, BasePage.PageEvent Param )	// 调出弹窗页面，压入栈中（比如参与界面点击了敌人之后，弹出战斗准备窗口）
	{
        if (Time.frameCount < m_LastCommandFrame + MinOpInterval) {
            return;
        }
        if (IsPageAnimating()) {
            return;
        }
        m_LastCommandFrame = Time.frameCount;
        
        if (m_PageStack.Count == 0) {
            PagePanel newItem = ActivatePage(Page, NormalPageStartDepth);
            newItem.Page.m_CurAction = EPageAction.PopUp;

            newItem.Page.OnEnter(Param);
            m_PageStack.Push(newItem);
        } else {
            PagePanel topItem = m_PageStack.Peek();
            if (topItem.Page.gameObject == Page.gameObject) // 对第一个页面做优化处理
            {
                Page.Refresh(Param); // 页面没有实际的切换，Refresh即可
                Dirty = true;
                return;
            }

            // Unlike PushTo, the page below stays BackVisible and visible while inactive, and the
            // new page's OnEnter is called right here.
            topItem.Page.m_CurAction = EPageAction.PopUp;
            topItem.Visible = VisibleState.BackVisible;
            topItem.Page.TweenNextTrigger = false; // 不在此做tween动画，由新弹出的页面来做
            topItem.Page.VisibleInActive = true; 
            topItem.Page.OnExit(Param);

            int startDepth = topItem.EndPanelDepth + MenuPageDepth;  // Place to overlapping particle effect
            PagePanel newItem = ActivatePage(Page, startDepth);
            m_PageStack.Push(newItem);

            Page.m_CurAction = EPageAction.PopUp;
            Page.OnEnter(Param);

            _ExitingPage = topItem.Page;
            _EnteringPage = Page;
        }
        Dirty = true;
	}

	public virtual void SwitchTo( BasePage Page, BasePage.PageEvent Param )	// 切换页面
	{
        if (Time.frameCount < m_LastCommandFrame + MinOpInterval) {
            return;
        }
        if (IsPageAnimating()) {
            return;
        }
        m_LastCommandFrame = Time.frameCount;

        if (m_PageStack.Count == 0) {		// Stack中没有，直接切换
            PagePanel newItem = ActivatePage(Page, NormalPageStartDepth);
            newItem.Page.m_CurAction = EPageAction.Switch;
            newItem.Page.OnEnter(Param);
            m_PageStack.Push(newItem);
        } else {
            PagePanel topItem = m_PageStack.Peek();
            if (topItem.Page.gameObject == Page.gameObject) { // 对第一个页面做优化处理
                Page.Refresh(Param); // 页面没有实际的切换，Refresh即可
                Dirty = true;
                return;
            }

            // The top page is removed and the new one takes its start depth, so the stack size
            // stays the same and the records below are untouched.
            BasePage oldPage = topItem.Page;
            int depth = topItem.StartPanelDepth;
            DeactivatePage(topItem);
            topItem.Page.VisibleInActive = false;
            m_PageStack.Pop();

            PagePanel newItem = ActivatePage(Page, depth);
            m_PageStack.Push(newItem);

            Page.m_CurAction = EPageAction.Switch;
            oldPage.m_CurAction = EPageAction.Switch;

            oldPage.m_NextPage = Page;
            oldPage.m_NextPageEvent = Param;
            oldPage.OnExit(Param);

            _ExitingPage = oldPage;
            _EnteringPage = Page;
        }

        Dirty = true;
	}

	public virtual void GoBack( BasePage.PageEvent Param )	// 回退
	{
        if (Time.frameCount < m_LastCommandFrame + MinOpInterval) {
            return;
        }
        if (IsPageAnimating()) {
            return;
        }
        m_LastCommandFrame = Time.frameCount;
        
        // The last page is never removed; m_LastCommandFrame was already stamped, so the throttle
        // still applies.
        if (m_PageStack.Count == 1) {
            return;
        }

        PagePanel topItem = m_PageStack.Peek();
        BasePage page = topItem.Page;
        DeactivatePage(topItem);
        page.VisibleInActive = false; 
        m_PageStack.Pop();

        PagePanel newItem = m_PageStack.Peek();
        newItem.Page.m_CurAction = EPageAction.GoBack;
        page.m_CurAction = EPageAction.GoBack;

        // How the uncovered page returns depends on how it was covered: a BackInVisible page from
        // PushTo is entered through the leaving page's m_NextPage, while a BackVisible page from
        // PopUp gets OnEnter directly with tweens off on both sides.
        if (newItem.Visible == VisibleState.BackInVisible) {
            page.m_NextPage = newItem.Page;
            page.m_NextPageEvent = Param;
            page.OnExit(Param);

            _ExitingPage = page;
            _EnteringPage = newItem.Page;
        } else if (newItem.Visible == VisibleState.BackVisible) {
            page.TweenNextTrigger = false; // 不在此做tween动画，上次弹出后下层的页面已经做过
            page.OnExit(Param); 
            newItem.Page.TweenNextTrigger = false;
            newItem.Page.OnEnter(Param);

            _ExitingPage = page;
            _EnteringPage = newItem.Page;
        }

        // Either way the uncovered page is Front again, so UpdateDimmer hides the dimmer once no
        // BackVisible page remains.
        newItem.Visible = VisibleState.Front;
        Dirty = true;
	}

    protected void UpdateDimmer() // 弹出项检测
    {
        // If any page in the stack is BackVisible the dimmer is shown one depth below the top
        // page, e.g. top start 24 gives dimmer depth 23, and the effect camera is turned off;
        // otherwise the dimmer is hidden and the camera turned back on. The dimmer is always
        // parented to the inactive container.
        bool underDimmer = false;
        int dimerDepth = -1;
        foreach (PagePanel item in m_PageStack) {
            if (item.Visible == VisibleState.BackVisible) {
                underDimmer = true;
                dimerDepth = m_PageStack.Peek().StartPanelDepth - 1;
            }
        }

        if (underDimmer) {
            if (m_EffectCamera != null) {
                m_EffectCamera.enabled = false;
            }
            // Enable dimmer
            m_PopupDimmer.SetActive(true);

            UIPanel dimmerPanel = m_PopupDimmer.GetComponent<UIPanel>();
            dimmerPanel.depth = dimerDepth; // depth的时候重绘

        } else { // Disable dimmer
            if (m_EffectCamera != null) {
                m_EffectCamera.enabled = true;
            }
            m_PopupDimmer.SetActive(false);
        }

        m_PopupDimmer.transform.parent = m_PanelInactiveContainer.transform;
    }

	// ============== Member functions ====================

    protected Stack<PagePanel> m_PageStack = new Stack<PagePanel>(); // 当前的页面栈，控制UI元素的显示与否

    // 可见状态
    public enum VisibleState
    { 
        Front,
        BackVisible,
        BackInVisible
    };

	protected bool m_Dirty = true;

	protected BasePage _EnteringPage;			// 在Tween状态中的Page对象
	protected BasePage _ExitingPage;

    // 为防止点击过度，规定在2frame间内不处理命令
    private int m_LastCommandFrame = -100;
    /// <summary>
    /// A new command needs at least 3 frames since the last accepted one; the start value -100 lets
    /// the first command through at any frame.
    /// </summary>
    private const int MinOpInterval = 3;
}
