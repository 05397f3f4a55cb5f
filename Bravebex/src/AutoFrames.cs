/*
 * Plays a flip-book animation by showing one object from a list at a time. Awake hides every
 * frame. Each Update advances a timer, hides all frames again and shows the frame picked by
 * elapsed time times frame rate, wrapping around the list.
 */
using UnityEngine;

public class AutoFrames : MonoBehaviour
{
    public float fFrameRate = 10f;
    public bool ingnoreTimeScale = true;
    public GameObject[] frames;
    private float playingTime;

    private void Awake()
    {
        Stop();
    }

    public void Stop()
    {
        for (int i = 0; i < frames.Length; ++i)
        {
            frames[i].SetActive(false);
        }
    }

    // Update is called once per frame
    private void Update()
    {
        playingTime += ingnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        Stop();
        // For example, at 10 frames per second and 0.86 s elapsed, 8.6 rounds to 9, and with 4
        // frames 9 % 4 shows frame 1.
        int index = Mathf.RoundToInt(playingTime * fFrameRate) % frames.Length;
        frames[index].SetActive(true);
    }
}
