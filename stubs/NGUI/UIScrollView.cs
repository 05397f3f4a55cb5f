// Stand-in of the NGUI plug-in: UIScrollView, a panel whose content is dragged. Dragging moves the
// object by d and its panel's clipOffset by -d; nothing is dragged here except through the callers.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();

	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;
	public OnDragNotification onStoppedMoving;

	/// <summary>Scrolls back to the start: undoes the panel's clip offset and stops a running spring.</summary>
	public void ResetPosition()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel == null) return;
		Vector2 offset = panel.clipOffset;
		transform.localPosition = transform.localPosition + new Vector3(offset.x, offset.y, 0f);
		panel.clipOffset = Vector2.zero;
	}
}
