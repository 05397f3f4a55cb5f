/*
 * Shows a Good, Great or Perfect grade popup with a blurred copy, driven by an Animator. Grade
 * turns on both containers and only the matching sprite pair, records the time and fires "In".
 * Update fires "Fade" after m_ShowTime, and OnFadeComplete hides both containers.
 */
using UnityEngine;

public class GradeTips : MonoBehaviour
{
    public float m_ShowTime = 1.0f;

    public UISprite m_Good;
    public UISprite m_GoodBlur;
    public UISprite m_Great;
    public UISprite m_GreatBlur;
    public UISprite m_Perfect;
    public UISprite m_PerfectBlur;
    public GameObject m_Container;
    public GameObject m_ContainerBlur;

    private Animator animator;
    private float m_LastShowTime;

    void Start()
    {
        animator = this.GetComponent<Animator>();
        // -1 means no fade is pending.
        m_LastShowTime = -1;
    }

    void Update()
    {
        // A grade at 5.0 with m_ShowTime 1 fades on the first frame after 6.0; resetting to -1
        // makes it fire once. A new Grade call restarts the timer.
        if (m_LastShowTime > 0 && Time.time - m_LastShowTime > m_ShowTime)
        {
            animator.SetTrigger("Fade");
            m_LastShowTime = -1;
        }
    }

    void OnFadeComplete()
    {
        m_Container.SetActive(false);
        m_ContainerBlur.SetActive(false);
    }

    public void Grade(GradeType type)
    {
        m_Container.SetActive(true);
        m_ContainerBlur.SetActive(true);
        m_Good.gameObject.SetActive(type == GradeType.Good);
        m_GoodBlur.gameObject.SetActive(type == GradeType.Good);
        m_Great.gameObject.SetActive(type == GradeType.Great);
        m_GreatBlur.gameObject.SetActive(type == GradeType.Great);
        m_Perfect.gameObject.SetActive(type == GradeType.Perfect);
        m_PerfectBlur.gameObject.SetActive(type == GradeType.Perfect);

        m_LastShowTime = Time.time;
        animator.SetTrigger("In");
    }
}
