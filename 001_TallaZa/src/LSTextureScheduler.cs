/*
 * Loads a Texture2D into a UITexture's mainTexture and records a size for it, returned by
 * GetTextureSize. For an alpha-masked texture the shader is switched to a mask-aware one and a
 * companion mask texture is loaded and bound as _MaskTex; otherwise a mask shader is switched back
 * to the plain one. The size comes from LSTextureOriginalSizeHelper, falling back to the texture's
 * pixel dimensions.
 */
using System;
using UnityEngine;

/// <summary>UITexture用テクスチャを、必要に応じてアサインするスクリプトです.</summary>
[RequireComponent(typeof(UITexture))]
[ExecuteInEditMode]
public class LSTextureScheduler : LSAssetLoader<Texture2D>, ITextureSizeGettable
{	
	public UITexture uiTex;
	private Texture2D maskTex;
	private Vector2 texSize;
	
	public string MaskTexturePath
	{
		// Replace changes every occurrence, so "ui/bg_WithAlpha" becomes "ui/bg_Mask".
		get { return AssetPath.Replace("WithAlpha", "Mask"); }
	}
	
	public override void Load(bool force = false)
	{
		// Without a UITexture nothing is loaded and asset stays as it was.
		if (uiTex == null) return;

		base.Load(force);

		uiTex.mainTexture = asset;

		if (asset != null)
		{
			if (IsTextureWithAlphaMask(asset))
			{
				ChangeShaderForAlphaMask();
				LoadAlphaMaskTexture();
			}
			else
			{
				ChangeShaderForNonAlphaMask();
			}
		}

		// This runs even when asset is null; if the helper then finds no size data, texSize keeps
		// its previous value.
		LoadTextureSizeData();
	}

	/// <summary>アルファマスク用テクスチャをその都度読み込む.</summary>
	private void LoadAlphaMaskTexture()
	{
		maskTex = LSInjectableResources.Load<Texture2D>(MaskTexturePath);
		uiTex.material.SetTexture("_MaskTex", maskTex);
	}
	
	/// <summary>テクスチャサイズデータをその都度読み込む.</summary>
	private void LoadTextureSizeData()
	{
		if (!LSTextureOriginalSizeHelper.LoadTextureOriginalSize(AssetPath, true, out texSize) && asset != null)
		{
			Debug.Log("NOTE: If you want to scale based on original texture size, select Texture and Assets/Texture/CreateOriginalTextureSizeData");
			texSize = new Vector2(asset.width, asset.height);
		}
	}
	
	public override void RemoveReferences()
	{
		base.RemoveReferences();

		maskTex = null;
		
		// Before Start has run, only the held references are dropped and the UITexture keeps its
		// texture and material.
		if (started && uiTex != null)
		{
			uiTex.mainTexture = null;
			uiTex.material = null;
		}
	}
	
	/// <summary>テクスチャサイズを返す.</summary>
	public Vector2 GetTextureSize()
	{
		return texSize;
	}
	
	#region シェーダ調整関係のメソッド
	
	/// <summary>テクスチャがアルファマスク対応のものかを判定する.</summary>
	private bool IsTextureWithAlphaMask(Texture2D tex)
	{
		// Both tests must pass: a name ending in "WithAlpha" in any format outside the listed RGB
		// compressed ones is treated as unmasked.
		return tex.name.EndsWith("WithAlpha")
		&& (      tex.format == TextureFormat.DXT1
		   ||     tex.format == TextureFormat.PVRTC_RGB2
		   ||     tex.format == TextureFormat.PVRTC_RGB4
		   ||     tex.format == TextureFormat.ETC_RGB4
		   ||     tex.format == TextureFormat.ETC2_RGB );
	}

	/// <summary>アルファマスク用テクスチャが利用できるシェーダーに適合するよう、 シェーダーを調整する.</summary>
	/// <remarks>UITexture と UITextureTile のシェーダーが違うのでどちらにも利用可能な調整を行う</remarks>
	private void ChangeShaderForAlphaMask()
	{
		if (uiTex == null || uiTex.shader == null)
			return;

		string shaderName = null;

		switch (uiTex.shader.name)
		{
			case "Unlit/Transparent Colored":
			case "Custom/SwitchableSpriteWithMask":
				shaderName = "Custom/SpriteWithMask";
				break;
				
			case "Custom/SpriteWithMask":
				// 変えない
				break;

			// An unrecognised shader is left in place with only a warning.
			default:
				Debug.LogWarning(string.Format("alpha mask version of shader {0} is unknown.", uiTex.shader));
				break;
		}
		
		// シェーダー変更が必要な場合は変更する.
		if (! string.IsNullOrEmpty(shaderName))
			uiTex.shader = Shader.Find(shaderName);
	}
	
	/// <summary>アルファマスクテクスチャ向けのシェーダーを、アルファマスクが無い場合に使うシェーダーに変更する</summary>
	private void ChangeShaderForNonAlphaMask()
	{
		if (uiTex == null || uiTex.shader == null)
			return;
		
		string shaderName = null;
		
		// Only these two names are reverted; any other shader stays as it is, without a warning.
		switch (uiTex.shader.name)
		{
			case "Custom/SpriteWithMask":
			case "Unlit/SwitchableSpriteWithMask":
				shaderName = "Unlit/Transparent Colored";
				break;
		}
		
		// シェーダー変更が必要な場合は変更する.
		if (! string.IsNullOrEmpty(shaderName))
			uiTex.shader = Shader.Find(shaderName);
	}
	
	#endregion
	
	/// <summary> Inspector 変更時に必要に応じて参照を探す.</summary>
	public override void OnValidate()
	{
		base.OnValidate();
		
		if (uiTex == null) uiTex = GetComponent<UITexture>();
	}
}
