// Stand-in for NGUI's UIPanel: groups the widgets below it; holds alpha and the clip range, tells whether any of
// its widgets changed in the last frame, and keeps a target inside the clip area. Nothing is drawn.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public bool widgetsAreStatic = false;
	float mAlpha = 1f;
	Vector4 mClipRange = Vector4.zero;

	bool mChanged = true;
	bool mChangedLastFrame = false;

	public float alpha
	{
		get { return mAlpha; }
		set { float v = Mathf.Clamp01(value); if (mAlpha != v) { mAlpha = v; mChanged = true; } }
	}

	/// Clipping area in the panel's local space: x, y centre, z, w size (zero size: no clipping).
	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { if (mClipRange != value) { mClipRange = value; mChanged = true; } }
	}

	/// Game patch: whether a widget of this panel changed during the previous frame.
	public bool changedLastFrame { get { return mChangedLastFrame; } }

	public void MarkChanged() { mChanged = true; }

	/// Brings every widget below the panel up to date at once.
	public void Refresh()
	{
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
		for (int i = 0; i < widgets.Length; ++i) widgets[i].Update();
		mChanged = true;
	}

	void LateUpdate()
	{
		mChangedLastFrame = mChanged;
		mChanged = false;
	}

	/// Offset that moves the bounds min..max back inside the clip area.
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		float cx = mClipRange.z * 0.5f, cy = mClipRange.w * 0.5f;
		Vector2 offset = NGUIMath.ConstrainRect(min, max, new Vector2(mClipRange.x - cx, mClipRange.y - cy), new Vector2(mClipRange.x + cx, mClipRange.y + cy));
		return new Vector3(offset.x, offset.y, 0f);
	}

	/// Moves target (at once, or with a spring) so that its widgets lie inside the clip area; false when nothing moved.
	public bool ConstrainTargetToBounds(Transform target, bool immediate)
	{
		if (mClipRange.z == 0f || mClipRange.w == 0f) return false;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, target);
		Vector3 offset = CalculateConstrainOffset(b.min, b.max);
		if (offset.magnitude <= 0f) return false;
		if (immediate)
		{
			target.localPosition += offset;
			SpringPosition sp = target.GetComponent<SpringPosition>();
			if (sp != null) sp.enabled = false;
		}
		else
		{
			SpringPosition sp = SpringPosition.Begin(target.gameObject, target.localPosition + offset, 13f);
			sp.ignoreTimeScale = true;
			sp.worldSpace = false;
		}
		return true;
	}
}
