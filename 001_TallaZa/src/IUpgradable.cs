/// <summary>
/// Performs an upgrade and reports its UpgradeStatus and whether the upgrade icon is enabled.
/// </summary>
public interface IUpgradable
{
    void Upgrade();
    UpgradeStatus CheckUpgradeStatus();
    bool UpgradeIconEnable();
}
