/// <summary>
/// 乗り物建物のアニメーション段階 (BuildingRideSprite.Motion)。
/// </summary>
public enum BuildingRideMotion
{
	Stopped,
	PrePlaying,
	Playing,
	PostPlaying,
}
