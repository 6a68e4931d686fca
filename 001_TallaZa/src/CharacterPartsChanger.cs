using UnityEngine;

/// <summary>
/// SpriteStudioに描かれているキャラクター画像の着せ替えを
/// してくれるヘルパークラス。
/// 
/// 画像の取得はサンプルとほぼ同じです。
/// </summary>
public static class CharacterPartsChanger {

	/// <summary>
	/// SS6キャラクター画像のシェーダ
	/// </summary>
	static Shader characterShader = null;
	/// <summary>
	/// The shader is looked up by name once and cached; while Shader.Find returns null the lookup
	/// repeats on every access.
	/// </summary>
	static Shader CharacterShader {
		get {
			if (characterShader == null) {
				characterShader = Shader.Find("LS/Character Shader");
			}
			return characterShader;
		}
	}

	/// <summary>
	/// 服装などを取り替える。
	/// </summary>
	/// <param name="characterSprite">Character sprite.</param>
	/// <param name="type">Type.</param>
	/// <param name="partSprite">Part sprite.</param>
	public static void ModifyCharacterParts(SsSprite characterSprite, CharacterPartOnSsSpriteType type,
			ISpriteImage partSprite) {

		// A null part image means the slot is emptied, so the layer is hidden instead of having
		// its image replaced.
		if (partSprite == null) {
			TakeOffCharacterPart(characterSprite, type);
			return;
		}

		var atlas = partSprite.Atlas;
		var sprite = partSprite.Sprite;
		ModifyCharacterParts(characterSprite, type, atlas, sprite);
	}

	/// <summary>
	/// 服装などを脱がせる。
	/// </summary>
	/// <param name="characterSprite">Character sprite.</param>
	/// <param name="type">Type.</param>
	public static void TakeOffCharacterPart(SsSprite characterSprite, CharacterPartOnSsSpriteType type) {

		string partName = CharacterPartHelper.GetPartName(type);
		var coreModel = characterSprite.GetParts();

		SsPart part = SE9SpriteStudioUtils.FindPart(coreModel, partName);
		// A missing layer is only logged, so an unknown type or a model without that layer leaves
		// the character unchanged.
		if (part == null) {
			SE9Logger.LogWarning("specified part not found: " + type);
			return;
		}

		part.ForceHidden(true);
	}

	/// <summary>
	/// 服装などを取り替える。
	/// </summary>
	/// <param name="characterSprite">Character sprite.</param>
	/// <param name="type">Type.</param>
	/// <param name="atlas">Atlas.</param>
	/// <param name="sprite">Sprite.</param>
	static void ModifyCharacterParts(SsSprite characterSprite, CharacterPartOnSsSpriteType type,
			UIAtlas atlas, UIAtlas.Sprite sprite) {

		string partName = CharacterPartHelper.GetPartName(type);
		var coreModel = characterSprite.GetParts();

		// As in TakeOffCharacterPart, a layer missing from the model is only logged.
		SsPart part = SE9SpriteStudioUtils.FindPart(coreModel, partName);
		if (part == null) {
			SE9Logger.LogWarning("specified part not found: " + type);
			return;
		}

		if (sprite == null) {
			part.ForceHidden(true);
			return;
		}

		// A layer hidden earlier by TakeOffCharacterPart stays hidden until it is cleared here, so
		// this must come before the image swap.
		part.ForceHidden(false);

		// 描画用のシェーダが元と異なっていたら、
		// 元のものに置き換える。
		// 内容は変更できても、SPRITE_ENABLE_EMISSIVE_MAP、などの
		// シェーダ内部機能をコントロールできないため、
		// 元のShaderのインスタンスを置き換えて、状況を改善する。
		if (CharacterShader != atlas.spriteMaterial.shader 
			&& atlas.spriteMaterial.shader.name == CharacterShader.name) {
			// The swap happens only when the atlas material holds a different instance of a shader
			// with the same name; an atlas using some other shader keeps it untouched.
			Debug.Log("replace character shader");
			atlas.spriteMaterial.shader = CharacterShader;
		}

		// Spriteの表示を置き換える。
		SE9SpriteStudioUtils.ReplaceSsPartWithNGUISprite(part, atlas, sprite, true);
	}
}
