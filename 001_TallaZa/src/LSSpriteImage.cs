using System;

/// <summary>
/// A sprite named in an atlas, as set on a UISprite (ISpriteImageExtension.SetSpriteImage).
/// </summary>
[Serializable]
public class LSSpriteImage : ISpriteImage
{
	public UIAtlas atlas;
	public string name;

	/// <summary>As a serialized field of a script holds it (the scene or prefab sets its atlas and name).</summary>
	public LSSpriteImage()
	{
	}

	public LSSpriteImage(UIAtlas atlas, string name)
	{
		this.atlas = atlas;
		this.name = name;
	}

	public UIAtlas Atlas
	{
		get { return this.atlas; }
	}

	public string Name
	{
		get { return this.name; }
	}

	public UIAtlas.Sprite Sprite
	{
		get { return this.atlas != null ? this.atlas.GetSprite(this.name) : null; }
	}
}
