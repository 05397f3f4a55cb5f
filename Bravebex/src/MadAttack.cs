/*
 * Multi-step sweep in which each step moves the caster along a speed curve for m_DurationTime at
 * global speed m_GlobalSpeed and then despawns. The first step hides the game UI and disables slow
 * motion, and only the last step, if the caster lives, restores them together with global speed 1.
 * After m_EffectDelay each step spawns one follower effect, the first-step or the later-step
 * variant, and shakes the camera.
 */
using UnityEngine;

public class MadAttack : SweepAttack {

	public AnimationCurve m_MoveSpeedCurve;
	public float m_DurationTime = 2.0f;
	public float m_GlobalSpeed = 1.5f;
	public float m_MoveSpeedScale = 10.0f;
	public float m_AttackDelay = 0.3f;
	public float m_EffectDelay = 0.3f;
	public Poolable m_MadEffect1;
	public Poolable m_MadEffect2;
	
	private bool m_EffectSpawned;

	protected override void OnStart()
	{
		if(m_CurrentCombo == 0)
		{
			UIInterface.Instance.EnableGameUI(false);
			SceneManager.Instance.EnableSlowMotion(false);
		}
		m_Caster.fastbody.velocity = Vector2.zero;
		m_EffectSpawned = false;
		base.OnStart();
	}

	protected override void OnUpdate()
	{
		if(Time.time - m_StartTime > m_DurationTime)
		{
			poolable.DeSpawn();
			return;
		}

		float iter = (Time.time - m_StartTime)/m_DurationTime;
		m_Caster.fastbody.position += new Vector2(m_MoveSpeedCurve.Evaluate(iter) * m_MoveSpeedScale * Time.deltaTime, 0);
		SceneManager.Instance.m_GlobalSpeed = m_GlobalSpeed;
		if(Time.time - m_StartTime > m_EffectDelay && !m_EffectSpawned)
		{
			GameObject madEffect = PoolSpawner.Spawn(m_CurrentCombo == 0? m_MadEffect1.gameObject : m_MadEffect2.gameObject, null);
			RelativePosition relativePosition = madEffect.GetComponent<RelativePosition>();
			relativePosition.m_Target = m_Caster.transform;
			// The spawned effect follows the caster at the offset given by the chosen effect
			// prefab's local position.
			relativePosition.m_Relative = m_CurrentCombo == 0 ? m_MadEffect1.transform.localPosition : m_MadEffect2.transform.localPosition;
			Vector3 shake = GetCameraShake();
			RootCamera.Instance().Shake(shake.x, shake.y, 0);
			m_EffectSpawned = true;
		}
		base.OnUpdate();
	}

	protected override void OnEnd(){
		if(m_Caster.IsAlived() && IsLastCombo())
		{
			SceneManager.Instance.m_GlobalSpeed = 1;
			UIInterface.Instance.EnableGameUI(true);
			SceneManager.Instance.EnableSlowMotion(true);
		}
		base.OnEnd();
	}

	/// <summary>
	/// Replaces the inherited Shake with nothing; the shake issued when the effect spawns is the
	/// one this attack uses.
	/// </summary>
	protected override void Shake ()
	{

	}
}
