/*
 * Stages the 3D knight and pet models behind the character UI. Start spawns one model and one
 * background per model entry, parks them all at m_Hide, then sets CharState and ViewIndex. Setting
 * CharState or ViewIndex only writes per-actor target slots and switches backgrounds, input and
 * the shared m_Camera. Each Update then eases every actor toward its target and deactivates actors
 * that arrive at an off-stage target. Slide gestures turn the focused actor about Y, and a
 * recovery flag makes Update turn actors back toward zero. The setters read Player.Ins.Asset for
 * the active knight and pet indices.
 */
using System;
using UnityEngine;
using IxvaZo;
using FendaTix;
using SlidState = SimpleGesture.SlidState;

public class UIActorCtrl : MonoBehaviour
{
	public Camera m_Camera;
	public Camera m_BackgroundCamera;
	public UIBackgroundCtrl m_Lobby;

	public Transform m_Hide;
	public Transform[] m_LobbyKnight;
	public Transform[] m_LobbyPet;
	public Transform m_PortraitKnight;
	public Transform m_PortraitPet;
	public Transform m_LeftPending;
	public Transform m_LeftPrepare;
	public Transform m_Center;
	public Transform m_RightPrepare;
	public Transform m_RightPending;
	public Transform m_KnightContainer;
	public Transform m_PetContainer;
	public Transform m_BackgroundContainer;
	public Camera m_NormalCamera;
	public Camera m_KnightInfoCamera;
	public Camera m_PetInfoCamera;
	public Camera m_KnightUpgradeCamera;
	public Camera m_PetUpgradeCamera;

	/// <summary>
	/// These run parallel to m_Knights and m_Pets by index, and SmoothMove pairs actor i with
	/// target i every frame.
	/// </summary>
	public ActorTargetState[] m_KnightsTarget;
	public ActorTargetState[] m_PetsTarget;

	public Actor[] m_Knights;
	public Actor[] m_Pets;
	GameObject m_LobbyBG;


	/// <summary>
	/// Y angle captured when a slide starts; each Sliding event is applied relative to it rather
	/// than added to the current rotation.
	/// </summary>
	float startRotation;
	public float MaxRotateAngle = 45f;
	public float RotateSpeed = 0.7f;
	public float RecoverRotateSpeed = 2f;
	public float m_Speed = 1f;
	/// <summary>
	/// Starts as Invalid so the first assignment in Start counts as a change and runs the HideAll
	/// branch.
	/// </summary>
	UICharState _CharState = UICharState.Invalid;
	/// <summary>
	/// Starts at -100 so the ViewIndex = 0 in Start counts as a change; CharState is HideAll by
	/// then, so 0 is stored without clamping.
	/// </summary>
	int _ViewIndex = -100;
	public enum UICharState
	{
		HideAll,

		Lobby,
		KnightSelect,
		KnightInfo,
		KnightUpgrade,
		PetSelect,
		PetInfo,
		PetUpgrade,

		PvpMatching,

		Covered,

		Invalid,
	}
	//====AwakeStartUpdate====//
	public static UIActorCtrl Ins = null;
	void Awake()
	{
		Ins = this;
	}

