namespace Bravebex.BattleSystem.Controller
{
	using Data;
	using Model;
	using Model.BaseFsm;
	using UnityEngine;

	/// <summary>
	/// Base animation wrapper for a character; every trigger method here only logs and reports
	/// failure, so subclasses override what they support.
	/// </summary>
	public class ChrAnimationController
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ChrAnimationController"/> class.
		/// </summary>
		/// <param name="chrCondition">Chr condition.</param>
		public ChrAnimationController(BaseCondition chrCondition)
		{
			InitAnimator(chrCondition != null ? chrCondition.Model : null);
		}

		/// <summary>
		/// Used to init the controller attribute ! Must be call before calling animator method
		/// </summary>
		/// <param name="obj">hold reference game Object</param>
		private void InitAnimator(GameObject obj)
		{
			if (obj != null)
			{
				animator = obj.GetComponentInChildren<Animator>();
			}

			// Asserts when the condition or its model is null, or when no Animator exists in the
			// model's children.
			Debug.Assert(animator != null);
		}

		public virtual bool TriggerSkillAnimation(SkillCasterMO caster, SkillAttackMO skillObject)
		{
			ReportFailedCall();
			return false;
		}

		public virtual bool TriggerBeAttackedAnimation(SkillCasterMO caster, SkillAttackMO attacker)
		{
			ReportFailedCall();
			return false;
		}

		public virtual void ResetSkillTriggers()
		{
		}

		/// <summary>
		/// Triggers the action.
		/// </summary>
		/// <param name="caType">C type.</param>
		public virtual void TriggerAction(CharacterActionType caType)
		{
			ReportFailedCall();
		}

		/// <summary>
		/// Reports the failed call.
		/// </summary>
		protected void ReportFailedCall()
		{
			ATrace.Log("Components has no animator");
		}

		/// <summary>
		/// The animator.
		/// </summary>
		protected Animator animator;
	}
}
