/// <summary>
/// Tag names of the town's objects: floors by what is being done on them, and the icon container.
/// </summary>
public static class TagUtil
{
	public const string Floor = "Floor";
	public const string UnderDeploymentFloor = "UnderDeploymentFloor";
	public const string ReplaceFloor = "ReplaceFloor";
	public const string BuildingInsert = "BuildingInsert";
	public const string IconsContainer = "IconsContainer";
}
