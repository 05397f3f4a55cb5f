/*
 * Runs a two-phase whirl skill. During vo.m_LaunchTime it pushes the caster along x using a speed
 * curve and keeps the effect on the caster, with game UI and slow motion switched off every frame.
 * After that the effect moves by the launch curve minus a slowdown taken from scene speed, and UI
 * and slow motion come back on once. OnEnd restores them if launch never came and the caster is
 * alive. Each frame it also pulls overlapped casters toward its x until vo.m_DurationTime has
 * passed.
 */
using UnityEngine;
using System.Collections.Generic;
using Bravebex.BattleSystem.Data;

namespace Bravebex.BattleSystem.Model
{
	// 旋风斩
	public class WhirlAttackMO : SweepAttackMO
	{
		private WhirlAttackVO vo;
		/// <summary>
		/// Set once UI and slow motion have been restored; it makes that restore one-shot and tells
		/// OnEnd whether to do it.
		/// </summary>
		private bool m_Launched;
		private PSController m_PS = new PSController();

		private List<SkillCasterMO> hitTargets = new List<SkillCasterMO>();

		protected override void OnStart()
		{
			vo = (this.ValueObject as WhirlAttackVO);
			m_PS.Initialize(gameObject, true);
			m_PS.Play();
			hitTargets.Clear();
			m_Launched = false;
			base.OnStart();
		}

		protected override void OnUpdate()
		{
			if (Time.time - m_StartTime > vo.m_DurationTime)
			{
				poolable.DeSpawn();
				return;
			}
			// The particles can stop before the object despawns when m_EffectDurationTime is
			// shorter than m_DurationTime.
			if (m_PS.IsPlaying() && (Time.time - m_StartTime > vo.m_EffectDurationTime))
			{
				m_PS.Stop();
			}
			if (Time.time - m_StartTime < vo.m_LaunchTime)
			{
				// rate runs from 0 to 1 across the launch phase; for example, launch 0.5 and
				// elapsed 0.25 give 0.5.
				float rate = (Time.time - m_StartTime)/vo.m_LaunchTime;
				float addX = vo.m_MoveSpeedCurve.Evaluate(rate)* vo.m_MoveSpeedScale * Time.deltaTime;
				vo.m_Caster.fastbody.position += new Vector2(addX, 0);
				this.transform.position = vo.m_Caster.transform.position;
				UIInterface.Instance.EnableGameUI(false);
				SceneManager.Instance.EnableSlowMotion(false);
			}
			else
			{
				Vector3 pos = this.transform.position;
				float globalSpeed = SceneManager.Instance.m_SceneLevel.GroundLayerSpeed();
				// This gives (g-1)/g of the ground speed. With m_GlobalSpeed 1 it is 0, so there
				// is no slowdown; with 2 it is half the ground speed.
				float ySpeed = (SceneManager.Instance.m_GlobalSpeed - 1f) * globalSpeed / SceneManager.Instance.m_GlobalSpeed;
				float slowDown =  Utilities.CalcuateLayerVelocity( ySpeed, 0);
				// Rescales the remaining time to 0..1; for example, duration 2, launch 0.5 and
				// elapsed 1.25 give 0.5.
				float rate = (Time.time - m_StartTime - vo.m_LaunchTime) / (vo.m_DurationTime - vo.m_LaunchTime);
				float addX = vo.m_LaunchSpeedCurve.Evaluate(rate)* vo.m_LaunchSpeedScale - (slowDown * vo.m_GlobalSpeedFactor);
				// Only leftward drift is stopped past m_MinPosX; rightward movement is still
				// applied.
				if (addX < 0 && pos.x < vo.m_MinPosX)
				{
					addX = 0;
				}
				pos.x += addX * Time.deltaTime;
				this.transform.position = pos;
				if (!m_Launched)
				{
					UIInterface.Instance.EnableGameUI(true);
					SceneManager.Instance.EnableSlowMotion(true);
					m_Launched = true;
				}
			}

			base.OnUpdate();

			TryPushHitTarget();
		}

		protected override void OnEnd()
		{
			// Covers an end during the launch phase, which would otherwise leave UI and slow
			// motion off.
			if (!m_Launched && vo.m_Caster.IsAlived())
			{
				UIInterface.Instance.EnableGameUI(true);
				SceneManager.Instance.EnableSlowMotion(true);
			}
			base.OnEnd();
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
					// Same easing as the wave: 5×deltaTime of the x gap per frame, written to the
					// fastbody.
					float slideX = (selfX - hitPos.x ) * Time.deltaTime*5f;
					hitPos.x += slideX;
					caster.fastbody.position = hitPos;
				}
			}
		}
	}
}
