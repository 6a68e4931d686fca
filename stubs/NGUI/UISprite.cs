// Stand-in for NGUI's UISprite: a widget showing one sprite of an atlas (simple, sliced, tiled or filled).
using UnityEngine;

public class UISprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled }
	public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }

	// Serialized, as NGUI's: a prefab's sprite keeps its atlas and sprite in its copies.
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;
	Type mType = Type.Simple;
	FillDirection mFillDirection = FillDirection.Radial360;
	float mFillAmount = 1f;
	bool mInvert = false;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { if (mAtlas != value) { mAtlas = value; MarkAsChanged(); } }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { if (mSpriteName != value) { mSpriteName = value; MarkAsChanged(); } }
	}

	public Type type
	{
		get { return mType; }
		set { if (mType != value) { mType = value; MarkAsChanged(); } }
	}

	public FillDirection fillDirection
	{
		get { return mFillDirection; }
		set { if (mFillDirection != value) { mFillDirection = value; MarkAsChanged(); } }
	}

	public float fillAmount
	{
		get { return mFillAmount; }
		set { float v = Mathf.Clamp01(value); if (mFillAmount != v) { mFillAmount = v; MarkAsChanged(); } }
	}

	public bool invert
	{
		get { return mInvert; }
		set { if (mInvert != value) { mInvert = value; MarkAsChanged(); } }
	}

	public override Material material
	{
		get { return (mAtlas != null) ? mAtlas.spriteMaterial : null; }
		set { }
	}

	public override Texture mainTexture
	{
		get { return (mAtlas != null) ? mAtlas.texture : null; }
		set { }
	}

	/// Width and height of the atlas texture in pixels (zero without one).
	public Vector2 atlasTextureSize
	{
		get
		{
			Texture tex = mainTexture;
			return (tex != null) ? new Vector2(tex.width, tex.height) : Vector2.zero;
		}
	}

	public UIAtlas.Sprite GetAtlasSprite()
	{
		return (mAtlas != null) ? mAtlas.GetSprite(mSpriteName) : null;
	}

	/// The sprite's outer rectangle in texture coordinates.
	public Rect outerUV { get { UIAtlas.Sprite s = GetAtlasSprite(); return (s != null) ? ToUV(s.outer) : new Rect(0f, 0f, 1f, 1f); } }

	/// The sprite's inner (slice) rectangle in texture coordinates.
	public Rect innerUV { get { UIAtlas.Sprite s = GetAtlasSprite(); return (s != null) ? ToUV(s.inner) : new Rect(0f, 0f, 1f, 1f); } }

	Rect ToUV(Rect r)
	{
		if (mAtlas.coordinates == UIAtlas.Coordinates.TexCoords) return r;
		Texture tex = mainTexture;
		return (tex != null) ? NGUIMath.ConvertToTexCoords(r, tex.width, tex.height) : r;
	}

	/// Scales a simple or filled sprite to its size in pixels (sliced and tiled ones keep their scale).
	public override void MakePixelPerfect()
	{
		UIAtlas.Sprite s = GetAtlasSprite();
		if (s != null && (mType == Type.Simple || mType == Type.Filled))
		{
			Rect outer = s.outer;
			Texture tex = mainTexture;
			if (mAtlas.coordinates == UIAtlas.Coordinates.TexCoords && tex != null)
				outer = NGUIMath.ConvertToPixels(outer, tex.width, tex.height, true);
			float px = mAtlas.pixelSize;
			float w = Mathf.RoundToInt(outer.width * px * (1f + s.paddingLeft + s.paddingRight));
			float h = Mathf.RoundToInt(outer.height * px * (1f + s.paddingTop + s.paddingBottom));
			Transform t = cachedTransform;
			t.localScale = new Vector3(w, h, 1f);
			Vector3 pos = t.localPosition;
			t.localPosition = new Vector3(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y), pos.z);
		}
		else base.MakePixelPerfect();
	}
}
