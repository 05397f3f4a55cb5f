/*
 * Once the game is first unpaused, waits m_FirstUseTime seconds and then drains every queued
 * eFirst prop buff from the shared container into the player's buff pool, once per component.
 */
using UnityEngine;

public class PropBuffItemUser : MonoBehaviour {

    public float m_FirstUseTime = 1f;

    private float m_StartTime;
    private bool m_FirstUsed;
    private bool m_Started;

	void Start () 
    {
        m_FirstUsed = false;
        m_Started = false;
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (!SceneManager.Instance.Pause)
        {
            // The start time is taken on the first unpaused frame, so a pause before that does not
            // count toward the delay.
            if (!m_Started)
            {
                m_StartTime = Time.time;
                m_Started = true;
            }

            if(!m_FirstUsed && Time.time - m_StartTime > m_FirstUseTime)
            {
                PropBuffItem pb = null;
                // Each extraction also records the prop data in the container's extracted list.
                while ((pb = RootScene.PropBuffItemContainer.ExtracBuffProp(PropBuffUseType.eFirst)) != null)
                {
                    CharacterController2D.Instance.GetBuffPool().NewBuff(pb.Buff, pb.Buff.name);
                }
                m_FirstUsed = true;
            }
        }
    }
}
