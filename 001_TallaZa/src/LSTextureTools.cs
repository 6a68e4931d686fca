using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// 言語や画面サイズで変わるテクスチャの扱い。
/// </summary>
public static class LSTextureTools
{
	/// <summary>画面の縦横比の種類</summary>
	public enum CurrentSize
	{
		Iphone4,	// 4:3 に近い
		Iphone5,	// 16:9 に近い
	}

	/// <summary>
	/// 今の言語 (Localization の言語) とサイズの画像パス。その言語のパスがなければ既定の言語 (LSUserLanguage.DEFAULT_CODE)、
	/// それもなければ最初のパスを使う。パスがひとつもなければ null。
	/// </summary>
	public static string CurrentLangTexturePath(BackGroundTextures textures, CurrentSize size)
	{
		LSUserLanguageCode code;
		if (!Enum.TryParse(Localization.instance.currentLanguage, out code)) {
			code = LSUserLanguage.DEFAULT_CODE;
		}
		var entry = textures.entries.FirstOrDefault(x => x.language == code)
			?? textures.entries.FirstOrDefault(x => x.language == LSUserLanguage.DEFAULT_CODE)
			?? textures.entries.FirstOrDefault();
		if (entry == null) {
			return null;
		}
		return size == CurrentSize.Iphone5 ? entry.iphone5Path : entry.iphone4Path;
	}

	/// <summary>
	/// クロマパック (色の上に透明度を縦に並べた) テクスチャを、画面上で 1 ピクセル 1 テクセルの大きさにする。
	/// 見える画像はテクスチャの上半分なので、高さは半分。
	/// </summary>
	public static void MakePixelPerfectChromaPackTexture(UITexture uiTexture)
	{
		var texture = uiTexture.mainTexture;
		if (texture == null) {
			return;
		}
		uiTexture.transform.localScale = new Vector3(texture.width, texture.height / 2f, 1f);
	}
}
