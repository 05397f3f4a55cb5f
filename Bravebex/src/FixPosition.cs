using UnityEngine;

[ExecuteInEditMode]
public class FixPosition : MonoBehaviour {

    public Vector3 m_Position;

	// Use this for initialization
    void Awake()
    {
        // Also applied at Awake and Start so it is in place before the first frame.
        Update();
	}
	
    void Start()
    {
        Update();
    }

	// Update is called once per frame
	void Update ()
    {
        transform.position = m_Position;
	}
}
