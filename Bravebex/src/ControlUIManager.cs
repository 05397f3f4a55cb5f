/*
 * The in-battle HUD controller. Awake makes it UIInterface.Instance, and OnDestroy clears that. It
 * maps ButtonType values to the five CDBtnControl buttons and pre-fills pools of FloatTextControl
 * objects. Game code calls the Show*, UpdateCDTime, SetAngleBar and SetScores methods. Damage and
 * buff texts are deferred: ShowDamageText and ShowBuffText only buffer them, and Update shows
 * every buffered damage text in one frame but only one buff text per BuffTextInterval. Update then
 * turns keyboard keys and single-touch half-screen taps into button presses, but only while the UI
 * camera's event mask includes this object's layer.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// Control GUI load graphics and logic from seperate.
// Let it associate GUI and Logic together.
public class ControlUIManager : MonoBehaviour, IUIInterface {
  /// <summary>
  /// These values index mapCDButton, and eBtnCount sizes the array, so it has to stay last.
  /// </summary>
  public enum ButtonType {
    eBtn_Jump = 0,
    eBtn_Sweep = 1,
    eBtn_Sprint = 2,
    eBtn_Jet = 3,
    eBtn_Special = 4,
    
    eBtnCount,
  }
  
  // GameObject
  public Camera UICamera; // for convert btn touch.
  
  public GameObject floatText;
  public GameObject floatTextCritical;
  public GameObject buffText;
  public GameObject speechText;
  public GameObject mobInfo;
  public GameObject textContainer;
  /// <summary>
  /// Evaluated with the number of damage texts flushed in the frame, and the result scales the
  /// random jitter of each text.
  /// </summary>
  public AnimationCurve DamageTextPositionDist;
  /// <summary>
  /// x and y are a fixed world offset, and z and w are the half-ranges of random jitter along x and
  /// y.
  /// </summary>
  public Vector4 DamageTextPosition = new Vector4(0, 0.5f, 0.5f, 0);
  /// <summary>
  /// The x coordinate of a damage text in UI space is capped by a random value drawn between these
  /// two numbers.
  /// </summary>
  public Vector2 DamageTextMaxPos = new Vector2(4.8f, 5.3f);
  public float BuffTextInterval = 0.5f;
  
  // Right Buttons
  public CDBtnControl buttonJump;
  public CDBtnControl buttonSweep;
  public CDBtnControl buttonSprint;
  public CDBtnControl buttonJet;  
  public CDBtnControl buttonSpecial;
  
  // Progress
  public BloodBar BloodBar;
  public MobBloodBar MobBloodBar;
  public UISlider AngerBar;
  
  // Scores Information
  public UILabel ScoreText;
  
  public GameObject DistanceBar;
  public CountDownTips CountDown;
  
  public GameObject Anger;
  private float curAnger = 0.0f;
  private float maxAnger = 100;
  
  private CDBtnControl[] mapCDButton;
  
  public GameOverUI gameOverUI;
  public SummaryUIFinite summaryUIFinite;
  public SummaryUIInfinite summaryUIInfinite;
  public PauseGameUI pauseUI;
  public TimesUp timesUp;
  
  private DebugInfoUI debugInfoUI;
  /// <summary>
  /// Each queue holds idle FloatTextControl instances of one prefab, and each instance is handed
  /// its own queue through Initialize.
  /// </summary>
  private Queue floatTextQueue = new Queue();
  private Queue floatTextCriticalQueue = new Queue();
  private Queue buffTextQueue = new Queue();
  private Queue speechTextQueue = new Queue();
  private Queue mobInfoQueue = new Queue();
  
  private PSController angerEffect = new PSController();
  
  private float m_LastBuffTextShowTime = 0;
  private List<string> m_BuffTextItems = new List<string>();
  private List<DamageTextItem> m_DamageTextItemList = new List<DamageTextItem>();
  
  private UIWidget bloodWidget;
  private UIWidget angerWidget;
  private UIWidget skillWidget;
  private UIWidget dirWidget;
  
  private int lastScore = 0;
  /// <summary>
  /// CDBtnControl.RefreshMask also reads this through IsGameUIEnabled.
  /// </summary>
  private bool isEnabled;  // For update cd, count down etc..
  
  void Awake() {
    // CDBtnControl.RefreshMask reaches this object through UIInterface.Instance, so the instance
    // has to be set before any button is refreshed.
    UIInterface.Instance = this;
    isEnabled = true;
    
    mapCDButton = new CDBtnControl[(int)ButtonType.eBtnCount];
    mapCDButton[(int)ButtonType.eBtn_Jump] = buttonJump;
    mapCDButton[(int)ButtonType.eBtn_Sweep] = buttonSweep;
    mapCDButton[(int)ButtonType.eBtn_Sprint] = buttonSprint;
    mapCDButton[(int)ButtonType.eBtn_Jet] = buttonJet;
    mapCDButton[(int)ButtonType.eBtn_Special] = buttonSpecial;
    
    angerEffect.Initialize(Anger, true);
    
    InitFloatTextQueue();
    
    if (null == debugInfoUI) {
      debugInfoUI = Utilities.GetComponentInChildren<DebugInfoUI>(gameObject);
    }
    
    bloodWidget = BloodBar.m_Container.GetComponent<UIWidget>();
    angerWidget = AngerBar.transform.parent.GetComponent<UIWidget>();
    skillWidget = buttonSweep.transform.parent.GetComponent<UIWidget>();
    dirWidget = buttonJump.transform.parent.GetComponent<UIWidget>();
    
    // Starting at -1 makes the first SetScores write the label even when the score is 0.
    lastScore = -1;
  }
  
  void OnDestroy() {
    UIInterface.Instance = null;
  }
  
  private void InitFloatTextQueue() {
    // The pools hold 50 normal, 20 critical, and 5 each of buff, speech and mob info texts. Every
    // instance starts inactive.
    while (floatTextQueue.Count < 50) {
      var go = NGUITools.AddChild(textContainer, floatText);
      var script = go.GetComponent<FloatTextControl>();
      script.Initialize(floatTextQueue);
      go.SetActive(false);
      floatTextQueue.Enqueue(script);
    }
    while (floatTextCriticalQueue.Count < 20) {
      var go = NGUITools.AddChild(textContainer, floatTextCritical);
      var script = go.GetComponent<FloatTextControl>();
      script.Initialize(floatTextCriticalQueue);
      go.SetActive(false);
      floatTextCriticalQueue.Enqueue(script);
    }
    while (buffTextQueue.Count < 5) {
      var go = NGUITools.AddChild(textContainer, buffText);
      var script = go.GetComponent<FloatTextControl>();
      script.Initialize(buffTextQueue);
      go.SetActive(false);
      buffTextQueue.Enqueue(script);
    }
    while (speechTextQueue.Count < 5) {
      var go = NGUITools.AddChild(textContainer, speechText);
      var script = go.GetComponent<FloatTextControl>();
      script.Initialize(speechTextQueue);
      go.SetActive(false);
      speechTextQueue.Enqueue(script);
    }
    while (mobInfoQueue.Count < 5) {
      var go = NGUITools.AddChild(textContainer, mobInfo);
      var script = go.GetComponent<FloatTextControl>();
      script.Initialize(mobInfoQueue);
      go.SetActive(false);
      mobInfoQueue.Enqueue(script);
    }
  }
  
  private CDBtnControl GetCDButtonScript(ButtonType eType) {
    return mapCDButton[(int)eType];
  }
  
  public void setCDBtnControlEnable(bool enable) {
    // Returns quietly if this is called before Awake has built the array.
    if (mapCDButton == null) { return; }
    for (int i = 0; i < mapCDButton.Length; ++i) {
      // Unity's implicit bool check skips slots whose button is unassigned or destroyed.
      if (mapCDButton[i]) { mapCDButton[i].SetEnable(enable); }
    }
  }
  
  public void SetOnPressDownCallback(ButtonType eBtnType, UIEventListener.VoidDelegate clickEvent) {
    CDBtnControl control = GetCDButtonScript(eBtnType);
    if (null == control) { return; }
    // Callbacks accumulate, so registering the same delegate twice makes it run twice per press.
    control.onPressDown.Add(clickEvent);
  }
  
  public void SetAngleBar(float cur, float max) {
    curAnger = cur;
    maxAnger = max;
    
    // With cur 50 and max 100, s is 0.5 and the sprint button is disabled. It is enabled once cur
    // reaches max, giving s = 1.
    float s = curAnger / maxAnger;
    AngerBar.value = s;
    
    // SetEnable only stores the flag, so the sprint button shows the change on its next
    // RefreshMask.
    GetCDButtonScript(ButtonType.eBtn_Sprint).SetEnable(s >= 1f);
    
    UpdateAngerEffect();
  }

  public bool UpdateCDTime(ButtonType eBtnType, float curTime) {
    CDBtnControl control = GetCDButtonScript(eBtnType);
    if (null == control) { return false; }
    control.UpdateRate(curTime);
    return true;
  }
  
  public bool UpdateCDTime(ButtonType eBtnType, float curTime, float maxTime) {
    CDBtnControl control = GetCDButtonScript(eBtnType);
    if (null == control) { return false; }
    control.UpdateRate(curTime, maxTime);
    return true;
  }
  
  
  public UIWidget GetBloodWidget() { return bloodWidget; }
  public UIWidget GetAngerWidget() { return angerWidget; }
  public UIWidget GetDirWidget() { return dirWidget; }
  public UIWidget GetSkillWidget() { return skillWidget; }
  
  public void SetScores(int score) {
    if (lastScore != score) {
      ScoreText.text = score.ToString();
      lastScore = score;
    }
  }
  
  public void ShowMobBlood(SkillCaster mob) {
    // Priority 10 or more uses the large mob blood bar. A priority above 0 but below 10 gets a
    // small bar that follows the mob, and any lower priority shows nothing.
    if (mob.m_BloodBarParams.ShowPriority >= 10) {
      MobBloodBar.ShowBlood(mob);
      return;
    }
    if (mob.m_BloodBarParams.ShowPriority > 0) {
      FloatTextControl script = null;
      if (mobInfoQueue.Count > 0) {
        script = (FloatTextControl)(mobInfoQueue.Dequeue());
      }
      // When the pool is empty, a new instance is created and tied to the same queue, so the pool
      // can grow beyond its initial size.
      if (null == script) {
        var go = NGUITools.AddChild(textContainer, mobInfo);
        script = go.GetComponent<FloatTextControl>();
        script.Initialize(mobInfoQueue);
      }
      // float.MaxValue is passed as the duration, so the follow text stays for as long as it is
      // kept.
      script.ShowFollowText(mob, float.MaxValue, mob.m_MobInfoOffset);
      BloodBar blood = script.GetComponent<BloodBar>();
      blood.SetTarget(mob);
      blood.setBloodBarColor(mob.m_MobInfoBloodColor);
    }
  }
  public void HideMobBlood(SkillCaster mob) {
    // Only the large bar is hidden here; this method does not touch the follow text used for lower
    // priorities.
    if (mob.m_BloodBarParams.ShowPriority >= 10) {
      MobBloodBar.HideBlood(mob);
    }
  }
  
  private void UpdateAngerEffect() {
    CDBtnControl cdControl = GetCDButtonScript(ButtonType.eBtn_Sprint);
    
    // The anger effect plays only when all of these hold: the UI is enabled, the sprint button is
    // unlocked, anger is full, and the sprint cooldown is over (CurTime at least MaxTime).
    if (isEnabled == true && cdControl.IsLocked() == false &&
       curAnger >= maxAnger && cdControl.CurTime >= cdControl.MaxTime) {
      angerEffect.Play();
    } else {
      angerEffect.Stop();
    }
  }
  
  
  // Update is called once per frame
  void Update() {
    UpdateBuffText();
    UpdateDamageText();
    
    // Buff and damage texts are already processed above, so they still appear when this layer
    // check stops input handling.
    UICamera cam = UICamera.GetComponent<UICamera>();
    if ((cam.eventReceiverMask.value & (uint)(1 << gameObject.layer)) == 0) {
      return;
    }
    
    // The keyboard shortcuts are Space for jump, LeftControl for sprint, LeftArrow for special,
    // RightArrow for sweep and UpArrow for jet.
    if (buttonJump.IsLocked() == false && Input.GetKeyDown(KeyCode.Space)) {
      CDBtnControl control = GetCDButtonScript(ButtonType.eBtn_Jump);
      control.OnPress(true);
    }
    if (buttonSprint.IsLocked() == false && Input.GetKeyDown(KeyCode.LeftControl)) {
      CDBtnControl control = GetCDButtonScript(ButtonType.eBtn_Sprint);
      control.OnPress(true);
    }
    if (buttonSpecial.IsLocked() == false && Input.GetKeyDown(KeyCode.LeftArrow)) {
      CDBtnControl control = GetCDButtonScript(ButtonType.eBtn_Special);
      control.OnPress(true);
    }
    if (buttonSweep.IsLocked() == false && Input.GetKeyDown(KeyCode.RightArrow)) {
      CDBtnControl control = GetCDButtonScript(ButtonType.eBtn_Sweep);
      control.OnPress(true);
    }
    if (buttonJet.IsLocked() == false && Input.GetKeyDown(KeyCode.UpArrow)) {
      CDBtnControl control = GetCDButtonScript(ButtonType.eBtn_Jet);
      control.OnPress(true);
    }
    
    // Only one-finger taps are handled. A tap on the left half of the screen means jump and one on
    // the right half means sweep, unless it lands inside a button's cached bounds, in which case
    // the method returns and leaves the tap to that button.
    if (Input.touchCount == 1) {
      Touch touch = Input.touches[0];

      if (touch.phase == TouchPhase.Began) {
        if (touch.position.x < Screen.width / 2) {
          if (buttonJump.IsLocked() == false) {
            CDBtnControl control = GetCDButtonScript(ButtonType.eBtn_Jump);
            if (Utilities.CheckInScreenSpaceRect(UICamera, control.GetBounds(), touch.position) == true) { return; }
            control.OnPress(true);
          }
        } else {
          if (buttonSweep.IsLocked() == false) {
            // On the right half, a tap on any of the four skill buttons is left to that button. If
            // the sweep button is locked, a tap there does nothing at all.
            if (Utilities.CheckInScreenSpaceRect(UICamera, GetCDButtonScript(ButtonType.eBtn_Sweep).GetBounds(), touch.position) == true 
             || Utilities.CheckInScreenSpaceRect(UICamera, GetCDButtonScript(ButtonType.eBtn_Jet).GetBounds(), touch.position) == true
             || Utilities.CheckInScreenSpaceRect(UICamera, GetCDButtonScript(ButtonType.eBtn_Special).GetBounds(), touch.position) == true
             || Utilities.CheckInScreenSpaceRect(UICamera, GetCDButtonScript(ButtonType.eBtn_Sprint).GetBounds(), touch.position) == true) { 
              return; 
            }
            
            CDBtnControl control = GetCDButtonScript(ButtonType.eBtn_Sweep);
            control.OnPress(true);
          }
        }
      }
    }
  }
  
  private void UpdateBuffText() {
    if (m_BuffTextItems.Count > 0) {
      // Buff texts come out first in, first out, one per interval. With the default 0.5 s
      // interval, three queued buffs appear over about one second.
      if ((Time.time - m_LastBuffTextShowTime) > BuffTextInterval) {
        m_LastBuffTextShowTime = Time.time;
        FloatTextControl script = null;
        if (buffTextQueue.Count > 0) {
          script = (FloatTextControl)(buffTextQueue.Dequeue());
        }
        if (null == script) {
          var go = NGUITools.AddChild(textContainer, buffText);
          script = go.GetComponent<FloatTextControl>();
          script.Initialize(buffTextQueue);
        }
        script.SetContent(m_BuffTextItems[0], false, Color.white);
        script.ShowText();
        m_BuffTextItems.RemoveAt(0);
      }
    }
  }
  
  private void UpdateDamageText() {
    int itemCount = m_DamageTextItemList.Count;
    // The count of items flushed in this frame picks the jitter scale from the curve.
    float distK = DamageTextPositionDist.Evaluate(itemCount);
    for (int i = 0; i < itemCount; ++i) {
      DamageTextItem item = m_DamageTextItemList[i];
      Vector3 pos = item.pos;
      DamageResult damage = item.damage;
      
      pos += new Vector3(DamageTextPosition.x, DamageTextPosition.y, 0.0f);
      // With the default DamageTextPosition (0, 0.5, 0.5, 0), each text is raised by 0.5 and
      // shifted along x by a random amount within ±0.5 × distK, with no vertical jitter.
      pos += new Vector3(UnityEngine.Random.Range(-DamageTextPosition.z, DamageTextPosition.z), UnityEngine.Random.Range(-DamageTextPosition.w, DamageTextPosition.w), 0.0f) * distK;
      
      FloatTextControl script = null;
      Queue queue = (damage.type == DamageResultType.eCritical) ? floatTextCriticalQueue : floatTextQueue;
      if (queue.Count > 0) {
        script = (FloatTextControl)(queue.Dequeue());
      }
      
      Vector2 newPos = (Vector2)FloatTextControl.TransformPosFromWorld2UI(pos);
      float maxValue = UnityEngine.Random.Range(DamageTextMaxPos.x, DamageTextMaxPos.y);
      // With the default DamageTextMaxPos, x is capped by a random value between 4.8 and 5.3, so
      // texts never pass that limit.
      newPos.x = Mathf.Min(maxValue, newPos.x);
      if (null == script) {
        var go = NGUITools.AddChild(textContainer, floatText);
        go.transform.position = newPos;
        script = go.GetComponent<FloatTextControl>();
        script.Initialize(queue);
      } else {
        script.transform.position = newPos;
      }
      script.SetContent(((int)damage.value).ToString(), damage.shielded, damage.color);
      script.ShowText();
      // The text shakes only when shakeParams.x is above a small threshold; shakeParams.y is the
      // shake time.
      if (script.shakeParams.x > 0.0001f) {
        iTween.ShakePosition(script.gameObject, iTween.Hash("amount", Vector3.one * script.shakeParams.x, "time", script.shakeParams.y));
      }
    }
    
    // The list is cleared after the flush, so each buffered damage text is shown exactly once.
    m_DamageTextItemList.Clear();
  }
  
  private struct DamageTextItem {
    public Vector3 pos;
    public DamageResult damage;
  }
  public void ShowDamageText(Vector3 pos, DamageResult damage) {
    DamageTextItem item;
    item.pos = pos;
    item.damage = damage;
    m_DamageTextItemList.Add(item);
  }
  
  public void ShowBuffText(string text) {
    m_BuffTextItems.Add(text);
  }
  
  public void ShowSpeechText(Bravebex.BattleSystem.Model.GroundLiveObject caster, string text, float time) {
    // Empty text or a zero duration is ignored.
    if (string.IsNullOrEmpty(text) || time == 0.0f) { return; }
    
    FloatTextControl script = null;
    if (speechTextQueue.Count > 0) {
      script = (FloatTextControl)(speechTextQueue.Dequeue());
    }
    if (null == script) {
      var go = NGUITools.AddChild(textContainer, speechText);
      script = go.GetComponent<FloatTextControl>();
      script.Initialize(speechTextQueue);
    }
    script.SetContent(text, false, Color.white);
    script.ShowFollowText(caster, time, caster.m_SpeechOffset);
  }
  
  public void ShowGameOverWindow() {
    gameOverUI.ShowWindow();
  }
  
  public void ShowSummaryWindow() {
    // The window is chosen by the runtime type of the scene manager: finite scenes use the finite
    // summary and everything else uses the infinite one.
    if (SceneManager.Instance is SceneManagerFinite) {
      summaryUIFinite.ShowWindow();
    } else {
      summaryUIInfinite.ShowWindow();
    }
  }
  
  public bool IsSummaryWindowShow() {
    if (SceneManager.Instance is SceneManagerFinite) {
      return summaryUIFinite.gameObject.activeInHierarchy;
    }
    return summaryUIInfinite.gameObject.activeInHierarchy;
  }
  
  public void ShowTimesUp(bool husongMode) {
    timesUp.Show(husongMode);
  }
  
  public void ShowPauseWindow() {
    pauseUI.OnPauseGame();
  }

  public void EnableGameUI(bool enable) { 
    this.isEnabled = enable;
    UpdateAngerEffect();
  }
  public bool IsGameUIEnabled() { return isEnabled; }
  
  public void ShowGameUI(bool show) {
    // Hides the whole HUD by switching off its camera instead of deactivating objects.
    UICamera.camera.enabled = show;
  }
  
  public void ShowSpecialSkillButton(string spriteName) {
    // An empty sprite name locks the special button instead of changing its sprite.
    if (string.IsNullOrEmpty(spriteName)) {
      buttonSpecial.SetLock(true);
    } else {
      buttonSpecial.SetLock(false);
      buttonSpecial.SetSprite(spriteName);
    }
  }

  public void ShowCountDown(float time, EventDelegate.Callback OnComplete = null) {
    // The distance bar stays hidden during the countdown; OnEntranceComplete shows it again, but
    // only in finite scenes.
    if (DistanceBar.activeSelf) {
      DistanceBar.SetActive(false);
    }
    
    CountDown.Show(time, OnComplete);
  }
  
  public void HideCountDown() {
    CountDown.Hide();
  }
  
  public float GetCountDown() {
    return CountDown.RemainedTime();
  }
  public void DirtyPlayerBloodBar() {
    // The bar is reset first and then pointed at the player controller instance again.
    BloodBar.ResetBar();
    BloodBar.SetTarget(CharacterController2D.Instance);
  }
  
  public void OnEntranceComplete() {
    if (SceneManager.Instance is SceneManagerFinite) {
      DistanceBar.SetActive(true);
    } else {
      DistanceBar.SetActive(false);
    }
  }
}
