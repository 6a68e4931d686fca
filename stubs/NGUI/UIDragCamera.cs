// Stand-in for NGUI's UIDragCamera: hands the press and drag messages its object receives to a draggable camera.
using UnityEngine;

public class UIDragCamera : MonoBehaviour
{
	public UIDraggableCamera draggableCamera;

	void OnPress(bool isPressed)
	{
		if (enabled && gameObject.activeInHierarchy && draggableCamera != null) draggableCamera.Press(isPressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && gameObject.activeInHierarchy && draggableCamera != null) draggableCamera.Drag(delta);
	}
}