	// Use this for initialization
	void Start()
	{
		// Without a camera nothing is spawned and m_Knights stays null, so the CharState setter
		// drops later assignments.
		if(m_Camera == null) return;
		SimpleGesture.Ins.OnSlid += SlidCallback;

		// Instanitate knights
		var knightModels = ModelHub.Ins.GetModels<KnightModel>();
		m_Knights = new Actor[knightModels.Count];
		for(int i = 0; i < knightModels.Count; i++)
		{
			KnightModel knightModel = knightModels[i];
			// Index i ties the spawned knight, its name card, its level effects and
			// m_KnightsTarget[i] to the same model entry.
			var knight = GameObject.Instantiate(knightModel.UIPrefab) as GameObject;
			
			var knightCtrl = knight.GetComponent<UICharacterController>();
			knightCtrl.m_ActorCamera = m_Camera;
			knightCtrl.GetNameCardInst().SetIndex(NameCardCtrl.CardType.Knight, i);
			knightCtrl.GetComponent<LevelControlEffects>().BindTypeIndex(LevelControlEffects.Type.eKnight, i);

			knight.transform.parent = m_KnightContainer;
			knight.transform.position = m_Hide.position;

			var prefab = knightModel.UIBackground;
			// Each knight gets its own background under m_BackgroundContainer, hidden at once so
			// that only the state setters reveal it.
			var knightBG = GameObject.Instantiate(prefab.gameObject) as GameObject;
			knightBG.transform.parent = m_BackgroundContainer;
			
			m_Knights[i] = new Actor
			{
				m_Model = knight,
				m_Ctrl = knightCtrl,
				m_BG = knightBG.GetComponent<UIBackgroundCtrl>(),
			};
			m_Knights[i].m_BG.InitialHide();
		}

		// Targets start at the hide point with OnStage false, so SmoothMove keeps every actor
		// parked there until a state assigns slots.
		m_KnightsTarget = new ActorTargetState[knightModels.Count];
		for(int i = 0; i < knightModels.Count; i++)
		{
			m_KnightsTarget[i] = new ActorTargetState();
			m_KnightsTarget[i].Position = m_Hide.position;
		}

		// Instanitate pets
		var petModels = ModelHub.Ins.GetModels<PetModel>();
		// Same setup as the knights, with the pet card and effect types.
		m_Pets = new Actor[petModels.Count];
		for(int i = 0; i < petModels.Count; i++)
		{
			PetModel petModel = petModels[i];
			var pet = GameObject.Instantiate(petModel.UIPrefab) as GameObject;

			var petCtrl = pet.GetComponent<UICharacterController>();

			petCtrl.m_ActorCamera = m_Camera;
			petCtrl.GetNameCardInst().SetIndex(NameCardCtrl.CardType.Pet, i);
			petCtrl.GetComponent<LevelControlEffects>().BindTypeIndex(LevelControlEffects.Type.ePet, i);

			pet.transform.parent = m_PetContainer;
			pet.transform.position = m_Hide.position;

			var petBG = GameObject.Instantiate(petModel.UIBackground.gameObject) as GameObject;
			petBG.transform.parent = m_BackgroundContainer;

			m_Pets[i] = new Actor
			{
				m_Model = pet,
				m_Ctrl = petCtrl,
				m_BG = petBG.GetComponent<UIBackgroundCtrl>(),
			};
			m_Pets[i].m_BG.InitialHide();
		}

		m_PetsTarget = new ActorTargetState[petModels.Count];
		for(int i = 0; i < petModels.Count; i++)
		{
			m_PetsTarget[i] = new ActorTargetState();
			m_PetsTarget[i].Position = m_Hide.position;
		}

		// Separate clone of the lobby background; the Lobby state switches it on and the select
		// states switch it off.
		m_LobbyBG = GameObject.Instantiate(m_Lobby.gameObject, m_Lobby.transform.position, m_Lobby.transform.rotation) as GameObject;

		// Order matters: ViewIndex is set while the state is HideAll, so neither select branch of
		// its setter runs.
		CharState = UICharState.HideAll;
		ViewIndex = 0;

	}

	/// <summary>
	/// Interpolates all 16 entries independently; Mathf.Lerp clamps time to 0..1.
	/// </summary>
	static Matrix4x4 MatrixLerp(Matrix4x4 from, Matrix4x4 to, float time)
	{
		Matrix4x4 ret = new Matrix4x4();

		for(int i = 0; i < 16; i++)
			ret[i] = Mathf.Lerp(from[i], to[i], time);

		return ret;
	}

