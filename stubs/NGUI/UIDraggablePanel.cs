// Stand-in for NGUI's UIDraggablePanel: a clipped panel whose content can be moved and is kept within the clip area.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	UIPanel mPanel;
	Bounds mBounds;
	bool mCalculatedBounds = false;

	UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }

	Bounds bounds
	{
		get
		{
			if (!mCalculatedBounds)
			{
				mCalculatedBounds = true;
				mBounds = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
			}
			return mBounds;
		}
	}

	/// Moves the panel by a local offset while keeping the clip area in place on screen.
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		Vector4 cr = panel.clipRange;
		cr.x -= relative.x;
		cr.y -= relative.y;
		panel.clipRange = cr;
	}

	/// Moves the content back inside the clip area; false when it already was.
	public bool RestrictWithinBounds(bool instant)
	{
		Vector4 cr = panel.clipRange;
		if (cr.z == 0f || cr.w == 0f) return false;
		Bounds b = bounds;
		Vector3 constraint = panel.CalculateConstrainOffset(b.min, b.max);
		if (constraint.magnitude > 0.001f)
		{
			MoveRelative(constraint);
			return true;
		}
		return false;
	}

	/// Recalculates the content bounds (the game uses no scroll bars).
	public void UpdateScrollbars(bool recalculateBounds)
	{
		if (recalculateBounds) mCalculatedBounds = false;
	}
}
