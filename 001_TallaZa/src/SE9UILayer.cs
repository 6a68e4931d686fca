using UnityEngine;

/// <summary>
/// One UI layer under SE9UIManager (Background, Panel, Draggable, Dialog, DialogDraggable,
/// Overlap): a depth slot of <see cref="size"/> steps seen by its own camera. The manager counts
/// the windows shown on it and compares <see cref="order"/> to decide which window may open over
/// which.
/// </summary>
public class SE9UILayer : MonoBehaviour
{
	/// <summary>Depth steps of this layer; also the most windows it shows at once.</summary>
	public int size = 10;

	/// <summary>Windows shown on this layer now (kept by SE9UIManager).</summary>
	public int count = 0;

	/// <summary>A window on a layer of higher order may open over the current window.</summary>
	public int order = 0;

	/// <summary>The camera that draws this layer (on the layer or a child of it).</summary>
	public new Camera camera
	{
		get { return this.GetComponentInChildren<Camera>(); }
	}

	/// <summary>The NGUI event camera of this layer; the manager masks it to block input.</summary>
	public UICamera uiCamera
	{
		get { return this.GetComponentInChildren<UICamera>(); }
	}

	/// <summary>The camera that scrolls list views on a draggable layer, or null.</summary>
	public UIDraggableCamera GetDraggableCamera()
	{
		return this.GetComponentInChildren<UIDraggableCamera>();
	}

	/// <summary>The spring that moves the layer, or null; repositioning turns it off.</summary>
	public SpringPosition GetSpringPosition()
	{
		return this.GetComponent<SpringPosition>();
	}
}