	/// <summary>
	/// Lerps each field of the rect separately with the same clamped factor.
	/// </summary>
	static Rect RectLerp(Rect from, Rect to, float factor)
	{
		return new Rect() { 
			x = Mathf.Lerp(from.x, to.x, factor), 
			y = Mathf.Lerp(from.y, to.y, factor), 
			width = Mathf.Lerp(from.width, to.width, factor), 
			height = Mathf.Lerp(from.height, to.height, factor) 
		};
	}


	//====Properties====//
	public UICharState CharState
	{
		get { return _CharState; }
		// Every transition other than Covered first resets targets, on-stage flags, camera and
		// input. The branch for the new state then assigns only the slots it needs, and any actor
		// left unassigned drifts back to m_Hide. The old _CharState can still be read inside the
		// branches because the new value is stored only at the end. Assigning the current state
		// again only stores it.
		set
		{
			// Before Start has built the actor arrays the assignment is dropped, and _CharState is
			// not stored.
			if(m_Knights == null || m_Pets == null) return;
		
			if(_CharState != value)
			{
				ResetActorsRotation();

				// Covered leaves every actor and target where it is; it only blocks input and
				// resets the camera depth.
				if(value == UICharState.Covered)
				{
					EnableActorInteracting(-1, -1);
					m_Camera.depth = m_NormalCamera.depth;
				}
				else
				{
					ResetActorsTarget();
					ResetActorsOnStage();
					ResetCamera();

					m_Camera.depth = m_NormalCamera.depth;

					EnableActorInteracting(-1, -1);


					if(value == UICharState.HideAll)
					{
						for(int i = 0; i < m_Knights.Length; i++)
							m_Knights[i].Position = m_Hide.position;

						for(int i = 0; i < m_Pets.Length; i++)
							m_Pets[i].Position = m_Hide.position;
					}
					else if(value == UICharState.Lobby)
					{
						int curKnightIndex = Player.Ins.Asset.ActiveKnightIndex;

						// && binds before ||. The active knight snaps to its lobby slot unless the
						// previous state was KnightSelect already showing it; in that case
						// SmoothMove slides it there from the center.
						if(_CharState == UICharState.KnightSelect && curKnightIndex != ViewIndex || _CharState != UICharState.KnightSelect)
							m_Knights[curKnightIndex].Position = m_LobbyKnight[curKnightIndex].position;


						m_KnightsTarget[curKnightIndex].Position = m_LobbyKnight[curKnightIndex].position;
						m_KnightsTarget[curKnightIndex].OnStage = true;

						for(int i = 0; i < m_Knights.Length; i++)
						{
							if(i == curKnightIndex)
								continue;

							m_Knights[i].Position = m_Hide.position;
						}
						int curPetIndex = Player.Ins.Asset.ActivePetIndex;
						// A negative or out-of-range ActivePetIndex places no pet, and the loop
						// below sends every pet to m_Hide.
						if(0 <= curPetIndex && curPetIndex < Player.Ins.Asset.Pets.Count)
						{
							if(_CharState == UICharState.PetSelect && curPetIndex != ViewIndex || _CharState != UICharState.PetSelect)
								m_Pets[curPetIndex].Position = m_LobbyPet[curKnightIndex].position;

							m_PetsTarget[curPetIndex].Position = m_LobbyPet[curKnightIndex].position;
							m_PetsTarget[curPetIndex].OnStage = true;
						}
						for(int i = 0; i < m_Pets.Length; i++)
						{
							if(i == curPetIndex)
								continue;
							
							m_Pets[i].Position = m_Hide.position;
						}


						m_LobbyBG.SetActive(true);

						ResetActorsBackground();

						EnableActorInteracting(curKnightIndex, curPetIndex);
					}
					else if(value == UICharState.KnightSelect)
					{
						// Coming from the lobby, the ViewIndex setter runs while _CharState is
						// still Lobby, so it only resets rotation, backgrounds and flags; the
						// carousel slots are filled below instead.
						if(_CharState == UICharState.Lobby)
							ViewIndex = Player.Ins.Asset.ActiveKnightIndex;
						else
							m_Knights[ViewIndex].Position = m_Center.position;
	
						int totalKnights = Player.Ins.Asset.Knights.Count;
						int curFocusIndex = ViewIndex;
						// Builds a five-slot carousel around the focus with wraparound. For
						// example, ViewIndex 0 of 5 knights puts 3, 4, 0, 1, 2 from left pending
						// to right pending. With fewer than five knights the indices repeat and
						// the later assignment wins; with zero the modulo throws.
						int prevFocusIndex = (curFocusIndex - 2 + totalKnights) % totalKnights;
						int prevPrepareIndex = (curFocusIndex - 1 + totalKnights) % totalKnights;
						int postPrepareIndex = (curFocusIndex + 1 + totalKnights) % totalKnights;
						int postFocusIndex = (curFocusIndex + 2 + totalKnights) % totalKnights;

						m_KnightsTarget[prevFocusIndex].Position = m_LeftPending.position;
						m_KnightsTarget[prevPrepareIndex].Position = m_LeftPrepare.position;
						m_KnightsTarget[curFocusIndex].Position = m_Center.position;
						m_KnightsTarget[postPrepareIndex].Position = m_RightPrepare.position;
						m_KnightsTarget[postFocusIndex].Position = m_RightPending.position;

						m_KnightsTarget[curFocusIndex].OnStage = true;
						int curPetIndex = Player.Ins.Asset.ActivePetIndex;


						// Only the active pet is snapped to m_Hide here; the other pets follow
						// their reset targets.
						if(0 <= curPetIndex && curPetIndex < Player.Ins.Asset.Pets.Count)
							m_Pets[curPetIndex].Position = m_Hide.position;

						ResetActorsBackground();
						m_LobbyBG.SetActive(false);
						// FadeIn ramps alpha up from its current value, so the focused background
						// fades in while the others fade out.
						m_Knights[curFocusIndex].m_BG.FadeIn();

						EnableActorInteracting(curFocusIndex, -1);
					}
					else if(value == UICharState.PetSelect)
					{
						if(_CharState == UICharState.Lobby)
						{
							ViewIndex = Player.Ins.Asset.ActivePetIndex;
							// A negative active pet index, as when no pet is active, falls back to
							// pet 0.
							if(ViewIndex < 0)
								ViewIndex = 0;
						}
						else
							m_Pets[ViewIndex].Position = m_Center.position;

						int totalPets = Player.Ins.Asset.Pets.Count;
						int curFocusIndex = ViewIndex;
						int prevFocusIndex = (curFocusIndex - 2 + totalPets) % totalPets;
						int prevPrepareIndex = (curFocusIndex - 1 + totalPets) % totalPets;
						int postPrepareIndex = (curFocusIndex + 1 + totalPets) % totalPets;
						int postFocusIndex = (curFocusIndex + 2 + totalPets) % totalPets;

						m_PetsTarget[prevFocusIndex].Position = m_LeftPending.position;
						m_PetsTarget[prevPrepareIndex].Position = m_LeftPrepare.position;
						m_PetsTarget[curFocusIndex].Position = m_Center.position;
						m_PetsTarget[postPrepareIndex].Position = m_RightPrepare.position;
						m_PetsTarget[postFocusIndex].Position = m_RightPending.position;

						m_PetsTarget[curFocusIndex].OnStage = true;

						m_Knights[Player.Ins.Asset.ActiveKnightIndex].Position = m_Hide.position;

						// A focused pet that is not the active one appears at the center at once
						// instead of sliding in.
						if(Player.Ins.Asset.ActivePetIndex != curFocusIndex)
							m_Pets[curFocusIndex].Position = m_Center.position;

						ResetActorsBackground();
						m_LobbyBG.SetActive(false);
						m_Pets[curFocusIndex].m_BG.FadeIn();

						EnableActorInteracting(-1, curFocusIndex);
					}
					else if(value == UICharState.KnightInfo)
					{
						// Info and upgrade states snap the viewed actor to the portrait point and
						// lock it in idle. They copy depth, viewport, orthographic size and pose
						// from the matching reference camera onto m_Camera. ResetCamera on the
						// next transition restores all of these but depth from m_NormalCamera.
						m_Knights[ViewIndex].Position = m_PortraitKnight.position;
						m_Knights[ViewIndex].m_Ctrl.ForceToIdle(true);
						m_KnightsTarget[ViewIndex].Position = m_PortraitKnight.position;
						m_KnightsTarget[ViewIndex].OnStage = true;

						m_Camera.depth = m_KnightInfoCamera.depth;
						m_Camera.pixelRect = m_KnightInfoCamera.pixelRect;
						m_Camera.orthographicSize = m_KnightInfoCamera.orthographicSize;
						m_Camera.transform.position = m_KnightInfoCamera.transform.position;
						m_Camera.transform.rotation = m_KnightInfoCamera.transform.rotation;
					}
					else if(value == UICharState.KnightUpgrade)
					{
						m_Knights[ViewIndex].Position = m_PortraitKnight.position;
						m_Knights[ViewIndex].m_Ctrl.ForceToIdle(true);
						m_KnightsTarget[ViewIndex].Position = m_PortraitKnight.position;
						m_KnightsTarget[ViewIndex].OnStage = true;

						m_Camera.depth = m_KnightUpgradeCamera.depth;
						m_Camera.pixelRect = m_KnightUpgradeCamera.pixelRect;
						m_Camera.orthographicSize = m_KnightUpgradeCamera.orthographicSize;
						m_Camera.transform.position = m_KnightUpgradeCamera.transform.position;
						m_Camera.transform.rotation = m_KnightUpgradeCamera.transform.rotation;
					}
					else if(value == UICharState.PetInfo)
					{
						// Same pattern as KnightInfo, using the pet target and the pet reference
						// cameras.
						m_Pets[ViewIndex].Position = m_PortraitKnight.position;
						m_Pets[ViewIndex].m_Ctrl.ForceToIdle(true);
						m_PetsTarget[ViewIndex].Position = m_PortraitPet.position;
						m_PetsTarget[ViewIndex].OnStage = true;

						m_Camera.depth = m_PetInfoCamera.depth;
						m_Camera.pixelRect = m_PetInfoCamera.pixelRect;
						m_Camera.orthographicSize = m_PetInfoCamera.orthographicSize;
						m_Camera.transform.position = m_PetInfoCamera.transform.position;
						m_Camera.transform.rotation = m_PetInfoCamera.transform.rotation;
					}
					else if(value == UICharState.PetUpgrade)
					{
						m_Pets[ViewIndex].Position = m_PortraitKnight.position;
						m_Pets[ViewIndex].m_Ctrl.ForceToIdle(true);
						m_PetsTarget[ViewIndex].Position = m_PortraitPet.position;
						m_PetsTarget[ViewIndex].OnStage = true;

						m_Camera.depth = m_PetUpgradeCamera.depth;
						m_Camera.pixelRect = m_PetUpgradeCamera.pixelRect;
						m_Camera.orthographicSize = m_PetUpgradeCamera.orthographicSize;
						m_Camera.transform.position = m_PetUpgradeCamera.transform.position;
						m_Camera.transform.rotation = m_PetUpgradeCamera.transform.rotation;
					}
				}
			}

			_CharState = value;

		}
	}

