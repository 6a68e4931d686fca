// Stand-in for NGUI's UIWidget: the base of every widget; holds colour, alpha, pivot and depth, finds its panel and
// reports changes to it. Nothing is drawn.
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	protected Color mColor = Color.white;
	protected Pivot mPivot = Pivot.Center;
	protected int mDepth = 0;
	protected Transform mTrans;
	protected UIPanel mPanel;
	protected bool mStarted = false;
	protected bool mChanged = true;
	bool mActiveSilently = true;

	public Color color
	{
		get { return mColor; }
		set { if (mColor != value) { mColor = value; MarkAsChanged(); } }
	}

	public float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; color = c; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { if (mPivot != value) { mPivot = value; MarkAsChanged(); } }
	}

	public int depth
	{
		get { return mDepth; }
		set { if (mDepth != value) { mDepth = value; MarkAsChanged(); } }
	}

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
			return mPanel;
		}
	}

	public virtual Material material { get; set; }

	public virtual Texture mainTexture
	{
		get { Material mat = material; return (mat != null) ? mat.mainTexture : null; }
		set { }
	}

	/// Size of the widget before its transform's scale (1x1 for sprites and textures, whose scale is their size).
	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	/// Where the pivot lies inside the widget: x 0 (left) to -1 (right), y 0 (top) to 1 (bottom).
	public Vector2 pivotOffset
	{
		get
		{
			Vector2 v = Vector2.zero;
			if (mPivot == Pivot.Top || mPivot == Pivot.Center || mPivot == Pivot.Bottom) v.x = -0.5f;
			else if (mPivot == Pivot.TopRight || mPivot == Pivot.Right || mPivot == Pivot.BottomRight) v.x = -1f;
			if (mPivot == Pivot.Left || mPivot == Pivot.Center || mPivot == Pivot.Right) v.y = 0.5f;
			else if (mPivot == Pivot.BottomLeft || mPivot == Pivot.Bottom || mPivot == Pivot.BottomRight) v.y = 1f;
			return v;
		}
	}

	/// 1 while the widget would be shown (enabled, shown, active and not fully transparent), else 0.
	public int visibleFlag
	{
		get
		{
			float a = mColor.a;
			if (panel != null) a *= panel.alpha;
			return (enabled && mActiveSilently && gameObject.activeInHierarchy && a > 0.001f) ? 1 : 0;
		}
	}

	public void MarkAsChanged()
	{
		mChanged = true;
		if (panel != null) panel.MarkChanged();
	}

	/// Forgets the cached panel so the next access looks it up again.
	public void ParentHasChanged()
	{
		mPanel = null;
		MarkAsChanged();
	}

	/// Shows or hides the widget itself, without its enable or disable handling; its game object stays as its owner set it.
	public void SetActiveSilently(bool active)
	{
		mActiveSilently = active;
	}

	/// Rounds position and scale to whole pixels.
	public virtual void MakePixelPerfect()
	{
		Transform t = cachedTransform;
		Vector3 pos = t.localPosition;
		pos.x = Mathf.RoundToInt(pos.x);
		pos.y = Mathf.RoundToInt(pos.y);
		t.localPosition = pos;
		Vector3 scale = t.localScale;
		t.localScale = new Vector3(Mathf.RoundToInt(scale.x), Mathf.RoundToInt(scale.y), 1f);
	}

	protected virtual void Awake()
	{
		mTrans = transform;
	}

	protected virtual void OnEnable()
	{
		mPanel = null;
		MarkAsChanged();
	}

	void Start()
	{
		mStarted = true;
		OnStart();
	}

	protected virtual void OnStart() { }

	public virtual void Update()
	{
		if (mChanged)
		{
			mChanged = false;
			OnFill();
		}
	}

	/// Called from Update after a change (where NGUI would rebuild the geometry).
	protected virtual void OnFill() { }

	protected virtual void OnDisable()
	{
		if (mPanel != null) mPanel.MarkChanged();
		mPanel = null;
	}
}
