/*
 * Hands the loaded Material to whichever of the UITexture and the Renderer are set and clears both
 * when references are removed; OnValidate fills missing fields from the object's own components.
 */
using UnityEngine;

public class LSMaterialScheduler : LSAssetLoader<Material>
{
	public Renderer renderer;
	public UITexture uiTex;

	public override void Load(bool force = false)
	{
		base.Load(force);

		if (uiTex != null) uiTex.material = asset;
		if (renderer != null) renderer.sharedMaterial = asset;
	}

	public override void RemoveReferences()
	{
		base.RemoveReferences();

		if (uiTex != null) uiTex.material = null;
		if (renderer != null) renderer.sharedMaterial = renderer.material = null;
	}

	/// <summary> Inspector 変更時に必要に応じて参照を探す.</summary>
	public override void OnValidate()
	{
		base.OnValidate();

		if (uiTex == null) uiTex = GetComponent<UITexture>();
		if (renderer == null) renderer = GetComponent<Renderer>();
	}
}
