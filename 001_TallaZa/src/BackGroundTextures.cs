using System;
using System.Collections.Generic;

/// <summary>
/// 言語と画面の縦横比ごとの背景画像のパス (Resources からのパス)。LSTextureTools.CurrentLangTexturePath で選ぶ。
/// </summary>
[Serializable]
public class BackGroundTextures
{
	[Serializable]
	public class Entry
	{
		/// <summary>言語</summary>
		public LSUserLanguageCode language;
		/// <summary>4:3 に近い画面用</summary>
		public string iphone4Path;
		/// <summary>16:9 に近い画面用</summary>
		public string iphone5Path;
	}

	/// <summary>言語ごとのパス</summary>
	public List<Entry> entries = new List<Entry>();
}
