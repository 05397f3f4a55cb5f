/*
 * Break trigger that scans its bounds for living SkillCasterMO bodies on the host's target layer
 * that can be break-attacked. CanTriggerBreak, GetBreakAttackerObject and GetBreakSkillAttackMO
 * run the same overlap query and stop at the first matching body, so they agree on which body
 * counts. OnTriggerTest keeps a target's m_EnterBreakTrigger flag in step with being both inside
 * the bounds and breakable, calling OnInBreakTrigger or OnOutBreakTrigger only when the flag
 * changes.
 */
using UnityEngine;
using Bravebex.BattleSystem.Model.AI;

namespace Bravebex.BattleSystem.Model {
	public class BreakParryTrigger : BreakTrigger {

		public BreakParryTrigger()
		{
		}

		public virtual void OnTriggerTest(SkillCasterMO target)
		{
			if( target.fastbody != null )
			{
				// Inside the bounds, entering needs breakability; a target that stays inside but
				// stops being breakable is treated as leaving.
				if( FastPhysics.Instance.OverlapBody(target.fastbody , this.bounds.min , this.bounds.max) )
				{
					if( target.m_EnterBreakTrigger == false && target.CanBeBreakAttack() )
					{
						target.OnInBreakTrigger();
						target.m_EnterBreakTrigger = true;
					}
					else
					if( target.m_EnterBreakTrigger == true && target.CanBeBreakAttack() == false )
					{
						target.OnOutBreakTrigger();
						target.m_EnterBreakTrigger = false;
					}
				}
				else
				if( target.m_EnterBreakTrigger == true  )
				{
					target.OnOutBreakTrigger();
					target.m_EnterBreakTrigger = false;
				}
			}
		}

		public override bool CanTriggerBreak()
		{
			SkillCasterMO host = HostCharacter.Instance as SkillCasterMO;
			// Writes into the shared Utilities.CachedFastbodies buffer; only the first count
			// entries belong to this query.
			int count = FastPhysics.Instance.OverlapAreaNonAlloc(bounds.min, bounds.max, Utilities.CachedFastbodies, host.m_TargetLayer);
			for (int idx = 0; idx < count; ++idx)
			{
				FastBody fastbody = Utilities.CachedFastbodies[idx];
				SkillCasterMO otherBody = fastbody.GetComponent<SkillCasterMO>();
				// Skips bodies without a SkillCasterMO, dead ones, and ones that cannot be
				// break-attacked.
				if( otherBody == null || !otherBody.IsAlived() || otherBody.CanBeBreakAttack() == false )
				{
					continue;
				}
				return true;
			}
			return false;
		}

		public GameObject GetBreakAttackerObject()
		{
			SkillCasterMO host = HostCharacter.Instance as SkillCasterMO;
			int count = FastPhysics.Instance.OverlapAreaNonAlloc(bounds.min, bounds.max, Utilities.CachedFastbodies, host.m_TargetLayer);
			for (int idx = 0; idx < count; ++idx)
			{
				FastBody fastbody = Utilities.CachedFastbodies[idx];
				SkillCasterMO otherBody = fastbody.GetComponent<SkillCasterMO>();
				if( otherBody == null || !otherBody.IsAlived() || otherBody.CanBeBreakAttack() == false )
				{
					continue;
				}
				return otherBody.gameObject;
			}
			return null;
		}

		public SkillAttackMO GetBreakSkillAttackMO()
		{
			SkillCasterMO host = HostCharacter.Instance as SkillCasterMO;
			int count = FastPhysics.Instance.OverlapAreaNonAlloc(bounds.min, bounds.max, Utilities.CachedFastbodies, host.m_TargetLayer);
			for (int idx = 0; idx < count; ++idx)
			{
				FastBody fastbody = Utilities.CachedFastbodies[idx];
				SkillCasterMO otherBody = fastbody.GetComponent<SkillCasterMO>();
				if( otherBody == null || !otherBody.IsAlived() || otherBody.CanBeBreakAttack() == false )
				{
					continue;
				}

				// Only the first qualifying body is examined: if it is not a PKBossAIMO with an
				// attack object, the result is null even when later bodies would match.
				PKBossAIMO otherPK = otherBody as PKBossAIMO;
				if (otherPK != null && otherPK.GetAttackObject())
				{
					return otherPK.GetAttackObject().GetComponent<SkillAttackMO>();
				}
				return null;
			}
			return null;
		}

		public override bool IsAnyTargetAlived()
		{
			SkillCasterMO host = HostCharacter.Instance as SkillCasterMO;
			int count = FastPhysics.Instance.OverlapAreaNonAlloc(bounds.min, bounds.max, Utilities.CachedFastbodies, host.m_TargetLayer);
			for (int idx = 0; idx < count; ++idx)
			{
				FastBody fastbody = Utilities.CachedFastbodies[idx];
				// Unlike the other scans, this one accepts any living SimpleAI without checking
				// breakability.
				SimpleAI target = fastbody.GetComponent<SimpleAI>();
				if (target != null && target.IsAlived())
				{
					return true;
				}
			}
			return false;
		}
	}
}
