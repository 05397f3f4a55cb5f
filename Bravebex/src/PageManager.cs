/*
 * Runs the UI page stack for its scene. Awake switches on the pages found among the children and
 * Start switches them off again. Start then either pushes the home page fresh or rebuilds a stack
 * saved in the static m_Persistent list, which outlives a scene load. Load restores that list or,
 * when s_ReturnPage is set, builds home plus one chosen page. The navigation overrides notify the
 * global effect controller and mark the state dirty. Update then reapplies the menu depth, back
 * button and dimmer once no page is exiting. HandlePageException turns failed operations into
 * tips, shortage prompts, an item pickup page, or retry and relogin dialogs.
 */
using UnityEngine;
using System.Collections.Generic;
using IxvaZo;
using FendaTix;
using System;

public class PageManager : PageStack
{
	/// <summary>
	/// Set by ReLogin and read once in Awake, which shows a loading overlay and clears the flag.
	/// </summary>
	public static bool					s_ReturnFromBattle = false;

	// returned pages
	public enum SpecialReturnPage
	{
		Original,
		KnightUpgrade,
		PetUpgrade,
		GemEquip,
		EquipUpgrade,
		BattleSelect,
	}
	/// <summary>
	/// Picks a fixed return target for Load; Save puts it back to Original.
	/// </summary>
	public static SpecialReturnPage		s_ReturnPage = SpecialReturnPage.Original;

	public BasePage 					m_HomePage;
	public BaseMenu 					m_MenuPage;
    public LotteryRewardPage			m_LotteryRewardPage;
    public GlobalUIEffectCtrl			m_GlobalUIEffectCtrl;

    public WaitingBlock					m_WaitingBlock;
	public string                       m_ErrorRetry;
	public string                       m_ErrorReload;

    public GameObject					m_InputBlocker;     // used to block any other operations.

	public LoadingUI					m_LoadingUI;
	private LoadingUI					m_LoadingUIInst;

	protected PagePanel					m_MenuPagePanel;

	protected BasePage[] 				m_Pages;

	/// <summary>
	/// These two hold the timed-out operation and its success callback between the dialog and the
	/// retry.
	/// </summary>
	private IOperation					_TimeoutOp;
	private WaitingBlock.OnNetOpDone	_SuccessCont;
    
    #region
    public class PageDesc
    {
        public Type PageType;
        public int StartPanelDepth;
        public VisibleState Visible;
        public string Data;
    }
    /// <summary>
    /// Static, so the saved stack survives a scene reload; ReLogin clears it through Reset.
    /// </summary>
    protected static List<PageDesc> m_Persistent = new List<PageDesc>();
    #endregion

    public void ProcessInput(bool b)
	{
		// The blocker is active exactly when input is off.
		m_InputBlocker.SetActive(!b);
	}

	public void WaitOperation(IOperation operation, WaitingBlock.OnNetOpDone callback,bool showWaitingBlockDimmer = true)
	{
		m_WaitingBlock.AddOperation (operation, callback);
        m_WaitingBlock.gameObject.SetActive(true);
        m_WaitingBlock.ShowDimmer(showWaitingBlockDimmer);
	}
	public void ShowWaitingBlock()
	{
        m_WaitingBlock.gameObject.SetActive(true);
        m_WaitingBlock.ShowDimmer(true);
        m_WaitingBlock.ForceShow(true);
	}
	public void HideWaitingBlock()
	{
        m_WaitingBlock.gameObject.SetActive(false);
        m_WaitingBlock.ForceShow(false);
	}
	public bool IsWaitingBlock()
	{
		return m_WaitingBlock.gameObject.activeSelf;
	}

	protected void UpdateMenuPage()
	{
		if (null == m_MenuPagePanel)
			return;

		BaseMenu menu = (m_MenuPagePanel.Page as BaseMenu);

		// Example: the front page ends at depth 25, so the menu goes to 26. If the front is home
		// it goes to 24. If any page is BackVisible, both cases are replaced by the front's
		// StartPanelDepth - 2.
		int panelDepth = 1;
		if (m_PageStack.Count > 0)
		{
            PageStack.PagePanel front = m_PageStack.Peek();
			panelDepth = front.EndPanelDepth + 1;

            if (front.Page.Equals(m_HomePage))
                panelDepth = front.EndPanelDepth - 1;

            foreach (PageStack.PagePanel panel in m_PageStack)
            {
                if (panel.Visible == VisibleState.BackVisible)
                {
                    panelDepth = front.StartPanelDepth - 2;
                    break;
                }
            }
		}

		m_MenuPagePanel.Panel.depth = panelDepth;
		menu.ReDepthPanel(panelDepth);

		menu.ShowBackButton = false;
		// The back button shows when more than one page is stacked, except with exactly two pages
		// where one is BackVisible.
		if (m_PageStack.Count > 1)
		{
			bool b = true;
			if (m_PageStack.Count == 2) {
				foreach (PageStack.PagePanel panel in m_PageStack) {
					if (panel.Visible == VisibleState.BackVisible) {
						b = false;
					}
				}
			}

			menu.ShowBackButton = b;
		}
	}

