/*
 * Starts a slow motion with argument 0, fades a dark quad's alpha in, and once m_InvokeTime passes
 * fires the host's OnAttack with a preset int parameter, plus OnInvoke. It counts on unscaled
 * time, so it advances regardless of time scale. OnDeSpawn marks it stopped, clears the color and
 * stops the slow motion it started.
 */
using UnityEngine;
using Bravebex.BattleSystem.Model;

[RequireComponent(typeof(Poolable))]
public class PKTimeFreeze : MonoBehaviour 
{
	public delegate void EventOnInvoke();
	public float m_FadeInTime = 0.2f;
	public float m_FadeOutTime = 0.2f;
	public float m_InvokeTime = 1f;
	public Color m_Color;
	public int m_AnimationEventIntParam;
	public Renderer m_DarkQuad;

	private float m_Time;
	private Material m_Material;
	private bool m_Stopped;
	private bool m_Invoked;
	private AnimationEvent m_AnimationEvent = new AnimationEvent();
	private int m_SlowMotionID;
	public EventOnInvoke OnInvoke;

	void Start()
	{
		if (m_DarkQuad != null)
		{
			m_Material = m_DarkQuad.material;
		}
		m_Time = 0;
		m_Stopped = false;
		m_Invoked = false;
		m_AnimationEvent.intParameter = m_AnimationEventIntParam;
		m_SlowMotionID = SceneManager.Instance.StartSlowMotion(0);
	}

	void Update()
	{
		m_Time += Time.unscaledDeltaTime;

		float alpha = 0;
		if (m_Stopped)
		{
			if (m_Time < m_FadeOutTime)
			{
				// Example: with m_FadeOutTime 0.2 and m_Time 0.05, alpha is 0.75.
				alpha = 1 - m_Time / m_FadeOutTime;
			}
			else
			{
				alpha = 0;
				PoolSpawner.DeSpawn(gameObject);
			}
		}
		else
		{
			// Example: 0.1 into a 0.2 fade-in gives 0.5; the clamp then holds alpha at 1.
			alpha = m_Time / m_FadeInTime;
		}
		alpha = Mathf.Clamp01(alpha);

		UnityEngine.Color c = m_Color;
		// Only alpha is scaled; the configured RGB stays unchanged.
		c.a *= alpha;

		if (m_Material != null)
		{
			m_Material.SetColor("_Color", c);
		}

		// m_Invoked makes this fire at most once per Start.
		if (!m_Invoked && m_Time > m_InvokeTime)
		{
			m_Invoked = true;
			Bravebex.BattleSystem.Model.HostCharacter.Instance.OnAttack(m_AnimationEvent);
			if (OnInvoke != null)
			{
				OnInvoke();
			}
		}
	}

	void OnDeSpawn()
	{
		// The guard stops the slow motion for the ID from Start only once, even if despawn runs
		// again.
		if (!m_Stopped)
		{
			m_Stopped = true;
			if (m_Material != null)
			{
				m_Material.SetColor("_Color", new UnityEngine.Color(0,0,0,0));
			}
			SceneManager.Instance.StopSlowMotion(m_SlowMotionID);
		}
	}
}
