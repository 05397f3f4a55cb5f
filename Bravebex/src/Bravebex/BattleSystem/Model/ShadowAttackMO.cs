using UnityEngine;

namespace Bravebex.BattleSystem.Model
{
	/// <summary>
	/// Dash attack that pins the caster at its start position for the combo duration and hides game
	/// UI and mounts on the first combo.
	/// </summary>
	public class ShadowAttackMO : SweepAttackMO
	{
		Data.ShadowAttackVO vo;

		public ShadowAttackMO()
			: base()
		{
		}

		protected override void OnStart() {
			vo = ValueObject as Data.ShadowAttackVO;

			// UI and mounts are hidden only on combo 0; OnEnd restores them only on the last
			// combo, so the pair spans the whole chain.
			if (m_CurrentCombo == 0)
			{
				//調整角色與場景的時間變化
				UIInterface.Instance.EnableGameUI(false);

				//Mounts Object
				if (vo.m_Caster.m_Mounts != null)
				{
					vo.m_Caster.m_Mounts.SetActive(false);
				}
			}

			base.OnStart();
		}

		protected override void OnUpdate()
		{
			//Hold the Player Caster Back Untill Casting Time is Over
			if (Time.time - m_StartTime < vo.m_ComboDuration)
			{
				// Reset every frame rather than once, so anything moving the caster during the
				// hold is undone.
				vo.m_Caster.transform.position = vo.m_StartPosition;
				
				//Skill can control the Time scale to simulate motion blur.
				SceneManager.Instance.m_GlobalSpeed = vo.m_GlobalSpeed;
			}
			else
			{
				if (IsLastCombo())
				{
					// Returns before base.OnUpdate so the despawned object does no further sweep
					// work this frame.
					poolable.DeSpawn();
					return;
				}
			}
			
			base.OnUpdate();
		}

		protected override void OnEnd()
		{
			// A dead caster ends the chain early, so global speed, UI and mounts are restored then too.
			if (!vo.m_Caster.IsAlived() || IsLastCombo())
			{
				//調整角色與場景的時間變化
				SceneManager.Instance.m_GlobalSpeed = 1.0f;
				UIInterface.Instance.EnableGameUI(true);
				
				if (vo.m_Caster.IsAlived())
				{
					vo.m_Caster.transform.position = vo.m_EndPosition;
				}
				
				//Mounts Object
				if (vo.m_Caster.m_Mounts != null)
				{
					vo.m_Caster.m_Mounts.SetActive(true);
				}
			}

			base.OnEnd();
		}
	}
}
