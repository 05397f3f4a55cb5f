/*
 * Runs the PvP opening cutscene. OnStart turns off game input while the UI stays shown and dims
 * the anger, direction and skill widgets. While simulated movement runs, the scene's global speed
 * is held at 0 and distance is pinned. Meanwhile the host character, camera root, background and
 * cut mask are shifted by the captured ground speed, and parallax layers move by a scaled share of
 * that shift. Movement stops once the camera animation is flagged finished and the host reaches
 * its target, which restores speed 1 and enables controls. The story despawns itself when its
 * animator reaches the End state.
 */
using Bravebex.BattleSystem.Model;
using UnityEngine;

public class PKDefaultEntryStory : Story
{
	public float m_BossEntranceDistance = 30f;
	/// <summary>
	/// Added per second on top of the ground shift for the camera, background and parallax layers,
	/// so they can move ahead of the character.
	/// </summary>
	public float m_CameraOffsetDistance;
	/// <summary>
	/// Set by StopCameraAnimation; until then CheckCameraAnimation never stops the simulated
	/// movement.
	/// </summary>
	public bool m_FinishCameraAnimation;
	
	protected Animator ani;
	bool bSimulateMoving = false;
	float groundMovingSpeed = 0f;
	float simulateStartDistance;
	Transform background;
	Transform cutUIMask;
	SceneLayerRangeBased[] sceneLayers;

	[HideInInspector]
	public bool m_FinishEntryStory = false;

	/// <summary>
	/// Scales the ground speed captured in StartSimulateMoving before it is converted to a
	/// per-frame shift.
	/// </summary>
	public float m_GroundSpeedFactor = 0.77f;
	public float m_BloodControlOpacity;
	public float m_AngerControlOpacity;
	public float m_DirControlOpacity;
	public float m_SkillControlOpacity;

	void UpdateUIAlpha()
	{
		var pkControlUIM = UIInterface.Instance as PKControlUIManager;
		var widget = pkControlUIM.GetBloodWidget();
		widget = pkControlUIM.GetAngerWidget();
		// The opacities are reapplied every frame from OnUpdate, so changes to these fields show
		// immediately.
		widget.alpha = m_AngerControlOpacity;
		widget = pkControlUIM.GetDirWidget();
		widget.alpha = m_DirControlOpacity;
		widget = pkControlUIM.GetSkillWidget();
		widget.alpha = m_SkillControlOpacity;
	}

	
	protected override void OnStart()
	{
		base.OnStart();
		
		ani = GetComponent<Animator>();

		var pkControlUIM = UIInterface.Instance as PKControlUIManager;
		pkControlUIM.EnableGameUI(false);
		pkControlUIM.ShowGameUI(true);

		sceneLayers = SceneManager.Instance.m_SceneLevel.GetComponentsInChildren<SceneLayerRangeBased>();

		m_FinishEntryStory = false;
		m_BloodControlOpacity = 1;
		m_AngerControlOpacity = 0.1f;
		m_DirControlOpacity = 0.1f;
		m_SkillControlOpacity = 0.1f;
	}
	
	protected override void OnUpdate()
	{
		// Despawning is the story's exit: with an animator it waits for the End state, and without
		// one it waits until no sequences remain.
		if ((animator != null && animator.GetCurrentAnimatorStateInfo (0).IsName ("End")) ||
			(animator == null && m_Sequences.Count == 0))
		{
			PoolSpawner.DeSpawn(gameObject);
			return;
		}

		CheckCameraAnimation ();

		if(bSimulateMoving==true)
		{
			// Pinning distance to its value at start keeps the scene from advancing, so motion is
			// produced only by the manual offsets below.
			SceneManager.Instance.m_GlobalDistance = simulateStartDistance;
			
			float delta = Utilities.CalculateGroundVelocity( groundMovingSpeed* m_GroundSpeedFactor,1,0)*Time.deltaTime;
			
			Vector3 pos = HostCharacter.Instance.transform.position;
			pos.x += delta;
			HostCharacter.Instance.transform.position = pos;

			OffsetCameraLayer(delta + m_CameraOffsetDistance* Time.deltaTime);

			OffsetNoneGroundLayer(delta + m_CameraOffsetDistance* Time.deltaTime, groundMovingSpeed* m_GroundSpeedFactor);
		}

        if (m_ActiveButton != null)
        {
            // The button is locked, enabled and shown at full rate on every frame of the story.
            m_ActiveButton.SetLock(!false);
			m_ActiveButton.SetEnable(true);
            m_ActiveButton.UpdateRate(1, 1);
        }

		UpdateUIAlpha ();

		//sound
		if(m_SoundPlayed == false)
		{
			// The sound plays once, after m_SoundDelay seconds have passed since m_StartTime.
			if( Time.time - m_StartTime > m_SoundDelay)
			{
				SoundManager.PlayOnce(m_Sound);
				m_SoundPlayed = true;
			}
		}
		
		//camera animation
		if(m_IsAnimatingOrthographicSize == true)
		{
			// Animated camera and scene values are pushed to their managers each frame while the
			// matching flag is set.
			RootCamera.Instance().SetOrthographicSize(m_RootCameraOrthographicSize);	
		}
		
		if(m_IsAnimatingCameraAnimRootPos == true)
		{
			RootCamera.Instance().SetRootPosition(m_RootCameraAnimRootPos);
		}
		
		//scene animation
		if(m_IsAnimatingGlobalSpeed == true)
		{
			SceneManager.Instance.m_GlobalSpeed = m_SceneGlobalSpeed;
		}
		
		if(m_IsAnimatingGlobalDistance == true)
		{
			SceneManager.Instance.m_GlobalDistance = m_SceneGlobalDistance;
		}

	}

