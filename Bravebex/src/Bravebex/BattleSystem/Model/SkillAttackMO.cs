/*
 * Serves as the MonoBehaviour base for pooled skill attacks and drives a fixed life cycle for
 * subclasses through virtual hooks. Awake reads the value objects and calls OnAwake, which finds
 * the parent Poolable. Start resolves the caster, plays the start sound and calls OnStart, which
 * reports the skill start to the caster. Update calls OnUpdate only while the caster is alive, and
 * otherwise calls OnCasterDead. OnDeSpawn plays the end sound and calls OnEnd, which reports the
 * skill end to the caster. The static range helpers and the target queries all write into the
 * shared Utilities.CachedFastbodies buffer.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Bravebex.BattleSystem.Model
{
	[AddComponentMenu("")]
	public class SkillAttackMO : MonoBehaviour
	{
		/// <summary>
		/// PS_OVERLAP means a usable target is in front of the caster. The other values describe
		/// why no such target was found.
		/// </summary>
		public enum PositionSide
		{
			PS_NEAR_BY = -1,
			PS_OVERLAP = 0,
			PS_FAR_AWAY = 1,
			PS_NO_TARGET = 2,
		}
		
		[HideInInspector]public Data.SkillAttackVO ValueObject;
		[HideInInspector]public Data.DamageInfoVO damageInfo;
		
		protected Poolable poolable;
		protected bool bStopUpdate;

		/// <summary>
		/// The fields are assigned before OnAwake, so overrides can already read ValueObject and
		/// damageInfo.
		/// </summary>
		private void Awake() {
			ValueObject = GetComponent<Data.SkillAttackVO>();
			damageInfo = GetComponent<Data.DamageInfoVO>();

			OnAwake();
		}

		private void Start() {

			// Falls back to the nearest SkillCasterMO up the hierarchy when no caster was assigned
			// before Start.
			if (ValueObject.m_Caster == null)
				ValueObject.m_Caster = GetComponentInParent<SkillCasterMO>();

			if( ValueObject.m_Caster != null )
			{
				//Play sound
				SoundManager.PlayOnce(ValueObject.m_StartSound);
			}

			OnStart();
		}

		private void Update() {
			// The out-of-world despawn applies only to pooled instances.
			if (poolable != null && Utilities.OutofWorld(transform.position))
			{
				poolable.DeSpawn();
				return;
			}

			// A null or dead caster triggers OnCasterDead on every frame, regardless of
			// bStopUpdate; bStopUpdate only suppresses OnUpdate.
			if ( ValueObject.m_Caster != null && ValueObject.m_Caster.IsAlived() )
			{
				if (!bStopUpdate)
				{
					OnUpdate();
				}
			}
			else
			{
				OnCasterDead();
			}
		}

		private void OnDeSpawn()
		{
			//Play sound
			SoundManager.PlayOnce(ValueObject.m_EndSound);
			
			OnEnd();
		}
		
		public virtual void ApplyPhysics(PartsTrack body) {

			//Random smash force
			float randTorque = Random.Range(-ValueObject.m_RepluseTorque, ValueObject.m_RepluseTorque);
			// The integer value of the caster's FaceDirection sets the sign of the horizontal
			// push.
			float repluse_direction = (int)ValueObject.m_Caster.skillValueObject.m_FaceDirection;


			// Both offset components are drawn from the range 1 - m_RepluseCone to 1. For example,
			// a cone of 0.3 gives 0.7 to 1, so a larger cone spreads the push more widely. The
			// offset is then combined with m_RepluseForce through Utilities.Mul.
			Vector2 effect_center_offset = new Vector2(Random.Range(1 - ValueObject.m_RepluseCone, 1f) * repluse_direction, Random.Range((1 - ValueObject.m_RepluseCone), 1f));
			Vector2 smashForce = Utilities.Mul(effect_center_offset, ValueObject.m_RepluseForce);
			

			//Add force & torque
			body.AddLinearVelocity(smashForce);
			body.AddAngularVelocity(randTorque);
		}

		/*!
		  *  A function to check skill attack could attack a target in the range which would be defined in skill attack data.
		  */
		public static bool InSkillCasterRange(SkillCasterMO caster, float range, out PositionSide relativePos)
		{
			// Equivalent to a minimum range of zero.
			return InSkillCasterRange(caster, 0.0f, range, out relativePos);
		}

		/// <summary>
		/// It returns true when a live body inside max_range, at least min_range away, lies on the
		/// caster's facing side. Otherwise it classifies the first body, dead or alive, that is
		/// within min_range as NEAR_BY or at max_range or beyond as FAR_AWAY. For example, facing
		/// right at x 0 with min 1 and max 5, an enemy at x -3 is behind the caster and 3 away, so
		/// the result is false with NO_TARGET.
		/// </summary>
		public static bool InSkillCasterRange(SkillCasterMO caster, float min_range, float max_range, out PositionSide relativePos)
		{
			relativePos = PositionSide.PS_OVERLAP;

			UnityEngine.Vector3 playerPos = caster.transform.position;
			int overlapNum = FastPhysics.Instance.OverlapCircleNonAlloc(playerPos, max_range, Utilities.CachedFastbodies, (int) caster.m_TargetLayer);
			
			//Check if any enemy caster is near by player.
			for (int i = 0; i < overlapNum; i++) {
				var fastbody = Utilities.CachedFastbodies[i];
				if (fastbody.GetComponent<SkillCasterMO>().IsAlived() && UnityEngine.Vector2.Distance(fastbody.transform.position, playerPos) >= min_range)
				{
					UnityEngine.Vector3 vectorToTarget = fastbody.transform.position - playerPos;
					UnityEngine.Vector3 fwd = caster.skillValueObject.m_FaceDirection == FaceDirection.Left ? UnityEngine.Vector3.left : UnityEngine.Vector3.right;
					float dot = UnityEngine.Vector3.Dot(vectorToTarget, fwd);
					if (dot > 0)
					{
						return true;
					}
				}
			}

			//Check relation
			relativePos = PositionSide.PS_NO_TARGET;
			for (int i = 0; i < overlapNum; i++) {
				var fastbody = Utilities.CachedFastbodies[i];
				if (UnityEngine.Vector2.Distance(fastbody.transform.position, playerPos) <= min_range)
				{
					relativePos = PositionSide.PS_NEAR_BY;
					break;
				}
				else
				if (UnityEngine.Vector2.Distance(fastbody.transform.position, playerPos) >= max_range)
				{
					relativePos = PositionSide.PS_FAR_AWAY;
					break;
				}
			}

			return false;
		}
		
		/// <summary>
		/// Uses the same facing test but has no distance floor. On failure, any body whose x lies
		/// outside the bounds on either side gives FAR_AWAY; otherwise the result is NO_TARGET.
		/// </summary>
		public static bool InSkillCasterRange(SkillCasterMO caster, UnityEngine.Bounds bounds, out PositionSide relativePos)
		{
			relativePos = PositionSide.PS_OVERLAP;
			
			UnityEngine.Vector3 playerPos = caster.transform.position;
			int overlapNum = FastPhysics.Instance.OverlapAreaNonAlloc(bounds.min, bounds.max, Utilities.CachedFastbodies, (int) caster.m_TargetLayer);
			
			//Check if any enemy caster is near by player.
			for (int i = 0; i < overlapNum; i++) {
				var fastbody = Utilities.CachedFastbodies[i];
				if (fastbody.GetComponent<SkillCasterMO>().IsAlived())
				{
					UnityEngine.Vector3 vectorToTarget = fastbody.transform.position - playerPos;
					UnityEngine.Vector3 fwd = caster.skillValueObject.m_FaceDirection == FaceDirection.Left ? UnityEngine.Vector3.left : UnityEngine.Vector3.right;
					float dot = UnityEngine.Vector3.Dot(vectorToTarget, fwd);
					if (dot > 0)
					{
						return true;
					}
				}
			}
			
			//Check relation
			relativePos = PositionSide.PS_NO_TARGET;
			for (int i = 0; i < overlapNum; i++) {
				var fastbody = Utilities.CachedFastbodies[i];
				if (fastbody.transform.position.x < bounds.min.x)
				{
					relativePos = PositionSide.PS_FAR_AWAY;
					break;
				}
				else
				if (fastbody.transform.position.x > bounds.max.x)
				{
					relativePos = PositionSide.PS_FAR_AWAY;
					break;
				}
			}
			
			return false;
		}
		
		/*!
		 *  Determinate if self skill attack could be used when player do normal attack.
		 */
		public virtual bool InRange(SkillCasterMO caster, out PositionSide relativePos) {
			// Subclasses that do not override this are always considered in range.
			relativePos = PositionSide.PS_OVERLAP;
			return true;
		}
		
		/*!
		 * Some skill like slowmotion and camera shock.
		 */
		public virtual void PlayEffect(int combo) {

		}
		
		/*!
		 * Animation generic event that triggered when the during a fixed frame.
		 * You can do your effect here, like camera shock or slowmotion.
		 */
		public virtual void OnDamage(int combo) {

		}

		public virtual void OnComboAttackEvent(UnityEngine.AnimationEvent e)
		{
			//no op
		}
		
		/*!
		 * SlowMotion支援
		 */
		public virtual void TriggerSlowMotion()
		{
		}

		public virtual void TriggerDoRepelAction()
		{
		}
		
		public virtual void TriggerDamageCal()
		{
		}

		/*!
		 *  Virtual function for override
		 */
		protected virtual void OnAwake()
		{
			poolable = GetComponentInParent<Poolable>();
		}

		protected virtual void OnStart()
		{
			OnSkillStart();
		}

		protected virtual void OnUpdate() {
		}		
		
		protected virtual void OnEnd()
		{
			OnSkillEnd();
		}
		
		protected virtual void OnCasterDead()
		{
			poolable.DeSpawn();
		}

		protected virtual void OnSkillStart()
		{
			if (ValueObject.m_Caster != null)
				ValueObject.m_Caster.OnSkillStart(this);
		}
		
		protected virtual void OnSkillEnd()
		{
			if (ValueObject.m_Caster != null)
				ValueObject.m_Caster.OnSkillEnd(this);
		}

		public virtual void DoInterruptStop()
		{
		}

		/// <summary>
		/// Every live target inside the radius, which defaults to 10, receives OnGetAttack and is
		/// returned. A new list is built on each call.
		/// </summary>
		protected List<SkillCasterMO> TakeEffectToTarget(float radius = 10.0f) {
			int hitTargets = FastPhysics.Instance.OverlapCircleNonAlloc(transform.position, radius, Utilities.CachedFastbodies, (int) ValueObject.m_Caster.m_TargetLayer);
			List <SkillCasterMO> obj = new List<SkillCasterMO>();

			for (int i = 0; i < hitTargets; i++) {
				var fastbody = Utilities.CachedFastbodies[i];
				var target = fastbody.GetComponent<SkillCasterMO>();
				if (target != null && target.IsAlived())
				{
					target.OnGetAttack(this);
					obj.Add(target);
				}
			}
			
			return obj;
		}

		//鎖定敵人
		protected List<SkillCasterMO> LockTarget()
		{
			// The lock radius is fixed; every live target within it receives OnLock.
			float lock_radius = 10.0f;
			int hitTargets = FastPhysics.Instance.OverlapCircleNonAlloc(transform.position, lock_radius, Utilities.CachedFastbodies, (int) ValueObject.m_Caster.m_TargetLayer);
			List <SkillCasterMO> obj = new List<SkillCasterMO>();
			
			for (int i = 0; i < hitTargets; i++) {
				var fastbody = Utilities.CachedFastbodies[i];
				var target = fastbody.GetComponent<SkillCasterMO>();
				if (target != null && target.IsAlived())
				{
					target.OnLock(this);
					obj.Add(target);
				}
			}
			
			return obj;
		}

		/// <summary>
		/// This is the same query as LockTarget, but each live target receives OnDamage instead.
		/// </summary>
		protected List<SkillCasterMO> DoDamageToTarget() {
			float lock_radius = 10.0f;
			int hitTargets = FastPhysics.Instance.OverlapCircleNonAlloc(transform.position, lock_radius, Utilities.CachedFastbodies, (int) ValueObject.m_Caster.m_TargetLayer);
			List <SkillCasterMO> obj = new List<SkillCasterMO>();
			
			for (int i = 0; i < hitTargets; i++) {
				var fastbody = Utilities.CachedFastbodies[i];
				var target = fastbody.GetComponent<SkillCasterMO>();
				if (target != null && target.IsAlived())
				{
					target.OnDamage(this);
					obj.Add(target);
				}
			}
			
			return obj;
		}

		public virtual bool CanInterruptBySkill(SkillAttackMO skillOpt) {
			// The caster's immunity to the incoming skill is the only thing that blocks the
			// interrupt.
			if (ValueObject.m_Caster.IsImmuneAttack(skillOpt))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Does nothing on an instance that has no Poolable parent.
		/// </summary>
		public virtual void DestroySkill()
		{
			if (poolable != null)
			{
				poolable.DeSpawn();
			}
		}
		
		protected virtual void OnEditorDraw()
		{
		}
		
		void OnDrawGizmos()
		{
			// Editor drawing is skipped while the component is disabled.
			if (enabled)
			{
				OnEditorDraw();
			}
		}
	}
}
