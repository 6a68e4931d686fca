// Stand-in for NGUI's UIAnchor: keeps its object at a side or corner of the UI camera's view, plus a relative offset.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	public Camera uiCamera = null;
	public Side side = Side.Center;
	/// Offset in parts of the view (0.5 is half of it).
	public Vector2 relativeOffset = Vector2.zero;

	void Update()
	{
		if (uiCamera == null) uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		if (uiCamera == null) return;

		Vector3 v = new Vector3(0.5f, 0.5f, 0f);
		if (side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft) v.x = 0f;
		else if (side == Side.TopRight || side == Side.Right || side == Side.BottomRight) v.x = 1f;
		if (side == Side.TopLeft || side == Side.Top || side == Side.TopRight) v.y = 1f;
		else if (side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight) v.y = 0f;
		v.x += relativeOffset.x;
		v.y += relativeOffset.y;

		Transform t = transform;
		v.z = uiCamera.WorldToViewportPoint(t.position).z;
		Vector3 pos = uiCamera.ViewportToWorldPoint(v);
		if (t.position != pos) t.position = pos;
	}
}
