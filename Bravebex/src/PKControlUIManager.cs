/*
 * Runs the in-battle HUD. While it exists it is UIInterface.Instance: Awake registers it, maps
 * each ButtonType to its CDBtnControl and builds pools of inactive floating-text objects, and
 * OnDestroy clears the registration. Other code queues damage and buff text through ShowDamageText
 * and ShowBuffText. Update turns those queues into pooled FloatTextControl objects, refreshes the
 * team portraits from the PvP scene, and turns keyboard keys and single touches into button
 * presses. The power gauge, duel mode and the enable flag together decide whether sprint is usable
 * and whether the anger effect plays.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Bravebex.BattleSystem.Model;

/// <summary>
/// UI中，往数据中心传递用户交互信息的接口
/// </summary>
public class PKControlUIManager : MonoBehaviour, IUIInterface
{
    /// <summary>
    /// eBtnCount is not a button. It sizes mapCDButton, so a new button must go before it and also
    /// be mapped in Awake.
    /// </summary>
    public enum ButtonType : int
    {
        eBtn_Jump,
		eBtn_Sweep,
		eBtn_Sprint,
		eBtn_Jet,
		eBtn_Special,
		eBtnCount,
    }

    /// <summary>
    /// Evaluated at the number of damage texts queued in the current frame. The result scales the
    /// random jitter for all of them.
    /// </summary>
    public AnimationCurve DamageTextPositionDist;
    /// <summary>
    /// x and y are a fixed offset added to every damage text position. z and w are the half-ranges
    /// of the random x and y jitter.
    /// </summary>
    public Vector4 DamageTextPosition = new Vector4(0,0.5f,0.5f,0);
    /// <summary>
    /// Lower and upper bounds of a random cap on a damage text's x position after it is converted
    /// to UI space.
    /// </summary>
    public Vector2 DamageTextMaxPos = new Vector2(4.8f, 5.3f);
	public Camera UICamera;
	
	public GameObject floatText;
	public GameObject floatTextCritical;
	public GameObject buffText;
	public GameObject speechText;
    public GameObject mobInfo;
	public GameObject textContainer;

    public CDBtnControl buttonJump;
	public CDBtnControl buttonSweep;
	public CDBtnControl buttonSprint;
	public CDBtnControl buttonJet;
	public CDBtnControl buttonSpecial;

    public PKHostBloodBar BloodBar;
    public PKBossBloodBar MobBloodBar;

    public PKPortaitControl[] leftSidePortaits = new PKPortaitControl[3];

    public PKPortaitControl[] rightSidePortaits = new PKPortaitControl[3];
	
	public UISlider AngerBar;
	public UILabel ScoreText;
    public GameObject DistanceBar;
	public CountDownTips CountDown;
	public GameObject Anger;

    public GameOverUI gameOverUI;
    public SummaryUIFinite summaryUIFinite;
    public SummaryUIInfinite summaryUIInfinite;
    public PauseGameUI pauseUI;
	public TimesUp timesUp;
    
    public GameObject duelButton;
	
	/// <summary>
	/// SetAngleBar overwrites both values, so 100 only holds until the first call.
	/// </summary>
	private float maxAnger = 100;
	private float curAnger;
	/// <summary>
	/// Pools of idle FloatTextControl objects. Each object is given its own pool in Initialize.
	/// After InitFloatTextQueue, this class only takes objects out of these queues.
	/// </summary>
	private Queue floatTextQueue = new Queue();
	private Queue floatTextCriticalQueue = new Queue ();
	private Queue buffTextQueue = new Queue ();
	private Queue speechTextQueue = new Queue();
    private Queue mobInfoQueue = new Queue();

	private PSController angerEffect = new PSController();
	/// <summary>
	/// Indexed by (int)ButtonType and filled in Awake, so every button lookup must happen after
	/// Awake. An entry is null if its inspector field was left empty.
	/// </summary>
	private CDBtnControl[] mapCDButton;

    /// <summary>
    /// Pending buff texts. They are shown oldest first, at most one per BuffTextInterval seconds.
    /// </summary>
    private List<string> m_BuffTextItems = new List<string>();
    /// <summary>
    /// Damage texts collected since the last Update. Each Update shows all of them and then clears
    /// the list.
    /// </summary>
    private List<DamageTextItem> m_DamageTextItemList = new List<DamageTextItem>();
    public float BuffTextInterval = 0.5f;
    private float m_LastBuffTextShowTime = 0;

    private UIWidget bloodWidget;
    private UIWidget angerWidget;
    private UIWidget skillWidget;
    private UIWidget dirWidget;
    /// <summary>
    /// Set to -1 so that the first SetTime with any non-negative score writes the label.
    /// </summary>
    private int lastScore;
    private bool isEnabled;
    /// <summary>
    /// When set, SetAngleBar still moves the bar but no longer changes sprint or the anger effect.
    /// </summary>
    private bool duelMode = false;
	
	void Awake ()
	{
        // Makes this instance the one other code reaches through UIInterface.Instance, for example
        // PauseGameUI.OnPauseGame. OnDestroy sets it back to null.
        UIInterface.Instance = this;
        isEnabled = true;
		// 按钮
        mapCDButton = new CDBtnControl[(int)ButtonType.eBtnCount];
        mapCDButton[(int)ButtonType.eBtn_Jump] = buttonJump;
		mapCDButton[(int)ButtonType.eBtn_Sweep] = buttonSweep;
		mapCDButton[(int)ButtonType.eBtn_Sprint] = buttonSprint;
		mapCDButton[(int)ButtonType.eBtn_Jet] = buttonJet;
		mapCDButton[(int)ButtonType.eBtn_Special] = buttonSpecial;
		
		angerEffect.Initialize(Anger, true);
		
		InitFloatTextQueue();

        // Parent widgets cached for the Get*Widget accessors. The skill widget is the sweep
        // button's parent and the direction widget is the jump button's parent.
        bloodWidget = BloodBar.m_Container.GetComponent<UIWidget>();
        angerWidget = AngerBar.transform.parent.GetComponent<UIWidget>();
        skillWidget = buttonSweep.transform.parent.GetComponent<UIWidget>();
        dirWidget = buttonJump.transform.parent.GetComponent<UIWidget>();

        lastScore = -1;
	}

    void OnDestroy()
    {
        UIInterface.Instance = null;
    }

    /// <summary>
    /// Side 1 also clears the boss blood bar. Every side hides the anger object and the bar thumb,
    /// and ReShowAllControls shows them again.
    /// </summary>
    public void  ResetAllControls(int side)
    {
        if(side == 1)
            MobBloodBar.ClearBloodBar();
        Anger.SetActive(false);
        AngerBar.thumb.transform.gameObject.SetActive(false);
    }
    public void ReShowAllControls()
    {
        AngerBar.thumb.transform.gameObject.SetActive(true);
        Anger.SetActive(true);
        // Checks again whether the effect should play, because its object was just reactivated.
        UpdateAngerEffect();
    }
	
	/// <summary>
	/// Fills the pools under textContainer: 50 normal, 20 critical, and 5 each for buff, speech and
	/// mob info. Each loop only adds until its count is reached, so a pool that is already full
	/// does not grow.
	/// </summary>
	private void InitFloatTextQueue()
	{
        while (floatTextQueue.Count < 50)
        {
            GameObject go = NGUITools.AddChild(textContainer, floatText);
            FloatTextControl script = go.GetComponent<FloatTextControl>();
            script.Initialize(floatTextQueue);
            go.SetActive(false);
            floatTextQueue.Enqueue(script);
        }

		while (floatTextCriticalQueue.Count < 20)
		{
			GameObject go = NGUITools.AddChild(textContainer, floatTextCritical);
			FloatTextControl script = go.GetComponent<FloatTextControl>();
			script.Initialize(floatTextCriticalQueue);
			go.SetActive(false);
			floatTextCriticalQueue.Enqueue(script);
		}
		
		while (buffTextQueue.Count < 5)
		{
			GameObject go = NGUITools.AddChild(textContainer, buffText);
			FloatTextControl script = go.GetComponent<FloatTextControl>();
			script.Initialize(buffTextQueue);
			go.SetActive(false);
			buffTextQueue.Enqueue(script);
		}
		
		while (speechTextQueue.Count < 5)
		{
			GameObject go = NGUITools.AddChild(textContainer, speechText);
			FloatTextControl script = go.GetComponent<FloatTextControl>();
			script.Initialize(speechTextQueue);
			go.SetActive(false);
			speechTextQueue.Enqueue(script);
		}

        while (mobInfoQueue.Count < 5)
        {
            GameObject go = NGUITools.AddChild(textContainer, mobInfo);
            FloatTextControl script = go.GetComponent<FloatTextControl>();
            script.Initialize(mobInfoQueue);
            go.SetActive(false);
            mobInfoQueue.Enqueue(script);
        }
	}

    /// <summary>
    /// There is no bounds check. Any value outside the five buttons, including eBtnCount, throws
    /// IndexOutOfRangeException.
    /// </summary>
    private CDBtnControl GetCDButtonScript(ButtonType eType)
    {
        return mapCDButton[(int)eType];
    }
    
    public void SetOnPressDownCallback(ButtonType eBtnType, UIEventListener.VoidDelegate clickEvent)
    {
        CDBtnControl script = GetCDButtonScript(eBtnType);
        if (null == script) { return; }
        // This adds to the list rather than replacing it, so registering the same button twice
        // makes the handler run twice per press.
        script.onPressDown.Add(clickEvent);
    }
	
	public void SetAngleBar (float cur, float max)
	{
		curAnger = cur;
        maxAnger = max;
		
		// For example, 30 of 100 gives 0.3. Only a ratio of at least 1 enables sprint below.
		float percent = curAnger/maxAnger;
		AngerBar.value = percent;

        if (duelMode) return;
		
		GetCDButtonScript(ButtonType.eBtn_Sprint).SetEnable(percent >= 1);

		UpdateAngerEffect();
	}

    /// <summary>
    /// Entering duel mode disables sprint, jet and special, and leaves sweep and jump unchanged.
    /// Leaving duel mode enables jet and special again, and sprint again depends on the bar value.
    /// </summary>
    public void SetDuelMode(bool flag)
    {
        duelMode = flag;
        GetCDButtonScript(ButtonType.eBtn_Sprint).SetEnable(!flag);
        GetCDButtonScript(ButtonType.eBtn_Jet).SetEnable(!flag);
        GetCDButtonScript(ButtonType.eBtn_Special).SetEnable(!flag);
        if (!flag)
        {
            GetCDButtonScript(ButtonType.eBtn_Sprint).SetEnable(AngerBar.value >= 1);
            UpdateAngerEffect();
        }
    }
	
	/// <summary>
	/// This overload passes only the current time to UpdateRate. Both overloads return false when
	/// the button has no control mapped.
	/// </summary>
	public bool UpdateCDTime(ButtonType eBtnType, float curTime)
	{
		CDBtnControl script = GetCDButtonScript(eBtnType);
		if (null == script) { return false; }
		script.UpdateRate(curTime);
		return true;
	}

    public bool UpdateCDTime(ButtonType eBtnType, float curTime, float maxTime)
    {
        CDBtnControl script = GetCDButtonScript(eBtnType);
        if (null == script) { return false; }
        script.UpdateRate(curTime, maxTime);
        return true;
    }
    
    public UIWidget GetBloodWidget()
    {
        return bloodWidget;
    }

    public UIWidget GetAngerWidget()
    {
        return angerWidget;
    }

    public UIWidget GetDirWidget()
    {
        return dirWidget;
    }

    public UIWidget GetSkillWidget()
    {
        return skillWidget;
    }
	
	public void SetTime(int score)
	{
        // Skips building the string and rewriting the label when the score has not changed.
        if (lastScore != score)
        {
            ScoreText.text = score.ToString();
            lastScore = score;
        }
	}
	
	private void UpdateAngerEffect()
	{
        var sprint = GetCDButtonScript(ButtonType.eBtn_Sprint);
        // The effect plays only when all of these hold: the UI is enabled, sprint is unlocked, the
        // gauge is full, and sprint's CurTime has reached MaxTime. Any other case stops it.
        if (isEnabled && !sprint.IsLocked() && curAnger >= maxAnger && sprint.CurTime >= sprint.MaxTime)
        {
			angerEffect.Play();
		}
		else
		{
			angerEffect.Stop();
		}
	}

    /// <summary>
    /// Rebuilt every frame from the PvP scene's knight lists. Slot i shows knight i and is marked
    /// dead when its blood is exactly 0. The remaining slots up to 3 get id -1, which
    /// PKPortaitControl shows as the placeholder sprite.
    /// </summary>
    private void UpdatePortait()
    {
        var scene = SceneManager.Instance as SceneManagerPvP;
        var rightKnights = scene.rightKnights;
        var leftKnights = scene.leftKnights;
        int i = 0;
        int j = 0;
        
        for (i = 0; i < rightKnights.Count; i++)
        {
            rightSidePortaits[i].SetPortaitID(rightKnights[i].knight.PortaitId);
            if (rightKnights[i].blood == 0)
            {
                rightSidePortaits[i].SetDead();
            }
            else
            {
                rightSidePortaits[i].RemoveDead();
            }

        }
        // i carries on from where the first loop stopped. For example, with 2 right knights only
        // slot 2 is blanked.
        for(;i < 3 ;i++)
        {
            rightSidePortaits[i].SetPortaitID(-1);
        }

        for (j = 0; j < leftKnights.Count; j++)
        {
            leftSidePortaits[j].SetPortaitID(leftKnights[j].knight.PortaitId);
            if(leftKnights[j].blood == 0)
            {
                leftSidePortaits[j].SetDead();
            }
            else
            {
                leftSidePortaits[j].RemoveDead();
            }
        }
        
        for (; j < 3; j++)
        {
            leftSidePortaits[j].SetPortaitID(-1);
        }
    }
	
	void Update()
	{
        UpdateBuffText();
        UpdateDamageText();

        UpdatePortait();

        // Key and touch input is ignored while the UI camera's event mask excludes this object's
        // layer. The text and portrait updates above run regardless.
        UICamera uiCamera = UICamera.GetComponent<UICamera>();
        if((uiCamera.eventReceiverMask.value & (1 << gameObject.layer)) == 0)
            return;
        
        // Each key is checked on its own, so several keys pressed in one frame press several
        // buttons. A locked button ignores its key.
        if (!buttonJump.IsLocked() && Input.GetKeyDown(KeyCode.Space))
		{
            CDBtnControl script = GetCDButtonScript(ButtonType.eBtn_Jump);
			script.OnPress(true);
		}

        if (!buttonSprint.IsLocked() && Input.GetKeyDown(KeyCode.LeftControl))
		{
            CDBtnControl script = GetCDButtonScript(ButtonType.eBtn_Sprint);
			script.OnPress(true);
		}

        if (!buttonSpecial.IsLocked() && Input.GetKeyDown(KeyCode.LeftArrow))
		{
            CDBtnControl script = GetCDButtonScript(ButtonType.eBtn_Special);
			script.OnPress(true);
		}

        if (!buttonSweep.IsLocked() && Input.GetKeyDown(KeyCode.RightArrow))
		{
            CDBtnControl script = GetCDButtonScript(ButtonType.eBtn_Sweep);
			script.OnPress(true);
		}

        if (!buttonJet.IsLocked() && Input.GetKeyDown(KeyCode.UpArrow))
		{
            CDBtnControl script = GetCDButtonScript(ButtonType.eBtn_Jet);
			script.OnPress(true);
		}

        // 触屏情况
        if (Input.touchCount == 1)
        {
            Touch touch = Input.touches[0];
            // A single new touch acts as a wide tap zone: the left half of the screen presses jump
            // and the right half presses sweep. Touches with more than one finger are ignored.
            if (touch.phase == TouchPhase.Began)
            {
                if (touch.position.x < (Screen.width / 2))
                {
                    if (!buttonJump.IsLocked())
                    {
                        CDBtnControl script = GetCDButtonScript(ButtonType.eBtn_Jump);
                        // A touch on the jump button's own bounds returns early and leaves that
                        // touch to the button.
                        if (Utilities.CheckInScreenSpaceRect(this.UICamera, script.GetBounds(), touch.position))
                        {
                            return;
                        }
                        script.OnPress(true);
                    }
                }
                else
                {
                    if (!buttonSweep.IsLocked())
                    {
                        // A touch on any of the four skill buttons returns early, so tapping jet,
                        // special or sprint does not also trigger a sweep.
                        if (Utilities.CheckInScreenSpaceRect(this.UICamera, GetCDButtonScript(ButtonType.eBtn_Sweep).GetBounds(), touch.position) ||
                            Utilities.CheckInScreenSpaceRect(this.UICamera, GetCDButtonScript(ButtonType.eBtn_Jet).GetBounds(), touch.position) ||
                            Utilities.CheckInScreenSpaceRect(this.UICamera, GetCDButtonScript(ButtonType.eBtn_Special).GetBounds(), touch.position) ||
                            Utilities.CheckInScreenSpaceRect(this.UICamera, GetCDButtonScript(ButtonType.eBtn_Sprint).GetBounds(), touch.position))
                        {
                            return;
                        }
                        CDBtnControl script = GetCDButtonScript(ButtonType.eBtn_Sweep);
                        script.OnPress(true);
                    }
                }
            }
        }
	}

    private void UpdateBuffText()
    {
        // The comparison is strict. With the default 0.5 s interval, a text shown at t=10.0 lets
        // the next one appear only after t=10.5.
        if (m_BuffTextItems.Count > 0 &&
            Time.time - m_LastBuffTextShowTime > BuffTextInterval )
        {
            m_LastBuffTextShowTime = Time.time;

            FloatTextControl script = null;
            if (this.buffTextQueue.Count > 0)
            {
                script = (FloatTextControl)this.buffTextQueue.Dequeue();
            }

            // If the pool is empty, a new buff text object is created and given the pool, so
            // bursts never drop a text.
            if (null == script)
            {
                GameObject go = NGUITools.AddChild(textContainer, this.buffText);
                script = go.GetComponent<FloatTextControl>();
                script.Initialize(this.buffTextQueue);
            }

            script.SetContent(m_BuffTextItems[0], false, Color.white);
            script.ShowText();

            // The item is removed only after it has been shown, so texts appear in the order
            // ShowBuffText added them.
            m_BuffTextItems.RemoveAt(0);
        }
    }

    struct DamageTextItem
    {
        public Vector3 pos;
        public DamageResult damage;
    }
    private void UpdateDamageText()
    {
        int count = m_DamageTextItemList.Count;
        // The curve is evaluated once at the item count, and the same scale is used for every item
        // this frame.
        float dist = DamageTextPositionDist.Evaluate(count);
        for (int i = 0; i < count; ++i)
        {
            DamageTextItem item = m_DamageTextItemList[i];
            Vector3 pos = item.pos;
            DamageResult damage = item.damage;

            // Example with offset (0, 0.5), half-ranges (0.5, 0) and a curve value of 1: a hit at
            // (2, 1) lands at x between 1.5 and 2.5, with y at 1.5.
            pos += new Vector3(DamageTextPosition.x, DamageTextPosition.y);
            pos += new Vector3(UnityEngine.Random.Range(-DamageTextPosition.z, DamageTextPosition.z),
                UnityEngine.Random.Range(-DamageTextPosition.w, DamageTextPosition.w), 0) * dist;

            FloatTextControl script = null;
            // Critical hits take objects from the critical pool, and all other hits from the
            // normal pool.
            Queue queue = (damage.type == DamageResultType.eCritical) ?
                floatTextCriticalQueue : floatTextQueue;
            if(queue.Count > 0)
            {
                script = (FloatTextControl)queue.Dequeue();
            }

            // 遮罩
            Vector2 uiPos = (Vector2)FloatTextControl.TransformPosFromWorld2PKUI(pos);
            // A fresh cap is drawn for each text, between 4.8 and 5.3 by default. Texts near the
            // right edge therefore stop at slightly different x positions.
            float maxX = UnityEngine.Random.Range(DamageTextMaxPos.x, DamageTextMaxPos.y);
            uiPos.x = Mathf.Min(maxX, uiPos.x);

            if (null == script)
            {
                GameObject go = NGUITools.AddChild(textContainer, this.floatText);
                go.transform.position = uiPos;
                script = go.GetComponent<FloatTextControl>();
                script.Initialize(queue);
            }
            else
            {
                script.transform.position = uiPos;
            }

            // The cast truncates toward zero, so 12.9 is shown as 12.
            int value = (int)damage.value;
            script.SetContent(value.ToString(), damage.shielded, damage.color);
            script.ShowText();
            // Shakes only when the script's shake amount, x, is above a small threshold. y is
            // passed as the shake duration.
            if (script.shakeParams.x > 0.0001f)
            {
                iTween.ShakePosition(script.gameObject, iTween.Hash("amount", Vector3.one * script.shakeParams.x,
                 "time", script.shakeParams.y));
            }
        }

        m_DamageTextItemList.Clear();
    }

    /// <summary>
    /// Only records the hit. The text appears during this component's next Update.
    /// </summary>
    public void ShowDamageText(Vector3 pos, DamageResult damage)
    {
        DamageTextItem item;
        item.pos = pos;
        item.damage = damage;
        m_DamageTextItemList.Add(item);

    }

    public void ShowBuffText(string text)
    {
        m_BuffTextItems.Add(text);
    }

    public void ShowSpeechText(GroundLiveObject caster, string text, float time)
    {
        // Empty text or a duration of exactly zero shows nothing. Negative durations are not
        // filtered out.
        if (String.IsNullOrEmpty(text) || time == 0)
        {
            return;
        }

        FloatTextControl script = null;
        if (this.speechTextQueue.Count > 0)
        {
            script = (FloatTextControl)this.speechTextQueue.Dequeue();
        }

        if (null == script)
        {
            GameObject go = NGUITools.AddChild(textContainer, this.floatText);
            script = go.GetComponent<FloatTextControl>();
            script.Initialize(this.speechTextQueue);
        }

        script.SetContent(text, false, Color.white);
        // The text follows the caster, offset by its m_SpeechOffset, for the given time.
        script.ShowPKFollowText(caster, time, caster.m_SpeechOffset);
    }

    public void ShowGameOverWindow()
    {
        gameOverUI.ShowWindow();
    }
    
    public void ShowSummaryWindow()
    {
        // SceneManagerFinite uses the finite summary and any other scene manager uses the infinite
        // one. IsSummaryWindowShow follows the same split.
        if (SceneManager.Instance is SceneManagerFinite)
        {
            summaryUIFinite.ShowWindow();
        }
        else
        {
            summaryUIInfinite.ShowWindow();
        }
    }

    public bool IsSummaryWindowShow()
    {
        if (SceneManager.Instance is SceneManagerFinite)
        {
            return summaryUIFinite.gameObject.activeInHierarchy;
        }

        return summaryUIInfinite.gameObject.activeInHierarchy;
    }

    public void ShowTimesUp(bool husongMode)
    {
        timesUp.Show(husongMode);
    }

    public void ShowPauseWindow()
    {
        pauseUI.OnPauseGame();
    }

    public void EnableGameUI(bool enable)
    {
        // The flag is read by UpdateAngerEffect, so the effect is refreshed at once.
        isEnabled = enable;
        UpdateAngerEffect();
    }

    public bool IsGameUIEnabled()
    {
        return isEnabled;
    }

    /// <summary>
    /// Hides the HUD by disabling the UI camera. isEnabled is left unchanged.
    /// </summary>
    public void ShowGameUI(bool show)
    {
        UICamera.camera.enabled = show;
    }

    public void ShowSpecialSkillButton(string spriteName)
    {
        // A null or empty sprite name locks the special button. Update checks IsLocked, so this
        // also blocks its keyboard shortcut.
        if (string.IsNullOrEmpty(spriteName))
        {
            buttonSpecial.SetLock(true);
        }
        else
        {
            buttonSpecial.SetLock(false);
            buttonSpecial.SetSprite(spriteName);
        }
    }
	
	public void ShowCountDown(float time, EventDelegate.Callback OnComplete=null)
	{
        // The distance bar is hidden before the countdown starts. HideCountDown does not show it
        // again.
        if (DistanceBar.activeSelf)
        {
            DistanceBar.SetActive(false);
        }
		CountDown.Show(time, OnComplete);
	}
	
	public void HideCountDown()
	{
		CountDown.Hide();
	}
	
	public float GetCountDown()
	{
		return CountDown.RemainedTime();
	}

    public void DirtyPlayerBloodBar()
    {
        // Resets the bar before pointing it at CharacterController2D.Instance.
        BloodBar.ResetBar();
        BloodBar.SetTarget(CharacterController2D.Instance);
    }

    public void OnEntranceComplete()
    {

    }

    public void ShowMobBlood(SkillCaster mob)
    {
    }

    public void HideMobBlood(SkillCaster mob)
    {
    }
}
