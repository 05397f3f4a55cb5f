/*
 * Runs one play session as a scene-wide singleton: OnAwake resets state, creates the shared
 * SceneLayerContext and spawns the first level from the virtual NextCandidate. Each unpaused
 * frame, Update starts the entrance story and music once, and LateUpdate advances the shared
 * m_GlobalDistance, adds score, checks the end condition and resolves slow motion; LUT selection
 * runs even while paused. Ending a level spawns a transition effect whose OnTransits callback
 * spawns the candidate picked at end time and resets the distance. PreWarm and EndPreWarm bracket
 * a paused distance sweep, and slow motion is a list of timed requests whose smallest scale wins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using IxvaZo;

[AddComponentMenu("")]
public class SceneManager : MonoBehaviour
{
	public delegate void EventPreWarmProgress(float progress);

	[HideInInspector]
	// the equal time value for all scene layer
	public float m_GlobalDistance = 0;
	[HideInInspector]
	public float m_GlobalSpeed = 1;

	[HideInInspector]
	public bool m_Pause = false;

	[HideInInspector]
	public SceneLevel	m_SceneLevel;
	/// <summary>
	/// Set by SpawnNewLevel from GetSceneLevelKey; the NumericalData lookups for AI and carriage
	/// data use it.
	/// </summary>
	[HideInInspector]	// for ND Metrics,
	public string	m_SceneLevelKey;

	[HideInInspector]
	public float		m_DefaultTimeScale = 1.0f;
	
	[HideInInspector]
	public bool		m_DisablingPoolableAnchorAfterBossDead = false;

	[HideInInspector]
	public float		m_StartTime = 0;

	[HideInInspector]
	public SceneMode	currentGameMode;
	
	public int			m_SimpleAISpawnCount = 0;
	public int			m_SimpleAIDeSpawnCount = 0;
	public int			m_BossAISpawnCount = 0;
	public int			m_BossAIKillCount = 0;
	public int			m_BreakAttackCount = 0;
	public float		m_TotalScore = 0;
	
	public float		m_TotalCoins = 0;
	public float		m_TotalDiamonds = 0;
	/// <summary>
	/// Unlike m_GlobalDistance, this keeps accumulating across level transitions until Initialize
	/// clears it.
	/// </summary>
	public float		m_TotalDistance = 0;
	
	public int			m_LevelPassCount = 0;
	public SceneTransition	m_TransitionEffect = null;
	public float			m_BGMTransitionTime = 1.0f;

	public float		m_ScorePerDistance = 1;
	public float		m_BGMVolume = 1.0f;
	
	public List<int>	m_ChestIDList;

	private EventPreWarmProgress	m_OnPreWarmProgress;

	/// <summary>
	/// Guards OnInvokeEndLevel so the end condition, which stays true frame after frame, starts
	/// only one transition; OnLevelDidTransited clears it.
	/// </summary>
	bool	m_InvokeEndLevelTrigger = false;

	/// <summary>
	/// Picked when the level end is invoked and spawned only once the transition effect calls back.
	/// </summary>
	IndirectReference	m_NextCandidate;

	public static float	MinBlockWidth
	{
		get { return 10; }
	}

	// slow motion
	struct SlowMotion
	{
		public int	ID;
		/// <summary>
		/// Seconds of Time.unscaledTime, so a request's duration is not stretched by the slow
		/// motion itself.
		/// </summary>
		public float	StartTime;
		public float	DurationTime;
		public float	Scale;
		public bool	HighPriority;
	};
	
	private List<SlowMotion>	m_SlowMotionList;
	/// <summary>
	/// Last issued ID; IDs start at 1 after OnAwake, which leaves -1 free as the failure value.
	/// </summary>
	private int				m_SlowMotionIDCount = 0;
	
	NumericalData	m_NumericalData = null;

	bool m_EntranceStorySpawned = false;

	bool m_EnableSlowMotion = true;

	bool m_EntranceCompleted = false;

	AudioItem m_LastBackgroundSound;

	/// <summary>
	/// Holds the instance that ran OnAwake most recently.
	/// </summary>
	public static SceneManager		Instance
	{
		get { return manager; }
	}

	// Use this for initialization
	void	Awake ()
	{
		OnAwake();
	}

	protected virtual void Update()
	{
		if (!Pause)
		{
			PlayEntrance();

			if (CanQuickEndLevel())
			{
				// Marks the dev shortcut before ending; the next SpawnNewLevel clears it again.
				m_DisablingPoolableAnchorAfterBossDead = true;
				OnInvokeEndLevel();
			}
		}
	}

	// a single touch at the top left corner ends the level in dev mode
	protected bool CanQuickEndLevel()
	{
		if (RuntimeGlobalVariables.IsDevModeEnable && Input.touchCount == 1)
		{
			Touch	touch = Input.GetTouch(0);
			// Touch coordinates have their origin at the bottom left, hence the comparison with
			// Screen.height - 100; requiring TouchPhase.Began makes a held finger trigger only
			// once.
			if (touch.phase == TouchPhase.Began && touch.position.x < 100 && touch.position.y > Screen.height - 100)
				return true;
		}

		return false;
	}

	// Update is called once per frame
	void LateUpdate()
	{
		if (!Pause)
		{
			// update global distance
			float	delta = Utilities.CalcuateLayerDelta(1.0f, 0);
			// The same delta feeds the per-level distance, the run total and, while the player is
			// alive, the score.
			m_GlobalDistance += delta;
			m_TotalDistance	+= delta;
			
			Shader.SetGlobalFloat("_GlobalDistance", m_GlobalDistance);
			
			// update score
			if (CharacterController2D.Instance.IsAlived())
				m_TotalScore += delta * m_ScorePerDistance;
			
			// check level end
			if (CanInvokeEndLevel())
				OnInvokeEndLevel();

			UpdateSlowMotion();
		}

		// Outside the pause check, so the colour grading still follows the level during pre-warm
		// and while paused.
		SetLevelLUT();
	}

	void OnApplicationPause(bool pause)
	{
		if (pause)
			UIInterface.Instance.ShowPauseWindow();
	}

	/// <summary>
	/// No points or an inactive level give the default LUT; one point, or a distance before the
	/// first point, gives the first LUT. Otherwise each point below the distance, in list order,
	/// calls SetLUT if it is the last point or BlendLUT toward the next one. Example with points at
	/// 100, 300 and 600 and distance 200: only index 0 qualifies, t = (200 - 100) / (300 - 100) =
	/// 0.5. At 700, indexes 0 and 1 blend with t of 3 and about 1.33 before index 2 calls SetLUT
	/// last.
	/// </summary>
	protected void SetLevelLUT()
	{
		int count = m_SceneLevel.m_LUTPoints.Count;
		
		LUTManager.Instance.SetOverrideMaterial(m_SceneLevel.m_OptimizeAtlas);
		
		if (count == 0 || !m_SceneLevel.gameObject.activeSelf)
			LUTManager.Instance.SetDefaultLUT();
		else if (count == 1 || m_GlobalDistance < m_SceneLevel.m_LUTPoints[0].Distance)
			LUTManager.Instance.SetLUT(m_SceneLevel.m_LUTPoints[0].LUT);
		else
		{
			for (int i = 0; i < count; i++)
			{
				if (m_SceneLevel.m_LUTPoints[i].Distance < m_GlobalDistance)
				{
					if (i == count - 1)
						LUTManager.Instance.SetLUT(m_SceneLevel.m_LUTPoints[i].LUT);
					else
					{
						float	t = (m_GlobalDistance - m_SceneLevel.m_LUTPoints[i].Distance) / (m_SceneLevel.m_LUTPoints[i + 1].Distance - m_SceneLevel.m_LUTPoints[i].Distance);
						
						LUTManager.Instance.BlendLUT(m_SceneLevel.m_LUTPoints[i].LUT, m_SceneLevel.m_LUTPoints[i + 1].LUT, t);
					}
				}
			}
		}
	}

	protected void PlayEntrance()
	{
		// Runs once per load, because only OnAwake clears the flag; later levels get their music
		// from OnLevelDidTransited instead.
		if (!m_EntranceStorySpawned)
		{
			StoryManager.Instance.Spawn(m_SceneLevel.m_EntranceStory).OnStoryDeSpawnEvent = OnEntranceStoryDeSpawn;
			NewBackgroundSound(m_SceneLevel.m_BGMPath, m_SceneLevel.m_BGMVolume);
			m_EntranceStorySpawned = true;
		}
	}

	// Ref:OnInvokeEndLevel
	protected virtual void OnLevelDidTransited()
	{
		// Incremented before SpawnNewLevel so the new level's key, which SceneManagerInfinite
		// derives from this count, describes the new level. Infinite mode shows the countdown on
		// every transition, while the first level gets its countdown from OnEntranceStoryDeSpawn.
		m_LevelPassCount++;
	
		SpawnNewLevel(m_NextCandidate);
		NewBackgroundSound(m_SceneLevel.m_BGMPath, m_SceneLevel.m_BGMVolume);
		
		// Zeroed after the spawn so the new level's LUT points and end distance are measured from
		// its start.
		m_GlobalDistance = 0;
		m_InvokeEndLevelTrigger = false;

		// if needs count donw, do it
		if (this is SceneManagerInfinite && m_SceneLevel.m_CountDownTime > 0)
			UIInterface.Instance.ShowCountDown(m_SceneLevel.m_CountDownTime, OnCountDownComplete);
	}

	protected void OnEntranceStoryDeSpawn(Story story)
	{
		m_EntranceCompleted = true;
		UIInterface.Instance.OnEntranceComplete();

		if (m_SceneLevel.m_CountDownTime > 0)
			UIInterface.Instance.ShowCountDown(m_SceneLevel.m_CountDownTime, OnCountDownComplete);
	}

	void OnCountDownComplete()
	{
		UIInterface.Instance.ShowTimesUp(false);
	}

	// singleton Instance
	private static	SceneManager	manager;
	
	// virtual: get next candidate of scene level
	protected virtual IndirectReference	NextCandidate()
	{
		// SpawnNewLevel dereferences the result, so OnAwake depends on a subclass overriding this
		// with a non-null level.
		return null;
	}

	// initializer of game objects
	protected virtual void	OnAwake()
	{
		manager = this;
		m_InvokeEndLevelTrigger = false;
		m_SlowMotionIDCount = 0;
		m_EntranceStorySpawned = false;
		m_EntranceCompleted = false;
		m_EnableSlowMotion = true;

		m_SlowMotionList = new List<SlowMotion>();
		
		m_NumericalData = GetComponent<NumericalData>();
		
		// Replaced on every OnAwake, before the first level is spawned.
		SceneLayerContext.Instance = new SceneLayerContextObj();
		
		Initialize();

		SpawnNewLevel(NextCandidate());
	}
	
	// exporting actions
	public virtual void OnInvokeEndLevel()
	{
		if (!m_InvokeEndLevelTrigger)
		{
			if (m_TransitionEffect != null)
			{
				GameObject	go = PoolSpawner.Spawn(m_TransitionEffect.gameObject);
				go.GetComponent<SceneTransition>().OnTransits = OnLevelDidTransited;
				// Chosen now, while m_SceneLevel is still the ending level, because NextCandidate
				// may pick from that level's NextLevel list.
				m_NextCandidate = NextCandidate();
			}

			m_InvokeEndLevelTrigger = true;
		}
	}
	
	public virtual bool CanInvokeEndLevel()
	{
		// A level-supplied delegate fully replaces the default rule.
		if (m_SceneLevel.OnCanInvokeLevelEnd != null)
			return m_SceneLevel.OnCanInvokeLevelEnd();

		// Example: with LevelEndDistance 950, five simple AIs spawned and five despawned, distance
		// 951 gives true; one AI still out keeps the level running.
		return m_SimpleAIDeSpawnCount >= m_SimpleAISpawnCount && m_GlobalDistance > m_SceneLevel.LevelEndDistance;
	}

	// for ND Metrics
	protected virtual string	GetSceneLevelKey()
	{
		return Utilities.GetGenericLevelName(m_SceneLevel.name);
	}
	
	// query
	public virtual bool IsExiting()
	{
		return false;
	}

	protected void	UpdateSlowMotion()
	{
		// Starts from m_DefaultTimeScale, so requested scales above it have no effect.
		float	mindScale = m_DefaultTimeScale;
		for (int i = 0; i < m_SlowMotionList.Count;)
		{
			// Expired requests are removed in place, and the index advances only when an entry
			// stays.
			if (Time.unscaledTime - m_SlowMotionList[i].StartTime > m_SlowMotionList[i].DurationTime)
				m_SlowMotionList.RemoveAt(i);
			else
			{
				mindScale = Mathf.Min(mindScale, m_SlowMotionList[i].Scale);
				i++;
			}
		}
		
		if (mindScale != Time.timeScale)
		{
			Time.timeScale = mindScale;
			// The physics step follows the scale as timeScale / TargetFPS, floored at 0.0016 s:
			// scale 0.2 at 60 FPS gives about 0.0033, and scale 0.05 gives 0.00083, which is
			// raised to 0.0016. A zero scale leaves the step unchanged.
			if (Time.timeScale > 0)
				Time.fixedDeltaTime = Mathf.Max(0.0016f, Time.timeScale * (1.0f / ScreenResolution.Instance.TargetFPS));
		}
	}
	
	/// <summary>
	/// Returns a new ID counting up from 1, or -1 when slow motion is disabled and the request is
	/// not high priority, or when the duration is not positive.
	/// </summary>
	public int	StartSlowMotion(float duration, float timescale, bool highPriority = false)	// -1 for fail
	{
		if (m_EnableSlowMotion || highPriority)
		{
			if (duration > 0)
			{
				m_SlowMotionIDCount++;
				
				SlowMotion	slowmotion = new SlowMotion();
				
				slowmotion.ID = m_SlowMotionIDCount;
				slowmotion.DurationTime = duration;
				slowmotion.Scale = timescale;
				slowmotion.StartTime = Time.unscaledTime;
				slowmotion.HighPriority = highPriority;
				m_SlowMotionList.Add(slowmotion);
				
				return m_SlowMotionIDCount;
			}
		}

		return -1;
	}
	
	public int StartSlowMotion(float timescale)
	{
		// A 1e8-second high-priority request lasts until stopped and bypasses
		// EnableSlowMotion(false).
		return StartSlowMotion(1e8f, timescale, true);
	}
	
	public void StopSlowMotion(int id)
	{
		for (int i = 0; i < m_SlowMotionList.Count; i++)
		{
			if (m_SlowMotionList[i].ID == id)
				m_SlowMotionList.RemoveAt(i);
		}
	}
	
	// if stopHighPriority set to true, high priority ones will be stopped, too
	public void StopAllSlowMotion(bool stopHighPriority = false)
	{
		if (stopHighPriority)
			m_SlowMotionList.Clear();
		else
		{
			for (int i = 0; i < m_SlowMotionList.Count;)
			{
				if (!m_SlowMotionList[i].HighPriority)
					m_SlowMotionList.RemoveAt(i);
				else
					i++;
			}
		}
	}
	
	public bool IsInSlowMotion()
	{
		return m_SlowMotionList.Count > 0;
	}
	
	public void EnableSlowMotion(bool enable)
	{
		m_EnableSlowMotion = enable;
		// Disabling drops normal requests but keeps high-priority ones, which StartSlowMotion also
		// still accepts.
		if (!m_EnableSlowMotion)
			StopAllSlowMotion();
	}
	
	public bool IsInSlowMotion(int id)
	{
		for (int i = 0; i < m_SlowMotionList.Count; i++)
		{
			if (m_SlowMotionList[i].ID == id)
				return true;
		}
		
		return false;
	}
	
	// get the corresponding base AI data
	public NumericalData.BaseAIData GetBaseAIData(BaseAI ai)
	{
		// Looks up data by m_SceneLevelKey; returns null when there is no NumericalData component
		// or no entry for that key.
		if (m_SceneLevel != null && m_NumericalData != null)
		{
			NumericalData.LevelData levelData = m_NumericalData.GetLevelData(m_SceneLevelKey);
			if (levelData != null)
				return levelData.GetBaseAIData(ai);
		}
		
		return null;
	}
	
	public float[]	GetStarRatingData()
	{
		if (m_NumericalData != null)
			return m_NumericalData.GetStarRatingData();
		
		return null;
	}

	public void InitializeLevelMaCheData(GharryController2D mache)
	{
		if (m_SceneLevel != null && m_NumericalData != null)
		{
			NumericalData.LevelMaCheData levelMachedata	= m_NumericalData.GetLevelMaCheData(m_SceneLevelKey);
			if (levelMachedata != null)
			{
				// Both maximum and current life take the level value, so the carriage starts at
				// full health; with no entry, the existing values stay.
				mache.m_BattleData.LifeMax	= mache.m_BattleData.LifeCur	= levelMachedata.life;
			}
		}
	}

	public float	GetElementDamageData(int caster, int target)
	{
		if (m_NumericalData != null)
			return m_NumericalData.GetElementDamageData(caster, target);
		
		return 0;
	}

	/// <summary>
	/// Keys by the generic level name rather than m_SceneLevelKey, so infinite mode's numeric keys
	/// do not apply here.
	/// </summary>
	public NumericalData.LevelDropData	GetLevelDropData()
	{
		if (m_NumericalData != null)
			return m_NumericalData.GetLevelDropData( Utilities.GetGenericLevelName(m_SceneLevel.name) );

		return null;
	}

	public void PreWarm(EventPreWarmProgress callback)
	{
		// Pausing stops LateUpdate from advancing distance, so DoPreWarm alone drives
		// m_GlobalDistance.
		m_Pause = true;
		m_OnPreWarmProgress = callback;
		
		SoundManager.Enable(false);
		UIInterface.Instance.ShowGameUI(false);
		StartCoroutine(DoPreWarm());
	}
	
	private IEnumerator DoPreWarm()
	{
		// Example: DistanceLength 1000 and PreWarmStep 10 give 100 frames reporting 0, 0.01 and so
		// on up to 0.99; progress is capped at 0.999, so 1 is reported only after ReserveSkills.
		float	totalSteps = m_SceneLevel.DistanceLength / m_SceneLevel.PreWarmStep;
		float	currentStep = 0;
		
		for (float d = 0; d < m_SceneLevel.DistanceLength; d += m_SceneLevel.PreWarmStep)
		{
			m_GlobalDistance = d;
			
			if (m_OnPreWarmProgress != null)
				m_OnPreWarmProgress(Mathf.Min(currentStep / totalSteps, 0.999f));
			
			currentStep += 1;
			
			yield return null;
		}
		
		CharacterController2D.Instance.ReserveSkills();
		
		m_GlobalDistance = 0;
		
		if (m_OnPreWarmProgress != null)
			m_OnPreWarmProgress(1);
	}
	
	public void EndPreWarm()
	{
		// Order matters: Initialize clears counters and score gathered during the sweep, then the
		// time scale is restored and pooled AI and props are moved away before the entrance
		// starts.
		m_SceneLevel.BroadcastMessage("OnPreWarmEnd", SendMessageOptions.DontRequireReceiver);
		
		m_Pause = false;
		
		Initialize();
		
		Time.timeScale = m_DefaultTimeScale;
		
		SoundManager.Enable(true);
		
		CleanupObjects();
		PlayEntrance();
		
		UIInterface.Instance.ShowGameUI(true);
	}
	
	public bool IsPlaying()
	{
		return m_EntranceStorySpawned;
	}
	
	public bool IsEntranceCompleted()
	{
		return m_EntranceCompleted;
	}
	
	/// pause
	public bool Pause
	{
		get { return m_Pause; }
		set { m_Pause = value; }
	}

	public void KillAll(BaseAttack attack)
	{
		// if attack is null, use the default attack
		if (attack == null)
		{
			// The player's first skill acts as the attacker, with the player set as its caster.
			attack = CharacterController2D.Instance.m_Skills[0].GetComponent<BaseAttack>();
			attack.m_Caster = CharacterController2D.Instance;
		}

		int	count = PoolSpawner.DefaultRoot.transform.childCount;
		for (int i = 0; i < count; i++)
		{
			Transform	t = PoolSpawner.DefaultRoot.transform.GetChild(i);
			BaseAI		ai = t.GetComponent<BaseAI>();
			// Only living AIs under the pool root are killed; other children are skipped.
			if (ai != null && ai.IsAlived())
				ai.Kill(attack);
		}
	}

	/// Set background sound, no playing condition judment
	public void NewBackgroundSound(string path, float volume, float overrideTransitionTime = -1)
	{
		// With music switched off, this returns before touching the current track.
		if (IxvaZo.SystemSetting.Ins.MusicOnOff == false) { return; }
		
		AudioItem item = new AudioItem();
		if (!string.IsNullOrEmpty(path))
		{
			item.clip = Resources.Load(path) as AudioClip;

			// Resources are tried first, then the bundle with an .mp3 suffix.
			if(item.clip == null) item.clip = IndirectReference.LoadFromBundle(path + ".mp3") as AudioClip;

			item.volume = volume;
		}
		
		// A null or empty path leaves the clip unset, which differs from any playing clip, so the
		// current track fades out; calling again with the same clip does not restart it.
		if (item.clip != m_LastBackgroundSound.clip)
		{
			// A negative override means m_BGMTransitionTime is used.
			float	transitionTime = overrideTransitionTime >= 0 ? overrideTransitionTime : m_BGMTransitionTime;
			SoundManager.StopLoop(m_LastBackgroundSound, transitionTime);
			SoundManager.PlayLoop(item, transitionTime, true);
			m_LastBackgroundSound = item;
		}
	}

	/// <summary>
	/// Instantiates the prefab and renames the copy to the prefab's name, dropping Unity's (Clone)
	/// suffix, so name-based keys and drop lookups match. It then clears the boss-dead flag,
	/// computes m_SceneLevelKey and reserves the level's poolables.
	/// </summary>
	private void		SpawnNewLevel(IndirectReference prefab)
	{
		m_SceneLevel = prefab.gameObject.GetComponent<SceneLevel>();
		
		// spawn the scene by instantiation
		m_SceneLevel = (Instantiate(prefab.gameObject) as GameObject).GetComponent<SceneLevel>();
		
		// bind the name
		m_SceneLevel.name = prefab.gameObject.name;
		
		// reset the disabling flag
		m_DisablingPoolableAnchorAfterBossDead = false;
		
		// for diagnosis query
		m_SceneLevelKey = GetSceneLevelKey();

		// Reserving pool spawns
		m_SceneLevel.ReservedPoolables();
	}

	private void		CleanupObjects()
	{
		// Pooled AI and props are moved to y -10 rather than despawned.
		int count = PoolSpawner.DefaultRoot.transform.childCount;
		for (int i = 0; i < count; i++)
		{
			Transform	t = PoolSpawner.DefaultRoot.transform.GetChild(i);
			if (t.GetComponent<BaseAI>() != null || t.GetComponent<BaseProp>() != null)
			{
				Vector3	pos = t.position;
				pos.y = -10;
				t.position = pos;
			}
		}
	}

	/// <summary>
	/// Clears the run's counters and score and sets the start time to now; the fresh AudioItem
	/// makes the next NewBackgroundSound with a clip count as a change.
	/// </summary>
	private void		Initialize()
	{
		m_SimpleAISpawnCount = 0;
		m_SimpleAIDeSpawnCount = 0;
		m_BossAISpawnCount = 0;
		m_BossAIKillCount = 0;
		m_BreakAttackCount = 0;
		m_TotalScore = 0;
		m_TotalCoins = 0;
		m_TotalDiamonds = 0;
		m_TotalDistance = 0;
		m_StartTime = Time.time;
		m_LastBackgroundSound = new AudioItem();
		m_ChestIDList.Clear();
	}
}
