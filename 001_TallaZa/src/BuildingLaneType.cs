/// <summary>
/// 建物が置かれるレーン。Building.LaneType が建物の種類 (道・壁紙・ピン・それ以外) から決める。
/// </summary>
public enum BuildingLaneType
{
	Building,
	Road,
	Wallpaper,
	Pin,
}
