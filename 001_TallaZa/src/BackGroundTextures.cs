using System;

/// <summary>
/// Resource paths of one full-screen background for the two screen shapes (see
/// LSTextureTools.CurrentSize). A path may hold {0} where the language code goes.
/// </summary>
[Serializable]
public class BackGroundTextures
{
	public string iphone4Path;
	public string iphone5Path;
}
