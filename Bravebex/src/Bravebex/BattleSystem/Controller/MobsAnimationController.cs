/*
 * Sets Animator parameters for mobs on battle events. TriggerAction maps three groups of actions
 * to triggers. The two skill methods return false for a dead caster; otherwise one fires the
 * skill's named trigger and the other picks a hit reaction from the attacker's exact type.
 * ResetTrigger clears the flags and triggers those calls leave set.
 */
namespace Bravebex.BattleSystem.Controller
{
	using Data;
	using Model;
	using Model.BaseFsm;
	using UnityEngine;

	/// <summary>
	/// Mobs animation controller.
	/// </summary>
	public class MobsAnimationController : ChrAnimationController
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MobsAnimationController"/> class.
		/// </summary>
		/// <param name="chrCondition">Chr condition.</param>
		public MobsAnimationController(MobsCondition chrCondition)
			: base(chrCondition)
		{
		}

		/// <summary>
		/// Triggers the animation of the given character action.
		/// </summary>
		/// <param name="caType">Character action type.</param>
		public override void TriggerAction(CharacterActionType caType)
		{
			switch (caType)
			{
				case CharacterActionType.Action_Respawn:
					animator.SetTrigger("Respawn");
					animator.SetFloat("Speed", 2.0f);
					// Advances the animator by a random 0 to 1 seconds straight after respawn, so
					// each respawn starts its animation at a different point; Speed is set to 2
					// before that step.
					animator.Update(Random.Range(0.0f, 1.0f));
					break;
				case CharacterActionType.Action_Duel_Abort:
				// Abort and separate share the EndDuelAttack trigger; action types not listed here
				// fall through with no effect.
				case CharacterActionType.Action_Separate_Duel:
					{
						animator.SetTrigger("EndDuelAttack");
					}					
					break;
				case CharacterActionType.Action_Poke:
					{
						animator.SetTrigger("CrashPoke");
					}
					break;
			}
		}

		public override bool TriggerSkillAnimation(SkillCasterMO caster, SkillAttackMO skillObject)
		{
			if (!caster.IsAlived())
			{
				return false;
			}

			// Uses the animator held by the caster's skill value object, not the inherited
			// animator field that the other methods use.
			var anim = caster.skillValueObject.animator;
			var anime_trigger = skillObject.ValueObject.m_AnimationTrigger;
			if (anime_trigger == string.Empty)
			{
				return false;
			}

			anim.SetTrigger(anime_trigger);
			return true;
		}

		/// <summary>
		/// Reactions the on be attacked.
		/// </summary>
		/// <returns><c>true</c>, if on be attacked was reactioned, <c>false</c> otherwise.</returns>
		/// <param name="caster">Skill caster.</param>
		/// <param name="attacker">Attacking skill.</param>
		public override bool TriggerBeAttackedAnimation(SkillCasterMO caster, SkillAttackMO attacker)
		{
			if (!caster.IsAlived())
			{
				return false;
			}

			var attackType = attacker.GetType();

			// Matching is by exact runtime type, so a subclass of any of these attack types falls
			// through to the generic GetAttack branch.
			if (attackType == typeof(ParryAttackMO) || attackType == typeof(CrashAttackMO))
			{
				animator.SetTrigger("Separate");
				animator.SetBool("InDuelMode", true);
			}
			else if (attackType == typeof(SeparateDuelAttackMO))
			{
				animator.SetTrigger("DuelRepel");
			}
			else if (attackType == typeof(BigJetAttackMO))
			{
				animator.SetBool("GetDashed", true);
			}
			else
			{
				animator.SetTrigger("GetAttack");
				// Unity's integer Random.Range excludes the maximum, so GetAttackType is 1 or 2;
				// ResetTrigger sets it back to 0.
				animator.SetInteger("GetAttackType", Random.Range(1, 3));
				animator.SetBool("GetDashed", false);
			}

			return true;
		}

		public void ResetTrigger()
		{
			animator.SetBool("GetDashed", false);
			animator.SetBool("GetPushed", false);
			animator.ResetTrigger("Separate");
			animator.ResetTrigger("DuelRepel");
			animator.ResetTrigger("GetAttack");
			animator.ResetTrigger("JetAttack");
			animator.ResetTrigger("BreakAttack");
			animator.ResetTrigger("SweepAttack");
			animator.ResetTrigger("CrashAttack");
			animator.ResetTrigger("Attack1");
			animator.ResetTrigger("Attack2");
			animator.SetInteger("GetAttackType", 0);
		}
	}
}