	public BasePage GetPage(Type type)
	{
		for(int i = 0 ; i < m_Pages.Length ; ++i)
		{
			// The type must match exactly, so a subclass does not match; the method returns null
			// when nothing matches.
			if (m_Pages[i].GetType().Equals(type))
			{
				return m_Pages[i];
			}
		}
		return null;
	}
	public BasePage GetPage<T>()
	{
		return GetPage(typeof(T));
	}

    public static void Reset()
    {
        m_Persistent.Clear();
    }
    public void PersistentPushTo(BasePage Page)
    {
        // Example: with an empty list the new entry starts at 11 + 10 = 21. Otherwise the previous
        // entry is marked BackInVisible, and the depth its page's ReDepthPanel returns, plus 10,
        // becomes the new start.
        int startDepth = 11;
        if (m_Persistent.Count > 0)
        {
            PageDesc lastDesc = m_Persistent[m_Persistent.Count - 1];
            BasePage lastPage = GetPage(lastDesc.PageType);
            lastDesc.Visible = VisibleState.BackInVisible;
            startDepth = lastPage.ReDepthPanel(lastDesc.StartPanelDepth);
        }

        PageDesc desc = new PageDesc();
        desc.PageType = Page.GetType();
        desc.StartPanelDepth = startDepth + 10;
        desc.Visible = VisibleState.Front;
        desc.Data = Page.PageSave();
        m_Persistent.Add(desc);
    }
	public void Save(int ignoreTopPagesCnt = 0)
	{
        m_Persistent.Clear();
		foreach(PagePanel panel in m_PageStack)
        {
            PageDesc desc = new PageDesc();
            desc.PageType = panel.Page.GetType();
            desc.StartPanelDepth = panel.StartPanelDepth;
            desc.Visible = panel.Visible;
            desc.Data = panel.Page.PageSave();

            m_Persistent.Add(desc);
		}
        // Reversed so the list runs bottom to top, matching the order in which Load pushes the
        // entries.
        m_Persistent.Reverse();

		// 特别的页面，只返回到 PageManager 的下层页面。
		while(ignoreTopPagesCnt > 0)
		{
			ignoreTopPagesCnt--;
			m_Persistent.RemoveAt(m_Persistent.Count - 1);
		}

        // At least one entry must remain after trimming; whatever is now last is restored as the
        // front page.
        m_Persistent[m_Persistent.Count - 1].Visible = VisibleState.Front;

		s_ReturnPage = SpecialReturnPage.Original;
	}
	public void Load()
	{
		// The first guiding battle forces a single return to BattleSelect, and the flag is cleared
		// here.
		if(RuntimeGlobalVariables.IsFirstGuidingBattle)
		{
			s_ReturnPage = SpecialReturnPage.BattleSelect;
			RuntimeGlobalVariables.IsFirstGuidingBattle = false;
		}

		if(s_ReturnPage != SpecialReturnPage.Original)
		{
			UIActorCtrl.Ins.ViewIndex = Player.Ins.Asset.ActiveKnightIndex;
			BasePage pageChoosed = null;
			switch(s_ReturnPage)
			{
			case SpecialReturnPage.KnightUpgrade:
				// The tab index is set before the page is chosen: 0 for knight upgrade, 1 for
				// equip upgrade, 2 for gem equip.
				KnightInfoPage.Ins.m_DefaultTabIndex = 0;
				pageChoosed = KnightInfoPage.Ins;
				break;
			case SpecialReturnPage.PetUpgrade:
				pageChoosed = PetInfoPage.Ins;
				break;
			case SpecialReturnPage.GemEquip:
				KnightInfoPage.Ins.m_DefaultTabIndex = 2;
				pageChoosed = KnightInfoPage.Ins;
				break;
			case SpecialReturnPage.EquipUpgrade:
				KnightInfoPage.Ins.m_DefaultTabIndex = 1;
				pageChoosed = KnightInfoPage.Ins;
				break;
			case SpecialReturnPage.BattleSelect:
				pageChoosed = BattleSelectPage.Ins;
				break;
			default:
				break;
			}

			// Home sits at depth 11, hidden behind, and the chosen page starts 10 above home's end
			// depth.
			PagePanel home = ActivatePage(m_HomePage, 11);
			m_HomePage.m_AwakeInPageStack = true;
			home.Visible = VisibleState.BackInVisible;
			home.Page.VisibleInActive = false;

			m_PageStack.Push(home);
			PagePanel page = ActivatePage(pageChoosed, home.EndPanelDepth + 10);
			pageChoosed.m_AwakeInPageStack = true;
			m_PageStack.Push(page);
			pageChoosed.TweenNextTrigger = false;
			pageChoosed.OnEnter(null);
		}
		else
		{
			// Entries are pushed from the bottom up, so the last saved entry ends on top. Each
			// panel's end depth comes from re-depthing its page.
			foreach (PageDesc desc in m_Persistent)
			{
				BasePage page = GetPage(desc.PageType);
				page.m_AwakeInPageStack = true;
				PagePanel panel = ActivatePage(page, desc.StartPanelDepth);
				panel.Visible = desc.Visible;
				panel.Page.PageLoad(desc.Data, 0);
				panel.EndPanelDepth = page.ReDepthPanel(desc.StartPanelDepth);
				m_PageStack.Push(panel);
			}

			// Only the top page gets OnEnter, with its next tween turned off.
			BasePage top = m_PageStack.Peek().Page;
			top.TweenNextTrigger = false;
			top.OnEnter(null);
		}

		Dirty = true;
	}

