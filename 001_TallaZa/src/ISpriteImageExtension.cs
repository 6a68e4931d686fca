/// <summary>
/// Shows an ISpriteImage on a UISprite.
/// </summary>
public static class ISpriteImageExtension
{
	/// <summary>
	/// Sets the image's atlas and sprite; makePerfect sizes the sprite to its pixels. A null image
	/// clears the atlas.
	/// </summary>
	public static void SetSpriteImage(this UISprite sprite, ISpriteImage image, bool makePerfect = true)
	{
		if (image == null)
		{
			sprite.atlas = null;
			return;
		}
		sprite.atlas = image.Atlas;
		sprite.spriteName = image.Name;
		if (makePerfect)
		{
			sprite.MakePixelPerfect();
		}
	}
}
