/*
 * A cooldown button that covers itself with the CDMask sprite and turns its collider off while it
 * cools down, while it is locked, or while the game UI is disabled. It passes presses to the
 * registered callbacks only while the collider is on. Awake looks up the child sprites CDMask,
 * Background, Foreground and Lock, and records the mask and background alphas so RefreshMask can
 * restore them when the button leaves the disabled look. Callers drive it through UpdateRate.
 * SetEnable and SetLock only store flags, so they show on the next refresh, although SetLock
 * toggles the lock sprite at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class CDBtnControl : MonoBehaviour {
  private UISprite cdMask;
  private UISprite background;
  private UISprite foreground;
  private UISprite lockMask;
  private BoxCollider2D boxCollider;
  private bool isLocked = false;
  private float originalBackgroundTrans;
  private float originalMaskTrans;
  
  /// <summary>
  /// OnPress invokes these in list order, and each one receives this button's GameObject.
  /// </summary>
  public List<UIEventListener.VoidDelegate> onPressDown = new List<UIEventListener.VoidDelegate>();

  public float cdBackgroundTransparency = 0.5f;
  public float cdMaskTransparentcy = 0.3f;
  public float disableBackgroundTransparency = 0.5f;
  public float disableMaskTransparentcy = 0.5f;
  
  private float curTime = 1f;
  private float maxTime = 1f;
  public float CurTime { get { return curTime; } set { curTime = value; } }
  public float MaxTime { get { return maxTime; } set { maxTime = value; } }
  /// <summary>
  /// RefreshMask sets this to false when it sees a negative maxTime, and nothing in this class sets
  /// it back. After that, the one-argument UpdateRate does nothing and only the two-argument
  /// overload refreshes the mask.
  /// </summary>
  private bool isCDButton = true;
  private bool isRotation = true;
  
  private Bounds realBounds;
  
  public void SetRotation(bool isRotation) { this.isRotation = isRotation; }
  
  public void UpdateRate(float curTime) {
    if (!isCDButton) return;
    
    this.curTime = curTime;
    
    RefreshMask();
  }
  
  public void UpdateRate(float curTime, float maxTime) {
    this.curTime = curTime;
    this.maxTime = maxTime;
    
    RefreshMask();
  }
  
  private bool isEnabled = true;
  private void RefreshMask() { 
    // The disabled state is checked before any cooldown: the mask fully covers the button at the
    // disable alpha, and clicks are blocked whatever curTime is.
    if (isEnabled == false || UIInterface.Instance.IsGameUIEnabled() == false || isLocked == true) {
      cdMask.fillAmount = 1.0f;
      cdMask.gameObject.SetActive(true);

      cdMask.alpha = disableMaskTransparentcy;
      boxCollider.enabled = false;
      
      background.alpha = disableBackgroundTransparency;
      return;
    }
    
    cdMask.alpha = originalMaskTrans;
    background.alpha = originalBackgroundTrans;
    
    // A negative maxTime marks a button with no cooldown, so it is always clickable and has no
    // mask.
    if (maxTime < 0.0f) {
      isCDButton = false;
      
      boxCollider.enabled = true;
      cdMask.gameObject.SetActive(false);
      return;
    }
    
    // This is the fraction of cooldown still left. For example, curTime 1 and maxTime 4 give 0.75,
    // so the mask stays and the collider is off. Once curTime reaches or passes maxTime, the value
    // is 0 or below and the button becomes clickable.
    float curPercentage = 1f - curTime / maxTime;
    if (isRotation) {
      cdMask.fillAmount = curPercentage;
    } else {
      cdMask.fillAmount = 1.0f;
    }
    if (curPercentage > 0.0f) {
      boxCollider.enabled = false;
      cdMask.gameObject.SetActive(true);

      cdMask.alpha = cdMaskTransparentcy;
      background.alpha = cdBackgroundTransparency;
    } else {
      boxCollider.enabled = true;
      cdMask.gameObject.SetActive(false);
    }
  }

  private void Awake() {
    // Add Listener to the object.
    if (gameObject.GetComponent<UIEventListener>() == null)
      gameObject.AddComponent<UIEventListener>();
    
    Transform cdMaskTransform = transform.FindChild("CDMask");
    Transform backgroundTransform = transform.FindChild("Background");
    Transform foregroundTransform = transform.FindChild("Foreground");
    
    cdMask = cdMaskTransform.GetComponent<UISprite>();
    cdMask.fillAmount = 0f;
    lockMask = transform.FindChild("Lock").GetComponent<UISprite>();
    background = backgroundTransform.GetComponent<UISprite>();
    foreground = foregroundTransform.GetComponent<UISprite>();
    
    boxCollider = transform.GetComponent<BoxCollider2D>();
    
    // The bounds are cached here and again in Start. GetBounds returns this cached copy, not the
    // collider's live bounds.
    realBounds = boxCollider.bounds;
    
    originalMaskTrans = cdMask.alpha;
    originalBackgroundTrans = background.alpha;
  }
  
  private void Start() {
    realBounds = boxCollider.bounds;
  }
  
  public void OnPress(bool pressed = true) {
    if (pressed == false) return;
    // Presses made by code, such as the manager's keyboard shortcuts, are also dropped while
    // cooldown, lock or disable has turned the collider off.
    if (boxCollider.enabled == false) return;
    for (int i = 0; i < onPressDown.Count; ++i) {
      onPressDown[i].Invoke(gameObject);
    }
    return;
  }
  
  public void SetEnable(bool bEnable) {
    isEnabled = bEnable;
  }
  
  public void SetLock(bool bLock) {
    isLocked = bLock;
    lockMask.gameObject.SetActive(bLock);
  }
  
  public void SetSprite(string name) {
    foreground.spriteName = name;
  }
  
  public bool IsLocked() { return isLocked; }
  
  public Bounds GetBounds() { return realBounds; }
}