    public override void PushTo(BasePage Page, BasePage.PageEvent Parameter = null)
    {
        // Each navigation override calls the base first, then lets the global UI effect controller
        // react to the new page.
        base.PushTo(Page, Parameter);

        if (m_GlobalUIEffectCtrl != null)
        {
            m_GlobalUIEffectCtrl.OnPageChanged();
        }
    }
    public override void PopUp(BasePage Page, BasePage.PageEvent Parameter = null)
    {
        base.PopUp(Page, Parameter);

        if (m_GlobalUIEffectCtrl != null)
        {
            m_GlobalUIEffectCtrl.OnPageChanged();
        }
    }
    public override void SwitchTo(BasePage Page, BasePage.PageEvent Parameter = null)
    {
        base.SwitchTo(Page, Parameter);

        if (m_GlobalUIEffectCtrl != null)
        {
            m_GlobalUIEffectCtrl.OnPageChanged();
        }
    }
    public override void GoBack(BasePage.PageEvent Parameter = null)
    {
        base.GoBack(Parameter);

        if (m_GlobalUIEffectCtrl != null)
        {
            m_GlobalUIEffectCtrl.OnPageChanged();
        }
    }

	public void Refresh()
	{
		// Refresh does nothing while a page animates.
		if (IsPageAnimating())
			return;

		PagePanel panel = m_PageStack.Peek();
		if(panel != null)
			panel.Page.Refresh(null);
	}
	
	void Awake()
	{
		if(s_ReturnFromBattle)
		{
			m_LoadingUIInst = (UnityEngine.Object.Instantiate(m_LoadingUI.gameObject) as GameObject).GetComponent<LoadingUI>();
			// The name is copied so the copy does not carry Unity's "(Clone)" suffix.
			m_LoadingUIInst.name = m_LoadingUI.name;
			m_LoadingUIInst.LoadState();
			m_LoadingUIInst.Fade(null);
			s_ReturnFromBattle = false;
		}

		// Activating every page runs Awake on pages that start inactive; Start then switches them
		// off before any page is shown.
		m_Pages = Utilities.GetComponentsInChildren<BasePage>(this.gameObject);
        foreach (BasePage page in m_Pages)
		{
            page.gameObject.SetActive(true);
		}
	}
	void Start () 
	{
        foreach (BasePage page in m_Pages)
        {
            page.gameObject.SetActive(false);
        }

        // A fresh stack is built only when nothing is saved and no first guiding battle is
        // pending; otherwise Load restores it.
        if (m_Persistent.Count == 0 && !RuntimeGlobalVariables.IsFirstGuidingBattle)
        {
            if (m_MenuPage != null)
            {
                m_MenuPagePanel = ActivatePage(m_MenuPage, 10);
                m_MenuPage.gameObject.SetActive(true);
            }

            PushTo(m_HomePage, null);
        }
        else
        {
            if (m_MenuPage != null)
            {
                m_MenuPagePanel = ActivatePage(m_MenuPage, 10);
                m_MenuPage.gameObject.SetActive(true);
            }

            Load();

            Dirty = true;
        }
	}
	
	void Update()
	{
		if (m_Dirty)
		{
			// While a page is still exiting, m_Dirty stays set, so the update is retried next
			// frame.
			if (_ExitingPage != null
			    && _ExitingPage.Status == QsElement.State.Exiting)
            {
                return;
            }

			UpdateMenuPage();
			UpdateDimmer();

			m_Dirty = false;
		}
	}

