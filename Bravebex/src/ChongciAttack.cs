/*
 * Drives a charging unit. Once its x falls below m_StartPosition, it plays the shield effect and
 * the charge trigger and moves left every frame. When it passes m_StopPosition, it spawns a timed
 * shield and ends the animation after m_JuDunDuration. m_IsChongci and m_IsJudun make each phase
 * start only once.
 */
using UnityEngine;

public class ChongciAttack : MonoBehaviour {

	public float m_ChongciSpeed = -1.3f;
	public float m_StartPosition;
	public float m_StopPosition = 5;
	public float m_JuDunDuration = 0.5f;
	public GameObject m_ProtectSheild;
	public string m_AnimationTrigger = "Attack3";
	public string m_AnimationEndTrigger = "AttackEnd3";

	private SkillCaster m_Caster;
	private bool m_IsChongci;
	private bool m_IsJudun;
	private Animator m_Animator;
	
	public GameObject m_ShieldEffect;
    private PSController m_ShieldEffectPS = new PSController();

	
	// Use this for initialization
	void Start () {
		m_IsChongci = false;
		m_IsJudun = false;
		m_Animator = Utilities.GetComponentInChildren<Animator>(gameObject);
		m_Caster = gameObject.GetComponent<SkillCaster>();
		m_ShieldEffectPS.Initialize(m_ShieldEffect, true);
	}
	
	// Update is called once per frame
	void Update () {
		// While the scene is paused, neither the start check nor the movement runs.
		if(SceneManager.Instance.Pause)
		{
			return;
		}
		if(m_IsChongci)
		{
			CalPos ();
		}
		else if(transform.position.x < m_StartPosition)
		{
			m_IsChongci = true;
			if(!string.IsNullOrEmpty(m_AnimationTrigger))
			{
				if(m_ShieldEffect!=null)
				{
                    m_ShieldEffectPS.Play();
				}
				m_Animator.SetTrigger(m_AnimationTrigger);
			}
		}
	}
	
	void CalPos()
	{
		if(!m_Caster.IsAlived() || m_IsJudun)
		{
			return;
		}
		// The speed is corrected by the ground speed minus 1; a speed of -1.3 with ground speed
		// 1.5 moves at -1.8 units per second.
		Vector3 move = new Vector3((m_ChongciSpeed - (SceneManager.Instance.m_SceneLevel.GroundLayerSpeed() - 1.0f)) * Time.deltaTime, 0, 0);
		transform.position += move;
		// Keeps the physics body at the position the transform was just moved to.
		m_Caster.fastbody.position = transform.position;
		if(transform.position.x < m_StopPosition)
		{
			Poolable shield = PoolSpawner.Spawn(m_ProtectSheild, m_Caster.transform).GetComponent<Poolable>();
			shield.transform.localPosition = m_ProtectSheild.transform.localPosition;
			if(shield != null)
			{
				// The shield removes itself after the same duration that StopJudunAnimation waits.
				shield.m_AutoDestroyTime = m_JuDunDuration;
			}
			m_IsJudun = true;
			Invoke("StopJudunAnimation", m_JuDunDuration);
		}
	}

	void StopJudunAnimation()
	{
		// If the caster died during the shield phase, the end trigger and the effect stop are
		// skipped.
		if(m_Caster == null || !m_Caster.IsAlived())
		{
			return;
		}
		if(!string.IsNullOrEmpty(m_AnimationEndTrigger))
		{
			m_Animator.SetTrigger(m_AnimationEndTrigger);
		}
		if(m_ShieldEffect!=null)
		{
            m_ShieldEffectPS.Stop();
		}
	}
}
