/*
 * Drives the idle behaviour of a displayed character. Update blinks the eyes at random intervals
 * and fires random passive animation triggers. Clicks from SimpleGesture are raycast against the
 * character's own collider to fire positive triggers. Awake creates a name card under the tagged
 * container, and OnEnable and OnDisable show and hide it. Animation events call OnSound,
 * OnComplete and OnEffect. ForceToIdle suspends both kinds of trigger.
 */
using UnityEngine;

public class UICharacterController : MonoBehaviour
{

	protected AudioSource m_CharaterSound = null;	// 角色自己的声音源

	[System.Serializable]
	public class BlinkEyeParams {
		public TextureSheetAnimation BlinkEye;
		/// <summary>
		/// Seconds between blinks, drawn at random between x and y after each blink.
		/// </summary>
		public Vector2 BlinkInterval = new Vector2(2, 5);
		public float DoubleBlinkFPS = 40;
		/// <summary>
		/// Chance of the faster double blink; 0.3 means about three blinks in ten.
		/// </summary>
		public float DoubleBlinkChance = .3f;
	}
	[HideInInspector]
	public Camera m_ActorCamera;
	protected Animator animator = null;

	protected NameCardCtrl m_NameCardInst = null;
	public Transform m_NameCardAnchor;
	public NameCardCtrl m_NameCardCtrl;

	protected float lastBlinkTime = 0;
	/// <summary>
	/// Starts at 0, so the first blink plays on the first frame after Awake.
	/// </summary>
	protected float nextBlinkInterval = 0;
	public BlinkEyeParams m_BlinkEyeParams;

	[HideInInspector]
	public bool m_ProcessInput = true;

	public string[] m_PositiveAnimationTriggers;
	public string[] m_PassiveAnimationTriggers;
	public Vector2 m_PassiveAnimationInterval = new Vector2(8, 10);

	protected float lastPassiveAnimTime = 0;
	protected float nextPassiveAnimTime = 0;

	QuasiRandom rndPositive = new QuasiRandom();
	QuasiRandom rndPassive = new QuasiRandom();

	/// <summary>
	/// While true, neither passive nor clicked triggers fire.
	/// </summary>
	bool forceInIdle = false;

	void Awake() {
		animator = GetComponentInChildren<Animator>();
		m_CharaterSound = gameObject.GetComponent<AudioSource>();
		
		lastBlinkTime = Time.time;
		lastPassiveAnimTime = Time.time;
		nextPassiveAnimTime = Random.Range(m_PassiveAnimationInterval.x, m_PassiveAnimationInterval.y);

		// Each controller owns its own name card instance, bound to the anchor through the actor
		// camera.
		GameObject go = NGUITools.AddChild(Utilities.FindWithTag("NameCardContainer"), m_NameCardCtrl.gameObject);
		m_NameCardInst = go.GetComponent<NameCardCtrl>();
		m_NameCardInst.BindAnchor(m_NameCardAnchor, UIActorCtrl.Ins.m_Camera);
		// Subscribes to clicks; the handler is removed again in OnDestroy.
		SimpleGesture.Ins.OnClicked += new SimpleGesture.ClickEvent(this.ProcessInput);
	}

	void OnDestroy()
	{
		// A scene change may destroy the gesture first.
		if (SimpleGesture.Ins != null)
			SimpleGesture.Ins.OnClicked -= new SimpleGesture.ClickEvent(this.ProcessInput);
	}

	void OnEnable()
	{
		// Awake has already created m_NameCardInst, since it runs before OnEnable.
		m_NameCardInst.gameObject.SetActive(true);
	}
	void OnDisable()
	{
		if (m_NameCardInst != null)
		{
			m_NameCardInst.gameObject.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
		UpdateBlinkEye();
		UpdatePassiveAnimation();
	}
	void UpdateBlinkEye()
	{
		// The blink timer restarts only when a blink actually plays, so with no BlinkEye set
		// nothing happens.
		if (m_BlinkEyeParams != null && m_BlinkEyeParams.BlinkEye != null && Time.time - lastBlinkTime > nextBlinkInterval)
		{
			if (Random.Range(0, 1f) < m_BlinkEyeParams.DoubleBlinkChance)
			{
				m_BlinkEyeParams.BlinkEye.Play(m_BlinkEyeParams.DoubleBlinkFPS, 2);
			}
			else
			{
				m_BlinkEyeParams.BlinkEye.Play();
			}
			lastBlinkTime = Time.time;
			nextBlinkInterval = Random.Range(m_BlinkEyeParams.BlinkInterval.x, m_BlinkEyeParams.BlinkInterval.y);
		}
	}
	void UpdatePassiveAnimation()
	{
		if (m_PassiveAnimationTriggers.Length > 0 && !forceInIdle)
		{
			if (Time.time - lastPassiveAnimTime > nextPassiveAnimTime)
			{
				// A passive trigger never interrupts a state tagged "positive". The timer still
				// restarts, so the next attempt waits a full new interval.
				if (!animator.GetCurrentAnimatorStateInfo(0).IsTag("positive"))
				{
					int index = rndPassive.Range(0, m_PassiveAnimationTriggers.Length);
					animator.SetTrigger(m_PassiveAnimationTriggers[index]);
				}
				lastPassiveAnimTime = Time.time;
				nextPassiveAnimTime = Random.Range(m_PassiveAnimationInterval.x, m_PassiveAnimationInterval.y);
			}
		}
	}

	void ProcessInput(Vector2 screenPos)
	{
		if (m_ProcessInput)
		{
			if (m_PositiveAnimationTriggers.Length > 0 && !forceInIdle)
			{
				Ray ray = m_ActorCamera.ScreenPointToRay(screenPos);
				RaycastHit hit;
				// Only the nearest hit counts; if another collider is in front of the character,
				// the click does nothing.
				if (Physics.Raycast(ray, out hit))
				{
					if (hit.collider == gameObject.collider)
					{
						int index = rndPositive.Range(0, m_PositiveAnimationTriggers.Length);
						animator.SetTrigger(m_PositiveAnimationTriggers[index]);
					}
				}
			}
		}
	}
	
	//播放角色音效
	public void OnSound(AnimationEvent e)
	{		
		if (m_CharaterSound != null)
		{
			m_CharaterSound.PlayOneShot(m_CharaterSound.clip);
		}
	}
    //播放完毕
	public void OnComplete(AnimationEvent e)
	{
		// Clears every positive trigger at the end of a clip, so clicks made during it do not
		// replay it.
		for (int i = 0; i < m_PositiveAnimationTriggers.Length; i++)
		{
			animator.ResetTrigger(m_PositiveAnimationTriggers[i]);
		}
	}
    //角色拥有的粒子特效
	public void OnEffect(AnimationEvent e)
	{
		// The event's object parameter is a prefab; the copy is parented to this transform and
		// given the prefab's local position and rotation.
		GameObject param = e.objectReferenceParameter as GameObject;
		GameObject obj = PoolSpawner.Spawn(param, transform);
		obj.transform.localPosition = param.transform.localPosition;
		obj.transform.localRotation = param.transform.localRotation;
	}
	public NameCardCtrl GetNameCardInst()
	{
		return m_NameCardInst;
	}
	public void ForceToIdle(bool idle)
	{
		if (idle)
		{
			// Entering idle snaps the animator to the "idle" state at once; leaving it only
			// re-enables the triggers.
			animator.Play("idle");
		}
		forceInIdle = idle;
	}
}