	public void HandlePageException(IOperation op, WaitingBlock.OnNetOpDone onSuccess)
	{
		if (op.Result.IsAllRight)
			return;

		if (op.Result.IsLogicError)
		{
			// When eCode is 1 and the model for iCode has drop battle ids, the pickup page opens
			// instead of the code switch below.
			if (op.Result.eCode == 1)
			{
                IPickableModel model = ModelHub.Ins.GetModel<FendaTix.IPickableModel>(op.Result.iCode);
                if(model != null && model.DropBattleIds != null && model.DropBattleIds.Length > 0)
                {
                    if (PropPickPage.Ins != null)
                    {
						PropPickPage.Ins.m_CustomText = op.Result.Description;
                        PopUp(PropPickPage.Ins, new BasePage.PageEvent( op.Result.iCode));
                        return;
                    }
                }
			}

            // Codes 10001, 10002 and 10004 open the matching shortage box; any other logic error
            // shows its description as a tip.
            switch (op.Result.iCode)
            {
                case 10001:
                    LackTipBox.Ins.m_PageManager = FrontPage.PageManager;
                    LackTipBox.Ins.Show(LackTipBox.LackType.LACK_OF_COIN);
                    break;
                case 10002:
                    LackTipBox.Ins.m_PageManager = FrontPage.PageManager;
					LackTipBox.Ins.ShowLackOfDiamond();
                    break;
                case 10004:
                    LackTipBox.Ins.m_PageManager = FrontPage.PageManager;
                    LackTipBox.Ins.Show(LackTipBox.LackType.LACK_OF_KEY);
                    break;
                default:
                    TipsBox.Show (op.Result.Description, false);
                    break;
            }
		}
		else
		{
			// A timeout offers relogin or retry, and the operation and callback are kept for
			// RetryLastOp. Any other failure offers only relogin.
			if(op.Result.eCode == 13) // timeout
			{
				_TimeoutOp = op;
				_SuccessCont = onSuccess;
                MessageboxManage.Instance.ShowYesNo(op.Result.Description, m_ErrorReload, m_ErrorRetry, new EventDelegate(ReLogin), new EventDelegate(RetryLastOp), MessageBox.TitleMode.Notice);
			}
            else
            {
                MessageboxManage.Instance.ShowOK(op.Result.Description, new EventDelegate(ReLogin), MessageBox.TitleMode.Notice);
            }
		}
	}
	void RetryLastOp()
	{
		// The operation is reset and executed again, then goes back under the waiting block with
		// its own callback.
		_TimeoutOp.Reset();
		_TimeoutOp.Execute();
		WaitOperation(_TimeoutOp, RetryLastOpCallback);
	}
	void RetryLastOpCallback(IOperation op)
	{
		if (op.Result.IsAllRight)
		{
			// On success the original callback gets the stored operation and both fields are
			// cleared; another timeout shows the same dialog again.
			_SuccessCont(_TimeoutOp);
			_TimeoutOp = null;
			_SuccessCont = null;
		}
		else
		{
			if(op.Result.eCode == 13) // timeout
            {
                MessageboxManage.Instance.ShowYesNo(op.Result.Description, m_ErrorReload, m_ErrorRetry, new EventDelegate(ReLogin), new EventDelegate(RetryLastOp), MessageBox.TitleMode.Notice);
            }
			else
			{
                MessageboxManage.Instance.ShowOK(op.Result.Description, new EventDelegate(ReLogin), MessageBox.TitleMode.Notice);
			}
		}
	}

	static public void ReLogin()
	{
        DCAccount.logout();
        IxvaZo.Player.Ins.ResetAllData(true);
        PageManager.Reset();
        MessageboxManage.Instance.CleanMessagebox();
		RuntimeGlobalVariables.IsFirstGuidingBattle = false;
		// The next PageManager's Awake shows the loading overlay only if a SceneManager instance
		// existed at logout.
		s_ReturnFromBattle = SceneManager.Instance != null ? true : false;
		Application.LoadLevel("Login");
	}

	public void PushTo(PageManager pm)
	{
		// Switches to another manager by turning this object off and that one on.
		this.gameObject.SetActive(false);
		pm.gameObject.SetActive(true);
	}

    public List<BasePage> GetActivePages()
    {
        List<BasePage> ret = new List<BasePage>();
        // The menu page is always added first, and then only stacked pages whose objects are
        // active.
        ret.Add(m_MenuPage);
        foreach (PageStack.PagePanel panel in this.m_PageStack)
        {
            if (panel.Page.gameObject.activeSelf)
            {
                ret.Add(panel.Page);
            }
        }
        return ret;
    }
}
