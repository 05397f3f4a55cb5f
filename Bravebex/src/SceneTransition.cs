/*
 * Plays a transition animation after a delay and, in Transits, replaces the current scene level
 * with a fresh copy of m_Scene. After Start the animator stays disabled until m_Delay has passed
 * in speed-scaled time. From then on, its playback speed follows the square root of the global
 * game speed. Transits carries the old level's settings over to the new one, destroys the old
 * level, clears the Enemy pool cache and raises OnTransits, doing so at most once after each
 * Start.
 */
using UnityEngine;

[RequireComponent(typeof(Poolable))]
public class SceneTransition : MonoBehaviour {

    public delegate void EventOnTransits();
    public SceneLevel m_Scene;
    public float m_Delay = 0f;
    public EventOnTransits OnTransits;

    /// <summary>
    /// Reset in Start; it makes repeated Transits calls do nothing.
    /// </summary>
    private bool m_Transited = false;

    private Animator animator;
    private float m_StartTime = 0;

    void Awake() {
        animator = GetComponent<Animator>();
    }
	// Use this for initialization
	void Start () {
        m_Transited = false;
        m_StartTime = Time.time;

        animator.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
        // The square root softens the global speed. A global speed of 4 plays the animation at 2x
        // and also makes the delay run out twice as fast.
        float speed = Mathf.Sqrt(SceneManager.Instance.m_GlobalSpeed);

        if (!animator.enabled)
        {
            if ((Time.time - m_StartTime) * speed > m_Delay)
            {
                animator.enabled = true;
            }
        }

        animator.speed = speed;
	}

    void Transits() {
        if (!m_Transited)
        {
            // Each setting to keep is read before the old level is destroyed and then copied onto
            // the new instance.
            SceneLevel oldScene = SceneManager.Instance.m_SceneLevel;
            string oldDustType = oldScene.m_DustType;
            string oldSceneType = oldScene.m_SceneType;
            string oldSceneName = oldScene.name;
            var oldNextLevelList = oldScene.NextLevel;
            var oldDistanceLength = oldScene.DistanceLength;
            var oldLevelEndDistance = oldScene.LevelEndDistance;

            var oldCoinRatio = oldScene.m_CoinRatio;
            var oldCanResurgence = oldScene.m_CanResurgence;
            Destroy(SceneManager.Instance.m_SceneLevel.gameObject);

            PoolSpawner.ClearCache(Poolable.Priority.Enemy);

            if (m_Scene != null)
            {
                GameObject g = Instantiate(m_Scene.gameObject) as GameObject;
                SceneLevel newScene = g.GetComponent<SceneLevel>();
                newScene.name = oldSceneName;
                newScene.m_DustType = oldDustType;
                newScene.m_SceneType = oldSceneType;
                newScene.NextLevel = oldNextLevelList;
                newScene.DistanceLength = oldDistanceLength;
                newScene.LevelEndDistance = oldLevelEndDistance;
                newScene.m_CanResurgence = oldCanResurgence;
                newScene.m_CoinRatio = oldCoinRatio;

                // From here on, readers of m_SceneLevel, such as the FastPhysics floor, see the
                // new level.
                SceneManager.Instance.m_SceneLevel = newScene;
            }

            if (OnTransits != null)
            {
                OnTransits();
            }

            m_Transited = true;
        }
    }
}
