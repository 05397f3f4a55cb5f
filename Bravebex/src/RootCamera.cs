/*
 * Manages the child cameras. On start it scales every camera's orthographic size so the view
 * matches the 16:9 reference at any aspect ratio. When the scene level changes, it recolours the
 * solid-colour cameras. It also offers shake, size and root-offset controls, reached through a
 * static instance set in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(ScreenResolution))]
public class RootCamera : MonoBehaviour {

	public GameObject m_CamRoot;
    public float m_DefaultOrthographicSize = 2.5f;

    private Camera[] m_Cameras;
    private float m_Ratio;
    private float m_MotionBlurSize;
    private Camera m_CharacterCamera;
    private SceneLevel m_LastSceneLevel;

    private static RootCamera instance;

	void Awake () 
    {
        // The camera list is gathered once in Awake, so cameras added later are not resized or
        // recoloured.
        m_Cameras = Utilities.GetComponentsInChildren<Camera>(gameObject);
        // Expects a scene object tagged CharacterCamera that carries a Camera.
        m_CharacterCamera = Utilities.FindWithTag("CharacterCamera").GetComponent<Camera>();
        instance = this;
    }
    
    void Start()
    {
        float scrRatio = ((float)Screen.width) / ((float)Screen.height);
        float refRatio = 1.777f;    //target resolution
        //16:9 size=2.5
        //x:y size = 2.5 * 1.777/x
        m_Ratio = refRatio / scrRatio;
        for (int i = 0, cnt = m_Cameras.Length; i < cnt; ++i)
        {
            Camera cam = m_Cameras[i];
            cam.orthographicSize = m_DefaultOrthographicSize * m_Ratio;
        }
    }

    void Update()
    {
        
        // Compares references, so the recolour runs on the first frame, because m_LastSceneLevel
        // starts null, and again whenever a different SceneLevel object is assigned.
        if (SceneManager.Instance.m_SceneLevel != m_LastSceneLevel)
        {
            for (int i = 0, cnt = m_Cameras.Length; i < cnt; ++i)
            {
                Camera cam = m_Cameras[i];
                if(cam.clearFlags == CameraClearFlags.SolidColor)
                {
                    cam.backgroundColor = SceneManager.Instance.m_SceneLevel.m_BackgroundColor;
                }
            }
            m_LastSceneLevel = SceneManager.Instance.m_SceneLevel;

        }
    }
    public void Shake(float amount, float time, float delay)
    {
		// Amounts that are effectively zero are ignored; otherwise the root is reset to the origin
		// so each shake starts from the same place.
		if(amount > 0.000001f)
		{
			gameObject.transform.position = Vector3.zero;
			iTween.ShakePosition(gameObject,iTween.Hash("amount",Vector3.one * amount,"time",time,"delay",delay));
		}
    }

    /// <summary>
    /// The size is given for the 16:9 reference and scaled like in Start; before Start runs,
    /// m_Ratio is 0 and every size becomes 0.
    /// </summary>
    public void SetOrthographicSize(float size)
    {
        for(int i=0,cnt = m_Cameras.Length; i < cnt; ++i)
        {
            m_Cameras[i].orthographicSize = size * m_Ratio;
        }
    }

    /// <summary>
    /// Moves the first child rather than this object, which the shake moves, so the offset and the
    /// shake combine.
    /// </summary>
    public void SetRootPosition(Vector3 pos)
    {
        this.transform.GetChild(0).localPosition = pos;
    }

    public Vector3 GetRootPosition()
    {
        return this.transform.GetChild(0).localPosition;
    }

    public void SetBlurSize(float size, float overbright)
    {
    }

    public Camera GetCharacterCamera()
    {
        return m_CharacterCamera;
    }

    public static RootCamera Instance()
    {
        return instance;
    }
}