	public int ViewIndex
	{
		get { return _ViewIndex; }
		// A changed index hides all backgrounds at once and clears the on-stage flags. Only
		// KnightSelect and PetSelect clamp the index and rebuild the carousel targets; in any
		// other state the value is just stored.
		set
		{
			if(_ViewIndex != value)
			{
				ResetActorsRotation();
				// InitialHide is used rather than FadeOut, so the old focus background vanishes
				// and ShowNow below shows the new one without a crossfade.
				ResetActorsBackground(true);
				ResetActorsOnStage();
					

				int newViewIndex = value;

				if(CharState == UICharState.KnightSelect)
				{
					int totalModels = Player.Ins.Asset.Knights.Count;
					
					// Only the select states clamp the index into range, e.g. -1 becomes 0 and
					// Count becomes Count-1; the stored _ViewIndex keeps the clamped value.
					newViewIndex = value < 0 ? 0 : value >= totalModels ? totalModels - 1 : value;

					int curFocusIndex = newViewIndex;
					int prevFocusIndex = (curFocusIndex - 2 + totalModels) % totalModels;
					int prevPrepareIndex = (curFocusIndex - 1 + totalModels) % totalModels;
					int postPrepareIndex = (curFocusIndex + 1 + totalModels) % totalModels;
					int postFocusIndex = (curFocusIndex + 2 + totalModels) % totalModels;		

					m_KnightsTarget[prevFocusIndex].Position = m_LeftPending.position;
					m_KnightsTarget[prevPrepareIndex].Position = m_LeftPrepare.position;
					m_KnightsTarget[curFocusIndex].Position = m_Center.position;
					m_KnightsTarget[postPrepareIndex].Position = m_RightPrepare.position;
					m_KnightsTarget[postFocusIndex].Position = m_RightPending.position;

					m_KnightsTarget[curFocusIndex].OnStage = true;
							
					m_Knights[curFocusIndex].m_BG.ShowNow();

					EnableActorInteracting(curFocusIndex, -1);
				}
				else if(CharState == UICharState.PetSelect)
				{
					// Same carousel as the knight branch, sized by the player's pet count.
					int totalModels = Player.Ins.Asset.Pets.Count;

					newViewIndex = value < 0 ? 0 : value >= totalModels ? totalModels - 1 : value;

					int curFocusIndex = newViewIndex;
					int prevFocusIndex = (curFocusIndex - 2 + totalModels) % totalModels;
					int prevPrepareIndex = (curFocusIndex - 1 + totalModels) % totalModels;
					int postPrepareIndex = (curFocusIndex + 1 + totalModels) % totalModels;
					int postFocusIndex = (curFocusIndex + 2 + totalModels) % totalModels;		
					
					m_PetsTarget[prevFocusIndex].Position = m_LeftPending.position;
					m_PetsTarget[prevPrepareIndex].Position = m_LeftPrepare.position;
					m_PetsTarget[curFocusIndex].Position = m_Center.position;
					m_PetsTarget[postPrepareIndex].Position = m_RightPrepare.position;
					m_PetsTarget[postFocusIndex].Position = m_RightPending.position;
					
					m_PetsTarget[curFocusIndex].OnStage = true;

					m_Pets[curFocusIndex].m_BG.ShowNow();

					EnableActorInteracting(-1, curFocusIndex);
				}

				_ViewIndex = newViewIndex;
			}
			
		}
	}

