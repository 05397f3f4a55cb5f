namespace Bravebex.BattleSystem.Data {
	using System.Collections.Generic;
	using Model;
	using UnityEngine;

	/// <summary>
	/// Mobs Value Object.
	/// </summary>
	public class BaseAIVO : SkillCasterVO
	{
		/// <summary>
		/// Sound items used by an AI character.
		/// </summary>
		[System.Serializable]
		public class SoundFX
		{
			public AudioItem PrepareSound;
			public AudioItem RunningSound;
			public AudioItem Entrance;
			public AudioItem Die;
		}

		/// <summary>
		/// The m_ stunned effect.
		/// </summary>
		public GameObject m_StunnedEffect;
		public float m_GetPushedOffset;
		public string m_TypeName;
		public GameObject m_MainBody;
		public GameObject m_BreakAimEffect;
		public bool m_DisableInitialOnGround;
		/// <summary>
		/// Immunity matches on the exact runtime type of each listed attack, not on the instance.
		/// </summary>
		public List<SkillAttackMO> m_ImmuneAttacks;
		public BaseAIVO.SoundFX m_SoundFX;
		public bool m_CanBeStunned = true;
		public float m_WaitCastSkillTime = 2f;
		public float m_PushbackRandomness = 0.3f;
		public float m_GetPushedOffsetRand = 0.5f;
		public float m_FirstAttackWaitTime = 2f;
		public float m_AttackProtectTime = 0.5f;
		public float m_MoveSpeed = 0.1f;
		public float m_EntrancePosition = 10f;

		/// <summary>
		/// Determines whether this instance is immune attack the specified attack.
		/// </summary>
		/// <returns><c>true</c> if this instance is immune attack the specified attack; otherwise, <c>false</c>.</returns>
		/// <param name="attack">Attack.</param>
		public bool IsImmuneAttack(SkillAttackMO attack)
		{
			// m_ImmuneAttacks must be assigned; a null list throws here.
			int attackCount = m_ImmuneAttacks.Count;
			System.Type type = attack.GetType();

			for (int i = 0; i < attackCount; i++)
			{
				if (m_ImmuneAttacks[i].GetType().Equals(type))
				{
					return true;
				}
			}

			return false;
		}
	}
}
