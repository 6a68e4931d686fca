/// <summary>
/// Exposes the deco type read from building data and adds nothing else.
/// </summary>
public class PlayerWallpaperBuilding : PlayerBuilding
{
	public buildings_deco_type DecoType
	{
		get { return BuildingData.DecoType.Value; }
	}
}
