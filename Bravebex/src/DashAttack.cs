/*
 * Player dash in three phases (accelerate, cruise, brake) that raises the scene's global speed
 * from 1 to m_MaxGlobalSpeed and back, while the inherited sweep hits targets. On start it grants
 * a magnet buff, hides the game UI and disables slow motion. On the first brake frame it grants
 * invincibility, swaps the loop effect for the end effect and makes one final area hit with its
 * own push speed. After braking the object despawns, and OnEnd restores speed, UI, slow motion and
 * the player's target position if the player is alive.
 */
using UnityEngine;

public class DashAttack : SweepAttack {
	
	public float m_DurationTime = 2.0f;
	public float m_AccelarateTime = 1.0f;	//加速的持续时间
	public float m_DecelerateTime = 1.0f;	//减速的持续时间
	public float m_MaxGlobalSpeed = 5.0f;
	public float m_OffsetX = 0.5f;
	public float m_InvincibleTimeAfterDashed = 2.0f;
	public Vector2 m_LastAttackPushSpeed = new Vector2(8, 5);
	public float m_MagnetTimeAfterDashed = 0;	//冲完后磁铁的持续时间
	public Bounds m_LastAttackArea = new Bounds(Vector3.zero, Vector3.one);
	public Suduxian m_Suduxian;	//角色残影
	public GameObject m_StartEffect;		//冲刺开始特效
	public GameObject m_LoopEffect;
	public GameObject m_EndEffect;		//冲刺结束特效
	public SoundLoop m_SoundLoop;

	private float m_LifeTime;
	private bool m_TriggerEnd;
	private bool m_IsLastAttack;

    private PSController m_StartPS = new PSController();
    private PSController m_LoopPS = new PSController();
    private PSController m_EndPS = new PSController();

    public InvincibleBuff m_InvincibleBuff;
	public MagnetBuff m_MagnetBuff;

	protected override void OnStart()
	{
		m_LifeTime = 0;
		m_TriggerEnd = false;
		m_IsLastAttack = false;
		// The magnet lasts the whole dash plus m_MagnetTimeAfterDashed; the defaults give 1 + 2 +
		// 1 = 4 seconds plus 0.
		float validTime = m_AccelarateTime + m_DurationTime + m_DecelerateTime;
		//刷新冲刺磁铁buff
		m_Caster.GetBuffPool().NewBuff(m_MagnetBuff, "DashMagnet", false, validTime + m_MagnetTimeAfterDashed);
        // Shifts the player's target x ahead of its spawn x; OnEnd puts it back through
        // ResetTargetPos.
        CharacterController2D.Instance.m_TargetPos.x = CharacterController2D.Instance.m_SpawnPos.x + m_OffsetX;
        
        m_StartPS.Initialize(m_StartEffect, true);
        m_StartPS.Play();
        m_LoopPS.Initialize(m_LoopEffect, true);
        m_LoopPS.Play();
        m_EndPS.Initialize(m_EndEffect, true);
        m_EndPS.Stop();
        UIInterface.Instance.EnableGameUI(false);
		SceneManager.Instance.EnableSlowMotion(false);
		base.OnStart();
	}

