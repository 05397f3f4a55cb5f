/*
 * Animates a sprite sheet by moving the main texture offset of the renderer's material across an
 * m_GridX by m_GridY grid. Play resets to frame 0. Update advances at most one frame per call once
 * the timer passes the frame time. GetNextFrame then chooses between a mirrored return, looping,
 * replaying up to the requested count, or stopping.
 */
using UnityEngine;

public class TextureSheetAnimation : MonoBehaviour {

    public float m_FPS = 24f;
	public int m_Frames = 1;
	public int m_GridX = 1;
	public int m_GridY = 1;
    public bool m_Loop = false;
    public bool m_Mirror = false;
    public bool m_PlayOnAwake = false;

    private bool m_Playing = false;
    private int m_CurrentFrame = 0;
    private float m_FrameTime = 0.1f;
    private float m_Timer = 0f;
    private int m_FrameDir = 1;
    private int m_PlayCount = 1;
    private int m_CurrentCount = 1;

    void Awake()
    {
        if (m_PlayOnAwake)
        {
            Play();
        }
    }

	// Update is called once per frame
	void Update () {
        if (m_Playing)
        {
            m_Timer += Time.deltaTime;
            // SetFrame resets the timer to 0, so any time beyond one frame is dropped.
            if (m_Timer > m_FrameTime)
            {
                GetNextFrame();
            }
        }
	}

    void GetNextFrame()
    {
        m_CurrentFrame += m_FrameDir;
        if (0 <= m_CurrentFrame && m_CurrentFrame < m_Frames)
        {
            SetFrame();
        }
        else if (m_Mirror && m_FrameDir > 0)
        {
            m_FrameDir = -1;
            m_CurrentFrame = m_Frames - 1;
            SetFrame();
        }
        else if (m_Loop)
        {
            m_CurrentFrame = 0;
            m_FrameDir = 1;
            SetFrame();
        }
        else if (m_CurrentCount < m_PlayCount)
        {
            ++m_CurrentCount;
            m_CurrentFrame = 0;
            m_FrameDir = 1;
            SetFrame();
        }
        else
        {
            m_Playing = false;
        }
    }

	void SetFrame()
	{
		m_Timer = 0f;

		// gridY holds the column and gridX the row. For example, on a 4 by 2 grid, frame 5 gives
		// column 1 and row 1, so the offset is (0.25, 0.5).
		int gridX = m_CurrentFrame / m_GridX;
        int gridY = m_CurrentFrame % m_GridX;
		Vector2 offset = new Vector2((float)gridY / m_GridX, (float)gridX / m_GridY);
		renderer.material.SetTextureOffset("_MainTex", offset);
	}

	public void Play(float overrideFPS = -1, int count = 1)
	{
		// Refuses to play a sheet that has more frames than grid cells.
		if (m_Frames > m_GridX * m_GridY)
		{
			Debuger.LogError("Invalid Frames");
			return;
		}

		m_Playing = true;
		m_PlayCount = count;
		// A positive overrideFPS replaces m_FPS for this play.
		m_FrameTime = overrideFPS > 0 ? 1f / overrideFPS : 1f / m_FPS;
		m_CurrentFrame = 0;
        m_CurrentCount = 1;
		m_FrameDir = 1;
		SetFrame();
	}
}
