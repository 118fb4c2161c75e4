/// <summary>
/// The bonus an upgrade perk gives.
/// </summary>
public enum UpgradePerkType
{
    Payout,
    TimerReduction,
    Discount,
    TapPower
}
