/*
 * Base behaviour for collectible props that move through a FastBody. Each unpaused frame, Update
 * either steers the prop toward the PropPicker that attracted it, or scrolls it with the ground
 * layer and, when kinematic, bobs it along a sine wave. It despawns the prop once it leaves the
 * world. PropPicker calls OnAttract and OnDevoured; subclasses override OnDevoured to apply their
 * reward and then call this base version, which plays the effect and sound and returns the object
 * to the pool. OnAwake must run before OnStart, because OnStart uses the fastbody that OnAwake
 * caches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("")]
[RequireComponent(typeof(Poolable))]
public class BaseProp : MonoBehaviour
{
	[Serializable]
	public struct SoundFX
	{
		public AudioItem Devoured;
	}

	public bool m_CanBeAttracted = true;
	public GameObject m_UsageEffect;
	public float m_UsageEffectMinInterval;
	public string m_ShowBuffText = string.Empty;
	public SoundFX m_SoundFX;

	public float m_FloatMoveDistance;
	public float m_FloatMovePeriod = 1f;
	public float m_FloatMovePhase;
	public float m_FloatMoveSpeed;

	protected bool m_Devoured;
	protected PropPicker m_Attractor;
	[HideInInspector]
	public FastBody fastbody;

	private Vector3 m_InitialPos;
	private float m_AttractTime;

	void Awake()
	{
		OnAwake();
	}

	void Start()
	{
		OnStart();
	}

	// Update is called once per frame
	void Update()
	{
		if(!SceneManager.Instance.Pause)
		{
			// Props are re-parented to the pool's default root so they stop following whatever
			// spawned them.
			if(transform.parent != PoolSpawner.DefaultRoot)
			{
				transform.parent = PoolSpawner.DefaultRoot;
			}

			if(IsAttracted())
			{
				MagnetData md = m_Attractor.GetMagnetData();

				Vector2 dir = m_Attractor.GetCenter() - transform.position;
				float time = Time.time - m_AttractTime;
				// Speed is the magnet's initial speed plus its curve sampled at the seconds since
				// attraction, times the scale. The direction is recomputed every frame, so the
				// prop homes in on a moving picker.
				float s = md.InitialSpeed + md.SpeedCurve.Evaluate(time) * md.SpeedScale;

				fastbody.velocity = dir.normalized * s;

				//检查是否可被吸入拾取
				if(time > 1.0f && s * Time.deltaTime > m_Attractor.m_DevourRadius * 1.5f)
				{
					OnDevoured(m_Attractor);
				}
			}
			else
			{
				//置地面相对移动
                Vector2 groundDelta = new Vector2(Utilities.CalcuateLayerDelta(SceneManager.Instance.m_SceneLevel.GroundLayerSpeed(), 0f), 0f);
                fastbody.position -= groundDelta;

				if(fastbody.isKinematic && m_FloatMoveDistance > 0.0f)
				{
                    float dx = Time.deltaTime * m_FloatMoveSpeed * 10.0f;
                    // The offset swings by up to m_FloatMoveDistance above and below the start
                    // height, one cycle per m_FloatMovePeriod seconds. Multiplying the start x by
                    // m_FloatMovePhase puts props at different x out of step.
                    float dy = Mathf.Sin(Time.time * 6.28f / m_FloatMovePeriod + m_InitialPos.x * m_FloatMovePhase) * m_FloatMoveDistance;

                    fastbody.position = new Vector2(fastbody.position.x + dx, m_InitialPos.y + dy);
				}
			}

			//检查是否出屏幕范围
			if(Utilities.OutofWorld(transform.position))
			{
				PoolSpawner.DeSpawn(gameObject);
			}
		}
	}

	protected virtual void OnAwake()
	{
		fastbody = GetComponent<FastBody>();
	}

	protected virtual void OnStart()
	{
		fastbody.Kinematic = true;
		m_Devoured = false;
		m_AttractTime = 0.0f;
		m_Attractor = null;
		m_InitialPos = transform.position;
	}

    public virtual void OnAttract(PropPicker attractor)
    {
        if (m_Attractor == null)
        {
            m_Attractor = attractor;
            m_AttractTime = Time.time;
        }
    }

	public virtual void OnDevoured(PropPicker attractor)
	{
		if(!m_Devoured)
		{
			if(m_UsageEffect != null)
			{
				if(m_UsageEffectMinInterval == 0)
				{
					SpawnUsageEffect();
				}
				else
				{
					Dictionary<string, float> table = CharacterController2D.Instance.m_UsageEffectTimeTable;
					if(!table.ContainsKey(m_UsageEffect.name))
					{
						table.Add(m_UsageEffect.name, 0);
					}

					// The table lives on CharacterController2D and is shared by every prop and
					// coin, so effects with the same name are throttled together. A new key starts
					// at 0, so the first spawn also needs Time.time to be above the interval.
					if(Time.time - table[m_UsageEffect.name] > m_UsageEffectMinInterval)
					{
						SpawnUsageEffect();
						table[m_UsageEffect.name] = Time.time;
					}
				}
			}

			if(!string.IsNullOrEmpty(m_ShowBuffText))
			{
				UIInterface.Instance.ShowBuffText(m_ShowBuffText);
			}

			fastbody.velocity = Vector2.zero;
			PoolSpawner.DeSpawn(gameObject);
			// The flag stops a second OnDevoured, for example from a later overlap, from repeating
			// rewards or effects; OnStart clears it.
			m_Devoured = true;

			SoundManager.PlayOnce(m_SoundFX.Devoured);
		}
	}

	public virtual bool IsAttracted()
	{
		return m_Attractor != null && m_Attractor.enabled;
	}

	void SpawnUsageEffect()
	{
		GameObject pick = PoolSpawner.Spawn(m_UsageEffect, transform.position, Quaternion.identity, CharacterController2D.Instance.transform);
		pick.name = m_UsageEffect.name;
	}
}
