/// <summary>
/// Uses the base upgrade logic as it is and never shows an upgrade icon.
/// </summary>
public class PlayerCraftBuilding : PlayerBuilding, IUpgradable
{
	public void Upgrade()
	{
		UpgradeBase();
	}

	public UpgradeStatus CheckUpgradeStatus()
	{
		return CheckUpgradeStatusBase();
	}

	public bool UpgradeIconEnable() {
		return false;
	}
}
