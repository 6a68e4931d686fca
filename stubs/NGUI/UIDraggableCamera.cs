// Stand-in for NGUI's UIDraggableCamera: a camera moved by drags, with momentum, kept over the widgets of rootForBounds.
using UnityEngine;

public class UIDraggableCamera : MonoBehaviour
{
	public Transform rootForBounds;
	public Vector2 scale = Vector2.one;
	public UIDragObject.DragEffect dragEffect = UIDragObject.DragEffect.MomentumAndSpring;
	public float momentumAmount = 35f;

	protected Transform mTrans;
	Camera mCam;
	UIRoot mRoot;
	bool mPressed = false;
	Vector2 mMomentum = Vector2.zero;
	Bounds mBounds;

	public Vector2 currentMomentum
	{
		get { return mMomentum; }
		set { mMomentum = value; }
	}

	void Awake()
	{
		mTrans = transform;
		mCam = GetComponent<Camera>();
	}

	void Start()
	{
		mRoot = NGUITools.FindInParents<UIRoot>(gameObject);
	}

	/// Offset that would bring the widgets of rootForBounds back over the camera's view (in world space).
	public Vector3 CalculateConstrainOffset()
	{
		if (rootForBounds == null || rootForBounds.childCount == 0 || mCam == null) return Vector3.zero;
		mBounds = NGUIMath.CalculateAbsoluteWidgetBounds(rootForBounds);
		Rect r = mCam.rect;
		Vector3 bottomLeft = mCam.ScreenToWorldPoint(new Vector3(r.xMin * Screen.width, r.yMin * Screen.height, 0f));
		Vector3 topRight = mCam.ScreenToWorldPoint(new Vector3(r.xMax * Screen.width, r.yMax * Screen.height, 0f));
		Vector2 offset = NGUIMath.ConstrainRect(
			new Vector2(mBounds.min.x, mBounds.min.y), new Vector2(mBounds.max.x, mBounds.max.y),
			new Vector2(bottomLeft.x, bottomLeft.y), new Vector2(topRight.x, topRight.y));
		// Moving the content by offset is moving the camera by -offset: callers subtract it from the position.
		return new Vector3(offset.x, offset.y, 0f);
	}

	/// Moves the camera (at once or with a spring) so that it stays over the content; false when it already was.
	public virtual bool ConstrainToBounds(bool immediate)
	{
		if (mTrans != null && rootForBounds != null)
		{
			Vector3 offset = CalculateConstrainOffset();
			if (offset.magnitude > 0f)
			{
				if (immediate) mTrans.position -= offset;
				else
				{
					SpringPosition sp = SpringPosition.Begin(gameObject, mTrans.position - offset, 13f);
					sp.ignoreTimeScale = true;
					sp.worldSpace = true;
				}
				return true;
			}
		}
		return false;
	}

	/// Start (true) or end (false) of a drag; ending it springs the camera back over the content.
	public void Press(bool isPressed)
	{
		if (isPressed) mMomentum = Vector2.zero;
		mPressed = isPressed;
		if (isPressed)
		{
			SpringPosition sp = GetComponent<SpringPosition>();
			if (sp != null) sp.enabled = false;
		}
		else if (dragEffect == UIDragObject.DragEffect.MomentumAndSpring)
		{
			ConstrainToBounds(false);
		}
	}

	/// Moves the camera against a drag of delta screen pixels.
	public void Drag(Vector2 delta)
	{
		if (mRoot != null) delta *= mRoot.GetPixelSizeAdjustment(Screen.height);
		Vector2 offset = new Vector2(-delta.x * scale.x, -delta.y * scale.y);
		mTrans.localPosition += new Vector3(offset.x, offset.y, 0f);
		mMomentum = mMomentum * 0.33f + (mMomentum + offset * (0.01f * momentumAmount)) * 0.67f;
		if (dragEffect != UIDragObject.DragEffect.MomentumAndSpring && ConstrainToBounds(true)) mMomentum = Vector2.zero;
	}

	/// After a drag the camera glides on with its momentum, which fades away.
	void Update()
	{
		if (mPressed || dragEffect == UIDragObject.DragEffect.None || mMomentum == Vector2.zero) return;
		if (mMomentum.magnitude < 0.01f)
		{
			mMomentum = Vector2.zero;
			if (dragEffect == UIDragObject.DragEffect.MomentumAndSpring) ConstrainToBounds(false);
			return;
		}
		float f = 1f - Mathf.Exp(-9f * Time.deltaTime);
		Vector2 step = mMomentum * f;
		mMomentum -= step;
		mTrans.localPosition += new Vector3(step.x, step.y, 0f);
		if (dragEffect == UIDragObject.DragEffect.Momentum && ConstrainToBounds(true)) mMomentum = Vector2.zero;
	}
}
