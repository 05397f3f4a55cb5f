/*
 * Moves a wave with a random initial velocity while pulling it back toward the caster, with the
 * pull growing with elapsed time. While pushing, it drags every caster it has overlapped toward
 * its own x. Once it is moving left past vo.m_StopPushPosition, it ends the sweep and stops
 * pushing, but keeps flying until it nears the caster (after one second) or reaches
 * vo.m_MaxDuration, and then despawns.
 */
using UnityEngine;
using System.Collections.Generic;
using Bravebex.BattleSystem.Data;


namespace Bravebex.BattleSystem.Model
{
	[RequireComponent(typeof(WaveAttackVO))]
	public class WaveAttackMO : SweepAttackMO
	{
		private WaveAttackVO vo;
		private Vector2 m_Vel;
		private bool m_IsStopPushing;
		private PSController m_PS = new PSController();
		/// <summary>
		/// Gathers every living caster overlapped since OnStart; entries are never removed, so
		/// targets keep being pulled even after they leave the box.
		/// </summary>
		private List<SkillCasterMO> hitTargets = new List<SkillCasterMO>();

		protected override void OnStart()
		{
			vo = (this.ValueObject as WaveAttackVO);
			// Each axis is drawn on its own between the matching min and max components.
			Vector2 vel1 = new Vector2(
				UnityEngine.Random.Range(vo.m_InitialSpeedMin.x, vo.m_InitialSpeedMax.x),
				UnityEngine.Random.Range(vo.m_InitialSpeedMin.y, vo.m_InitialSpeedMax.y));
			m_Vel = vel1;
			m_IsStopPushing = false;

			m_PS.Initialize(gameObject, true);
			m_PS.Play();
			hitTargets.Clear();
			base.OnStart();
		}

		protected override void OnUpdate()
		{
			Vector2 targetPos = vo.m_Caster.transform.position;
			Vector2 myPos = transform.position;
			Vector2 v = targetPos - myPos;
			float distance = v.magnitude;
			float duration = Time.time - m_StartTime;
			// The one-second guard stops a wave that spawns close to the caster from despawning at
			// once.
			if (((duration > 1) && (distance < vo.m_ThresholdDistance)) || (duration > vo.m_MaxDuration))
			{
				PoolSpawner.DeSpawn(gameObject);
				return;
			}

			// The offset toward the caster is divided by the distance (floored at 0.1), then
			// scaled by force and duration. Example: m_Vel (5,0), caster 10 units left, force 2,
			// duration 2 gives (5,0)+(-1,0)*4 = (1,0).
			Vector2 vel = m_Vel + (v / Mathf.Max(distance, 0.1f)) * vo.m_AttrackForce * duration;

			// The check runs before this frame's move; the extra TryPushHitTarget call gives the
			// targets one final pull.
			if (!m_IsStopPushing && vel.x < 0)
			{
				if (transform.position.x < vo.m_StopPushPosition)
				{
					OnEnd();
					m_IsStopPushing = true;
					TryPushHitTarget();
				}
			}

			myPos += vel * Time.deltaTime;
			this.transform.position = new Vector3(myPos.x, myPos.y, this.transform.position.z);

			if (!m_IsStopPushing)
			{
				base.OnUpdate();
				TryPushHitTarget();
			}
		}

		private void TryPushHitTarget()
		{
			//碰撞检测
			Bounds sceneBounds = Utilities.TransformBounds(transform, vo.m_AttackArea);
			int caster_count = FastPhysics.Instance.OverlapAreaNonAlloc(sceneBounds.min, sceneBounds.max, Utilities.CachedFastbodies, (int)vo.m_Caster.m_TargetLayer);
			for (int j = 0; j < caster_count; j++)
			{
				FastBody hitBody = Utilities.CachedFastbodies[j];
				SkillCasterMO caster = hitBody.GetComponent<SkillCasterMO>();
				if (caster == null || !caster.IsAlived())
				{
					continue;
				}
				if (!hitTargets.Contains(caster))
				{
					hitTargets.Add(caster);
				}
			}
			for (int i = 0; i < hitTargets.Count; i++)
			{
				SkillCasterMO caster = hitTargets[i];
				if (caster.IsAlived())
				{
					Vector3 hitPos = caster.transform.position;
					float selfX = this.transform.position.x;
					// Closes 5×deltaTime of the x gap each frame. Example: a gap of 2 with dt 0.02
					// moves the target 0.2 closer, so it eases toward the wave's x.
					float slideX = (selfX - hitPos.x) * Time.deltaTime * 5f;
					hitPos.x += slideX;
					caster.fastbody.position = hitPos;
				}
			}
		}

	}
}