	void CheckCameraAnimation()
	{
		if(m_FinishCameraAnimation == true)
		{
				Vector3 rootPos = RootCamera.Instance().GetRootPosition();
				Vector2 vec = HostCharacter.Instance.m_TargetPos;

				// Arrival means the camera root x plus the host's target x is within 0.1 of the
				// host's actual x.
				if( Mathf.Abs(rootPos.x + vec.x - HostCharacter.Instance.transform.position.x) <= 0.1f)
				{
					StopSimulateMoving();
				}
		}
	}

	protected void OffsetCameraLayer( float delta)
	{
		RootCamera root = RootCamera.Instance();
		Vector3 rootpos = root.GetRootPosition();
		rootpos.x += delta;
		root.SetRootPosition(rootpos);
		
		Vector3 backpos = background.transform.localPosition;
		backpos.x += delta;
		background.transform.localPosition = backpos;
		
		Vector3 utToBack = cutUIMask.transform.localPosition;
		utToBack.x += delta;
		cutUIMask.transform.localPosition = utToBack;
	}
	
	protected void OffsetNoneGroundLayer(float delta, float cameraSpeed)
	{
		for (int i = 0; i < sceneLayers.Length; i++)
		{
			SceneLayerRangeBased SLRB = sceneLayers[i];
			float gmSpped = SceneManager.Instance.m_SceneLevel.m_SpeedScale * SLRB.m_SpeedFactor * groundMovingSpeed;
			Vector3 posDif = SLRB.transform.localPosition;
			// A layer moving at ground speed stays put, and a layer at speed 0 moves fully with
			// the camera. For example, a camera speed of 10 and a layer speed of 4 move the layer
			// by 0.6 × delta.
			posDif.x += (cameraSpeed - gmSpped) / cameraSpeed * delta;
			SLRB.transform.localPosition = posDif;
		}
	}

	protected void StartSimulateMoving()
	{
		// The speed must be captured before it is zeroed. This method also looks up background and
		// cutUIMask, which OffsetCameraLayer needs, so it must run before movement begins.
		groundMovingSpeed = SceneManager.Instance.m_GlobalSpeed;
		SceneManager.Instance.m_GlobalSpeed = 0;
		bSimulateMoving=true;
		simulateStartDistance = SceneManager.Instance.m_GlobalDistance;
		background = SceneManager.Instance.m_SceneLevel.transform.FindChild("Background");
		cutUIMask = RootCamera.Instance().transform.FindChild("Cut");
		HostCharacter.Instance.m_CanAutoAdjutTargetPos = false;

		((SceneManagerPvP)SceneManager.Instance).GameStart ();
	}

	protected void StopSimulateMoving()
	{
		// The flag guard makes the restore of speed and controls happen only once, even though
		// CheckCameraAnimation calls this every frame after arrival.
		if(bSimulateMoving == true)
		{
			bSimulateMoving=false;
			SceneManager.Instance.m_GlobalSpeed=1.0f;
			var manager = UIInterface.Instance as PKControlUIManager;
			manager.EnableGameUI(true);
			manager.ShowGameUI(true);
		}
	}

	protected void ShowBossRespawnAnimation(float distance)
	{
		SceneLayerDistanceBased SLDB = SceneManager.Instance.m_SceneLevel.GetComponentInChildren<SceneLayerDistanceBased>();
		
		SceneLayerDistanceBased.DistanceCheckPoint DCP = SLDB.m_DistanceCheckPoints[0];
		// Spawns the first candidate of the first distance checkpoint under that scene layer.
		PoolSpawner.Spawn(DCP.Candidates[0].gameObject, SLDB.transform);
	}

	public void StopCameraAnimation()
	{
		m_FinishCameraAnimation = true;
	}
	
	public void EndStory()
	{
		var pkControlUIM = UIInterface.Instance as PKControlUIManager;
		pkControlUIM.ReShowAllControls ();

		m_FinishEntryStory = true;
		// Marks the entry finished and fires the animator trigger that advances toward the End
		// state, where OnUpdate despawns the story.
		ani.SetTrigger ("EndStory");
	}

}