	public bool FocusChanging
	{
		get { return false; }
	}

	//====Slid====//
	void SlidCallback(SlidState state, float amount)
	{
		// Gestures are ignored while this object is inactive in the hierarchy.
		if(!gameObject.activeInHierarchy) return;

		switch(CharState)
		{
		// In the lobby one slide turns the active knight and, when there is one, the active pet
		// together; states without a case ignore slides.
		case UICharState.Lobby:
			SlidActor(state, amount, m_Knights[Player.Ins.Asset.ActiveKnightIndex]);
			if(0 <= Player.Ins.Asset.ActivePetIndex && Player.Ins.Asset.ActivePetIndex < m_Pets.Length) 
				SlidActor(state, amount, m_Pets[Player.Ins.Asset.ActivePetIndex]);
			break;
		case UICharState.KnightSelect:
			SlidActor(state, amount, m_Knights[ViewIndex]);
			break;
		case UICharState.PetSelect:
			SlidActor(state, amount, m_Pets[ViewIndex]);
			break;
		}
	}

	void SlidActor(SlidState state, float amount, Actor actor)
	{
		// An actor returning to zero ignores slides until DoReoverRotate reports arrival and
		// RecoverRotate clears its flag.
		if(actor.IsRotateRecovering)
			return;

		Transform trans = actor.m_Model.transform;

		switch(state)
		{
		case SlidState.Start:
			startRotation = GetAngle(trans);
			break;
		case SlidState.Sliding:
			// The angle is absolute, not incremental: start 10, amount 50 and RotateSpeed 0.7 give
			// 10 - 35 = -25 degrees, clamped to ±MaxRotateAngle.
			float angle = Mathf.Clamp(startRotation - amount * RotateSpeed, -MaxRotateAngle, MaxRotateAngle);
			trans.rotation = Quaternion.Euler(0, angle, 0);
			break;
		}
	}


