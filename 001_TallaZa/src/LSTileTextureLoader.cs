/*
 * Loads a Texture2D into slot index of a ConcatenatedTileTexture, passing a size multiplied by
 * scale. A texture passing the same name-and-format test as LSTextureScheduler makes the tile
 * texture switch to a mask-aware shader and receive a mask texture loaded from the path with
 * "WithAlpha" replaced by "Mask". Other textures revert a mask shader to the plain one. Removing
 * references clears the slot with a zero size.
 */
using System;
using UnityEngine;

/// <summary>ConcatenatedTileTexture用テクスチャを、必要に応じてアサインするスクリプトです.</summary>
[ExecuteInEditMode]
[RequireComponent(typeof(ConcatenatedTileTexture))]
public class LSTileTextureLoader : LSAssetLoader<Texture2D>
{
	public ConcatenatedTileTexture tileTexture;
	public int index = 0;
	public Vector2 scale = Vector2.one;
	
	public string MaskTexturePath
	{
		get { return AssetPath.Replace("WithAlpha", "Mask"); }
	}
	
	public override void Load(bool force = false)
	{
		// Without a tile texture nothing is loaded; when the loaded asset is null nothing is
		// passed on either, so the slot keeps whatever it held.
		if (tileTexture == null) return;

		base.Load(force);

		if (asset != null)
		{
			Vector2 texSize = LoadTextureSize();

			if (IsTextureWithAlphaMask(asset))
			{
				// UITexture用シェーダーはアルファマスクをサポートしていないため、
				// マスク対応が施されているシェーダーに差し替える
				ChangeShaderForAlphaMask();
				
				// アルファマスク用テクスチャをその都度読み込む.
				Texture2D maskTexture = LoadAlphaMaskTexture();

				// タイルテクスチャにメインテクスチャ＆アルファマスク用テクスチャを渡す
				tileTexture.SetTexture(index, asset, maskTexture, texSize);
			}
			else
			{
				// 念のためアルファマスク用テクスチャ正規名ではないものも一応うけつけている
				ChangeShaderForNonAlphaMask();

				// タイルテクスチャにメインテクスチャのみを渡す
				tileTexture.SetTexture(index, asset, texSize);
			}
		}
	}
	
	/// <summary>アルファマスク用テクスチャをその都度読み込む.</summary>
	private Texture2D LoadAlphaMaskTexture()
	{
		return LSInjectableResources.Load<Texture2D>(MaskTexturePath);
	}
	
	/// <summary>テクスチャサイズを読み込む.</summary>
	private Vector2 LoadTextureSize()
	{
		Vector2 texSize;
		
		// Only called after asset was checked non-null, so the fallback to pixel dimensions is
		// always available when no size data exists.
		if (!LSTextureOriginalSizeHelper.LoadTextureOriginalSize(AssetPath, true, out texSize) && asset != null)
		{
			Debug.Log("NOTE: If you want to scale based on original texture size, select Texture and Assets/Texture/CreateOriginalTextureSizeData");
			texSize = new Vector2(asset.width, asset.height);
		}

		// Scaling applies to either source: a 512x256 texture with scale (0.5, 1) yields (256,
		// 256).
		texSize.Scale(scale);

		return texSize;
	}
	
	public override void RemoveReferences()
	{
		base.RemoveReferences();

		if (tileTexture != null)
			tileTexture.SetTexture(index, null, Vector2.zero);
	}
	
	#region シェーダ調整関係のメソッド
	
	/// <summary>テクスチャがアルファマスク対応のものかを判定する.</summary>
	private bool IsTextureWithAlphaMask(Texture2D tex)
	{
		return tex.name.EndsWith("WithAlpha")
		&& (      tex.format == TextureFormat.DXT1
		   ||     tex.format == TextureFormat.PVRTC_RGB2
		   ||     tex.format == TextureFormat.PVRTC_RGB4
		   ||     tex.format == TextureFormat.ETC_RGB4
		   ||     tex.format == TextureFormat.ETC2_RGB );
	}
	
	/// <summary>アルファマスク用テクスチャが利用できるシェーダーに適合するよう、シェーダーを調整する.</summary>
	private void ChangeShaderForAlphaMask()
	{
		if (tileTexture == null || tileTexture.Shader == null)
			return;
		
		string shaderName = null;
		
		// "Custom/SpriteWithMask" is already mask-aware and stays; an unrecognised shader also
		// stays, with only a warning.
		switch (tileTexture.Shader.name)
		{
			case "Unlit/Transparent Colored":
			case "Custom/SwitchableSpriteWithMask":
				shaderName = "Custom/SpriteWithMask";
				break;
				
			case "Custom/SpriteWithMask":
				// 変えない
				break;
				
			default:
				Debug.LogWarning(string.Format("alpha mask version of shader {0} is unknown.", tileTexture.Shader));
				break;
		}
		
		// シェーダー変更が必要な場合は変更する.
		if (! string.IsNullOrEmpty(shaderName))
			tileTexture.Shader = Shader.Find(shaderName);
	}
	
	/// <summary>アルファマスクテクスチャ向けのシェーダーを、アルファマスクが無い場合に使うシェーダーに変更する</summary>
	private void ChangeShaderForNonAlphaMask()
	{
		if (tileTexture == null || tileTexture.Shader == null)
			return;
		
		string shaderName = null;
		
		// Only these two names are reverted; any other shader, including unknown ones, is left
		// without a warning.
		switch (tileTexture.Shader.name)
		{
			case "Custom/SpriteWithMask":
			case "Unlit/SwitchableSpriteWithMask":
				shaderName = "Unlit/Transparent Colored";
				break;
		}
		
		// シェーダー変更が必要な場合は変更する.
		if (! string.IsNullOrEmpty(shaderName))
			tileTexture.Shader = Shader.Find(shaderName);
	}
	
	#endregion
	
	/// <summary> Inspector 変更時に必要に応じて参照を探す.</summary>
	public override void OnValidate()
	{
		base.OnValidate();
		
		if (tileTexture == null) tileTexture = GetComponent<ConcatenatedTileTexture>();
	}
}
