/// <summary>
/// What kind of thing an <see cref="IUpgradeable"/> card upgrades.
/// </summary>
public enum UpgradeableType
{
    Business,
    Character
}
