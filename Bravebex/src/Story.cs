/*
 * Plays a scripted series of UI sequences, showing one Info panel at a time and advancing on a
 * tap, a highlighted button, or a wait for network operations. Progress comes either from an
 * Animator, which gets a "Next" trigger and ends the story on its "End" state, or from an internal
 * index when there is no Animator. While a sequence is shown, its button and highlight controls
 * are moved under the story and onto its layer, and the UI camera delivers events only on that
 * layer, so only those controls respond. HideSequence and OnDeSpawn put the controls and the mask
 * back. Each field flagged as animating is pushed to the camera, scene or character every frame.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Poolable))]
public class Story : MonoBehaviour
{
	[System.Serializable]
	public class Sequence
	{
		/// <summary>
		/// Panel shown for this sequence; every Info is hidden in Awake.
		/// </summary>
		public GameObject Info			= null;
		public TypewriterEffect TypewriterText = null;
		public StoryControlItem ButtonTag		= null;
		public List<StoryControlItem> HightlightTags = null;
		public GameObject FingerEffect = null;
		/// <summary>
		/// Seconds after hiding before the next sequence shows; 0 shows it at once from inside
		/// HideSequence.
		/// </summary>
		public float NextDelayTime		= 0;
		/// <summary>
		/// Filled by ShowSequence and cleared by HideSequence.
		/// </summary>
		[HideInInspector] public ButtonControl Button	= null;
		[HideInInspector] public List<HighlightControl> Hightlights = null;
		/// <summary>
		/// Measured in unscaled time, so it elapses even when the time scale is reduced.
		/// </summary>
		public float MinShowTime = 1.0f;
		/// <summary>
		/// Starts a slow motion at speed 0 while shown and stops it on hide.
		/// </summary>
		public bool FreezeTime	= true;
		/// <summary>
		/// When set, pressing the button arms the waiting block instead of hiding, and the sequence
		/// hides once its operations succeed.
		/// </summary>
		public bool WaitNetOp = false;
		public AudioItem Narrator = null;
	}
	
	/// <summary>
	/// A borrowed control and the parent it is returned to.
	/// </summary>
	public class HighlightControl
	{
		public GameObject go;
		public Transform original_parent;
	}
	public class ButtonControl : HighlightControl
	{
		public UIButton buttonUI;
		public CDBtnControl buttonCD;
	}
	
	public List<Sequence> m_Sequences = null;
	public delegate void EventStoryDeSpawn(Story story);
	
	public float m_FirstDelayTime = 0;
	public bool m_ScenePause = false;
	public bool m_IsAnimatingGlobalSpeed = false;
	public float m_SceneGlobalSpeed = 1.0f;
	public float m_SceneGlobalDistance = 0.0f;
	public bool m_IsAnimatingGlobalDistance = false;
	public bool m_IsAnimatingOrthographicSize = false;
	public float m_RootCameraOrthographicSize = 2.5f;
	public float m_RootCameraBlurSize = 0.0f;
	public float m_RootCameraBlurSizeOverbright = 1.0f;
	public bool m_IsAnimatingBlurSize = false;
	public Vector3 m_RootCameraAnimRootPos = Vector3.zero;
	public bool m_IsAnimatingCameraAnimRootPos = false;
	public Vector3 m_CharacterPosDelta = Vector3.zero;
	public bool m_IsAnimatingCharacterPos = false;
	public bool m_GameUIEnable = true; // 处于动画播放或者无操作（仅点击屏幕）状态需要关闭GameUI

	public AudioItem m_Sound = null;
	public float m_SoundDelay = 0;
	
	public List<BaseBuff> m_Buffs = new List<BaseBuff>();

	public EventStoryDeSpawn OnStoryDeSpawnEvent;
	
	/// <summary>
	/// UI camera event mask saved at start and restored on despawn.
	/// </summary>
	protected int m_OriginalEventLayer = 0;
	/// <summary>
	/// -1 means no sequence; m_NextSeqID is the index the path without an Animator shows next.
	/// </summary>
	protected int m_LastSeqID		= 0;
	protected int m_CurrentSeqID	= 0;
	protected int m_NextSeqID		= 0;
	protected int m_SlowMotionID	= 0;
	/// <summary>
	/// Time.time of the last hide, or -1 while no delayed advance is pending.
	/// </summary>
	protected float m_LastHideTime	= 0;
	protected float m_LastShowTime	= 0;
	protected float m_StartTime = 0;
	protected EventDelegate m_HideCurrentSequenceDelegate = null;
	protected EventDelegate m_WaitNetOpDelegate = null;
	protected UICamera m_UICamera = null;
	protected Animator animator = null;
	protected bool m_SoundPlayed = false;
	
	/// <summary>
	/// Cooldown button of the current sequence, forced usable every frame.
	/// </summary>
	protected CDBtnControl m_ActiveButton = null;
		
	void Awake()
	{
		for (int ii = 0; ii < m_Sequences.Count; ii++)
		{
			GameObject go = m_Sequences[ii].Info;
			if (go != null)
			{
				go.SetActive(false);
			}
		}
	}
	
	void Start()
	{
		OnStart();
	}

	void Update()
	{
		OnUpdate();
	}
	
	/// <summary>
	/// Resets all progress state on each start, since the object is reused from a pool.
	/// </summary>
	protected virtual void OnStart()
	{
		m_LastSeqID		= -1;
		m_CurrentSeqID	= -1;
		m_NextSeqID		=  0;
		m_LastHideTime	= -1;
		m_LastShowTime	= -1;
		m_SlowMotionID	= -1;
		m_StartTime		= Time.time;
		m_SoundPlayed	= false;

		m_HideCurrentSequenceDelegate = new EventDelegate(HideCurrentSequence);
		m_WaitNetOpDelegate = new EventDelegate(WaitNetOp);
		
		if (m_UICamera == null) {
			m_UICamera = Utilities.FindWithTag("UICamera").GetComponent<UICamera>();
		}

		if (animator == null) {
			animator = GetComponent<Animator>();
		}

		// Without an Animator and with no first delay, the first sequence shows at once; otherwise
		// OnUpdate shows it after m_FirstDelayTime.
		if (animator == null && m_FirstDelayTime == 0.0f && m_Sequences.Count > 0)
		{
			ShowSequence(m_NextSeqID);
			m_NextSeqID ++;
		}

		if (m_ScenePause) {
			BeginScenePause();
		}

		// Each listed buff is added to the character's buff pool when the story starts.
		for (int ii = 0; ii < m_Buffs.Count; ii ++) {
			BaseBuff buff = m_Buffs[ii];
			CharacterController2D.Instance.GetBuffPool().NewBuff(buff, buff.name);
		}

		// Saved before the mask is narrowed; for example, a story on layer 5 sets the mask to 32,
		// so only layer 5 objects get UI events.
		m_OriginalEventLayer = m_UICamera.eventReceiverMask;
		// only react to ui event in this layer
		m_UICamera.eventReceiverMask = 1 << gameObject.layer;
    }
	
	protected virtual void OnUpdate()
	{
		// Keeps the highlighted cooldown button unlocked, enabled and at full rate every frame, so
		// the player can press it.
		if (m_ActiveButton != null)
		{
			m_ActiveButton.SetLock(false);
			m_ActiveButton.SetEnable(true);
			m_ActiveButton.UpdateRate(1.0f, 1.0f);
		}
		// The story sound plays once, m_SoundDelay seconds after start.
		if (!m_SoundPlayed && Time.time - m_StartTime > m_SoundDelay)
		{
			SoundManager.PlayOnce(m_Sound);
			m_SoundPlayed = true;
		}
		// The story despawns itself when its Animator reaches a state named "End", or at once when
		// it has no Animator and no sequences.
		if ((animator != null && animator.GetCurrentAnimatorStateInfo (0).IsName ("End")) // from animator
			|| (animator == null && m_Sequences.Count == 0)) // from system
		{
			PoolSpawner.DeSpawn(gameObject);
			return;
		}

		// The first sequence shows after the start delay; later ones follow a hide once the hidden
		// sequence's NextDelayTime has passed, measured in scaled time.
		if (m_NextSeqID == 0 && m_Sequences.Count > 0 && Time.time - m_StartTime > m_FirstDelayTime)
		{
			ShowSequence(m_NextSeqID);
			m_NextSeqID ++;
		}
		else if (m_LastHideTime >= 0 && 0 <= m_LastSeqID && m_LastSeqID < m_Sequences.Count)
		{
			Sequence seq = m_Sequences[m_LastSeqID];
			if ((Time.time - m_LastHideTime) > seq.NextDelayTime)
			{
				ShowNextSequence();
			}
		}
		
		if (0 <= m_CurrentSeqID && m_CurrentSeqID < m_Sequences.Count)
		{
			Sequence seq = m_Sequences[m_CurrentSeqID];
			// While the typewriter is still writing, a tap completes the text instead of hiding
			// the sequence.
			bool is_animating = seq.TypewriterText != null && seq.TypewriterText.isActive;
			if (is_animating)
			{
				if (IsAnyWhereClick())
				{
					seq.TypewriterText.Finish();
				}
			}
			else if ((Time.unscaledTime - m_LastShowTime) > seq.MinShowTime)
			{
				// Without a button, any tap hides the sequence after MinShowTime; with a button,
				// only the real button or Return and Space, which send its click or press, move
				// on.
				if (seq.Button == null)
				{
					if (IsAnyWhereClick())
					{
						HideCurrentSequence();
					}
				}
				else if (seq.Button.buttonUI)
				{
					if (IsDebugKeyClick())
					{
						seq.Button.buttonUI.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
					}
				}
				else
				{
					if (IsDebugKeyClick())
					{
						seq.Button.buttonCD.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
		
		// Camera zoom is not applied while the character dashes.
		if (m_IsAnimatingOrthographicSize && !CharacterController2D.Instance.IsDashing())
		{
			RootCamera.Instance().SetOrthographicSize(m_RootCameraOrthographicSize);
		}
		
		if (m_IsAnimatingBlurSize)
		{
			RootCamera.Instance().SetBlurSize(m_RootCameraBlurSize, m_RootCameraBlurSizeOverbright);
		}
		
		if (m_IsAnimatingCameraAnimRootPos)
		{
			RootCamera.Instance().SetRootPosition(m_RootCameraAnimRootPos);
		}

		if (m_IsAnimatingGlobalSpeed)
		{
			SceneManager.Instance.m_GlobalSpeed = m_SceneGlobalSpeed;
		}

		if (m_IsAnimatingGlobalDistance)
		{
			SceneManager.Instance.m_GlobalDistance = m_SceneGlobalDistance;
		}
		if (m_IsAnimatingCharacterPos)
		{
			CharacterController2D.Instance.transform.Translate(m_CharacterPosDelta*Time.deltaTime);
		}

		// The game UI state is applied again every frame from m_GameUIEnable.
		if (UIInterface.Instance != null) {
			UIInterface.Instance.EnableGameUI(m_GameUIEnable);
		}
	}
	
	/// <summary>
	/// Ignores a request for the sequence already shown and any index out of range; the previous
	/// current ID becomes m_LastSeqID.
	/// </summary>
	protected void ShowSequence(int id)
	{
		if (id == m_CurrentSeqID)
		{
			return;
		}
		
		if (0 <= id && id < m_Sequences.Count)
		{
			Sequence seq = m_Sequences[id];
			
			// Controls are looked up again on each show, since hiding clears them.
			seq.Button = InitializeButtonControl(seq.ButtonTag, seq.WaitNetOp);
			seq.Hightlights = InitializeHighlightControls(seq.HightlightTags);
			
			if (seq.Info != null)
			{
				seq.Info.SetActive(true);
			}

			if (seq.FreezeTime)
			{
				// Reuses a slow motion this story started if it is still running, instead of
				// starting another.
				if (m_SlowMotionID == -1 || !SceneManager.Instance.IsInSlowMotion(m_SlowMotionID))
				{
					m_SlowMotionID = SceneManager.Instance.StartSlowMotion(0);
				}
			}
			
			if (seq.Button != null && seq.FingerEffect != null)
			{
				// The finger effect is parented under Info, so it hides along with Info, and is
				// placed over the button, the cooldown button taking precedence.
				GameObject fingerGo = NGUITools.AddChild(seq.Info, seq.FingerEffect);
				if (seq.Button.buttonCD != null)
				{
					fingerGo.transform.position = seq.Button.buttonCD.transform.position;
				}
				else
				{
					fingerGo.transform.position = seq.Button.buttonUI.transform.position;
				}
			}

			SoundManager.PlayNarrator (seq.Narrator);
			m_LastShowTime = Time.unscaledTime;
			m_LastSeqID = m_CurrentSeqID;
			m_CurrentSeqID = id;
		}
	}
	
	/// <summary>
	/// Acts only on the current sequence; it returns the borrowed controls first, then records the
	/// hide time that OnUpdate checks against NextDelayTime.
	/// </summary>
	private void HideSequence(int id)
	{
		if (id != m_CurrentSeqID)
		{
			return;
		}
		
		if (0 <= id && id < m_Sequences.Count)
		{
			Sequence seq = m_Sequences[id];
			
			RestoreButtonControl(seq.Button);
			RestoreHighlightControls(seq.Hightlights);
			seq.Button = null;
			seq.Hightlights = null;
			
			if (seq.Info != null)
			{
				seq.Info.SetActive(false);
			}

			if (seq.FreezeTime)
			{
				SceneManager.Instance.StopSlowMotion(m_SlowMotionID);
				m_SlowMotionID = -1;
			}

			m_LastSeqID = m_CurrentSeqID;
			m_CurrentSeqID = -1;
			m_LastHideTime = Time.time;
			// A zero delay chains straight to the next sequence inside this call.
			if (seq.NextDelayTime == 0)
			{
				ShowNextSequence();
			}
		}
	}
	
	/// <summary>
	/// Returns null when the tag finds no control, or when the control has neither a CDBtnControl
	/// nor a UIButton; a cooldown button wins when both exist.
	/// </summary>
	ButtonControl InitializeButtonControl(StoryControlItem buttonTag, bool waitNetOp)
	{
		GameObject go = StoryManager.Instance.FindControl(buttonTag);
		if (go != null)
		{
			CDBtnControl cdbutton = Utilities.GetComponentInChildren<CDBtnControl>(go);
			UIButton button = Utilities.GetComponentInChildren<UIButton>(go);
			TabButton tabButton = Utilities.GetComponentInChildren<TabButton>(go);
			if (tabButton!=null)
			{
				tabButton.SetActiveLook();
			}
			if (cdbutton || button)
			{
				ButtonControl bc = new ButtonControl();
				bc.go = go;
				bc.original_parent = go.transform.parent;

				// Moving the control to the story's layer lets it pass the narrowed UI camera
				// mask.
				Utilities.SetLayerAll(go, gameObject.layer);
				go.transform.parent = transform;
				// refresh ordering
				go.SetActive(false);
				go.SetActive(true);
				
				if (cdbutton != null)
				{
					// With waitNetOp the press only arms the waiting block; otherwise it hides the
					// sequence directly.
					if (waitNetOp) {
						cdbutton.onPressDown.Add(WaitNetOpCB);
					} else {
						cdbutton.onPressDown.Add(HideCurrentSequenceCB);
					}

					bc.buttonCD = cdbutton;
					// m_ActiveButton is set only for cooldown buttons.
					m_ActiveButton = cdbutton;
				}
				else
				{
					if (waitNetOp) {
						button.onClick.Add(m_WaitNetOpDelegate);
					} else { 
						button.onClick.Add(m_HideCurrentSequenceDelegate);
					}

					bc.buttonUI = button;
				}
				return bc;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Controls whose tag finds nothing are skipped; the tags list must not be null.
	/// </summary>
	List<HighlightControl> InitializeHighlightControls(List<StoryControlItem> tags)
	{
		List<HighlightControl> list = new List<HighlightControl>();
		foreach (StoryControlItem tag in tags)
		{
			GameObject go = StoryManager.Instance.FindControl(tag);
			if (go != null)
			{
				HighlightControl hc = new HighlightControl();
				hc.go = go;
				hc.original_parent = go.transform.parent;
				
				Utilities.SetLayerAll(go, gameObject.layer);
				go.transform.parent = transform;
				// refresh ordering
				go.SetActive(false);
				go.SetActive(true);
				
				list.Add(hc);
			}
		}
		return list;
	}
	
	void RestoreButtonControl(ButtonControl button)
	{
		if (button != null)
		{
			GameObject go = button.go;
			// The layer is taken from the original parent, not from the layer the control had
			// before it was borrowed.
			Utilities.SetLayerAll(go, button.original_parent.gameObject.layer);
			go.transform.parent = button.original_parent;
			// refresh ordering
			go.SetActive(false);
			go.SetActive(true);

			m_ActiveButton = null;
			// Both callbacks are removed, since which one was added is not recorded.
			if (button.buttonCD)
			{
				button.buttonCD.onPressDown.Remove(HideCurrentSequenceCB);
				button.buttonCD.onPressDown.Remove(WaitNetOpCB);
			}
			else
			{
				button.buttonUI.onClick.Remove(m_HideCurrentSequenceDelegate);
				button.buttonUI.onClick.Remove(m_WaitNetOpDelegate);
			}
		}
	}
	
	void RestoreHighlightControls(List<HighlightControl> list)
	{
		foreach (HighlightControl hc in list)
		{
			GameObject go = hc.go;
			Utilities.SetLayerAll(go, hc.original_parent.gameObject.layer);
			go.transform.parent = hc.original_parent;
			// refresh ordering
			go.SetActive(false);
			go.SetActive(true);
		}
	}
	
	/// <summary>
	/// Any active input blocker suppresses taps; otherwise a left mouse press, the start of a
	/// single-finger touch, or Return or Space counts.
	/// </summary>
	bool IsAnyWhereClick()
	{
		if (StoryManager.Instance.IsAnyInputBlockerActive())
		{
			return false;
		}
		return (IsDebugKeyClick() || Input.GetMouseButtonDown(0) || (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began));
	}
	bool IsDebugKeyClick()
	{
		if (StoryManager.Instance.IsAnyInputBlockerActive())
		{
			return false;
		}
		return (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space));
	}
	
	void HideCurrentSequence()
	{
		// Without an Animator, hiding the last sequence ends the whole story; OnDeSpawn then hides
		// it.
		if (animator == null && m_CurrentSeqID == m_Sequences.Count-1)
		{
			PoolSpawner.DeSpawn(gameObject);
		} 
		else
		{
			HideSequence(m_CurrentSeqID);
		}
	}

	void HideCurrentSequenceCB(GameObject go)
	{
		HideCurrentSequence();
	}

	void WaitNetOp()
	{
		// Replaces any earlier success callback, so the sequence hides once all waiting operations
		// succeed.
		StoryManager.Instance.m_WaitingBlock.OnAllOperationSuc = new EventDelegate (HideCurrentSequence);
	}

	void WaitNetOpCB(GameObject go)
	{
		WaitNetOp();
	}
	
	/// <summary>
	/// Clearing m_LastHideTime keeps OnUpdate from advancing again for the same hide.
	/// </summary>
	protected void ShowNextSequence()
	{
		if (animator != null) {
			animator.SetTrigger("Next");
		} 
		else 
		{
			ShowSequence(m_NextSeqID);
			m_NextSeqID ++;
		}
		m_LastHideTime = -1;
	}
	
	void BeginScenePause()
	{
		SceneManager.Instance.Pause = true;
	}
	
	void EndScenePause()
	{
		SceneManager.Instance.Pause = false;
	}
	
	void RespawnCharacter()
	{
		CharacterController2D.Instance.ResetAlive(true, 1.0f);
	}
	
	void ShowSummaryWindow()
	{
		UIInterface.Instance.ShowSummaryWindow();
	}
	
	/// <summary>
	/// Undoes the start: ends the scene pause if this story set it, notifies listeners, hides the
	/// current sequence to return borrowed controls, restores the camera mask, then leaves the
	/// manager's queue so the next story can spawn.
	/// </summary>
	void OnDeSpawn()
	{
		if (m_ScenePause)
		{
			EndScenePause();
		}
		
		if (OnStoryDeSpawnEvent != null)
		{
			OnStoryDeSpawnEvent(this);
		}

		HideSequence(m_CurrentSeqID);
		//restore layer of UICamara
		m_UICamera.eventReceiverMask = m_OriginalEventLayer;
		StoryManager.Instance.OnStoryDeSpawn(this);
	}
}
