using UnityEngine;

/// <summary>
/// Attaching this script to a camera will turn it into an NGUI-compatible viewport camera that can be rendered into a texture.
/// Technically you don't need to attach this script to an orthographic camera, but there is no incentive to do otherwise.
/// Example of such a camera is shown in the DragDrop tutorial under "Drag and Drop (Render Into Texture)".
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	/// <summary>
	/// Generated camera that this viewport camera will be associated with.
	/// </summary>
	
	public Camera sourceCamera;

	/// <summary>
	/// The top-left point of the area you want to see.
	/// </summary>

	public Transform topLeft;

	/// <summary>
	/// The bottom-right of the area you want to see.
	/// </summary>

	public Transform bottomRight;

	/// <summary>
	/// Full size of the orthographic camera. Should some day remain constant.
	/// </summary>

	public float fullSize = 1f;
	
	Camera mCam;
	
	void Start ()
	{
		mCam = camera;
		
		// Falls back to the camera tagged MainCamera.
		if (sourceCamera == null)
		{
			sourceCamera = Camera.main;
		}
	}

	/// <summary>
	/// Adjust the viewport camera accordingly.
	/// </summary>

	void LateUpdate ()
	{
		// Without both corners the camera keeps its last rect and size.
		if (topLeft != null && bottomRight != null)
		{
			// World position of the top left corner
			Vector3 topLeftPos = sourceCamera.WorldToScreenPoint(topLeft.position);

			// World position of the bottom right corner
			Vector3 bottomRightPos = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Bounds of the top-left and bottom-right corners 
			Rect rect = new Rect(
				topLeftPos.x / Screen.width,
				bottomRightPos.y / Screen.height,
				(bottomRightPos.x - topLeftPos.x) / Screen.width,
				(topLeftPos.y - bottomRightPos.y) / Screen.height);

			// Half-height is scaled by the region's share of the screen: fullSize 2 with a region
			// a quarter of the screen tall gives an orthographic size of 0.5.
			float height = fullSize * rect.height;

			// Update the NGUI-specific parameters
			if (rect != mCam.rect) mCam.rect = rect;
			// Values are written only when they differ, so an unchanged region leaves the camera
			// untouched each frame.
			if (mCam.orthographicSize != height) mCam.orthographicSize = height;
		}
	}
}
