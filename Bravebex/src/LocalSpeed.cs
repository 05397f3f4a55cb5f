/*
 * Slides the object left in local space at a rate scaled by the scene's global speed, only while
 * unpaused and only while its world x is below 10.
 */
using UnityEngine;

public class LocalSpeed : MonoBehaviour {
    public float m_LocalSpeed = 0f;

    private Vector3 m_InitialLocalPostion;

    void Awake()
    {
        m_InitialLocalPostion = transform.localPosition;
    }

    void Start()
    {
        // Resets to the authored local position only when parented somewhere other than the pool's
        // default root.
        if (transform.parent != null && transform.parent != PoolSpawner.DefaultRoot)
        {
            transform.localPosition = m_InitialLocalPostion;
        }
    }

    void Update () {
        if (!SceneManager.Instance.Pause)
        {
            if (transform.position.x < 10)
            {
                // Negative speeds are clamped to 0, so the object never moves right. Global speed
                // 2 and local speed 1 at 60 fps move 2 × 1 × (1/60) × 0.5 ≈ 0.017 per frame.
                m_LocalSpeed = Mathf.Max(0, m_LocalSpeed);

                Vector3 moveDelta = new Vector3(SceneManager.Instance.m_GlobalSpeed * m_LocalSpeed * Time.deltaTime * 0.5f, 0, 0);
                transform.localPosition -= moveDelta;
            }
        }
	}
}