	/// <summary>
	/// Clears IsRotateRecovering for each actor within 0.1 degrees of zero. In this class only
	/// ResetActorsRotation raises the flag.
	/// </summary>
	void RecoverRotate()
	{
		for(int i = 0; i < m_Knights.Length; i++)
			if(m_Knights[i].IsRotateRecovering && !DoReoverRotate(m_Knights[i].m_Model.transform))
				m_Knights[i].IsRotateRecovering = false;
		for(int i = 0; i < m_Pets.Length; i++)
			if(m_Pets[i].IsRotateRecovering && !DoReoverRotate(m_Pets[i].m_Model.transform))
				m_Pets[i].IsRotateRecovering = false;
	}

	/// <summary>
	/// Moves the Y angle a fraction of the way to zero each frame: 30 degrees with deltaTime 0.02
	/// and RecoverRotateSpeed 2 becomes 28.8. Returns false once within 0.1 degrees so the caller
	/// stops.
	/// </summary>
	bool DoReoverRotate(Transform trans)
	{
		float angle = GetAngle(trans);

		if(Mathf.Abs(angle) < 0.1f)
			return false;

		float diffAngle = -angle * Time.deltaTime * RecoverRotateSpeed;

		float newAngle = angle + diffAngle;

		// When deltaTime*RecoverRotateSpeed exceeds 1, the step overshoots past zero; the sign
		// change is caught here and the angle is set to zero instead.
		if(angle * newAngle < 0.0f)
			angle = 0;
		else
			angle = newAngle;

		trans.rotation = Quaternion.Euler(0, angle, 0);

		return true;
	}

