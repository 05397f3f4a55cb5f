/*
 * Menu page that owns the back button, where ForceHideBackButton overrides ShowBackButton: the
 * requested visibility is stored even while the button is forced hidden, and it is applied again
 * once the force is lifted.
 */
using UnityEngine;

public class BaseMenu : BasePage
{
    public RedirectButton m_BackButton;

    private bool _ForceHideBackButton = false;
    private bool _ShowBackButton = false;

    protected bool _ResponseClick = true;
    public virtual bool ResponseClick
    {
        get
        {
            return _ResponseClick;
        }
        set
        {
            _ResponseClick = value;
            // The click response is mirrored onto the back button.
            m_BackButton.ResponseClick = value;
        }
    }

    public bool ShowBackButton
    {
        get
        {
            return _ShowBackButton;
        }
        set
        {
            _ShowBackButton = value;
            if (_ForceHideBackButton)
            {
                m_BackButton.gameObject.SetActive(false);
            }
            else
            {
                m_BackButton.gameObject.SetActive(value);
            }
        }
    }

    public bool ForceHideBackButton
    {
        get
        {
            return _ForceHideBackButton;
        }
        set
        {
            _ForceHideBackButton = value;
            if (_ForceHideBackButton)
            {
                m_BackButton.gameObject.SetActive(false);
            }
            else
            {
                // Goes through the ShowBackButton setter so the stored request takes effect again.
                ShowBackButton = _ShowBackButton;
            }
        }
    }

    public virtual bool Show { get; set; }
}
