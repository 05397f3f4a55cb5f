/*
 * Runs a skill shot that slides horizontally and then detonates. Each frame it moves along
 * MoveDirection at a speed taken from the value object's curve, and while moving it drags the
 * targets it touches along with it. Once it has travelled more than m_StopDelta from its starting
 * x, it stops its particles, spawns the stop effect, calls Explode and hits everything in the bomb
 * area. It then despawns after m_StopDuration. The value object, the start x and the stop state
 * are all set up in OnStart.
 */
using UnityEngine;

namespace Bravebex.BattleSystem.Model
{
	public class ShockAttackMO : SweepAttackMO
	{
		protected Data.ShockAttackVO vo;
		/// <summary>
		/// Time.time at the moment of stopping; the despawn delay in OnUpdate counts from it.
		/// </summary>
		protected float m_StopTime;
		/// <summary>
		/// World x recorded in OnStart; CheckStopPosition measures the distance travelled from
		/// here.
		/// </summary>
		protected float m_InitialX;
		protected bool m_IsStop;
		/// <summary>
		/// Only Left and Right are handled: any other value never stops, and it moves the way Left
		/// does.
		/// </summary>
		public FaceDirection MoveDirection = FaceDirection.Right;
		
		//Property
		protected PSController m_PS = new PSController();
		
		public ShockAttackMO()
			: base()
		{
		}
		
		protected override void OnStart()
		{
			vo = ValueObject as Data.ShockAttackVO;
			m_IsStop = false;
			m_StopTime = 0.0f;
			
			m_PS.Initialize(gameObject, true);
			m_PS.Play();
			// Taken before base.OnStart and vo.StartMove, so the stop distance counts from where
			// the shot was spawned.
			m_InitialX = transform.position.x;
			
			base.OnStart();
			
			//Move Object when fire
			vo.StartMove();
		}
		
		/// <summary>
		/// The test is strict and depends on direction. For example, with Right, a start x of 2 and
		/// m_StopDelta 5, it is true only once x exceeds 7. Any direction other than Left or Right
		/// returns false.
		/// </summary>
		protected bool CheckStopPosition()
		{
			switch(MoveDirection)
			{
			case FaceDirection.Right:
				if (transform.position.x - m_InitialX > vo.m_StopDelta)
				{
					return true;
				}
				break;
			
			case FaceDirection.Left:
				if ( m_InitialX - transform.position.x > vo.m_StopDelta)
				{
					return true;
				}
				break;
			}
			return false;
		}
		
		/// <summary>
		/// The speed is the curve's value at the time elapsed since m_StartTime, times
		/// m_SpeedScale. For example, a curve value of 2 and a scale of 3 give 6 units per second,
		/// which moves 0.12 in a 0.02 s frame. The position step runs after the stop as well, but
		/// the sweep logic and target pushing run only before it.
		/// </summary>
		protected override void OnUpdate()
		{
			//Stopped: Delay Destroy
			if (m_IsStop && Time.time - m_StopTime > vo.m_StopDuration)
			{
				PoolSpawner.DeSpawn(this.gameObject);
				return;
			}
			
			//Move Object
			float speed = vo.m_SpeedCurve.Evaluate(Time.time - m_StartTime) * vo.m_SpeedScale;
			
			//Check Stop Condition
			if ( !m_IsStop && CheckStopPosition() )
			{
				// Setting m_IsStop here makes the stop block run once, and it also switches
				// ApplyPhysics and GetShowDamageText to their after-stop behaviour.
				m_StopTime = Time.time;
				m_IsStop = true;
				
				//PS
				m_PS.Stop();
				
				//Stop Effect
				PoolSpawner.Spawn(vo.m_StopEffect, transform.position, Quaternion.identity);
				
				//Explode
				vo.Explode();
				
				//Last Attacking
				LastAttack();
			}
			
			if (MoveDirection == FaceDirection.Right)
			{
				transform.position = transform.position + new Vector3(speed * Time.deltaTime, 0.0f, 0.0f);
			}
			else
			{
				transform.position = transform.position - new Vector3(speed * Time.deltaTime, 0.0f, 0.0f);
			}
			
			if (!m_IsStop)
			{
				base.OnUpdate();
				TryPushHitTarget();
			}
		}
		
