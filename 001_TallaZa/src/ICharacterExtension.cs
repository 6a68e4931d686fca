using UnityEngine;

/// <summary>
/// ICharacter の拡張
/// </summary>
public static class ICharacterExtension
{
	/// <summary>
	/// キャラクターのゲームオブジェクトを返す。街に出ていなければ null。
	/// </summary>
	public static GameObject GetCharacterObject(this ICharacter character)
	{
		return CharacterObjectManager.Instance.Get(character);
	}
}
