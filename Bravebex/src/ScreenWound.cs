/*
 * Plays Animator trigger InLong when current life is below m_LifeRatio of max (20% by default),
 * otherwise In.
 */
using UnityEngine;

public class ScreenWound : MonoBehaviour
{
    private Animator animator;
    public float m_LifeRatio = 0.2f;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void PlayWound(float lifeCur, float lifeMax)
    {
        if (lifeCur / lifeMax < m_LifeRatio)
        {
            animator.SetTrigger("InLong");
        }
        else
        {
            animator.SetTrigger("In");
        }
    }
}
