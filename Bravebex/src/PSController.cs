/*
 * Collects the particle systems, mesh renderers and animators under a GameObject and switches them
 * together. A played flag makes Play a no-op until Stop clears it.
 */
using UnityEngine;

public class PSController
{
    public void Initialize(GameObject go, bool bReset = true)
    {
        // Each array is gathered only while still null, so a second call with another object keeps
        // the first object's components.
        if(ps == null && go != null)
        {
            ps = Utilities.GetComponentsInChildren<ParticleSystem>(go);
        }

        if(renderers == null && go != null)
        {
            renderers = Utilities.GetComponentsInChildren<MeshRenderer>(go);
        }

        if(animators == null && go != null)
        {
            animators = Utilities.GetComponentsInChildren<Animator>(go);
        }

        // Resetting runs Stop, which halts the particles, hides the mesh renderers and clears the
        // played flag.
        if(bReset)
        {
            Stop();
        }
    }

	public void Play()
    {
        if (played)
            return;

        if (ps != null)
        {
            for (int i = 0, length = ps.Length; i < length; ++i)
            {
                ParticleSystem ps_i = ps[i];
                // Time is rewound to 0 so the effect restarts from its beginning. Play(false) acts
                // on each system alone, since children are already in the array.
                ps_i.time = 0;
				ps_i.enableEmission = true;
				ps_i.Play (false);
            }
        }

        if(renderers != null)
        {
            for(int i = 0, length = renderers.Length; i < length; ++i)
            {
                renderers[i].enabled = true;
            }
        }

        played = true;
    }

    public void Stop()
    {
        if(ps != null)
        {
            for(int i = 0, length = ps.Length; i < length; ++i)
            {
                ParticleSystem ps_i = ps[i];
                ps_i.Stop(false);
            }
        }

        if(renderers != null)
        {
            for(int i = 0, length = renderers.Length; i < length; ++i)
            {
                // Hiding renderers on Stop and showing them on Play keeps mesh parts in step with
                // the particles.
                renderers[i].enabled = false;
            }
        }

        played = false;
    }

    public bool IsPlaying()
    {
        return played;
    }

    /// <summary>
    /// Speed applies to particles and animators only, and leaves the played flag unchanged.
    /// </summary>
    public void SetSpeed(float playSpeed)
    {
        if (ps != null)
        {
            for (int i = 0, length = ps.Length; i < length; ++i)
                ps[i].playbackSpeed = playSpeed;
        }
        if(animators != null)
        {
            for(int i = 0, length = animators.Length; i < length; ++i)
            {
                animators[i].speed = playSpeed;
            }
        }
    }

    bool played = false;
    ParticleSystem[] ps = null;
    MeshRenderer[] renderers = null;
    Animator[] animators = null;
}
