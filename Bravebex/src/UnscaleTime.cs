/*
 * Keeps the particle systems under this object animating when the game's time scale is slowed or
 * stopped. While m_Enable is set, Update advances each active system by the real frame time,
 * capped at Time.maximumDeltaTime, through Simulate. Enable(false) hands the systems back to
 * normal playback with Play.
 */
using UnityEngine;

public class UnscaleTime : MonoBehaviour {

    public bool m_Enable = false;

    ParticleSystem[] particleSystems;

    void Start()
    {
        particleSystems = Utilities.GetComponentsInChildren<ParticleSystem>(gameObject);
    }

    void Update()
    {
        if (m_Enable && particleSystems != null)
        {
            for (int i = 0; i < particleSystems.Length; ++i)
            {
                ParticleSystem sfxPS = particleSystems[i];
                if (sfxPS.gameObject.activeInHierarchy)
                {
                    float skippedTime = Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);
                    // restart is false, so each call continues from the current state instead of
                    // rewinding.
                    particleSystems[i].Simulate(skippedTime, false, false);
                }
            }
        }
    }

    public void Enable(bool enable)
    {
        m_Enable = enable;
        if (!m_Enable)
        {
            if (particleSystems != null)
            {
                for (int i = 0; i < particleSystems.Length; ++i)
                {
                    particleSystems[i].Play(false);
                }
            }
        }
    }
}