		public virtual bool GetShowDamageText()
		{
			return m_IsStop;
		}
		
		/// <summary>
		/// Before the stop, the base impulse uses m_RepluseForceBeforeStop. The code does this by
		/// swapping it into the shared vo.m_RepluseForce for the duration of the base call and then
		/// restoring the saved value.
		/// </summary>
		public override void ApplyPhysics(PartsTrack body) {
			//Only non-stop time should apply the before-stop force
			if (!m_IsStop)
			{
				UnityEngine.Vector2 force = vo.m_RepluseForce;
				vo.m_RepluseForce = vo.m_RepluseForceBeforeStop;
				base.ApplyPhysics(body);
				vo.m_RepluseForce = force;
			}
			else
			{
				base.ApplyPhysics(body);
			}
		}
		
		/// <summary>
		/// Collects live targets inside m_BombArea, placed around the current transform. A target
		/// not yet in the inherited target list is added; one already there just gets last_hit_time
		/// refreshed. Either way it then receives OnGetAttack.
		/// </summary>
		private void LastAttack()
		{
			UnityEngine.Bounds bounds_to_overlap = Utilities.TransformBounds(transform, vo.m_BombArea);
			
			int overlapNum = FastPhysics.Instance.OverlapAreaNonAlloc(bounds_to_overlap.min, bounds_to_overlap.max, Utilities.CachedFastbodies, (int) vo.m_Caster.m_TargetLayer);
			
			for (int i = 0; i < overlapNum; i++) {
				var fastbody = Utilities.CachedFastbodies[i];
				var target = fastbody.GetComponent<SkillCasterMO>();
				if (target != null && target.IsAlived())
				{
					Target obj = FindTarget(target);
					if (obj == null)
					{
						obj = new Target();
						obj.target = target;
	
						//記錄上次受攻擊時間，配合廣域技能「continuous_hit_time」必定受擊，不發生閃獸
						obj.last_hit_time = Time.time;
						m_Targets.Add(obj);
					}
					else
					{
						//記錄上次受攻擊時間，配合廣域技能「continuous_hit_time」必定受擊，不發生閃獸
						obj.last_hit_time = Time.time;
					}

					//Animation
					target.OnGetAttack(this);
				}
			}
		}
		
		//Pull Back if the target攻擊範圍 are in touch. It probably cause SkillCasterMO.OnApplyVelocity recursive issue.
		private void TryPushHitTarget()
		{
			// Moving Right, every live overlapped target is snapped to the shot's x, whichever
			// side it is on. Moving Left, only targets with a larger x than the shot, meaning
			// behind it, are moved. Only x changes.
			UnityEngine.Bounds bounds_to_overlap = Utilities.TransformBounds(transform, vo.m_AttackArea);
			int overlapNum = FastPhysics.Instance.OverlapAreaNonAlloc(bounds_to_overlap.min, bounds_to_overlap.max, Utilities.CachedFastbodies, (int) vo.m_Caster.m_TargetLayer);
		
			for (int i = 0; i < overlapNum; i++) {
				var fastbody = Utilities.CachedFastbodies[i];
				var target = fastbody.GetComponent<SkillCasterMO>();
				if (target != null && target.IsAlived())
				{
					UnityEngine.Vector2 targetPosition = target.fastbody.position;
					float posX = transform.position.x;
					
					//Move direction = Right
					if (MoveDirection == FaceDirection.Right)
					{
						targetPosition.x = posX;
					}
					//Move direction = Left
					else
					{
						if (posX < targetPosition.x)
						{
							targetPosition.x = posX;
						}
					}

					target.fastbody.position = targetPosition;
				}
			}
		}
		
		public override bool InRange(SkillCasterMO caster, out PositionSide relativePos)
		{
			// Lets the range check work before OnStart has assigned vo, by reading the value
			// object straight from this object.
			if (vo == null)
			{
				//Unhandled Call
				vo = GetComponent<Data.ShockAttackVO>();
			}
			return InSkillCasterRange(caster, vo.m_MiniCastRadius, vo.m_MaxCastRadius, out relativePos);
		}
	}
}
