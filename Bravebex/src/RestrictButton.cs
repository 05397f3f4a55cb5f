/*
 * Gates a child UIButton on whether a battle field has been completed. Start moves the button's
 * existing click handlers aside and installs ProxyOnClick. ProxyOnClick runs them only when the
 * field with m_MinCompleteLevelFieldID is completed, and otherwise shows m_Message with that
 * field's name. OnEnable shows m_ActiveState or m_InActiveState to match. With
 * m_MinClickTimeInterval above zero, each click disables the button for that many seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class RestrictButton : MonoBehaviour
{
    public int      m_MinCompleteLevelFieldID = 101001;
    public float    m_MinClickTimeInterval;
    public string   m_Message;
    
    public GameObject m_ActiveState;
    public GameObject m_InActiveState;

    private UIButton            m_Button;
    private UIPlaySound         m_PlaySound;
    private List<EventDelegate> m_OldOnClick;

    private void Start()
    {
        m_Button = Utilities.GetComponentInChildren<UIButton>( gameObject );
        m_PlaySound = m_Button.GetComponent<UIPlaySound>();
        // A copy is kept before clearing, so the original handlers run only through ProxyOnClick.
        m_OldOnClick = new List<EventDelegate>( m_Button.onClick );
        m_Button.onClick.Clear();
        m_Button.onClick.Add( new EventDelegate( ProxyOnClick ) );
    }

    private void OnEnable()
    {
        // The state objects are refreshed only on enable, so completing the field while this
        // object stays enabled does not swap them.
        if ( CanActivate() )
        {
            if ( m_ActiveState != null )
            {
                m_ActiveState.SetActive( true );
            }

            if ( m_InActiveState != null )
            {
                m_InActiveState.SetActive( false );
            }
        }
        else
        {
            if ( m_ActiveState != null )
            {
                m_ActiveState.SetActive( false );
            }

            if ( m_InActiveState != null )
            {
                m_InActiveState.SetActive( true );
            }
        }
    }

    private void ProxyOnClick()
    {
        if ( CanActivate() )
        {
            EventDelegate.Execute( m_OldOnClick );
        }
        else
        {
            var battleField = FendaTix.ModelHub.Ins.GetModel<FendaTix.BattleField>( m_MinCompleteLevelFieldID );
            // m_Message receives the field name as {0}.
            TipsBox.Show( string.Format( m_Message, battleField.Name ), false );
        }

        // The lockout follows either outcome; e.g. 1.5 disables the button and EnableButton,
        // invoked by name, re-enables it 1.5 s later. The click sound is played only in this
        // branch.
        if ( m_MinClickTimeInterval > 0f )
        {
            m_Button.isEnabled = false;
            Invoke( "EnableButton", m_MinClickTimeInterval );

            if ( m_PlaySound != null )
            {
                m_PlaySound.Play();
            }
        }
    }

    private bool CanActivate()
    {
        if ( IxvaZo.BattleUtilities.GetFieldEnterState( m_MinCompleteLevelFieldID ) == IxvaZo.EEnterable.Completed )
        {
            return true;
        }

        return false;
    }

    private void EnableButton()
    {
        m_Button.isEnabled = true;
    }
}
