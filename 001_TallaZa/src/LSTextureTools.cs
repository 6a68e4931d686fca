using UnityEngine;

/// <summary>
/// Full-screen texture helpers: choosing the background for the screen shape and the current
/// language, and sizing chroma-packed textures.
/// </summary>
public static class LSTextureTools
{
	/// <summary>Screen shapes the backgrounds are made for: 3:2 (Iphone4) and 16:9 (Iphone5).</summary>
	public enum CurrentSize
	{
		Iphone4,
		Iphone5
	}

	/// <summary>The path for the size, with the current language code put in for {0}.</summary>
	public static string CurrentLangTexturePath(BackGroundTextures textures, CurrentSize size)
	{
		var path = (size == CurrentSize.Iphone5) ? textures.iphone5Path : textures.iphone4Path;
		if (string.IsNullOrEmpty(path))
		{
			return path;
		}
		return string.Format(path, Localization.instance.currentLanguage);
	}

	/// <summary>
	/// Sizes the widget to the texture's picture. A chroma-packed texture holds the colour in its
	/// upper half and the alpha in its lower half, so the picture is half as high as the texture.
	/// </summary>
	public static void MakePixelPerfectChromaPackTexture(UITexture uiTexture)
	{
		var texture = uiTexture.mainTexture;
		if (texture == null)
		{
			return;
		}
		uiTexture.transform.localScale = new Vector3(texture.width, texture.height / 2f, 1f);
	}
}
