/*
 * A tweened button that keeps label text and a new-event flag, and pushes both to its child label
 * and notify sprite whenever either property is set.
 */
using UnityEngine;

public class FuncButton : QsElementWithTweener
{
    private UIButton m_UIButton;
    private UILabel m_UILabel;
    private string _LabelText = string.Empty;
    public UISprite m_NewEventNotify;
    private bool _HasNewEvent = false;
    public EventDelegate m_EventDelegate;
    public override void Awake()
    {
        base.Awake();
        m_UILabel = GetComponentInChildren<UILabel>();
        m_UIButton = GetComponentInChildren<UIButton>();
        if (m_NewEventNotify != null)
            m_NewEventNotify.enabled = false;
        // The serialized delegate is added to the child UIButton's click list once, during Awake.
        if (m_EventDelegate != null)
            m_UIButton.onClick.Add(m_EventDelegate);
    }

    public void Refresh()
    {
        if (m_NewEventNotify != null)
            m_NewEventNotify.enabled = _HasNewEvent;
        // An empty string leaves the label's current text as it is, so setting LabelText to empty
        // does not clear the label.
        if (m_UILabel != null && _LabelText != string.Empty)
            m_UILabel.text = _LabelText;
    }

    public string LabelText
    {
        get
        {
            return _LabelText;
        }
        set
        {
            _LabelText = value;
            Refresh();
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
            Refresh();
        }
    }
}
