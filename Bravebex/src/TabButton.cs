/*
 * One tab of a TabbedPage. A click is forwarded to the owning page's TabClickCallback, and
 * IsActiveTab switches between the on and off sprites and labels. Awake enables every assigned
 * renderer, so the look is then controlled only by activating GameObjects. Start applies the
 * initial look, and m_HoldPage must be set before any click.
 */
using UnityEngine;

public class TabButton : MonoBehaviour
{
    public UISprite m_OnSprite;
    public UISprite m_OffSprite;
    public UILabel m_OnLabel;
    public UILabel m_OffLabel;
    public UIButton m_Button;

    [HideInInspector]
    public TabbedPage m_HoldPage;

    protected bool _IsActiveTab;

    public bool IsActiveTab { 
        get { 
            return _IsActiveTab; 
        } 
        set {
            // A refresh happens only on a real change. Start therefore applies the default
            // inactive look, which setting false again would never trigger.
            if (_IsActiveTab != value)
            {
                _IsActiveTab = value;
                Refresh();
            }
        } 
    } 
	
    private void Awake() 
    {
        m_Button.onClick.Add(new EventDelegate(OnClicked));

        if(m_OnSprite)
        {
            m_OnSprite.enabled = true;
        }
        if(m_OffSprite)
        {
            m_OffSprite.enabled = true;
        }

        if(m_OnLabel)
        {
            m_OnLabel.enabled = true;
        }
        if(m_OffLabel)
        {
            m_OffLabel.enabled = true;
        }
    }

    private void Start()
    {
        Refresh();
    }

    private void OnClicked()
    {
        // The page decides which tab becomes active; this only reports the click.
        m_HoldPage.TabClickCallback(this);
    }

    private void Refresh()
    {
        if (IsActiveTab)
        {
            SetActiveLook();
        }
        else
        {
            SetInActiveLook();
        }
    }

    public void SetActiveLook()
    {
        // Both sprites are required here, while either label may be left unassigned.
        m_OnSprite.gameObject.SetActive(true);
        m_OffSprite.gameObject.SetActive(false);
        if( m_OffLabel != null)
        {
            m_OffLabel.gameObject.SetActive(false);
        }
        if(m_OnLabel != null)
        {
            m_OnLabel.gameObject.SetActive(true);
        }
    }

    public void SetInActiveLook()
    {
        // This mirrors SetActiveLook: the off visuals are shown and the on visuals hidden.
        m_OnSprite.gameObject.SetActive(false);
        m_OffSprite.gameObject.SetActive(true);
        if (m_OffLabel != null)
        {
            m_OffLabel.gameObject.SetActive(true);
        }
        if (m_OnLabel != null)
        {
            m_OnLabel.gameObject.SetActive(false);
        }
    }

}
