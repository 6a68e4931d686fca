/// <summary>
/// 街に出てくるキャラクター (住人・NPC) のデータ。CharacterObjectManager がゲームオブジェクトと結びつける。
/// </summary>
public interface ICharacter : ICharacterPartsContainer
{
	/// <summary>名前</summary>
	string Name { get; }
}
