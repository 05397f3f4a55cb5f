/*
 * Keeps a bool in step with a child UIToggle and with optional getter and setter delegates. When
 * the element begins entering, it pulls the current value from m_GetValue into the toggle. A
 * change made on the toggle only marks the button dirty; the next OnUpdate then copies the
 * toggle's value back and pushes it through m_SetValue. Awake must run before On is set, because
 * the setter writes to the toggle.
 */
using UnityEngine;

public class OnOffButton : QsElementWithTweener {
    protected bool m_On = false;
    protected UIToggle m_UIToggle;
    /// <summary>
    /// Starting dirty makes the first OnUpdate push the toggle's initial state to m_SetValue.
    /// </summary>
    protected bool m_Dirty = true;

    public delegate bool GetValue();
    public delegate void SetValue(bool p);

    public OnOffButton.GetValue m_GetValue;
    public OnOffButton.SetValue m_SetValue;

    public OnOffButton() {
    }

    public bool On{
        get { 
            return this.m_On;
        }
        set
        {
            this.m_On = value;
            this.m_UIToggle.value = value;
            if(this.m_SetValue != null)
            {
                this.m_SetValue(value);
            }
        }
    }

    // Use this for initialization
    public override void Awake () {
        base.Awake();

        this.m_UIToggle = base.GetComponentInChildren<UIToggle>();
        this.m_UIToggle.onChange.Add(new EventDelegate(this.OnValueChange));
    }

    protected override void OnEnterBegin()
    {
        base.OnEnterBegin();
        if (this.m_GetValue != null)
        {
            bool value = this.m_GetValue();
            // The value is written only when it differs, which avoids an extra m_SetValue call.
            if(this.On != value)
            {
                this.On = value;
            }
        }
    }
    protected override void OnUpdate()
    {
        base.OnUpdate();
        if( this.m_Dirty )
        {
            this.m_On = this.m_UIToggle.value;
            if (this.m_SetValue != null)
            {
                this.m_SetValue( this.m_On);
            }
            this.m_Dirty = false;
        }
    }

    public void OnValueChange()
    {
        this.m_Dirty = true;
    }
}
