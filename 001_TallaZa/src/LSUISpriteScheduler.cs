/*
 * Assigns the loaded UIAtlas to the UISprite on the same object and nulls the atlas when
 * references are removed; OnValidate looks up the UISprite.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(UISprite))]
public class LSUISpriteScheduler : LSAssetLoader<UIAtlas>
{
	public UISprite sprite;
	
	public override void Load(bool force = false)
	{
		base.Load(force);
		
		sprite.atlas = asset;
	}
	
	public override void RemoveReferences()
	{
		base.RemoveReferences();

		if (sprite != null)
			sprite.atlas = null;
	}

	/// <summary> Inspector 変更時に必要に応じて参照を探す.</summary>
	public override void OnValidate()
	{
		base.OnValidate();
		
		if (sprite == null) sprite = GetComponent<UISprite>();
	}	
}
