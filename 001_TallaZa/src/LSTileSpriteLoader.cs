/*
 * Places the loaded UIAtlas into slot index of the ConcatenatedTileSprite on the same object and
 * nulls the slot at the current index when references are removed.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(ConcatenatedTileSprite))]
public class LSTileSpriteLoader : LSAssetLoader<UIAtlas>
{
	public ConcatenatedTileSprite tileSprite;
	public int index = 0;
	
	public override void Load(bool force = false)
	{
		base.Load(force);

		if (tileSprite != null)
			tileSprite.SetAtlas(index, asset);
	}

	public override void RemoveReferences()
	{
		base.RemoveReferences();

		if (tileSprite != null)
			tileSprite.SetAtlas(index, null);
	}

	/// <summary> Inspector 変更時に必要に応じて参照を探す.</summary>
	public override void OnValidate()
	{
		base.OnValidate();
		
		if (tileSprite == null) tileSprite = GetComponent<ConcatenatedTileSprite>();
	}
}
