// Stand-in for NGUI's UILabel (with the game's patched font-spacing members): holds text and style, and measures
// the text with a fixed advance (full-width characters 1 em, others half an em) since nothing is drawn.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }

	[SerializeField] protected UIFont mFont;
	[SerializeField] string mText = "";
	[SerializeField] int mMaxLineWidth = 0;
	[SerializeField] int mMaxLineCount = 0;
	[SerializeField] Effect mEffectStyle = Effect.None;
	[SerializeField] Color mEffectColor = Color.black;
	public Vector2 effectDistance = Vector2.one;

	/// Game patch: when applyReplaceFontSpacing is set, these replace the font's own spacing (in pixels).
	public bool applyReplaceFontSpacing = false;
	public int replaceFontSpacingX = 0;
	public int replaceFontSpacingY = 0;

	bool mWaiting = true;
	Vector2 mSize = Vector2.zero;

	public UIFont font
	{
		get { return mFont; }
		set { if (mFont != value) { mFont = value; MarkTextChanged(); } }
	}

	public string text
	{
		get { return mText; }
		set
		{
			string v = value ?? "";
			if (mText != v) { mText = v; MarkTextChanged(); }
		}
	}

	public int lineWidth
	{
		get { return mMaxLineWidth; }
		set { if (mMaxLineWidth != value) { mMaxLineWidth = value; MarkTextChanged(); } }
	}

	public int maxLineCount
	{
		get { return mMaxLineCount; }
		set { if (mMaxLineCount != value) { mMaxLineCount = value; MarkTextChanged(); } }
	}

	public Effect effectStyle
	{
		get { return mEffectStyle; }
		set { if (mEffectStyle != value) { mEffectStyle = value; MarkAsChanged(); } }
	}

	public Color effectColor
	{
		get { return mEffectColor; }
		set { if (mEffectColor != value) { mEffectColor = value; MarkAsChanged(); } }
	}

	/// Game patch: true while the text has changed and the label has not processed it yet (in its Update).
	public bool waitingCharacters { get { return mWaiting; } }

	public override Material material
	{
		get { return null; }
		set { }
	}

	/// Size of the printed text relative to the font size (the transform's scale is the font size in pixels).
	public override Vector2 relativeSize
	{
		get
		{
			if (mWaiting) Measure();
			return mSize;
		}
	}

	void MarkTextChanged()
	{
		mWaiting = true;
		MarkAsChanged();
	}

	float FontPixels
	{
		get
		{
			if (mFont != null && mFont.size > 0) return mFont.size;
			float s = cachedTransform.localScale.y;
			return (s > 0f) ? s : 16f;
		}
	}

	/// Lays the text out in lines (wrapping at lineWidth pixels, up to maxLineCount lines) and keeps the size.
	void Measure()
	{
		float px = FontPixels;
		float spacingX = applyReplaceFontSpacing ? replaceFontSpacingX / px : 0f;
		float spacingY = applyReplaceFontSpacing ? replaceFontSpacingY / px : 0f;
		float maxWidth = (mMaxLineWidth > 0) ? mMaxLineWidth / px : float.MaxValue;
		float width = 0f, line = 0f;
		int lines = (mText.Length > 0) ? 1 : 0;
		foreach (char c in mText)
		{
			if (c == '\n')
			{
				++lines;
				line = 0f;
				continue;
			}
			float advance = (c < 0x2000 ? 0.5f : 1f) + spacingX;
			if (line > 0f && line + advance > maxWidth)
			{
				++lines;
				line = 0f;
			}
			line += advance;
			if (line > width) width = line;
		}
		if (mMaxLineCount > 0 && lines > mMaxLineCount) lines = mMaxLineCount;
		mSize = new Vector2(width, lines > 0 ? lines + (lines - 1) * spacingY : 0f);
	}

	protected override void OnFill()
	{
		Measure();
		mWaiting = false;
	}

	/// Scales the label to its font size in pixels.
	public override void MakePixelPerfect()
	{
		float px = Mathf.RoundToInt(FontPixels);
		Transform t = cachedTransform;
		t.localScale = new Vector3(px, px, 1f);
		Vector3 pos = t.localPosition;
		t.localPosition = new Vector3(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y), pos.z);
	}
}
