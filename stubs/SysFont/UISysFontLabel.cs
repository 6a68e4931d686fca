// Stand-in for the SysFont plug-in's UISysFontLabel: an NGUI widget drawing text with the system font. Nothing is
// drawn: the text is "rendered" in the widget's next Update, where its size in pixels is measured (full-width
// characters one font size wide, others half).
using UnityEngine;

public class UISysFontLabel : UIWidget
{
	string mText = "";
	int mFontSize = 18;
	SysFont.Alignment mAlignment = SysFont.Alignment.Left;

	bool mRendered = false;
	int mWidthPixels = 0;
	int mHeightPixels = 0;

	public string Text
	{
		get { return mText; }
		set
		{
			string v = value ?? "";
			if (mText != v) { mText = v; Invalidate(); }
		}
	}

	public int FontSize
	{
		get { return mFontSize; }
		set { if (mFontSize != value) { mFontSize = value; Invalidate(); } }
	}

	public SysFont.Alignment Alignment
	{
		get { return mAlignment; }
		set { if (mAlignment != value) { mAlignment = value; Invalidate(); } }
	}

	/// Whether the current text has been rendered (and measured).
	public bool IsRendered { get { return mRendered; } }

	public int TextWidthPixels { get { return mWidthPixels; } }

	public int TextHeightPixels { get { return mHeightPixels; } }

	public override Material material { get { return null; } set { } }

	void Invalidate()
	{
		mRendered = false;
		MarkAsChanged();
	}

	protected override void OnFill()
	{
		float width = 0f, line = 0f;
		int lines = 1;
		foreach (char c in mText)
		{
			if (c == '\n')
			{
				++lines;
				line = 0f;
				continue;
			}
			line += (c < 0x2000) ? 0.5f : 1f;
			if (line > width) width = line;
		}
		mWidthPixels = Mathf.CeilToInt(width * mFontSize);
		mHeightPixels = (mText.Length > 0) ? Mathf.CeilToInt(lines * mFontSize * 1.2f) : 0;
		mRendered = true;
	}

	/// Scales the widget to the rendered text's size in pixels.
	public override void MakePixelPerfect()
	{
		if (!mRendered) OnFill();
		Transform t = cachedTransform;
		t.localScale = new Vector3(mWidthPixels, mHeightPixels, 1f);
		Vector3 pos = t.localPosition;
		t.localPosition = new Vector3(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y), pos.z);
	}
}
