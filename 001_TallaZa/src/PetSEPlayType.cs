/// <summary>
/// ペットの効果音のタグ ID (LSAssetBundleSoundContainer.Play に渡す)。
/// </summary>
public enum PetSEPlayType
{
	Cry		= 1,	// 鳴き声
	Hand	= 2,	// 手で触った音
}
