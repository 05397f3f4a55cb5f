/*
 * While spawned, raises named child cameras of the RootCamera above other cameras by adding
 * m_HightlightDepth to their depth. Awake finds the cameras and backs up their depths, Start
 * applies the offset, and OnDeSpawn puts the saved depths back.
 */
using System.Collections.Generic;
using UnityEngine;

#region Highlight
[RequireComponent(typeof(Poolable))]
public class Highlight : MonoBehaviour
{
	public float m_HightlightDepth = 10;
	
	private List<float> m_BackupDepths = new	List<float>();
	private List<Camera> m_HighlightCameras = new List<Camera>();

    private Camera m_MinDepthCamera;
    private bool m_MinDepthCameraClearFlagsChanged = false;

	public List<string> m_HighlightCameraNames;
	void Awake()
	{
		m_BackupDepths.Clear();
        m_HighlightCameras.Clear();
        m_MinDepthCamera = null;
		
		Transform camTransform = RootCamera.Instance().transform;
		
        for (int j = 0; j < m_HighlightCameraNames.Count; j++)
		{
		    Transform tr = camTransform.Find(m_HighlightCameraNames[j]);
            if (tr != null)
			{
                Camera camera = tr.GetComponent<Camera>();
			    if (camera != null)
			    {
			        m_BackupDepths.Add(camera.depth);
			        m_HighlightCameras.Add(camera);

                    // The lowest-depth camera among them is remembered so that Start can adjust
                    // its clear flags.
                    if (m_MinDepthCamera == null || camera.depth < m_MinDepthCamera.depth)
			        {
			            m_MinDepthCamera = camera;
			        }
			    }
			}
		}
	}
	#region unity functions
	
	void Start()
	{
		for (int i = 0; i < m_HighlightCameras.Count; i++)
		{
			m_HighlightCameras[i].depth += m_HightlightDepth;
		}

	    // If that camera clears nothing, it is set to clear depth. The change is recorded so that
	    // OnDeSpawn reverts only what Start altered.
	    if (m_MinDepthCamera != null && m_MinDepthCamera.clearFlags == CameraClearFlags.Nothing)
	    {
	        m_MinDepthCamera.clearFlags = CameraClearFlags.Depth;
	        m_MinDepthCameraClearFlagsChanged = true;
	    }
	    else
	    {
	        m_MinDepthCameraClearFlagsChanged = false;
	    }
	}
	
	void OnDeSpawn()
	{
		for (int i = 0; i < m_HighlightCameras.Count; i++)
		{
			// Indexes line up because both lists are filled together in Awake.
			m_HighlightCameras[i].depth = m_BackupDepths[i];
		}

	    if (m_MinDepthCameraClearFlagsChanged && m_MinDepthCamera != null)
	    {
	        m_MinDepthCamera.clearFlags = CameraClearFlags.Nothing;
	    }
    }
	
	#endregion
}
#endregion
