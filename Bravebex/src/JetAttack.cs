/*
 * Short player dash: it zeroes velocity, grants a magnet for the duration plus 0.5 seconds, and
 * pushes the caster along x by a scaled speed curve at a fixed global speed until m_DurationTime
 * ends and it despawns.
 */
using UnityEngine;

public class JetAttack : SweepAttack {

	public AnimationCurve m_MoveSpeedCurve;
	public float m_DurationTime = 0.3f;
	public float m_BreakWindowTime = 1.0f;
	public float m_GlobalSpeed = 3.0f;
	public float m_MoveSpeedScale = 10.0f;
	public MagnetBuff m_MagnetBuff;
	protected override void OnStart()
	{
		m_Caster.fastbody.velocity = Vector2.zero;
		m_Caster.GetBuffPool().NewBuff(m_MagnetBuff, "JetMagnet", false, m_DurationTime + 0.5f);
		base.OnStart();
	}
	
	protected override void OnUpdate(){
		if(Time.time - m_StartTime > m_DurationTime)
		{
			poolable.DeSpawn();
			return;
		}
		// iter runs from 0 to 1 over the duration; 0.15 seconds into a 0.3 second dash gives 0.5.
		float iter = (Time.time - m_StartTime)/m_DurationTime;
		m_Caster.fastbody.position += new Vector2(m_MoveSpeedCurve.Evaluate(iter) * m_MoveSpeedScale * Time.deltaTime, 0);
		SceneManager.Instance.m_GlobalSpeed = m_GlobalSpeed;
		base.OnUpdate();
	}

	protected override void OnEnd(){
		if(m_Caster.IsAlived())
		{
			SceneManager.Instance.m_GlobalSpeed = 1;
		}
		base.OnEnd();
	}

}
