/// <summary>
/// What a crate item rewards.
/// </summary>
public enum CrateContentType
{
	Cash,
	HashCoins,
	Liquors,
	Card,
	Character
}
