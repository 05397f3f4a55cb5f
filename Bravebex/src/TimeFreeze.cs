/*
 * Pooled effect that starts a SceneManager slow motion at scale 0 and fades a dark overlay in.
 * After m_InvokeTime of real time, it either revives the player with a dash or makes the player
 * attack. OnDeSpawn ends the slow motion once and marks the effect stopped. While stopped, Update
 * fades the overlay out over m_FadeOutTime and despawns the object.
 */
using UnityEngine;

[RequireComponent(typeof(Poolable))]
public class TimeFreeze : MonoBehaviour {

    public delegate void EventOnInvoke();
    public Color m_Color;
    public float m_FadeInTime = 0.2f;
    public float m_FadeOutTime = 0.2f;
    public float m_InvokeTime = 1f;
    public int m_AnimationEventIntParam = 0;
    public Renderer m_DarkQuad;
    public EventOnInvoke OnInvoke;

    private float m_Time;
    private float m_DashDuration;
    private float m_LifePercent;
    private Material m_Material;
    private bool m_Stopped;
    private bool m_Invoked;
    private int m_SlowMotionID;

    AnimationEvent m_AnimationEvent = new AnimationEvent();

	// Use this for initialization
    void Start()
    {
        if (m_DarkQuad != null)
        {
            m_Material = m_DarkQuad.material;
        }
        m_Time = 0f;
        m_Stopped = false;
        m_Invoked = false;

        m_AnimationEvent.intParameter = m_AnimationEventIntParam;

        // The returned id is what StopSlowMotion needs in OnDeSpawn.
        m_SlowMotionID = SceneManager.Instance.StartSlowMotion(0f);
    }

    void OnEnable()
    {
        // Start only runs once, so a reused instance sets its state up again here.
        if (m_Stopped)
        {
            Start();
        }
    }
	
	// Update is called once per frame
	void Update () {
        // Counts real time, so the effect keeps advancing while game time is slowed.
        m_Time += Time.unscaledDeltaTime;

        float fade = 0f;
        if (m_Stopped)
        {
            if (m_Time < m_FadeOutTime)
            {
                fade = 1f - (m_Time / m_FadeOutTime);
            }
            else
            {
                fade = 0f;
                PoolSpawner.DeSpawn(gameObject);
            }
        }
        else
        {
            // For example, 0.1 seconds into a 0.2-second fade-in gives 0.5.
            fade = m_Time / m_FadeInTime;
        }

        fade = Mathf.Clamp01(fade);

        Color color = m_Color; color.a *= fade;

        if (m_Material != null)
        {
            m_Material.SetColor("_Color", color);
        }

        if (!m_Invoked && m_Time > m_InvokeTime)
        {
            m_Invoked = true;

            // A positive duration from SetReviving selects the revive path. Otherwise the stored
            // animation event is sent as an attack.
            if (m_DashDuration > 0)
            {
                CharacterController2D.Instance.ResetAlive(false, m_LifePercent);
                CharacterController2D.Instance.DashNow(m_DashDuration);
            }
            else
            {
                CharacterController2D.Instance.OnAttack(m_AnimationEvent);
            }

            if (OnInvoke != null)
            {
                OnInvoke();
            }
        }
	}

    void OnDeSpawn()
    {
        // Guards StopSlowMotion so it runs once per activation.
        if (!m_Stopped)
        {
            m_Stopped = true;

            if (m_Material != null)
            {
                m_Material.SetColor("_Color", new Color(0, 0, 0, 0));
            }
            SceneManager.Instance.StopSlowMotion(m_SlowMotionID);
        }
    }

    public void SetReviving(float duration, float lifePercent)
    {
        m_DashDuration = duration;
        m_LifePercent = lifePercent;
    }
}
