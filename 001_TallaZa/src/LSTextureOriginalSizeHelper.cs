using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Looks up the size a texture had before it was shrunk for the build. The sizes come from the
/// resource text "OriginalTextureSizeData" (one "assetPath,width,height" line each), which an
/// editor tool writes; without an entry the caller falls back to the loaded texture's size.
/// </summary>
public static class LSTextureOriginalSizeHelper
{
	private const string DATA_PATH = "OriginalTextureSizeData";

	private static Dictionary<string, Vector2> sizes;

	/// <summary>True and the size when the asset has an entry; useCache keeps the table after the first read.</summary>
	public static bool LoadTextureOriginalSize(string assetPath, bool useCache, out Vector2 size)
	{
		if (sizes == null || !useCache)
		{
			sizes = ReadSizes();
		}
		if (assetPath != null && sizes.TryGetValue(assetPath, out size))
		{
			return true;
		}
		size = Vector2.zero;
		return false;
	}

	private static Dictionary<string, Vector2> ReadSizes()
	{
		var table = new Dictionary<string, Vector2>();
		var data = Resources.Load(DATA_PATH) as TextAsset;
		if (data == null)
		{
			return table;
		}
		foreach (var line in data.text.Split('\n'))
		{
			var cells = line.Trim().Split(',');
			float width, height;
			if (cells.Length == 3 && float.TryParse(cells[1], out width) && float.TryParse(cells[2], out height))
			{
				table[cells[0]] = new Vector2(width, height);
			}
		}
		return table;
	}
}
