// Stand-in for NGUI's UITexture: a widget showing a whole texture (through its own material when it has one).
using UnityEngine;

public class UITexture : UIWidget
{
	[HideInInspector][SerializeField] Material mMat;
	[HideInInspector][SerializeField] Texture mTexture;
	[HideInInspector][SerializeField] Shader mShader;

	public override Material material
	{
		get { return mMat; }
		set { if (mMat != value) { mMat = value; MarkAsChanged(); } }
	}

	public override Texture mainTexture
	{
		get
		{
			if (mTexture != null) return mTexture;
			return (mMat != null) ? mMat.mainTexture : null;
		}
		set { if (mTexture != value) { mTexture = value; MarkAsChanged(); } }
	}

	public Shader shader
	{
		get
		{
			if (mShader == null && mMat != null) return mMat.shader;
			return mShader;
		}
		set { if (mShader != value) { mShader = value; MarkAsChanged(); } }
	}

	/// Scales the widget to the texture's size in pixels.
	public override void MakePixelPerfect()
	{
		Texture tex = mainTexture;
		if (tex != null)
		{
			Transform t = cachedTransform;
			t.localScale = new Vector3(tex.width, tex.height, 1f);
			Vector3 pos = t.localPosition;
			t.localPosition = new Vector3(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y), pos.z);
		}
		else base.MakePixelPerfect();
	}
}
