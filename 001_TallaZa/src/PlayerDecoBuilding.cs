/// <summary>
/// Exposes the deco type from building data, and treats completed parks, plazas and ridable
/// buildings as visitable before falling back to the base rule.
/// </summary>
public class PlayerDecoBuilding : PlayerBuilding
{
	public buildings_deco_type DecoType
	{
		get { return BuildingData.DecoType.Value; }
	}

	public override bool IsVisitable(bool inMyStreet)
	{
		if (Status != player_buildings_status.ConstructCompleted) {
			return false;
		}

		// 公園(47)、広場(451)、乗り物は街から移動できるようにするので
		// trueを返す
		if (BuildingId == 47 || BuildingId == 451 || IsRidable) {
			return true;
		}

		return base.IsVisitable(inMyStreet);
	}
}