	float GetAngle(Transform trans)
	{
		// eulerAngles.y lies in 0..360. Mapping values above 180 to negative ones (350 becomes
		// -10) gives the signed angle that the clamp and the decay expect.
		float angle = trans.rotation.eulerAngles.y;
		if(angle > 180) angle -= 360;
		return angle;
	}

	//====Update====//
	void Update()
	{
		ActorSmoothMovement();

		RecoverRotate();
	}

	void ActorSmoothMovement()
	{
		for(int i = 0; i < m_Knights.Length; i++)
			m_Knights[i].SmoothMove(m_KnightsTarget[i], m_Speed);

		for(int i = 0; i < m_Pets.Length; i++)
			m_Pets[i].SmoothMove(m_PetsTarget[i], m_Speed);
	}

	//====Utility Functions====//
	void ResetActorsTarget()
	{
		for(int i = 0; i < m_KnightsTarget.Length; i++)
			m_KnightsTarget[i].Position = m_Hide.position;
		for(int i = 0; i < m_PetsTarget.Length; i++)
			m_PetsTarget[i].Position = m_Hide.position;
	}

	void ResetActorsOnStage()
	{
		for(int i = 0; i < m_KnightsTarget.Length; i++)
			m_KnightsTarget[i].OnStage = false;
		for(int i = 0; i < m_PetsTarget.Length; i++)
			m_PetsTarget[i].OnStage = false;
	}

