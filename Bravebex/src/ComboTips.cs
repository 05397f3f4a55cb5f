/*
 * Shows a combo count. SetCombo fills both labels and fires the "In" trigger, and Update fires
 * "Fade" once m_ShowTime seconds have passed. OnFadeComplete hides the container. A value of -1 in
 * m_LastShowTime means no fade is pending.
 */
using UnityEngine;

public class ComboTips : MonoBehaviour {
  public UILabel m_UILable;
  public UILabel m_UILableBlur;
  public GameObject m_Container;
  
  private Animator animator;
  private float m_LastShowTime = 0;
  public float m_ShowTime = 2;
  
  // Use this for initialization
  void Start () {
    animator = GetComponent<Animator>();
    m_LastShowTime = -1;
  }
  
  // Update is called once per frame
  void Update () {
    // Resetting the time to -1 after Fade makes the fade fire only once per SetCombo.
    if (m_LastShowTime > 0 && (Time.time - m_LastShowTime) > m_ShowTime) {
      Fade();
      m_LastShowTime = -1;
    }
  }
  
  void OnFadeComplete() {
    m_Container.SetActive(false);
  }
  
  public void SetCombo(int count) {
    m_Container.SetActive(true);
    m_UILable.text = count.ToString();
    m_UILableBlur.text = m_UILable.text;
    m_LastShowTime = Time.time;
    
    animator.SetTrigger("In");
  }
  
  public void Fade() {
    animator.SetTrigger("Fade");
  }
}
