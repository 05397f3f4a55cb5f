/*
 * Moves the camera right on each unpaused frame and adds the same offset to the static Delta,
 * which MotionEffect uses to keep effects with the view.
 */
using UnityEngine;

public class MotionCamera : MonoBehaviour {

    public float m_SpeedFactor = 1f;
	
	[Range(0, 1)]
    public float m_SpeedScale = 0.3f;
	
	public static Vector3 Delta;

    void Awake()
    {
        Delta = Vector3.zero;
    }
	
	void Update () {
        if (!SceneManager.Instance.Pause)
        {
			
			// m_SpeedScale blends from 1 toward the global speed; speed 2 with a scale of 0.3
			// gives 1.3.
			float scale = Mathf.Lerp(1,SceneManager.Instance.m_GlobalSpeed,m_SpeedScale);
            float moveDelta = m_SpeedFactor * Time.deltaTime * scale * 3;
            Delta.x += moveDelta;
            transform.position += new Vector3(moveDelta, 0f, 0f);
        }
	}
}
