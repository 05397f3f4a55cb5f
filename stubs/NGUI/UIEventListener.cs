// Stand-in of the NGUI plug-in: UIEventListener. The game only adds it to objects and names its
// VoidDelegate for its own click callbacks; nothing sets its delegates, so it holds none.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
}
