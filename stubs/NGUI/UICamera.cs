// Stand-in of the NGUI plug-in: UICamera, the camera that sends touches to UI objects (OnClick,
// OnPress by SendMessage) on the layers of its mask; the host does the sending here.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public LayerMask eventReceiverMask = -1;
}
