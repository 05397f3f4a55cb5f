/*
 * Navigates between pages when clicked. Awake finds the child label and button and hooks the
 * click. OnClicked asks the page container's PageManager to push, pop up or switch to the target
 * page, or to go back, passing m_RedirectEvent along. If the target has a UIHotUpdateProxyPage,
 * the real page comes from that proxy, keyed by the event's StringParam. HasNewEvent shows or
 * hides an optional notification sprite.
 */
using UnityEngine;

public class RedirectButton : QsElementWithTweener {

	/// <summary>
	/// Return ignores the target page; every other mode needs a resolved page, or the click does
	/// nothing.
	/// </summary>
	public enum Mode
	{
		Push = 0,
		Switch = 1,
		PopUp = 2,
		Return = 3,
	}

	protected UIButton m_UIButton;
	protected UILabel m_UILabel;
	
	public RedirectButton.Mode m_Direction;
	public BasePage m_RedirectTo;
	public BasePage.PageEvent m_RedirectEvent;
    public UISprite m_NewEventNotify;

    private bool _HasNewEvent;
    /// <summary>
    /// Set this to false to ignore clicks without removing the handler.
    /// </summary>
    [HideInInspector] public bool ResponseClick = true;

    public override void Awake()
    { 
        base.Awake();
        m_UILabel = base.GetComponentInChildren<UILabel>();
        m_UIButton = base.GetComponentInChildren<UIButton>();

        if (m_NewEventNotify != null)
        {
            // The badge stays hidden until HasNewEvent is set to true.
            m_NewEventNotify.enabled = false;
        }
        m_UIButton.onClick.Add(new EventDelegate(this.OnClicked));
    }

    public string LabelText
    {
        get
        {
            return m_UILabel.text;
        }
        set
        {
            m_UILabel.text = value;
        }
    }

    public bool HasNewEvent
    {
        get
        {
            return _HasNewEvent;
        }
        set
        {
            _HasNewEvent = value;
            if(m_NewEventNotify != null)
            {
                m_NewEventNotify.enabled = HasNewEvent;
            }
        }
    }

    public virtual void OnClicked()
    {
        // A button with no page container has nowhere to navigate, so the click is dropped.
        if (this.m_PageContainer == null)
        {
            return;
        }

        if (!this.ResponseClick)
        {
            return;
        }

        BasePage redirect1 = this.m_RedirectTo;

        //如果跳转到的页面是热更新代理页面,则利用代理页面获得热更新页面进行跳转
        if (this.m_RedirectTo != null)
        {
            UIHotUpdateProxyPage hdp = this.m_RedirectTo.GetComponent<UIHotUpdateProxyPage>();
            if (hdp != null)
            {
                // If the proxy returns null, only Return mode still acts below.
                redirect1 = hdp.GetPage(this.m_RedirectEvent.StringParam);
            }
        }

        if (this.m_Direction == Mode.Push
            && redirect1 != null)
        {
            this.m_PageContainer.PageManager.PushTo(redirect1, this.m_RedirectEvent);
        }
        else if (this.m_Direction == Mode.PopUp
            && redirect1 != null)
        {
            this.m_PageContainer.PageManager.PopUp(redirect1, this.m_RedirectEvent);
        }
        else if (this.m_Direction == Mode.Switch
            && redirect1 != null)
        {
            this.m_PageContainer.PageManager.SwitchTo(redirect1, this.m_RedirectEvent);
        }
        else if (this.m_Direction == Mode.Return)
        {
            this.m_PageContainer.PageManager.GoBack(this.m_RedirectEvent);
        }
    }

}