	protected override void OnUpdate()
	{
		float index = 0;
		// 加速段
		if(m_LifeTime <= m_AccelarateTime)
		{
			// Accelerate phase: index ramps from 0 to 1, and the 0.001 floor avoids dividing by
			// zero when the phase time is 0. FadeIn and Play are called on every frame of this
			// phase.
			index = m_LifeTime / Mathf.Max(m_AccelarateTime,0.001f); //0-1
			if(m_Suduxian != null)
			{
				m_Suduxian.FadeIn(m_AccelarateTime);
			}
			if(m_SoundLoop != null)
			{
				m_SoundLoop.Play();						
			}

		}
		//匀速段
		else if(m_LifeTime < m_AccelarateTime + m_DurationTime)
		{
			index = 1.0f;	
		}
		//刹车段
		else if(m_LifeTime < m_AccelarateTime + m_DurationTime + m_DecelerateTime)
		{
			// Brake phase: index falls from 1 to 0. With accelerate 1, cruise 2 and brake 1, a
			// life of 3.25 gives 1 - 0.25 / 1 = 0.75.
			index = 1.0f - (m_LifeTime - m_AccelarateTime - m_DurationTime)/ Mathf.Max(m_DecelerateTime,0.001f);
			// m_TriggerEnd makes the end-of-dash actions run only on the first brake frame.
			if(!m_TriggerEnd)
			{				
				if(m_Suduxian != null)
				{
					m_Suduxian.FadeOut(m_DecelerateTime);
				}
				if(m_SoundLoop != null)
				{
					m_SoundLoop.Stop();						
				}
				m_Caster.GetBuffPool().NewBuff(m_InvincibleBuff, "DashInvincible", false, m_InvincibleTimeAfterDashed);
                m_LoopPS.Stop();
                m_EndPS.Play();
				LastAttack();
				m_TriggerEnd = true;
			}
		}
		//持续无敌段
		else
		{
			// Once all phases are over the object despawns, which leads to OnEnd restoring the
			// global state.
			poolable.DeSpawn();
			return;
		}

		m_LifeTime += Time.deltaTime;
		// With a maximum of 5 and an index of 0.75, the global speed is 1 + 4 * 0.75 = 4.
		SceneManager.Instance.m_GlobalSpeed = Mathf.Lerp(1, m_MaxGlobalSpeed, index);
		// Sweep hits stop once braking starts; LastAttack's single area hit takes their place.
		if(!m_TriggerEnd)
		{
			base.OnUpdate();
		}
	}

	protected override void OnEditorDraw()
	{
		Gizmos.color = Color.magenta;
		Bounds drawBounds = Utilities.TransformBounds(transform, m_LastAttackArea);
		Gizmos.DrawWireCube(drawBounds.center, drawBounds.size);
		base.OnEditorDraw();
	}

    protected override void OnEnd()
	{
		if(CharacterController2D.Instance.IsAlived())
		{
            CharacterController2D.Instance.ResetTargetPos();
			SceneManager.Instance.m_GlobalSpeed = 1;
            UIInterface.Instance.EnableGameUI(true);
            SceneManager.Instance.EnableSlowMotion(true);
		}
		if(m_SoundLoop != null)
		{
			m_SoundLoop.Stop();						
		}
		base.OnEnd();
	}

	protected override Vector3 GetCameraShake ()
	{
		Vector3 shake = m_ComboParams[m_CurrentCombo].ShakeCamera;
		// The shake values come from the current combo entry, but y is replaced by the cruise
		// duration.
		shake.y = m_DurationTime;
		return shake;
    }
    
    public override Vector2 GetPushBackSpeed()
    {
        // m_IsLastAttack is set before LastAttack hits anything, so those targets and all later
        // callers get m_LastAttackPushSpeed.
        if(m_IsLastAttack)
        {
            return m_LastAttackPushSpeed;
        }
        return base.GetPushBackSpeed();
	}

	void LastAttack()
	{
		m_IsLastAttack = true;
		Bounds boundTransformed = Utilities.TransformBounds(transform, m_LastAttackArea);
		int resultCount = FastPhysics.Instance.OverlapAreaNonAlloc(boundTransformed.min, boundTransformed.max, Utilities.CachedFastbodies, m_Caster.m_TargetLayer);
		for (int i = 0; i < resultCount; ++i)
		{
			FastBody other = Utilities.CachedFastbodies[i];
			SkillCaster skillCaster = other.GetComponent<SkillCaster>();
			if(skillCaster!=null && skillCaster.IsAlived())
			{
				// Each hit target is added to the sweep's target list, or has its last_hit_time
				// refreshed if it is already there.
				Target foundTarget = FindTarget(skillCaster);
				if(foundTarget == null)
				{
					foundTarget = new Target();
					foundTarget.target = skillCaster;
					foundTarget.last_hit_time = Time.time;
					m_Targets.Add(foundTarget);
				}
				else
				{
					foundTarget.last_hit_time = Time.time;
				}
				skillCaster.OnGetAttack(this);
			}
		}
	}

	public bool IsLastAttack()
	{
		return m_IsLastAttack;
	}
	
	public float RemainedTime()
	{
		// Time left until braking begins; it turns negative once braking has started.
		return m_AccelarateTime + m_DurationTime - m_LifeTime;
	}
}
