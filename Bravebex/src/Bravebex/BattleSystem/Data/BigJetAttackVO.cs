/*
 * Holds tuning values for the big jet dash: timing, speed, push and hit area, effects, a sound
 * loop and buffs.
 */
namespace Bravebex.BattleSystem.Data {
	using UnityEngine;

	public class BigJetAttackVO: SweepAttackVO
	{
		/// <summary>
		/// NormalSkillState overwrites this with the caster's dash duration when attack event 2
		/// fires.
		/// </summary>
		public float m_DurationTime = 2f;
		public float m_AccelarateTime = 1f;
		public float m_DecelerateTime = 1f;
		public float m_MaxGlobalSpeed = 5f;
		public float m_OffsetX = 0.5f;
		public Vector2 m_LastAttackPushSpeed = new Vector2(8f, 5f);
		public Bounds m_LastAttackArea = new Bounds(Vector3.zero, Vector3.one);
		public float m_InvincibleTimeAfterDashed = 2f;
		public float m_MagnetTimeAfterDashed;
		public Suduxian m_Suduxian;
		public GameObject m_StartEffect;
		public GameObject m_LoopEffect;
		public GameObject m_EndEffect;
		public SoundLoop m_SoundLoop;
		public InvincibleBuff m_InvincibleBuff;
		public MagnetBuff m_MagnetBuff;
	}
}
