/*
 * Assigns the loaded SsAnimation to the SsSprite on the same object; removing references also
 * nulls the animation and gives the renderer an empty material array, and OnValidate looks up the
 * SsSprite.
 */
using UnityEngine;

[RequireComponent(typeof(SsSprite))]
public class LSSsAnimationScheduler : LSAssetLoader<SsAnimation>
{
	public SsSprite sprite;
	
	public override void Load(bool force = false)
	{
		base.Load(force);
		
		sprite.Animation = asset;
	}

	public override void RemoveReferences()
	{
		base.RemoveReferences();

		if (sprite != null)
			sprite.Animation = null;

		if (renderer != null)
			renderer.materials = new Material[0];
	}

	/// <summary> Inspector 変更時に必要に応じて参照を探す.</summary>
	public override void OnValidate()
	{
		base.OnValidate();
		
		if (sprite == null) sprite = GetComponent<SsSprite>();
	}
}
