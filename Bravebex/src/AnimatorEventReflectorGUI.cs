/*
 * Relays animation events (complete, sound, effect) raised on this animated object to a
 * UICharacterController on a parent, and drops them when no controller was found.
 */
using UnityEngine;

public class AnimatorEventReflectorGUI : MonoBehaviour
{
    private UICharacterController m_Controller;

    // Use this for initialization
    void Awake()
    {
        // The parent search runs only when this object has no controller of its own; otherwise
        // m_Controller stays null and every relayed event is ignored.
        if( GetComponent<UICharacterController>() == null )
            m_Controller = GetComponentInParent<UICharacterController>();
    }
	
	void OnComplete (AnimationEvent e) 
	{
        if (m_Controller != null)
            m_Controller.OnComplete(e);
    }

    void OnSound(AnimationEvent e)
    {
        if (m_Controller != null)
            m_Controller.OnSound(e);
    }

    void OnEffect(AnimationEvent e)
    {
        if (m_Controller != null)
            m_Controller.OnEffect(e);
    }
}
