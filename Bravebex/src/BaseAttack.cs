/*
 * Base component for attack objects. It finds the SkillCaster that owns it, tells that caster when
 * the skill starts and ends, plays the start and end sounds, and holds tuning values that other
 * code reads through virtual getters. Unity's Awake, Start and Update forward to virtual OnAwake,
 * OnStart and OnUpdate hooks, which subclasses override and usually chain to base so the caster is
 * still notified. Update despawns a pooled attack once it leaves the world, and it runs OnUpdate
 * only while the caster is alive; otherwise it calls OnCasterDead.
 */
using UnityEngine;

[AddComponentMenu("")]
public class BaseAttack : MonoBehaviour {

	public Vector2 m_RepluseForce = new Vector2(100, 100);
	public float m_RepluseTorque = 100.0f;
	[Range(0,2)]
	public float m_RepluseCone = 0.7f;
	public float m_BaseDamage = 6;
	public float m_RatioDamage = 1;
	public Color m_DamageTextColor = Color.white;
	public AttackType m_AttackType = AttackType.ShortAttak;
	public string m_AnimationTrigger = "Attack";
	public float m_CriticalProbability = 0;
	public float m_CriticalDamageRatio = 2;
	public Vector2 m_DropForce = Vector2.one;
	public bool m_ShowDamageText = false;
	public bool m_CanCounRepelTimes = true;
	public Vector2 m_PushBackSpeed = Vector2.zero;
	public bool IsAttackImmuned {get;set;}
	[HideInInspector]
	public SkillCaster m_Caster;
	public float m_SlowingDistance;
	public float m_SlowingTime;
	public bool m_CanInteruptSpecialAttack;
	public float m_StunTime = 0;
	public AudioItem m_StartSound;
	public AudioItem m_EndSound;

	public GameObject m_AttackEffect;
	
	public GameObject m_DamageEffect;
	public TimeFreeze m_TimeFreeze;
	
	[System.Serializable]
	public class CheMoParam
	{
		public GameObject m_ChenMoLuoLian;	//锯链
		public float m_ChenMoDuration;	//持续时间
		public int m_removeCheMoStateTouchCount = 5;
	}

	public CheMoParam m_ChenMo;

	protected Poolable poolable;

	private void Awake()
	{
		OnAwake();		
	}

	private void Start()
	{

		// A caster assigned before Start is kept. Otherwise the nearest SkillCaster up the
		// hierarchy is used, and if there is none, the start sound and the caster notifications
		// are skipped.
		if (m_Caster == null)
		{
			m_Caster = GetComponentInParent<SkillCaster>();
		}
		
		if(m_Caster != null)
		{
			SoundManager.PlayOnce(m_StartSound);
		}
		
		OnStart();
	}
	
	private void Update()
	{
		if(poolable!=null && Utilities.OutofWorld(transform.position))
		{
			poolable.DeSpawn();
			return;
		}

		// A missing caster counts as dead, so an attack without a caster never reaches OnUpdate.
		if(m_Caster != null && m_Caster.IsAlived())
		{
			OnUpdate();	
		}
		else
		{
			OnCasterDead();
		}
	}
	
	private void OnDrawGizmos()
	{
		if (enabled)
		{
			OnEditorDraw();
		}
	}

	/// <summary>
	/// Plays the end sound before OnEnd, which by default reports the skill end to the caster.
	/// </summary>
	private void OnDeSpawn()
	{
		SoundManager.PlayOnce(m_EndSound);
		OnEnd();
	}
	
	protected virtual void OnAwake()
	{
		poolable = this.GetComponentInParent<Poolable>();
	}
	
	protected virtual void OnStart()
	{
		OnSkillStart();
	}

	protected virtual void OnSkillStart()
	{
		if (m_Caster != null)
		{
			m_Caster.OnSkillStart(this);
		}
	}

	protected virtual void OnSkillEnd()
	{
		if (m_Caster != null)
		{
			m_Caster.OnSkillEnd(this);
		}
	}

	protected virtual void OnUpdate()
	{
	}

	protected virtual void OnEnd()
	{
		OnSkillEnd();
	}

	protected virtual void OnCasterDead()
	{
	}

	protected virtual void OnEditorDraw()
	{
	}

	public virtual void ApplyPhysics(PartsTrack body)
	{
		float torque = Random.Range(-m_RepluseTorque, m_RepluseTorque);
		// Each axis is a random fraction between 1 - m_RepluseCone and 1; a cone of 0.7 gives 0.3
		// to 1. The x part is signed by the caster's facing and then combined with m_RepluseForce,
		// so m_Caster must be set here.
		Vector2 force = new Vector2(Random.Range(1 - m_RepluseCone, 1) * (int)m_Caster.m_FaceDirection, Random.Range(1 - m_RepluseCone, 1));
		force = Utilities.Mul(force, m_RepluseForce);
		body.AddLinearVelocity(force);
		body.AddAngularVelocity(torque);
	}
	
	public virtual bool InRange(SkillCaster caster)
	{
		return true;
	}

	public virtual float GetThornCoolDownTime()
	{
		return 0;
	}

	public virtual float GetCriticalProbability()
	{
		return m_CriticalProbability;
	}

	public virtual float GetCriticalDamageRatio()
	{
		return m_CriticalDamageRatio;
	}

	public virtual float GetBaseDamage(){
		return m_BaseDamage;
	}

	public virtual float GetRatioDamage(){
		return m_RatioDamage;
	}

	public virtual float GetShieldFactor(){
		return 0;
	}

	public virtual float GetStunTime(){
		return m_StunTime;
	}

	public virtual Vector2 GetPushBackSpeed(){
		return m_PushBackSpeed;
	}
	
	public virtual bool GetShowDamageText(){
		return m_ShowDamageText;
	}
}
