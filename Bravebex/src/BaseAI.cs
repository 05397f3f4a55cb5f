/*
 * Drives a side-scrolling enemy that is spawned from a pool, moves left with the ground layer, and
 * is returned to the pool when it dies or leaves the world. Each start restores the inspector drop
 * list, reloads per-level tuning data when the level key changes, and resets entrance state, so a
 * reused instance behaves like a fresh one. Each frame, OnUpdate handles reparenting, scene-exit
 * kills, the one-time entrance and a throttled think step that subclasses override. OnDie spawns
 * fragments, soul and chest effects and drops before the base class handles the death. Kill forces
 * death and may pass a null attack, which skips all death effects.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu("")]
public class BaseAI : SkillCaster
{
	/// <summary>
	/// Audio played on death, on entrance, and from animation sound events whose string is
	/// "PrepareSound" or "RunningSound".
	/// </summary>
	[Serializable]
	public class SoundFX
	{
		public AudioItem Die;
		public AudioItem Entrance;
		public AudioItem PrepareSound;
		public AudioItem RunningSound;
	}
	
	public enum FlyMode
	{
		eNone = 0,
		eFixedHeight,
		eRandomHeight
	}
	
	public string m_TypeName = "";
	
	/// <summary>
	/// eNone snaps the AI to the ground at start unless that is disabled; the other modes place it
	/// at a height above the scene's road height.
	/// </summary>
	public FlyMode m_FlyMode = FlyMode.eNone;
	public float m_MoveSpeed = 0.1f;
	public float m_FlyingHeight = 1.0f;
	public float m_FlyingHeightMin = 0.8f;
	public float m_FlyingHeightMax = 1.5f;
	/// <summary>
	/// World x below which the entrance fires once per life; the AI moves toward lower x.
	/// </summary>
	public float m_EntrancePosition = 10.0f;
	
	public FragmentTrack m_Fragments = null;
	public Vector3 m_FragmentsOffset = Vector3.zero;
	public GameObject m_MainBody = null;
	public GameObject m_BreakAimEffect = null;
	public SoulEffect m_SoulEffect = null;
	/// <summary>
	/// A value of 1 or more spawns that many souls, truncated, so 2.7 gives 2; a value below 1 is
	/// the chance of one soul, so 0.3 gives 30%.
	/// </summary>
	public float m_SoulEffectCount = 0.0f;
	public SoulEffect m_ChestEffect = null;
	
	public bool m_DisableInitialOnGround = false;
	
	/// <summary>
	/// Matched by the exact runtime type of the attack, not by instance, so a subclass of a listed
	/// attack type is not immune.
	/// </summary>
	public List<BaseAttack> m_ImmuneAttacks = new List<BaseAttack>();
	
	[Serializable]
	public class DropData
	{
		public GameObject prop;
		/// <summary>
		/// Percent chance, checked against a roll of 0 to 99 in DropProps.
		/// </summary>
		public int probability = 50;
		public int minNum = 1;
		/// <summary>
		/// Inclusive upper bound on the number dropped.
		/// </summary>
		public int maxNum  = 1;
	}

	public List<DropData> m_DropProps = new List<DropData>();
	public SoundFX m_SoundFX = null;

	/// <summary>
	/// The AI's own speed passed to the layer movement; reset to m_MoveSpeed at each start.
	/// </summary>
	protected float m_RelativeSpeed = 0.0f;
	protected float m_EntranceTime = 0.0f;
	
	/// <summary>
	/// Seconds between think steps, so OnThink or OnDeadThink runs at most about ten times per
	/// second.
	/// </summary>
	private float m_ThinkInterval = 0.1f;
	private float m_LastThinkTime = 0;
	
	private NumericalData.BaseAIData m_BaseAIData = null;
	/// <summary>
	/// Level key seen at the last start, so per-level data is fetched only when the level changes.
	/// </summary>
	private string m_LastLevelKey = "";

	private bool m_EntranceTriggered  = false;
	/// <summary>
	/// Runtime override of ground snapping, cleared when the AI leaves the world so the next pooled
	/// use starts from the inspector value.
	/// </summary>
	private bool m_DisableInitialOnGroundRuntime = false;

	/// <summary>
	/// Copy of the inspector drop list taken once in OnAwake; OnStart restores m_DropProps from it.
	/// </summary>
	private List<DropData> m_InitialDropProps = null;

	/// <summary>
	/// Example: eRandomHeight with min 0.8, max 1.5 and road height 2 gives a y between 2.8 and
	/// 3.5; x and z are kept.
	/// </summary>
	public void InitializePosition()
	{
		if (!IsDisableInitialOnGround() && m_FlyMode == FlyMode.eNone)
		{
			SnapToGround();
		}
		if (m_FlyMode != FlyMode.eNone)
		{
			Vector3 pos = transform.position;
			if (m_FlyMode == FlyMode.eRandomHeight)
			{
				pos.y = UnityEngine.Random.Range(m_FlyingHeightMin, m_FlyingHeightMax) 
					+ SceneManager.Instance.m_SceneLevel.RoadHeight;
			}
			else
			{
				pos.y = m_FlyingHeight + SceneManager.Instance.m_SceneLevel.RoadHeight;
			}
			transform.position = pos;
		}
	}
	
	bool IsDisableInitialOnGround()
	{
		return (m_DisableInitialOnGround || m_DisableInitialOnGroundRuntime);
	}

	protected override void OnAwake()
	{
		m_InitialDropProps = new List<DropData>(m_DropProps);
		base.OnAwake();
	}
	
	protected override void OnStart()
	{
		base.OnStart();
		// Tuning data is kept across pooled reuses and looked up again only when the scene level
		// key differs.
		if (SceneManager.Instance.m_SceneLevelKey != m_LastLevelKey)
		{
			m_LastLevelKey = SceneManager.Instance.m_SceneLevelKey;
			m_BaseAIData = SceneManager.Instance.GetBaseAIData(this);
		}
		// Restoring the list undoes any drop entries added or removed during the previous life,
		// and happens before the level data is applied.
		m_DropProps.Clear ();
		m_DropProps.AddRange (m_InitialDropProps);
		if (m_BaseAIData != null)
		{
			m_BaseAIData.InitializeBaseAIParams(this);
		}
		if (m_BreakAimEffect != null)
		{
			m_BreakAimEffect.SetActive(false);
		}
		m_EntranceTriggered = false;
		m_RelativeSpeed = m_MoveSpeed;
	}
	
	protected override void OnUpdate()
	{
		if (transform.parent != PoolSpawner.DefaultRoot)
		{
			// NGUI bug: whenever there is a script with a new method (such as Awake/Start/Update), while this object 
			// is not a rootobject, this clone of the prefab gets added to the rootobject directly. To get arond this,
			// we dont parent the AI to Story in the Inspector. We only initialize it's parent to Story's parent at the
			// time of Spawn.
			transform.parent = PoolSpawner.DefaultRoot;
		}
		// Alive AIs are killed with no attack while the scene exits, so no fragments, souls or
		// drops are produced.
		if (SceneManager.Instance.IsExiting() && IsAlived())
		{
			Kill(null);
		}
		if (!m_EntranceTriggered)
		{
			// Fires once per life; m_EntranceTriggered is cleared in OnStart.
			if (transform.position.x < m_EntrancePosition)
			{
				OnEntrance();
				m_EntranceTriggered = true;
			}
		}
		BreakTrigger.Instance.OnTriggerTest(this);
		// Uses Time.time, so the interval follows the scene's time scale.
		if (Time.time - m_LastThinkTime > m_ThinkInterval)
		{
			m_LastThinkTime = Time.time;
			// A dead AI keeps getting OnDeadThink until it is despawned.
			if (IsAlived())
			{
				OnThink();
			}
			else
			{
				OnDeadThink();
			}
		}
		base.OnUpdate();
	}
	
	protected override void OnMove()
	{
		// A dead AI passes 0 as its own speed, so only the ground layer's speed moves it; the
		// result is subtracted from x, moving the AI left.
		float delta = Utilities.CalcuateLayerDelta(SceneManager.Instance.m_SceneLevel.GroundLayerSpeed(), 
													IsAlived() ? m_RelativeSpeed : 0.0f);
		transform.position += new Vector3(-delta, 0);
	}
	
	protected override void OnLateUpdate()
	{
		// IsOutOfWorld is also true for any dead AI, so by default the AI is despawned in the late
		// update after it dies.
		if (IsOutOfWorld())
		{
			OnOutOfWorld();
		}
	}
	
	protected override bool OnDie(BaseAttack attack)
	{
		// A null attack, as passed by Kill during scene exit, skips every effect and goes straight
		// to the base death handling.
		if (attack != null)
		{
			if (m_Fragments != null)
			{
				GameObject go = PoolSpawner.Spawn(m_Fragments.gameObject, transform.position + m_FragmentsOffset, Quaternion.identity, null);
				FragmentTrack fragment = go.GetComponent<FragmentTrack>();
				// Each fragment piece takes the attack's physics before the track is initialized.
				foreach (PartsTrack parts in fragment.GetParts())
				{
				    attack.ApplyPhysics(parts);
				}
				fragment.Initialize();
			}
			
			if (m_SoulEffect != null)
			{
				int count = 0;
				if (m_SoulEffectCount >= 1.0f)
				{
					count = (int)m_SoulEffectCount;
				}
				else
				{
					// Example: with 0.3, one soul spawns when the roll falls below 0.3.
					count = UnityEngine.Random.Range(0.0f, 1.0f) < m_SoulEffectCount ? 1 : 0;
				}
				for (int ii = 0; ii < count; ++ii)
				{
					GameObject go = PoolSpawner.Spawn(m_SoulEffect.gameObject, transform.position, Quaternion.identity, null);
					SoulEffect effect = go.GetComponent<SoulEffect>();
					effect.ApplyPhysics();
				}
			}
			
			if (m_ChestEffect != null)
			{
				NumericalData.LevelDropData levelDropData = SceneManager.Instance.GetLevelDropData();
				// The chest chance comes from the level drop data; each chest spawned adds that
				// data's chest ID to the scene's chest list.
				if (levelDropData != null && UnityEngine.Random.Range(0.0f, 1.0f) < levelDropData.probability)
				{
					GameObject go = PoolSpawner.Spawn(m_ChestEffect.gameObject, transform.position, Quaternion.identity, null);
					SoulEffect effect = go.GetComponent<SoulEffect>();
					effect.ApplyPhysics();
					SceneManager.Instance.m_ChestIDList.Add(levelDropData.chestID);
				}
			}
			
			SoundManager.PlayOnce(m_SoundFX.Die);
			// A ConnectBaseAI on the same object and the attack's caster are told of the death
			// before props are dropped with the attack's drop force.
			ConnectBaseAI cai = gameObject.GetComponent<ConnectBaseAI>();
			if (cai != null)
			{
				cai.OnDie();
			}
			if (attack.m_Caster != null)
			{
				attack.m_Caster.OnKill(this);
			}
			
			DropProps(m_DropProps, attack.m_DropForce);
		}
		// The base handling runs with or without an attack; its result decides whether Kill marks
		// the caster Dead.
		return base.OnDie(attack);
	}
	
	public override bool IsImmuneAttack(BaseAttack attack)
	{
		int count = m_ImmuneAttacks.Count;
		Type type = attack.GetType();
		for (int ii = 0; ii < count; ++ii)
		{
			if (m_ImmuneAttacks[ii].GetType() == type)
			{
				return true;
			}
		}
		return false;
	}
	
	public override void OnInBreakTrigger()
	{
		// The aim effect is shown only while the AI is inside the break trigger, which is tested
		// every update.
		if (m_BreakAimEffect != null)
		{
			m_BreakAimEffect.SetActive(true);
		}
		base.OnInBreakTrigger();
	}
	
	public override void OnOutBreakTrigger()
	{
		if (m_BreakAimEffect != null)
		{
			m_BreakAimEffect.SetActive(false);
		}
		base.OnOutBreakTrigger();
	}
	
	public override void OnSound(AnimationEvent e)
	{
		if (e.stringParameter.Equals("PrepareSound"))
		{
			SoundManager.PlayOnce(m_SoundFX.PrepareSound);
		}
		if (e.stringParameter.Equals("RunningSound"))
		{
			SoundManager.PlayOnce(m_SoundFX.RunningSound);
		}
		base.OnSound(e);
	}
	
	protected virtual void OnThink()
	{
		return;
	}
	
	protected virtual void OnDeadThink()
	{
		return;
	}
	
	/// <summary>
	/// Clears the runtime ground flag before returning the object to the pool.
	/// </summary>
	protected virtual void OnOutOfWorld()
	{
		m_DisableInitialOnGroundRuntime = false;
		PoolSpawner.DeSpawn(gameObject);
	}
	
	protected virtual bool IsOutOfWorld()
	{
		return (!IsAlived() || Utilities.OutofWorld(transform.position));
	}

	protected virtual bool CanCast(BaseAttack attack)
	{
		return true;
	}
	
	protected virtual void OnEntrance()
	{
		SoundManager.PlayOnce(m_SoundFX.Entrance);
		m_EntranceTime = Time.time;
	}
	
	/// <summary>
	/// Filters the cooled-down skill indices in place, keeping those that CanCast accepts and whose
	/// attack is in range, then picks one uniformly; returns -1 when none remain. Example: cooled
	/// IDs 0, 2 and 3 with skill 2 out of range leave 0 and 3, each picked half the time.
	/// </summary>
	protected int GetRandomSkillID()
	{
		m_CoolDownTable.GetCooldownedIDs(cooldownIDs);
		int ii = 0;
		while (ii < cooldownIDs.Count)
		{
			int id = cooldownIDs[ii];
			// The index advances only when an entry is kept, because RemoveAt shifts the next
			// entry into the current slot.
			if (!CanCast(m_Attacks[id]) || !m_Attacks[id].InRange(this))
			{
				cooldownIDs.RemoveAt(ii);
			}
			else
			{
				ii++;
			}
		}
		if (cooldownIDs.Count == 0)
		{
			return -1;
		}
		return cooldownIDs[UnityEngine.Random.Range(0, cooldownIDs.Count)];
	}
	
	/// <summary>
	/// Scratch list shared by all instances; GetRandomSkillID refills it at each call.
	/// </summary>
	static private List<int> cooldownIDs = new List<int>();
	
	/// <summary>
	/// Smallest current countdown among in-range skills, matching each attack's position in
	/// m_Attacks to the cooldown table; returns Single.MaxValue when no skill is in range.
	/// </summary>
	protected float GetMinCountDownOfInRangeSkills()
	{
		float mincd = Single.MaxValue;
		for (int ii = 0; ii < m_Attacks.Count; ++ii)
		{
			if (m_Attacks[ii].InRange(this))
			{
				mincd = Mathf.Min(mincd, m_CoolDownTable.GetCurCountDown(ii));
			}
		}
		return mincd;
	}
	
	public void DisableInitialOnGroundRunTime(bool val)
	{
		m_DisableInitialOnGroundRuntime = val;
	}
	
	public void DropProps (List<DropData> dropProps, Vector2 forceFactor)
	{
		for(int ii = 0; ii < dropProps.Count; ++ii) {
			DropData dropData = dropProps [ii];
			if(null == dropData.prop)
				continue;
			// Roll of 0 to 99; an entry is skipped when the roll exceeds its probability, so 100
			// always drops.
			int probability = UnityEngine.Random.Range(0, 100);
			if(probability > dropData.probability)
				continue;
			// Integer Random.Range excludes its upper bound, hence the +1: minNum 1 and maxNum 3
			// drop 1, 2 or 3.
			int dropCount = UnityEngine.Random.Range(dropData.minNum, dropData.maxNum + 1);
			for(int j =0; j < dropCount; ++j) {
				SimpleCoin coin = dropData.prop.GetComponent<SimpleCoin>();
				Vector3 position = transform.position;
				position.z = -11.0f + UnityEngine.Random.Range(0.5f, 0.5f);
				// Each drop is taken from the coin manager using the prefab's SimpleCoin and
				// rotation, then launched with the given force.
				SimpleCoinInstance instance = SimpleCoinManager.Instance.Acquire(coin,
							  null,
							  position, 
							  dropData.prop.transform.rotation);
				instance.OnDrop(forceFactor);
			} 
		}
	}

	/// <summary>
	/// Forces life to zero before calling OnDie; the Dead state is set only when OnDie returns
	/// true.
	/// </summary>
	public void Kill(BaseAttack attack)
	{
		m_BattleData.LifeCur = 0.0f;
		if (OnDie(attack))
		{
			m_CasterState = CasterState.Dead;
		}
	}
}
