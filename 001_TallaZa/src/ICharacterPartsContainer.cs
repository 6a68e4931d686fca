using System;

/// <summary>
/// キャラクターの見た目 (体と服のパーツ) を持つもの。CharacterSprite がパーツを貼り、変わったら貼り直す。
/// </summary>
public interface ICharacterPartsContainer
{
	/// <summary>パーツ (体・服) が変わった</summary>
	event Action<ICharacterPartsContainer> PartsChanged;

	/// <summary>パーツをスプライトに貼る</summary>
	/// <param name="merge">false なら今のパーツを外してから貼る</param>
	void AttachPartsTo(CharacterSprite sprite, bool merge = true);
}
