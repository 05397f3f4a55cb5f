/*
 * Enemy leap: on start it sets the caster's velocity to a jump scaled by its horizontal distance
 * from the player. Each update it follows the caster and hits at most one living target within
 * m_HurtRadius. When the caster lands after having left the ground, it shakes the camera and
 * reports completion to the caster as a SpecialAI.
 */
using UnityEngine;

public class JumpcutAttack : SpecialAttack {
	
	public Vector2 m_JumpDir = new Vector2(-300, 500);
	public float m_HurtRadius = 0.2f;
	public Vector3 m_HitCameraShake;
	
	private bool m_FirstOffGround;
	private bool m_Hitted;
	
	protected override void OnStart()
	{
		float parent = m_Caster.transform.position.x - CharacterController2D.Instance.transform.position.x;
		Vector2 jumpDir = m_JumpDir * 0.02f;
		// At a distance of 5, x becomes -300 * 0.02 * 5 * 0.2 = -6 and y stays 500 * 0.02 = 10.
		jumpDir.x *= parent * 0.2f;
		m_Caster.fastbody.velocity = jumpDir;
		m_FirstOffGround = false;
		m_Hitted = false;
		base.OnStart();
	}
	
	protected override void OnUpdate()
	{
		CalPos ();
		CalHut ();
		if(!m_FirstOffGround && !m_Caster.IsGrounded())
		{
			m_FirstOffGround = true;
		}
		if(m_FirstOffGround && m_Caster.IsGrounded())
		{
			RootCamera.Instance().Shake(m_HitCameraShake.x, m_HitCameraShake.y, m_HitCameraShake.z);
			((SpecialAI)m_Caster).OnSpecialAttackComplete(false);
			// Clearing the flag makes the landing report fire once for each time the caster leaves
			// and then lands.
			m_FirstOffGround = false;
		}
	}
	
	void CalPos()
	{
		transform.position = m_Caster.transform.position;
	}

	void CalHut()
	{	
		if(!m_Hitted)
		{
			int count = FastPhysics.Instance.OverlapCircleNonAlloc(transform.position, m_HurtRadius, Utilities.CachedFastbodies, m_Caster.m_TargetLayer);
			for (int i = 0; i < count; ++i)
			{
				FastBody other = Utilities.CachedFastbodies[i];
				SkillCaster skillCaster = other.GetComponent<SkillCaster>();
				if(skillCaster != null && skillCaster.IsAlived())
				{
					skillCaster.OnGetAttack(this);
					m_Hitted = true;
					break;
				}
			}
		}
	}
	
	protected override void OnEditorDraw()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(transform.position, m_HurtRadius);
		
		base.OnEditorDraw();
	}
}
