/// <summary>
/// Which businesses a character's upgrade bonuses apply to: one business, all businesses, or the tap power.
/// </summary>
public enum BusinessInfluence
{
    One,
    All,
    TapPower
}
