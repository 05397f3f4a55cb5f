/*
 * Plays the movie named in m_CGName full screen on Start, letterboxed on black and skippable by
 * input.
 */
using UnityEngine;

public class CGPlayer : MonoBehaviour
{
    public string m_CGName;

    private void Start()
    {
        Handheld.PlayFullScreenMovie(m_CGName, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
    }
}
