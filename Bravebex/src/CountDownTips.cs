/*
 * Shows a countdown label. Show records the start time, duration and completion callback and opens
 * the container. While the container is active, Update either refreshes the number or, once the
 * elapsed time passes the duration, hides the container and invokes the callback. Hiding stops
 * further checks, so the callback fires once per Show. Once the remaining time drops below
 * m_UrgentTime, the animator's "CountDown" flag is set.
 */
using UnityEngine;

public class CountDownTips : MonoBehaviour {
  public UILabel m_UILable;
  public GameObject m_Container;
  public float m_UrgentTime = 10;
  public Color m_ColorTint = Color.white;

  private float m_CountDown;
  private float m_ShowStartTime;
  private EventDelegate.Callback OnCountDownComplete;
  private Animator animator;
  
  void Awake() {
    animator = GetComponent<Animator>();
    animator.SetBool("CountDown", false);
  }
  
  // Update is called once per frame
  void Update () {
    if (m_Container.activeInHierarchy) {
      if (Time.time - m_ShowStartTime > m_CountDown) {
        // The container is hidden before the callback runs, so the callback can call Show again
        // without being undone.
        Hide();
        if (null != OnCountDownComplete) {
          OnCountDownComplete();
        }
      } else {
        UpdateText();
      }
    }
  }
  
  public void Show(float time, EventDelegate.Callback OnComplete) {
    m_ShowStartTime = Time.time;
    m_CountDown = time;
    m_Container.SetActive(true);
    OnCountDownComplete = OnComplete;
    animator.SetBool("CountDown", false);
    UpdateText();
  }
  
  public void Hide() {
    m_Container.SetActive(false);
  }
  
  public float RemainedTime() {
    // Returns -1 while hidden; otherwise the duration minus the elapsed time.
    return m_Container.activeSelf ? (m_CountDown - (Time.time - m_ShowStartTime)) : -1;
  }
  
  private void UpdateText() {
    float countdown = RemainedTime();
    if (countdown < m_UrgentTime) {
      animator.SetBool("CountDown", true);
    }
    m_UILable.color = m_ColorTint;
    // Truncates toward zero, so 3.7 seconds shows as "3".
    m_UILable.text = ((int)countdown).ToString();
  }
}