	/// <summary>
	/// With hideNow, every background is deactivated at alpha 0. Otherwise FadeOut starts a fade
	/// only on backgrounds that are currently active.
	/// </summary>
	void ResetActorsBackground(bool hideNow = false)
	{
		for(int i = 0; i < m_Knights.Length; i++)
			if(hideNow)
				m_Knights[i].m_BG.InitialHide();
			else
				m_Knights[i].m_BG.FadeOut();
		
		for(int i = 0; i < m_Pets.Length; i++)
			if(hideNow)
				m_Pets[i].m_BG.InitialHide();
			else
				m_Pets[i].m_BG.FadeOut();
	}

	/// <summary>
	/// Raises the recovery flag on every actor and releases any idle lock set by the info and
	/// upgrade states.
	/// </summary>
	void ResetActorsRotation()
	{
		for(int i = 0; i < m_Knights.Length; i++)
		{
			m_Knights[i].IsRotateRecovering = true;
			m_Knights[i].m_Ctrl.ForceToIdle(false);
		}
		for(int i = 0; i < m_Pets.Length; i++)
		{
			m_Pets[i].IsRotateRecovering = true;
			m_Pets[i].m_Ctrl.ForceToIdle(false);
		}
	}

	/// <summary>
	/// Depth is not copied here; callers set it separately.
	/// </summary>
	void ResetCamera()
	{
		m_Camera.pixelRect = m_NormalCamera.pixelRect;
		m_Camera.orthographicSize = m_NormalCamera.orthographicSize;
		m_Camera.transform.position = m_NormalCamera.transform.position;
		m_Camera.transform.rotation = m_NormalCamera.transform.rotation;
	}

	/// <summary>
	/// Passing -1 disables input for every actor of that kind, since no index matches it.
	/// </summary>
	void EnableActorInteracting(int knightIndex, int petIndex)
	{
		for(int i = 0; i < m_Knights.Length; i++)
			m_Knights[i].ProcessInput = (knightIndex == i);
		for(int i = 0; i < m_Pets.Length; i++)
			m_Pets[i].ProcessInput = (petIndex == i);
	}

	//==== Collections ====//
	public class Actor
	{
		public GameObject m_Model;
		public UICharacterController m_Ctrl;
		public UIBackgroundCtrl m_BG;

		public bool OnStage;
		public bool IsRotateRecovering;

		public Vector3 Position 
		{ 
			get { return m_Model.transform.position; }
			set { m_Model.transform.position = value; }
		}

		/// <summary>
		/// A lerp factor of speed*deltaTime covers a fixed fraction of the remaining distance (2%
		/// per frame at speed 1 and 0.02 s), so the motion eases out. Arrival means within 0.1
		/// units.
		/// </summary>
		public void SmoothMove(ActorTargetState target, float speed)
		{
			Position = Vector3.Lerp(Position, target.Position, speed * Time.deltaTime);

			bool IsArrive = Vector3.Distance(Position, target.Position) < 0.1f;

			// An on-stage target activates the model at once and sets OnStage on arrival. An
			// off-stage target takes two arrived frames: the first clears OnStage and the next
			// deactivates the model.
			if(target.OnStage)
			{
				if(!OnStage && IsArrive)
					OnStage = true;

				if(m_Model.activeSelf == false)
					m_Model.SetActive(true);
			}
			else
			{
				if(OnStage)
				{
					if(IsArrive)
						OnStage = false;
				}
				else
				{
					if(IsArrive && m_Model.activeSelf)
						m_Model.SetActive(false);
				}
			}
		}

		public bool ProcessInput
		{
			get { return m_Ctrl.m_ProcessInput; }
			set { m_Ctrl.m_ProcessInput = value; }
		}
	}

	/// <summary>
	/// Where an actor should go and whether it should end up visible; the state setters write it
	/// and SmoothMove reads it.
	/// </summary>
	public class ActorTargetState
	{
		public Vector3 Position;
		public bool OnStage;
	}
}
